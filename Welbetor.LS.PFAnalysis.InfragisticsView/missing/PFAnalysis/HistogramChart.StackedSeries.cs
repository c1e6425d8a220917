// HistogramChart.AddStackedFragmentSeries, which HistogramChart.Logic.cs (SetBindingsAndDelegate) calls and no part holds;
// built like the thumbnail histogram's AddStackedFragmentSeries (ICM ChartThumbnail.xaml.cs).
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Charts;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public partial class HistogramChart
    {
        /// <summary>
        /// One stacked column per bin of ViewModel.HistFeatures on the category axis, with one fragment per data group
        /// (Data and Color run in parallel): its height is the group's count in the bin, "Data[i].Count", which
        /// StackPanel_Hisgotram_DataContextChanged parses back into the group index; its tooltip is the content of HistogramToolTipTemplate{i}, whose
        /// StackPanel reports the hovered bin.
        /// </summary>
        private void AddStackedFragmentSeries()
        {
            this.xamDataChart.Series.Clear();
            this.histgramXAxis.ItemsSource = this.ViewModel.HistFeatures;

            StackedColumnSeries stackedColumnSeries = new StackedColumnSeries()
            {
                ItemsSource = this.ViewModel.HistFeatures,
                XAxis = this.histgramXAxis,
                YAxis = this.histgramYAxis,
            };

            for (int i = 0; i < this.ViewModel.Color.Count; i++)
            {
                StackedFragmentSeries stackedFragmentSeries = new StackedFragmentSeries()
                {
                    ValueMemberPath = "Data[" + i.ToString() + "].Count",
                    Brush = new SolidColorBrush(this.ViewModel.Color[i]),
                    ToolTip = ((DataTemplate)this.FindResource("HistogramToolTipTemplate" + i.ToString())).LoadContent(),
                };
                stackedColumnSeries.Series.Add(stackedFragmentSeries);
            }

            this.xamDataChart.Series.Add(stackedColumnSeries);
        }
    }
}
