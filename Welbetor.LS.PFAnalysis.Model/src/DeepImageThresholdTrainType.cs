namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ディープラーニング画期的指定教師：Transformの画像二値化の教師データの列挙型
    /// </summary>
    public enum DeepImageThresholdTrainType
    {
        /// <summary>
        /// 細胞／投与量
        /// </summary>
        Dose,
        /// <summary>
        /// 細胞／時間点
        /// </summary>
        TimePoint,
        /// <summary>
        /// 細胞／時間系列／投与量／
        /// </summary>
        DoseOnTimePointSeries,
    }
}
