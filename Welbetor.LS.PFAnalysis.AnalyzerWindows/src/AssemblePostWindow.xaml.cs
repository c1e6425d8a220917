/*
 * Plain dialog code-behind with no view model: OK closes with DialogResult true, and Cancel or the
 * Escape key close with false, Escape also being marked handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssemblePostWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AssemblePostWindow : Window
    {
        public AssemblePostWindow()
        {
            InitializeComponent();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Reacting on key-up in the preview phase catches Escape before child controls
                // handle it.
                DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
