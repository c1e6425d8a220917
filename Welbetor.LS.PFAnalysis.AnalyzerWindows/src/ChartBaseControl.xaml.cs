/*
 * Code-behind for a chart settings panel that acts on the ChartViewModelBase found in DataContext.
 * Pairs of ALL and CLA buttons set or clear IsChecked on every item of one selection list in
 * SettingBase: data times, fields, Z slices, gates, doses, series, well rows, well columns or
 * wells. Closing either popup makes the view model rebuild the chart with CreateChart. A check box
 * click refreshes the gates' current-time property. For a stats chart in heat-map mode, it also
 * keeps only the clicked data item checked within its CellChartRowColElement group.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.UtilityLibrary;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ChartBaseControl : UserControl
    {
        public ChartBaseControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// This is null when DataContext is not a ChartViewModelBase, but the handlers below use it
        /// without checking, so they need such a view model to be set.
        /// </summary>
        public ChartViewModelBase ViewModel
        {
            get
            {
                return this.DataContext as ChartViewModelBase;
            }
        }


        /// <summary>
        /// Both popup-close handlers call CreateChart, so the chart is rebuilt from whatever
        /// selections were changed while the popup was open.
        /// </summary>
        private void popup_Closed(object sender, EventArgs e)
        {
            ViewModel.CreateChart();
        }

        private void PopupChartTableCheckControl_PopupClosed()
        {
            ViewModel.CreateChart();
        }

        /// <summary>
        /// For the time, field, Z and gate lists, changing the check flags is always followed by
        /// UpdateAllGateCurrentTimeProperty.
        /// </summary>
        private void Button_DataTime_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataTimes.ForEach(item => { item.IsChecked = true; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataTime_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataTimes.ForEach(item => { item.IsChecked = false; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataF_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataField.ForEach(item => { item.IsChecked = true; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataF_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataField.ForEach(item => { item.IsChecked = false; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataZ_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataZ.ForEach(item => { item.IsChecked = true; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataZ_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataZ.ForEach(item => { item.IsChecked = false; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataGate_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataGates.ForEach(item => { item.IsChecked = true; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        private void Button_DataGate_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataGates.ForEach(item => { item.IsChecked = false; });
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();
        }

        /// <summary>
        /// The dose, series, well row, well column and well buttons only set or clear the check
        /// flags and do not call UpdateAllGateCurrentTimeProperty.
        /// </summary>
        private void Button_DataDose_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataDoeses.ForEach(item => { item.IsChecked = true; });
        }

        private void Button_DataDose_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataDoeses.ForEach(item => { item.IsChecked = false; });
        }

        private void Button_DataSeries_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataSeries.ForEach(item => { item.IsChecked = true; });
        }

        private void Button_DataSeries_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataSeries.ForEach(item => { item.IsChecked = false; });
        }

        private void Button_DataWellRow_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataWellRows.ForEach(item => { item.IsChecked = true; });
        }

        private void Button_DataWellRow_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataWellRows.ForEach(item => { item.IsChecked = false; });
        }

        private void Button_DataWellCol_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataWellColumns.ForEach(item => { item.IsChecked = true; });
        }

        private void Button_DataWellCol_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataWellColumns.ForEach(item => { item.IsChecked = false; });
        }

        private void Button_DataWells_ALL_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataWells.ForEach(item => { item.IsChecked = true; });
        }
        private void Button_DataWells_CLA_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.DataWells.ForEach(item => { item.IsChecked = false; });
        }

        /// <summary>
        /// The gate update always runs first. The exclusive rule below applies only to a stats
        /// chart in heat-map mode, which shows one data item at a time.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SettingBase.UpdateAllGateCurrentTimeProperty();

            // Only a StatsChartSettingViewModel can trigger the exclusive rule; any other
            // SettingBase type stops after the gate update.
            if (ViewModel.SettingBase is StatsChartSettingViewModel)
            {
                var statsSettingVM = (StatsChartSettingViewModel)ViewModel.SettingBase;
                if (statsSettingVM != null && statsSettingVM.StatsChartMode == EStatsChartMode.HeatMap)
                {
                    // The clicked check box's DataContext is taken as the CheckViewModel that it
                    // represents.
                    var checkViewModel = (sender as CheckBox).DataContext as CheckViewModel;

                    // Items whose IsData is false leave the other check boxes untouched.
                    if (checkViewModel.IsData)
                    {
                        // Every data item in the same CellChartRowColElement group whose Caption
                        // differs from the clicked one is unchecked, whatever the clicked box's
                        // new state. For example, with data items A, B and C checked, clicking B
                        // leaves only B checked, and clicking B off leaves none checked.
                        var deleteList = ViewModel.SettingBase.GetDataCheckViewModels(checkViewModel.CellChartRowColElement).Where(item => item.Caption != checkViewModel.Caption).ToList();
                        deleteList.ForEach(item => item.IsChecked = false);
                    }
                }
            }
        }
    }
}
