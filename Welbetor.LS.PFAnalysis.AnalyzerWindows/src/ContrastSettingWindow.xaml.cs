/*
 * Hosts a ContrastSettingViewModel as DataContext; the ViewModel property returns null for any
 * other DataContext.
 */
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ContrastSettingWindow : Window
    {
        public ContrastSettingWindow()
        {
            InitializeComponent();
        }

        public ContrastSettingViewModel ViewModel
        {
            get { return DataContext as ContrastSettingViewModel; }
            set { DataContext = value; }
        }
    }
}
