namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Event to notify that compareViewSyncVisibility is changed.
    /// </summary>
    public  class CompareViewSyncVisibilityChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        public bool Value { get; set; }
    }
}
