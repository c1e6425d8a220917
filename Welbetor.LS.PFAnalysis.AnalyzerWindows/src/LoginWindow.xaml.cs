/*
 * Handles the login dialog. When the view model arrives, focus goes to the user-name box if
 * UserNameDB is empty and to the password box otherwise. The password is copied between the
 * PasswordBox and ViewModel.Password by hand. The Connect button or Return calls
 * ViewModel.Connect. A true first tuple item closes the dialog with DialogResult true; otherwise
 * the second item is shown as an error and the dialog stays open for another try.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LoginWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public LoginWindowViewModel ViewModel
        {
            // There is no setter; DataContext is assigned from outside, which fires
            // Window_DataContextChanged.
            get { return this.DataContext as LoginWindowViewModel; }
        }

        /// <summary>
        /// ViewModelが変わったときにUserNameかPasswordボックスがフォーカスを持つ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty stored user name focuses the user box.
            if ((this.ViewModel.UserNameDB == null) || (this.ViewModel.UserNameDB == ""))
            {
                this.textBoxUser.Focus();
            }
            else
            {
                this.passowrdBox.Focus();
            }

            // 紛れ込んだホワイトスペースを削るために再度指定
            this.passowrdBox.Password = this.ViewModel.Password;
        }

        /// <summary>
        /// PasswordBoxの入力に変化があったら反映
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so every
            // change is copied here.
            this.ViewModel.Password = this.passowrdBox.Password;
        }

        /// <summary>
        /// Connectボタンが押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonConnect_Click(object sender, RoutedEventArgs e)
        {
            this.Connect();
        }

        /// <summary>
        /// キー押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return anywhere in the window starts a connect and is marked handled so the focused
            // control does not also act on it.
            if (e.Key == Key.Return)
            {
                this.Connect();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 接続
        /// </summary>
        private void Connect()
        {
            var result = ViewModel.Connect();
            // Item1 is the success flag and Item2 the error text shown on failure.
            if (result.Item1)
            {
                this.DialogResult = true;

                this.Close();
            }
            else
            {
                MessageBox.Show(this, result.Item2, "Login Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
