/*
 * User control code-behind that reads its DataContext as a ServerControlViewModel and routes
 * double-clicks on downloaded job items to it: result jobs open their processed data, and training
 * jobs open their parameter folder.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ServerTabControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ServerTabControl : UserControl
    {
        public ServerTabControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This is null when the DataContext is not a ServerControlViewModel, and both double-click
        /// handlers need it set.
        /// </summary>
        public ServerControlViewModel ViewModel
        {
            get { return this.DataContext as ServerControlViewModel; }
        }

        private void DownloadedJobs_ItemDoubleClick(ServerAnalysisResultJobViewModel obj)
        {
            this.ViewModel.OpenProcessedData(obj);
        }

        private void DownloadedTrainJobs_ItemDoubleClick(ServerAnalysisResultJobViewModel obj)
        {
            this.ViewModel.OpenParameterFolder(obj);
        }
    }
}
