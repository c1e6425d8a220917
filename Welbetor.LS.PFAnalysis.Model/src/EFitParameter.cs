namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Implicit values are LogisticsRegression 0 and LinearFunction 1.
    /// </summary>
    public enum EFitParameter
    {
        /// <summary>
        /// ロジスティック
        /// </summary>
        LogisticsRegression,
        /// <summary>
        /// 線形
        /// </summary>
        LinearFunction   
    }
}
