/*
 * Code-behind for the folder-mode data tab that turns key presses, row double-clicks and button
 * clicks into commands on the DataTabViewModel_FolderMode in DataContext. Each command runs only
 * if CanExecute(null) returns true, and it always gets a null parameter, so what it acts on comes
 * from the view model's own state, not from the event. F5 reruns SearchData. Delete and Enter in
 * the measurement and analysis lists delete or open data, and Enter in a search text box copies
 * its text into SearchText before searching.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DataTabControl_FolderMode.xaml の相互作用ロジック
    /// </summary>
    public partial class DataTabControl_FolderMode : UserControl
    {
        /// <summary>
        /// View で使用しているViewModel
        /// </summary>
        public DataTabViewModel_FolderMode ViewModel
        {
            // This is null when DataContext is not a DataTabViewModel_FolderMode, and the handlers
            // below use it without a null check.
            get { return DataContext as DataTabViewModel_FolderMode; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataTabControl_FolderMode()
        {
            InitializeComponent();
        }


        /// <summary>
        /// コントロールの押下キーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // SearchData receives a callback that does nothing.
                Action closeEvt = () =>
                {

                };
                // This is handled on PreviewKeyUp for the whole control, so releasing F5 anywhere
                // inside it triggers a search.
                ViewModel.SearchData(closeEvt);
            }
        }

        /// <summary>
        /// フォルダ測定データリストコントロールの押下キーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeasurementDataList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // The measurement list uses a separate delete command from the analysis list.
                if (ViewModel.DeleteMeasurementCommand.CanExecute(null)) ViewModel.DeleteMeasurementCommand.Execute(null);
            }
            else if (e.Key == Key.Return)
            {
                // Enter uses OpenDataFromMeasurementListCommand here, the same as double-clicking
                // a measurement item.
                if (ViewModel.OpenDataFromMeasurementListCommand.CanExecute(null)) ViewModel.OpenDataFromMeasurementListCommand.Execute(null);
            }
        }

        /// <summary>
        /// フォルダ解析リストコントロールの押下キーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnalysisDataList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (ViewModel.DeleteAnalysisCommand.CanExecute(null)) ViewModel.DeleteAnalysisCommand.Execute(null);
            }
            else if (e.Key == Key.Return)
            {
                // Enter in the analysis list runs OpenDataCommand, the same command an analysis
                // row double-click runs.
                if (ViewModel.OpenDataCommand.CanExecute(null)) ViewModel.OpenDataCommand.Execute(null);
            }
        }

        /// <summary>
        /// 測定リストアイテムのダブルクリックイベント
        /// </summary>
        /// <param name="item"></param>
        private void MeasurementData_ItemDoubleClick(MeasurementDataListItemViewModel item)
        {
            // The item parameter is not used; the command runs with null, as it does for Enter.
            if (ViewModel.OpenDataFromMeasurementListCommand.CanExecute(null)) ViewModel.OpenDataFromMeasurementListCommand.Execute(null);
        }

        /// <summary>
        /// 解析リストアイテムのダブルクリックイベント
        /// </summary>
        /// <param name="item"></param>
        private void AnalysisData_ItemDoubleClick(AnalysisListItemViewModel item)
        {
            if (ViewModel.OpenDataCommand.CanExecute(null)) ViewModel.OpenDataCommand.Execute(null);
        }

        /// <summary>
        /// A double-click on a row of the analysis list opens that analysis.
        /// </summary>
        private void AnalysisRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is treated as a DataGridRow. If the row item is not an
            // AnalysisListItemViewModel, the as-cast passes null, which has no effect because the
            // item is ignored.
            AnalysisData_ItemDoubleClick(((DataGridRow)sender).Item as AnalysisListItemViewModel);
        }

        /// <summary>
        /// 検索ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // This button and Enter in the search box both run the same TextSearchCommand.
            if (ViewModel.TextSearchCommand.CanExecute(null)) ViewModel.TextSearchCommand.Execute(null);
        }

        /// <summary>
        /// リセットボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // The reset button runs SearchResetCommand only when it can execute.
            if (ViewModel.SearchResetCommand.CanExecute(null)) ViewModel.SearchResetCommand.Execute(null);
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 「Enter」キー押下で検索実行
            if (e.Key == Key.Return)
            {
                // The box's current text is copied into SearchText before the command runs, so the
                // search uses what is typed at the moment Enter is pressed.
                ViewModel.SearchText = (sender as TextBox).Text;
                if (ViewModel.TextSearchCommand.CanExecute(null)) ViewModel.TextSearchCommand.Execute(null);
            }
        }
    }
}
