/*
 * Dialog code-behind that ends the window with a DialogResult. OK and Next give true, while Cancel
 * and Escape give false. Next, or a chosen menu command, also sets flags on the
 * AssembleFeatureViewModel held in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleFeatureWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AssembleFeatureWindow : Window
    {
        public AssembleFeatureWindow()
        {
            InitializeComponent();
        }

        public AssembleFeatureViewModel ViewModel
        {
            get { return DataContext as AssembleFeatureViewModel; }
            set { DataContext = value; }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Setting DialogResult needs the window shown with ShowDialog; otherwise WPF
                // throws InvalidOperationException.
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

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Next is an OK close with IsClickNext raised, so the caller can tell the two apart.
            ViewModel.IsClickNext = true;
            OKButton_Click(sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // A menu item whose DataContext is not a Tuple<string, ICommand> leaves
            // SelectedNextCommand unchanged but still closes as Next.
            if (element != null && element.DataContext is Tuple<string, ICommand>)
            {
                ViewModel.SelectedNextCommand = element.DataContext as Tuple<string, ICommand>;
            }
            NextButton_Click(sender, e);
        }
    }
}
