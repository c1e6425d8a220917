using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Parameter information of the detection methods in ImageAnalyzingInformation.DetectionValueInfoMap,
    /// keyed by the parameter names of each method's delegate.
    /// </summary>
    public static class DetectionValue
    {
        /// <summary>
        /// SegmentRegion (src, size1, size2). The sizes are handed on to FindMaximumDistance, so
        /// they take its limits.
        /// </summary>
        public static Dictionary<string, object> GetDetectionValuesDivision()
        {
            var findMaximum = ImageProcessorValueInfo.ValueInfo[nameof(DetectionMethodName.FindMaximumDistance)];
            return new Dictionary<string, object>()
            {
                { "src", new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } },
                { "size1", findMaximum["size1"] },
                { "size2", findMaximum["size2"] },
            };
        }

        /// <summary>Labeling (src).</summary>
        public static Dictionary<string, object> GetDetectionValues()
        {
            return ImageProcessorValueInfo.ValueInfo[ImageAnalysisMethodID.DESCRIPTION_METHOD_LABELING];
        }

        /// <summary>MachineLearning (src, ml).</summary>
        public static Dictionary<string, object> GetDetectionTrainValues()
        {
            return ImageProcessorValueInfo.ValueInfo[ImageAnalysisMethodID.DESCRIPTION_METHOD_MACHINELEARNING];
        }

        /// <summary>DeepAreaFinder (src, src2, src3, deepEngine, paramKey, size).</summary>
        public static Dictionary<string, object> GetDetectionValuesDeepLearning()
        {
            return ImageProcessorValueInfo.ValueInfo[ImageAnalysisMethodID.DESCRIPTION_METHOD_DEEPLEARNING];
        }
    }
}
