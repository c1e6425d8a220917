using System;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// One image pane of the machine-learning region windows: reports clicks on the image with the pane's index.
    /// </summary>
    public partial class ImageViewMLCommonRegionControl : UserControl
    {
        /// <summary>
        /// Raised when the image is clicked: the pane's ControlIndex and the image coordinates.
        /// </summary>
        public event Action<int, int, int> MouseLeftClick = (controlIndex, x, y) => { };

        public ImageViewMLCommonRegionViewModel ViewModel
        {
            get { return DataContext as ImageViewMLCommonRegionViewModel; }
        }

        public ImageViewMLCommonRegionControl()
        {
            InitializeComponent();
        }

        private void imageView_ImageArea_MouseLeftDown(int x, int y)
        {
            if (this.ViewModel != null)
            {
                MouseLeftClick(this.ViewModel.ControlIndex, x, y);
            }
        }

        private void imageView_ImageArea_MouseMove(int x, int y)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.UpdateMouseLocationInfo(x, y);
            }
        }
    }
}
