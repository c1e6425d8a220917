/*
 * Drives a modal dialog for projection parameters bound to a ProjectionParameterViewModel. OK sets
 * DialogResult true. Cancel and Escape set it false. The dialog keeps its source and projection
 * image views scrolled together and forwards mouse positions and image-location changes to the
 * view model.
 */
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ProjectionParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectionParameterSettingWindow : Window
    {
        public ProjectionParameterSettingWindow()
        {
            InitializeComponent();
        }

        public ProjectionParameterViewModel ViewModel
        {
            get { return this.DataContext as ProjectionParameterViewModel; }
            set { this.DataContext = value; }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Handled on key-up in the preview phase, so the window closes before child controls
            // handle Escape. Marking it handled stops further routing.
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #region ImageViewControl

        private void imageView_ImageArea_MouseMove(int arg1, int arg2)
        {
            this.ViewModel.UpdateMouseLocationInfo(arg1, arg2);
        }

        /// <summary>
        /// Scrolling the source view moves the projection view to the same offset, and the handler
        /// below does the reverse.
        /// </summary>
        private void imageViewSource_ScrollChanged(Rect? scrollViewerArea, Rect? imageArea)
        {
            this.UpdatePreviewAreaFromSource(this.imageViewProjection, scrollViewerArea, imageArea);
        }

        private void imageViewProjection_ScrollChanged(Rect? scrollViewerArea, Rect? imageArea)
        {
            this.UpdatePreviewAreaFromSource(this.imageViewSource, scrollViewerArea, imageArea);
        }

        private void UpdatePreviewAreaFromSource(Welbetor.LS.PF.ControlLibrary.ImageViewControl target, Rect? scrollViewerArea, Rect? imageArea)
        {
            // Only the scroll viewer's X and Y offset are copied. A null area leaves the other
            // view where it is.
            if (scrollViewerArea.HasValue)
            {
                target.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
            }
        }

        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // Well, timepoint, field, z and operation type are passed through unchanged to the
            // view model.
            this.ViewModel.ChangeLocation(well, timepoint, field, z, type);
        }
        #endregion
    }
}
