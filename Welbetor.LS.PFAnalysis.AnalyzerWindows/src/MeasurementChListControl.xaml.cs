/*
 * Code-behind of a user control whose constructor loads its markup-defined content and adds no
 * other logic.
 */
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.MeasurementContainerControl;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MeasurementChListControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MeasurementChListControl : UserControl
    {
        public MeasurementChListControl()
        {
            InitializeComponent();
        }

    }
}
