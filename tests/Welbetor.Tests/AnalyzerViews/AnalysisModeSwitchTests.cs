using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The ribbon's mode switch: RibbonViewModel.ChangeMode (a WPF view model, which Mono cannot load) sets
    /// BatchJobProvider.AnalysisMode; here that setting beneath it.
    /// </summary>
    public class AnalysisModeSwitchTests
    {
        [Fact]
        public void BackToManual_RestoresTheStatusFromBeforeTheAutomaticMode_AndUnlocksIt()
        {
            var status = new SoftwareStatusProvider((s, l) => { });
            AppProvider.Current.StatusProvider = status;
            status.Status = SoftwareStatus.Idle;
            var batch = new BatchJobProvider((s, l) => { });
            var modes = new List<AnalysisMode>();
            batch.AnalysisModeChange += modes.Add;

            // A message from the instrument switches to Auto: the program waits for automatic jobs, its status locked.
            batch.AnalysisMode = AnalysisMode.Auto;
            status.Status = SoftwareStatus.Busy;
            Assert.Equal(SoftwareStatus.BatchPreparation, status.Status);

            // The user picks Manual in the ribbon.
            batch.AnalysisMode = AnalysisMode.Manual;
            Assert.Equal(SoftwareStatus.Idle, status.Status);
            status.Status = SoftwareStatus.Busy;
            Assert.Equal(SoftwareStatus.Busy, status.Status);
            Assert.Equal(new[] { AnalysisMode.Auto, AnalysisMode.Manual }, modes.ToArray());
            status.Status = SoftwareStatus.Idle;
        }
    }
}
