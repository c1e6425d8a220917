/*
 * Offers three radio choices. Next closes the window only when one of them is checked and does
 * nothing otherwise, while Cancel shuts down the application.
 */
using System.Windows;

namespace InstallLauncher
{
    public partial class Window2 : Window
    {
        public Window2()
        {
            InitializeComponent();
        }

        private void CanCelButton_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the whole application, not just this window.
            App.Current.Shutdown();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (radioButton1.IsChecked == true)
            {
                this.Close();
            }
            else if (radioButton2.IsChecked == true)
            {
                this.Close();
            }
            else if (radioButton3.IsChecked == true)
            {
                this.Close();
            }
        }
    }
}
