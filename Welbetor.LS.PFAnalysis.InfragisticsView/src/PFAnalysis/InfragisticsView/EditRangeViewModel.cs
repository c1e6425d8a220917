/*
 * Two view models edit a gate's range: one for a linear gate on X, and one for a rectangle gate on
 * X and Y. Their Min and Max setters clamp the values so that a min is not left above its max, and
 * they refresh a tooltip that lists the values. CheckApplyOK turns on the Apply and OK flags once
 * every min is strictly below its max, and UndoValue reloads the ranges from the gate parameter.
 * The constructors also keep the chart's own bounds, the feature for each axis and an UpdateGate
 * callback.
 */
using System;
using System.Linq;
using System.Text;

using GalaSoft.MvvmLight;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// In the linear variant, unlike the rectangle one, the setters call CheckApplyOK on every
    /// change.
    /// </summary>
    public class EditLinerRangeViewModel : EditChartRangeViewModel
    {
        decimal minX;
        decimal maxX;

        decimal chartMinX;
        decimal chartMaxX;

        string selectedChartName;

        public decimal MinX
        {
            get { return minX; }
            set
            {
                minX = value;

                // CheckApplyOK runs on the raw value, before the clamp below. With maxX at 5,
                // setting 7 fails the check, and minX is then clamped to 5.
                CheckApplyOK();

                // A max of exactly 0 is treated as not yet set, so no clamp happens. This lets the
                // constructor assign MinX before MaxX: a min of 10 followed by a max of 20 keeps
                // 10 instead of forcing it to 0.
                if (minX > maxX && maxX != 0)
                {
                    minX = maxX;
                }

                RaisePropertyChanged(() => MinX);
                RaisePropertyChanged(() => ValueToolTip);
            }
        }

        public decimal MaxX
        {
            get { return maxX; }
            set
            {
                maxX = value;

                // Here the clamp comes first and the check second. With minX at 3, setting 1 makes
                // maxX 3, and the check 3 < 3 fails.
                if (minX > maxX)
                {
                    maxX = minX;
                }

                CheckApplyOK();

                RaisePropertyChanged(() => MaxX);
                RaisePropertyChanged(() => ValueToolTip);
            }
        }

        public decimal ChartMinX
        {
            get { return chartMinX; }
            set
            {
                chartMinX = value;

                RaisePropertyChanged(() => ChartMinX);
            }
        }

        public decimal ChartMaxX
        {
            get { return chartMaxX; }
            set
            {
                chartMaxX = value;
                RaisePropertyChanged(() => ChartMaxX);
            }
        }

        public string SelectedChartName
        {
            get { return selectedChartName; }
            set 
            { 
                selectedChartName = value;
                RaisePropertyChanged(() => SelectedChartName);
            }
        }


        /// <summary>
        /// Each setter announces ValueToolTip, so this text is rebuilt on every change. AppendLine
        /// puts a newline after the MinX line only, so the text is two lines with no trailing
        /// newline, each label followed by a tab.
        /// </summary>
        public string ValueToolTip
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine("MinX\t: " + MinX.ToString());
                sb.Append("MaxX\t: " + MaxX.ToString());

                return sb.ToString();
                
            }
        }


        public EditLinerRangeViewModel(string name, decimal minX, decimal maxX, double chartMinX, double chartMaxX,
                                            IFeatureInfo featureX, Action<EditChartRangeViewModel> updateGate, LinearParameter param)
        {
            MinX = minX;
            MaxX = maxX;
            
            // The casts from double to decimal throw OverflowException for NaN, infinity or values
            // outside the range of decimal.
            ChartMinX = (decimal)chartMinX;
            ChartMaxX = (decimal)chartMaxX;

            SelectedChartName = name;

            UpdateGate = updateGate;

            FeatureX = featureX;
            Gateparamater = param;
        }

        /// <summary>
        /// This only ever sets the flags to true. A failing check returns false and leaves the
        /// flags as they were, so equal bounds such as 4 and 4 do not enable them.
        /// </summary>
        public override bool CheckApplyOK()
        {
            if (MinX < MaxX)
            {
                IsApplyClick = true;
                IsOkClick = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The maxX field is set to the stored Max before MinX is restored, so MinX is checked
        /// against the stored range and not the current maxX.
        /// </summary>
        public override void UndoValue()
        {
            var parameter = Gateparamater as LinearParameter;

            maxX = parameter.XRange.Max;
            MinX = parameter.XRange.Min;
            // MaxX is set through its setter last so that it raises change notifications and runs
            // CheckApplyOK on the restored pair.
            MaxX = parameter.XRange.Max;
        }

    }

    /// <summary>
    /// The rectangle variant clamps each axis independently by the same rules, but its setters do
    /// not call CheckApplyOK.
    /// </summary>
    public class EditRectangleRangeViewModel : EditChartRangeViewModel
    {
        decimal minX;
        decimal minY;
        decimal maxX;
        decimal maxY;

        decimal chartMinX;
        decimal chartMinY;
        decimal chartMaxX;
        decimal chartMaxY;

        string chartName;

        public decimal MinX
        {
            get { return minX; }
            set
            {
                minX = value;

                // As in the linear MinX, a max of 0 counts as unset, so the constructor's order of
                // min before max does not clamp the min.
                if (minX > maxX && maxX != 0)
                {
                    minX = maxX;
                }

                RaisePropertyChanged(() => MinX);
                RaisePropertyChanged(() => ValueToolTip);
            }
        }

        public decimal MinY
        {
            get { return minY; }
            set
            {
                minY = value;

                if (minY > maxY && maxY != 0)
                {
                    minY = maxY;
                }

                RaisePropertyChanged(() => MinY);
                RaisePropertyChanged(() => ValueToolTip);
            }
        }

        public decimal MaxX
        {
            get { return maxX; }
            set
            {
                maxX = value;

                if (minX > maxX)
                {
                    maxX = minX;
                }

                RaisePropertyChanged(() => MaxX);
                RaisePropertyChanged(() => ValueToolTip);
            }
        }

        public decimal MaxY
        {
            get { return maxY; }
            set
            {
                maxY = value;

                if (minY > maxY)
                {
                    maxY = minY;
                }

                RaisePropertyChanged(() => MaxY);
                RaisePropertyChanged(() => ValueToolTip);
            }
        }

        public decimal ChartMinX
        {
            get { return chartMinX; }
            set
            {
                chartMinX = value;

                RaisePropertyChanged(() => ChartMinX);
            }
        }
        public decimal ChartMinY
        {
            get { return chartMinY; }
            set
            {
                chartMinY = value;

                RaisePropertyChanged(() => ChartMinY);
            }
        }

        public decimal ChartMaxX
        {
            get { return chartMaxX; }
            set
            {
                chartMaxX = value;
                RaisePropertyChanged(() => ChartMaxX);
            }
        }

        public decimal ChartMaxY
        {
            get { return chartMaxY; }
            set
            {
                chartMaxY = value;
                RaisePropertyChanged(() => ChartMaxY);
            }
        }

        public string ChartName
        {
            get { return chartName; }
            set
            {
                chartName = value;
                RaisePropertyChanged(() => ChartName);
            }
        }

        /// <summary>
        /// The text has four lines, the X pair followed by the Y pair, with no newline after the
        /// last.
        /// </summary>
        public string ValueToolTip
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine("MinX\t: " + MinX.ToString());
                sb.AppendLine("MaxX\t: " + MaxX.ToString());
                sb.AppendLine("MinY\t: " + MinY.ToString());
                sb.Append("MaxY\t: " + MaxY.ToString());

                return sb.ToString();

            }
        }

        /// <summary>
        /// On each axis the min is set before the max. While the maxes are still 0, the mins are
        /// stored unclamped, and each max is then raised to its min if lower: MinY 8 followed by
        /// MaxY 6 gives 8 and 8.
        /// </summary>
        public EditRectangleRangeViewModel(string name, decimal minX, decimal maxX, decimal minY, decimal maxY,
                                            double chartMinX, double chartMaxX, double chartMinY, double chartMaxY,
                                            IFeatureInfo featureX, IFeatureInfo featureY, Action<EditChartRangeViewModel> updateGate, 
                                            RectangleParameter param)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;

            ChartMinX = (decimal)chartMinX;
            ChartMaxX = (decimal)chartMaxX;
            ChartMinY = (decimal)chartMinY;
            ChartMaxY = (decimal)chartMaxY;

            ChartName = name;

            UpdateGate = updateGate;

            FeatureX = featureX;
            FeatureY = featureY;

            Gateparamater = param;
        }

        public override bool CheckApplyOK()
        {
            // Both axes must be strictly ordered, and as in the linear version a failure leaves
            // the flags unchanged.
            if (MinX < MaxX && MinY < MaxY)
            {
                IsApplyClick = true;
                IsOkClick = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each Max field is set to its stored value before the Mins are restored, so each Min is
        /// checked against the stored Max on that axis.
        /// </summary>
        public override void UndoValue()
        {
            var parameter = Gateparamater as RectangleParameter;

            maxX = parameter.XRange.Max;
            maxY = parameter.YRange.Max;
            MinX = parameter.XRange.Min;
            MaxX = parameter.XRange.Max;
            MinY = parameter.YRange.Min;
            MaxY = parameter.YRange.Max;
        }
    }
}
