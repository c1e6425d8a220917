using System;
using System.IO;
using System.Linq;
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
            // AppProvider.Current is shared state. An account must be logged in, because the batch
            // list is saved under the user's name.
            AppProvider.Current.AccountProvider = new AccountProvider((s, l) => { });
            Assert.True(AppProvider.Current.AccountProvider.Login());
            AppProvider.Current.StatusProvider = new SoftwareStatusProvider((s, l) => { });
            protocolPath = Path.Combine(dir, "Cells.ptl");
            // The job's ProtocolName is this file's name without extension, "Cells".
            new AnalysisProtocol { ProtocolInformation = new FileInformation() }.Save(protocolPath);
            var batch = new BatchJobProvider((s, l) => { });
            batch.Initialize();
            return batch;
        }

        [Fact]
        public void TwoJobsAddedAreSavedAndLoadedBack()
        {
            var batch = NewBatch(dir, out string protocolPath);
            // The user's list may already hold jobs, so only those added after this count are
            // checked.
            int before = batch.BatchAnalysisSetting.WaitingJobList.Count;

            batch.AddAnalysisJob(protocolPath, null, Path.Combine(dir, "Plate1"), null, false, AnalysisMode.Manual);
            batch.AddAnalysisJob(protocolPath, "B", Path.Combine(dir, "Plate2"), null, false, AnalysisMode.Manual);

            // A fresh provider that only loads shows that each AddAnalysisJob saved the list
            // itself.
            var loaded = new BatchJobProvider((s, l) => { });
            loaded.Load();
            var jobs = loaded.BatchAnalysisSetting.WaitingJobList.Skip(before).ToList();
            Assert.Equal(new[] { Path.Combine(dir, "Plate1"), Path.Combine(dir, "Plate2") }, jobs.Select(j => j.MeasurementPath));
            Assert.All(jobs, j => Assert.Equal("Cells", j.ProtocolName));
            // A null suffix is read back as an empty string.
            Assert.Equal(new[] { "", "B" }, jobs.Select(j => j.Suffix));

            // The added jobs are removed and saved, leaving the user's list as it was.
            foreach (var job in jobs)
            {
                loaded.BatchAnalysisSetting.WaitingJobList.Remove(job);
            }
            loaded.Save(AppProvider.Current.AccountProvider.Account.UserName);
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
            // The job must still be in the provider's own list after cloning.
            var job = batch.BatchAnalysisSetting.WaitingJobList.Find(j => j != null && j.MeasurementPath == plate);
            Assert.NotNull(job);
            batch.BatchAnalysisSetting.WaitingJobList.Remove(job);
            batch.Save(AppProvider.Current.AccountProvider.Account.UserName);
        }
    }
}
