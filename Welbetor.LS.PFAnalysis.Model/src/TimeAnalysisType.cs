/*
 * Seven time-analysis modes numbered 0 to 6, with TimeIndependent as the default value.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum TimeAnalysisType
    {
        TimeIndependent,
        TimeInSameRegion,
        ObjectRegionTracking,
        TimeOrTimelapse,
        Tracking,
        Time,
        All,
    }
}
