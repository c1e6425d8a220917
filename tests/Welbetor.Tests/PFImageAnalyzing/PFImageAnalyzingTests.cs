using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    // The PF image analyzer cannot run under Mono: its ImageProcessor holds PresentationCore's
    // Point3D, so the type fails to load (and with it ImagingMethodInfoGenerator, which binds the
    // processor's methods). These tests reach the protocol logic that does not touch the processor:
    // the classifier algorithms, the value maps they read and the protocol validation.
    public class PFImageAnalyzingTests
    {
        [Fact]
        public void TheDefaultBasicAlgorithmIsBuiltByTheClassifierItNames()
        {
            var nuclear = ImageAnalyzingInformation.GetDefaultClassifierAlgorithm("Nucleus", 1, ClassifierType.Nuclear, AlgorithmType.Basic, "R1", "R2", ZTargetEnum.TwoD);
            var pseudoCell = ImageAnalyzingInformation.GetDefaultClassifierAlgorithm("Cell", 1, ClassifierType.PseudoCell, AlgorithmType.Basic, "Nucleus", "R2", ZTargetEnum.TwoD);

            Assert.Equal(AnalysisMethodName.NuclearClassifier, nuclear.Single().MethodName);
            Assert.Equal(AnalysisMethodName.PseudoCell, pseudoCell.Single().MethodName);
            // The pseudo cell's referenceRegion is the reference name passed in, not the one given
            // for the nucleus.
            Assert.Equal("Nucleus", pseudoCell.Single().ParameterList.Single(p => p.Name == "referenceRegion").ValueObj);
            // A pseudo cell grows from a reference region; a nucleus needs none.
            Assert.Equal(1, ImageAnalyzingInformation.GetMinimumReferenceRegionNumber(ClassifierType.PseudoCell));
            Assert.Equal(0, ImageAnalyzingInformation.GetMinimumReferenceRegionNumber(ClassifierType.Nuclear));
        }

        [Fact]
        public void ABasicPseudoCellCompilesIntoMaskDilationFillingAndAddition()
        {
            var basic = ImageAnalyzingInformation.GetDefaultClassifierAlgorithm("Cell", 1, ClassifierType.PseudoCell, AlgorithmType.Basic, "Nucleus", "R2", ZTargetEnum.TwoD);
            // The unboxing cast throws unless the parameter holds a double.
            double expand = (double)basic.Single().ParameterList.Single(p => p.Name == "expandDistance").ValueObj;

            var advance = ImageAnalyzingInformation.ConvertAdvanceMethod("Cell", 1, ClassifierType.PseudoCell, basic, new Dictionary<string, string>());

            // The order matters: the mask comes from the reference region, then it is dilated,
            // filled and added as an area.
            Assert.Equal(new[] { AnalysisMethodName.CreateMask, AnalysisMethodName.DilationImage, AnalysisMethodName.Filling, AnalysisMethodName.AddArea },
                advance.Select(m => m.MethodName).ToArray());
            // The mask is built from the reference region, not from a channel image.
            Assert.Equal("Nucleus", advance[0].ParameterList.Single(p => p.Name == "src").ValueObj);
            // The expansion distance is a radius; the dilation takes its diameter.
            Assert.Equal(expand * 2, advance[1].ParameterList.Single(p => p.Name == "size").ValueObj);
        }

        [Fact]
        public void ANuclearDetectionInTrainModeConvertsToNoStepsWithoutFailing()
        {
            // A machine-learning detection in train mode only saves its training, so it expands
            // to no steps; the setting's algorithm is still replaced.
            var basic = ImageAnalyzingInformation.GetDefaultClassifierAlgorithm("Nucleus", 1, ClassifierType.Nuclear, AlgorithmType.Basic, "R1", "R2", ZTargetEnum.TwoD);
            ((KeyDataList)basic.Single().ParameterList.Single(p => p.Name == "method").ValueObj).KeyName = BasicBaseMethod.MachineLearning1.ToString();
            basic.Single().ParameterList.Add(new ValueData<bool> { Name = "trainMode", Value = true });

            Assert.Empty(ImageAnalyzingInformation.ConvertAdvanceMethod("Nucleus", 1, ClassifierType.Nuclear, basic, new Dictionary<string, string>()));

            var settings = new ObjectDetectSettingList { new ObjectDetectSetting { Name = "Nucleus", ReferenceChannel = 1, ImagingAlgorithm = basic } };
            new NuclearClassifierInformation().ConvertAdvanceAlgorithm("Nucleus", settings, out var convertDic, 0);
            // The mode becomes Advance even though the converted list is empty.
            Assert.Equal(AlgorithmType.Advance, settings[0].ImagingAlgorithm.Mode);
            Assert.Empty(settings[0].ImagingAlgorithm);
        }

        [Fact]
        public void TheDefaultGridAlgorithmReadsTheChannelItIsMadeFor()
        {
            var advance = ImageAnalyzingInformation.GetDefaultClassifierAlgorithm("Grid", 2, ClassifierType.Grid, AlgorithmType.Advance, "R1", "R2", ZTargetEnum.TwoD);

            // Every step reads the source name of channel 2, so a grid made for one channel never
            // reads another.
            Assert.All(advance, m => Assert.Equal(ClassifierInformation.GetSRCCHName(2), m.ParameterList.Single(p => p.Name == "src").ValueObj));
        }

        [Fact]
        public void AFeatureSwitchesToItsOtherFormOrIsRefusedWhenItHasNone()
        {
            // The switch tables read the feature change items when FeatureUtility loads; a form
            // they name without an item stopped the type (and the protocol name manager with it).
            var zInt = new FeatureInfo { FeatureType = AnalysisFeatureType.ZInt3D, Caption = "ZInt", TargetChannel = 2 };
            // Volume has no 2D form, so its switch must be refused.
            var volume = new FeatureInfo { FeatureType = AnalysisFeatureType.Volume };

            Assert.True(FeatureUtility.ChangeFeatureInfo3DTo2D(zInt));
            Assert.Equal(AnalysisFeatureType.ZInt2D, zInt.FeatureType);
            // A refused switch leaves the feature type unchanged.
            Assert.False(FeatureUtility.ChangeFeatureInfo3DTo2D(volume));
            Assert.Equal(AnalysisFeatureType.Volume, volume.FeatureType);
        }

        [Fact]
        public void SegmentRegionSizesAreRoundedToThePlacesTheirValueInfoDeclares()
        {
            // 10.6 rounds to 11.0 at no decimal places, and 3.26 rounds to 3.3 at one.
            var method = ClassifierInformation.GetSegmentRegionInfo(10.6, 3.26, "Nucleus", "src", 0, 0);

            Assert.Equal(AnalysisMethodName.SegmentRegion, method.MethodName);
            Assert.Equal(11.0, method.ParameterList.Single(p => p.Name == "size1").ValueObj);
            Assert.Equal(3.3, method.ParameterList.Single(p => p.Name == "size2").ValueObj);
        }

        [Fact]
        public void ALinkToADetectionTheProtocolLacksIsReported()
        {
            var detects = new List<ObjectDetectSetting> { new ObjectDetectSetting { Name = "Nucleus" }, new ObjectDetectSetting { Name = "Cell" } };
            var link = new ObjectLinkSetting { RootLinkSetting = new RootLinkSetting { TrgetNode = "Cell", Caption = "Root" } };
            link.SubLinkSettingList.Add(new SubLinkSetting { TrgetNode = "Nucleus", Caption = "Sub1" });

            // The root node Cell and the sub node Nucleus are both detections, so the link passes
            // without a message.
            Assert.True(AnalysisProtocolValidator.ValidateLinkSource(detects, link, out string message));
            Assert.Null(message);

            // Granule is not among the detections. The message names the sub link by its Caption.
            link.SubLinkSettingList.Add(new SubLinkSetting { TrgetNode = "Granule", Caption = "Sub2" });
            Assert.False(AnalysisProtocolValidator.ValidateLinkSource(detects, link, out message));
            Assert.Equal("Sub2 is target not found.", message);

            // An empty detection list fails on its own, with its own message.
            Assert.False(AnalysisProtocolValidator.ValidateObjectDetect(new List<ObjectDetectSetting>(), out message));
            Assert.Equal("Object Detect Setting is not set.", message);
        }

        [Fact]
        public void AnExtendedDepthProjectionIsRefusedWithoutTheCEBrightfieldLicence()
        {
            var protocol = new AnalysisProtocol { ChannelSetting = new ChannelSetting(), ImagingAnalysisProtocol = new ImagingAnalysisProtocol() };
            protocol.ChannelSetting.Add(new Channel { ZProjection = ProjectionType.EDF });

            Assert.False(AnalysisProtocolValidator.ValidationOfLicense(protocol, new ActivateOptionSetting(), out string refused));
            // The message carries the refused projection's name, preceded by a space.
            Assert.Equal(" " + ProjectionType.EDF, refused);
            Assert.True(AnalysisProtocolValidator.ValidationOfLicense(protocol, new ActivateOptionSetting { EnableCEBrightField = true }, out string allowed));
            // An allowed protocol leaves the message null.
            Assert.Null(allowed);
        }
    }
}
