namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 学習モード
    /// </summary>
    public enum DeepLearningTrainModeType
    {
        /// <summary>
        /// セグメント(オブジェクト分割)
        /// </summary>
        Segmentation,
        /// <summary>
        /// ゲート(高内涵分類)
        /// </summary>
        Gate,
        /// <summary>
        /// 検出(オブジェクト検出)
        /// </summary>
        Detection,
        QualityManagement,
        ZStacking,
        DeepImageResponse,
        Semantic,
        SegmentationCell,
    }
}
