/*
 * Forwards a measurement container control's well events to the FieldRangeNavigatorViewModel in
 * DataContext. The initialized two-dimensional well grid goes to its container view model, and
 * each changed well goes to UpdateWell.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for FieldRangeNavigator.xaml
    /// </summary>
    public partial class FieldRangeNavigator : UserControl
    {
        #region Constructors

        public FieldRangeNavigator()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public FieldRangeNavigatorViewModel ViewModel
        {
            get
            {
                return this.DataContext as FieldRangeNavigatorViewModel;
            }
        }

        private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {
            // Both handlers do nothing while no view model of this type is bound, so events raised
            // before DataContext is set are dropped.
            if (ViewModel != null)
            {
                this.ViewModel.ContainerViewModel.SetMeasurementWell(welldata);
            }
        }

        private void MeasurementContainerControl_SelectionChanged(MeasurementContainerControl arg1, MeasurementContainerControl.WellData arg2)
        {
            if (ViewModel != null)
            {
                this.ViewModel.UpdateWell(arg2);
            }
        }

        #endregion
    }
}
