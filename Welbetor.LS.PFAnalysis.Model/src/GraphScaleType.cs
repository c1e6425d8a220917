namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 線形 or 対数
    /// </summary>
    public enum GraphScaleType
    {
        /// <summary>
        /// Implicit values are Linear 0 and Logarithmic 1.
        /// </summary>
        Linear,
        Logarithmic,
    }
}
