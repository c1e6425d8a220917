namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Tracking Chart Mode
    /// </summary>
    public enum ETrakingChartMode
    {
        /// <summary>
        /// Scatter mode
        /// </summary>
        Scatter = 1,

        /// <summary>
        /// Histogram mode
        /// </summary>
        Histogram = 2,
    }

    /// <summary>
    /// Tracking stats Chart Mode
    /// </summary>
    public enum ETrackingStatsChartMode
    {
        /// <summary>
        /// Scatter mode
        /// </summary>
        Scatter        = 1,

        /// <summary>
        /// Dose mode
        /// </summary>
        Dose           = 22,

        /// <summary>
        /// Heat map mode
        /// </summary>
        HeatMap        = 23,

        
        /// <summary>
        /// Bar mode
        /// </summary>
        Bar            = 24        
    }
}
