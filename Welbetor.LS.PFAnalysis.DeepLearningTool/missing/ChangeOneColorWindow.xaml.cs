using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// ChangeOneColorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeOneColorWindow : Window
    {
        public ChangeOneColorWindow()
        {
            this.InitializeComponent();
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true; it throws
            // InvalidOperationException if the window was opened with Show.
            this.DialogResult = true;
        }
    }
}
