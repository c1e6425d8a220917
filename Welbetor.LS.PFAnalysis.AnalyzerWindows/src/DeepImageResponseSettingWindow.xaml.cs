/*
 * Dialog for deep-image response settings; ViewModel returns the DataContext as a
 * DeepImageResponseSettingViewModel, or null for any other type.
 */
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DeepImageResponseSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DeepImageResponseSettingWindow : Window
    {
        public DeepImageResponseSettingWindow()
        {
            InitializeComponent();
        }

        public DeepImageResponseSettingViewModel ViewModel
        {
            get { return this.DataContext as DeepImageResponseSettingViewModel; }
        }
    }
}
