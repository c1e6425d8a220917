using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    public class ValueClassifierTests
    {
        [Fact]
        public void ANewProtocolsDetectionThresholdsItsChannelAndLabelsTheObjects()
        {
            // The object step's Add makes a second object on channel 2 so.
            var setting = DefaultProtocolCreator.GetDefaultObjectDetectSetting("Object", "Object", 2, ZTargetEnum.TwoD);

            Assert.Equal(AlgorithmType.Basic, setting.ImagingAlgorithm.Mode);
            Assert.Equal(ClassifierType.Value, setting.ImagingAlgorithm.ClassifierName);

            var convertDic = new Dictionary<string, string>();
            var advance = ImageAnalyzingInformation.ConvertAdvanceMethod(setting.Name, setting.ReferenceChannel,
                setting.ImagingAlgorithm.ClassifierName, setting.ImagingAlgorithm, convertDic);

            Assert.Equal(new[] { AnalysisMethodName.Threshold, AnalysisMethodName.Labeling }, advance.Select(m => m.MethodName).ToArray());
            // The threshold reads the previous output, which the converter takes as the reference channel's image.
            Assert.Equal(ImageAnalyzingInformation.PREVIOUSOUTPUT, advance[0].ParameterList.Single(p => p.Name == "src").ValueObj);
            Assert.Equal(50.0, advance[0].ParameterList.Single(p => p.Name == "threshold").ValueObj);
            Assert.Equal(advance[1].OutputObjectName, convertDic[setting.ImagingAlgorithm.Single().OutputObjectName]);
            // The plain threshold step the conversion made is not taken for a value step again.
            Assert.Equal(advance.Select(m => m.MethodName), ImageAnalyzingInformation.ConvertAdvanceMethod(setting.Name, 1, ClassifierType.Value, advance, null).Select(m => m.MethodName));
        }
    }
}
