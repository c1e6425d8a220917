/*
 * Code-behind for an information window that exposes its DataContext as a typed view model; its
 * only behavior is closing itself when the button is clicked.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for DeepParameterHearderInformationWindow.xaml
    /// </summary>
    public partial class DeepParameterHearderInformationWindow : Window
    {
        public DeepParameterHearderInformationWindow()
        {
            InitializeComponent();
        }

        public DeepParameterHeaderInformationViewModel ViewModel
        {
            get
            {
                // Returns null when DataContext holds any other type.
                return this.DataContext as DeepParameterHeaderInformationViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }
        
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void Grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void DeepParameterHearderInformationControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            this.Close();
        }
    }
}
