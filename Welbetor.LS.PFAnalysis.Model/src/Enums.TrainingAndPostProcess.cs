/*
 * Two enums, one naming the source formats of training images and one holding the single
 * post-processing kind.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum TrainImageSourceType
    {
        U8,
        U16,
        F32,
        Color,
        TiffGray16,
        TiffGray8,
        TiffRGB24,
    }

    public enum PostProcessType
    {
        OutputFeature,
    }
}
