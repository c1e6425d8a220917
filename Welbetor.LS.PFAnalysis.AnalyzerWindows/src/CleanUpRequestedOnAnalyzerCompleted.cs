namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Message indicating the request to clean up the screen on completion of the analyzer.
    /// </summary>
    internal class CleanUpRequestedOnAnalyzerCompleted
    {
        /// <summary>
        /// Gets a value indicating whether this instance is clean up.
        /// If true, the window will be cleaned up.
        /// If false, the window will not be cleaned up.
        /// </summary>
        public bool Value { get; internal set; }
    }
}
