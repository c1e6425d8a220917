using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Batch analysis: jobs added to the list are saved in the user's BatchJobList.xml and come back
    /// on the next load.
    /// </summary>
    public class BatchJobProviderTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N"));

        public BatchJobProviderTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The batch of a logged-in user, and a protocol saved in dir for its jobs.
        /// </summary>
        internal static BatchJobProvider NewBatch(string dir, out string protocolPath)
        {
            AppProvider.Current.AccountProvider = new AccountProvider((s, l) => { });
            Assert.True(AppProvider.Current.AccountProvider.Login());
            AppProvider.Current.StatusProvider = new SoftwareStatusProvider((s, l) => { });
            protocolPath = Path.Combine(dir, "Cells.ptl");
            new AnalysisProtocol { ProtocolInformation = new FileInformation() }.Save(protocolPath);
            var batch = new BatchJobProvider((s, l) => { });
            batch.Initialize();
            return batch;
        }

        [Fact]
        public void TwoJobsAddedAreSavedAndLoadedBack()
        {
            var batch = NewBatch(dir, out string protocolPath);
            int before = batch.BatchAnalysisSetting.WaitingJobList.Count;

            batch.AddAnalysisJob(protocolPath, null, Path.Combine(dir, "Plate1"), null, false, AnalysisMode.Manual);
            batch.AddAnalysisJob(protocolPath, "B", Path.Combine(dir, "Plate2"), null, false, AnalysisMode.Manual);

            var loaded = new BatchJobProvider((s, l) => { });
            loaded.Load();
            var jobs = loaded.BatchAnalysisSetting.WaitingJobList.Skip(before).ToList();
            Assert.Equal(new[] { Path.Combine(dir, "Plate1"), Path.Combine(dir, "Plate2") }, jobs.Select(j => j.MeasurementPath));
            Assert.All(jobs, j => Assert.Equal("Cells", j.ProtocolName));
            Assert.Equal(new[] { "", "B" }, jobs.Select(j => j.Suffix));

            foreach (var job in jobs)
            {
                loaded.BatchAnalysisSetting.WaitingJobList.Remove(job);
            }
            loaded.Save(AppProvider.Current.AccountProvider.Account.UserName);
        }

        // A job that fails at its start makes the next job's worker inside its own worker's run.
        // The first worker's completion is held on this thread, run once the second worker has
        // had time to complete, and must then leave the second worker alone.
        [Fact]
        public void JobsFailingAtStart_EachWorkerCompletesOnItsOwn()
        {
            var batch = NewBatch(dir, out string protocolPath);
            foreach (var plate in new[] { "Plate1", "Plate2" })
            {
                Directory.CreateDirectory(Path.Combine(dir, plate));
                batch.AddAnalysisJob(protocolPath, null, Path.Combine(dir, plate), null, false, AnalysisMode.Manual);
            }
            var jobs = batch.BatchAnalysisSetting.WaitingJobList.Skip(batch.BatchAnalysisSetting.WaitingJobList.Count - 2).ToList();
            var ended = new ManualResetEvent(false);
            batch.Complete += (job, result, message) => { if (job == jobs[1]) ended.Set(); };
            var held = new HeldContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(held);
            try
            {
                batch.Start();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            Assert.True(ended.WaitOne(10000));
            Thread.Sleep(200);
            held.Run();

            batch.BatchAnalysisSetting.ProcessedJobList.RemoveAll(jobs.Contains);
            batch.Save(AppProvider.Current.AccountProvider.Account.UserName);
        }

        // A job whose measurement folder is not there yet ends the run and is handed to the
        // measurement data watcher, which waits for the folder.
        [Fact]
        public void AJobWaitingForItsData_EndsTheRunAndIsWatched()
        {
            var batch = AppProvider.Current.BatchJobProvider = NewBatch(dir, out string protocolPath);
            var auto = AppProvider.Current.AutoAnalysisProvider = new AutoAnalysisProvider();
            batch.AddAnalysisJob(protocolPath, null, Path.Combine(dir, "NotYetMeasured"), null, false, AnalysisMode.Manual);
            var job = batch.BatchAnalysisSetting.WaitingJobList.Last();

            batch.Start();
            for (int i = 0; i < 100 && (batch.IsRunning || !auto.OnWaitingMeasurementDataFlag); i++) Thread.Sleep(100);

            Assert.False(batch.IsRunning);
            Assert.True(auto.OnWaitingMeasurementDataFlag);
            Assert.Equal(StatusMember.Data_Waiting, job.Status);
            auto.OnWaitingMeasurementDataFlag = false;
            batch.BatchAnalysisSetting.WaitingJobList.Remove(job);
            batch.Save(AppProvider.Current.AccountProvider.Account.UserName);
        }

        // Auto mode is switched on before any job ran and no automatic job waits: Start ends the
        // run at once and goes back to Manual.
        [Fact]
        public void StartInAutoModeWithNoAutoJob_EndsBackInManual()
        {
            var batch = AppProvider.Current.BatchJobProvider = NewBatch(dir, out string protocolPath);
            var auto = AppProvider.Current.AutoAnalysisProvider = new AutoAnalysisProvider();
            auto.AutoAnalysisController = new Welbetor.LS.PFAnalysis.Controller.AutoAnalysisController((s, l) => { });
            batch.AnalysisMode = AnalysisMode.Auto;

            batch.Start();

            Assert.Equal(AnalysisMode.Manual, batch.AnalysisMode);
            Assert.False(batch.IsRunning);
        }

        class HeldContext : SynchronizationContext
        {
            readonly List<Action> posted = new List<Action>();
            public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Add(() => d(state)); }
            public void Run() { lock (posted) posted.ForEach(p => p()); }
        }

        // The batch list view (BatchControlViewModel.Initialize) shows a clone of the batch setting,
        // so a waiting job must clone without touching the provider's list.
        [Fact]
        public void SettingWithAWaitingJob_IsClonedForTheBatchList()
        {
            var batch = NewBatch(dir, out string protocolPath);
            string plate = Path.Combine(dir, "Plate1");
            batch.AddAnalysisJob(protocolPath, null, plate, null, false, AnalysisMode.Manual);

            var copy = batch.BatchAnalysisSetting.Clone() as BatchAnalysisSetting;

            Assert.Contains(copy.WaitingJobList, j => j.MeasurementPath == plate);
            var job = batch.BatchAnalysisSetting.WaitingJobList.Find(j => j != null && j.MeasurementPath == plate);
            Assert.NotNull(job);
            batch.BatchAnalysisSetting.WaitingJobList.Remove(job);
            batch.Save(AppProvider.Current.AccountProvider.Account.UserName);
        }
    }
}
