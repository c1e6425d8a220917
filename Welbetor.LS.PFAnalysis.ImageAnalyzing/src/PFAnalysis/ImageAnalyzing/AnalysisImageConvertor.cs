/*
 * Provides an IAnalysisImageConvertor whose conversion ignores the analyzer, source image and
 * image info it is given, and builds no image data.
 */
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Implements IAnalysisImageConvertor; ConvertImage here always returns null.
    /// </summary>
    public class AnalysisImageConvertor : IAnalysisImageConvertor
    {
        public IImageData ConvertImage(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo)
        {
            // Callers get null for every input, so any code using the result must test for null
            // before reading it.
            return null;
        }
    }
}
