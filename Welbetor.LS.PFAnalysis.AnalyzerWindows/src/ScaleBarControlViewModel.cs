/*
 * Holds the state of one scale bar drawn over an image (position, rotation, length, tick spacing,
 * caption offset, colours and font) as change-notifying properties for binding. The constructor
 * seeds a 100 px length and calls UpdateScale. UpdateScale works out micrometres per displayed
 * pixel from the camera pixel size, the lens magnification and calibration ratio, the zoom, the
 * binning and the current protocol's binning factor, then snaps the bar length to a whole number
 * of micrometres. Setting ScaleStep picks the tick step in micrometres and recomputes Space_pixel
 * from Scale_um, so Scale_um has to be filled in first. FontOptionCommand opens Windows Forms
 * dialogs and copies the choice back into the properties, and DeleteCommand passes this instance
 * to the Delete callback.
 */
#region using

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFUtility.Utility;

#endregion using

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ScaleBarControlViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region const

        /// <summary>
        /// この幅以下にする事は出来ない
        /// </summary>
        private const double MIN_BAR_WIDTH_PIXCEL = 10d;

        /// <summary>
        /// この幅以下にする事は出来ない
        /// </summary>
        private const double MIN_BAR_HEIGHT_PIXCEL = 12d;

        #endregion const

        #region fields

        /// <summary>
        /// スケールバーのフォントの変更
        /// </summary>
        private RelayCommand<object> fontOptionCommand = null;

        /// <summary>
        /// Created lazily by DeleteCommand on first read, so every read returns the same command
        /// instance.
        /// </summary>
        private RelayCommand deleteCommand = null;

        #endregion fields

        #region properties
        public bool IsShowCaption
        {
            get
            {
                return isShowCaption;
            }
            set
            {
                isShowCaption = value;
                RaisePropertyChanged(nameof(IsShowCaption));
            }
        }

        /// <summary>
        /// Tick step in micrometres. ChangeResolution sets it to 1, 5 or 10, and the Space_pixel
        /// calculations read the backing field.
        /// </summary>
        public double Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                resolution = value;
                RaisePropertyChanged(nameof(Resolution));
            }
        }

        /// <summary>
        /// The 30 px field default is never seen from outside, because Initialize sets this to 100
        /// during construction.
        /// </summary>
        public double CanvasLeft
        {
            get
            {
                return canvasLeft;
            }
            set
            {
                canvasLeft = value;
                RaisePropertyChanged(nameof(CanvasLeft));
            }
        }

        public double CanvasTop
        {
            get
            {
                return canvasTop;
            }
            set
            {
                canvasTop = value;
                RaisePropertyChanged(nameof(CanvasTop));
            }
        }

        /// <summary>
        /// Bar length in display pixels. ScaleLength_um is derived from it, so both properties are
        /// raised together.
        /// </summary>
        public double LineLength_pixel
        {
            get
            {
                return _lineLength_pixel;
            }
            set
            {
                // Values below 10 are clamped to 10 instead of rejected, so the bar can never
                // collapse.
                if (MinBarWidth_pixel > value)
                {
                    _lineLength_pixel = MIN_BAR_WIDTH_PIXCEL;
                }
                else
                {
                    _lineLength_pixel = value;
                }
                RaisePropertyChanged(nameof(LineLength_pixel));
                // ScaleLength_um depends on both this length and Scale_um. The Scale_um setter
                // does not raise it, so this line is what refreshes the caption after UpdateScale
                // rescales.
                RaisePropertyChanged(nameof(ScaleLength_um));
            }
        }

        public double CenterX
        {
            get
            {
                return centerX;
            }
            set
            {
                centerX = value;
                RaisePropertyChanged(nameof(CenterX));
            }
        }

        public double CenterY
        {
            get
            {
                return centerY;
            }
            set
            {
                centerY = value;
                RaisePropertyChanged(nameof(CenterY));
            }
        }

        public double Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
                RaisePropertyChanged(nameof(Angle));
            }
        }

        public double MarginCaptionLeft
        {
            get
            {
                return marginCaptionLeft;
            }
            set
            {
                marginCaptionLeft = value;
                RaisePropertyChanged(nameof(MarginCaptionLeft));
                // OffsetMargin is built from both caption margins, so each margin setter raises it
                // too.
                RaisePropertyChanged(nameof(OffsetMargin));
            }
        }

        public double MarginCaptionTop
        {
            get
            {
                return marginCaptionTop;
            }
            set
            {
                marginCaptionTop = value;
                RaisePropertyChanged(nameof(MarginCaptionTop));
                RaisePropertyChanged(nameof(OffsetMargin));
            }
        }

        /// <summary>
        /// Captionのオフセットで使う
        /// </summary>
        public Thickness OffsetMargin
        {
            get { return new Thickness(marginCaptionLeft, marginCaptionTop, 0, 0); }
        }

        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                RaisePropertyChanged(nameof(Scale));
            }
        }

        /// <summary>
        /// スケールバーの最小幅
        /// </summary>
        public double MinBarWidth_pixel
        {
            get
            {
                return MIN_BAR_WIDTH_PIXCEL;
            }
        }
        /// <summary>
        /// Exposed for binding only. No setter in this class reads it.
        /// </summary>
        public double MinBarHeight_pixel
        {
            get
            {
                return MIN_BAR_HEIGHT_PIXCEL;
            }
        }

        public double BarHeight_pixel
        {
            get
            {
                return barHeight_pixel;
            }
            set
            {
                barHeight_pixel = value;
                RaisePropertyChanged(nameof(BarHeight_pixel));
            }
        }

        /// <summary>
        /// Caption length in micrometres: micrometres per pixel times bar length. For example, 0.65
        /// um/px × 100 px gives 65 um.
        /// </summary>
        public double ScaleLength_um
        {
            get
            {
                return Scale_um * LineLength_pixel;
            }
        }

        /// <summary>
        /// Captionに表示する用のスケール単位（um）
        /// </summary>
        private double Scale_um
        {
            // Micrometres per displayed pixel. It stays zero until UpdateScale runs.
            get
            {
                return _scale_um;
            }
            set
            {
                _scale_um = value;
                RaisePropertyChanged(nameof(Scale_um));
            }
        }

        /// <summary>
        /// 測定単位から１メモリを表現する距離を求める
        /// </summary>
        public double Space_pixel
        {
            get
            {
                return space_pixel;
            }
            set
            {
                space_pixel = value;
                RaisePropertyChanged(nameof(Space_pixel));
            }
        }

        /// <summary>
        /// Space_pixel corrected by the lens calibration ratio. A ratio of 1 leaves it unchanged.
        /// </summary>
        public double Space_pixel_Calibed
        {
            get
            {
                // No setter in this class raises a change notification for this property, so a
                // binding only picks up a new value when something else makes it read again.
                return Space_pixel * (double)(double)MagCalibRatio;
            }
        }

        public Brush BarBrush
        {
            get
            {
                return barBrush;
            }
            set
            {
                barBrush = value;
                RaisePropertyChanged(nameof(BarBrush));
            }
        }

        /// <summary>
        /// Called by DeleteCommand with this instance, so the owner can remove the bar. It has to
        /// be assigned before the command runs, because it is invoked without a null check.
        /// </summary>
        public Action<ScaleBarControlViewModel> Delete
        {
            get
            {
                return delete;
            }
            set
            {
                delete = value;
                RaisePropertyChanged(nameof(Delete));
            }
        }

        //目的の値を求めるためにObjectLensの倍率を使用
        public int ObjectiveLensMagnification
        {
            get
            {
                // The backing field is a double and is truncated here. For example, a stored 2.5
                // reads back as 2.
                return (int)objectiveLensMagnification;
            }
            set
            {
                objectiveLensMagnification = value;
                RaisePropertyChanged(nameof(ObjectiveLensMagnification));
            }
        }

        /// <summary>
        /// 単位[um]スケールバーの間隔（1[um] or 5[um]）
        /// </summary>
        public EScaleStep ScaleStep
        {
            // Setting the step also recomputes Resolution and Space_pixel. Scale_um must already
            // be set, or the division runs on zero.
            get
            {
                return scaleStep;
            }
            set
            {
                // The field is written before ChangeResolution runs, because that method branches
                // on the field rather than on the property.
                scaleStep = value;

                // Recomputes Resolution and Space_pixel from the new step. ScaleStep is the only
                // public path that updates both.
                ChangeResolution();
                RaisePropertyChanged(nameof(ScaleStep));
            }
        }

        public decimal MagCalibRatio
        {
            get
            {
                return magCalibRatio;
            }
            set
            {
                // Changing the ratio here does not recompute Space_pixel. UpdateScale sets the
                // ratio before it computes the spacing.
                magCalibRatio = value;
                RaisePropertyChanged(nameof(MagCalibRatio));
            }
        }
        public decimal CorrectedLenz
        {
            get
            {
                // For example, a 20x lens with a ratio of 1.05 gives 21.
                return (decimal)ObjectiveLensMagnification * MagCalibRatio;
            }
        }

        public Type SearchParentType
        {
            get
            {
                return searchParentType;
            }
            set
            {
                searchParentType = value;
                RaisePropertyChanged(nameof(SearchParentType));
            }
        }


        private bool isShowCaption = true;

        private double resolution = 5d;

        private double canvasLeft = 30d;

        private double canvasTop = 10d;

        /// <summary>
        /// Replaced during construction: Initialize sets 100, and UpdateScale then snaps it.
        /// </summary>
        private double _lineLength_pixel = 10d;

        private double _scale_um;

        private double space_pixel;

        private Action<ScaleBarControlViewModel> delete;

        /// <summary>
        /// UpdateScale writes this field directly, so no notification is raised for
        /// ObjectiveLensMagnification or CorrectedLenz at that point.
        /// </summary>
        private double objectiveLensMagnification;

        /// <summary>
        /// Left at the enum default until Initialize assigns S5 through the property, which is what
        /// runs ChangeResolution.
        /// </summary>
        private EScaleStep scaleStep;

        private ScaleBarControlView.EMode viewMode;
        public ScaleBarControlView.EMode ViewMode
        {
            get
            {
                return viewMode;
            }
            set
            {
                viewMode = value;
                RaisePropertyChanged(nameof(ViewMode));
            }
        }

        private int strokeThickness = 2;
        public int StrokeThickness
        {
            get { return strokeThickness; }
            set
            {
                strokeThickness = value;
                RaisePropertyChanged(nameof(StrokeThickness));
            }
        }

        private int fontSize = 16;
        public int FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
                RaisePropertyChanged(nameof(FontSize));
            }
        }

        /// <summary>
        /// FontChange passes this family's string form to a System.Drawing.Font. If that name can't
        /// be used, the catch block replaces the family with a fixed fallback.
        /// </summary>
        private FontFamily fontFamily = new FontFamily();
        public FontFamily FontFamily
        {
            get
            {
                return fontFamily;
            }
            set
            {
                fontFamily = value;
                RaisePropertyChanged(nameof(FontFamily));
            }
        }

        private System.Windows.FontStyle fontStyle;
        public System.Windows.FontStyle FontStyle
        {
            get
            {
                return fontStyle;
            }
            set
            {
                fontStyle = value;
                RaisePropertyChanged(nameof(FontStyle));
            }
        }

        private System.Windows.FontWeight fontWeight;
        public System.Windows.FontWeight FontWeight
        {
            get
            {
                return fontWeight;
            }
            set
            {
                fontWeight = value;
                RaisePropertyChanged(nameof(FontWeight));
            }
        }

        /// <summary>
        /// FontChange casts this to SolidColorBrush. Assigning any other brush type sends
        /// FontChange into its catch block.
        /// </summary>
        private Brush foreground = new SolidColorBrush(Colors.Yellow);
        public Brush Foreground
        {
            get
            {
                return foreground;
            }
            set
            {
                foreground = value;
                RaisePropertyChanged(nameof(Foreground));
            }
        }

        //プロバイダー
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                // Looks up the global provider on every read. UpdateScale reaches through it to
                // the protocol's channel setting for the binning factor.
                return AppProvider.Current.WindowItem;
            }
        }

        #endregion properties

        #region バインディング用プロパティ

        #region 座標と角度

        private double centerX;

        private double centerY;

        private double angle;

        /// <summary>
        /// Captionの位置をズラす値
        /// </summary>
        private double marginCaptionLeft = 34d;

        /// <summary>
        /// Captionの位置をズラす値
        /// </summary>
        private double marginCaptionTop = 20d;

        #endregion 座標と角度

        #region 視点の表示倍率 & 軸の太さ & バーの太さ

        /// <summary>
        /// スケールバーの間隔を求める計算に使う
        /// </summary>
        public double scale = 1;

        /// <summary>
        /// Default bar thickness, equal to MIN_BAR_HEIGHT_PIXCEL.
        /// </summary>
        private double barHeight_pixel = 12d;

        #endregion 視点の表示倍率 & 軸の太さ & バーの太さ

        #region viewmode = Dialog時

        /// <summary>
        /// A solid brush by default, which the cast in ForegroundChange relies on. Assigning a
        /// non-solid brush makes that cast throw.
        /// </summary>
        private System.Windows.Media.Brush barBrush = System.Windows.Media.Brushes.Yellow;

        #endregion viewmode = Dialog時

        #region 対物の補正

        /// <summary>
        /// UpdateScale overwrites this from the lens, so 1 only applies before the first scale
        /// update.
        /// </summary>
        private decimal magCalibRatio = 1m;

        #endregion 対物の補正

        private System.Type searchParentType = typeof(ImageViewControlWithRegion);

        #endregion バインディング用プロパティ

        /// <summary>
        /// Callers that do not pass a parent type keep the default, ImageViewControlWithRegion.
        /// </summary>
        public ScaleBarControlViewModel(ObjectiveLens lens, Camera camera, int binning, int frameWidth, int frameHeight, double scale)
        {
            // The scale argument is the zoom used by UpdateScale. It is not copied into the Scale
            // property.
            Initialize(lens, camera, binning, frameWidth, frameHeight, scale);
        }

        public ScaleBarControlViewModel(ObjectiveLens lens, Camera camera, int binning, int frameWidth, int frameHeight, double scale, System.Type type)
        {
            Initialize(lens, camera, binning, frameWidth, frameHeight, scale);
            // Assigned after Initialize, so the default parent type is still in place while
            // Initialize runs.
            this.SearchParentType = type;
        }

        /// <summary>
        /// Lazily created. The bound command parameter selects the action in
        /// FontOptionCommandExecute.
        /// </summary>
        public ICommand FontOptionCommand
        {
            get
            {
                if (fontOptionCommand == null)
                {
                    fontOptionCommand = new RelayCommand<object>(FontOptionCommandExecute);
                }
                return fontOptionCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(() =>
                    {
                        // Passes this instance, so the callback can tell which bar asked to be
                        // removed.
                        Delete(this);
                    });
                }
                return deleteCommand;
            }
        }

        /// <summary>
        /// The order matters. LineLength_pixel is seeded first so that UpdateScale has a length to
        /// snap. ScaleStep is set last because ChangeResolution divides by Scale_um, which
        /// UpdateScale fills in.
        /// </summary>
        private void Initialize(ObjectiveLens lens, Camera camera, int binning, int frameWidth, int frameHeight, double scale)
        {
            //初回
            LineLength_pixel = 100d;
            // Worked example, assuming a 6.5 um sensor pixel, a 20x lens, ratio 1, zoom 1 and
            // binning 1. Scale_um = 6.5/(20×1)/1×1 = 0.325 um/px, so one micrometre is 1/0.325 ≈
            // 3.077 px. The 100 px seed is snapped with (int)((100 + 1.538)/3.077) = 33, giving 33
            // × 3.077 ≈ 101.54 px, exactly 33 um. After a protocol binning factor of 1,
            // Space_pixel = 5/(0.325×1) ≈ 15.38 px per 5 um tick, and the second snap keeps 101.54
            // px.
            UpdateScale(lens, camera, binning, frameWidth, frameHeight, scale);

            // Position is set after the scale update. UpdateScale does not read it, so this order
            // is not required.
            CanvasTop = 100d;
            CanvasLeft = 100d;
            // Selects the 5 um step and recomputes Space_pixel. It must follow UpdateScale because
            // it divides by Scale_um, which is zero before then.
            ScaleStep = EScaleStep.S5;
        }

        /// <summary>
        /// スケールを求めます
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="camera">カメラ</param>
        /// <param name="binning">ビニング</param>
        /// <param name="frameWidth">ImageControlの幅</param>
        /// <param name="frameHeight">ImageControlの高さ</param>
        /// <param name="scale">ズーム倍率</param>
        public void UpdateScale(ObjectiveLens lens, Camera camera, int binning, double frameWidth, double frameHeight, double scale)
        {
            //センサーの画素寸法
            double sensorPixelSizeX = camera.CameraPixelSizeX;

            //レンズの倍率
            objectiveLensMagnification = lens.Magnification;

            //補正比率
            MagCalibRatio = (decimal)lens.MagnificationRatio;

            //倍率を反映させたスケールを求める
            Scale_um = sensorPixelSizeX / (objectiveLensMagnification * (double)MagCalibRatio) / scale * binning;

            //始点側から整数値で終わるように、終点を動かすために始点から終点までの間に、
            //１の位置にスケールがあったら、終点を少し増やしてみて、
            //大きくしすぎたかを判断するために、その時の終点を整数値に丸める。
            var sv = (int)((LineLength_pixel + (1 / Scale_um) * 0.5) / (1 / Scale_um)) * (1 / Scale_um);

            // Applies the binning factor from the current protocol on top of the binning argument.
            // The provider chain must be populated here.
            Scale_um = Scale_um * WindowItemProvider.EditProtocol.Source.ChannelSetting.BinningFactor;

            //目的スケール間が整数値で出てくるように、調整する
            Space_pixel = this.resolution / (Scale_um * (double)MagCalibRatio);

            //終点を整数値（による始点からの距離で逆算した値）になるように、少し終点を小さくしたり、大きくしたりする。
            var minValue = 1 / Scale_um;
            // Snaps the length again with the rescaled Scale_um, so the whole-micrometre rule
            // holds after the binning factor is applied.
            LineLength_pixel = (int)((sv + minValue * 0.5) / minValue) * minValue;

        }

        /// <summary>
        /// Maps the step to a tick spacing in micrometres: Auto gives 1, S5 gives 5, and any other
        /// value gives 10. Space_pixel is then recomputed from it.
        /// </summary>
        private void ChangeResolution()
        {
            // S1 maps to a 1 um step even though the inline note calls it Auto.
            if (EScaleStep.S1 == scaleStep)
            {//Auto選択時
                Resolution = 1;
            }
            else if (EScaleStep.S5 == scaleStep)
            {//5選択時
                Resolution = 5;
            }
            else
            {
                // The constant is used here only for its value, 10, which becomes a 10 um tick
                // step rather than a pixel width.
                Resolution = MIN_BAR_WIDTH_PIXCEL;
            }

            // Same formula as in UpdateScale. For example, with Scale_um 0.325 and ratio 1, a 10
            // um step gives 10/0.325 ≈ 30.77 px between ticks.
            Space_pixel = this.resolution / (Scale_um * (double)MagCalibRatio);
        }

        /// <summary>
        /// The parameter is matched by its string form, "Color" or "Font". Any other value does
        /// nothing, and null throws.
        /// </summary>
        private void FontOptionCommandExecute(object parameter)
        {
            // Font・・・フォント変更　最小幅の変更
            // Color・・・フォント＆バーの色変更

            //色
            if (parameter.ToString() == "Color")
            {
                // The two string checks are independent, but a parameter can only equal one of
                // them, so at most one dialog opens.
                ForegroundChange();
            }

            //フォント
            if (parameter.ToString() == "Font")
            {
                FontChange();
            }
        }

        /// <summary>
        /// Lets the user pick a new bar colour, seeded with the current one. Cancelling leaves
        /// BarBrush unchanged.
        /// </summary>
        private void ForegroundChange()
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();

            //今の色状態で表示
            System.Windows.Media.SolidColorBrush brush = (System.Windows.Media.SolidColorBrush)BarBrush;
            // Only red, green and blue are copied, so the dialog always starts from an opaque
            // version of the current colour.
            dialog.Color = System.Drawing.Color.FromArgb((int)brush.Color.R, (int)brush.Color.G, (int)brush.Color.B);

            // Shows a modal Windows Forms dialog and blocks until the user closes it.
            if ((dialog.ShowDialog()) == System.Windows.Forms.DialogResult.OK)
            {
                var changedBrash = new System.Windows.Media.SolidColorBrush();
                var color = new System.Windows.Media.Color();

                color.B = dialog.Color.B;
                color.R = dialog.Color.R;
                color.G = dialog.Color.G;
                // The alpha comes from the dialog colour, so the new brush is normally opaque.
                color.A = dialog.Color.A;

                changedBrash.Color = color;

                var newBarBrush = changedBrash;
                // Only BarBrush is replaced. Foreground, which colours the caption text, keeps its
                // value.
                this.BarBrush = newBarBrush;
            }
        }

        /// <summary>
        /// Opens the font dialog seeded with the current family, size and caption colour, then
        /// copies family, size, weight and style back. Any exception inside the try falls back to a
        /// fixed family and shows a message box.
        /// </summary>
        private void FontChange()
        {
            System.Windows.Forms.FontDialog fontDlg = new System.Windows.Forms.FontDialog();

            // The try also covers creating the seed font and the Foreground cast, so failures
            // there reach the catch without the dialog opening.
            try
            {
                //使うフォントを作成
                System.Drawing.Font baseFont = new System.Drawing.Font(this.FontFamily.ToString(), this.FontSize);

                //現在のフォントをフォント選択ダイアログに表示する
                fontDlg.Font = baseFont;

                //カラー情報を反映する
                System.Windows.Media.SolidColorBrush brush = (System.Windows.Media.SolidColorBrush)Foreground;
                // The caption colour is passed to the dialog without alpha. Since ShowEffects is
                // off, it is not shown and is not read back.
                fontDlg.Color = System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);

                //縦書きのフォント名を表示しない
                fontDlg.AllowVerticalFonts = false;
                //[色]や[効果]等を表示しない
                fontDlg.ShowEffects = false;
                //表示するフォントを等間隔フォントに制限しない
                fontDlg.FixedPitchOnly = false;
                //ベクトルフォントの選択を許可する
                fontDlg.AllowVectorFonts = true;

                //ダイアログを表示する
                if (fontDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //選択されたフォントTextBoxのフォントを変更する
                    System.Drawing.Font selecteFont = fontDlg.Font;
                    // GetName(0) takes the family name for the neutral language, which WPF then
                    // resolves as a family name.
                    this.FontFamily = new FontFamily(selecteFont.FontFamily.GetName(0).ToString());
                    // The point size is truncated to an integer. For example, 10.5 becomes 10.
                    this.FontSize = (int)selecteFont.Size;

                    //スタイルを反映させる

                    if (selecteFont.Style.ToString().Contains(System.Drawing.FontStyle.Regular.ToString()))
                    {
                        // Regular is the zero flag, and combined styles print as "Bold, Italic",
                        // so this branch matches only a plain style and resets weight and slant
                        // before the checks below.
                        this.FontWeight = System.Windows.FontWeights.Normal;
                        this.FontStyle = System.Windows.FontStyles.Normal;
                    }
                    if (selecteFont.Style.ToString().Contains(System.Drawing.FontStyle.Bold.ToString()))
                    {
                        // Bold and Italic are tested separately, so a Bold Italic choice sets both
                        // FontWeight and FontStyle.
                        this.FontWeight = System.Windows.FontWeights.Bold;
                    }
                    if (selecteFont.Style.ToString().Contains(System.Drawing.FontStyle.Italic.ToString()))
                    {
                        this.FontStyle = System.Windows.FontStyles.Italic;
                    }

                    //新しく作成した物に置き換え
                    System.Drawing.Font newFont = new System.Drawing.Font(this.FontFamily.ToString(), this.FontSize);
                }
            }
            catch
            {
                // Only the family is reset here. A FontSize, weight or style already copied before
                // the exception keeps its new value.
                this.FontFamily = new FontFamily("Meiryo UI");

                System.Windows.MessageBox.Show("This font setting is invalid.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            finally
            {
                // Runs on success, on cancel and after the catch block, so the dialog's resources
                // are always released.
                fontDlg.Dispose();
            }
        }
    }
}
