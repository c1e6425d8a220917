using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Keeping a protocol consistent after one of its settings is edited (AnalysisProtocolUtility).
    /// </summary>
    public class AnalysisProtocolUtilityTests
    {
        /// <summary>
        /// After a gate edit the feature output setting stays, and of its output exclusions only
        /// those of CSV files the analysis still writes are kept.
        /// </summary>
        [Fact]
        public void AGateEditKeepsTheFeatureOutputAndDropsExclusionsOfFilesNoLongerWritten()
        {
            var imaging = new ImagingAnalysisProtocol();
            imaging.ObjectDetectSettingList.Add(new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 });
            var featureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            featureSetting.FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Area, Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            imaging.FeatureSettingList.Add(featureSetting);
            var output = new OutputFeatureSettingList { TimePoint = TimePointType.Total, IsAnalysisFolder = true, IsOutputCSV = true, OutputStatisticsSetting = new OutputStatisticsSetting() };
            var protocol = new AnalysisProtocol
            {
                ImagingAnalysisProtocol = imaging,
                AnalysisRangeSetting = new AnalysisRangeSetting(),
                PostProcessList = new PostProcessList { new PostProcess { ProcessType = PostProcessType.OutputFeature, IsValid = true, OutputFeatureSettingList = output } },
            };

            // Only the scan folder name of the metadata is read; the instance is made without
            // opening a metadata database.
            var metaData = (MeasurementMetaData)FormatterServices.GetUninitializedObject(typeof(MeasurementMetaData));
            typeof(MeasurementMetaData).GetField("baseDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(metaData, Path.Combine(Path.GetTempPath(), "Plate1"));
            var block = new MeasurementBlock { TMin = 1, TMax = 1 };
            string written = CSVOutputController.GetCSVFileList("Plate1", 1, 1, protocol, true).First();
            output.OutputExcludeSetting.OutputExcludeInfoList.Add(new OutputExcludeInfo { ExcludeFileName = written });
            output.OutputExcludeSetting.OutputExcludeInfoList.Add(new OutputExcludeInfo { ExcludeFileName = "Removed_Gate.csv" });

            AnalysisProtocolUtility.UpdateProtocolInGateSettingList(ref protocol, metaData, block, out string message);

            var post = Assert.Single(protocol.PostProcessList);
            Assert.Equal(PostProcessType.OutputFeature, post.ProcessType);
            Assert.Equal(new[] { written }, post.OutputFeatureSettingList.OutputExcludeSetting.OutputExcludeInfoList.Select(item => item.ExcludeFileName));
        }

        /// <summary>
        /// A Slice protocol loaded onto a measurement without a range reset (batch, console)
        /// keeps its Z sub-range, clamped to the block, which the analysis folder then lists.
        /// </summary>
        [Fact]
        public void ASliceProtocolKeepsItsZSubRangeOnTheMeasurementsBlock()
        {
            var block = new MeasurementBlock { ZMin = 1, ZMax = 5, TMin = 1, TMax = 1 };
            var metaData = (MeasurementMetaData)FormatterServices.GetUninitializedObject(typeof(MeasurementMetaData));
            typeof(MeasurementMetaData).GetField("measurementBlockList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(metaData, new List<MeasurementBlock> { block });
            var current = new AnalysisProtocol { ChannelSetting = new ChannelSetting { ZTarget = ZTargetEnum.Slice }, AnalysisRangeSetting = new AnalysisRangeSetting() };
            var loaded = new AnalysisProtocol { ChannelSetting = new ChannelSetting { ZTarget = ZTargetEnum.Slice }, AnalysisRangeSetting = new AnalysisRangeSetting() };
            loaded.AnalysisRangeSetting.AnalysisZStack.ZStackTarget = ZStackTargetType.Range;
            loaded.AnalysisRangeSetting.AnalysisZStack.ZStackRange = new MinMax<int> { Min = 2, Max = 9 };
            loaded.AnalysisRangeSetting.AnalysisZStack.Step = 2;

            var zStack = AnalysisProtocolUtility.UpdateAnalysisRangeSettingFromProtocol(current, loaded, metaData).AnalysisZStack;

            Assert.Equal(ZStackTargetType.Range, zStack.ZStackTarget);
            Assert.Equal(new[] { 2, 4 }, zStack.GetZList(block.ZMin, block.ZMax));
        }

        /// <summary>
        /// A protocol converted onto a measurement without extended (tile) metadata, as every
        /// console and batch job's protocol is (UpdateProtocol's channel step, UpdateChannelSetting;
        /// Mono cannot run its loop over the block's channels, whose Channel holds a WPF colour),
        /// takes the F target that step sets: Single, the one MeasurementDataAccesor.GetImageSizeDic
        /// reads from the base metadata (it has no sizes for any other but Tile).
        /// </summary>
        [Fact]
        public void WithoutExtendedMetadataTheConvertedProtocolTargetsSingleFields()
        {
            var saved = new AnalysisProtocol { ChannelSetting = new ChannelSetting { FTarget = FTargetEnum.Tile } };
            var channelStepTarget = typeof(AnalysisProtocolUtility).GetMethod("GetUpdatedFTarget", BindingFlags.Static | BindingFlags.NonPublic);

            Assert.Equal(FTargetEnum.Single, channelStepTarget.Invoke(null, new object[] { saved, null }));
        }
    }
}
