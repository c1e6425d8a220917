/*
 * Holds the display settings for one image channel: visibility, automatic or manual contrast
 * limits, gamma, color and view mode. It builds a histogram of the channel's image for a slider
 * canvas. Contrast and flag setters write through to Source.ViewSetting, raise change
 * notifications and then call the owner's per-channel callbacks. Suppression flags and the
 * linkedHistgramRangeFromContrast field let internal code write a value without firing those
 * callbacks or changing the plotted range. The expected order is SetImageData, then
 * UpdateHistogram (which needs UIWidth_pixel), then UpdateHistogramPlotPoints (which needs the
 * canvas height); when no image is set, every callback is a no-op.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ChannelImagePresentationParamViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Maps the exact runtime type of the image passed to SetImageData to the builder that bins
        /// it. UpdateHistogram looks up the key with GetType(), so a subclass of a registered type
        /// is not matched, and the Dictionary indexer throws KeyNotFoundException for a type with
        /// no builder.
        /// </summary>
        private Dictionary<Type, IMakeUIHistogram> MakeUIHistogramFactory = new UIHistogramFactory();

        /// <summary>
        /// The last histogram built or passed in. RedrawForManualContrast and the parameterless
        /// UpdateHistogramPlotPoints reuse it, so a contrast change can redraw without binning the
        /// image again.
        /// </summary>
        private Histogram histogram;
        /// <summary>
        /// Cached separately from Source.ViewSetting.GammaValue; UpdateViewSetting reloads it from
        /// the source, and the GammaValue setter writes both.
        /// </summary>
        private double gammaValue = 1;

        // only use from OnUserContrastChanged
        private bool suppressOnUserContrastChanged = false;
        // only use from OnUserIsVisibleChanged
        private bool suppressOnUserIsVisibleChanged = false;
        // only use from OnAutoContrastEnabledChanged
        private bool suppressOnAutoContrastEnabledChanged = false;
        // only use from SetContrastMinNoEvent and SetContrastMaxNoEvent
        private bool suppressContrastRangeCheck = false;

        /// <summary>
        /// When true, the contrast setters skip the notifications for slider position, width and
        /// gradient bitmap. Nothing in this class sets it, so those notifications are always raised
        /// here.
        /// </summary>
        private bool suppressContrastUILink = false;

        /// <summary>
        /// While true, every contrast setter moves the matching histogram range end to the new
        /// contrast value. While false, the range only widens when the new value falls outside it.
        /// Slider drags and automatic contrast clear it briefly, so dragging inside the plotted
        /// range does not rescale the axis under the cursor.
        /// </summary>
        private bool linkedHistgramRangeFromContrast = true;
        /// <summary>
        /// The channel image, as given to SetImageData. Null means there is no image:
        /// CanContrastChanged is then false and the callbacks become no-ops. Its runtime type
        /// selects the histogram builder and decides IsUshortImage.
        /// </summary>
        private object imageDataForHisto;
        private bool isAdvance;//コントラスト調整範囲が未コントラスト時のヒストグラムのMin,Maxを越えて設定する機能.

        public ChannelImagePresentationParamViewModel(ChannelImagePresentationParam source)
        {
            Source = source;
        }


        public ChannelImagePresentationParam Source { get; set; }

        public int ChannelNumber { get { return Source.Channel.Number; } }

        /// <summary>
        /// The setter writes to the view setting and notifies bindings before it calls the owner,
        /// so the owner sees the new value; the callback is skipped while its suppression flag is
        /// set.
        /// </summary>
        public bool IsVisible
        {
            get { return Source.ViewSetting.IsVisible; }
            set
            {
                Source.ViewSetting.IsVisible = value;
                RaisePropertyChanged(() => IsVisible);
                if (!suppressOnUserIsVisibleChanged)
                {
                    OnUserIsVisibleChanged(ChannelNumber);
                }
            }
        }

        public bool IsAdvance
        {
            get { return isAdvance; }
            set
            {
                isAdvance = value;
                RaisePropertyChanged(() => IsAdvance);
            }
        }

        /// <summary>
        /// True for 16-bit ImageData, and also while no image is set. Other types, such as image
        /// stacks, count as floating point. This choice sets how RoundValue rounds values and
        /// whether normalized slider values snap to whole numbers.
        /// </summary>
        public bool IsUshortImage
        {
            get
            {
                if (imageDataForHisto is ImageData || imageDataForHisto == null)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsPseudo
        {
            get
            {
                if (this.ViewMode != ImageViewModeType.Pseudo)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The setter always stores the value and raises notifications. Only when the change is not
        /// silent does it tell the owner, rebuild the histogram from the image and recompute the
        /// plot, because switching modes can change the plotted range (auto mode widens it to cover
        /// the contrast). SetIsAutoContrastEnabledNoEvent skips that whole block.
        /// </summary>
        public bool IsAutoContrastEnabled
        {
            get { return Source.ViewSetting.IsAuto; }
            set
            {
                Source.ViewSetting.IsAuto = value;
                RaisePropertyChanged(() => IsAutoContrastEnabled);
                RaisePropertyChanged(() => IsManual);
                if (!suppressOnAutoContrastEnabledChanged)
                {
                    OnIsAutoContrastEnabledChanged(ChannelNumber);
                    UpdateHistogram();
                    UpdateHistogramPlotPoints();
                    RaisePropertyChanged(() => HistogramRangeMin);
                    RaisePropertyChanged(() => HistogramRangeMax);
                }
            }
        }

        public bool IsManual => !IsAutoContrastEnabled;

        /// <summary>
        /// The getter returns the stored value rounded by RoundValue. The setter clamps the value,
        /// stores it, moves or widens the histogram range, then notifies the dependent properties
        /// and finally the owner, unless a suppression flag is set.
        /// </summary>
        public double ContrastMin
        {
            get
            {
                return RoundValue(Source.ViewSetting.MinContrast);
            }
            set
            {
                // A requested minimum is kept only while it stays below ManualMinSettingMax, which
                // is the current maximum minus one, unless the range check is suppressed or
                // IsAdvance is set. Example: with ContrastMax 1000 a request of 1200 is stored as
                // 999.
                double inContrastMin = suppressContrastRangeCheck || value < ManualMinSettingMax || IsAdvance ? value : ManualMinSettingMax;

                // Exact comparison against the raw stored value. Writing the same value returns
                // early, with no notification and no callback.
                if (Source.ViewSetting.MinContrast == inContrastMin)
                {
                    return;
                }

                Source.ViewSetting.MinContrast = inContrastMin;

                // With linking on, the range minimum follows the contrast minimum. With linking
                // off, it only moves down to show a contrast minimum that lies left of the plotted
                // range. Either way the plot is rebuilt from the stored histogram using the new
                // range.
                if (linkedHistgramRangeFromContrast || inContrastMin < HistogramRangeMin)
                {
                    HistogramRangeMin = inContrastMin;
                    RedrawForManualContrast();
                }
                RaisePropertyChanged(() => ContrastMin);
                RaisePropertyChanged(() => ContrastMin_norm);
                // The maximum's lower spin limit is derived from this minimum, so bindings must
                // read it again.
                RaisePropertyChanged(() => ManualMaxSettingMin);
                if (!suppressContrastUILink)
                {
                    RaisePropertyChanged(() => UIContrastMinPos);
                    RaisePropertyChanged(() => UIContrastMaxPos);
                    RaisePropertyChanged(() => UIContrastWidth);
                    RaisePropertyChanged(() => BitmapGradient);
                }
                if (!suppressOnUserContrastChanged)
                {
                    OnUserContrastChanged(ChannelNumber);
                }
            }
        }

        /// <summary>
        /// The contrast minimum as a fraction of the plotted histogram range. Example: range 100 to
        /// 1100 with ContrastMin 350 gives (350 - 100) / 1000 = 0.25. A collapsed range divides by
        /// ManualMaxSettingMax instead of by zero.
        /// </summary>
        public double ContrastMin_norm
        {
            get
            {
                double range = GetHistoPlotRange();

                return (ContrastMin - HistogramRangeMin) / range;
            }
            // The setter is the slider's input. With the example range, 0.25 maps back to 0.25 *
            // 1000 + 100 = 350; for 16-bit images the value is floored so the slider lands on a
            // whole grey level.
            set
            {
                double range = GetHistoPlotRange();
                double convertValue = (value * range) + HistogramRangeMin;

                if (IsUshortImage)
                {
                    convertValue = Math.Floor(convertValue);
                }

                // ユーザによるコントラストスライダの変更
                if (ContrastMax > convertValue)
                {
                    // The value is applied only when it stays below the current maximum, so the
                    // slider cannot cross the other end. It is written silently with linking off,
                    // which skips the range clamp and leaves the axis in place. The mode is then
                    // switched to manual without side effects, and the owner gets a single
                    // callback at the end.
                    linkedHistgramRangeFromContrast = false;
                    SetContrastMinNoEvent(convertValue);
                    linkedHistgramRangeFromContrast = true;
                    SetIsAutoContrastEnabledNoEvent(false);
                    OnUserContrastChanged(ChannelNumber);
                }
            }
        }

        /// <summary>
        /// Mirrors ContrastMin: the getter rounds, the setter clamps to at least
        /// ManualMaxSettingMin unless unchecked or IsAdvance, then moves or widens the histogram
        /// range maximum and notifies bindings and the owner.
        /// </summary>
        public double ContrastMax
        {
            get
            {
                return RoundValue(Source.ViewSetting.MaxContrast);
            }
            set
            {
                // Example: with ContrastMin 200 the lowest kept maximum is 201, so a request of
                // 150 is stored as 201.
                double inContrastMax = suppressContrastRangeCheck || value > ManualMaxSettingMin || IsAdvance ? value : ManualMaxSettingMin;

                if (Source.ViewSetting.MaxContrast == inContrastMax)
                {
                    return;
                }

                Source.ViewSetting.MaxContrast = inContrastMax;

                // Linked: the range maximum follows the contrast maximum. Unlinked: it only grows
                // to take in a contrast maximum beyond the plotted range.
                if (linkedHistgramRangeFromContrast || inContrastMax > HistogramRangeMax)
                {
                    HistogramRangeMax = inContrastMax;
                    RedrawForManualContrast();
                }
                RaisePropertyChanged(() => ContrastMax);
                RaisePropertyChanged(() => ContrastMax_norm);
                RaisePropertyChanged(() => ManualMinSettingMax);
                if (!suppressContrastUILink)
                {
                    RaisePropertyChanged(() => UIContrastMinPos);
                    RaisePropertyChanged(() => UIContrastMaxPos);
                    RaisePropertyChanged(() => UIContrastWidth);
                    RaisePropertyChanged(() => BitmapGradient);
                }
                if (!suppressOnUserContrastChanged)
                {
                    OnUserContrastChanged(ChannelNumber);
                }
            }
        }

        /// <summary>
        /// Same mapping as ContrastMin_norm for the upper end. For 16-bit images the setter rounds
        /// up with Ceiling, so the two ends round away from each other.
        /// </summary>
        public double ContrastMax_norm
        {
            get
            {
                double range = GetHistoPlotRange();

                return (ContrastMax - HistogramRangeMin) / range;
            }
            set
            {
                double range = GetHistoPlotRange();
                double convertValue = (value * range) + HistogramRangeMin;

                if (IsUshortImage)
                {
                    convertValue = Math.Ceiling(convertValue);
                }

                // ユーザによるコントラストスライダの変更
                if (ContrastMin < convertValue)
                {
                    // The value is accepted only when it lies above the current minimum. It is
                    // written silently with linking off, then the mode is forced to manual and the
                    // owner is called once.
                    linkedHistgramRangeFromContrast = false;
                    SetContrastMaxNoEvent(convertValue);
                    linkedHistgramRangeFromContrast = true;
                    SetIsAutoContrastEnabledNoEvent(false);
                    OnUserContrastChanged(ChannelNumber);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one calls the owner on every set, even while
        /// suppressOnUserContrastChanged is set, and it does not compare the new value with the old
        /// one.
        /// </summary>
        public double GammaValue
        {
            get { return gammaValue; }
            set
            {
                gammaValue = value;
                Source.ViewSetting.GammaValue = gammaValue;
                RaisePropertyChanged(() => GammaValue);
                RaisePropertyChanged(() => BitmapGradient);
                OnUserContrastChanged(ChannelNumber);
            }
        }

        private double uiGradientWidth;
        public double UIGradientWidth
        {
            get { return uiGradientWidth; }
            set
            {
                uiGradientWidth = value;
                RaisePropertyChanged(() => UIGradientWidth);
                RaisePropertyChanged(() => BitmapGradient);
            }
        }

        private double uiGradientHeight;
        public double UIGradientHeight
        {
            get { return uiGradientHeight; }
            set
            {
                uiGradientHeight = value;
                RaisePropertyChanged(() => UIGradientHeight);
                RaisePropertyChanged(() => BitmapGradient);
            }
        }

        /// <summary>
        /// A new bitmap is built on every read, so each BitmapGradient notification re-renders it.
        /// Gamma is forced to 1.0 in auto mode, so a stored gamma only shows in manual mode.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource BitmapGradient
        {
            get
            {
                var screenImageParam = new Welbetor.LS.PFAnalysis.Image.ScreenImageParameter()
                {
                    MinContrast = ContrastMin,
                    MaxContrast = ContrastMax,
                    Gamma = IsAutoContrastEnabled ? 1.0 : GammaValue,
                    Color = DisplayColor,
                    Mode = (int)this.ViewMode,
                };
                System.Windows.Media.Imaging.WriteableBitmap bitmap = null;
                // Returns null while the strip has no size yet or the histogram range has zero
                // width, because the gradient is drawn against HistogramRangeMin to
                // HistogramRangeMax.
                if (UIGradientWidth > 0 && UIGradientHeight > 0 && HistogramRangeMin != HistogramRangeMax) // 軸上に値があること
                {
                    bitmap = new System.Windows.Media.Imaging.WriteableBitmap((int)UIGradientWidth, (int)UIGradientHeight,
                                                                               96.0, 96.0, System.Windows.Media.PixelFormats.Rgb24, null);
                    Image.ScreenImageManager.CreateContrastImage((int)UIGradientWidth, (int)UIGradientHeight, screenImageParam, HistogramRangeMin, HistogramRangeMax, ref bitmap);
                }

                return bitmap;
            }
        }

        private int manualMinSettingMin;
        public int ManualMinSettingMin
        {
            get { return manualMinSettingMin; }
            set
            {
                manualMinSettingMin = value;
                RaisePropertyChanged(() => ManualMinSettingMin);
            }
        }

        /// <summary>
        /// Derived from the truncated maximum. Example: ContrastMax 1000.7 gives 999, which keeps
        /// the minimum strictly below the maximum for the setter clamp and the spin control.
        /// </summary>
        public int ManualMinSettingMax => (int)ContrastMax - 1;     // 変更不可（名前は変えています）; 手動のとき コントラストレンジを直接 変更し、
                                                                    // 自動のとき引き算により得られた コントラストレンジをスピンボタン上で確認する

        public int ManualMaxSettingMin => (int)ContrastMin + 1;       // 変更不可（名前は変えています）

        /// <summary>
        /// Upper spin limit for the maximum, and the fallback divisor in GetHistoPlotRange.
        /// UpdateViewSetting sets it to (1 &lt;&lt; bitDepth) - 1; for example 12 bits gives 4095.
        /// </summary>
        private int manualMaxSettingMax = 65535;
        public int ManualMaxSettingMax
        {
            get { return manualMaxSettingMax; }
            set
            {
                manualMaxSettingMax = value;
                RaisePropertyChanged(() => ManualMaxSettingMax);
            }
        }

        /// <summary>
        /// Lower end of the plotted value axis. All normalized positions, the plot points and the
        /// gradient use it; the contrast setters and UpdateHistogramPlotPoints move it.
        /// </summary>
        private double histogramRangeMin;
        public double HistogramRangeMin
        {
            get { return RoundValue(histogramRangeMin); }
            set
            {
                histogramRangeMin = value;
                RaisePropertyChanged(() => HistogramRangeMin);
            }
        }

        private double histogramRangeMax;
        public double HistogramRangeMax
        {
            get { return RoundValue(histogramRangeMax); }
            set
            {
                histogramRangeMax = value;
                RaisePropertyChanged(() => HistogramRangeMax);
            }
        }


        private PointCollection histogramPlotPoints;
        public PointCollection HistogramPlotPoints
        {
            get { return histogramPlotPoints; }
            private set { histogramPlotPoints = value; RaisePropertyChanged(() => HistogramPlotPoints); }
        }

        /// <summary>
        /// Pixel position of the minimum marker. Example: norm 0.25 on a 400-pixel canvas gives
        /// 100.
        /// </summary>
        public double UIContrastMinPos => ContrastMin_norm * UIWidth_pixel;

        public double UIContrastMaxPos => ContrastMax_norm * UIWidth_pixel;

        public double UIContrastWidth => UIContrastMaxPos - UIContrastMinPos;

        private double uiWidth_pixel;
        /// <summary>
        /// Canvas width in pixels. UpdateHistogram uses it as the bin count and
        /// MakeHistogramPlotPoints as the x scale, so UpdateHistogram does nothing while it is 0.
        /// </summary>
        public double UIWidth_pixel
        {
            get { return uiWidth_pixel; }
            set
            {
                uiWidth_pixel = value;
                RaisePropertyChanged(() => UIWidth_pixel);
                RaisePropertyChanged(() => UIContrastMinPos);
                RaisePropertyChanged(() => UIContrastMaxPos);
                RaisePropertyChanged(() => UIContrastWidth);
            }
        }

        private double uiHistogramCanvasHeight_pixel;
        public double UIHistogramCanvasHeight_pixel
        {
            get { return uiHistogramCanvasHeight_pixel; }
            set
            {
                uiHistogramCanvasHeight_pixel = value;
                RaisePropertyChanged(() => UIHistogramCanvasHeight_pixel);
            }
        }

        /// <summary>
        /// Falls back to white when there is no view setting, but the setter writes through without
        /// that check.
        /// </summary>
        public Color DisplayColor
        {
            get
            {
                if (Source.ViewSetting == null)
                {
                    return Colors.White;
                }

                return Source.ViewSetting.Color;
            }
            set
            {
                Source.ViewSetting.Color = value;
                if (!suppressOnUserContrastChanged)
                {
                    OnUserContrastChanged(ChannelNumber);
                }
                RaisePropertyChanged(() => DisplayColor);
                RaisePropertyChanged(() => BitmapGradient);

            }
        }

        /// <summary>
        /// Falls back to Normal when there is no view setting. The setter raises the string name
        /// "ImageViewMode", so bindings watching that name get refreshed, along with the gradient
        /// and IsPseudo.
        /// </summary>
        public ImageViewModeType ViewMode
        {
            get
            {
                if (Source.ViewSetting == null)
                {
                    return ImageViewModeType.Normal;
                }

                return Source.ViewSetting.ViewMode;
            }
            set
            {
                Source.ViewSetting.ViewMode = value;
                if (!suppressOnUserContrastChanged)
                {
                    OnUserContrastChanged(ChannelNumber);
                }
                RaisePropertyChanged("ImageViewMode");
                RaisePropertyChanged(() => BitmapGradient);
                RaisePropertyChanged(() => IsPseudo);
            }
        }

        private ColorPickerViewModel colorPickerViewModel;
        public ColorPickerViewModel ColorPickerViewModel
        {
            // Created on first read, taking the current mode and color at that moment. Its
            // callback sets the color and the mode with the per-property owner callback
            // suppressed, so the owner is told once, after both values are in place.
            get
            {
                return colorPickerViewModel ?? (colorPickerViewModel = new ColorPickerViewModel
                {
                    SelectedMode = this.ViewMode,
                    SelectedColor = this.DisplayColor,
                    ColorChanged = (color, mode) =>
                    {
                        suppressOnUserContrastChanged = true;
                        DisplayColor = color;
                        ViewMode = mode;
                        suppressOnUserContrastChanged = false;
                        OnUserContrastChanged(ChannelNumber);
                    }
                });
            }
            set
            {
                colorPickerViewModel = value;
            }
        }

        /// <summary>
        /// Gates all three owner callbacks: until SetImageData receives a non-null image, their
        /// getters return an empty lambda, so the setters can run without reaching the owner.
        /// </summary>
        public bool CanContrastChanged => imageDataForHisto != null;

        private Action<int> onUserContrastChanged;
        public Action<int> OnUserContrastChanged
        {
            // The getter is private, so outside code can register the handler but cannot invoke
            // it. If no handler has been set once an image exists, this returns null and calling
            // it throws NullReferenceException.
            private get { return CanContrastChanged ? onUserContrastChanged : (i) => { }; }
            set { onUserContrastChanged = value; }
        }

        private Action<int> onUserIsVisibleChanged;
        public Action<int> OnUserIsVisibleChanged
        {
            private get { return CanContrastChanged ? onUserIsVisibleChanged : (i) => { }; }
            set { onUserIsVisibleChanged = value; }
        }

        private Action<int> onIsAutoContrastEnabledChanged;
        public Action<int> OnIsAutoContrastEnabledChanged
        {
            private get { return CanContrastChanged ? onIsAutoContrastEnabledChanged : (i) => { }; }
            set { onIsAutoContrastEnabledChanged = value; }
        }

        // Following methods only use in silence
        private void SetIsAutoContrastEnabledNoEvent(bool value)
        {
            // Switches the mode flag without telling the owner and without rebuilding the
            // histogram; notifications for the flag and IsManual are still raised.
            suppressOnAutoContrastEnabledChanged = true;
            IsAutoContrastEnabled = value;
            suppressOnAutoContrastEnabledChanged = false;
        }

        /// <summary>
        /// Writes the minimum without the clamp against the maximum and without the owner callback.
        /// Property notifications and the range update in the setter still happen. The caller sets
        /// linkedHistgramRangeFromContrast around this call to choose whether the axis follows.
        /// </summary>
        private void SetContrastMinNoEvent(double value)
        {
            suppressContrastRangeCheck = true;
            suppressOnUserContrastChanged = true;
            ContrastMin = value;
            suppressContrastRangeCheck = false;
            suppressOnUserContrastChanged = false;
        }

        private void SetContrastMaxNoEvent(double value)
        {
            suppressContrastRangeCheck = true;
            suppressOnUserContrastChanged = true;
            ContrastMax = value;
            suppressContrastRangeCheck = false;
            suppressOnUserContrastChanged = false;
        }

        /// <summary>
        /// Applies limits computed elsewhere, index 0 as minimum and 1 as maximum, only in auto
        /// mode; manual limits are left untouched. Linking stays on, so the histogram range ends
        /// move to the new limits, and the owner is not called.
        /// </summary>
        public void UpdateContrast(double[] contrast)
        {
            if (contrast == null)
            {
                return;
            }

            // Minimum is written before maximum. Each write is unchecked, so a new pair that lies
            // wholly above or below the old pair never gets clamped against the old other end.
            if (IsAutoContrastEnabled)
            {
                SetContrastMinNoEvent(contrast[0]);
                SetContrastMaxNoEvent(contrast[1]);
            }
        }

        /// <summary>
        /// Width of the plotted axis, used to normalize slider values. A zero or negative width
        /// falls back to ManualMaxSettingMax (65535 by default), which keeps the normalized values
        /// finite.
        /// </summary>
        private double GetHistoPlotRange()
        {
            if (HistogramRangeMax - HistogramRangeMin > 0)
            {
                return HistogramRangeMax - HistogramRangeMin;
            }

            return ManualMaxSettingMax;
        }

        /// <summary>
        /// Redraws the stored histogram against the current range without recomputing the range, so
        /// a contrast setter can move HistogramRangeMin or HistogramRangeMax first and then call
        /// this.
        /// </summary>
        public void RedrawForManualContrast()
        {
            UpdateHistogramPlotPoints2(histogram);
        }

        /// <summary>
        /// Stores the histogram and then picks the plotted range before building points. In manual
        /// mode without IsAdvance the range is left as the contrast setters put it.
        /// </summary>
        public void UpdateHistogramPlotPoints(Histogram histo)
        {
            histogram = histo; // ヒストグラムを内部的に保持

            if (histogram == null)
            {
                return;
            }

            // 単純にスライダーを変更した際，
            // プロットされる範囲が委譲されていない問題を修正
            if (IsAdvance)
            {
                // A histogram with a single value, or a slider of zero width, would give a
                // zero-width axis. The histogram span is padded by one on each side, then widened
                // to take in the contrast. Example: histogram 500..500 with contrast 480..500
                // gives 480..501.
                if ((histo.Min == histo.Max) || (ContrastMin == ContrastMax))//ヒストの幅がゼロ、またはスライダーの幅がゼロ
                {
                    HistogramRangeMin = histo.Min - 1;
                    HistogramRangeMax = histo.Max + 1;

                    HistogramRangeMin = HistogramRangeMin >= ContrastMin ? ContrastMin : HistogramRangeMin;
                    HistogramRangeMax = HistogramRangeMax <= ContrastMax ? ContrastMax : HistogramRangeMax;
                }
                else
                {
                    // Otherwise the axis is the union of the histogram span and the contrast span.
                    // Example: histogram 200..700 with contrast 100..650 gives 100..700.
                    HistogramRangeMin = histo.Min >= ContrastMin ? ContrastMin : histo.Min;
                    HistogramRangeMax = histo.Max <= ContrastMax ? ContrastMax : histo.Max;
                }
            }
            else if (IsAutoContrastEnabled)
            {
                // Auto mode uses the same union, so automatically chosen limits outside the data
                // are still visible on the axis.
                HistogramRangeMin = histo.Min >= ContrastMin ? ContrastMin : histo.Min;
                HistogramRangeMax = histo.Max <= ContrastMax ? ContrastMax : histo.Max;
            }

            UpdateHistogramPlotPoints0(histo);
        }

        /// <summary>
        /// Same as the public overload, but without recomputing the range; it is used after a
        /// setter has already placed the range end.
        /// </summary>
        private void UpdateHistogramPlotPoints2(Histogram histo)
        {
            histogram = histo; // ヒストグラムを内部的に保持

            if (histogram == null)
            {
                return;
            }

            UpdateHistogramPlotPoints0(histo);
        }

        /// <summary>
        /// Truncates the canvas size to whole pixels; the point collection is replaced as a whole,
        /// so bindings get one notification.
        /// </summary>
        private void UpdateHistogramPlotPoints0(Histogram histo)
        {
            var points = MakeHistogramPlotPoints(histo, (int)UIWidth_pixel, (int)UIHistogramCanvasHeight_pixel, HistogramRangeMin, HistogramRangeMax);
            HistogramPlotPoints = points;
        }

        /// <summary>
        /// Rebinning needs an image and a non-zero width, because the width sets the bin count.
        /// When either is missing, the previous histogram is kept rather than cleared.
        /// </summary>
        public void UpdateHistogram()
        {
            if (imageDataForHisto != null)
            {
                if (UIWidth_pixel != 0)
                {
                    histogram = MakeUIHistogramFactory[imageDataForHisto.GetType()].Execution(imageDataForHisto, (int)UIWidth_pixel);
                }
            }
        }

        /// <summary>
        /// Needs both a histogram and a canvas height. It recomputes the range and the points, then
        /// raises every value that depends on the range, since moving the axis shifts all slider
        /// positions even when the contrast itself is unchanged.
        /// </summary>
        public void UpdateHistogramPlotPoints()
        {
            if (histogram != null && UIHistogramCanvasHeight_pixel != 0)
            {
                UpdateHistogramPlotPoints(histogram);
                RaisePropertyChanged(() => ContrastMin);
                RaisePropertyChanged(() => ContrastMax);
                RaisePropertyChanged(() => ContrastMin_norm);
                RaisePropertyChanged(() => ContrastMax_norm);
                RaisePropertyChanged(() => UIContrastMinPos);
                RaisePropertyChanged(() => UIContrastMaxPos);
                RaisePropertyChanged(() => UIContrastWidth);
                RaisePropertyChanged(() => UIHistogramCanvasHeight_pixel);
                RaisePropertyChanged(() => BitmapGradient);
            }
        }

        public void SetImageData(object imageData)
        {
            imageDataForHisto = imageData;
        }

        /// <summary>
        /// Expects the stored image to be ImageData or null; any other non-null type fails the cast
        /// with InvalidCastException. In auto mode the computed limits are written silently with
        /// linking off, so the axis only widens, and then the histogram and plot are rebuilt.
        /// </summary>
        public int[] GetContrast(Tuple<AnalysisChannel, ChannelViewSetting> viewCh)
        {
            var result = GetContrast((ImageData)imageDataForHisto, viewCh);

            if (result != null)
            {
                if (IsAutoContrastEnabled)
                {
                    linkedHistgramRangeFromContrast = false;
                    SetContrastMinNoEvent(result[0]);
                    SetContrastMaxNoEvent(result[1]);
                    linkedHistgramRangeFromContrast = true;
                    UpdateHistogram();
                    UpdateHistogramPlotPoints();
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the limits: in auto mode with an image it asks the contrast routine, using Otsu
        /// mode except for RHO and PL channels, which use Skip. In every other case, and when the
        /// routine returns anything but exactly two values, it falls back to the limits stored in
        /// the view setting, truncated to int.
        /// </summary>
        public int[] GetContrast(ImageData image, Tuple<AnalysisChannel, ChannelViewSetting> viewCh)
        {
            int[] result = null;

            if (image != null)
            {
                if (IsAutoContrastEnabled)
                {
                    // Only reached in auto mode with an image; viewCh is dereferenced here and in
                    // the fallback, so it must not be null.
                    var ch = viewCh.Item1.MetaCh;

                    Image.AdjustmentOfContrast.Mode mode = Image.AdjustmentOfContrast.Mode.Otsu;
                    if (ch.OpticalMethod == PFData.MetaData.OpticalMethodType.RHO || ch.OpticalMethod == PFData.MetaData.OpticalMethodType.PL)
                    {
                        mode = Image.AdjustmentOfContrast.Mode.Skip;
                    }

                    result = PFAnalysis.Image.AdjustmentOfContrast.GetContrastValueU16(
                    image.Data.ImageData,
                    image.Data.Width,
                    image.Data.Height,
                    image.Data.Stride,
                    Colors.Gray,
                    1, mode);
                }
            }
            if (result == null || result.Length != 2)
            {
                result = new int[2];
                result[0] = (int)viewCh.Item2.MinContrast;
                result[1] = (int)viewCh.Item2.MaxContrast;
            }

            return result;
        }


        // Make UI histogram for View

        private class HistParameter
        {
            /// <summary>
            /// Number of pixels passed over between samples. Builders set it to pixelCount /
            /// 250000, which keeps about a quarter million samples per image. Example: 1000 x 1000
            /// gives 4, so every fifth pixel is read.
            /// </summary>
            public int skipCount = 0;
            public int width;
            public int height;
            public int stride;
        }

        private interface IMakeUIHistogram
        {
            Type ImageType { get; }

            Histogram Execution(object image, int width);
        }

        /// <summary>
        /// Keyed by each builder's ImageType. Addition overwrites by key, so a later builder with
        /// the same type replaces an earlier one.
        /// </summary>
        private class UIHistogramFactory : Dictionary<Type, IMakeUIHistogram>
        {
            public UIHistogramFactory()
            {
                Addition(new ImageDataMakeUIHistogram());
                Addition(new ImageStackMakeUIHistogram());
                Addition(new IImageMakeUIHistogram());
            }

            private void Addition(IMakeUIHistogram hist)
            {
                this[hist.ImageType] = hist;
            }
        }

        private class ImageDataMakeUIHistogram : IMakeUIHistogram
        {
            public Type ImageType => typeof(ImageData);

            public Histogram Execution(object image, int width)
            {
                return this.MakeUIHistogram((ImageData)image, width);
            }

            /// <summary>
            /// Returns null for a missing image or zero width. One parameter entry describes the
            /// single 16-bit plane, which is passed as a ushort pointer to the raw buffer.
            /// </summary>
            unsafe private Histogram MakeUIHistogram(ImageData image, int uiWidth_pixel)
            {
                if (image == null || uiWidth_pixel == 0)
                {
                    return null;
                }

                int imageSize = image.Data.DataSize;

                int width = image.Data.Width;
                int height = image.Data.Height;
                int stride = image.Data.Stride;

                var imageParameterList = new List<HistParameter>()
                {
                    new HistParameter()
                    {
                        skipCount = (width * height) / 250000,
                        width = width,
                        height = height,
                        stride = stride,

                    },
                };

                return CreateHistogram(new ushort*[] { (ushort*)image.Data.ImageData }, imageSize, imageParameterList, uiWidth_pixel);
            }

            /// <summary>
            /// First counts every sampled 16-bit value into 65536 unmanaged counters and tracks the
            /// min and max. Then it folds the counters between min and max into uiWidth_pixel + 1
            /// bins. The unmanaged buffer is freed before returning.
            /// </summary>
            unsafe private Histogram CreateHistogram(ushort*[] imageList, int size, List<HistParameter> histParamList, int uiWidth_pixel)
            {


                int MIN = 65535;
                int MAX = 0;

                int DATA_MAX = 65536;

                // 65536 four-byte counters, one per possible ushort value, so each pixel value
                // indexes its counter directly without a range check.
                System.IntPtr hDisp = System.Runtime.InteropServices.Marshal.AllocHGlobal(DATA_MAX * 4);
                uint* pDisp = (uint*)hDisp.ToPointer();

                {
                    // AllocHGlobal does not zero memory, so the counters are cleared by hand
                    // before counting.
                    for (int i = 0; i < DATA_MAX; i++)
                    {
                        *pDisp = 0;
                        pDisp++;
                    }
                }

                ushort[] largs = new ushort[size];

                {
                    pDisp = (uint*)hDisp.ToPointer();
                    int sumCount = 0;

                    for (int i = 0; i < imageList.Length; i++)
                    {
                        byte* srcImage = (byte*)imageList[i];

                        var histParam = histParamList[i];

                        // Sample stride; skipCount 4 gives 5, so each row reads every fifth pixel.
                        int skipJump = histParam.skipCount + 1;

                        System.Array.Resize(ref largs, size / skipJump);

                        for (int y = 0; y < histParam.height; y++)
                        {
                            // The row start is computed in bytes from stride, then advanced by y %
                            // skipJump 16-bit elements. Each row starts one pixel later than the
                            // row above, so the samples form a diagonal pattern instead of the
                            // same columns every row.
                            ushort* pSrc = (ushort*)((short*)(srcImage + y * histParam.stride) + (y % skipJump));

                            // 1ピクセルごと
                            for (int x = y % skipJump; x < histParam.width; )
                            {
                                uint* temp = pDisp + *pSrc;
                                *temp = *temp + 1;

                                if (*pSrc > MAX)
                                {
                                    MAX = *pSrc;
                                }

                                if (*pSrc < MIN)
                                {
                                    MIN = *pSrc;
                                }

                                //存在値の配列
                                largs[((y * histParam.width) / skipJump) + (x / skipJump)] = *pSrc;

                                sumCount++;

                                pSrc += skipJump;
                                x += skipJump;
                            }
                        }
                    }
                }

                // ビニング数
                double DATA_BINING = (double)(MAX - MIN) / uiWidth_pixel;
                DATA_BINING = DATA_BINING == 0 ? 1 : DATA_BINING;

                // One extra slot holds the maximum value itself: with the example, value 1100 maps
                // to (1100 - 100) / 2 = 500, the last index.
                uint[] tempDisp = new uint[uiWidth_pixel + 1];

                {
                    for (int i = MIN; i <= MAX; i++)
                    {
                        ushort index = (ushort)((i - MIN) / DATA_BINING);
                        tempDisp[index] = tempDisp[index] + pDisp[i];
                    }
                }

                System.Runtime.InteropServices.Marshal.FreeHGlobal(hDisp);

                // Min, Max and Origin are in grey levels, while Data is in display bins;
                // DataBining converts between them, and MakeHistogramPlotPoints relies on the bin
                // count matching the canvas width.
                Histogram ch = new Histogram()
                {
                    Max = MAX
                    ,
                    Min = MIN
                    ,
                    Data = tempDisp
                    ,
                    DataBining = DATA_BINING
                    ,
                    SamplesCount = tempDisp.Length
                    ,
                    Origin = MIN
                };
                ch.SetMaxFrequency(tempDisp);

                // Minσ and Maxσ take the integer sample min and max.
                ch.Minσ = (int)ch.Min;
                ch.Maxσ = (int)ch.Max;
                return ch;
            }
        }

        private class ImageStackMakeUIHistogram : IMakeUIHistogram
        {
            public Type ImageType => typeof(Image.ImageStack);

            public Histogram Execution(object image, int width)
            {
                return this.MakeUIHistogram((Image.ImageStack)image, width);
            }

            /// <summary>
            /// Collects one parameter entry and one float pointer per plane in the stack. Each
            /// plane gets its own skip count from its own size.
            /// </summary>
            unsafe private Histogram MakeUIHistogram(Image.ImageStack image, int uiWidth_pixel)
            {
                if (image == null || uiWidth_pixel == 0)
                {
                    return null;
                }

                var imageParameterList = new List<HistParameter>();
                var imageList = new float*[image.Count];

                int count = 0;
                foreach (var item in image)
                {
                    int width = item.Value.Width;
                    int height = item.Value.Height;
                    int stride = item.Value.Stride;
                    var prm = new HistParameter()
                    {
                        skipCount = (width * height) / 250000,
                        width = width,
                        height = height,
                        stride = stride,
                    };
                    imageParameterList.Add(prm);
                    imageList[count] = (float*)item.Value.ImageData;
                    count++;
                }

                return CreateHistogram(imageList, imageParameterList, uiWidth_pixel);
            }


            /// <summary>
            /// Works in two passes over the same samples of 32-bit float planes. The first finds
            /// the value span across all planes, the second counts samples into uiWidth_pixel + 1
            /// bins. Infinite and NaN samples are ignored in both passes.
            /// </summary>
            unsafe private Histogram CreateHistogram(float*[] imageList, List<HistParameter> histParamList, int uiWidth_pixel)
            {
                // MIN2 starts at float.MinValue and keeps the largest finite sample; MAX2 starts
                // at float.MaxValue and keeps the smallest. At the end MIN2 is the top of the span
                // and MAX2 the bottom.
                float MIN2 = float.MinValue;
                float MAX2 = float.MaxValue;

                for (int i = 0; i < imageList.Length; i++)
                {
                    byte* srcImage = (byte*)imageList[i];

                    var histParam = histParamList[i];

                    int skipJump = histParam.skipCount + 1;

                    for (int y = 0; y < histParam.height; y++)
                    {
                        // Same diagonal sampling as the 16-bit builder, but the per-row shift is
                        // counted in 4-byte elements.
                        float* pSrc = (float*)((int*)(srcImage + y * histParam.stride) + (y % skipJump));

                        // 1ピクセルごと
                        for (int x = y % skipJump; x < histParam.width; )
                        {
                            if (!Single.IsInfinity(*pSrc) && !Single.IsNaN(*pSrc))
                            {
                                if (*pSrc > MIN2)
                                {
                                    MIN2 = *pSrc;
                                }

                                if (*pSrc < MAX2)
                                {
                                    MAX2 = *pSrc;
                                }
                            }

                            pSrc += skipJump;
                            x += skipJump;
                        }
                    }
                }

                // Top minus bottom of the span; this is zero when every sample is equal.
                float DATA_RANGE2 = MIN2 - MAX2;

                // ビニング数
                float DATA_BINING = DATA_RANGE2 == 0 ? 1 : uiWidth_pixel / DATA_RANGE2;
                DATA_BINING = Single.IsPositiveInfinity(DATA_BINING) ? Single.MaxValue : DATA_BINING;

                uint[] tempDisp = new uint[uiWidth_pixel + 1];

                for (int i = 0; i < imageList.Length; i++)
                {
                    byte* srcImage = (byte*)imageList[i];

                    var histParam = histParamList[i];

                    int skipJump = histParam.skipCount + 1;

                    for (int y = 0; y < histParam.height; y++)
                    {
                        float* pSrc = (float*)((int*)(srcImage + y * histParam.stride) + (y % skipJump));

                        // 1ピクセルごと
                        for (int x = y % skipJump; x < histParam.width; )
                        {
                            if (!Single.IsInfinity(*pSrc) && !Single.IsNaN(*pSrc))
                            {
                                // Offset from the bottom times bins per unit, rounded to nearest.
                                // With the example, 2.0 maps to (2.0 * 200 + 0.5) = 400, the extra
                                // last slot.
                                int index2 = (int)(((*pSrc - MAX2) * DATA_BINING) + 0.5);
                                tempDisp[index2]++;
                            }

                            pSrc += skipJump;
                            x += skipJump;
                        }
                    }
                }

                // Max takes MIN2 (largest sample) and Min takes MAX2 (smallest). DataBining and
                // Origin are not set here.
                Histogram ch = new Histogram()
                {
                    Max = MIN2
                    ,
                    Min = MAX2
                    ,
                    Data = tempDisp
                };
                ch.SetMaxFrequency(tempDisp);

                return ch;
            }
        }

        private partial class IImageMakeUIHistogram : IMakeUIHistogram
        {
            public Type ImageType => typeof(Image.OpenCVImage);

            /// <summary>
            /// Holds a stack builder instance alongside the OpenCV entry.
            /// </summary>
            private ImageStackMakeUIHistogram ImageStackMakeUIHistogram = new ImageStackMakeUIHistogram();

            public Histogram Execution(object image, int width)
            {
                // Casts to OpenCVImage; a different type in the factory slot would throw
                // InvalidCastException.
                return this.MakeUIHistogram((Image.OpenCVImage)image, width);
            }
        }

        // Following values are based on pixel, So they are displaying after calculation
        private PointCollection MakeHistogramPlotPoints(Histogram histogram, int UIWidth_pixel, int UIHeight_pixel, double plotRangeMin, double plotRangeMax)
        {
            double WorldWidth = plotRangeMax - plotRangeMin;
            double ratio = (histogram.Max - histogram.Min) / WorldWidth;
            double zoom = UIWidth_pixel / WorldWidth;
            double offsetX = (histogram.Min - plotRangeMin) * zoom;

            Func<int, double> xpos = (int xi) => { return (xi * ratio) + offsetX; };
            // Vertical scale so the tallest bin comes close to the canvas height. Example: height
            // 100 and MaxFrequency 999 give 0.1 per count.
            double ypos = (double)UIHeight_pixel / (histogram.MaxFrequency + 1);

            var res = new PointCollection(UIWidth_pixel + 1 + 2); // Total: n * m + 1, n = inside points sum of Histogram, m = 1points on 0axis, (+1 ...tempolar)
            Point lastIn, first;
            // A histogram with zero span, or a slider of zero width, is drawn as one spike of the
            // maximum count at the histogram position, followed by a point one pixel right on the
            // baseline.
            if (ratio == 0 || ContrastMin == ContrastMax)
            {
                var df = histogram.MaxFrequency * ypos;
                df = Math.Ceiling(df);
                var newIn = new Point(offsetX, df);
                res.Add(newIn);

                var cur1 = new Point(offsetX + 1, 0);
                res.Add(cur1);
            }
            else
            {
                int index2 = 0;
                foreach (uint value in histogram.Data)
                {
                    double valueY = value * ypos;
                    valueY = Math.Ceiling(valueY);

                    var valueX = xpos(index2);
                    // Bins left of the plotted range would get negative x and are dropped. The
                    // index still advances so later bins keep their positions.
                    if (valueX < 0)//0未満になる場合はスキップ
                    {
                        index2++;
                        continue;
                    }

                    var cur = new Point(valueX, valueY); // 左から順番に格納される
                    res.Add(cur);
                    index2++;
                }
            }

            // Appends a baseline point under the last point and another under the first, which
            // closes the shape along the x axis.
            lastIn = res.Count != 0 ? res.Last() : new Point(plotRangeMax, 0);// 最終入力点複製

            res.Add(new Point(lastIn.X, 0));   // 最終点はX軸0地点
            first = res.Count != 0 ? res.First() : new Point(plotRangeMin, 0);// 始点複製

            res.Add(new Point(first.X, 0));     // 最初の点はX軸0地点

            return res;
        }

        /// <summary>
        /// Normalizes the passed limits so that min is below max. They are swapped when reversed,
        /// and when equal they are split: min 100 and max 100 become 99 and 100, while 0 and 0
        /// become 0 and 1.
        /// </summary>
        public void UpdateViewSetting(ViewSetting view) // デバッグ用
        {
            if (Source != null)
            {
                if (view.MinContrast > view.MaxContrast)
                {
                    double temp = view.MinContrast;
                    view.MinContrast = view.MaxContrast;
                    view.MaxContrast = temp;
                }

                if (view.MinContrast == view.MaxContrast)
                {
                    if (view.MinContrast > 0)
                    {
                        view.MinContrast -= 1;
                    }
                    else if (view.MaxContrast == 0)
                    {
                        view.MaxContrast += 1;
                    }
                    else
                    {
                        view.MaxContrast -= 1;
                    }
                }
            }

            // Without a channel and view setting, 16 bits is assumed, giving a spin limit of
            // 65535. Otherwise the setting's bit depth and gamma are loaded.
            int bitDepth = 16;
            if ((Source.Channel != null) && (Source.ViewSetting != null))
            {
                bitDepth = Source.ViewSetting.BitDepth;
                gammaValue = Source.ViewSetting.GammaValue;
            }

            ManualMaxSettingMax = (1 << bitDepth) - 1;
            // The plotted range is reset to exactly the current contrast, then every bound
            // property is raised so the view picks up the new state at once.
            HistogramRangeMax = ContrastMax;
            HistogramRangeMin = ContrastMin;

            OnAllRaisePropertyChanged();
        }

        public void OnAllRaisePropertyChanged()
        {
            RaisePropertyChanged(() => IsVisible);
            RaisePropertyChanged(() => IsAutoContrastEnabled);
            RaisePropertyChanged(() => IsManual);
            RaisePropertyChanged(() => ContrastMin);
            RaisePropertyChanged(() => ContrastMax);
            RaisePropertyChanged(() => ContrastMin_norm);
            RaisePropertyChanged(() => ContrastMax_norm);
            RaisePropertyChanged(() => ManualMinSettingMin);
            RaisePropertyChanged(() => ManualMinSettingMax);
            RaisePropertyChanged(() => ManualMaxSettingMin);
            RaisePropertyChanged(() => ManualMaxSettingMax);
            RaisePropertyChanged(() => UIContrastMaxPos);
            RaisePropertyChanged(() => UIContrastMinPos);
            RaisePropertyChanged(() => UIContrastWidth);
            RaisePropertyChanged(() => DisplayColor);
            RaisePropertyChanged(() => IsAdvance);
            RaisePropertyChanged(() => BitmapGradient);
            RaisePropertyChanged("ImageViewMode");
            RaisePropertyChanged(() => IsPseudo);
        }

        /// <summary>
        /// 16-bit values are truncated toward zero (12.9 becomes 12); float values are rounded to
        /// three decimals (12.3456 becomes 12.346). The contrast getters and range getters use
        /// this, so the equality checks in the setters compare raw stored values against rounded
        /// reads.
        /// </summary>
        private double RoundValue(double value)
        {
            if (IsUshortImage)
            {
                return (int)value;
            }
            return Math.Round(value, 3);
        }

        public void Dispose()
        {
        }
    }
}
