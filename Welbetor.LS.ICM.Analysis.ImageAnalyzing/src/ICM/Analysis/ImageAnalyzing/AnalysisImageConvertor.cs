/*
 * Turns an image stack, passed in as an untyped object, into IImageData by handing it to the
 * analyzer's image processor and choosing one of four conversions: plain, MIP, sum or center. No
 * method here reads imageInfo.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.ImageLib.Images;
using ImageStack = Welbetor.LS.ICM.Models.ModelData.Primitive.ImageStack<Welbetor.LS.ICM.ImageLib.Images.YCVImage>;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing {
    public class AnalysisImageConvertor : IAnalysisImageConvertor {

        /// <summary>
        /// Does no work of its own and forwards to ConvertImage, so both methods return the same
        /// result.
        /// </summary>
        public IImageData CorrectImage(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo) {
            return ConvertImage(imageAnalyzer, sourceImage, imageInfo);
        }

        public IImageData CorrectImageMIP(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo) {
            // The as-cast gives null instead of throwing when sourceImage is not an ImageStack of
            // YCVImage, and that null is passed to the processor.
            return imageAnalyzer.ImageProcessor.ConvertYCVImageToIImageDataMIP(sourceImage as ImageStack);
        }

        public IImageData CorrectImageSum(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo) {
            return imageAnalyzer.ImageProcessor.ConvertYCVImageToIImageDataSum(sourceImage as ImageStack);
        }

        public IImageData CorrectImageCenter(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo) {
            return imageAnalyzer.ImageProcessor.ConvertYCVImageToIImageDataCenter(sourceImage as ImageStack);
        }

        public IImageData ConvertImage(ImageAnalyzingMethods imageAnalyzer, object sourceImage, SourceImageInfo imageInfo) {
            return imageAnalyzer.ImageProcessor.ConvertYCVImageToIImageData(sourceImage as ImageStack);
        }
    }
}
