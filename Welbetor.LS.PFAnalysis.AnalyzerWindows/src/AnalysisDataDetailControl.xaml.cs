/*
 * Code-behind of a user control whose constructor loads its markup-defined content through
 * InitializeComponent and adds no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AnalysisDataDetailControl.xaml の相互作用ロジック
    /// </summary>
    public partial class AnalysisDataDetailControl : UserControl
    {
        public AnalysisDataDetailControl() : base()
        {
            InitializeComponent();
        }
    }
}
