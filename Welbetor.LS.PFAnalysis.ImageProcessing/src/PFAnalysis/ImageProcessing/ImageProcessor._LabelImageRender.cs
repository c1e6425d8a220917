using OpenCvSharp;
using OpenCvSharp.Blob;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Writes the label map of blobs into dst, one 32-bit unsigned label per pixel (0 for
        /// background), as the callers read it back through uint pointers. dst is a one-channel
        /// 32-bit image of the labelled image's size.
        /// </summary>
        private static unsafe void LabelImageRender(CvBlobs blobs, IplImage dst)
        {
            int[,] labels = blobs.Labels;
            int width = dst.Width;
            int height = dst.Height;
            int widthStep = dst.WidthStep;
            byte* row = dst.ImageDataPtr;
            for (int y = 0; y < height; y++)
            {
                uint* p = (uint*)row;
                for (int x = 0; x < width; x++)
                {
                    p[x] = (uint)labels[y, x];
                }
                row += widthStep;
            }
        }
    }
}
