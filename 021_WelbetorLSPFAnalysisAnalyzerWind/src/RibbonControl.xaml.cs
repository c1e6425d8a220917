using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The main window's ribbon (Ribbon1). MainWindow follows its selected tab; RibbonViewModel asks it for the
    /// top margin when it captures the main panel.
    /// </summary>
    public partial class RibbonControl : UserControl
    {
        public RibbonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Top margin of the ribbon, given to the main panel while it is rendered to an image.
        /// </summary>
        public double GetRibbonTopMargin()
        {
            return this.Ribbon1.Margin.Top;
        }
    }
}
