using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Gate dialog, opened modally by its caller with its view model as DataContext; OK and Cancel give the DialogResult.
    /// </summary>
    public partial class AssembleGateWindow : Window
    {
        public AssembleGateWindow()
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
            DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// The node selected in a gate tree is the parent the add-gate commands use.
        /// </summary>
        private void GateTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = (sender as FrameworkElement).DataContext as EditGateViewModel;
            if (viewModel != null)
            {
                viewModel.GateSettingViewModel.SelectedItem = e.NewValue as IGateNodeViewModel;
            }
        }
    }
}
