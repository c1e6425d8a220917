namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Message indicating volume data for a channel (3D Image) is generated
    /// </summary>
    public class ChannelVolumeDataGenerated
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public VTKVolumeData Value { get; set; }
    }
}
