using System.Windows;

namespace Welbetor.LS.ICM.OperationWindowICM.Views
{
    /// <summary>
    /// メンテナンスモードのパスワード入力
    /// </summary>
    public partial class PasswordDialog : Window
    {
        public PasswordDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 入力されたパスワード
        /// </summary>
        public string InputText
        {
            // This reads the box directly, so the text is still available after the dialog closes.
            get { return this.passwordBox.Password; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Any other way of closing leaves ShowDialog returning false.
            this.DialogResult = true;
        }
    }
}
