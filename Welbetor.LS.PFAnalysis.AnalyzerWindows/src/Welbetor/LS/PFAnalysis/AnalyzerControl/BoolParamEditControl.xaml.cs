/*
 * Code-behind for the boolean parameter editor: besides loading the XAML, it only exposes
 * DataContext typed as BoolValueDataViewModel, which is null when the DataContext is missing or of
 * another type.
 */
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;

namespace Welbetor.LS.PFAnalysis.AnalyzerControl
{
    /// <summary>
    /// BoolParamEditControl.xaml の相互作用ロジック
    /// </summary>
    public partial class BoolParamEditControl : UserControl
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public BoolParamEditControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ViewModel取得
        /// </summary>
        public BoolValueDataViewModel BoolValueDataViewModel
        {
            get
            {
                return this.DataContext as BoolValueDataViewModel;
            }
        }
    }
}
