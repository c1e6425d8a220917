/*
 * Forwards the link hierarchy tree view's selection into the bound EditLinkSettingViewModel, so
 * the view model tracks which link setting node the user picked.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// リンク設定編集コントロール
    /// </summary>
    public partial class EditLinkSettingControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditLinkSettingControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// VieMoedlのプロパティ取得
        /// </summary>
        public EditLinkSettingViewModel ViewModel => DataContext as EditLinkSettingViewModel;
        #endregion


        #region EventHandler
        /// <summary>
        /// リンク階層ツリービューの選択アイテム通知イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeViewLink_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // ViewModel is null when DataContext is unset or of another type, so this skips the
            // update until a matching view model is bound.
            if (ViewModel is EditLinkSettingViewModel)
            {
                // Clearing the selection, or selecting an item that is not a
                // LinkSettingNodeViewModel, stores null and clears the view model's selection.
                ViewModel.SelectedItem = (sender as TreeView).SelectedItem as LinkSettingNodeViewModel;
            }
        }
        #endregion
    }
}
