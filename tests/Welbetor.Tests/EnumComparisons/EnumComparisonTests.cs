using System;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Xunit;
using AnalysisProtocol = Welbetor.LS.PFAnalysis.Model.AnalysisProtocol;
using ChannelSetting = Welbetor.LS.PFAnalysis.Model.ChannelSetting;
using FeatureInfo = Welbetor.LS.PFAnalysis.Model.FeatureInfo;
using GroupFunctionType = Welbetor.LS.PFAnalysis.Model.GroupFunctionType;
using NodeType = Welbetor.LS.PFAnalysis.Model.NodeType;

namespace Welbetor.Tests
{
    /// <summary>
    /// Comparisons with the enum member that the setters set.
    /// </summary>
    public class EnumComparisonTests
    {
        [Fact]
        public void AnAnalysisOfAllFieldsRunsEveryFieldOfTheWell()
        {
            // Field 2 is in SameIgnoreFields, yet with All it is still run.
            var fields = new AnalysisFields { FieldTarget = FieldTargetType.All, SameIgnoreFields = new System.Collections.Generic.HashSet<int> { 2 } };

            // FieldCount 3 gives fields 1 to 3.
            Assert.Equal(new[] { 1, 2, 3 }, AnalysisSequencer.GetFieldList(new MeasurementWell { FieldCount = 3 }, fields));
        }

        [Fact]
        public void GateScoreColumnsOfTwoGatesHaveKeysOfTheirOwn()
        {
            var first = new ColumnInfo { SourceObject = "Cell", FeatureType = AnalysisFeatureType.GateScore, GateName = "Gate1" };
            var second = new ColumnInfo { SourceObject = "Cell", FeatureType = AnalysisFeatureType.GateScore, GateName = "Gate2", GroupFunction = GroupFunctionType.Average };

            // Source, feature type and gate name; the group function is appended only when one is
            // set, so two gates never share a key.
            Assert.Equal("CellGateScoreGate1", ImageAnalyzerProtocolCompiler.ColumnInfoToKey(first));
            Assert.Equal("CellGateScoreGate2Average", ImageAnalyzerProtocolCompiler.ColumnInfoToKey(second));
        }

        [Fact]
        public void ACellSearchTakesAProtocolThatOutputsTheWellCoordinateAndRefusesTilesOnManualFields()
        {
            string folder = Path.Combine(Path.GetTempPath(), "h19-cellsearch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string exe = Path.Combine(folder, "CellPathfinder.exe");
                File.WriteAllText(exe, "");
                // The default protocol's chain without its gate setting (GateInfo holds a WPF colour).
                var imaging = new ImagingAnalysisProtocol { StructVersion = "1.0" };
                imaging.ObjectDetectSettingList.Add(DefaultProtocolCreator.GetDefaultObjectDetectSetting("Object", "Object", 1, ZTargetEnum.TwoD));
                var link = DefaultProtocolCreator.GetDefaultObjectLinkSetting("Link", "Link", imaging.ObjectDetectSettingList.Single());
                imaging.ObjectLinkSettingList.Add(link);
                var features = DefaultProtocolCreator.GetDefaultFeatureSetting(link.Name, NodeType.Link, link.RootLinkSetting.Name, 1);
                // The well-coordinate output the search requires, on the root link object.
                features.FeatureInfoList.Add(new FeatureInfo
                {
                    TargetObjectName = link.RootLinkSetting.Name, FeatureType = AnalysisFeatureType.CoordinateInWell, DataType = typeof(double).FullName, DecimalPlace = 2
                });
                imaging.FeatureSettingList.Add(features);
                var protocol = new AnalysisProtocol
                {
                    StructVersion = "1.0",
                    IsValid = true,
                    ProtocolInformation = new Welbetor.LS.PF.ModelCommon.FileInformation { Name = "Search", Version = "1.0", CreateTime = DateTimeOffset.Now, LastUpdateTime = DateTimeOffset.Now },
                    AnalysisRangeSetting = new AnalysisRangeSetting { StructVersion = "1.0" },
                    ChannelSetting = new ChannelSetting { FTarget = FTargetEnum.Single },
                    ImagingAnalysisProtocol = imaging,
                };
                string path = Path.Combine(folder, "Search.pfp");
                protocol.Save(path);
                var controller = new CellSearchController();
                controller.Initialize(new CellPathfinderSetting { ExePath = new PathData { Target = ETargetFolder.Absolute, Value = exe } });
                var search = new CellSearchPostProcess { LinkName = link.Name, ProtocolPath = new PathData { Target = ETargetFolder.Absolute, Value = path } };
                // Tiles are refused only for manual fields, which is the case set here.
                search.MeasureParameter.IsAutoField = false;

                // Accepted means true with no message.
                Assert.Equal(Tuple.Create(true, (string)null), controller.ValidationCellSearchPostProcess(search));

                protocol.ChannelSetting.FTarget = FTargetEnum.Tile;
                // Saved again so the file at ProtocolPath holds the tile setting.
                protocol.Save(path);
                var refused = controller.ValidationCellSearchPostProcess(search);
                Assert.False(refused.Item1);
                Assert.StartsWith("Protocol with tile analysis", refused.Item2);
            }
            finally
            {
                // Recursive, so the empty exe file and the protocol are removed with the folder.
                Directory.Delete(folder, true);
            }
        }
    }
}
