namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>Event when Axis is enabled
    /// </summary>
    public class AxisEnabledEvent
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is axis enabled.
        /// </summary>
        public bool Value { get; set; }
    }
}
