using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// ActivationDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ActivationDialog : Window
    {
        public ActivationDialog()
        {
            InitializeComponent();
        }

        public ActivationSettingViewModel ViewModel { get { return this.DataContext as ActivationSettingViewModel; } }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tt = sender as TextBox;
            // Assigning Text raises TextChanged once more. On that pass the text is already
            // trimmed and unchanged, so the recursion stops.
            tt.Text = tt.Text.Trim();
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // The DataContext must be an ActivationSettingViewModel. The status is saved before
            // DialogResult so that the caller reads the updated ActivatedResult.
            ViewModel.SaveActivationInfo();
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
