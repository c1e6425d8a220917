/*
 * Holds the display settings for one kind of region outline in the image view: visibility, fill,
 * opacity, stroke width, color, and whether the color is shown. Each of these setters stores the
 * value, raises PropertyChanged and then fires SettingChanged, so a listener can redraw after any
 * change. Name and Caption are plain values that do neither. Initialize sets the names and, for
 * colored entries, shows and sets the color.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// <para>クラス名 :  「RegionViewModel表示画像マルチラベルSVMを設定するViewModel」</para>
    /// <para>概  要      </para>
    /// <para>RegionViewModel表示画像マルチラベルSVMを設定するViewModel</para>
    /// <para>説明</para>
    /// <para>RegionViewModel表示画像の設定（ON/OFF、枠線の色等）</para>
    /// <para>機能:ViewDataエリア</para>
    /// </summary>
    public class RegionViewMLSettingViewModel : ViewModelBase, IDisposable
    {
        bool isVisible = true;
        string name;
        string caption;
        double opacity = 1.0;
        int strokeThickness = 1;
        bool isFill = false;
        /// <summary>
        /// Stays hidden unless Initialize is called with isColor true; Orange is the color used
        /// when none is set.
        /// </summary>
        Visibility colorVisibility = Visibility.Collapsed;
        Color color = Colors.Orange;

        /// <summary>
        /// オブジェクト名
        /// </summary>
        public string Name
        {
            // Raises no PropertyChanged, so a change made after binding does not reach the view;
            // the same holds for Caption.
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// 項目名
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// 表示のON/OFF
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; RaisePropertyChanged("IsVisible"); SettingChanged(); }
        }

        /// <summary>
        /// 塗りつぶしのON/OFF
        /// </summary>
        public bool IsFill
        {
            get { return this.isFill; }
            set
            {
                this.isFill = value;
                RaisePropertyChanged("IsFill");
                SettingChanged();
            }
        }

        /// <summary>
        /// 透明度（1-0)
        /// </summary>
        public double Opacity
        {
            // The value is stored as given, without clamping to the 0-1 range.
            get { return this.opacity; }
            set
            {
                this.opacity = value;
                RaisePropertyChanged("Opacity");
                SettingChanged();
            }
        }

        /// <summary>
        /// 枠線幅
        /// </summary>
        public int StrokeThickness
        {
            get { return this.strokeThickness; }
            set
            {
                this.strokeThickness = value;
                RaisePropertyChanged("StrokeThickness");
                SettingChanged();
            }
        }

        /// <summary>
        /// 色表示のVisibility
        /// </summary>
        public Visibility ColorVisibility
        {
            get { return this.colorVisibility; }
            set
            {
                this.colorVisibility = value;
                RaisePropertyChanged("ColorVisibility");
                SettingChanged();
            }
        }

        /// <summary>
        /// 色設定
        /// </summary>
        public Color Color
        {
            get { return this.color; }
            set
            {
                this.color = value;
                RaisePropertyChanged("Color");
                SettingChanged();
            }
        }

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check even when nothing
        /// subscribes.
        /// </summary>
        public event Action SettingChanged = () => { return; };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegionViewMLSettingViewModel() { }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(string name, string caption, bool isColor, Color c = new Color())
        {
            this.Name = name;
            this.Caption = caption;

            // When isColor is false, c is ignored and the color stays hidden. When it is true,
            // each of the two setters below fires SettingChanged, so the event fires twice.
            if (isColor)
            {
                this.ColorVisibility = Visibility.Visible;
                this.Color = c;
            }
        }

        public void Dispose()
        {
        }
    }
}
