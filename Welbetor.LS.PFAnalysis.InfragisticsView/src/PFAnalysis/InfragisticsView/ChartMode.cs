namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Chart Mode
    /// </summary>
    public enum EChartMode
    {
        /// <summary>
        /// The Object Mode.
        /// </summary>
        Object,

        /// <summary>
        /// The Stats Mode.
        /// </summary>
        Stats,

        /// <summary>
        /// The Tracking Mode.
        /// </summary>
        Tracking,

        /// <summary>
        /// The Tracking Stats Mode.
        /// </summary>
        TrackingStats,

        /// <summary>
        /// Tracking-stats charts stacked vertically (MultiTrackingStatsChartViewModel).
        /// </summary>
        MultiVertical = 5
    }

    /// <summary>
    /// Chart Context Menu Mode
    /// </summary>
    public enum EChartContextMenuMode
    {
        /// <summary>
        /// The Object Mode.
        /// </summary>
        Object,

        /// <summary>
        /// The Stats Mode.
        /// </summary>
        Stats,

        /// <summary>
        /// The Tracking Mode.
        /// </summary>
        Tracking,

        /// <summary>
        /// The Tracking Stats Mode.
        /// </summary>
        TrackingStats,
        
        /// <summary>
        /// The Gate Mode.
        /// </summary>
        Gate,

        /// <summary>
        /// The Cell Info Mode.
        /// </summary>
        CellInfo,

        ChartFilter,
    }
}
