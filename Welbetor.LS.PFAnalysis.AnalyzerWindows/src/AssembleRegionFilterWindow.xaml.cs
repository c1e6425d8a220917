using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The window ImageViewRegionFilter looks up as its parent
    /// (ViewModelBase.SearchParentItem) to reach the AssembleRegionFilterViewModel in its DataContext.
    /// </summary>
    public partial class AssembleRegionFilterWindow : Window
    {
        public AssembleRegionFilterWindow()
        {
            InitializeComponent();
        }
    }
}
