/*
 * Code-behind whose handler receives a two-dimensional WellData grid from a
 * MeasurementContainerControl and passes it to the container view model.
 */
using System.Windows.Controls;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.MeasurementContainerControl;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MeasurementBlockDetailControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MeasurementBlockDetailControl : UserControl
    {
        public MeasurementBlockDetailControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing happens unless the DataContext is a MeasurementBlockDetailControlViewModel, and
        /// the analysis wells become the selection only when SetMeasurementWell returns true.
        /// </summary>
        private void InitializedWell(MeasurementContainerControl sender, WellData[,] welldata)
        {
            var viewModel = this.DataContext as MeasurementBlockDetailControlViewModel;
            if (viewModel != null)
            { 
                bool isInitialize = viewModel.ContainerViewModel.SetMeasurementWell(welldata);
                if (isInitialize)
                {
                    viewModel.ContainerViewModel.SelectedWellList = viewModel.AnalysisWellList;
                }
            }
        }
    }
}
