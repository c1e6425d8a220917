/*
 * Edits a single numeric parameter. When a NumericValueDataViewModel becomes the DataContext, its
 * minimum, maximum and gamma are copied into the "gammaValueConv" converter from this control's
 * resources, so the converter works on that parameter's range. Pastes into the text box are
 * intercepted: the pasted string replaces the whole text and the standard paste never runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// NumericParamEditControl.xaml の相互作用ロジック
    /// </summary>
    public partial class NumericParamEditControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumericParamEditControl()
        {
            // InitializeComponent must run first, so that the textBox field exists before the
            // paste handler is attached to it.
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
            // For any other DataContext, including null, the converter keeps the settings of the
            // last numeric view model.
            if (e.NewValue is NumericValueDataViewModel)
            {
                var dataModel = e.NewValue as NumericValueDataViewModel;
                var converter = Resources["gammaValueConv"]
                    as PF.ControlLibrary.GammaValueConverter;

                // Example: a parameter with Minimum 0, Maximum 100 and Gamma 2 leaves the
                // converter at 0, 100 and 2 until another numeric view model is bound.
                converter.Min = dataModel.Minimum;
                converter.Max = dataModel.Maximum;
                converter.Gamma = dataModel.Gamma;
            }
        }
        #endregion

        #region Property Accessor
        /// <summary>
        /// DataContextはViewModel
        /// </summary>
        public NumericValueDataViewModel NumericValueDataViewModel
        {
            get { return this.DataContext as NumericValueDataViewModel; }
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
            // Only the string form of the clipboard data is used; if there is none, this yields
            // null.
            string clipboard = e.DataObject.GetData(typeof(string)) as string;
            clipboard = ValidateValue(clipboard);
            // Null or empty text leaves the box unchanged, but the paste is still cancelled below.
            if (tb != null && !string.IsNullOrEmpty(clipboard))
            {
                tb.Text = clipboard;
            }
            // Cancelling the command stops the default paste from also inserting at the caret, so
            // the text set above is the only change; Handled ends further routing.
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
            // Returns the pasted text unchanged, null included.
            return clipboard;
        }
        #endregion
    }
}
