/*
 * Adapts one channel's display settings (visibility, auto or manual contrast limits, colour) to
 * bindable properties and draws its histogram as a point collection sized to the bound canvas.
 * Contrast limits exist both as raw values and as fractions of the histogram plot range, converted
 * through HistogramRangeMin and GetHistoPlotRange. Private suppress and link flags are set around
 * internal writes so the shared setters skip clamping, notifications, owner callbacks or
 * plot-range moves. UpdateSourceChannel prepares ranges after a channel is attached, and
 * UpdateHistogramPlotPoints supplies histogram data and, in auto mode, recomputes the limits.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows.Media;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class ChannelImagePresentationParamViewModel : ViewModelBase
    {
        /// <summary>
        /// 元データ
        /// </summary>
        public ChannelImagePresentationParam Source { set; get; }

        public ChannelImagePresentationParamViewModel(ChannelImagePresentationParam source)
        {
            Source = source;
        }

        /// <summary>
        /// チャンネル番号
        /// </summary>
        public int ChannelNumber => Source.Channel.Number;

        public bool IsVisible
        {
            get
            {
                return Source.ViewSetting.IsVisible;
            }
            set
            {
                // Visibility is written to both the presentation settings and the channel's own
                // settings. IsAutoContrastEnabled does the same, but the contrast limits and
                // colour are written only to Source.ViewSetting.
                Source.ViewSetting.IsVisible = value;
                RaisePropertyChanged(nameof(IsVisible));

                Source.Channel.ViewSetting.IsVisible = value;

                // OnUserIsVisibleChanged is invoked without a null check, so the owner must assign
                // it before the view can toggle visibility.
                if(!suppressOnUserIsVisibleChanged)
                {
                    OnUserIsVisibleChanged();
                }
            }
        }

        private bool suppressOnUserContrastChanged = false;
        private bool suppressOnUserIsVisibleChanged = false;
        private bool suppressOnAutoContrastEnabledChanged = false;
        /// <summary>
        /// Turns auto contrast on or off without calling OnIsAutoContrastEnabledChanged. The norm
        /// setters use it because they report the edit once through OnUserContrastChanged instead.
        /// </summary>
        private void SetIsAutoContrastEnabledNoEvent(bool value)
        {
            suppressOnAutoContrastEnabledChanged = true;
            IsAutoContrastEnabled = value;
            suppressOnAutoContrastEnabledChanged = false;
        }
        private bool suppressContrastRangeCheck = false;
        /// <summary>
        /// Writes the lower limit with clamping and the user callback both switched off, so the
        /// caller must keep the value below ContrastMax itself. Both flags are cleared afterwards,
        /// so later writes clamp and notify again.
        /// </summary>
        private void SetContrastMinNoEvent(int value)
        {
            suppressContrastRangeCheck = true;
            suppressOnUserContrastChanged = true;
            ContrastMin = value;
            suppressContrastRangeCheck = false;
            suppressOnUserContrastChanged = false;
        }
        private void SetContrastMaxNoEvent(int value)
        {
            suppressContrastRangeCheck = true;
            suppressOnUserContrastChanged = true;
            ContrastMax = value;
            suppressContrastRangeCheck = false;
            suppressOnUserContrastChanged = false;
        }
        /// <summary>
        /// While true, the contrast setters skip the bar position and width notifications.
        /// UpdateHistogramPlotPoints sets it around the lower-limit write so the bar is only
        /// recomputed after both limits have changed.
        /// </summary>
        private bool suppressContrastUILink = false;
        public bool IsAutoContrastEnabled
        {
            get
            {
                return Source.ViewSetting.IsAuto;
            }
            set
            {
                Source.ViewSetting.IsAuto = value;

                Source.Channel.ViewSetting.IsAuto = value;

                RaisePropertyChanged(nameof(IsAutoContrastEnabled));
                RaisePropertyChanged(nameof(IsManual));

                // Switching to auto recomputes the limits from the stored histogram at once;
                // nothing happens while no histogram is stored. Switching to manual keeps the
                // current limits.
                if(value)
                {
                    UpdateHistogramPlotPoints(histogram);
                }

                // OnIsAutoContrastEnabledChanged is invoked without a null check whenever it is
                // not suppressed.
                if(!suppressOnAutoContrastEnabledChanged)
                {
                    OnIsAutoContrastEnabledChanged();
                }
            }
        }
        public bool IsManual
        {
            get
            {
                return !IsAutoContrastEnabled;
            }
        }

        /// <summary>
        /// 階調下限
        /// </summary>
        public int ContrastMin
        {
            get
            {
                return Source.ViewSetting.MinContrast;
            }
            // Unless range checking is suppressed, the value is capped at ManualMinSettingMax
            // (ContrastMax - 1). For example, with ContrastMax 1000 an input of 1200 is stored as
            // 999. No lower bound is applied here.
            set
            {
                // 値検証
                int _value = suppressContrastRangeCheck || value < ManualMinSettingMax ? value : ManualMinSettingMax;
                
                // 値反映
                Source.ViewSetting.MinContrast = _value;

                // UI. リンクOFFかつ現在レンジを超えた場合、UI上リンクしてレンジを広げる
                if(linkedHistgramRangeFromContrast || _value < HistogramRangeMin)
                {
                    // With linking on (the default), the plot's left edge follows the new lower
                    // limit. With linking off, the edge only moves when the limit drops below it,
                    // so the limit never sits left of the plot. In either case the histogram is
                    // redrawn over the new range.
                    HistogramRangeMin = _value;
                    RedrawForManualContrast();
                }

                RaisePropertyChanged(nameof(ContrastMin));
                RaisePropertyChanged(nameof(ContrastMin_norm));
                // ManualMaxSettingMin is derived from ContrastMin, so its notification has to be
                // raised here.
                RaisePropertyChanged(nameof(ManualMaxSettingMin));
                if(!suppressContrastUILink)
                {
                    RaisePropertyChanged(nameof(UIContrastMinPos));
                    RaisePropertyChanged(nameof(UIContrastMaxPos));
                    RaisePropertyChanged(nameof(UIContrastWidth));
                }

                if(!suppressOnUserContrastChanged)
                {
                    // OnUserContrastChanged is invoked without a null check, so it must be
                    // assigned before any user edit reaches this setter.
                    OnUserContrastChanged();
                }
            }
        }

        /// <summary>
        /// 階調下限 正規化
        /// </summary>
        public double ContrastMin_norm
        {
            get
            {
                int histoPlotRange = GetHistoPlotRange();

                // Gives the limit as a fraction of the plot range. With the plot spanning 100 to
                // 1100 and ContrastMin at 350, this yields 0.25. The result goes below 0 or above
                // 1 when the limit lies outside the plot.
                return (double)(ContrastMin - HistogramRangeMin) / histoPlotRange;
            }
            // Turns a fraction back into a raw value, truncating: 0.25 over a plot of 100 to 1100
            // gives 350. The write is dropped if the result would reach or pass ContrastMax.
            set
            {
                // ヒストグラム横幅最小値～最大値の範囲になっているか検証
                int histoPlotRange = GetHistoPlotRange();
                
                // [正規化階調下限値]を[実値]に変換
                int norm_ContrastMin = (int)(value * histoPlotRange) + HistogramRangeMin;

                // 階調上限値を超えて下限値上昇しないように
                if(ContrastMax > norm_ContrastMin)
                {
                    // 逆順にすることで、上下限が逆転しないようにしている
                    linkedHistgramRangeFromContrast = false;
                    // Linking is turned off around the write so the plot's left edge stays put
                    // while the bar is dragged. Otherwise HistogramRangeMin would jump to the new
                    // value and the fraction would snap back to 0.
                    SetContrastMinNoEvent(norm_ContrastMin);
                    linkedHistgramRangeFromContrast = true;

                    // A manual drag leaves auto mode silently, and the owner hears of the change
                    // once, through OnUserContrastChanged.
                    SetIsAutoContrastEnabledNoEvent(false);
                    OnUserContrastChanged();
                }
            }
        }

        /// <summary>
        /// 階調上限
        /// </summary>
        public int ContrastMax
        {
            get
            {
                return Source.ViewSetting.MaxContrast;
            }
            // Unless range checking is suppressed, the value is raised to at least
            // ManualMaxSettingMin (ContrastMin + 1). For example, with ContrastMin 300 an input of
            // 200 is stored as 301. No upper bound is applied here.
            set
            {
                // 値検証
                int _value = suppressContrastRangeCheck || value > ManualMaxSettingMin ? value : ManualMaxSettingMin;

                // 値反映
                Source.ViewSetting.MaxContrast = _value;

                // UI. リンクOFFかつ現在レンジを超えた場合、UI上リンクしてレンジを広げる
                if(linkedHistgramRangeFromContrast || _value > HistogramRangeMax)
                {
                    // Mirrors ContrastMin: the plot's right edge follows the upper limit while
                    // linking is on, or moves out only when the limit passes it.
                    HistogramRangeMax = _value;
                    RedrawForManualContrast();
                }

                RaisePropertyChanged(nameof(ContrastMax));
                RaisePropertyChanged(nameof(ContrastMax_norm));
                RaisePropertyChanged(nameof(ManualMinSettingMax));
                if(!suppressContrastUILink)
                {
                    RaisePropertyChanged(nameof(UIContrastMinPos));
                    RaisePropertyChanged(nameof(UIContrastMaxPos));
                    RaisePropertyChanged(nameof(UIContrastWidth));
                }
                if(!suppressOnUserContrastChanged)
                {
                    OnUserContrastChanged();
                }
            }
        }

        /// <summary>
        /// 階調上限 正規化
        /// </summary>
        public double ContrastMax_norm
        {
            get
            {
                int histoPlotRange = GetHistoPlotRange();

                return (double)(ContrastMax - HistogramRangeMin) / histoPlotRange;
            }
            // Uses the same conversion as ContrastMin_norm. The write is dropped unless the result
            // stays above ContrastMin.
            set
            {
                // ヒストグラム横幅最小値～最大値の範囲になっているか検証
                int histoPlotRange = GetHistoPlotRange();

                // [正規化階調上限値]を[実値]に変換
                int norm_ContrastMax = (int)(value * histoPlotRange) + HistogramRangeMin;

                // 階調下限値を超えて上限値下降しないように
                if(ContrastMin < norm_ContrastMax)
                {
                    // 逆順にすることで、上下限が逆転しないようにしている
                    linkedHistgramRangeFromContrast = false;
                    // Linking is off so the plot's right edge does not follow the dragged bar.
                    SetContrastMaxNoEvent(norm_ContrastMax);
                    linkedHistgramRangeFromContrast = true;

                    SetIsAutoContrastEnabledNoEvent(false);
                    OnUserContrastChanged();
                }
            }
        }


        /// <summary>
        /// 階調下限設定 最小値
        /// </summary>
        public int ManualMinSettingMin
        {
            // Stored for binding only; the ContrastMin setter does not clamp against it.
            set
            {
                manualMinSettingMin = value;
                RaisePropertyChanged(nameof(ManualMinSettingMin));
            }
            get => manualMinSettingMin;
        }
        private int manualMinSettingMin = 0;

        /// <summary>
        /// 階調下限設定 最大値
        /// </summary>
        public int ManualMinSettingMax => ContrastMax - 1;

        /// <summary>
        /// 階調上限設定 最小値
        /// </summary>
        public int ManualMaxSettingMin => ContrastMin + 1;
        /// <summary>
        /// The initial value equals (1 &lt;&lt; 16) - 1, which UpdateSourceChannel computes for its
        /// default depth of 16, and it is replaced there with the channel's own limit.
        /// GetHistoPlotRange falls back to it when the plot range is empty. The ContrastMax setter
        /// does not clamp against it.
        /// </summary>
        private int manualMaxSettingMax = 65535;
        /// <summary>
        /// 階調上限設定 最大値
        /// </summary>
        public int ManualMaxSettingMax
        {
            set
            {
                manualMaxSettingMax = value;
                RaisePropertyChanged(nameof(ManualMaxSettingMax));
            }
            get => manualMaxSettingMax;
        }

        /// <summary>
        /// 階調下限 ヒストグラム 描画横幅 下限
        /// </summary>
        public int HistogramRangeMin
        {
            get => histogramRangeMin;
            set
            {
                histogramRangeMin = value;
                RaisePropertyChanged(nameof(HistogramRangeMin));
            }
        }
        /// <summary>
        /// Both plot edges start at -1 until a channel or an auto-mode histogram sets them. This
        /// empty range makes GetHistoPlotRange fall back to ManualMaxSettingMax.
        /// </summary>
        private int histogramRangeMin = -1;

        /// <summary>
        /// 階調上限 ヒストグラム 描画横幅 上限
        /// </summary>
        public int HistogramRangeMax
        {
            get => histogramRangeMax;
            set
            {
                histogramRangeMax = value;
                RaisePropertyChanged(nameof(HistogramRangeMax));
            }
        }
        private int histogramRangeMax = -1;

        /// <summary>
        /// Replaced by whatever MakeHistogramPlotPoints returns on each redraw; the private setter
        /// raises the change notification.
        /// </summary>
        private PointCollection histogramPlotPoints;
        public PointCollection HistogramPlotPoints
        {
            get => histogramPlotPoints;
            private set
            {
                histogramPlotPoints = value;
                RaisePropertyChanged(nameof(HistogramPlotPoints));
            }
        }

        public double UIContrastMinPos
        {
            get
            {
                // Converts the fraction to a pixel offset on the contrast bar: a fraction of 0.25
                // on a 400-pixel bar gives 100.
                return ContrastMin_norm * UIWidth_pixel;
            }
        }

        public double UIContrastMaxPos
        {
            get
            {
                return ContrastMax_norm * UIWidth_pixel;
            }
        }

        public double UIContrastWidth =>
            UIContrastMaxPos - UIContrastMinPos;

        private double uiWidth_pixel;
        public double UIWidth_pixel
        {
            get => uiWidth_pixel;
            set
            {
                uiWidth_pixel = value;
                RaisePropertyChanged(nameof(UIWidth_pixel));

                // The contrast bar positions and width are renewed on width change.
                RaisePropertyChanged(nameof(UIContrastMinPos));
                RaisePropertyChanged(nameof(UIContrastMaxPos));
                RaisePropertyChanged(nameof(UIContrastWidth));
            }
        }

        /// <summary>
        /// Only passed to the plot builder. Changing it does not redraw by itself, so the new
        /// height takes effect at the next redraw.
        /// </summary>
        private double uiHistogramCanvasHeight_pixel;
        public double UIHistogramCanvasHeight_pixel
        {
            get => uiHistogramCanvasHeight_pixel;
            set
            {
                uiHistogramCanvasHeight_pixel = value;
                RaisePropertyChanged(nameof(UIHistogramCanvasHeight_pixel));
            }
        }

        /// <summary><see cref="ColorPickerViewModel"/> <see cref="DisplayColor"/> プロパティのエイリアス</summary>
        public Color DisplayColor
        {
            get
            {
                // Falls back to white while no channel is attached. Otherwise the colour is read
                // from Source.ViewSetting, not from the channel.
                if (Source.Channel == null)
                {
                    return Colors.White;
                }
                return Source.ViewSetting.Color;
            }
            set
            {
                Source.ViewSetting.Color = value;

                // A colour change is reported through the same callback as contrast edits, before
                // the change notification is raised.
                OnUserContrastChanged();

                RaisePropertyChanged(nameof(DisplayColor));
            }
        }

        private ColorPickerViewModel colorPickerViewModel;
        public ColorPickerViewModel ColorPickerViewModel
        {
            get
            {
                if(colorPickerViewModel == null)
                {
                    // The picker reports colours through ColorChanged into DisplayColor, so a
                    // picked colour takes the same path as a bound edit. The lambda captures this
                    // instance, which is why a copy clears the cached picker.
                    var _model = new ColorPickerViewModel
                    {
                        ColorChanged = c => DisplayColor = c,
                    };
                    colorPickerViewModel = _model;
                }
                return colorPickerViewModel;
            }
            set => colorPickerViewModel = value;
        }

        /// <summary>
        /// Holds the last histogram passed to UpdateHistogramPlotPoints. Redraws after manual
        /// contrast edits reuse it, and nothing is drawn while it is null.
        /// </summary>
        private Histogram histogram;
        /// <summary>
        /// ヒストグラム 横方向見切り上下限[pixel]をリンクする(false)/リンクしない(true)
        /// </summary>
        private bool linkedHistgramRangeFromContrast = true;

        /// <summary>
        /// These are the owner's callbacks, and the setters call them directly. A copy made by
        /// CopyInstanceOfUseOtherControl starts with all three set to null.
        /// </summary>
        public System.Action OnUserContrastChanged { get; set; }
        public System.Action OnUserIsVisibleChanged { get; set; }
        public System.Action OnIsAutoContrastEnabledChanged { get; set; }

        /// <summary>
        /// Redraws from the stored histogram over the current plot range without recomputing auto
        /// contrast. The contrast setters call it whenever they move a plot edge.
        /// </summary>
        public void RedrawForManualContrast()
        {
            UpdateHistogramPlotPoints2(histogram);
        }

        /// <summary>
        /// Re-runs the full update with the stored histogram, which recomputes the limits if auto
        /// mode is on.
        /// </summary>
        public void UpdateHistogramPlotPoints()
        {
            UpdateHistogramPlotPoints(histogram);
        }

        /// <summary>
        /// User切替当初の分は、ViewModelを作り直さずにヒストグラムだけ切り替えるための関数
        /// SourceData側は、ユーザー別に切り替え済み
        /// </summary>
        /// <param name="histo"></param>
        public void UpdateHistogramPlotPoints(Histogram histo)
        {
            // The histogram is stored before the null check, so passing null clears it and later
            // redraws draw nothing.
            histogram = histo;

            if (histogram == null)
            {
                return;
            }

            if (IsAutoContrastEnabled)
            {
                // In auto mode the plot spans the histogram's Min to Max, and the limits come from
                // GetAutoContrast.
                HistogramRangeMin = histo.Min;
                HistogramRangeMax = histo.Max;

                GetAutoContrast(histo, out int autoMin, out int autoMax, Source.MinAutoContrastRange);

                // Linking is off so writing the limits does not pull the plot edges onto them.
                // Range checks are off, so the new minimum may briefly exceed the old maximum. The
                // lower-limit write skips the bar notifications, and the upper-limit write raises
                // them once both limits are final. No owner callback fires for auto limits.
                linkedHistgramRangeFromContrast = false;
                suppressContrastUILink = true;
                SetContrastMinNoEvent(autoMin);
                suppressContrastUILink = false;
                SetContrastMaxNoEvent(autoMax);
                linkedHistgramRangeFromContrast = true;
            }

            // The plot is rebuilt in both modes; in manual mode the plot range is left as it was.
            UpdateHistogramPlotPoints0(histo);
        }
        private void UpdateHistogramPlotPoints2(Histogram histo)
        {
            histogram = histo;

            if (histogram == null)
            {
                return;
            }

            UpdateHistogramPlotPoints0(histo);
        }

        /// <summary>
        /// Returns the plot width in raw values, used as the divisor for the fractions. When the
        /// range is empty or reversed, as with the initial -1 edges, it returns ManualMaxSettingMax
        /// instead of dividing by zero or by a negative width.
        /// </summary>
        private int GetHistoPlotRange()
        {
            if(HistogramRangeMax - HistogramRangeMin <= 0)
            {
                return ManualMaxSettingMax;
            }
            return HistogramRangeMax - HistogramRangeMin;
        }

        private void UpdateHistogramPlotPoints0(Histogram histo)
        {
            // The canvas size is truncated to whole pixels before the plot is built.
            PointCollection points = ImageHistogramMaker.MakeHistogramPlotPoints(histo, (int)UIWidth_pixel, (int)UIHistogramCanvasHeight_pixel, HistogramRangeMin, HistogramRangeMax);

            HistogramPlotPoints = points;
        }

        public void UpdateSourceChannel(Channel ch)
        {
            if(Source != null)
            {
                // ★※機能劣化だが、現状、大小逆転を防ぐためだけの矯正
                if(ch.ViewSetting.MinContrast > ch.ViewSetting.MaxContrast)
                {
                    // The passed channel's settings are corrected in place, so a reversed pair
                    // such as 800/300 becomes 300/800.
                    var tmp = ch.ViewSetting.MinContrast;
                    ch.ViewSetting.MinContrast = ch.ViewSetting.MaxContrast;
                    ch.ViewSetting.MaxContrast = tmp;
                }

                // 全く同じ値だとグラフ描写に失敗する場合があるため、差をつける ★ CanvasSpec.Width(ヒストグラム表示エリアの横幅)によっては失敗する可能性あり
                if (ch.ViewSetting.MinContrast == ch.ViewSetting.MaxContrast)
                {
                    // Equal limits are pulled one apart: 500/500 becomes 499/500, and 0/0 becomes
                    // 0/1.
                    if (ch.ViewSetting.MinContrast > 0)
                    {
                        ch.ViewSetting.MinContrast--;
                    }
                    else if (ch.ViewSetting.MaxContrast == 0)
                    {
                        ch.ViewSetting.MaxContrast++;
                    }
                    else
                    {
                        ch.ViewSetting.MaxContrast--;
                    }
                }

                Source.Channel = ch;
            }

            // The bit depth defaults to 16 when the channel has no settings. The upper-limit
            // maximum becomes (1 << depth) - 1, for example 4095 for a depth of 12.
            int bitDepth = 16;
            if (Source.Channel != null && Source.Channel.ViewSetting != null)
            {
                bitDepth = Source.Channel.ViewSetting.BitDepth;
            }
            ManualMaxSettingMax = (1 << bitDepth) - 1;

            // The plot range is reset to the current limits through the plain range properties, so
            // no redraw or owner callback happens here.
            HistogramRangeMax = ContrastMax;
            HistogramRangeMin = ContrastMin;

            // Every bound property is announced again, because the settings behind all of them may
            // have changed with the channel.
            RaisePropertyChanged(nameof(IsVisible));

            RaisePropertyChanged(nameof(IsAutoContrastEnabled));
            RaisePropertyChanged(nameof(IsManual));

            RaisePropertyChanged(nameof(ContrastMin));
            RaisePropertyChanged(nameof(ContrastMax));
            RaisePropertyChanged(nameof(ContrastMin_norm));
            RaisePropertyChanged(nameof(ContrastMax_norm));

            RaisePropertyChanged(nameof(ManualMinSettingMin));
            RaisePropertyChanged(nameof(ManualMinSettingMax));
            RaisePropertyChanged(nameof(ManualMaxSettingMin));
            RaisePropertyChanged(nameof(ManualMaxSettingMax));

            RaisePropertyChanged(nameof(UIContrastMaxPos));
            RaisePropertyChanged(nameof(UIContrastMinPos));
            RaisePropertyChanged(nameof(UIContrastWidth));
        }

        public ChannelImagePresentationParamViewModel CopyInstanceOfUseOtherControl()
        {
            // MemberwiseClone copies field references and values, so the histogram, the plot
            // points and the suppress and link flags start out the same as the original's.
            var model = (this.MemberwiseClone()) as ChannelImagePresentationParamViewModel;

            // Sourceを指す参照は、完全に別の値を指すように新規生成
            model.Source = new ChannelImagePresentationParam
            {
                Channel = Source.Channel.Clone() as Channel,
            };

            // The camera reference is set back to the original's camera object, so both channels
            // point to the same camera.
            model.Source.Channel.CameraSetting.Camera = Source.Channel.CameraSetting.Camera;

            // The picker's callback would still target the original, and the owner callbacks
            // belong to the original's owner. The caller must therefore assign new callbacks
            // before the copy's setters run.
            model.colorPickerViewModel = null;
            model.OnUserContrastChanged = null;
            model.OnUserIsVisibleChanged = null;
            model.OnIsAutoContrastEnabledChanged = null;

            return model;
        }

        /// <summary>
        /// The auto limits start from the histogram's Minσ and Maxσ. A span narrower than minRange
        /// (at least 1) is widened upward. If that passes 65535, the top is pinned there and the
        /// bottom is set to 65535 - minRange, floored at 0. For example, with minRange 64,
        /// 65500..65520 widens to 65564, so the result is 65471..65535. A null histogram gives
        /// 0..255.
        /// </summary>
        private void GetAutoContrast(Histogram histo, out int min, out int max, int minRange = 64)
        {
            minRange = minRange > 1 ? minRange : 1;
            if(histo != null)
            {
                min = histo.Minσ;
                max = histo.Maxσ;

                int range = max - min;
                if(range < minRange)
                {
                    max = max + minRange - range;
                    if(max > 65535)
                    {
                        max = 65535;
                        min = min - minRange + (max - min);
                        if(min < 0)
                        {
                            min = 0;
                        }
                    }
                }
            }
            else
            {
                min = 0;
                max = 255;
            }
        }
    }
}
