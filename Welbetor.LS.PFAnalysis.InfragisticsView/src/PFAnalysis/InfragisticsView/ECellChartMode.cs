namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Mode 
    /// </summary>
    public enum ECellChartMode
    {
        /// <summary>
        /// Scatter mode 
        /// </summary>
        Scatter = 1,
        /// <summary>
        /// Histogram mode 
        /// </summary>
        Histogram = 2,
        /// <summary>
        /// Pie mode 
        /// </summary>
        Pie = 3,
        /// <summary>
        /// Time mode 
        /// </summary>
        Time = 21
    }
}
