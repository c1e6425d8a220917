/*
 * Hosts a feature tree view model and forwards texture-preview and expression add, edit and remove
 * actions to it, using the owning window as parent. When the view model arrives before the
 * expression list view has loaded, its ExpressionList and SelectedExpression are moved aside and
 * set to null. They are put back once the list view's Loaded event fires, so the list view
 * receives them as fresh assignments after it exists. Holding Ctrl while adding or editing opens
 * the expression editor in Combobox feature-select mode instead of Button mode.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// FeatureSelectorControl.xaml の相互作用ロジック
    /// </summary>
    public partial class FeatureSelectorControl : UserControl
    {
        public FeatureSelectorControl()
        {
            InitializeComponent();
        }

        public FeatureTreeViewModel ViewModel
        {
            get { return this.DataContext as FeatureTreeViewModel; }
            set { this.DataContext = value; }
        }

        private ObservableCollection<ExpressionFeatureInfoViewModel> tempExpressionList;
        private ExpressionFeatureInfoViewModel tempSelectedExpression;
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only stashes the values when the list view is not yet loaded. Once it is loaded, a
            // new view model is used as is.
            if (this.ViewModel != null && !this.expressionListView.IsLoaded)
            {
                this.tempExpressionList = this.ViewModel.ExpressionList;
                this.tempSelectedExpression = this.ViewModel.SelectedExpression;
                // Nulling these raises changes on the view model, so bound controls briefly see an
                // empty list and no selection.
                this.ViewModel.ExpressionList = null;
                this.ViewModel.SelectedExpression = null;
            }
        }

        private void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the values even when only one of the two was stashed, then clears both so a
            // later load does not reapply stale values.
            if (this.ViewModel != null && (this.tempExpressionList != null || this.tempSelectedExpression != null))
            {
                this.ViewModel.ExpressionList = this.tempExpressionList;
                this.ViewModel.SelectedExpression = this.tempSelectedExpression;
                this.tempExpressionList = null;
                this.tempSelectedExpression = null;
            }
        }

        // ボタンがクリックされたときにコンボボックスの再表示をするともともと表示していたものが消えてしまう
        // そのため、フォーカスが残っているときだけTextBoxの描画を更新するようにする。
        private void NumericUpDown_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown ud = sender as NumericUpDown;

            if (ud != null)
            {
                if (ud.IsKeyboardFocusWithin)
                {
                    // ClearFocus removes keyboard focus from whichever element holds it. That
                    // element is inside this NumericUpDown, because the check above passed.
                    Keyboard.ClearFocus();
                }
            }
        }

        private void texturePreviewButton_Click(object sender, RoutedEventArgs e)
        {
            Window parent = Window.GetWindow(this);
            this.ViewModel.ShowTexturePreviewWindow(parent);
        }

        private void ExpressionAddButton_Click(object sender, RoutedEventArgs e)
        {
            // The Windows Forms ModifierKeys state is read at click time. If Ctrl is held,
            // Combobox mode is chosen.
            var mode = System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control) ?
                ExpressionEditorWindowViewModel.FeatureSelectMode.Combobox :
                ExpressionEditorWindowViewModel.FeatureSelectMode.Button;

            Window parent = Window.GetWindow(this);
            this.ViewModel.ShowAddExpressionWindow(parent, mode);
        }

        private void ExpressionEditButton_Click(object sender, RoutedEventArgs e)
        {
            var mode = System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control) ?
                ExpressionEditorWindowViewModel.FeatureSelectMode.Combobox :
                ExpressionEditorWindowViewModel.FeatureSelectMode.Button;

            Window parent = Window.GetWindow(this);
            this.ViewModel.ShowEditExpressionWindow(parent, mode);
        }

        private void ExpressionRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.RemoveExpression();
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking an item does the same as the edit button, including the Ctrl check.
            var mode = System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control) ?
                ExpressionEditorWindowViewModel.FeatureSelectMode.Combobox : 
                ExpressionEditorWindowViewModel.FeatureSelectMode.Button;

            Window parent = Window.GetWindow(this);
            this.ViewModel.ShowEditExpressionWindow(parent, mode);
        }
    }
}
