/*
 * Holds the state of a text overlay that shows either free text or a Z position label.
 * UpdateDisplay pulls a count and two positions from the GetZPos delegate, and CreateText formats
 * them according to the format entry chosen by DispDicKey, writing the result to Text; a
 * DispDicKey change rebuilds the label only in Move mode. FontOptionCommand opens Windows Forms
 * font or colour dialogs and writes the results back, while position, scale, read-only flag, view
 * mode and the delete callback are held for ViewerTextBoxControlView and
 * ViewerTextBoxModeTemplateSelector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Security;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using PFSubWindow;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ViewerTextBoxViewModel : ViewModelBase
    {
        /// <summary>
        /// 読み取り専用か
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Default struct values until ViewerTextBoxControlView's Loaded handler or FontChange
        /// assigns them.
        /// </summary>
        FontStyle fontStyle;
        FontWeight fontWeight;

        /// <summary>
        /// Z位置取得デリゲート
        /// </summary>
        public System.Func<Tuple<int, double, double>> GetZPos { get; set; }

        /// <summary>
        /// Zメニュー表示状態
        /// </summary>
        private Visibility zMenuVisivility = Visibility.Collapsed;

        /// <summary>
        /// 表示ボタンのフォントオプションコマンド
        /// </summary>
        private RelayCommand<string> fontOptionCommand;

        /// <summary>
        /// 削除コマンド
        /// </summary>
        private RelayCommand<ViewerTextBoxViewModel> deleteCommand;

        /// <summary>
        /// 表示用Key
        /// </summary>
        private int dispDicKey = 2;

        /// <summary>
        /// 表使用タイプ
        /// </summary>
        private Dictionary<int, Tuple<bool, bool, bool>> dispControlDic =
            new Dictionary<int, Tuple<bool, bool, bool>>
            {
                { 1, new Tuple<bool, bool, bool>(true,  false, false) },//数値(絶対)
                { 2, new Tuple<bool, bool, bool>(false, true,  false) },//数値(カレント)
                { 3, new Tuple<bool, bool, bool>(true,  false, true) },//数値+カウント(絶対)
                { 4, new Tuple<bool, bool, bool>(false, true,  true) },//数値+カウント(カレント)
                { 5, new Tuple<bool, bool, bool>(false, false, true) }//カウント
            };

        /// <summary>
        /// フォント色
        /// </summary>
        private Brush foreground = new SolidColorBrush(Colors.Yellow);

        /// <summary>
        /// 操作モード(移動モードと静止モード)
        /// </summary>
        private ViewerTextBoxControlView.EMode viewMode = ViewerTextBoxControlView.EMode.Move;

        /// <summary>
        /// 初期CanvasTopやCanvasLeft（カメラ位置と重なり見えない）
        /// </summary>
        private double canvasTop = 10;

        /// <summary>
        /// CanvasTopプロパティ
        /// </summary>
        public double CanvasTop
        {
            get { return canvasTop; }
            set
            {
                canvasTop = value;
                RaisePropertyChanged("CanvasTop");
            }
        }

        /// <summary>
        /// 初期CanvasLeft（カメラ位置と重なり見えない）
        /// </summary>
        private double canvasLeft = 30;

        /// <summary>
        /// CanvasLeftプロパティ
        /// </summary>
        public double CanvasLeft
        {
            get { return canvasLeft; }
            set
            {
                canvasLeft = value;
                RaisePropertyChanged("CanvasLeft");
            }
        }

        /// <summary>
        /// Zメニュー表示状態プロパティ
        /// </summary>
        public Visibility ZMenuVisivility
        {
            get { return zMenuVisivility; }
            set
            {
                zMenuVisivility = value;
                RaisePropertyChanged("ZMenuVisivility");
            }
        }

        /// <summary>
        /// 読み取り専用プロパティ
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Zと表記する数値の表示タイププロパティ
        /// </summary>
        public int DispDicKey
        {
            get { return dispDicKey; }
            set
            {
                // Stored and announced first; in Move mode the label is then rebuilt, which needs
                // GetZPos assigned (a null delegate throws NullReferenceException) and a key from
                // 1 to 5. In Static mode the key is only stored, and the text waits for the next
                // UpdateDisplay.
                dispDicKey = value;
                RaisePropertyChanged("DispDicKey");
                if (ViewMode == ViewerTextBoxControlView.EMode.Move)
                {
                    this.UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// 表示テキストプロパティ
        /// </summary>
        private string _text = "Text";
        /// <summary>
        /// Free text for the overlay; CreateText overwrites it with the Z label, and it reads
        /// "Text" until something sets it.
        /// </summary>
        public string Text 
        { 
            get { return _text; }
            set 
            {
                _text = value;
                RaisePropertyChanged("Text");
            } 
        }
        /// <summary>
        /// フォントファミリーを指定する
        /// </summary>
        private System.Windows.Media.FontFamily fontFamily = new System.Windows.Media.FontFamily();
        /// <summary>
        /// フォントファミリープロパティ
        /// </summary>
        public FontFamily FontFamily
        {
            get { return this.fontFamily; }
            set
            {
                this.fontFamily = value;
                RaisePropertyChanged("FontFamily");
            }
        }
        /// <summary>
        /// フォントスタイルプロパティ
        /// </summary>
        public FontStyle FontStyle
        {
            get { return this.fontStyle; }
            set
            {
                this.fontStyle = value;
                RaisePropertyChanged("FontStyle");
            }
        }
        /// <summary>
        /// フォントウェイトプロパティ
        /// </summary>
        public FontWeight FontWeight
        {
            get { return this.fontWeight; }
            set
            {
                this.fontWeight = value;
                RaisePropertyChanged("FontWeight");
            }
        }
        /// <summary>
        /// 表示文字サイズ
        /// </summary>
        private int textFontSize = 20;
        /// <summary>
        /// 表示文字サイズプロパティ
        /// </summary>
        public int TextFontSize
        {
            get { return textFontSize; }
            // Used by FontChange to seed the dialog, and overwritten with the dialog's truncated
            // size on OK.
            set
            {
                textFontSize = value;
                RaisePropertyChanged("TextFontSize");
            }
        }

         /// <summary>
        /// 表示文字色
        /// </summary>
        public Brush Foreground
        {
            // Must stay a SolidColorBrush, since FontChange and ForegroundChange cast it.
            get { return foreground; }
            set
            {
                foreground = value;
                RaisePropertyChanged("Foreground");
            }
        }

        #region コマンド

        /// <summary>
        /// ボタンのフォントオプションコマンドプロパティ
        /// </summary>
        public ICommand FontOptionCommand
        {
            get
            {
                // Created once on first read and then reused.
                if (this.fontOptionCommand == null)
                {
                    this.fontOptionCommand = new RelayCommand<string>(this.FontOptionCommandExecute);
                }
                return this.fontOptionCommand;
            }
        }

        /// <summary>
        /// 削除コマンドプロパティ
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    // Captures whatever Delete holds at the first read of DeleteCommand, so Delete
                    // must be set before binding, and later reassignments are not seen.
                    this.deleteCommand = new RelayCommand<ViewerTextBoxViewModel>(this.Delete);
                }
                return this.deleteCommand;
            }
        }
        /// <summary>
        /// 削除コマンドデリゲート
        /// </summary>
        public System.Action<ViewerTextBoxViewModel> Delete { get; set; }

        #endregion

        /// <summary>
        /// ビューモードプロパティ
        /// </summary>
        public ViewerTextBoxControlView.EMode ViewMode
        {
            get { return viewMode; }
            set
            {
                // ViewerTextBoxModeTemplateSelector and the view's drag handler read this; it also
                // gates the rebuild in DispDicKey.
                viewMode = value;
                RaisePropertyChanged("ViewMode");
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
                RaisePropertyChanged("Scale");
            }
        }
        /// <summary>
        /// Public field behind Scale; direct writes skip the change notice.
        /// </summary>
        public double scale = 1;

        /// <summary>
        /// The view's drag handler bounds movement by the first ancestor of exactly this type,
        /// which must also implement IScrollbarSize.
        /// </summary>
        private Type searchParentType = typeof(ImageViewControlWithRegion);

        /// <summary>
        /// SearchParentTypeプロパティ
        /// </summary>
        public Type SearchParentType
        {
            get { return searchParentType; }
            set
            {
                searchParentType = value;
                RaisePropertyChanged("SearchParentType");
            }
        }

        /// <summary>
        /// Builds no label: Text stays "Text" until UpdateDisplay or CreateText runs.
        /// </summary>
        public ViewerTextBoxViewModel()
            : base()
        { }

        /// <summary>
        /// 表示を数値更新
        /// </summary>
        public void UpdateDisplay()
        {
            // GetZPos must be assigned; its items go to CreateText in order as the count, the
            // corrected position and the original position.
            Tuple<int, double, double> zPoss = this.GetZPos();
            this.CreateText(zPoss.Item1, zPoss.Item2, zPoss.Item3);
        }

        public void CreateText(int z, double correctZPos, double originalZPos)
        {
            // Key 3 with z 12 and correctZPos 3.26 gives "Z = 3.3 μm (12)"; key 2 with
            // originalZPos 0.04 gives "Z = 0.0 μm"; key 5 gives "Z = 12".
            string text = "Z = ";
            // A key outside 1 to 5 throws KeyNotFoundException; Item1 selects the corrected
            // position, Item2 the original one and Item3 the count.
            Tuple<bool, bool, bool> dispEnableSettings = dispControlDic[dispDicKey];             
            if (dispEnableSettings.Item1)
            {
                // "#0.0" keeps at least one integer digit and rounds to one decimal.
                text += correctZPos.ToString("#0.0");
            }
            if (dispEnableSettings.Item2)
            {
                text += originalZPos.ToString("#0.0");
            }
            // The unit is appended once, after whichever position was written.
            if (dispEnableSettings.Item1 || dispEnableSettings.Item2)
            {
                text += " μm";
            }
            if (dispEnableSettings.Item3)
            {
                // The count goes in parentheses after a position, or stands alone when no position
                // is shown.
                string countText = (dispEnableSettings.Item1 || dispEnableSettings.Item2) ? " (" + z.ToString() + ")" : z.ToString();
                text += countText;
            }
            this.Text = text;
        }

        /// <summary>
        /// フォントとカラーの変更用
        /// </summary>
        /// <param name="parameter"></param>
        private void FontOptionCommandExecute(string parameter)
        {
            // Compared with ==, so a null parameter matches neither branch and does nothing, as
            // does any other text.
            if (parameter == "Font")
            {
                this.FontChange();
            }
            if (parameter == "Color")
            {
                this.ForegroundChange();
            }
        }


        /// <summary>
        /// フォント変更
        /// </summary>
        private void FontChange()
        {
            // Same flow as the timestamp overlay's font dialog, but seeded from and written to
            // TextFontSize; the dialog is disposed in finally on every path.
            var font = new System.Windows.Forms.FontDialog();
            try
            {
                // Any exception here or while applying the choice, such as one for a non-positive
                // TextFontSize, goes to the catch.
                var name = new System.Drawing.Font(this.FontFamily.ToString(), this.TextFontSize);

                font.Font = name;
                SolidColorBrush brush = (SolidColorBrush)this.Foreground;
                // Only RGB is passed, so the dialog sees an opaque colour.
                font.Color = System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);


                font.AllowVerticalFonts = false;
                font.ShowEffects = false;
                font.FixedPitchOnly = false;
                font.AllowVectorFonts = true;
                // Cancel leaves every setting unchanged; OK writes the family, the truncated size,
                // the weight and the style, resetting a missing Bold or Italic to normal.
                if (font.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Drawing.Font f = font.Font;
                    this.FontFamily = new FontFamily(f.FontFamily.GetName(0));
                    this.TextFontSize = (int)f.Size;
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

                    var name2 = new System.Drawing.Font(this.FontFamily.ToString(), this.TextFontSize);

                }
            }
            catch
            {
                // On any failure only the family is replaced with a fixed fallback, and an error
                // box captioned with the application's software name is shown; values already
                // assigned stay.
                this.FontFamily = new FontFamily("Meiryo UI");
                MessageBox.Show("This font setting is invalid.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            finally
            {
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
            // The current colour's RGB seeds the dialog; alpha is not passed.
            dlg.Color = System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen channels, A included, go into a new brush that replaces the old one
                // through Foreground, so bindings are notified.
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
    }
}
