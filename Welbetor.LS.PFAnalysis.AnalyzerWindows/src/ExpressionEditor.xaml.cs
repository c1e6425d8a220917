/*
 * Code-behind for a modal expression editor. Operator buttons, user-defined operator buttons,
 * feature buttons and clicks on feature rows all insert text into expressionTextBox through
 * ExpressionEditorWindowViewModel.InsertExpression. Each insertion reads the current caret and
 * selection and lets the view model build the new expression and return a caret position. It then
 * writes that position back and refocuses the box. Only the OK path calls UpdateSource before
 * closing; Cancel and Escape close with DialogResult false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ExpressionEditor.xaml の相互作用ロジック
    /// </summary>
    public partial class ExpressionEditor : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExpressionEditor()
        {
            InitializeComponent();
        }
        //--------------Property------------------
        public ExpressionEditorWindowViewModel ViewModel
        {
            get
            {
                return this.DataContext as ExpressionEditorWindowViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }
        //---------------イベントハンドラ-------------
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //キーアップの処理
            if (e.Key == Key.Escape)
            {
                //ショートカットキーでウインドウを閉じる
                this.DialogResult = false;
                this.Close();
                e.Handled = true;//イベント（キー操作）の伝播を止める
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //ウィンドウのDialogResultをtrueにセットして閉じる
            this.DialogResult = true;
            // UpdateSource is called only here, after DialogResult has been set to true; the
            // Cancel and Escape paths skip it.
            this.ViewModel.UpdateSource();
            this.Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //ウィンドウのDialogResultをfalseにセットして閉じる
            this.DialogResult = false;
            this.Close();
        }

        private void ValueOperatorButton_Click(object sender, RoutedEventArgs e)
        {
            // The start and length of the current selection are both handed to the view model,
            // which decides how the selected span is treated.
            var index = this.expressionTextBox.SelectionStart;
            var length = this.expressionTextBox.SelectionLength;
            // A string Tag takes priority over the caption, so a button can show one label and
            // insert different text. If neither Tag nor Content is a string, null is passed on.
            var operattorTextValue = (sender as Button).Tag as string ?? (sender as Button).Content as string; //tagがnullならContent

            // InsertExpression returns the caret position to use after the insert, and that value
            // replaces SelectionStart.
            this.expressionTextBox.SelectionStart = this.ViewModel.InsertExpression(index, length, operattorTextValue);

            // Clicking a button takes keyboard focus away, so focus is returned to the text box
            // for further typing.
            this.expressionTextBox.Focus();
        }

        /// <summary>
        /// Follows the same steps as ValueOperatorButton_Click, but for the user-defined operator
        /// buttons.
        /// </summary>
        private void UserDefineOperatorButton_Click(object sender, RoutedEventArgs e)
        {
            var index = this.expressionTextBox.SelectionStart;
            var length = this.expressionTextBox.SelectionLength;
            var operattorTextValue = (sender as Button).Tag as string ?? (sender as Button).Content as string; //tagがnullならContent

            this.expressionTextBox.SelectionStart = this.ViewModel.InsertExpression(index, length, operattorTextValue);
            this.expressionTextBox.Focus();
        }
        private void FeatureButton_Click(object sender, RoutedEventArgs e)
        {
            //フューチャー名の取得
            string featureName = (((sender as Button).DataContext) as PreviewFeatureRowViewModel).Caption;
            // The sender's DataContext must be a PreviewFeatureRowViewModel; its Caption is the
            // text inserted into the expression.
            this.InsertExpressionText(featureName);

        }

        private void SelectFeature_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //フューチャー名の取得
            string featureName = (((sender as FrameworkElement).DataContext) as PreviewFeatureRowViewModel).Caption;
            // Performs the same insertion as FeatureButton_Click, but is triggered by a
            // left-button release on any FrameworkElement bound to a feature row.
            this.InsertExpressionText(featureName);

        }
        /// <summary>
        /// 編集中の式にテキストを挿入
        /// </summary>
        /// <param name="insertText">挿入するテキスト</param>
        private void InsertExpressionText(string insertText)
        {
            // This is the shared path for feature names and uses the same read-caret, insert and
            // refocus steps as the operator handlers.
            var index = this.expressionTextBox.SelectionStart;
            var length = this.expressionTextBox.SelectionLength;

            this.expressionTextBox.SelectionStart = this.ViewModel.InsertExpression(index, length, insertText);
            this.expressionTextBox.Focus();
        }
    }
}
