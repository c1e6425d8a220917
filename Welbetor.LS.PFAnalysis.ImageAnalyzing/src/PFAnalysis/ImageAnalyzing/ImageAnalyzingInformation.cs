/*
 * Holds the fixed lookup tables for image-analysis methods, classifier types and learning method
 * names in a static class with no methods. The finder and division-mode maps translate finder
 * descriptions into method descriptions. Every method description except the "none" one is also a
 * key of the detection-value and link-value maps. The detection maps start as copies of the
 * ImageProcessorValueInfo dictionaries, and their indexer assignments replace any matching keys
 * instead of throwing. The link maps use Add-style initializers and read four link-method entries
 * by indexer during static initialization, so a missing source key or a duplicate key fails the
 * type initializer. methodInfoDic starts as null.
 */
using Welbetor.LS.PFAnalysis.Model;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Class that manages information required for image processing of IMAGEANALYZER
    /// </summary>
    public static partial class ImageAnalyzingInformation
    {
        /// <summary>
        /// Key name of observation method
        /// </summary>
        public const string METHOD_PARAMETER_NAME = "method";

        /// <summary>
        /// Parameter name of method for division.
        /// </summary>
        public const string DIVISIONMODE_PARAMETER_NAME = "divisionMode";

        /// <summary>
        /// It is a dictionary that summarizes the observation method information obtained from the DB.
        /// </summary>
        static private Dictionary<string, ImagingMethodInfo> methodInfoDic = null;

        /// <summary>
        /// FinderMethodDescription info map
        /// </summary>
        private static readonly Dictionary<string, string> FinderMethodDescriptionInfoMap = new Dictionary<string, string>()
        {
            { ImageAnalysisMethodID.DESCRIPTION_FINDER_NONE, ImageAnalysisMethodID.DESCRIPTION_METHOD_NONE},
            { ImageAnalysisMethodID.DESCRIPTION_FINDER_DIVISION, ImageAnalysisMethodID.DESCRIPTION_METHOD_DIVISION},
            { ImageAnalysisMethodID.DESCRIPTION_FINDER_LABELING, ImageAnalysisMethodID.DESCRIPTION_METHOD_LABELING},
            { ImageAnalysisMethodID.DESCRIPTION_OPTION_MACHINE_LEARNING, ImageAnalysisMethodID.DESCRIPTION_METHOD_MACHINELEARNING},
            { ImageAnalysisMethodID.DESCRIPTION_OPTION_DEEP_LEARNING, ImageAnalysisMethodID.DESCRIPTION_METHOD_DEEPLEARNING}
        };

        /// <summary>
        /// FinderDivisionMode info map
        /// </summary>
        private static readonly Dictionary<string, string> FinderDivisionModeDescriptionInfoMap = new Dictionary<string, string>()
        {
            { ImageAnalysisMethodID.DESCRIPTION_DIVISION_MODE_SIZE, ImageAnalysisMethodID.DESCRIPTION_DIVISION_SIZE},
            { ImageAnalysisMethodID.DESCRIPTION_DIVISION_MODE_NUMBER, ImageAnalysisMethodID.DESCRIPTION_DIVISION_NUMBER}
        };

        /// <summary>
        /// DetectedValue info map
        /// </summary>
        internal static readonly Dictionary<string, Dictionary<string, object>> DetectionValueInfoMap = new Dictionary<string, Dictionary<string, object>>(ImageProcessorValueInfo.ValueInfo)
        {
            [ImageAnalysisMethodID.DESCRIPTION_METHOD_DIVISION] = DetectionValue.GetDetectionValuesDivision(),
            [ImageAnalysisMethodID.DESCRIPTION_METHOD_LABELING] = DetectionValue.GetDetectionValues(),
            [ImageAnalysisMethodID.DESCRIPTION_METHOD_MACHINELEARNING] = DetectionValue.GetDetectionTrainValues(),
            [ImageAnalysisMethodID.DESCRIPTION_METHOD_DEEPLEARNING] = DetectionValue.GetDetectionValuesDeepLearning()
        };

        /// <summary>
        /// LinkValue info map
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, object>> LinkValueInfoMap = new Dictionary<string, Dictionary<string, object>>()
        {
            { ImageAnalysisMethodID.DESCRIPTION_METHOD_DIVISION, LinkValue.GetLinkValuesDivision()},
            { ImageAnalysisMethodID.DESCRIPTION_METHOD_LABELING, LinkValue.GetLinkValues()},
            { ImageAnalysisMethodID.DESCRIPTION_METHOD_MACHINELEARNING, LinkValue.GetLinkMachineLearningValues()},
            { ImageAnalysisMethodID.DESCRIPTION_METHOD_DEEPLEARNING, LinkValue.GetLinkValuesDeepLearning()},
            { LinkMethodName.Include.ToString(), ImageProcessorValueInfo.ValueInfo[LinkMethodName.Include.ToString()]},
            { LinkMethodName.IncludeToMany.ToString(), ImageProcessorValueInfo.ValueInfo[LinkMethodName.IncludeToMany.ToString()]},
            { LinkMethodName.Neighbor.ToString(), ImageProcessorValueInfo.ValueInfo[LinkMethodName.Neighbor.ToString()]},
            { LinkMethodName.NeighborToMany.ToString(), ImageProcessorValueInfo.ValueInfo[LinkMethodName.NeighborToMany.ToString()]}
        };

        /// <summary>
        /// DetectionImagingMethod info map
        /// </summary>
        private static readonly Dictionary<string, ImagingMethodInfo> DetectionImagingMethodInfoMap = new Dictionary<string, ImagingMethodInfo>(ImageProcessorValueInfo.ImagingMethodInfoDic)
        {
            [ImageAnalysisMethodID.DETECT_METHOD_DIVISION] = ImageAnalysisMethodID.METHOD_INFO_DETECT_DIVISION,
            [ImageAnalysisMethodID.DETECT_METHOD_CSPECTRUM] = ImageAnalysisMethodID.METHOD_INFO_DETECT_CSPECTRUM,
            [ImageAnalysisMethodID.DETECT_METHOD_MSPECTRUM] = ImageAnalysisMethodID.METHOD_INFO_DETECT_MSPECTRUM,
            [ImageAnalysisMethodID.DETECT_METHOD_PSPECTRUM] = ImageAnalysisMethodID.METHOD_INFO_DETECT_PSPECTRUM,
            [ImageAnalysisMethodID.DETECT_METHOD_CELLDETECTION] = ImageAnalysisMethodID.METHOD_INFO_DETECT_CELLDETECTION,
            [ImageAnalysisMethodID.DETECT_METHOD_LIQUIDDETECTION] = ImageAnalysisMethodID.METHOD_INFO_DETECT_LIQUIDDETECTION,
            [ImageAnalysisMethodID.DETECT_METHOD_MACHINELEARNING] = ImageAnalysisMethodID.METHOD_INFO_DETECT_MACHINELEARNING,
            [ImageAnalysisMethodID.DETECT_METHOD_DEEPLEARNING] = ImageAnalysisMethodID.METHOD_INFO_DETECT_DEEPLEARNING
        };

        /// <summary>
        /// LinkImagingMethod info map
        /// </summary>
        private static readonly Dictionary<string, ImagingMethodInfo> LinkImagingMethodInfoMap = new Dictionary<string, ImagingMethodInfo>()
        {
            { ImageAnalysisMethodID.LINK_METHOD_DIVISION, ImageAnalysisMethodID.METHOD_INFO_LINK_DIVISION},
            { ImageAnalysisMethodID.LINK_METHOD_CSPECTRUM, ImageAnalysisMethodID.METHOD_INFO_LINK_CSPECTRUM},
            { ImageAnalysisMethodID.LINK_METHOD_MSPECTRUM, ImageAnalysisMethodID.METHOD_INFO_LINK_MSPECTRUM},
            { ImageAnalysisMethodID.LINK_METHOD_PSPECTRUM, ImageAnalysisMethodID.METHOD_INFO_LINK_PSPECTRUM},
            { ImageAnalysisMethodID.LINK_METHOD_CELLDETECTION, ImageAnalysisMethodID.METHOD_INFO_LINK_CELLDETECTION},
            { ImageAnalysisMethodID.LINK_METHOD_LIQUIDDETECTION, ImageAnalysisMethodID.METHOD_INFO_LINK_LIQUIDDETECTION},
            { ImageAnalysisMethodID.LINK_METHOD_MACHINELEARNING, ImageAnalysisMethodID.METHOD_INFO_LINK_MACHINELEARNING},
            { ImageAnalysisMethodID.LINK_METHOD_DEEPLEARNING, ImageAnalysisMethodID.METHOD_INFO_LINK_DEEPLEARNING},
            { LinkMethodName.Include.ToString(), ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.Include.ToString()]},
            { LinkMethodName.IncludeToMany.ToString(), ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.IncludeToMany.ToString()]},
            { LinkMethodName.Neighbor.ToString(), ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.Neighbor.ToString()]},
            { LinkMethodName.NeighborToMany.ToString(), ImageProcessorValueInfo.ImagingMethodInfoDic[LinkMethodName.NeighborToMany.ToString()]}
        };

        /// <summary>
        /// ClassifierInformation info map
        /// </summary>
        private static readonly Dictionary<ClassifierType, ClassifierInformation> classifierInformationDic =
            new Dictionary<ClassifierType, ClassifierInformation>()
            {
                { ClassifierType.Nuclear, new NuclearClassifierInformation()},
                { ClassifierType.Cell, new CellClassifierInformation()},
                { ClassifierType.Granule, new GranuleClassifierInformation()},
                { ClassifierType.Neurite, new NeuriteClassifierInformation()},
                { ClassifierType.Filament, new FilamentClassifierInformation()},
                { ClassifierType.PseudoCell, new PseudoCellInformation()},
                { ClassifierType.PseudoMembrane, new PseudoMembraneInformation()},
                { ClassifierType.Grid, new GridClassifierInformation()},
                { ClassifierType.Value, new ValueClassifierInformation()}
            };

        /// <summary>
        /// Holds the deep-learning method names, kept apart from the machine-learning names and
        /// listed as plain string literals rather than ImageAnalysisMethodID constants. Because the
        /// field is readonly, the reference can't be reassigned after static initialization. The
        /// set itself can still be changed through Add or Remove from inside the class. A lookup
        /// with Contains takes constant time however many names the set holds.
        /// </summary>
        private static readonly HashSet<string> deepLearningMethodNameList = new HashSet<string>()
        {
            "CNNRecognition"
        };

        /// <summary>
        /// Names of the supported machine-learning classifiers. As with the deep-learning set,
        /// matching is exact and case-sensitive, and a repeated name is silently dropped rather
        /// than reported.
        /// </summary>
        private static readonly HashSet<string> machineLearningMethodList = new HashSet<string>()
        {
            "SVM",
            "LDA"
        };
    }
}
