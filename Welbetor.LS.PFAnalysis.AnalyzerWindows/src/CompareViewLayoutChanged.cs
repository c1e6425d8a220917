namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// message channel for switching between layouts
    /// </summary>
    internal class CompareViewLayoutChanged
    {
        /// <summary>
        /// Gets or sets the index
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index { get; set; }
    }
}
