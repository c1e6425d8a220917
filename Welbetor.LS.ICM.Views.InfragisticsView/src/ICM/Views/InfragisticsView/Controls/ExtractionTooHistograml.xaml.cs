/*
 * Code-behind for a user control that runs its XAML initialization and exposes its DataContext as
 * an ExtractionToolViewModel, giving null when the context is missing or another type.
 */
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Controls
{
    /// <summary>
    /// ExtractionTooHistograml.xaml の相互作用ロジック
    /// </summary>
    public partial class ExtractionTooHistograml : UserControl
    {
        public ExtractionTooHistograml()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 抽出ツールビューモデルを取得します。
        /// </summary>
        public ExtractionToolViewModel ExtractionToolViewModel
        {
            get
            {
                return this.DataContext as ExtractionToolViewModel;
            }
        }
    }
}
