/*
 * Supplies logarithmic axis tick positions taken from a private logarithmic NumericXAxis whose
 * range SetValues sets. Initialize passes the same parameters to that helper axis's tickmark
 * provider, copies its major values into Tickmarks and stores the visible range. MajorValues then
 * returns only the ticks strictly inside that range, and MinorValues returns none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Infragistics.Controls.Charts;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class CustomLogTickmarkValues : LogarithmicTickmarkValues
    {
        /// <summary>
        /// Helper axis used only as a source of logarithmic tick values.
        /// </summary>
        private NumericXAxis numericXAxis;

        protected double First;
        protected double Last;
        protected DoubleCollection Tickmarks;

        public CustomLogTickmarkValues()
        {
            this.numericXAxis = new NumericXAxis { ScaleMode = NumericScaleMode.Logarithmic };
        }

        public void SetValues(double minX, double maxY)
        {
            // The parameter named maxY sets the X axis maximum.
            this.numericXAxis.MaximumValue = maxY;
            this.numericXAxis.MinimumValue = minX;
        }

        public override void Initialize(TickmarkValuesInitializationParameters initializationParameters)
        {
            base.Initialize(initializationParameters);
            this.numericXAxis.ActualTickmarkValues.Initialize(initializationParameters);
            this.First = initializationParameters.VisibleMinimum;
            this.Last = initializationParameters.VisibleMaximum;

            IEnumerable<double> tickmarksData = this.numericXAxis.ActualTickmarkValues.MajorValues();
            this.Tickmarks = new DoubleCollection();
            foreach (var item in tickmarksData)
            {
                this.Tickmarks.Add(item);
            }
        }

        public override IEnumerable<double> MajorValues()
        {
            // Needs Initialize first, because Tickmarks is null until then. Strict comparisons
            // drop ticks on the bounds: with visible 1 to 1000 and ticks 1, 10, 100 and 1000, only
            // 10 and 100 are returned.
            return Tickmarks.Where(value => value > First && value < Last);
        }

        public override IEnumerable<double> MinorValues()
        {
            return new double[] {};
        }
    }
}
