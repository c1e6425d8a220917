using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Tells the user that the auto-analysis mode switch went on when its countdown ended.
    /// </summary>
    public partial class AutoAnalysisModeTimeOutMessageWindow : Window
    {
        public AutoAnalysisModeTimeOutMessageWindow()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
