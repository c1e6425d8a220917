using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// The layer laid over a chart (ScatterChart.xaml, HistogramChart.xaml) on which its gates are drawn.
    /// Its content is the element whose size the gate chart window passes on (AssembleGateChartWindow.ChangeWindowSize).
    /// </summary>
    public class GateCanvas : UserControl
    {
        public GateCanvas()
        {
            this.Content = new Canvas();
        }
    }
}
