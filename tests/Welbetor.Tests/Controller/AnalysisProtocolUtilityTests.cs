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
    }
}
