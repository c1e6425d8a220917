namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Event to notify the change in opacity for the mixed volume
    /// </summary>
    public class ChangeInOpacityForMixedVolume
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value { get; set; }            
    }
}
