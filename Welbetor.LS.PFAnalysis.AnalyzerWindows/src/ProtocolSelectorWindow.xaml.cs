/*
 * Code-behind for the protocol picker dialog, which leaves the chosen protocol, path or next
 * command on the view model. The view model's files are loaded when the window loads. OK,
 * double-click, Enter, picking another file, and the Next button or its menu all close the window
 * with a true result, while Cancel and Escape close with false. The Next route also sets
 * IsClickNext and may record the chosen next command, which sets it apart from a plain OK.
 */
using Welbetor.LS.PFAnalysis.Provider;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ProtocolSelectorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProtocolSelectorWindow : Window
    {
        public ProtocolSelectorWindow()
        {
            this.InitializeComponent();
        }

        public ProtocolSelectorWindowViewModel ViewModel
        {
            get { return DataContext as ProtocolSelectorWindowViewModel; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional call skips loading when no view model has been set as
            // DataContext by load time.
            this.ViewModel?.LoadFiles();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // IsClickNext is what distinguishes this route from OK, which also closes with a true
            // result.
            this.ViewModel.IsClickNext = true;
            this.Close();
        }
        /// <summary>
        /// NextButton menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // Menu items bound to a (label, command) tuple set the chosen next command; for
                // any other sender the earlier choice stays, and either way the Next route
                // follows.
                if (element.DataContext is System.Tuple<string, ICommand>)
                {
                    this.ViewModel.SelectedNextCommand = element.DataContext as System.Tuple<string, ICommand>;
                }
            }
            this.NextButton_Click( sender, e );
        }

        private void OtherFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Picking a file outside the listed protocols stores its path on the view model and
            // closes with true; cancelling the file dialog leaves this window open.
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Load Protocol",
                FileName = "AnalysisProtocol.ptl",
                Filter = "Protocol files (*.ptl)|*.ptl",
                DefaultExt = ".ptl",
            };
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true counts as a choice.
            if (result.HasValue && result.Value == true)
            {
                this.ViewModel.SelectedProtocolPath = dlg.FileName;

                this.DialogResult = true;
                this.Close();
            }
        }

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double-click with a selection closes the dialog; other buttons or
            // an empty selection leave the event unhandled.
            if (e.ChangedButton == MouseButton.Left && this.ViewModel.SelectedProtocol != null)
            {
                this.DialogResult = true;
                this.Close();
                e.Handled = true;
            }
        }

        private void listView_KeyUp(object sender, KeyEventArgs e)
        {
            // Key handling is skipped until a view model is attached.
            if (this.ViewModel == null)
            {
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (this.ViewModel.SelectedProtocol != null)
                {
                    this.DialogResult = true;
                    this.Close();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Delete)
            {
                // Delete reuses the view model's delete command and marks the key handled only if
                // the command could run.
                var deleteCommand = this.ViewModel.DeleteSettingCommand;
                if (deleteCommand.CanExecute(null) == true)
                {
                    deleteCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private void listView_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null && this.ViewModel.SelectedTab != null)
            {
                // Keeps the selected tab's item list in step with the list view's selection.
                this.ViewModel.SelectedTab.UpdateSelectedItemList();
            }
        }
    }
}
