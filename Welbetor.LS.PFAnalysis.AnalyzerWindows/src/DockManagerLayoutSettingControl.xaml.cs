/*
 * Code-behind for a user control whose layout and content come entirely from its XAML; the
 * constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DockManagerLayoutSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DockManagerLayoutSettingControl : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DockManagerLayoutSettingControl()
        {
            this.InitializeComponent();
        }
    }
}
