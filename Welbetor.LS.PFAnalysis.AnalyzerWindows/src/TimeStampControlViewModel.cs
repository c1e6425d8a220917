/*
 * Keeps the state of a movable timestamp overlay: a TimeSpan broken into day, hour, minute, second
 * and millisecond strings for binding, plus which of those parts are shown. Setting DispDicKey
 * looks up a five-flag tuple in dispControlDic, copies the flags into the visibility properties
 * and re-raises every part string, because the hour and minute text change with whether the larger
 * unit is shown. Setting TimeStamp re-raises the same strings. FontOptionCommand opens Windows
 * Forms font or colour dialogs and writes the results back; position, scale, view mode and the
 * delete callback are held for the view and TimeStampModeTemplateSelector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Provider;
using PFSubWindow;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Derives from the MvvmLight ViewModelBase, whose RaisePropertyChanged drives every binding
    /// notice here; each setter raises its own name and sometimes the names of values computed from
    /// it.
    /// </summary>
    public class TimeStampControlViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region
        /// <summary>
        /// 表使用桁数
        /// </summary>
        private Dictionary<int, Tuple<bool, bool, bool, bool, bool>> dispControlDic =
            new Dictionary<int, Tuple<bool, bool, bool, bool, bool>>
            {
                { 1, new Tuple<bool, bool, bool, bool, bool>(true, true, true,  false , false) },//DHMS
                { 2, new Tuple<bool, bool, bool, bool, bool>(true, true, true,  true ,  false) },//DHMSF
                { 3, new Tuple<bool, bool, bool, bool, bool>(false, true,  true, true , false) },//HMS
                { 4, new Tuple<bool, bool, bool, bool, bool>(false, true,  true, true , true) },//HMSF
                { 5, new Tuple<bool, bool, bool, bool, bool>(false, false, true, true , true) }//MSF
            };

        #endregion

        #region fileds and Properties

        /// <summary>
        /// カーソルの時間
        /// </summary>
        public TimeSpan timeStamp = new TimeSpan();

        /// <summary>
        /// Initial offset of the overlay, 10 down and 30 across, until a setter moves it.
        /// </summary>
        private double canvasTop = 10;
        public double CanvasTop
        {
            get { return this.canvasTop; }
            set { this.canvasTop = value; RaisePropertyChanged("CanvasTop"); }
        }

        private double canvasLeft = 30;
        public double CanvasLeft
        {
            get { return this.canvasLeft; }
            set { this.canvasLeft = value; RaisePropertyChanged("CanvasLeft"); }
        }
        /// <summary>
        /// 撮像開始時間
        /// </summary>
        TimeSpan duration = new TimeSpan();

        /// <summary>
        /// 表示用Key（Dictionary）
        /// </summary>
        private int dispDicKey = 3;

        /// <summary>
        /// DDの表示設定
        /// </summary>
        private bool isDaysShowed = false;

        /// <summary>
        /// HHの表示設定
        /// </summary>
        private bool isHoursShowed = true;

        /// <summary>
        /// MMの表示設定
        /// </summary>
        private bool isMinutesShowed = true;

        /// <summary>
        /// SSの表示設定
        /// </summary>
        private bool isSecondsShowed = true;

        /// <summary>
        /// FFの表示設定
        /// </summary>
        private bool isMilliSecondsShowed = false;

        /// <summary>
        /// 表示パーツのサイズ
        /// </summary>
        private int fontSize = 20;

        /// <summary>
        /// 単位表示のサイズ(timestampの表示パーツサイズに緊密)
        /// </summary>
        public int UnitFontSize
        { get { return (int)(this.fontSize * 0.4); } }

        /// <summary>
        /// Starts as a parameterless FontFamily; FontChange turns its text into a
        /// System.Drawing.Font to seed the dialog, and if that fails the catch there replaces it
        /// with a fallback family.
        /// </summary>
        private FontFamily fontFamily = new System.Windows.Media.FontFamily();
        
        /// <summary>
        /// Hold their default struct values until a setter or FontChange assigns them; an OK in
        /// FontChange always writes both.
        /// </summary>
        private FontStyle fontStyle;
        private FontWeight fontWeight;
        /// <summary>
        /// Must stay a SolidColorBrush: FontChange and ForegroundChange cast it, and another brush
        /// type would throw InvalidCastException, caught and reported in FontChange but not in
        /// ForegroundChange.
        /// </summary>
        private Brush foreground = (Brush)new SolidColorBrush(Colors.Yellow);
        /// <summary>
        /// Public field behind Scale; writing it directly skips the Scale change notice.
        /// </summary>
        public double scale = 1;

        /// <summary>
        /// ビューモード（移動モード・静止モード）
        /// </summary>
        private TimeStampControlView.EMode viewMode = new TimeStampControlView.EMode();
        
        #endregion

        #region Properties

        /// <summary>
        /// 指定したタイムスタンプ
        /// </summary>
        public TimeSpan TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            // Each part string is computed from timeStamp on read, so all five are re-raised
            // whenever it changes, even if only one of them would differ.
            set
            {
                this.timeStamp = value;
                this.RaisePropertyChanged("TimeStamp");
                this.RaisePropertyChanged("Days");
                this.RaisePropertyChanged("Hours");
                this.RaisePropertyChanged("Minutes");
                this.RaisePropertyChanged("Seconds");
                this.RaisePropertyChanged("MilliSeconds");
            }
        }
        /// <summary>
        /// 撮影開始時間
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return this.duration;
            }
            // Stores the value only: no change notice is raised and TimeStamp is not touched; the
            // constructor reads the field once, while it is still zero.
            set
            {
                this.duration = value;
            }
        }
        /// <summary>
        /// 日数表示値
        /// </summary>
        public string Days
        {
            get
            {
                // D2 pads to at least two digits without cutting longer values: 3 days gives "03",
                // 123 days gives "123".
                return this.timeStamp.Days.ToString("D2");
            }
        }

        /// <summary>
        /// 時間表示値
        /// </summary>
        public string Hours
        {
            get
            {
                // Width and range depend on IsDaysVisible; see GetHoursLengthText.
                return this.GetHoursLengthText();
            }
        }

        /// <summary>
        /// 分表示値
        /// </summary>
        public string Minutes
        {
            get
            {
                return this.GetMinutesLengthText();
            }
        }

        /// <summary>
        /// 秒表示値
        /// </summary>
        public string Seconds
        {
            get
            {
                // Seconds component only, never the total, padded to two digits, e.g. 1:02:07
                // gives "07".
                return this.TimeStamp.Seconds.ToString("D2");
            }
        }

        /// <summary>
        /// ミリ秒表示値
        /// </summary>
        public string MilliSeconds
        {
            get
            {
                // Milliseconds component padded to three digits, so 7 ms shows as "007" and 250 ms
                // as "250".
                return this.TimeStamp.Milliseconds.ToString("D3");
            }
        }

        /// <summary>
        /// 表示形式のKey
        /// </summary>
        public int DispDicKey
        {
            get
            {
                return this.dispDicKey;
            }
            set
            {
                // The value is stored and announced before UpdateVisibility looks it up, so a key
                // outside 1 to 5 stays stored and then throws KeyNotFoundException from the
                // dictionary lookup.
                this.dispDicKey = value;
                this.RaisePropertyChanged("DispDicKey");
                this.UpdateVisibility();
            }
        }

        #region 表示項目
        /// <summary>
        /// 日の表示状態
        /// </summary>
        public bool IsDaysVisible
        {
            get
            {
                return this.isDaysShowed;
            }
            set
            {
                // Setting this directly does not refresh Hours, whose text switches between the
                // hours component and total hours on this flag; UpdateVisibility re-raises the
                // part strings after changing all flags.
                this.isDaysShowed = value;
                this.RaisePropertyChanged("IsDaysVisible");
            }
        }

        /// <summary>
        /// 時の表示状態
        /// </summary>
        public bool IsHoursVisible
        {
            get
            {
                return this.isHoursShowed;
            }
            set
            {
                // Minutes text depends on this flag the way Hours depends on IsDaysVisible, and it
                // is not refreshed here either.
                this.isHoursShowed = value;
                this.RaisePropertyChanged("IsHoursVisible");
            }
        }

        /// <summary>
        /// 分の表示状態
        /// </summary>
        public bool IsMinutesVisible
        {
            get
            {
                return this.isMinutesShowed;
            }
            set
            {
                this.isMinutesShowed = value;
                this.RaisePropertyChanged("IsMinutesVisible");
            }

        }

        /// <summary>
        /// 秒の表示状態
        /// </summary>
        public bool IsSecondsVisible
        {
            get
            {
                return this.isSecondsShowed;
            }
            set
            {
                this.isSecondsShowed = value;
                this.RaisePropertyChanged("IsSecondsVisible");
            }
        }

        /// <summary>
        /// ミリ秒の表示状態
        /// </summary>
        public bool IsMilliSecondsVisible
        {
            get
            {
                return this.isMilliSecondsShowed;
            }
            set
            {
                this.isMilliSecondsShowed = value;
                this.RaisePropertyChanged("IsMilliSecondsVisible");
            }
        }
        #endregion

        #region 装飾
        /// <summary>
        /// timestampの表示パーツのフォントサイズ
        /// </summary>
        public int FontSize
        {
            get
            {
                return this.fontSize;
            }
            set
            {
                // UnitFontSize is computed from fontSize, so it is announced too; the int cast
                // truncates 40 percent of the size, e.g. 20 gives 8 and 23 gives 9.
                this.fontSize = value;
                this.RaisePropertyChanged("FontSize");
                this.RaisePropertyChanged("UnitFontSize");
            }
        }

        /// <summary>
        /// フォントファミリーを指定する
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                return this.fontFamily;
            }
            set
            {
                this.fontFamily = value;
                this.RaisePropertyChanged("FontFamily");
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return this.fontStyle;
            }
            set
            {
                this.fontStyle = value;
                this.RaisePropertyChanged("FontStyle");
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return this.fontWeight;
            }
            set
            {
                this.fontWeight = value;
                this.RaisePropertyChanged("FontWeight");
            }
        }
        /// <summary>
        /// 表示文字色のブラシを指定する
        /// </summary>
        public Brush Foreground
        {
            get
            {
                return this.foreground;
            }
            set
            {
                this.foreground = value;
                this.RaisePropertyChanged("Foreground");
            }
        }
        #endregion

        #region コマンド

        /// <summary>
        /// ボタンのフォントオプションコマンド
        /// </summary>
        private RelayCommand<object> fontOptionCommand;
        /// <summary>
        /// ボタンのフォントオプションコマンドプロパティ
        /// </summary>
        public System.Windows.Input.ICommand FontOptionCommand
        {
            get
            {
                // Created on first read and then reused, so every binding shares one command
                // instance.
                if (this.fontOptionCommand == null)
                {
                    this.fontOptionCommand = new RelayCommand<object>(this.FontOptionCommandExecute);
                }
                return this.fontOptionCommand;
            }
        }

        /// <summary>
        /// 削除コマンド
        /// </summary>
        private RelayCommand<TimeStampControlViewModel> deleteCommand;

        /// <summary>
        /// 削除コマンドプロパティ
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    // Captures the Delete delegate present at the first read of DeleteCommand;
                    // Delete must be assigned before that, and a later reassignment does not reach
                    // the existing command.
                    this.deleteCommand = new RelayCommand<TimeStampControlViewModel>(this.Delete);
                }
                return this.deleteCommand;
            }
        }

        /// <summary>
        /// Supplied by the owner and invoked with whatever TimeStampControlViewModel the binding
        /// passes as command parameter.
        /// </summary>
        public System.Action<TimeStampControlViewModel> Delete { get; set; }

        #endregion

        #region ビューモード
        /// <summary>
        /// viewModeプロパティ
        /// </summary>
        public TimeStampControlView.EMode ViewMode
        {
            get
            {
                return this.viewMode;
            }
            set
            {
                // TimeStampModeTemplateSelector reads this to choose between the move and static
                // templates.
                this.viewMode = value;
                this.RaisePropertyChanged("ViewMode");
            }
        }
        public double Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
                this.RaisePropertyChanged("Scale");
            }
        }

        private Type searchParentType = typeof(ImageViewControlWithRegion);

        /// <summary>
        /// SearchParentTypeプロパティ
        /// </summary>
        public Type SearchParentType
        {
            get
            {
                return this.searchParentType;
            }
            set
            {
                this.searchParentType = value;
                this.RaisePropertyChanged("SearchParentType");
            }
        }
        #endregion
        #endregion
        #region ctor
        /// <summary>
        /// duration is still zero here, so TimeStamp starts at zero: Days, Hours, Minutes and
        /// Seconds read "00" and MilliSeconds "000".
        /// </summary>
        public TimeStampControlViewModel()
        {
            this.UpdateTimeStamp(duration);
        }
        #endregion

        /// <summary>
        /// タイムスタンプを変更する
        /// </summary>
        /// <param name="timeSpan">新しいタイムスタンプ</param>
        public void UpdateTimeStamp(TimeSpan timeSpan)
        {
            this.TimeStamp = timeSpan;
        }

        /// <summary>
        /// 表示項目の制御を行います。
        /// </summary>
        private void UpdateVisibility()
        {
            // Tuple items map to days, hours, minutes, seconds and milliseconds in that order; key
            // 3, (false, true, true, true, false), hides days and milliseconds.
            Tuple<bool, bool, bool, bool, bool> visibility = this.dispControlDic[this.dispDicKey];
            this.IsDaysVisible = visibility.Item1;
            this.IsHoursVisible = visibility.Item2;
            this.IsMinutesVisible = visibility.Item3;
            this.IsSecondsVisible = visibility.Item4;
            this.IsMilliSecondsVisible = visibility.Item5;

            // Re-raised after all flags are set because Hours and Minutes read IsDaysVisible and
            // IsHoursVisible; switching key 3 to 1, for example, turns 26 hours from "26" into
            // "02" with "01" days.
            this.RaisePropertyChanged("Days");
            this.RaisePropertyChanged("Hours");
            this.RaisePropertyChanged("Minutes");
            this.RaisePropertyChanged("Seconds");
            this.RaisePropertyChanged("MilliSeconds");
        }

        #region Privateメソッド
        /// <summary>
        /// 時の表示桁数を取得
        /// </summary>
        private string GetHoursLengthText()
        {
            // With days hidden, whole total hours are shown so nothing is lost: 1 day 2 h 5 min
            // gives "26"; with days shown it gives "02".
            int outHour = IsDaysVisible ? timeStamp.Hours : (int)timeStamp.TotalHours;

            // Width is the digit count with a floor of two, so 5 becomes "05" and 123 stays "123"
            // rather than being cut.
            int lengthText = outHour.ToString().Length;
            if (lengthText < 2)
                lengthText = 2;
            return outHour.ToString("D" + lengthText.ToString());
        }

        /// <summary>
        /// 分の表示桁数を返す
        /// </summary>
        private string GetMinutesLengthText()
        {
            // With hours hidden (key 5), total minutes are shown: 1 h 5 min gives "65"; with hours
            // shown it gives "05".
            int outMinutes = IsHoursVisible ? timeStamp.Minutes : (int)timeStamp.TotalMinutes;
            int lengthText = outMinutes.ToString().Length;
            if (lengthText < 2)
                lengthText = 2;
            return outMinutes.ToString("D" + lengthText.ToString());
        }

        /// <summary>
        /// フォントとカラーの変更用
        /// </summary>
        /// <param name="parameter"></param>
        private void FontOptionCommandExecute(object parameter)
        {
            // parameter.ToString() throws NullReferenceException on a null parameter; "Font" and
            // "Color" are matched separately and any other text does nothing.
            if (parameter.ToString() == "Font")
            {
                this.FontChange();
            }
            if (parameter.ToString() == "Color")
            {
                this.ForegroundChange();
            }
        }

        /// <summary>
        /// フォント変更
        /// </summary>
        private void FontChange()
        {
            // Disposed in the finally block whether the dialog is confirmed, cancelled or fails.
            var font = new System.Windows.Forms.FontDialog();
            try
            {
                // Seeds the dialog with the current family text and FontSize; any exception while
                // building it, such as one for a non-positive size, is handled by the catch.
                var name = new System.Drawing.Font(this.FontFamily.ToString(), this.FontSize);

                font.Font = name;
                // Alpha is dropped: only R, G and B are passed, so the dialog sees the colour as
                // opaque.
                SolidColorBrush brush = (SolidColorBrush)this.Foreground;
                font.Color = System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);


                // Hides the effects area, so underline, strikeout and colour are not offered, and
                // excludes vertical fonts; only face, style and size come back.
                font.AllowVerticalFonts = false;
                font.ShowEffects = false;
                font.FixedPitchOnly = false;
                font.AllowVectorFonts = true;
                // Cancel leaves every setting unchanged.
                if (font.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Drawing.Font f = font.Font;
                    // GetName(0) takes the family name in the neutral language and wraps it in a
                    // WPF FontFamily.
                    this.FontFamily = new FontFamily(f.FontFamily.GetName(0));
                    // Truncates fractional sizes from the dialog, e.g. 10.5 becomes 10; the setter
                    // also refreshes UnitFontSize.
                    this.FontSize = (int)f.Size;
                    // Style flags are read from the enum's text. Bold and Italic are applied when
                    // present, and a flag that is absent resets its setting to normal.
                    if (f.Style.ToString().Contains("Bold"))
                    {
                        this.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        this.FontWeight = FontWeights.Normal;
                    }

                    if (f.Style.ToString().Contains("Italic"))
                    {
                        this.FontStyle = FontStyles.Italic;
                    }
                    else
                    {
                        this.FontStyle = FontStyles.Normal;
                    }

                    var name2 = new System.Drawing.Font(this.FontFamily.ToString(), this.FontSize);
                }
            }
            catch
            {
                // Any exception in the try replaces only the font family with a fixed fallback and
                // shows an error box captioned with the application's software name; size, weight,
                // style and colour keep whatever values were already set.
                this.FontFamily = new FontFamily("Meiryo UI");
                MessageBox.Show("This font setting is invalid.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            finally
            {
                // Runs after the return in the catch as well, so the dialog is always released.
                font.Dispose();
            }
        }

        /// <summary>
        /// 表示テキストの色変更
        /// </summary>
        private void ForegroundChange()
        {
            var dlg = new System.Windows.Forms.ColorDialog();
            SolidColorBrush brush = (SolidColorBrush)this.Foreground;
            // Seeds the dialog with the current RGB; alpha is not passed.
            dlg.Color = System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen channels, A included, are copied into a new brush that replaces the
                // old one through the Foreground setter, so bindings get a change notice.
                System.Windows.Media.SolidColorBrush rtnBrush = new System.Windows.Media.SolidColorBrush();
                System.Windows.Media.Color color = new System.Windows.Media.Color();
                color.B = dlg.Color.B;
                color.R = dlg.Color.R;
                color.G = dlg.Color.G;
                color.A = dlg.Color.A;

                rtnBrush.Color = color;

                this.Foreground = rtnBrush;
            }
        }
        #endregion

    }
}
