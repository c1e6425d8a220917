/*
 * Converts single-channel 32-bit float images into OpenCV IplImages, and renders a float IplImage
 * as a palette-indexed WPF bitmap. AreaFinderPreview uses both. It copies each input into an
 * IplImage, runs AreaFinder.Classify into matching float outputs and releases the inputs. It then
 * turns each output into a frozen bitmap and releases that output. Initialize must be called
 * before PreviewAreaFinder, so the finder gets its parameters.
 */
using System.Collections.Generic;
using System.Windows;
using Welbetor.LS.PFAnalysis.Image;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using OpenCvSharp.Blob;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public static class ImageConverter
    {
        /// <summary>
        /// Each row is read as floats, and only the first Width values are copied. The source
        /// Stride and the destination WidthStep advance separately because their row padding can
        /// differ. The source must hold one 32-bit float per pixel. The caller owns the returned
        /// image and must release it with Cv.ReleaseImage.
        /// </summary>
        public static unsafe IplImage ConvertFromIImageToIplImage(IImage src)
        {
            IplImage ipldst = new IplImage(src.Width, src.Height, BitDepth.F32, 1);
            byte* psrc = (byte*)src.ImageData.ToPointer();
            byte* pdst = (byte*)ipldst.ImageData.ToPointer();
            int srcOffsetValue = src.Stride;
            int dstOffset = ipldst.WidthStep;

            for (int h = 0; h < src.Height; h++)
            {
                float* pifsrc = (float*)psrc;
                float* pifdst = (float*)pdst;

                for (int w = 0; w < src.Width; w++)
                {
                    pifdst[w] = pifsrc[w];
                }
                psrc += srcOffsetValue;
                pdst += dstOffset;
            }
            return ipldst;
        }

        /// <summary>
        /// Each float pixel becomes a palette index by truncation toward zero. For example, 3.7
        /// gives index 3, while 300 or -1 fall outside 0..255 and give index 0. Indexed8 uses one
        /// byte per pixel, so pdst[w] is column w of the current row.
        /// </summary>
        public unsafe static BitmapSource ConvertFromIplImageToGrayScaleBitmap(IplImage src, List<Color> colors)
        {
            BitmapPalette gradation = new BitmapPalette(colors);
            WriteableBitmap bitmap = new WriteableBitmap(src.Width, src.Height, 96, 96, System.Windows.Media.PixelFormats.Indexed8, gradation);
            bitmap.Lock();
            byte* psrc = (byte*)src.ImageData.ToPointer();
            byte* pdst = (byte*)bitmap.BackBuffer.ToPointer();
            int srcOffsetValue = src.WidthStep;
            int dstOffset = bitmap.BackBufferStride;

            for (int h = 0; h < src.Height; h++)
            {
                float* pifsrc = (float*)psrc;
                for (int w = 0; w < src.Width; w++)
                {
                    float value = pifsrc[w];
                    if (value > 255 || value < 0)
                    {
                        value = 0;
                    }

                    pdst[w] = (byte)(value);
                }

                psrc += srcOffsetValue;
                pdst += dstOffset;
            }
            // The whole image is marked dirty before Unlock. Freeze then makes the bitmap
            // immutable, so it can be handed to another thread.
            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            bitmap.Unlock();
            bitmap.Freeze();
            return bitmap;
        }

    }

    public class AreaFinderPreview
    {
        protected AreaFinderParam areaFinderParam;

        public AreaFinderParam AreaFinderParam
        {
            get { return areaFinderParam; }
        }

        public AreaFinderPreview()
        {
        }

        public void Initialize(AreaFinderParam param)
        {
            this.areaFinderParam = param;
        }

        public List<BitmapSource> PreviewAreaFinder(List<IImage> imgs, List<Color> colors)
        {
            #region 領域を再検索する
            List<IplImage> srcIplImage = new List<IplImage>();
            List<IplImage> dstIplImage = new List<IplImage>();
            foreach (var img in imgs)
            {
                IplImage oriIpl = ImageConverter.ConvertFromIImageToIplImage(img);
                srcIplImage.Add(oriIpl);
                IplImage dstIpl = new IplImage(img.Width, img.Height, BitDepth.F32, 1);
                dstIplImage.Add(dstIpl);
            }

            AreaFinder areaFinder = new AreaFinder(areaFinderParam);
            // The stop callback always returns false, so this preview run cannot be aborted. The
            // outputs keep the same order as imgs.
            areaFinder.Classify(srcIplImage, dstIplImage, -1, () => { return false; });
            foreach (var oriIpl in srcIplImage)
            {
                Cv.ReleaseImage(oriIpl);
            }
            #endregion

            #region BitmapSourceに変換する
            List<BitmapSource> dstBitmaps = new List<BitmapSource>();
            foreach (var dstIpl in dstIplImage)
            {
                dstBitmaps.Add(ImageConverter.ConvertFromIplImageToGrayScaleBitmap(dstIpl, colors));
            }
            foreach (var dstIpl in dstIplImage)
            {
                Cv.ReleaseImage(dstIpl);
            }
            #endregion

            return dstBitmaps;
        }
    }
}
