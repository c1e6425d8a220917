/*
 * Edits a string parameter. A paste into the text box replaces its whole text with the clipboard
 * string, and the default paste is cancelled. The DataContext change handler does nothing, and
 * StringValueDataViewModel reads DataContext back, yielding null for any other type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// StringParamEditControl.xaml の相互作用ロジック
    /// </summary>
    public partial class StringParamEditControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StringParamEditControl()
        {
            // InitializeComponent must come before AddPastingHandler, because it creates the
            // textBox the handler is attached to.
            InitializeComponent();

            // コピペイベント追加
            DataObject.AddPastingHandler(textBox, new DataObjectPastingEventHandler(TextBoxPastingEventHandler));
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// DataContext変更時のハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 今は使ってないので何もしない
        }
        #endregion

        #region Property Accessor
        /// <summary>
        /// DataContextはViewModel
        /// </summary>
        public StringValueDataViewModel StringValueDataViewModel
        {
            get { return this.DataContext as StringValueDataViewModel; }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// テキストボックスにコピペされたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void TextBoxPastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Clipboard content with no string form gives null here.
            string clipboard = e.DataObject.GetData(typeof(string)) as string;
            clipboard = ValidateValue(clipboard);
            // Pasting null or empty text leaves the box as it was, yet the paste is still
            // cancelled.
            if (tb != null && !string.IsNullOrEmpty(clipboard))
            {
                tb.Text = clipboard;
            }
            // Without CancelCommand, the default paste would also insert the clipboard text at the
            // caret, on top of the text set above.
            e.CancelCommand();
            e.Handled = true;
        }

        /// <summary>
        /// クリップボードの値をそのまま返す
        /// </summary>
        /// <param name="clipboard"></param>
        /// <returns></returns>
        private static string ValidateValue(string clipboard)
        {
            // No check or change is made; whatever was pasted is returned as is, null included.
            return clipboard;
        }
        #endregion
    }
}
