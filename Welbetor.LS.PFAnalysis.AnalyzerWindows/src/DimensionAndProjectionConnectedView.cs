namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// class for dimension and projection connected view
    /// </summary>
    public class DimensionAndProjectionConnectedView
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        public bool Value { get; set; }
    }
}
