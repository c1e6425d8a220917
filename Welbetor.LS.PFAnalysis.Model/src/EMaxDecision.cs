namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Below means the value may equal the maximum; Lessthan excludes the maximum.
    /// </summary>
    public enum EMaxDecision
    {
        /// <summary>
        /// 以下(Less than or equal)
        /// </summary>
        Below,
        /// <summary>
        /// 未満(Less than)
        /// </summary>
        Lessthan
    }
}
