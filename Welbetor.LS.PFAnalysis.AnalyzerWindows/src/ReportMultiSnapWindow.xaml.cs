/*
 * Code-behind for a multi-snapshot report dialog that relays events from the well, field, time and
 * Z range controls to the view model, keeping its counts and modes current. Each range-control
 * pair stores the selected count and the chosen mode; for fields and Z it also resyncs the field
 * map or Z index. The well count comes from the container control's selection, or from the
 * measurement or selected list when the matching radio button is checked. Output first asks the
 * view model to update the output range; on success the window closes and the output runs,
 * otherwise a warning about the empty range is shown.
 */
using Infragistics.Controls.Grids;
using Welbetor.LS.PF.Base.CDMacro.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Common.CellSegmentationMethods;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Definition;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFReportMetadata.Properties;
using Welbetor.LS.PFSubWindow;
using Welbetor.LS.PFSubWindow.BindableXamDataGrid;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ReportMultiSnapWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportMultiSnapWindow : Window
    {
        public ReportMultiSnapWindow()
        {
            // The height is lowered to the minimum display height from GetMinDisplaySize when that
            // is smaller; the width is left as set in the XAML.
            this.InitializeComponent();

            int? minWidth, minHeight;
            WindowUtil.GetMinDisplaySize(out minWidth, out minHeight);
            if (minHeight.HasValue && minHeight.Value < this.Height)
            {
                this.Height = minHeight.Value;
            }
        }

        public ReportMultiSnapViewModel ViewModel
        {
            get { return DataContext as ReportMultiSnapViewModel; }
            set { DataContext = value; }
        }

        private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {

            var  vm = this.ViewModel.RangeWellsViewModel.ContainerViewModel;
            if (vm != null)
            {
                // The selection is kept before SetMeasurementWell and restored when that call
                // returns true; the well count is then taken from the resulting selection.
                var backup = vm.SelectedWellList;
                if (vm.SetMeasurementWell(welldata))
                {
                    vm.SelectedWellList = backup;
                }

                this.ViewModel.WellCount = vm.SelectedWellList.Count;
            }
        }

        private void MeasurementContainerControl_SelectionChanged(MeasurementContainerControl arg1, MeasurementContainerControl.WellData arg2)
        {
            // Counts the selected wells on the control that raised the event, not the view model's
            // list.
            var list = arg1.WellDataList.Where(item => item.Selected).ToList();
            this.ViewModel.WellCount = list.Count;
        }


        private void RadioButtonAll_Checked(object sender, RoutedEventArgs e)
        {
            // With the all option checked, the count covers every measurement well, read through
            // the radio button's own DataContext.
            var vm = (sender as FrameworkElement).DataContext as ReportMultiSnapViewModel;
            this.ViewModel.WellCount = vm.RangeWellsViewModel.ContainerViewModel.MeasurementWellList.Count;
        }

        private void RadioButtonWells_Checked(object sender, RoutedEventArgs e)
        {
            var vm = (sender as FrameworkElement).DataContext as ReportMultiSnapViewModel;
            // With the wells option checked, the count is the size of the range view model's
            // selected well list.
            this.ViewModel.WellCount = vm.RangeWellsViewModel.ContainerViewModel.SelectedWellList.Count;
        }

        private void RangeSettingControlField_ChangeSelectedList(int selectedCount, int unselectedCount)
        {
            this.ViewModel.F_Count = selectedCount;
            // After the field count changes, the same-well field map is resynced to match the new
            // selection.
            this.ViewModel.RangeFieldsViewModel.SameWellViewModel.SyncFieldMap();
        }

        private void RangeSettingControlField_ChangeSelectedMode(RangeSettingControl.ModeType obj)
        {
            this.ViewModel.F_Mode = obj;
        }

        private void InitializedWell_Field(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {
            if ( ViewModel != null )
            {
                ViewModel.ContainerViewModel.SetMeasurementWell(welldata);
            }
        }

        private void MeasurementContainerControl_SelectionChanged_Field(MeasurementContainerControl arg1, MeasurementContainerControl.WellData arg2)
        {
            if ( ViewModel != null )
            {
                ViewModel.RangeFieldsViewModel.ChangeWell(arg2);

                // Choosing another well in the field tab unchecks toggleButtonFW.
                toggleButtonFW.IsChecked = false;

            }
        }


        private void RangeSettingControlTime_ChangeSelectedList(int selectedCount, int unselectedCount)
        {
            this.ViewModel.T_Count = selectedCount;
        }

        private void RangeSettingControlTime_ChangeSelectedMode(RangeSettingControl.ModeType obj)
        {
            this.ViewModel.T_Mode = obj;
        }



        private void RangeSettingControlZ_ChangeSelectedList(int selectedCount, int unselectedCount)
        {
            this.ViewModel.Z_Count = selectedCount;
            // After the Z count changes, the Z index is resynced to match the new selection.
            this.ViewModel.RangeZViewModel.SyncZindex();
        }

        private void RangeSettingControlZ_ChangeSelectedMode(RangeSettingControl.ModeType obj)
        {
            this.ViewModel.Z_Mode = obj;
        }

        private void SelectFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // The folder dialog starts from the current output folder; the string test rejects
            // null, so cancelling leaves the path unchanged.
            var path = WindowUtil.OpenFolderDialog("Select Folder", this.ViewModel.OutputFolderPath, true);
            if (path is string)
            {
                this.ViewModel.OutputFolderPath = path;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The OK state is recomputed on every edit of the path text.
            this.ViewModel.ChangeIsOK();
        }

        private void TextBox_DragEnter(object sender, DragEventArgs e)
        {
            // Drops are offered as copies; PreviewDragOver marks the event handled so the
            // TextBox's own drag-over handling does not run.
            e.Effects = DragDropEffects.Copy;
        }

        private void TextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        private void TextBox_Drop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            // Only the first folder in the dropped data is used; a null result leaves the path
            // unchanged.
            var path = WindowUtil.GetFirstFolderString(e);
            if (path is string)
            {
                this.ViewModel.OutputFolderPath = path;
            }
        }

        private void OutputButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result keeps the window open and shows the range warning instead of
            // producing output.
            if ( this.ViewModel.UpdateOuputRange( false ) )
            {
                // The window closes before Output runs.
                this.Close();
                ViewModel.Output();
            }
            else
            {
                ShowRangeErrorMessage();
            }            
        }


        public static void ShowRangeErrorMessage()
        {
            // The message box caption uses the application's software name.
            MessageBox.Show("There are no output files." + Environment.NewLine + "Please reconsider the range setting.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            // The selected region tab is a tuple of a link setting and its link list; a tab of
            // another type passes null to the view model.
            var selected = tab_region.SelectedItem as Tuple<ObjectLinkSetting, ObservableCollection<ReportMultiItemViewModel.LinkInfoViewModel>>;
            this.ViewModel.IndexUpLink( selected );
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            var selected = tab_region.SelectedItem as Tuple<ObjectLinkSetting, ObservableCollection<ReportMultiItemViewModel.LinkInfoViewModel>>;
            this.ViewModel.IndexDownLink(selected);
        }

        /// <summary>
        /// Marking the mouse-down handled stops it from bubbling to parent elements.
        /// </summary>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
