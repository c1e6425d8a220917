/*
 * Lists the volume display types, from Invalid first to All last.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public enum VolumeDisplayTypes
    {
        Invalid,
        MIP,
        Lebelled,
        MIXED,
        All

    }
}
