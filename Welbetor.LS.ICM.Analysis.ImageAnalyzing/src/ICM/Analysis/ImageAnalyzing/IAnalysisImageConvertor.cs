/*
 * Converts a source image object into IImageData, using the analyzer and source image settings;
 * ImageConvertAction calls it.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public interface IAnalysisImageConvertor
    {
        IImageData ConvertImage(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo);
    }
}
