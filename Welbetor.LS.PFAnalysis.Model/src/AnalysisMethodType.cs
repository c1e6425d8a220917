namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析メソッドの分類
    /// </summary>
    public enum AnalysisMethodType
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown,
        /// <summary>
        /// 基本演算
        /// </summary>
        BasicOperation,
        /// <summary>
        /// 画像演算
        /// </summary>
        ImageOperation,
        /// <summary>
        /// 画像フィルタ
        /// </summary>
        ImageFilter,
        /// <summary>
        /// 二値化
        /// </summary>
        Binarization,
        /// <summary>
        /// 二値化変換
        /// </summary>
        BinarizeTransform,
        /// <summary>
        /// ラベル付け
        /// </summary>
        Labeling,
        /// <summary>
        /// ラベル変換
        /// </summary>
        LabelTransform,
        /// <summary>
        /// 特徴量フィルタ
        /// </summary>
        FeatureFilter,
        /// <summary>
        /// 追跡
        /// </summary>
        Link,
        /// <summary>
        /// 二値演算
        /// </summary>
        BinaryOperation,
        /// <summary>
        /// ファインダー
        /// </summary>
        Finder,
        /// <summary>
        /// 機械学習
        /// </summary>
        MachineLearning,
        /// <summary>
        /// 手動リージョン作成
        /// </summary>
        CreateRegionManually,
        Func_IM_BINARIZE,
        Func_IM_BINARYMORPHOLOGY,
        Func_IM_FILTER,
        Func_IM_LABELCONVERSION,
        Func_IM_REGIONMANIPULATION,
        Func_PFA_INHERITANCE_ARITHMETIC,
        Func_PFA_INHERITANCE_BINARY,
        Func_PFA_INHERITANCE_MANUALREGION,
        Func_PFA_INHERITANCE_PARENTNODE,
        Func_PFA_INHERITANCE_PROGRAM,
        Func_PFA_INHERITANCE_SUPPLEMENT,
        BasicRobustThreshold,
        Smoothing,
        DeepLearning,
        MorphologyGradation,
        Division,
        ObjectMeasuring,
        Classification,
        BASIC_CLASSIFIER,
        Classifier,
        Detection,
        Abstraction,
        MetaMethod,
        MLMethod,
        Detecting_subjects,
        Nuclear,
        Special,
        Combination,
        Multi,
        HighFunc,
        Morphology,
        Filter,
        Mask,
        DotFileInput,
        PreAssemble,
    }
}
