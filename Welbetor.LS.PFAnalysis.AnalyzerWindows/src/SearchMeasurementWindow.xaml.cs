using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Measurement search dialog of the batch window (opened by AddBatchControlViewModel).
    /// </summary>
    public partial class SearchMeasurementWindow : Window
    {
        public SearchMeasurementWindow()
        {
            InitializeComponent();
        }
    }
}
