using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ConvertOptionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConvertOptionWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the ConvertOptionWindow class.
        /// </summary>
        public ConvertOptionWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets convert setting
        /// </summary>
        public ConvertOptionViewModel ViewModel => this.DataContext as ConvertOptionViewModel;

        /// <summary>
        /// ok button click.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">data</param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The caller of ShowDialog applies the ViewModel settings only when this is true.
            // Setting DialogResult throws if the window was not opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// canncel button click
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">data</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// on closing window
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">data</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing from the title bar leaves DialogResult null. Setting it to false makes that
            // case read as Cancel.
            if (this.DialogResult.HasValue == false)
            {
                this.DialogResult = false;
            }
        }
    }
}
