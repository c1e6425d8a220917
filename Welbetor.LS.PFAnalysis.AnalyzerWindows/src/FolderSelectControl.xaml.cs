using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Folder selector of the folder-mode data tab and the measurement search window.
    /// </summary>
    public partial class FolderSelectControl : UserControl
    {
        public FolderSelectControl()
        {
            InitializeComponent();
        }
    }
}
