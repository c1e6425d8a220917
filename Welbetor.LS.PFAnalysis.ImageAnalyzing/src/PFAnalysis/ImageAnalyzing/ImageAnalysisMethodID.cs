using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Keys and method information of the maps in ImageAnalyzingInformation.
    /// ImageAnalyzingInformation.Get looks the value and imaging maps up by the member names of
    /// DetectionMethodName, LinkMethodName and FeatureMethodName, so the method keys are those
    /// member names. A key that names no member of these enums is never looked up.
    /// </summary>
    public static class ImageAnalysisMethodID
    {
        #region 検出メソッド名
        /// <summary>分割 (領域を一様に分割する)</summary>
        public const string DESCRIPTION_METHOD_DIVISION = nameof(DetectionMethodName.SegmentRegion);
        /// <summary>ラベリング</summary>
        public const string DESCRIPTION_METHOD_LABELING = nameof(DetectionMethodName.Labeling);
        /// <summary>機械学習</summary>
        public const string DESCRIPTION_METHOD_MACHINELEARNING = nameof(DetectionMethodName.MachineLearning);
        /// <summary>深層学習</summary>
        public const string DESCRIPTION_METHOD_DEEPLEARNING = nameof(DetectionMethodName.DeepAreaFinder);
        /// <summary>処理なし</summary>
        public const string DESCRIPTION_METHOD_NONE = "None";
        #endregion

        #region Finderの選択肢
        /// <summary>
        /// These finder choices are not method keys: "Division" and "DeepLearning" differ from the
        /// keys "SegmentRegion" and "DeepAreaFinder", so one cannot stand in for the other.
        /// </summary>
        public const string DESCRIPTION_FINDER_NONE = "None";
        public const string DESCRIPTION_FINDER_DIVISION = "Division";
        public const string DESCRIPTION_FINDER_LABELING = "Labeling";
        public const string DESCRIPTION_OPTION_MACHINE_LEARNING = "MachineLearning";
        public const string DESCRIPTION_OPTION_DEEP_LEARNING = "DeepLearning";
        #endregion

        #region 分割モード
        /// <summary>
        /// The mode values "Size" and "Number" pair with the two sentences below, which hold the
        /// texts for the same two modes.
        /// </summary>
        public const string DESCRIPTION_DIVISION_MODE_SIZE = "Size";
        public const string DESCRIPTION_DIVISION_MODE_NUMBER = "Number";
        public const string DESCRIPTION_DIVISION_SIZE = "Divides by object size";
        public const string DESCRIPTION_DIVISION_NUMBER = "Divides into a number of objects";
        #endregion

        #region 検出メソッドID
        /// <summary>
        /// Public const strings are copied into every assembly compiled against them, so changing
        /// one here, or renaming the enum member its nameof names, needs those assemblies rebuilt.
        /// </summary>
        public const string DETECT_METHOD_DIVISION = DESCRIPTION_METHOD_DIVISION;
        public const string DETECT_METHOD_CELLDETECTION = nameof(DetectionMethodName.DeepCellDetector);
        public const string DETECT_METHOD_MACHINELEARNING = DESCRIPTION_METHOD_MACHINELEARNING;
        public const string DETECT_METHOD_DEEPLEARNING = DESCRIPTION_METHOD_DEEPLEARNING;
        // No member of DetectionMethodName carries these methods.
        public const string DETECT_METHOD_CSPECTRUM = "CSpectrum";
        public const string DETECT_METHOD_MSPECTRUM = "MSpectrum";
        public const string DETECT_METHOD_PSPECTRUM = "PSpectrum";
        public const string DETECT_METHOD_LIQUIDDETECTION = "LiquidDetection";
        #endregion

        #region リンクメソッドID
        // No member of LinkMethodName carries these methods; they name the detection the link follows.
        public const string LINK_METHOD_DIVISION = DETECT_METHOD_DIVISION;
        /// <summary>
        /// Each link key equals its detection key, so a method's link entry and detection entry are
        /// reached by the same string.
        /// </summary>
        public const string LINK_METHOD_CSPECTRUM = DETECT_METHOD_CSPECTRUM;
        public const string LINK_METHOD_MSPECTRUM = DETECT_METHOD_MSPECTRUM;
        public const string LINK_METHOD_PSPECTRUM = DETECT_METHOD_PSPECTRUM;
        public const string LINK_METHOD_CELLDETECTION = DETECT_METHOD_CELLDETECTION;
        public const string LINK_METHOD_LIQUIDDETECTION = DETECT_METHOD_LIQUIDDETECTION;
        public const string LINK_METHOD_MACHINELEARNING = DETECT_METHOD_MACHINELEARNING;
        public const string LINK_METHOD_DEEPLEARNING = DETECT_METHOD_DEEPLEARNING;
        #endregion

        #region イメージングメソッド情報
        /// <summary>SegmentRegion: the image processor catalogue holds no entry for it.</summary>
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_DIVISION = new ImagingMethodInfo()
        {
            MethodType = AnalysisMethodType.Division,
            Description = "Divides the regions of the image uniformly.",
            OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label }
        };
        /// <summary>
        /// These fields index ImageProcessorValueInfo.ImagingMethodInfoDic while this class
        /// initializes; a missing key throws KeyNotFoundException and leaves this class failing
        /// with TypeInitializationException. The objects returned are the same instances the map
        /// holds, not copies.
        /// </summary>
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_CELLDETECTION = ImageProcessorValueInfo.ImagingMethodInfoDic[DETECT_METHOD_CELLDETECTION];
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_MACHINELEARNING = ImageProcessorValueInfo.ImagingMethodInfoDic[DETECT_METHOD_MACHINELEARNING];
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_DEEPLEARNING = ImageProcessorValueInfo.ImagingMethodInfoDic[DETECT_METHOD_DEEPLEARNING];
        // Methods that no part implements have no information.
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_CSPECTRUM = null;
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_MSPECTRUM = null;
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_PSPECTRUM = null;
        public static readonly ImagingMethodInfo METHOD_INFO_DETECT_LIQUIDDETECTION = null;

        /// <summary>
        /// Static field initializers run in textual order, so these link fields must stay below the
        /// detection fields they read; placed above them, they would read null. Each shares its
        /// detection field's instance.
        /// </summary>
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_DIVISION = METHOD_INFO_DETECT_DIVISION;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_CSPECTRUM = METHOD_INFO_DETECT_CSPECTRUM;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_MSPECTRUM = METHOD_INFO_DETECT_MSPECTRUM;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_PSPECTRUM = METHOD_INFO_DETECT_PSPECTRUM;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_CELLDETECTION = METHOD_INFO_DETECT_CELLDETECTION;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_LIQUIDDETECTION = METHOD_INFO_DETECT_LIQUIDDETECTION;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_MACHINELEARNING = METHOD_INFO_DETECT_MACHINELEARNING;
        public static readonly ImagingMethodInfo METHOD_INFO_LINK_DEEPLEARNING = METHOD_INFO_DETECT_DEEPLEARNING;
        #endregion
    }
}
