/*
 * Code-behind for a user control whose image-location handler passes the well, timepoint, field, Z
 * and operation type on to the AutoPlayViewModel taken from DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class AutoPlayControl : UserControl
    {
        public AutoPlayControl()
        {
            this.InitializeComponent();
        }
        public AutoPlayViewModel ViewModel
        {
            get
            {
                return this.DataContext as AutoPlayViewModel;
            }
        }
        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // If DataContext is not an AutoPlayViewModel, the change is dropped instead of
            // throwing.
            if (ViewModel != null)
            {
                ViewModel.Change_Location(well, timepoint, field, z, type);
            }
        }

    }
}
