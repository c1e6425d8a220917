using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Network Setting dialog, opened modally by its caller with its view model as DataContext; OK (its ApplyCommand) and Cancel give the DialogResult.
    /// </summary>
    public partial class AutoAnalysisNetworkSettingWindow : Window
    {
        public AutoAnalysisNetworkSettingWindow()
        {
            InitializeComponent();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// OK is the view model's ApplyCommand: it closes with DialogResult true only when the chosen ports pass its check,
        /// which otherwise shows its error message.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var command = ((AutoAnalysisNetworkSettingWindowViewModel)DataContext).ApplyCommand;
            if (command.CanExecute(this))
            {
                command.Execute(this);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
