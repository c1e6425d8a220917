using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// SetInputOutputDirectoryWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SetInputOutputDirectoryWindow : Window
    {
        public SetInputOutputDirectoryWindow()
        {
            this.InitializeComponent();
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog; this is the only path on which ShowDialog
            // returns true rather than false.
            this.DialogResult = true;
        }
    }
}
