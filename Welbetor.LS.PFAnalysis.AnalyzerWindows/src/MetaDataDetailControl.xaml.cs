/*
 * Code-behind of a user control; its constructor only loads the markup-defined content.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MetaDataDetailControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MetaDataDetailControl : UserControl
    {
        public MetaDataDetailControl()
        {
            InitializeComponent();
        }
    }
}
