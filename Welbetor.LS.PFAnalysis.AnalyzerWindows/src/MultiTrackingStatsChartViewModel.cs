/*
 * Hosts four tracking statistics charts stacked vertically and manages them as one group. The
 * constructor creates the charts numbered 1 to 4 and gives each ChangeViewModel so it can swap
 * itself for another chart. Initialize sets visibility and initializes every chart from the
 * current measurement before the base initialization runs. Dispose releases all of them.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Windows;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MultiTrackingStatsChartViewModel : MultiChartViewModelBase, IDisposable
    {
        #region Constructor
        /// <summary>
        /// 4つのチャートをもつインスタンスを生成する
        /// </summary>
        public MultiTrackingStatsChartViewModel()
        {
            this.ChartMode = EChartMode.MultiVertical;
            for (int i = 0; i < 4; i++)
            {
                var vm = new TrackingStatsChartViewModel(ChangeViewModel);
                vm.Number = i + 1;
                ChartVMs.Add(vm);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            FeatureDB db = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            var source = WindowItemProvider.ViewMeasurement.Protocol.Source;

            // The charts are shown only when the protocol contains an object-region tracking
            // setting; with no protocol source they are collapsed.
            bool hasObjectRegionTracking = false;
            if (WindowItemProvider.ViewMeasurement.Protocol.Source != null)
            {
                hasObjectRegionTracking = WindowItemProvider.ViewMeasurement.Protocol.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList.Any(setting => setting.TTarget == TimeAnalysisType.ObjectRegionTracking);
            }
            this.Visibility = hasObjectRegionTracking ? Visibility.Visible : Visibility.Collapsed;

            foreach (var vm in ChartVMs) 
            {
                (vm as TrackingStatsChartViewModel).Intialize(source, db);
            }

            base.Initialize();
        }

        /// <summary>
        /// ViewModel切り替えコールバック
        /// </summary>
        /// <param name="newVM">新しいViewModel</param>
        /// <param name="index">表示位置</param>
        public void ChangeViewModel(ChartViewModelBase newVM, int index)
        {
            (ChartVMs[index - 1] as TrackingStatsChartViewModel).Dispose();
            // index is 1-based, matching the chart Number, and the old chart is disposed before
            // its slot is reused. Example: index 2 replaces ChartVMs[1].
            ChartVMs[index - 1] = newVM;
            newVM.Number = index;
            // The notification names the zero-based slot, e.g. "ChartVM[1]" for index 2.
            RaisePropertyChanged("ChartVM[" + (index - 1) + "]");
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            foreach (var vm in this.ChartVMs) 
            {
                vm.Dispose();
            }
        }
        #endregion
    }
}
