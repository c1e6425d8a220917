/*
 * Builds weightmap images from a segmentation bitmap and writes them into a YImage supplied by the
 * caller. The one-cell path binarizes the bitmap's back buffer into a 16-bit image. It passes a
 * copy through the ImageProcessor Threshold, NotImage and DistanceImage calls, converts the result
 * back to a float image and combines it with the binary image. The two-cell path binarizes into 8
 * bits, then runs Labeling and OuterLabeling into 16-bit images and combines both. Both paths
 * share one static ImageProcessor and dispose every intermediate they create, but not the output
 * image.
 */
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// Class TrainWeightmapLibrary.
    /// </summary>
    public static class TrainWeightmapLibrary
    {
        /// <summary>
        /// The image processor
        /// </summary>
        static ImageProcessor imageProcessor = new ImageProcessor();

        /// <summary>
        /// Creates the weightmap one cell disctance.
        /// </summary>
        /// <param name="segmentationImage">The segmentation image.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="wegImg">The weg image.</param>
        public static void CreateWeightmapFromOneCellDisctance(WriteableBitmap segmentationImage,
            int width, int height, YImage wegImg)
        {
            YImage image1;
            IImageData imgData1, imgData2, imgData3, imgData4;

            // Holds the binarized mask; its buffer is read again in the final weightmap step, so
            // it is disposed only at the end.
            image1 = new YImage(Image.ImageType.U16, width, height);
            // Source and destination strides are passed separately because the bitmap's row pitch
            // can differ from the YImage's.
            TrainImageLibrary.BinarizingU16(segmentationImage.BackBuffer, image1.ImageData,
                width, height, segmentationImage.BackBufferStride, image1.Stride, 1);

            var imgStk = new ImageStack();
            // A clone, not image1 itself, is added under key 1; the same key is read back from the
            // output stack below.
            imgStk.Add(1, image1.Clone() as YImage);

            imgData1 = imageProcessor.ConvertImageStackToIImageData(imgStk);

            // Each step's result is kept in its own variable so that all four can be disposed at
            // the end.
            imgData2 = imageProcessor.Threshold(imgData1, 100);

            imgData3 = imageProcessor.NotImage(imgData2);

            imgData4 = imageProcessor.DistanceImage(imgData3);

            ImageStack dstimgStk;

            // Converts back as F32, so the distance values come out as 32-bit floats.
            imageProcessor.ConvertIImageDataToImageStack(imgData4, Image.ImageType.F32,
                new System.Tuple<int, int, int>(1, 1, 1), null, out dstimgStk);

            var img2 = dstimgStk[1];

            // Combines the float distance image with the binarized mask into wegImg, each with its
            // own stride; wegImg belongs to the caller and is not disposed here.
            TrainImageLibrary.CreateWeightmapFromSingleCellDistance(img2.ImageData, image1.ImageData,
                wegImg.ImageData, width, height, img2.Stride, image1.Stride, wegImg.Stride);

            // Disposal comes only after the combine step, because both image1 and img2 are read
            // there.
            image1.Dispose();
            ((System.IDisposable)imgData1).Dispose();
            ((System.IDisposable)imgData2).Dispose();
            ((System.IDisposable)imgData3).Dispose();
            ((System.IDisposable)imgData4).Dispose();
            img2.Dispose();
        }

        /// <summary>
        /// Creates the weightmap two cell disctance.
        /// </summary>
        /// <param name="segmentationImage">The segmentation image.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="wegImg">The weg image.</param>
        private static void CreateWeightmapFromTwoCellDisctance(WriteableBitmap segmentationImage,
            int width, int height, YImage wegImg)
        {
            YImage image1, image2, image3;
            // The 8-bit image receives the binarized mask; the two 16-bit images receive the
            // Labeling and OuterLabeling outputs.
            image1 = new YImage(Image.ImageType.U8, width, height);
            image2 = new YImage(Image.ImageType.U16, width, height);
            image3 = new YImage(Image.ImageType.U16, width, height);

            // All three start zeroed, so any pixel the routines below leave unwritten reads as 0.
            image1.SetZero();
            image2.SetZero();
            image3.SetZero();

            var srcPtr = segmentationImage.BackBuffer;
            int stride1 = segmentationImage.BackBufferStride;
            TrainImageLibrary.Binarizing(srcPtr, image1.ImageData, width, height,
                stride1, image1.Stride, 1);

            // The value returned by Labeling is passed unchanged to the final combine call.
            var msgId = TrainImageLibrary.Labeling(image1.ImageData, image2.ImageData,
                width, height, image1.Stride, image2.Stride);

            TrainImageLibrary.OuterLabeling(image2.ImageData, image3.ImageData, width,
                height, image2.Stride, image3.Stride);

            // wegImg is written here but, like the one-cell path, left for the caller to dispose.
            TrainImageLibrary.CreateWeightmapFromTwoCellDistance(image2.ImageData, image3.ImageData,
                wegImg.ImageData, width, height, image2.Stride, image3.Stride,
                wegImg.Stride, msgId);

            image1.Dispose();
            image2.Dispose();
            image3.Dispose();
        }
    }
}
