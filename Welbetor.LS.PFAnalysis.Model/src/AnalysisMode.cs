namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析モード：自動、マニュアル
    /// </summary>
    public enum AnalysisMode
    {
        /// <summary>
        /// Implicit values are Auto 0 and Manual 1.
        /// </summary>
        Auto,
        Manual,
        /// <summary>
        /// No mode given (status change events).
        /// </summary>
        Null = -1
    }
}
