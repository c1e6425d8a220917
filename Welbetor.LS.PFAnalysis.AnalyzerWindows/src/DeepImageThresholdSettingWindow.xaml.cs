/*
 * Dialog for deep-image threshold settings; ViewModel returns the DataContext as a
 * DeepImageThresholdSettingViewModel, or null for any other type.
 */
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DeepImageThresholdSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DeepImageThresholdSettingWindow : Window
    {
        public DeepImageThresholdSettingWindow()
        {
            InitializeComponent();
        }

        public DeepImageThresholdSettingViewModel ViewModel
        {
            get { return this.DataContext as DeepImageThresholdSettingViewModel; }
        }
    }
}
