/*
 * Manages the four chart slots of object (cell) mode and routes each chart's jump notifications to
 * a shared JumpMonitor. The constructor fills the slots and numbers them 1 to 4.
 * Initialize(JumpMonitor) stores the monitor and subscribes every slot. Initialize() passes the
 * current protocol and feature DB to each chart, then runs the base enable check. ChangeViewModel
 * and Dispose both dereference JumpMonitor, so Initialize(JumpMonitor) must run before either is
 * called.
 */
using System;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MultiCellChartViewModel : MultiChartViewModelBase, IDisposable
    {
        public JumpMonitor JumpMonitor { get; set; }
        public MultiCellChartViewModel()
        {
            ChartMode = EChartMode.Object;

            for (int i = 0; i < ChartVM_MaxCount; i++)
            {
                // Number is 1-based, and ChangeViewModel relies on that when it maps a slot number
                // back to a list index.
                var vm = new CellChartViewModel(ChangeViewModel, EChartContextMenuMode.Object) { Number = (i + 1) };

                ChartVMs.Add(vm);
            }
        }

        public void Initialize(JumpMonitor jumpMonitor)
        {
            this.JumpMonitor = jumpMonitor;
            foreach (var vm in ChartVMs)
            {
                vm.JumpInfoItems_Changed += jumpMonitor.JumpFromCellChartToImageViewAndCellInfomation;
            }
        }

        public override void Initialize()
        {
            var featureDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            var protocol = WindowItemProvider.ViewMeasurement.Protocol.Source;
            foreach (var vm in ChartVMs)
            {
                var trackingVm = (CellChartViewModel)vm;
                trackingVm.Intialize(protocol, featureDB);
            }

            base.Initialize();
        }

        public void ChangeViewModel(ChartViewModelBase newVM, int index)
        {
            // index is the 1-based slot number, so slot 3 replaces ChartVMs[2]. The old chart is
            // unsubscribed before it is disposed, so it no longer forwards jumps.
            var oldVM = (ChartViewModelBase)ChartVMs[index - 1];
            oldVM.JumpInfoItems_Changed -= JumpMonitor.JumpFromCellChartToImageViewAndCellInfomation;
            oldVM.Dispose();

            newVM.JumpInfoItems_Changed += JumpMonitor.JumpFromCellChartToImageViewAndCellInfomation;
            newVM.Number = index;
            // The new chart is subscribed and numbered before it is stored, so it is fully wired
            // by the time the list holds it.
            ChartVMs[index - 1] = newVM;

            // The property name includes the zero-based slot, for example "ChartVM[2]" for slot 3.
            RaisePropertyChanged("ChartVM[" + (index - 1) + "]");
        }

        public void Dispose()
        {
            foreach (var vm in ChartVMs)
            {
                vm.JumpInfoItems_Changed -= JumpMonitor.JumpFromCellChartToImageViewAndCellInfomation;
                vm.Dispose();
            }
        }
    }
}
