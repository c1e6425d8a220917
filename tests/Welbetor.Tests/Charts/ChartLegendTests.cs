using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The image-analysis program's cell charts colour their series by the chart table's data
    /// dimensions; CellChartKey names one legend entry per series, in the order the series are drawn.
    /// </summary>
    public class ChartLegendTests
    {
        /// <summary>
        /// Two values in each of three dimensions, so a pair of dimensions gives 2 x 2 = 4 series
        /// and all three give 8.
        /// </summary>
        private static CellChartKey Key()
        {
            return new CellChartKey
            {
                Doses = new List<decimal> { 1m, 3m },
                GateCaptions = new List<string> { "Big", "Small" },
                TimePoints = new List<int> { 1, 2 },
            };
        }

        [Fact]
        public void LegendNamesEverySeriesOfTheTwoDataDimensionsInDrawingOrder()
        {
            var table = new ChartTable { DataElement1 = EChartTableElement.Gate, DataElement2 = EChartTableElement.Dose };

            // DataElement2 (Dose) varies slowest and is named first, and DataElement1 (Gate)
            // varies fastest.
            Assert.Equal(new[] { "Dose 1 - Gate Big", "Dose 1 - Gate Small", "Dose 3 - Gate Big", "Dose 3 - Gate Small" },
                CellChartKey.MakeColorDataLegend(Key(), table));

            // A further dimension multiplies the series, its values outermost.
            Assert.Equal(new[] { "Dose 1 - Gate Big  Time 1", "Dose 1 - Gate Small  Time 1", "Dose 3 - Gate Big  Time 1", "Dose 3 - Gate Small  Time 1",
                                 "Dose 1 - Gate Big  Time 2", "Dose 1 - Gate Small  Time 2", "Dose 3 - Gate Big  Time 2", "Dose 3 - Gate Small  Time 2" },
                CellChartKey.MakeColorDataLegend(Key(), table, EChartTableElement.Time));
        }

        [Fact]
        public void StatisticsOverTimeDropTimeFromTheLegend()
        {
            var table = new ChartTable { DataElement1 = EChartTableElement.Time, DataElement2 = EChartTableElement.Gate };
            // Time as a data element drops out, leaving only the Gate values.
            Assert.Equal(new[] { "Gate Big", "Gate Small" }, CellChartKey.MakeColorDataLegendWithTimeLineInStats(Key(), table));

            table.DataElement2 = EChartTableElement.Time;
            // With Time on both sides nothing is left to tell series apart, so there is one entry,
            // "Data".
            Assert.Equal(new[] { "Data" }, CellChartKey.MakeColorDataLegendWithTimeLineInStats(Key(), table));
        }

        [Fact]
        public void DimensionsThatCannotBePairedHaveNoLegend()
        {
            var table = new ChartTable { DataElement1 = EChartTableElement.Dose, DataElement2 = EChartTableElement.WellRow };
            // Dose with WellRow has no legend pattern. Asking for it throws rather than returning
            // an empty list.
            Assert.Throws<KeyNotFoundException>(() => CellChartKey.MakeColorDataLegend(Key(), table));
        }
    }
}
