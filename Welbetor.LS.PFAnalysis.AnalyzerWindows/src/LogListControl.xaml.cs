/*
 * Code-behind for a log list. Ctrl+C copies the view model's selected-item text to the clipboard,
 * and a selection change scrolls the selected log into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class LogListControl : UserControl
    {
        public LogListControl()
        {
            InitializeComponent();
        }

        public LogListControlViewModel ViewModel
        {
            get
            {
                return DataContext as LogListControlViewModel;
            }
        }

        private void logListView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Modifiers must be exactly Control, so Ctrl+Shift+C is ignored; the key is marked
            // handled only when non-empty text was actually copied.
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                string str = ViewModel.GetSelectItemStr();
                if (str != null && str != "")
                {
                    Clipboard.SetText(str);
                    e.Handled = true;
                }
            }


        }

        private void logListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls only when the list has entries and a log is selected.
            if (ViewModel.LogList.Count > 0)
                if (ViewModel.SelectedLog != null)
                    logListView.ScrollIntoView(ViewModel.SelectedLog);
        }
    }
}
