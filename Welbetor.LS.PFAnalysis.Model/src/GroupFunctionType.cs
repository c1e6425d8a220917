namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// グループ化した特徴量の集計方法
    /// </summary>
    public enum GroupFunctionType
    {
        /// <summary>
        /// 平均
        /// </summary>
        Average,
        /// <summary>
        /// 中央値
        /// </summary>
        Median,
        /// <summary>
        /// SD
        /// </summary>
        StandardDeviation,
        /// <summary>
        /// カウント
        /// </summary>
        Count,
        /// <summary>
        /// 合計
        /// </summary>
        Total,
        /// <summary>
        /// 最小
        /// </summary>
        Min,
        /// <summary>
        /// 最大
        /// </summary>
        Max,
        Region,
        Plus,
        CountNotNull,
    }
}
