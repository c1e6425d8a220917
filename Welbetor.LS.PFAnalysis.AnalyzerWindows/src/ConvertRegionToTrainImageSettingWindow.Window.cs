using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Convert Region To Training Image dialog (ConvertRegionToTrainImageSettingWindow.xaml); its view model,
    /// ConvertRegionToTrainImageSettingViewModel, lies in ConvertRegionToTrainImageSettingWindow.xaml.cs.
    /// </summary>
    public partial class ConvertRegionToTrainImageSettingWindow : Window
    {
        public ConvertRegionToTrainImageSettingWindow()
        {
            InitializeComponent();
        }
    }
}
