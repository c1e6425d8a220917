/*
 * Defines one contract that turns an untyped source image, plus its info, into IImageData.
 */
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public interface IAnalysisImageConvertor
    {
        IImageData ConvertImage(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo);
    }
}
