/*
 * Forwards location changes from the image navigator to the view model and lets Shift act as a
 * temporary switch to the range tab. Pressing Shift on the image viewer tab moves to the range
 * tab; releasing it switches back only if the key made that switch, so a range tab chosen another
 * way stays selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for NavigationViewer.xaml
    /// </summary>
    public partial class NavigationViewer : UserControl
    {
        public NavigationViewer()
        {
            InitializeComponent();
        }
        public NavigationViewerViewModel ViewModel
        {
            get { return this.DataContext as NavigationViewerViewModel; }
        }

        /// <summary>
        /// Set only when a Shift press made the tab switch, so key-up undoes just that switch.
        /// </summary>
        private bool changeRangeMode = false;

        private void ImageViewerNavigator_Change_Location(PFData.MetaData.MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            if (ViewModel != null)
            {
                ViewModel.ImageViewerNavigator_Change_Location(well, timepoint, field, z, type);
            }
        }

        private void Control_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            if(e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                if (locationTabControl.SelectedValue == imageViewerTab)
                {
                    // Key auto-repeat does not re-enter here, since the selected tab is then the
                    // range tab.
                    locationTabControl.SelectedValue = rangeTab;
                    changeRangeMode = true;
                    // Marked handled so later key handlers do not also act on this Shift press.
                    e.Handled = true;
                }
            }
        }

        private void Control_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                if (locationTabControl.SelectedValue == rangeTab && changeRangeMode )
                {
                    locationTabControl.SelectedValue = imageViewerTab;
                    changeRangeMode = false;
                    e.Handled = true;
                }
            }
        }
    }
}
