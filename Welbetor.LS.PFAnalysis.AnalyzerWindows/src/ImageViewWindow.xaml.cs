/*
 * Window showing an ImageViewerViewModel through DataContext; it subscribes to its own Closed
 * event in the constructor, and the handler detaches itself, so it runs once.
 */
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ImageViewWindow : Window
    {

        public ImageViewWindow()
        {
            this.InitializeComponent();
            this.Closed += Window_Closed;
        }

        public ImageViewerViewModel ViewModel
        {
            get { return DataContext as ImageViewerViewModel; }
            set { DataContext = value; }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            this.Closed -= Window_Closed;
        }
    }
}
