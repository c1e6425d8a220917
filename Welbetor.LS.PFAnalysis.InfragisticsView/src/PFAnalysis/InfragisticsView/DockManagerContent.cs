/*
 * Names eleven dock contents with fixed values 0 through 10, so casts to and from int keep each
 * mapping.
 */
namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public enum DockManagerContent
    {
        Image = 0,
        ThumbnailImage = 1,
        CellInformation = 2,
        CellChart = 3,
        StatsChart = 4,
        TrackingChart = 5,
        TrackingStatsChart = 6,
        Log = 7,
        Property = 8,
        Navigation = 9,
        Image3D = 10,
    }
}
