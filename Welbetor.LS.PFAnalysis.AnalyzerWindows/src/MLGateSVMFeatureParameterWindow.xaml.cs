using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// SVM Parameter dialog, opened modally by its caller with its view model as DataContext; OK and Cancel give the DialogResult.
    /// </summary>
    public partial class MLGateSVMFeatureParameterWindow : Window
    {
        public MLGateSVMFeatureParameterWindow()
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

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MLGateSVMFeatureParameterViewModel).OK();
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
