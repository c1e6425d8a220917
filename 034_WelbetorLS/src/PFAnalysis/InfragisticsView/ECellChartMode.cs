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
        Time = 21,
        /// <summary>
        /// Scatter mode as the gate chart window names it (AnalyzerWindows AssembleGateViewModel)
        /// </summary>
        ScatterPlot = Scatter,
        /// <summary>
        /// The gate-edit window's chart setting (AnalyzerWindows EditGateViewModel), from which the gate charts are cloned
        /// as scatter or histogram; a scatter chart until then, as the gate chart window opens one by default
        /// </summary>
        Thumbnail = Scatter
    }
}
