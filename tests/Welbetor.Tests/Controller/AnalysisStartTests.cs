using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The start of an analysis (AnalysisController's worker). Under Mono the worker's DoWork
    /// cannot be compiled (it casts its AnalysisViewSetting, whose colour template is WPF's), nor
    /// can a measurement's metadata or a whole default protocol be made (their channels and gates
    /// hold WPF colours), so these run what the worker runs beneath: its body and the region DB
    /// of its start files, on range settings the program makes.
    /// </summary>
    public class AnalysisStartTests : IDisposable
    {
        private delegate Tuple<bool, bool, string> StartAnalysisMain(string userName, MeasurementMetaData metaData, ExMeasurementMetaData exMetadata, MeasurementBlock block, AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, AnalysisViewSetting viewSetting, AnalysisController.AnalysisFolderMode mode, string parentFolder, string analysisStr, ExperimentInfo experimentInfo, bool simpleAnalysis, Action<object, EventArgs> oneFieldCompletedEvent);

        private readonly string folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

        public AnalysisStartTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private AnalysisRange RegionRangeAtStart(AnalysisProtocol protocol, string analysisFolder)
        {
            Directory.CreateDirectory(Path.Combine(folder, analysisFolder));
            var create = typeof(AnalysisFolderManager).GetMethod("CreateRegionDB", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(string), typeof(string), typeof(AnalysisProtocol), typeof(DateTimeOffset) }, null);
            ((RegionDB)create.Invoke(new AnalysisFolderManager(), new object[] { "user", Path.Combine(folder, analysisFolder), protocol, DateTimeOffset.Now })).Dispose();
            using (var rdb = RegionDB.Open(Path.Combine(folder, analysisFolder, "Region.rdb")))
            {
                return rdb.Range;
            }
        }

        /// <summary>
        /// A protocol analysing every time point and slice (All, no range) stores no bounds; one
        /// loaded with a time range stores that range, clamped to the block, and its step.
        /// </summary>
        [Fact]
        public void TheRegionDBStoresTheBoundsOfARangeProtocolAndNoneForAll()
        {
            var block = new MeasurementBlock { ZMin = 1, ZMax = 1, TMin = 1, TMax = 5, FMax = 2 };
            var metaData = (MeasurementMetaData)FormatterServices.GetUninitializedObject(typeof(MeasurementMetaData));
            typeof(MeasurementMetaData).GetField("measurementBlockList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(metaData, new List<MeasurementBlock> { block });
            var all = new AnalysisProtocol
            {
                ProtocolInformation = new FileInformation { Name = "Default" },
                ChannelSetting = new ChannelSetting { ZTarget = ZTargetEnum.TwoD },
                AnalysisRangeSetting = AnalysisProtocolUtility.UpdateAnalysisRangeSettingFromMeasurement(new AnalysisRangeSetting(), 0, new List<MeasurementWell>(), new List<Well>(), false),
            };

            var range = RegionRangeAtStart(all, "All");

            Assert.Null(range.MinTimepoint);
            Assert.Null(range.StepTimepoint);
            Assert.Null(range.MinZ);

            var loaded = new AnalysisProtocol { ChannelSetting = new ChannelSetting { ZTarget = ZTargetEnum.TwoD }, AnalysisRangeSetting = new AnalysisRangeSetting() };
            loaded.AnalysisRangeSetting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Range;
            loaded.AnalysisRangeSetting.AnalysisTimePoints.TimePointRange = new MinMax<int> { Min = 2, Max = 9 };
            loaded.AnalysisRangeSetting.AnalysisTimePoints.Step = 2;
            all.AnalysisRangeSetting = AnalysisProtocolUtility.UpdateAnalysisRangeSettingFromProtocol(all, loaded, metaData);

            range = RegionRangeAtStart(all, "Range");

            Assert.Equal(new int?[] { 2, 5, 2 }, new[] { range.MinTimepoint, range.MaxTimepoint, range.StepTimepoint });
            Assert.Null(range.MinZ);
        }

        /// <summary>
        /// An analysis folder that cannot be made (the fixed name exists) aborts the run: the
        /// worker's body reports each error as a handled exception and returns a failed result,
        /// which the worker hands to Complete, instead of throwing.
        /// </summary>
        [Fact]
        public void AFailureInsideTheWorkerEndsInAFailedResultWithItsErrors()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Run"));
            var controller = new AnalysisController();
            var errors = new List<HandledException>();
            controller.OccurredError += errors.Add;
            var main = (StartAnalysisMain)Delegate.CreateDelegate(typeof(StartAnalysisMain), controller, typeof(AnalysisController)
                .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.Name == "StartAnalysis_Main" && m.GetParameters().Length == 14));
            var protocol = new AnalysisProtocol { ProtocolInformation = new FileInformation { Name = "Default" }, ChannelSetting = new ChannelSetting(), AnalysisRangeSetting = new AnalysisRangeSetting() };

            var result = main("user", null, null, new MeasurementBlock(), protocol, null, null, null, AnalysisController.AnalysisFolderMode.Fix, folder, "Run", null, false, null);

            Assert.False(result.Item1);
            Assert.Equal(new[] { 300017, 303013 }, errors.Select(e => e.Code));
            Assert.Equal("Failed analysis folder name.", errors[0].InnerException.Message);
        }
    }
}
