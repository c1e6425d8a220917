/*
 * Window code-behind that passes itself to its data context as owner and closes with a positive
 * dialog result on OK.
 */
using System.Windows;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// RemovalCodeDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class RemovalCodeDialog : Window
    {
        public RemovalCodeDialog()
        {
            InitializeComponent();
        }

        public ActivationSettingViewModel ViewModel
        {
            get
            {
                // Null when the data context is any other type.
                return this.DataContext as ActivationSettingViewModel;
            }
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.Owner = this;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog makes that call return true.
            this.DialogResult = true;
            this.Close();
        }
    }
}
