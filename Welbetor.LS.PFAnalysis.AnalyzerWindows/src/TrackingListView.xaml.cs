/*
 * Code-behind for a tracking list control that only loads its XAML layout and has no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// TrackingListView.xaml の相互作用ロジック
    /// </summary>
    public partial class TrackingListView : UserControl
    {
        public TrackingListView()
        {
            this.InitializeComponent();
        }
    }
}
