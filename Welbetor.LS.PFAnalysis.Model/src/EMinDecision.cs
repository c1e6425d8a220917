namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// OrMore means the value may equal the minimum; GreaterThan excludes the minimum.
    /// </summary>
    public enum EMinDecision
    {
        /// <summary>
        /// 以上(Greater than or equal)
        /// </summary>
        OrMore,
        /// <summary>
        /// 超過(Greater than)
        /// </summary>
        GreaterThan
    }
}
