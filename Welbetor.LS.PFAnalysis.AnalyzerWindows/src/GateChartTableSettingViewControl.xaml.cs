/*
 * Pushes the gate list view's selected row into the bound GateTableSettingViewModel as a
 * GateTableItemViewModel, so the view model knows which row is chosen.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ゲート一覧編集コントロール
    /// </summary>
    public partial class GateChartTableSettingViewControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GateChartTableSettingViewControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// VieMoedlのプロパティ取得
        /// </summary>
        public GateTableSettingViewModel ViewModel => DataContext as GateTableSettingViewModel;
        #endregion

        #region EvnetHandler
        /// <summary>
        /// テーブル選択要素変更時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both checks are needed: DataContext may not yet be a GateTableSettingViewModel, and
            // the cast below relies on the sender being a ListView.
            if (ViewModel != null && sender is ListView)
            {
                // Clearing the selection, or selecting an item of another type, stores null.
                ViewModel.SelectedItem = (sender as ListView).SelectedItem as GateTableItemViewModel;
            }
        }
        #endregion
    }
}
