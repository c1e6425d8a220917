/*
 * Builds a one-dimensional histogram from a list of doubles and keeps a linear X gate on that
 * histogram in step with the first decimal range parameter of an imaging method view model.
 * Initialize stores the data and the method, saves the starting range, and computes Minimum,
 * Maximum, Mean and Std. InitializeBase then uses the Mean and Std fields to size the axis, bin
 * the data and place the gate. GateCheckFromChart copies gate edits into the parameter, and
 * GateCheckFromNumericUpDown copies parameter edits into the gate. Both end in UpdateRegion, which
 * hands the current range to UpdateRegionAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class FeatureFilterHistogramViewModel : ViewModelBase, IDisposable
    {
        private ImagingMethodViewModel imagingMethodViewModel;

        /// <summary>
        /// イメージングメソッドを設定します。
        /// </summary>
        public ImagingMethodViewModel ImagingMethodViewModel
        {
            get
            {
                return this.imagingMethodViewModel;
            }
            set
            {
                this.imagingMethodViewModel = value;
                RaisePropertyChanged("ImagingMethodViewModel");
            }
        }

        private List<double> datas;

        public List<double> Datas
        {
            get { return datas; }
            set { datas = value; }
        }

        private HistogramChartViewModel histogramChartViewModel;

        /// <summary>
        /// ヒストグラムを設定します。
        /// </summary>
        public HistogramChartViewModel HistogramChartViewModel
        {
            get
            {
                return this.histogramChartViewModel;
            }
            set
            {
                // イベントハンドラの登録解除
                if (this.histogramChartViewModel != null)
                {
                    // Unsubscribing from the old chart before replacing it keeps a discarded chart
                    // from still calling MinMaxRect_Changed on this instance.
                    this.histogramChartViewModel.MinMaxRect_Changed -= MinMaxRect_Changed;
                }

                this.histogramChartViewModel = value;

                // イベントハンドラの登録を行います。
                if (this.histogramChartViewModel != null)
                {
                    this.histogramChartViewModel.MinMaxRect_Changed += MinMaxRect_Changed;
                }

                RaisePropertyChanged("HistogramChartViewModel");
            }
        }

        /// <summary>
        /// Starts as Linear, and InitializeBase copies this value into the chart it creates.
        /// </summary>
        private GateAnalysisType? gateAnalysisType = Model.GateAnalysisType.Linear;

        /// <summary>
        /// ガイド線のタイプを設定します。
        /// </summary>
        public GateAnalysisType? GateAnalysisType
        {
            get
            {
                return this.gateAnalysisType;
            }
            set
            {
                this.gateAnalysisType = value;
                RaisePropertyChanged("GateAnalysisType");

                // 値が直接書き换わってしまうので、このようになっています
                this.histogramChartViewModel.GateAnalysisType = value;
            }
        }

        private RangeValueDataDecimalViewModel initialRange;

        public RangeValueDataDecimalViewModel InitialRange
        {
            get { return initialRange; }
            set { initialRange = value; }
        }

        private bool isShow = false;

        /// <summary>
        /// ウィンドウの表示状態を取得または設定します。
        /// </summary>
        public bool IsShow
        {
            get
            {
                return this.isShow;
            }
            set
            {
                this.isShow = value;
                RaisePropertyChanged("IsShow");
                if (IsShowChanged != null)
                {
                    IsShowChanged(value);
                }
            }
        }

        /// <summary>
        /// Receives the range from UpdateRegion. It must be set before any method that ends in
        /// UpdateRegion runs, because it is invoked without a null check.
        /// </summary>
        private Action<MinMax<decimal>> updateRegionAction;

        public Action<MinMax<decimal>> UpdateRegionAction
        {
            get { return updateRegionAction; }
            set { updateRegionAction = value; }
        }

        private double minimum;

        public double Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                RaisePropertyChanged("Minimum");
            }
        }

        private double maximum;

        public double Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                RaisePropertyChanged("Maximum");
            }
        }

        private double mean;

        public double Mean
        {
            get { return mean; }
            set
            {
                mean = value;
                RaisePropertyChanged("Mean");
            }
        }

        private double std;

        public double Std
        {
            get { return std; }
            set
            {
                std = value;
                RaisePropertyChanged("Std");
            }
        }

        public event Action<bool> IsShowChanged = (arg) => { };

        public FeatureFilterHistogramViewModel()
        {
           
        }

        /// <summary>
        /// RangeValueDataViewModelからMinMaxを取る
        /// </summary>
        private RangeValueDataDecimalViewModel GetMinMax()
        {
            // Returns the Clone of the first RangeValueDataDecimalViewModel in Parameters. First
            // throws InvalidOperationException when the method has none, so every caller needs
            // such a parameter.
            return
                this.ImagingMethodViewModel.Parameters
                .Where(param => param is RangeValueDataDecimalViewModel)
                .Select(param => param as RangeValueDataDecimalViewModel)
                .First().Clone() as RangeValueDataDecimalViewModel;
        }

        /// <summary>
        /// RangeValueDataViewModelにMinMaxを放り込む
        /// </summary>
        private void SetMinMax(decimal min, decimal max)
        {
            // Unlike GetMinMax, this writes to the parameter object itself, not to a clone.
            var rangeValue =
                   ImagingMethodViewModel.Parameters
                   .Where(param => param is RangeValueDataDecimalViewModel)
                   .Select(param => param as RangeValueDataDecimalViewModel)
                   .First();

            // Sets the ends in an order that keeps BeginValue from passing the current EndValue.
            // For example, for a range of 0 to 5 and new values 6 to 8, End becomes 8 first and
            // Begin becomes 6 after.
            if (rangeValue.EndValue <= min)
            {
                rangeValue.EndValue = max;
                rangeValue.BeginValue = min;
            }
            else
            {
                rangeValue.BeginValue = min;
                rangeValue.EndValue = max;
            }
        }

        /// <summary>
        /// InitialRange must be set before CalcMeanStv, which reads its DecimalPlaces.
        /// SetInitialRange later restores this saved range.
        /// </summary>
        public void Initialize(List<double> datas, ImagingMethodViewModel vm)
        {
            ImagingMethodViewModel = vm;
            this.Datas = datas;

            InitialRange = GetMinMax();

            double mean;
            double stv;
            // The statistics that InitializeBase uses come from the Mean and Std properties set
            // inside CalcMeanStv, not from these locals.
            CalcMeanStv(out mean, out stv);

            InitializeBase(false);
        }

        public void InitializeBase(bool isAutoHistogram)
        {
            RangeValueDataDecimalViewModel minMaxViewModelPair = GetMinMax();
            int decimalP = minMaxViewModelPair.DecimalPlaces;
            // The chart and its single linear X gate are built only once. Later code reaches the
            // gate as GateShapeViewModels[0].Sources[0] and relies on this layout.
            if (HistogramChartViewModel == null)
            {
                HistogramChartViewModel = new HistogramChartViewModel();
                HistogramChartViewModel.Color.Add(System.Windows.Media.Colors.Orange);
                HistogramChartViewModel.LineThickness = 1.0d;
                HistogramChartViewModel.WindowRect = new System.Windows.Rect(0, 0, 1, 1);
                HistogramChartViewModel.IsHorizontalZoom = false;
                HistogramChartViewModel.IsVerticalZoom = false;
                LinearXGateShapeViewModel gateShapeLinearX = new LinearXGateShapeViewModel();
                gateShapeLinearX.GateAnalysisType = Model.GateAnalysisType.Linear;
                gateShapeLinearX.Sources.Clear();
                var linearParameterX = new LinearParameter();
                linearParameterX.GraphParameter.XAxis = new MinMax<decimal>();
                linearParameterX.GraphParameter.YAxis = new MinMax<decimal>();
                gateShapeLinearX.Sources.Add(linearParameterX);
                histogramChartViewModel.GateAnalysisType = this.GateAnalysisType;
                histogramChartViewModel.GateShapeViewModels.Add(gateShapeLinearX);
            }
            // One step at the parameter's precision, e.g. DecimalPlaces 2 gives 0.01.
            decimal OneStepSz = (decimal)Math.Pow(10, -decimalP);

            // The axis spans mean ± 5 std, rounded to DecimalPlaces. For example, Mean 10, Std 0.5
            // and DecimalPlaces 1 give 7.5 to 12.5.
            var min = (decimal)(Math.Round((decimal)(mean - 5 * std), decimalP));
            var max = (decimal)(Math.Round((decimal)(mean + 5 * std), decimalP));
            // With Std 0 both ends are equal, so the span is widened by ten steps each way, e.g.
            // 10.0 becomes 9.0 to 11.0, which keeps the axis from collapsing to a point.
            if (min == max)
            {
                min -= OneStepSz * 10;
                max += OneStepSz * 10;
            }
            // Clamped to BeginMinimum and EndMaximum so the axis does not extend past the
            // parameter's limits.
            CheckSliderMinMax(minMaxViewModelPair, ref min, ref max);

            // In the normal case the axis is widened to include the current Begin and End values,
            // so an existing gate stays visible even when it lies outside mean ± 5 std.
            if (!isAutoHistogram)
            {
                if (minMaxViewModelPair.BeginValue < min)
                    min = minMaxViewModelPair.BeginValue;
                if (minMaxViewModelPair.EndValue > max)
                    max = minMaxViewModelPair.EndValue;
            }
            else
            {
                // Auto mode moves the parameter range itself to mean ± 3 std, widened by one step
                // when the ends meet and clamped the same way. These locals shadow the Minimum and
                // Maximum properties.
                var Minimum = (decimal)(Math.Round((decimal)(mean - 3 * std), decimalP));
                var Maximum = (decimal)(Math.Round((decimal)(mean + 3 * std), decimalP));
                if (Minimum == Maximum)
                {
                    Minimum -= OneStepSz;
                    Maximum += OneStepSz;
                }
                CheckSliderMinMax(minMaxViewModelPair, ref Minimum, ref Maximum);

                SetMinMax(Minimum, Maximum);
            }

            HistogramChartViewModel.MinAxesX = (double)(double)min;
            HistogramChartViewModel.MaxAxesX = (double)(double)max;

            #region ヒストグラムの計算

            HistogramChartViewModel.HistFeatures.Clear();
            HistogramChartViewModel.TmpHistFeatures.Clear();
            histogramChartViewModel.SetHistogramViewModel(
                (double)(double)min,
                (double)(double)max,
                1);

            // Each temporary bin gets one empty list at Data[0], the only slot that the loop below
            // fills and the count loop reads.
            foreach(var tmpHist in HistogramChartViewModel.TmpHistFeatures)
            {
                tmpHist.Data.Add(new List<IFeatureData>());
            }

            // A value goes into the bin where RangeMin <= d < RangeMax, and values outside every
            // bin are dropped. SingleOrDefault throws if more than one bin matches.
            foreach(var d in Datas)
            {
                var data = new SingleDoubleData();
                // Each value is wrapped in a SingleDoubleData under the key aaa.
                data.DataDic.Add("aaa", d);

                var m = histogramChartViewModel.TmpHistFeatures.SingleOrDefault(item2 => item2.RangeMax > (double)d && item2.RangeMin <= d);
                if(m != null)
                {
                    m.Data[0].Add(data);
                }
            }

            this.HistogramChartViewModel.UpdateHistogram();
            // Finds the tallest bin in HistFeatures after UpdateHistogram.
            var countMax = int.MinValue;
            foreach (var item in this.HistogramChartViewModel.HistFeatures)
            {
                if (countMax < item.Data[0].Count) 
                {
                    countMax = item.Data[0].Count;
                }
            }
           
            #endregion

            HistogramChartViewModel.MinAxesY = 0;
            // Leaves 20 percent headroom above the tallest bin, e.g. 50 counts give a top of 60.
            HistogramChartViewModel.MaxAxesY = countMax * 1.2;

            // The gate's graph bounds follow the X axis just set, and its XRange holds the
            // selected interval.
            var linearParameter = histogramChartViewModel.GateShapeViewModels[0].Sources[0] as LinearParameter;
            linearParameter.GraphParameter.XAxis.Min = (decimal)HistogramChartViewModel.MinAxesX;
            linearParameter.GraphParameter.XAxis.Max = (decimal)HistogramChartViewModel.MaxAxesX;
            if (!isAutoHistogram)
            {
                linearParameter.XRange.Min = minMaxViewModelPair.BeginValue;
                linearParameter.XRange.Max = minMaxViewModelPair.EndValue;
            }
            else
            {
                // AutoHistgramとして値を更新する場合、内部では5*stdのものを持ちながら
                // 3*stdで表示させる
                RangeValueDataDecimalViewModel minMaxViewModelPairTmp = GetMinMax();
                // minMaxViewModelPair was obtained before SetMinMax changed the parameter, so the
                // range is read again here.
                linearParameter.XRange.Min = minMaxViewModelPairTmp.BeginValue;
                linearParameter.XRange.Max = minMaxViewModelPairTmp.EndValue;
            }

            UpdateRegion();
        }

        /// <summary>
        /// One pass sums the values and their squares and tracks the extremes. The sample standard
        /// deviation is (sum of squares / n − mean²) · n / (n − 1). For {1, 2, 3}, the mean is 2,
        /// 14/3 − 4 = 0.667, and times 3/2 this gives 1, so stv is 1.
        /// </summary>
        private void CalcMeanStv(out double mean, out double stv)
        {
            double Min = double.MaxValue;
            double Max = double.MinValue;

            mean = 0;
            double stvTmp = 0;
            foreach (var val in Datas)
            {
                mean += val;
                stvTmp += val * val;

                if (Max < val)
                {
                    Max = val;
                }

                if (Min > val)
                {
                    Min = val;
                }
            }

            // Empty data gives a mean of 0 and an stv of 0. A single value makes tmp2 zero, so stv
            // is 0 instead of a division by zero.
            var tmp = Datas.Count == 0 ? 0 : 1d / Datas.Count;
            mean *= tmp;
            var tmp2 = Datas.Count == 1 ? 0 : 1d / (Datas.Count - 1);
            stv = (stvTmp * tmp - mean * mean) * Datas.Count * tmp2;
            // Floating-point error in the subtraction can leave a tiny negative variance, for
            // which Math.Sqrt would return NaN.
            if (stv < 0) stv = 0;
            stv = Math.Sqrt(stv);

            int decimalPlaces = InitialRange.DecimalPlaces;
            // Extremes are rounded outward at DecimalPlaces. With 1 place, a minimum of 1.23
            // becomes 1.2 and a maximum of 3.21 becomes 3.3. Mean and Std keep one more place,
            // with midpoints rounded away from zero.
            Minimum = Datas.Count == 0 ? 0 : Math.Floor(Min * Math.Pow(10, decimalPlaces)) * Math.Pow(10, -decimalPlaces);
            Maximum = Datas.Count == 0 ? 0 : Math.Ceiling(Max * Math.Pow(10, decimalPlaces)) * Math.Pow(10, -decimalPlaces);
            Mean = Math.Round(mean, decimalPlaces + 1, MidpointRounding.AwayFromZero);
            Std = Math.Round(stv, decimalPlaces + 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Pulls min up to BeginMinimum and max down to EndMaximum, e.g. limits of 0 to 100 turn −3
        /// to 120 into 0 to 100.
        /// </summary>
        private static void CheckSliderMinMax(RangeValueDataDecimalViewModel minMaxViewModelPair, ref decimal min, ref decimal max)
        {
            if (minMaxViewModelPair.BeginMinimum > min)
                min = minMaxViewModelPair.BeginMinimum;
            if (minMaxViewModelPair.EndMaximum < max)
                max = minMaxViewModelPair.EndMaximum;
        }

        /// <summary>
        /// ヒストグラムのカーソル位置が推移時に呼び出されます。
        /// </summary>
        /// <param name="minMaxRect"></param>
        private void MinMaxRect_Changed(System.Windows.Rect minMaxRect, System.Windows.Rect windowRect)
        {
            //MinMaxが変わらなくても呼ばれるので変わったら値を設定するようにします。
            double minimumX = minMaxRect.Left;
            double minimumY = minMaxRect.Top;
            double maximumX = minimumX + minMaxRect.Width;
            double maximumY = minimumY + minMaxRect.Height;
            // Width and height are rebuilt from the corners. The stored rectangles and every
            // gate's graph bounds are updated only when the rectangle or the window differs from
            // what the chart already holds.
            if (new System.Windows.Rect(minimumX, minimumY, maximumX - minimumX, maximumY - minimumY) != this.HistogramChartViewModel.MinMaxRect || windowRect != this.HistogramChartViewModel.WindowRect)
            {
                this.HistogramChartViewModel.MinMaxRect = new System.Windows.Rect(minimumX, minimumY, maximumX - minimumX, maximumY - minimumY);
                this.HistogramChartViewModel.WindowRect = windowRect;

                // ガイド線の異常対応
                foreach (var gate in this.HistogramChartViewModel.GateShapeViewModels)
                {
                    gate.SetGraphParameterMinMax((decimal)minimumX, (decimal)minimumY, (decimal)maximumX, (decimal)maximumY, 0, 0);
                }
            }
        }

        /// <summary>
        /// サイズが変更した時に呼び出されます。
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SizeChange(double width, double height)
        {
            this.HistogramChartViewModel.ViewWidth = width - 10;
            this.HistogramChartViewModel.ViewHeight = width - 10;
            // Axis areas are fixed at 50 units whatever the size passed in.
            this.HistogramChartViewModel.AxesWidth = 50;
            this.HistogramChartViewModel.AxesHeight = 50;
        }

        /// <summary>
        /// Called after the gate moves on the chart. The gate ends are rounded to DecimalPlaces in
        /// place, e.g. 3.14159 becomes 3.14 at 2 places. Only if they then differ from the
        /// parameter are they clamped, written into the parameter and passed on through
        /// UpdateRegion.
        /// </summary>
        public void GateCheckFromChart()
        {
            var minMaxViewModelPair = GetMinMax();
            var decimalP = minMaxViewModelPair.DecimalPlaces;
            LinearParameter gateShapeParameter = (LinearParameter)((LinearXGateShapeViewModel)HistogramChartViewModel.GateShapeViewModels[0]).Sources[0];
            gateShapeParameter.XRange.Min = Math.Round(gateShapeParameter.XRange.Min, decimalP);
            gateShapeParameter.XRange.Max = Math.Round(gateShapeParameter.XRange.Max, decimalP);
            if (minMaxViewModelPair.BeginValue != gateShapeParameter.XRange.Min || minMaxViewModelPair.EndValue != gateShapeParameter.XRange.Max)
            {
                var min = gateShapeParameter.XRange.Min;
                var max = gateShapeParameter.XRange.Max;

                CheckSliderMinMax(minMaxViewModelPair, ref min, ref max);

                SetMinMax(min, max);

                UpdateRegion();
            }
        }

        /// <summary>
        /// Works in the reverse direction. The parameter's Begin and End, rounded to DecimalPlaces,
        /// are copied into the gate only when they differ, so an unchanged value triggers no
        /// UpdateRegion.
        /// </summary>
        public void GateCheckFromNumericUpDown()
        {
            var minMaxViewModelPair = GetMinMax();
            var decimalP = minMaxViewModelPair.DecimalPlaces;
            LinearParameter gateShapeParameter = (LinearParameter)((LinearXGateShapeViewModel)HistogramChartViewModel.GateShapeViewModels[0]).Sources[0];
            var min = Math.Round(minMaxViewModelPair.BeginValue, decimalP);
            var max = Math.Round(minMaxViewModelPair.EndValue, decimalP);
            if (min != gateShapeParameter.XRange.Min || max != gateShapeParameter.XRange.Max)
            {
                gateShapeParameter.XRange.Min = min;
                gateShapeParameter.XRange.Max = max;
                UpdateRegion();
            }
        }

        public void UpdateRegion()
        {
            // Looks up a RangeValueDataViewModel parameter, separately from the
            // RangeValueDataDecimalViewModel lookups above, and casts its ValueObj to
            // MinMax<decimal>. First throws when there is none.
            var xValue = from param in this.ImagingMethodViewModel.Parameters
                         where param is RangeValueDataViewModel
                         select param as IValueData;
            UpdateRegionAction((MinMax<decimal>)xValue.First().ValueObj);
        }

        public void AutoHistogram()
        {
            // Rebuilds the histogram with the parameter range reset to mean ± 3 std.
            InitializeBase(true);
        }

        public void SetInitialRange()
        {
            // Restores the range saved by Initialize into the parameter and reports it.
            SetMinMax(InitialRange.BeginValue, InitialRange.EndValue);
            UpdateRegion();
        }

        private ICommand changeMouseToolUnknownShotCommand;

        public ICommand ChangeMouseToolUnknownShotCommand
        {
            get
            {
                // Created on first access and always executable. Assigning null through the
                // GateAnalysisType property also passes null to the chart.
                if (changeMouseToolUnknownShotCommand == null)
                {
                    changeMouseToolUnknownShotCommand = new RelayCommand(
                    () =>
                    {
                        this.GateAnalysisType = null;
                    },
                    () =>
                    {
                        return true;
                    });
                }
                return changeMouseToolUnknownShotCommand;
            }
        }

        private ICommand changeMouseToolLinearXCommand;

        public ICommand ChangeMouseLinearXShotCommand
        {
            get
            {
                if (changeMouseToolLinearXCommand == null)
                {
                    changeMouseToolLinearXCommand = new RelayCommand(
                    () =>
                    {
                        this.GateAnalysisType = Model.GateAnalysisType.Linear;
                    },
                    () =>
                    {
                        return true;
                    });
                }
                return changeMouseToolLinearXCommand;
            }
        }

        private ICommand autoHistogramCommand;

        public ICommand AutoHistogramCommand
        {
            get
            {
                if (autoHistogramCommand == null)
                {
                    autoHistogramCommand = new RelayCommand(
                    () =>
                    {
                        this.AutoHistogram();
                    },
                    () =>
                    {
                        return true;
                    });
                }
                return autoHistogramCommand;
            }
        }

        public Action ClearBindings
        {
            get;
            set;
        }

        public void Dispose()
        {
            // ClearBindings runs at most once because it is set to null after the call. The chart
            // subscription is then removed so that the chart keeps no handler pointing at this
            // instance.
            if (this.ClearBindings != null)
            {
                this.ClearBindings();
                this.ClearBindings = null;
            }

            //  イベントハンドラ登録解除
            if (this.HistogramChartViewModel != null)
            {
                this.HistogramChartViewModel.MinMaxRect_Changed -= this.MinMaxRect_Changed;
            }
        }

        /// <summary>
        /// Wraps one double as IFeatureData so that plain values can be placed in the histogram
        /// bins.
        /// </summary>
        public class SingleDoubleData : IFeatureData
        {
            public Dictionary<string, object> DataDic
            {
                get => dataDic;
                set => dataDic = value;
            }

            public Dictionary<string, object> dataDic = new Dictionary<string, object>();
        }
    }
}
