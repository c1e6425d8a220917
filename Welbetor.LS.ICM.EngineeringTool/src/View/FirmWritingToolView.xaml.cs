/*
 * Code-behind for a user control that lets the user check or uncheck the program and parameter
 * selection of every board in one step, and copy selected log lines to the clipboard with Ctrl+C.
 * A checkbox whose BoardList row has an empty BoardName acts as the select-all control. It sets
 * the matching flag on each item of listViewSub's ItemsSource. Boxes on other rows leave these
 * handlers without doing anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// FirmWritingToolView.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class FirmWritingToolView : UserControl
    {
        public FirmWritingToolView()
        {
            InitializeComponent();
            // The Loaded handler only forwards to Loaded_, which currently does nothing.
            Loaded += (s, e) =>
            {
                Loaded_(s, e);
            };
        }

        private void Loaded_(object sender, System.EventArgs args)
        {
        }

        public FirmWritingToolViewModel VM
        {
            // Returns null when the DataContext is not a FirmWritingToolViewModel.
            get { return this.DataContext as FirmWritingToolViewModel; }
        }

        /// <summary>
        /// チェックボックスをチェックしたとき、ボードのチェックボックスすべてをチェックする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkProgramSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext must be a BoardList; only the row with an empty BoardName
            // goes on to change every row.
            if (((BoardList)(e.Source as FrameworkElement).DataContext).BoardName != "") return;
            foreach (BoardList x in listViewSub.ItemsSource)
                x.SelectedProgram = true;
        }
        private void ChkProgramSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same select-all rule as above, clearing SelectedProgram on every row.
            if (((BoardList)(e.Source as FrameworkElement).DataContext).BoardName != "") return;
            foreach (BoardList x in listViewSub.ItemsSource)
                x.SelectedProgram = false;
        }
        private void ChkParameterSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Same select-all rule, applied to SelectedParameter.
            if (((BoardList)(e.Source as FrameworkElement).DataContext).BoardName != "") return;
            foreach (BoardList x in listViewSub.ItemsSource)
                x.SelectedParameter = true;
        }
        private void ChkParameterSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same select-all rule, clearing SelectedParameter on every row.
            if (((BoardList)(e.Source as FrameworkElement).DataContext).BoardName != "") return;
            foreach (BoardList x in listViewSub.ItemsSource)
                x.SelectedParameter = false;
        }

        /// <summary>
        /// コントロールキーとCが押されたらログのコピーを行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxLog_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must be exactly Control, so Ctrl+Shift+C does not copy.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
                ClipBordCopy();
        }

        /// <summary>
        /// ログをクリップボードにコピーする
        /// </summary>
        private void ClipBordCopy()
        {
            // Each selected item is followed by CRLF; selecting "A" and "B" gives "A\r\nB\r\n",
            // and a non-string item adds an empty line.
            string str = "";
            foreach (var item in listBoxLog.SelectedItems)
            {
                string temp = item as string;
                str += temp + "\r\n";
            }
            Clipboard.SetText(str);
        }
    }
}
