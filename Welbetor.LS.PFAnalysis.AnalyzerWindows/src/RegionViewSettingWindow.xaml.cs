/*
 * Settings window around a RegionViewSettingControlViewModel; it closes on Escape or when
 * mainControl raises ClickCloseButton, and detaches that handler once closed.
 */
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class RegionViewSettingWindow : Window
    {

        public RegionViewSettingWindow()
        {
            InitializeComponent();
        }

        public RegionViewSettingControlViewModel ViewModel
        {
            get { return DataContext as RegionViewSettingControlViewModel; }
            set { DataContext = value; }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // No DialogResult is set here; Escape just closes the window.
                Close();
                e.Handled = true;
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Unsubscribing on close drops mainControl's reference to this window's handler.
            mainControl.ClickCloseButton -= CloseButton_Click;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
