namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Category of the graph drawing
    /// </summary>
    public enum ECellChartCategory
    {
        /// <summary>
        /// Bar Chart
        /// </summary>
        BarChart,

        /// <summary>
        /// Stacked Bar Chart
        /// </summary>
        StackedBarChart,

        /// <summary>
        /// Line Chart
        /// </summary>
        LineChart,

        /// <summary>
        /// Stacked Line Chart
        /// </summary>
        StackedLineChart
    };

    /// <summary>
    /// Values are implicit and follow declaration order, so inserting or reordering members
    /// renumbers every member after it.
    /// </summary>
    public enum EChartTableElement
    {
        /// <summary>
        /// Unknown comes first, so it is the zero value and the default for any unset field of this
        /// type.
        /// </summary>
        Unknown,
        Dose,
        Series,
        WellRow,
        WellCol,
        Wells,
        Time,
        Gate,
        Z,
        F,
        TrackingNumber,
        Compound
    };

}
