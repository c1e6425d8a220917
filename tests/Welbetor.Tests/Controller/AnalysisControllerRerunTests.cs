using System;
using System.IO;
using System.Reflection;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Re-running an analysis on a measurement opened with its result: in fast mode the job hands
    /// the earlier analysis folder to AnalysisController.StartAnalysis, whose worker first reads
    /// that folder's protocol and feature DB to choose a partial or a full run. The worker itself
    /// casts its view setting (an AnalysisViewSetting, with WPF colour fields Mono cannot load), so
    /// this runs that choice, the step the worker takes first.
    /// </summary>
    public class AnalysisControllerRerunTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rerun-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RerunOnAnEarlierFeatureDBWithoutProcessingGroupInfo_ReusesTheEarlierResult()
        {
            Directory.CreateDirectory(folder);
            var protocol = new AnalysisProtocol { ProtocolInformation = new FileInformation(), ImagingAnalysisProtocol = new ImagingAnalysisProtocol() };
            protocol.Save(Path.Combine(folder, "AnalysisProtocol.ptl"));
            // The feature DB's tables, as its Initialize writes them.
            using (FeatureDBObjectTables.Create(folder, protocol.ImagingAnalysisProtocol))
            {
            }

            object optional = typeof(AnalysisController).GetMethod("GetOptionalStartAnalysisParam", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new AnalysisController(), new object[] { protocol, folder });

            Assert.NotNull(optional);
        }

        [Fact]
        public void RerunCopiesAnEarlierFeatureDBThatTheViewerWroteAndRead_WithItsTables()
        {
            // The viewer's DB of the earlier analysis, written (its gates) and read (its charts)
            // before the re-run closes it.
            using (var viewed = FeatureDBObjectTables.Create(folder, new ImagingAnalysisProtocol()))
            {
                viewed.GetTableInfo();
            }

            // The WAL-mode DB's data reach Feature.fdb when its connections close; the re-run
            // copies that file alone (AnalysisFolderManager.CreateFeatureDB).
            var rerunFolder = Path.Combine(folder, "rerun");
            Directory.CreateDirectory(rerunFolder);
            File.Copy(Path.Combine(folder, "Feature.fdb"), Path.Combine(rerunFolder, "Feature.fdb"));
            using (var copied = FeatureDB.Open(Path.Combine(rerunFolder, "Feature.fdb")))
            {
                Assert.NotEmpty(copied.GetTableInfo());
            }
        }
    }
}
