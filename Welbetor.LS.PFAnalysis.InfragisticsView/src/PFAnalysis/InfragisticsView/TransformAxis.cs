/*
 * Converts values between data space and a unit-wide scaled space by passing them to an
 * Infragistics NumericXAxis set to the given range and to linear or logarithmic mode.
 */
using System.Windows;

using Infragistics.Controls.Charts;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class TransformAxis
    {
        private NumericXAxis axis = new NumericXAxis();
        private ScalerParams para;
        public TransformAxis(double min, double max, bool isLog)
        {
            axis.MinimumValue = min;
            axis.MaximumValue = max;
            axis.ScaleMode = isLog ? NumericScaleMode.Logarithmic : NumericScaleMode.Linear;

            // Unit window and viewport rectangles, not inverted, make conversions run against a
            // one-unit-wide viewport rather than a chart on screen.
            para = new ScalerParams(new Rect(0, 0, 1, 1), new Rect(0, 0, 1, 1), false);
        }

        public double GetUnscaledValue(double scaledVaule)
        {
            return axis.GetUnscaledValue(scaledVaule, para);
        }
        public double GetScaledValue(double unscaledVaule)
        {
            return axis.GetScaledValue(unscaledVaule, para);
        }
    }
}
