/*
 * Passes a jump request (a list of JumpInfoItem) from the view where it started to the other
 * views: the image view, the cell charts, the tracking charts and the cell information panel.
 * Initialize must supply all four view models before any Jump method is called, since each one
 * dereferences them. Cell charts, the image view and cell information always receive the list when
 * they are targets. Tracking charts receive it only while MultiTrackingChartViewModel is Visible,
 * except when a tracking chart is the source.
 */
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class JumpMonitor
    {
        #region Property

        private MultiCellChartViewModel multiCellChartViewModel; public MultiCellChartViewModel MultiCellChartViewModel { get { return multiCellChartViewModel; } set { multiCellChartViewModel = value; } }

        private MultiTrackingChartViewModel multiTrackingChartViewModel; public MultiTrackingChartViewModel MultiTrackingChartViewModel { get { return multiTrackingChartViewModel; } set { multiTrackingChartViewModel = value; } }

        private MultiImageViewModel multiImageViewModel; public MultiImageViewModel MultiImageViewModel { get { return multiImageViewModel; } set { multiImageViewModel = value; } }

        private CellImformationViewModel cellImformationViewModel; public CellImformationViewModel CellImformationViewModel { get { return cellImformationViewModel; } set { cellImformationViewModel = value; } }
        #endregion
        /// <summary>
        /// The argument order differs from the property order: vm1 is the image view, vm2 the cell
        /// charts, vm3 the tracking charts and vm4 the cell information.
        /// </summary>
        public void Initialize(MultiImageViewModel vm1, MultiCellChartViewModel vm2, MultiTrackingChartViewModel vm3, CellImformationViewModel vm4)
        {
            MultiImageViewModel = vm1;
            MultiCellChartViewModel = vm2;
            MultiTrackingChartViewModel = vm3;
            CellImformationViewModel = vm4;
        }
        #region Method

        private List<JumpInfoItem> jumpInfoItems = new List<JumpInfoItem>();

        /// <summary>
        /// Every cell chart in ChartVMs gets the items, and the tracking charts only while visible.
        /// </summary>
        public void JumpFromImageViewToChartAndCellInfomation(List<JumpInfoItem> items)
        {
            /// チャートへのジャンプ情報は常に挿入する。
            /// 表示はしないが、チャートが初開く場合であっても、ジャンプ情報は挿入される。
            foreach (var vm in MultiCellChartViewModel.ChartVMs)
            {
                vm.JumpFromImageView(items);
            }

            /// トレースのチャートは表示時のみ追加。
            if(MultiTrackingChartViewModel.Visibility == System.Windows.Visibility.Visible)
            {
                foreach (var vm in MultiTrackingChartViewModel.ChartVMs)
                {
                    vm.JumpFromImageView(items);
                }
            }
            

            /// 常に挿入
            CellImformationViewModel.JumpFromImageAndChart(items);
        }
        
        /// <summary>
        /// Tracking charts get the items through the same JumpFromImageView call that the
        /// image-view path uses.
        /// </summary>
        public void JumpFromCellChartToImageViewAndCellInfomation(List<JumpInfoItem> items)
        {
            /// イメージビューへのジャンプ情報は常に挿入する。
            MultiImageViewModel.JumpFromCellChart(items);

            /// トレースのチャートは表示時のみ追加。
            if (MultiTrackingChartViewModel.Visibility == System.Windows.Visibility.Visible)
            {
                foreach (var vm in MultiTrackingChartViewModel.ChartVMs)
                {
                    vm.JumpFromImageView(items);
                }
            }

            /// 常に挿入
            CellImformationViewModel.JumpFromImageAndChart(items);
        }

        /// <summary>
        /// The tracking charts are the source here, so no visibility check is made; the image view
        /// and every cell chart receive the items.
        /// </summary>
        public void JumpFromTrackingChartToImageViewAndCellInfomation(List<JumpInfoItem> items)
        {
            /// イメージビューへのジャンプ情報は常に挿入する。
            MultiImageViewModel.JumpFromTrackingChart(items);

            /// 他の折れ線グラフのジャンプ情報は挿入する。
            foreach (var vm in MultiCellChartViewModel.ChartVMs)
            {
                vm.JumpFromImageView(items);
            }

            /// 常に挿入
            CellImformationViewModel.JumpFromImageAndChart(items);
        }

        #endregion
    }
}
