/*
 * Manages the four chart slots of tracking mode and routes each chart's jump notifications to a
 * shared JumpMonitor. Initialize(JumpMonitor) subscribes all four charts, and ChangeViewModel and
 * Dispose rely on that monitor being set. Initialize() shows the panel only when the protocol
 * defines object tracking with a Tracking time target. It then passes the protocol and feature DB
 * to each chart and runs the base enable check.
 */
using System;
using System.Linq;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.MeasurementBinaryHandler;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Analyzer.Interface;
using Welbetor.LS.PFAnalysis.Analyzer;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MultiTrackingChartViewModel : MultiChartViewModelBase, IDisposable
    {
        public JumpMonitor JumpMonitor { get; set; }
        public MultiTrackingChartViewModel()
        {
            ChartMode = EChartMode.Tracking;

            for (int i = 0; i < ChartVM_MaxCount; i++)
            {
                var vm = new TrackingChartViewModel(ChangeViewModel) { Number = (i + 1) };

                ChartVMs.Add(vm);
            }
        }

        public void Initialize(JumpMonitor jumpMonitor)
        {
            this.JumpMonitor = jumpMonitor;
            foreach (var vm in ChartVMs)
            {
                // This subscribes the tracking-chart handler; the cell panel uses a different
                // monitor method.
                vm.JumpInfoItems_Changed += jumpMonitor.JumpFromTrackingChartToImageViewAndCellInfomation;
            }
        }

        public override void Initialize()
        {
            var featureDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            var protocol = WindowItemProvider.ViewMeasurement.Protocol.Source;

            // The flag stays false when no protocol source is loaded. Otherwise it becomes true if
            // any object-tracking setting has TTarget equal to Tracking; for example, a list of
            // one Tracking setting and one other gives true.
            bool hasSetting = false;
            if (WindowItemProvider.ViewMeasurement.Protocol.Source != null)
            {
                hasSetting = WindowItemProvider.ViewMeasurement.Protocol.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList.Any((setting) =>
                    {
                        return setting.TTarget == TimeAnalysisType.Tracking;
                    });
            }

            // The panel collapses when no tracking setting exists, but its charts are still
            // initialized below.
            this.Visibility = hasSetting ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            foreach (var vm in ChartVMs)
            {
                var trackingVm = (TrackingChartViewModel)vm;
                // Every slot must hold a TrackingChartViewModel here; any other type makes the
                // cast throw.
                trackingVm.Intialize(protocol, featureDB);
            }

            base.Initialize();
        }

        public void ChangeViewModel(ChartViewModelBase newVM, int index)
        {
            // index is the 1-based slot number, so slot 4 is ChartVMs[3]. The old chart is
            // unsubscribed before it is disposed.
            var oldVM = ChartVMs[index - 1];
            oldVM.JumpInfoItems_Changed -= JumpMonitor.JumpFromTrackingChartToImageViewAndCellInfomation;
            oldVM.Dispose();

            newVM.JumpInfoItems_Changed += JumpMonitor.JumpFromTrackingChartToImageViewAndCellInfomation;
            ChartVMs[index - 1] = newVM;
            newVM.Number = (index);

            // Notifies the zero-based slot name, for example "ChartVM[3]" for slot 4.
            RaisePropertyChanged("ChartVM[" + (index - 1) + "]");
        }

        public void Dispose()
        {
            foreach (var vm in ChartVMs)
            {
                // Each chart is unsubscribed before disposal, so the shared monitor holds no
                // handler for a disposed chart.
                vm.JumpInfoItems_Changed -= JumpMonitor.JumpFromTrackingChartToImageViewAndCellInfomation;
                vm.Dispose();
            }
        }
    }
}
