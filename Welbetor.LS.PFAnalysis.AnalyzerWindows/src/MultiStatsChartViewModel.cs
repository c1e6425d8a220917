/*
 * Manages the four chart slots of stats mode, numbered 1 to 4. Initialize() passes the current
 * protocol and feature DB to each chart, then runs the base enable check. ChangeViewModel replaces
 * the chart at a 1-based slot, disposing the old one first. Dispose disposes every chart. Unlike
 * the other modes, no jump monitor is wired here.
 */
using System;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MultiStatsChartViewModel : MultiChartViewModelBase, IDisposable
    {
        public MultiStatsChartViewModel()
        {
            ChartMode = EChartMode.Stats;

            for (int i = 0; i < ChartVM_MaxCount; i++)
            {
                var vm = new StatsChartViewModel(ChangeViewModel) { Number = (i + 1) };

                ChartVMs.Add(vm);
            }
        }

        public override void Initialize()
        {
            var featureDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            var protocol = WindowItemProvider.ViewMeasurement.Protocol.Source;

            foreach (var vm in ChartVMs)
            {
                var trackingVm = (StatsChartViewModel)vm;
                trackingVm.Intialize(protocol, featureDB);
            }

            base.Initialize();
        }

        public void ChangeViewModel(ChartViewModelBase newVM, int index)
        {
            // The cast throws InvalidCastException if the current slot holds a chart that is not a
            // StatsChartViewModel. Slot 2 maps to ChartVMs[1].
            var oldVM = (StatsChartViewModel)ChartVMs[index - 1];
            oldVM.Dispose();

            ChartVMs[index - 1] = newVM;
            newVM.Number = (index);

            // Notifies the zero-based slot name, for example "ChartVM[1]".
            RaisePropertyChanged("ChartVM[" + (index - 1) + "]");
        }

        public void Dispose()
        {
            foreach (var vm in ChartVMs)
            {
                vm.Dispose();
            }
        }
    }
}
