/*
 * Modal dialog that closes with DialogResult true on OK or on a list double-click, but only when
 * the view model reports valid input. Cancel closes it with false.
 */
namespace Welbetor.LS.ICM.AdministrationTool
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// EmissionFilterListWindow.xaml ‚Ì Còinâ—‚³‚ê‚½ d—p‚·‚éƒCƒxƒ“ƒg‚Ì
    /// </summary>
    public partial class EmissionFilterListWindow : Window
    {
        public EmissionFilterListWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The handlers below expect DataContext to be an EmissionFilterListEditorViewModel.
        /// </summary>
        public EmissionFilterListEditorViewModel ViewModel
        {
            get { return this.DataContext as EmissionFilterListEditorViewModel; }
        }

        /// <summary>
        /// In WPF, setting DialogResult requires the window to have been opened with ShowDialog;
        /// otherwise it throws InvalidOperationException.
        /// </summary>
        private void OnClose(bool result)
        {
            this.DialogResult = result;
            this.Close();
        }

        /// <summary>
        /// A double-click with invalid input is ignored and the dialog stays open.
        /// </summary>
        private void ListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.ViewModel.IsValid)
            {
                this.OnClose(true);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel.IsValid)
            {
                this.OnClose(true);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.OnClose(false);
        }
    }
}
