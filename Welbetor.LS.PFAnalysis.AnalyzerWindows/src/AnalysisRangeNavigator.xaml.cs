/*
 * Relays a measurement container control's well events to the AnalysisRangeNavigatorViewModel in
 * DataContext, which is read again on every call so that a rebound context takes effect at once.
 * The initialized well grid goes to the container view model nested in RangeWellsViewModel. The
 * select-all and clear buttons and per-well selection changes go to UpdateAllWell and UpdateWell.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for AnalysisRangeNavigator.xaml
    /// </summary>
    public partial class AnalysisRangeNavigator : UserControl
    {
        #region Constructors

        public AnalysisRangeNavigator()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public AnalysisRangeNavigatorViewModel ViewModel
        {
            get
            {
                // The as cast yields null when DataContext is unset or holds another type.
                return this.DataContext as AnalysisRangeNavigatorViewModel;
            }
        }

        private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {
            // The null-conditional access skips forwarding when either the view model or its
            // RangeWellsViewModel is absent.
            RangeWellsViewModel viwModel = ViewModel?.RangeWellsViewModel;

            if (viwModel != null)
            {
                viwModel.ContainerViewModel.SetMeasurementWell(welldata);
            }
        }

        private void AllSelectButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UpdateAllWell(true);
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UpdateAllWell(false);
        }

        private void MeasurementContainerControl_SelectionChanged(MeasurementContainerControl arg1, MeasurementContainerControl.WellData arg2)
        {
            ViewModel.UpdateWell(arg2);
        }

        #endregion
    }
}
