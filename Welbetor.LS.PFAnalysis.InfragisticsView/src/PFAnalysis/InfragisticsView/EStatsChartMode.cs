namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Stats Chart Mode
    /// </summary>
    public enum EStatsChartMode
    {
        /// <summary>
        /// Time mode
        /// </summary>
        Time = 21,

        /// <summary>
        /// Dose mode
        /// </summary>
        Dose = 22,

        /// <summary>
        /// Heat map mode
        /// </summary>
        HeatMap = 23,

        /// <summary>
        /// Scatter mode
        /// </summary>
        Scatter = 1,

        /// <summary>
        /// Bar mode
        /// </summary>
        Bar = 24

    }

}
