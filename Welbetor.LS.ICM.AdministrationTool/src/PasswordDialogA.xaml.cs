using System.Windows;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// Asks for the maintenance password. Written for the build (no part holds it): the caller
    /// compares InputText with the deploy setting's password.
    /// </summary>
    public partial class PasswordDialogA : Window
    {
        public PasswordDialogA()
        {
            InitializeComponent();
        }

        public string InputText
        {
            get { return this.password.Password; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
