/*
 * Code-behind for a save dialog that defers to its view model: the folder button opens the view
 * model's folder dialog, OK closes with a true result only when PreviewOKFunc accepts, and Cancel
 * or Escape close with false.
 */
using Welbetor.LS.PFAnalysis.Provider;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ProtocolSaveWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProtocolSaveWindow : Window
    {
        public ProtocolSaveWindow()
        {
            this.InitializeComponent();
        }

        public ProtocolSaveWindowViewModel ViewModel
        {
            get { return DataContext as ProtocolSaveWindowViewModel; }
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

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ShowFolderDialog();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // PreviewOKFunc receives the view model itself; a false result keeps the dialog open
            // so the user can correct the input.
            if (this.ViewModel.PreviewOKFunc(this.ViewModel) == true)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

    }
}
