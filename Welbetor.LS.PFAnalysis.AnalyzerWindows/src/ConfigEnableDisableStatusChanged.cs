namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Message channel for ConfigWindow
    /// </summary>
    public class ConfigEnableDisableStatusChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether to enable / disable config tab. 
        /// 1 - True - Enabled, 2- False - Disabled
        /// </summary>
        public bool Value { get; set; }
    }
}
