using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// The layer laid over the scatter chart (ScatterChart.xaml) on which highlighted objects are drawn.
    /// </summary>
    public class HighLightCanvas : UserControl
    {
    }
}
