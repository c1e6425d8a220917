/*
 * Passes location changes from the ImageLocationControl (well, timepoint, field, z and operation
 * type) on to the view model's ChangeLocation.
 */
using System.Windows.Controls;
using Welbetor.LS.PFData.MetaData;



namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AdvancedViewerControlInfoBar.xaml の相互作用ロジック
    /// </summary>
    public partial class AdvancedViewerControlInfoBar : UserControl
    {
        public AdvancedViewerControlInfoBar()
        {
            InitializeComponent();
        }

        public AdvancedViewerViewModel ViewModel
        {
            get
            {
                return this.DataContext as AdvancedViewerViewModel;
            }
        }

        /// <summary>
        /// Ignored when DataContext is not an AdvancedViewerViewModel, since ViewModel then returns
        /// null.
        /// </summary>
        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ChangeLocation(well, timepoint, field, z, type);
            }
        }
    }
}
