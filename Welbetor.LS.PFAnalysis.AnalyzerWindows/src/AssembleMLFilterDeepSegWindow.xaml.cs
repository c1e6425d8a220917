using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Deep Learning Segmentation dialog, opened modally by its caller with its view model as DataContext; its view model's OK and Cancel give the DialogResult.
    /// </summary>
    public partial class AssembleMLFilterDeepSegWindow : Window
    {
        public AssembleMLFilterDeepSegWindow()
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
    }
}
