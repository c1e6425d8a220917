using System;
using System.IO;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The ribbon's batch Start and the system analysis report, beneath their buttons.
    /// </summary>
    public class BatchStartAndReportTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "batchstart-" + Guid.NewGuid().ToString("N"));
        private readonly SoftwareStatusProvider oldStatus = AppProvider.Current.StatusProvider;

        public BatchStartAndReportTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            AppProvider.Current.StatusProvider = oldStatus;
            Directory.Delete(dir, true);
        }

        // The ribbon's Start (RibbonViewModel.StartBatchCommand) is enabled while the batch is
        // idle in manual mode and its first manual job is not already about to start
        // (WaitForStart). RibbonViewModel holds WPF fields, so this checks that state beneath it:
        // a new manual job, and one cut off at its start by the last exit, both wait.
        [Fact]
        public void NewManualJob_EnablesBatchStart()
        {
            var batch = BatchJobProviderTests.NewBatch(dir, out string protocolPath);
            string plate = Path.Combine(dir, "Plate1");
            batch.AddAnalysisJob(protocolPath, null, plate, null, false, AnalysisMode.Manual);

            var job = batch.BatchAnalysisSetting.WaitingJobList.Find(j => j.MeasurementPath == plate);
            Assert.False(batch.IsRunning || batch.IsStopProcessing);
            Assert.Equal(AnalysisMode.Manual, batch.AnalysisMode);
            Assert.NotEqual(StatusMember.WaitForStart, job.Status);

            job.Status = StatusMember.WaitForStart;
            batch.Save(AppProvider.Current.AccountProvider.Account.UserName);
            batch.Load();
            job = batch.BatchAnalysisSetting.WaitingJobList.Find(j => j.MeasurementPath == plate);
            Assert.Equal(StatusMember.Waiting, job.Status);

            batch.BatchAnalysisSetting.WaitingJobList.Remove(job);
            batch.Save(AppProvider.Current.AccountProvider.Account.UserName);
        }

        [Fact]
        public void SystemReport_RunsWhenIdle_NotWhileBusyOrReporting()
        {
            AppProvider.Current.StatusProvider = new SoftwareStatusProvider();
            var report = new MakeSystemAnalysisReportCommand();

            AppProvider.Current.StatusProvider.Status = SoftwareStatus.MeasurementLoaded;
            Assert.True(report.CanExecute(null));
            AppProvider.Current.StatusProvider.Status = SoftwareStatus.RunningMain;
            Assert.False(report.CanExecute(null));
            AppProvider.Current.StatusProvider.Status = SoftwareStatus.EXECUTED_OTHER;
            Assert.False(report.CanExecute(null));
        }
    }
}
