using System;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The main window's ribbon (Ribbon1). MainWindow follows its selected tab; RibbonViewModel asks it for the
    /// top margin when it captures the main panel.
    /// </summary>
    public partial class RibbonControl : UserControl
    {
        /// <summary>
        /// The Data tab's SetProtocolToViewer button applies the edited protocol as the assemble windows do on OK:
        /// the images are updated, the analysis data is closed when the protocol differs, and the protocol tab is shown.
        /// </summary>
        public static readonly Tuple<bool, bool, PropertyViewerViewModel.TabName> SetProtocolToViewerParameter =
            Tuple.Create(true, true, PropertyViewerViewModel.TabName.Protocol);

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
