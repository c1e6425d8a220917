using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.MessageBox;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CSVOutputControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CSVOutputControl : UserControl
    {
        public CSVOutputControl()
        {
            InitializeComponent();
        }


        public AssemblePostViewModel ViewModel
        {
            get
            {
                return this.DataContext as AssemblePostViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// フォルダ選択ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // Casts the selected tab's view model directly, so the button works only on a tab
            // whose view model is an OutputSettingViewModel.
            var outputSettingViewModel = (OutputSettingViewModel)(object)this.ViewModel.OutputTabViewModels[this.ViewModel.OutputTabSelectedIndex];
            string path = WindowUtil.OpenFolderDialog("Select Folder", outputSettingViewModel.OutputFolderPath, true);
            // A null path means the dialog was cancelled, so the current folder is kept.
            if(path != null)
            {
                outputSettingViewModel.OutputFolderPath = path;
            }
        }

        /// <summary>
        /// ウェルデータが確定した
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="welldata"></param>
        private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {
            var vm = this.ViewModel.OutputSettingViewModel.ContainerViewModel;
            if ( vm == null ) return;

            // Keeps the selection from before the wells are reset, so it can be put back once the
            // new well layout has been accepted.
            var wells = vm.SelectedWellList;

            if (vm.SetMeasurementWell(welldata))
            {
                vm.SelectedWellList = wells;
            }
        }

        /// <summary>
        /// The well plate lies in the tab's template, where the build hooks no event of this assembly's own controls:
        /// its holder, loaded before the plate builds its wells, subscribes InitializedWell once.
        /// </summary>
        private void WellPlate_Loaded(object sender, RoutedEventArgs e)
        {
            var plate = (MeasurementContainerControl)((Border)sender).Child;
            plate.InitializedWell -= InitializedWell;
            plate.InitializedWell += InitializedWell;
        }

        /// <summary>
        /// CSVファイル一覧の行選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the ListView selection into IsSelected, which the checkbox handlers use to
            // find the rows to change together.
            foreach (object item in e.AddedItems)
            {
                (item as OutputFileViewModel).IsSelected = true;
            }
            foreach (object item in e.RemovedItems)
            {
                (item as OutputFileViewModel).IsSelected = false;
            }
        }

        /// <summary>
        /// CSVファイル一覧のチェックを入れた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only a checkbox in a selected row spreads its new state to every selected row; a
            // checkbox in an unselected row changes only itself.
            if (((sender as FrameworkElement).DataContext as OutputFileViewModel).IsSelected) this.ChangeCSVFileChecked(true);
        }

        /// <summary>
        /// CSVファイル一覧のチェックを外した
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (((sender as FrameworkElement).DataContext as OutputFileViewModel).IsSelected) this.ChangeCSVFileChecked(false);
        }

        /// <summary>
        /// CSVファイル一覧のチェックの入れ替え
        /// </summary>
        /// <param name="checkVal">チェック値</param>
        private void ChangeCSVFileChecked(bool checkVal)
        {
            // Setting IsChecked on the other selected rows raises these handlers again; they only
            // set the same value, so the spreading stops there.
            foreach ( OutputFileViewModel vm in
                this.ViewModel.OutputSettingViewModel.OutputFileViewModels.Where((OutputFileViewModel item) => item.IsSelected))
            {
                vm.IsChecked = checkVal;
            }
        }

        /// <summary>
        /// save名入力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The save name changes whether output is allowed, so the view model checks again on
            // every keystroke.
            this.ViewModel.UpdateIsOK();
        }



    }
}
