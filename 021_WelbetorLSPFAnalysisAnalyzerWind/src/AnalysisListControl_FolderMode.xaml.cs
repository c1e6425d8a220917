using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// List of the analysis results of the measurement selected in folder mode.
    /// </summary>
    public partial class AnalysisListControl_FolderMode : UserControl
    {
        /// <summary>
        /// Raised with the analysis result of the row that was double-clicked.
        /// </summary>
        public event Action<AnalysisListItemViewModel> ItemDoubleClick = item => { };

        public AnalysisListControl_FolderMode()
        {
            InitializeComponent();
        }

        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ItemDoubleClick(((DataGridRow)sender).Item as AnalysisListItemViewModel);
        }
    }
}
