/*
 * Lists the kinds of volume creator: MIP, ray cast, labelled, and two mixed kinds.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public enum VolumeCreatorType
    {
        Mip,
        RayCast,
        Labelled,
        MixedRayCastLabelled,
        MixedMipLabelled,
    }
}
