// Stand-in for the tip-rack image analyser library (Welbetor.LS.ICM.Analysis.TipImageAnalyzer):
// the result and display kinds that the engineering tool's tip-rack panel names.
namespace Welbetor.LS.ICM.Analysis.TipImageAnalyzer
{
    /// <summary>
    /// What a tip-rack analysis shows of the image: the image itself, the grid of tip positions or
    /// the rack cover.
    /// </summary>
    public enum ShowedKind
    {
        Original,
        Grids,
        Cover,
    }

    public enum TipDetectionResult
    {
        Unknown,
        ImageSizeError,
    }

    public enum BufferDetectionResult
    {
        Unknown,
        ImageSizeError,
    }
}
