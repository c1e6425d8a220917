/*
 * Login dialog code-behind that copies the PasswordBox text into ViewModel.Password and connects
 * on a button click or on Return. It closes with DialogResult true on success and shows the
 * failure message otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ServerLoginWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ServerLoginWindow : Window
    {
        public ServerLoginWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// サーバログインウィンドウビューモデル
        /// </summary>
        public ServerLoginWindowViewModel ViewModel
        {
            get { return this.DataContext as ServerLoginWindowViewModel; }
        }

        private void Window_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            passowrdBox.Focus();
            // Pushes the stored password into the box, which raises PasswordChanged and writes the
            // same value back.
            passowrdBox.Password = ViewModel.Password;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not bindable, so every edit is copied to the view model by
            // hand.
            ViewModel.Password = passowrdBox.Password;
        }

        private void buttonConnect_Click(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so Return is caught before the focused control sees it and
            // is marked handled.
            if (e.Key == Key.Return)
            {
                Connect();
                e.Handled = true;
            }
        }

        private void Connect()
        {
            var result = ViewModel.Connect();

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
