using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public partial class HistogramChart : UserControl
    {

    }
}
