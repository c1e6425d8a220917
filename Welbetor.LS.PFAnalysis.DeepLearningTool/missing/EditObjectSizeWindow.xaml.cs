using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// EditObjectSizeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class EditObjectSizeWindow : Window
    {
        public EditObjectSizeWindow()
        {
            this.InitializeComponent();
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Only this handler sets a true result; closing the window any other way makes
            // ShowDialog return false.
            this.DialogResult = true;
        }
    }
}
