// Chart types that the chart view models compare with their int ChartType; no part holds them. Their values are the
// chart type numbers the same code uses elsewhere (ECellChartMode, EStatsChartMode and the checks on ChartType).
namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Scatter chart types: Line is the planar scatter (1; a line when the table holds time), XVsTimeLogPlot the
    /// time line (21), LogLog the dose line (22).
    /// </summary>
    public enum EScatterChartType
    {
        Line = 1,
        XVsTimeLogPlot = 21,
        LogLog = 22,
    }

    /// <summary>
    /// Stats chart types drawn as spectra: the time line (21) and the heat map (23).
    /// </summary>
    public enum ESpectrumChartType
    {
        Line = 21,
        HeatMap = 23,
    }

    /// <summary>
    /// Chart type numbers that the save commands check ChartType against: the heat map (23; EStatsChartMode.HeatMap) and
    /// the two charts whose averages get fitted curves (21 and 22; SetCurveFitData).
    /// </summary>
    public static class ChartTypes
    {
        public const int HeatMap = 23;
        public const int FitChart = 22;
        public const int PlotFitChart = 21;
    }
}
