/*
 * Code-behind for a log viewer, exposing its DataContext as ViewModel, or null for any other type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class LogViewer : UserControl
    {

        public LogViewer()
        {
            InitializeComponent();
        }

        public LogViewerViewModel ViewModel
        {
            get { return DataContext as LogViewerViewModel; }
        }
    }
}
