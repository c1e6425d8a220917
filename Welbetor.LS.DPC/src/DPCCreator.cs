/*
 * Produces a differential phase-contrast style float image from 16-bit intensity data. Either a
 * focus stack goes through AllInFocusCreator, or two images are subtracted directly, giving a
 * float image of intensity differences. CreateDPCImageBase then mirrors it into a 2w×2h image,
 * multiplies its spectrum by a T or S type filter in TIEFilter, and copies the top-left
 * width×height region into the caller's float buffer. Each IplImage created along the main path is
 * released by the method that got it. Separate public helpers compute an RMS brightness, pick a
 * contrast limit from mean and standard deviation, and map a float image onto an 8- to 16-bit
 * ushort range.
 */
using OpenCvSharp;
using System;
using System.Linq;

namespace Welbetor.LS.DPC
{
    /// <summary>
    /// DPC 用のクラス
    /// </summary>
    public class DPCCreator
    {
        #region CreateDPCImage

        /// <summary>
        /// DPCを生成する
        /// </summary>
        /// <param name="srcArray">ハイト画像配列</param>
        /// <param name="dst">出力画像</param>
        /// <param name="width">入力画像の横幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="strideIn">入力画像の幅（バイト単位）</param>
        /// <param name="strideOut">出力画像の幅（バイト単位）</param>
        /// <param name="filter">フィルタタイプ</param>
        /// <param name="alpha">Alpha</param>
        /// <param name="normalizeEnergy">正規化の目標輝度値</param>
        /// <param name="gridSize">グリッドサイズ</param>
        /// <param name="zStep">Zサンプリング幅</param>
        public static unsafe void CreateDPCImage(IntPtr[] srcArray, IntPtr dst, int width, int height, int strideIn, int strideOut, FilterType filter, float alpha
            , double normalizeEnergy, int gridSize, int zStep
            )
        {
            // Passes beta 10, which only filter S reads; there it sets the frequency radius below
            // which the filter becomes a linear ramp.
            CreateDPCImage(srcArray, dst, width, height, strideIn, strideOut, filter, alpha
            , 10, normalizeEnergy, gridSize, zStep
            );
        }

        /// <summary>
        /// DPCを生成する
        /// </summary>
        /// <param name="srcArray">ハイト画像配列</param>
        /// <param name="dst">出力画像</param>
        /// <param name="width">入力画像の横幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="strideIn">入力画像の幅（バイト単位）</param>
        /// <param name="strideOut">出力画像の幅（バイト単位）</param>
        /// <param name="filter">フィルタタイプ</param>
        /// <param name="alpha">Alpha</param>
        /// <param name="beta">Beta</param>
        /// <param name="normalizeEnergy">正規化の目標輝度値</param>
        /// <param name="gridSize">グリッドサイズ</param>
        /// <param name="zStep">Zサンプリング幅</param>
        public static unsafe void CreateDPCImage(IntPtr[] srcArray, IntPtr dst, int width, int height, int strideIn, int strideOut, FilterType filter, float alpha, float beta
            , double normalizeEnergy, int gridSize, int zStep
            )
        {
            // Arguments are checked before any pointer is read. Buffers are addressed only through
            // width, height and the strides, so the stride checks ensure each row holds at least
            // width ushorts in and width floats out.
            for (var i = 0; i < srcArray.Count(); i++)
            {
                if (srcArray[i] == IntPtr.Zero)
                {
                    throw new ArgumentException("srcArray[" + i + "] is null.");
                }
            }
            if (dst == IntPtr.Zero)
            {
                throw new ArgumentException("dst is null.");
            }
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("width or height is out of range.");
            }
            if (strideIn < width * 2)
            {
                throw new ArgumentException("strideIn is out of range.");
            }
            if (strideOut < width * 4)
            {
                throw new ArgumentException("strideOut is out of range.");
            }
            // alpha is an exponent: the filters use 10^alpha, so the allowed range 2.5 to 8 gives
            // a regularizing constant of about 316 up to 1e8.
            if (alpha < 2.5 || 8 < alpha)
            {
                throw new ArgumentException("alpha is out of range.");
            }
            if (normalizeEnergy < 1)
            {
                throw new ArgumentException("normalizeEnergy is out of range.");
            }
            // A tile must be at least 10 pixels and smaller than the shorter side. The edge-tile
            // code in GridCalculator needs grid <= height.
            if (gridSize < 10 || gridSize > Math.Min(width, height) - 1)
            {
                throw new ArgumentException("gridSize is out of range.");
            }
            // zStep becomes the distance between the two slices of every compared pair, so the
            // stack needs at least zStep+1 slices.
            if (zStep < 1 || zStep > srcArray.Count() - 1)
            {
                throw new ArgumentException("zRange is out of range.");
            }

            IplImage dIdz;
            try
            {
                // On failure a garbage collection runs and the same exception is rethrown with its
                // stack intact; dIdz is never assigned in that case.
                dIdz = AllInFocusCreator.CreateAllInFocusImage(srcArray, width, height, strideIn, normalizeEnergy, zStep, gridSize);
            }
            catch (AccessViolationException)
            {
                GC.Collect();
                throw;
            }
            catch (Exception)
            {
                GC.Collect();
                throw;
            }
            // dIdz is only read by the base call and is released right after it.
            CreateDPCImageBase(dIdz, dst, width, height, strideOut, filter, alpha, beta);

            Cv.ReleaseImage(dIdz);
        }

        /// <summary>
        /// DPCを生成する
        /// </summary>
        /// <param name="src1">入力画像1</param>
        /// <param name="src2">入力画像2</param>
        /// <param name="dst">出力画像</param>
        /// <param name="width">入力画像の横幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="strideIn">入力画像の幅（バイト単位）</param>
        /// <param name="strideOut">出力画像の幅（バイト単位）</param>
        /// <param name="filter">フィルタタイプ</param>
        /// <param name="alpha">Alpha</param>
        public static unsafe void CreateDPCImage(IntPtr src1, IntPtr src2, IntPtr dst, int width, int height, int strideIn, int strideOut, FilterType filter, float alpha)
        {
            // Passes beta 10, as the stack overload does; only filter S uses it.
            CreateDPCImage(src1, src2, dst, width, height, strideIn, strideOut, filter, alpha, 10);
        }

        /// <summary>
        /// DPCを生成する
        /// </summary>
        /// <param name="src1">入力画像1</param>
        /// <param name="src2">入力画像2</param>
        /// <param name="dst">出力画像</param>
        /// <param name="width">入力画像の横幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="strideIn">入力画像の幅（バイト単位）</param>
        /// <param name="strideOut">出力画像の幅（バイト単位）</param>
        /// <param name="filter">フィルタタイプ</param>
        /// <param name="alpha">Alpha</param>
        /// <param name="beta">Beta</param>
        public static unsafe void CreateDPCImage(IntPtr src1, IntPtr src2, IntPtr dst, int width, int height, int strideIn, int strideOut, FilterType filter, float alpha, float beta)
        {
            // Same checks as the stack overload, minus normalization, grid size and zStep, since
            // no slice selection happens on this path.
            if (src1 == IntPtr.Zero)
            {
                throw new ArgumentException("src1 is null.");
            }
            if (src2 == IntPtr.Zero)
            {
                throw new ArgumentException("src2 is null.");
            }
            if (dst == IntPtr.Zero)
            {
                throw new ArgumentException("dst is null.");
            }
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("width or height is out of range.");
            }
            if (strideIn < width * 2)
            {
                throw new ArgumentException("strideIn is out of range.");
            }
            if (strideOut < width * 4)
            {
                throw new ArgumentException("strideOut is out of range.");
            }
            if (alpha < 2.5 || 8 < alpha)
            {
                throw new ArgumentException("alpha is out of range.");
            }

            IplImage dIdz;
            try
            {
                // dIdz = src1 - src2 per pixel, with both images read using strideIn and no
                // brightness normalization.
                dIdz = SubImageAndConvert(src1, src2, width, height, strideIn);
            }
            catch (AccessViolationException)
            {
                GC.Collect();
                throw;
            }
            catch (Exception)
            {
                GC.Collect();
                throw;
            }
            CreateDPCImageBase(dIdz, dst, width, height, strideOut, filter, alpha, beta);

            Cv.ReleaseImage(dIdz);
        }

        #endregion CreateDPCImage

        #region CreateDPCImageBase

        /// <summary>
        /// DPCを生成する
        /// </summary>
        static void CreateDPCImageBase(IplImage dIdz, IntPtr dst, int width, int height, int strideOut, FilterType filter, float alpha, float beta)
        {
            // Access violations, OpenCV and OpenCvSharp exceptions and any other exception are all
            // handled the same way: a collection, then a rethrow of the original.
            try
            {
                // IDPC is twice the input size in each direction. Only its top-left width×height
                // region is copied to dst, so the mirrored quadrants are discarded.
                IplImage IDPC = DPC_TIEFilter_Even_NoCliping(dIdz, alpha, beta, filter);
                ConvertFloatIplImageToFloatPointer(IDPC, width, height, strideOut, dst);
                Cv.ReleaseImage(IDPC);
            }
            catch (AccessViolationException)
            {
                GC.Collect();
                throw;
            }
            catch (OpenCVException)
            {
                GC.Collect();
                throw;
            }
            catch (OpenCvSharpException)
            {
                GC.Collect();
                throw;
            }
            catch (Exception)
            {
                GC.Collect();
                throw;
            }
        }

        #endregion CreateDPCImageBase

        #region CalcNormaizeEnergy

        /// <summary>
        /// 規格化パワーを計算する
        /// </summary>
        /// <param name="src">Ushort入力画像</param>
        /// <param name="width">入力画像の幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="strideIn">入力画像のスライド（バイト単位）</param>
        /// <returns>規格化パワー</returns>
        public static unsafe double CalcNormaizeEnergy(IntPtr src, int width, int height, int strideIn)
        {
            if (src == IntPtr.Zero)
            {
                throw new ArgumentException("src is null.");
            }
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("width or height is out of range.");
            }
            if (strideIn < width * 2)
            {
                throw new ArgumentException("strideIn is out of range.");
            }
            try
            {
                // Returns sqrt(sum of squares / pixel count). This is the same kind of value
                // CreateDPCImage takes as normalizeEnergy, which squares it and multiplies by the
                // pixel count to compare with a slice's sum of squares.
                return NormalizeCalculator.CalcNormalizeEnergyOfPixel((ushort*)src, width, height, strideIn);
            }
            catch (AccessViolationException)
            {
                throw;
            }
        }

        #endregion CalcNormaizeEnergy

        #region ConvertImageFolatToUshort

        /// <summary>
        /// Float画像をUShort画像に変換する
        /// </summary>
        /// <param name="src">float入力画像</param>
        /// <param name="dst">ushot出力画像</param>
        /// <param name="width">入力画像の幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="strideIn">入力画像のストライド（バイト単位）</param>
        /// <param name="strideOut">出力画像のストライド（バイト単位）</param>
        /// <param name="contrastAbsValue">Contrast</param>
        /// <param name="scale">Scale</param>
        public static unsafe void ConvertImageFolatToUshort(IntPtr src, IntPtr dst, int width, int height, int strideIn, int strideOut, float contrastAbsValue, int scale)
        {
            if (src == IntPtr.Zero)
            {
                throw new ArgumentException("src is null.");
            }
            if (dst == IntPtr.Zero)
            {
                throw new ArgumentException("dst is null.");
            }
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("width or height is out of range.");
            }
            if (strideIn < width * 4)
            {
                throw new ArgumentException("strideIn is out of range.");
            }
            if (strideOut < width * 2)
            {
                throw new ArgumentException("strideOut is out of range.");
            }
            if (contrastAbsValue <= 0)
            {
                throw new ArgumentException("contrastAbsValue is out of range.");
            }
            if (!(8 <= scale && scale <= 16))
            {
                throw new ArgumentException("scale is out of range.");
            }
            try
            {
                // Top code for the chosen bit depth; scale 12 gives 4095.
                var maxColor = (ushort)(Math.Pow(2, scale) - 1);
                var contrast = contrastAbsValue * 2.0f;

                var srcStridePtr = (byte*)src.ToPointer();
                var dstStridePtr = (byte*)dst.ToPointer();
                for (var iy = 0; iy < height; iy++)
                {
                    var srcPtr = (float*)srcStridePtr;
                    var dstPtr = (ushort*)dstStridePtr;
                    for (var ix = 0; ix < width; ix++)
                    {
                        // Linear map of [-c, c] onto [0, maxColor], with values outside clamped.
                        // With c = 100 and scale 12, input 0 gives 100/200*4095 = 2047.5,
                        // truncated to 2047; input -150 gives 0 and 150 gives 4095.
                        if (*srcPtr < -contrastAbsValue)
                        {
                            *dstPtr = 0;
                        }
                        else if (*srcPtr > contrastAbsValue)
                        {
                            *dstPtr = maxColor;
                        }
                        else
                        {
                            *dstPtr = ((ushort)(((*srcPtr) + contrastAbsValue) / contrast * maxColor));
                        }
                        srcPtr++;
                        dstPtr++;
                    }
                    // Rows advance by byte strides so padded buffers work, while the pointers
                    // within a row step one element at a time.
                    srcStridePtr += strideIn;
                    dstStridePtr += strideOut;
                }
            }
            catch (AccessViolationException)
            {
                throw;
            }
        }

        #endregion ConvertImageFolatToUshort

        #region GetDefaultContrastAbsValue

        /// <summary>
        /// Contrast算出　入力float画像の平均と標準偏差を使って、K値を算出する
        /// </summary>
        /// <param name="src">ushortの入力画像</param>
        /// <param name="width">入力画像の幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="stride">入力画像のストライド（バイト単位）</param>
        /// <param name="average">入力画像の平均値</param>
        /// <param name="sd">入力画像の標準偏差</param>
        /// <returns>Contract値</returns>
        public static float GetDefaultContrastAbsValue(IntPtr src, int width, int height, int stride, out double average, out double sd)
        {
            // Uses ratio 5, so the limit is |mean| plus five standard deviations.
            return GetDefaultContrastAbsValue(src, width, height, stride, 5, out average, out sd);
        }

        /// <summary>
        /// Contrast算出　入力float画像の平均と標準偏差を使って、K値を算出する
        /// </summary>
        /// <param name="src">ushortの入力画像</param>
        /// <param name="width">入力画像の幅</param>
        /// <param name="height">入力画像の高さ</param>
        /// <param name="stride">入力画像のストライド（バイト単位）</param>
        /// <param name="ratio">Contractの算出比率</param>
        /// <param name="average">入力画像の平均値</param>
        /// <param name="sd">入力画像の標準偏差</param>
        /// <returns>Contract値</returns>
        public static unsafe float GetDefaultContrastAbsValue(IntPtr src, int width, int height, int stride, double ratio, out double average, out double sd)
        {
            if (src == IntPtr.Zero)
            {
                throw new ArgumentException("src is null.");
            }
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("width and height is out of range.");
            }
            // The stride check treats src as 4-byte pixels and the loop reads floats, so the input
            // is a float image such as the output of CreateDPCImage.
            if (stride < width * 4)
            {
                throw new ArgumentException("stride is out of range.");
            }
            if (ratio <= 0)
            {
                throw new ArgumentException("ratio is out of range.");
            }

            // One pass accumulates both the sum and the sum of squares in double.
            double totalEnergy = 0;
            double sum = 0;
            byte* srcStridePtr = (byte*)src.ToPointer();
            try
            {
                for (var iy = 0; iy < height; iy++)
                {
                    var srcPtr = (float*)srcStridePtr;
                    for (var ix = 0; ix < width; ix++)
                    {
                        var v = *srcPtr;
                        sum += v;
                        totalEnergy += v * v;
                        srcPtr++;
                    }
                    srcStridePtr += stride;
                }
                double pixelNum = width * height;
                average = sum / pixelNum;

                // Sample variance is (E[x²] - mean²) * N/(N-1). For a single pixel N-1 is 0, so
                // divN is set to 0 and the variance becomes 0 instead of dividing by zero.
                // Rounding can make the difference slightly negative, hence the clamp.
                double tmp = pixelNum - 1;
                double divN = (tmp == 0) ? 0 : 1 / tmp;

                var bunsan = (totalEnergy / pixelNum - (average * average)) * pixelNum * divN;
                if (bunsan < 0)
                {
                    bunsan = 0;
                }

                sd = Math.Sqrt(bunsan);
            }
            catch (AccessViolationException)
            {
                throw;
            }

            // Both branches equal |mean| + ratio*sd: with mean -2, sd 3 and ratio 5 the first
            // gives |-2 - 15| = 17, and with mean 2 the second gives 2 + 15 = 17.
            if (average <= 0)
            {
                return (float)Math.Abs(average - ratio * sd);
            }
            else
            {
                return (float)(average + ratio * sd);
            }
        }

        #endregion GetDefaultContrastAbsValue

        #region PrivateMethods

        /// <summary>
        /// Widens a ushort image into a new float IplImage row by row, honouring both the input
        /// stride and the image's WidthStep. The caller owns the result and must release it.
        /// </summary>
        private static unsafe IplImage ConvertUshortToFloatIplImage(IntPtr src, int width, int height, int stride)
        {
            var srcStridePtr = (byte*)src.ToPointer();
            var iplImage32F = Cv.CreateImage(Cv.Size(width, height), BitDepth.F32, 1);
            var dstStridePtr = iplImage32F.ImageDataPtr;
            var widthStep = iplImage32F.WidthStep;
            for (var iy = 0; iy < height; iy++)
            {
                var srcPtr = (ushort*)srcStridePtr;
                var dstPtr = (float*)dstStridePtr;
                for (var ix = 0; ix < width; ix++)
                {
                    *dstPtr = *srcPtr;
                    srcPtr++;
                    dstPtr++;
                }
                srcStridePtr += stride;
                dstStridePtr += widthStep;
            }
            return iplImage32F;
        }

        /// <summary>
        /// Copies width×height floats from the IplImage's top-left into dst. src may be larger, as
        /// the 2w×2h filter output is, because only the first width pixels of the first height rows
        /// are read.
        /// </summary>
        private static unsafe void ConvertFloatIplImageToFloatPointer(IplImage src, int width, int height, int stride, IntPtr dst)
        {
            var srcStridePtr = src.ImageDataPtr;
            var widthStep = src.WidthStep;
            var dstStridePtr = (byte*)dst.ToPointer();
            for (var iy = 0; iy < height; iy++)
            {
                var srcPtr = (float*)srcStridePtr;
                var dstPtr = (float*)dstStridePtr;
                for (var ix = 0; ix < width; ix++)
                {
                    *dstPtr = *srcPtr;
                    srcPtr++;
                    dstPtr++;
                }
                srcStridePtr += widthStep;
                dstStridePtr += stride;
            }
        }

        /// <summary>
        /// Both inputs share one stride. The subtraction is done in float, so negative differences
        /// are kept instead of wrapping as they would in ushort.
        /// </summary>
        private static unsafe IplImage SubImageAndConvert(IntPtr src1, IntPtr src2, int width, int height, int stride)
        {
            var src1StridePtr = (byte*)src1.ToPointer();
            var src2StridePtr = (byte*)src2.ToPointer();
            // New image owned by the caller, which releases it with Cv.ReleaseImage after
            // filtering.
            var iplImage32F = Cv.CreateImage(Cv.Size(width, height), BitDepth.F32, 1);
            var dstStridePtr = iplImage32F.ImageDataPtr;
            var widthStep = iplImage32F.WidthStep;
            for (var iy = 0; iy < height; iy++)
            {
                var src1Ptr = (ushort*)src1StridePtr;
                var src2Ptr = (ushort*)src2StridePtr;
                var dstPtr = (float*)dstStridePtr;
                for (var ix = 0; ix < width; ix++)
                {
                    *dstPtr = ((float)*src1Ptr) - ((float)*src2Ptr);
                    src1Ptr++;
                    src2Ptr++;
                    dstPtr++;
                }
                src1StridePtr += stride;
                src2StridePtr += stride;
                dstStridePtr += widthStep;
            }
            return iplImage32F;
        }

        /// <summary>
        /// Same as the no-clipping variant, but crops the filtered 2w×2h result back to
        /// width×height in a new image and releases the intermediates.
        /// </summary>
        private static IplImage DPC_TIEFilter_Even(IplImage src, double alpha, double beta, FilterType filter)
        {
            int width = src.Width;
            int height = src.Height;

            IplImage src2 = MakeImageWithOddBoundaryCondition(src, width, height);
            IplImage dstBuf = TIEFilter(src2, alpha, beta, width * 2, height * 2, filter);
            CvMat subBuf;
            IplImage dst = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);
            Cv.GetSubRect(dstBuf, out subBuf, new CvRect(0, 0, width, height));
            Cv.Copy(subBuf, dst);

            Cv.ReleaseImage(src2);
            Cv.ReleaseImage(dstBuf);

            return dst;
        }

        /// <summary>
        /// Returns the full 2w×2h filtered image; the caller crops it while copying out and then
        /// releases it.
        /// </summary>
        private static IplImage DPC_TIEFilter_Even_NoCliping(IplImage src, double alpha, double beta, FilterType filter)
        {
            int imgWidth = src.Width;
            int imgHeight = src.Height;

            IplImage src2 = MakeImageWithOddBoundaryCondition(src, imgWidth, imgHeight);
            IplImage dst = TIEFilter(src2, alpha, beta, imgWidth * 2, imgHeight * 2, filter);

            Cv.ReleaseImage(src2);

            return dst;
        }

        /// <summary>
        /// Tiles the input into a 2w×2h image: the original at top-left, its left-right mirror at
        /// top-right, its top-bottom mirror at bottom-left, and both flips at bottom-right.
        /// Neighbouring quadrants are reflections, so values match across every inner seam and
        /// across the wrap-around between opposite borders.
        /// </summary>
        private static IplImage MakeImageWithOddBoundaryCondition(IplImage dIdz, int imageWidth, int imageHeight)
        {
            IplImage Img_dIdz = Cv.CreateImage(new CvSize(imageWidth * 2, imageHeight * 2), BitDepth.F32, 1);
            IplImage Img_top = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage Img_left = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage Img_topleft = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);

            // FlipMode.Y flips around the vertical axis (left-right) and FlipMode.X around the
            // horizontal axis (top-bottom). So Img_top holds the left-right mirror and goes
            // top-right, and Img_left holds the top-bottom mirror and goes bottom-left.
            Cv.Flip(dIdz, Img_top, FlipMode.Y);
            Cv.Flip(dIdz, Img_left, FlipMode.X);
            Cv.Flip(dIdz, Img_topleft, FlipMode.XY);

            CvMat subM;
            Cv.GetSubRect(Img_dIdz, out subM, new CvRect(0, 0, imageWidth, imageHeight));
            Cv.Copy(dIdz, subM);
            Cv.GetSubRect(Img_dIdz, out subM, new CvRect(imageWidth, 0, imageWidth, imageHeight));
            Cv.Copy(Img_top, subM);
            Cv.GetSubRect(Img_dIdz, out subM, new CvRect(0, imageHeight, imageWidth, imageHeight));
            Cv.Copy(Img_left, subM);
            Cv.GetSubRect(Img_dIdz, out subM, new CvRect(imageWidth, imageHeight, imageWidth, imageHeight));
            Cv.Copy(Img_topleft, subM);


            Cv.ReleaseImage(Img_top);
            Cv.ReleaseImage(Img_left);
            Cv.ReleaseImage(Img_topleft);

            return Img_dIdz;
        }

        /// <summary>
        /// Filters in the frequency domain. The image is zero-padded to sizes OpenCV's DFT handles
        /// efficiently, transformed forward, and multiplied element by element with a real filter
        /// in the same packed layout. It is then transformed back and scaled by 1/(width*height),
        /// because the inverse DFT is called without scaling, and cropped to
        /// imageWidth×imageHeight.
        /// </summary>
        private static IplImage TIEFilter(IplImage dIdz, double alpha, double beta, int imageWidth, int imageHeight, FilterType filter)
        {
            int height = Cv.GetOptimalDFTSize(imageHeight);
            int width = Cv.GetOptimalDFTSize(imageWidth);

            CvMat work = Cv.CreateMat(height, width, MatrixType.F32C1);
            // Zeroing first matters, since the area outside the copied image must stay 0 as
            // padding.
            work.Zero();

            CvMat work1;
            Cv.GetSubRect(work, out work1, new CvRect(0, 0, dIdz.Width, dIdz.Height));

            Cv.Copy(dIdz, work1, null);

            // A real single-channel forward DFT produces the packed CCS spectrum in place, with
            // real and imaginary parts in neighbouring columns; the filter builders index it that
            // way.
            Cv.DFT(work, work, DFTFlag.Forward);

            IplImage tmp = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);
            // Any filter value other than S selects the T filter, and beta is then ignored.
            switch (filter)
            {
                case FilterType.S:
                    MakeTIEFilterS(tmp, alpha, beta);
                    break;
                default:
                    MakeTIEFilterT(tmp, alpha);
                    break;
            }

            // Both parts of each complex coefficient get the same real filter value, so the phase
            // is kept and only the magnitude is scaled.
            Cv.Mul(work, tmp, work);
            Cv.ReleaseImage(tmp);

            Cv.DFT(work, work, DFTFlag.Inverse);

            Cv.Scale(work, work, 1.0 / (width * height * 1.0));

            CvMat work2;
            Cv.GetSubRect(work, out work2, new CvRect(0, 0, imageWidth, imageHeight));

            IplImage dst = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            Cv.Copy(work2, dst);

            work.Dispose();

            return dst;

        }

        /// <summary>
        /// Builds filter S over the packed spectrum. It is 0 at the DC term,
        /// sqrt(f²)/(beta(beta²+10^alpha)) for frequency radius below beta, and 1/(f²+10^alpha)
        /// beyond that. At radius beta both branches give 1/(beta²+10^alpha), so the filter is
        /// continuous there.
        /// </summary>
        private static unsafe void MakeTIEFilterS(IplImage img, double alpha, double beta)
        {
            img.Zero();

            var fullWidth = img.Width;
            var fullHeight = img.Height;
            var imgStride = img.WidthStep;
            var imgData = img.ImageDataPtr;

            int sx = 0, sy = 0;
            float alpha2 = (float)Math.Pow(10.0, alpha);
            float beta2 = (float)(1 / (beta * beta + alpha2) / beta);
            double beta3 = beta * beta;

            for (int dy = sy; dy < fullHeight - sy; dy++)
            {
                int lineOffset = imgStride * dy;
                for (int dx = sx; dx < fullWidth - sx; dx++)
                {
                    // Packed CCS indexing: column dx holds horizontal frequency (dx+1)/2, so
                    // columns 1 and 2 are the real and imaginary parts of frequency 1. Rows past
                    // half the height stand for negative frequencies; with 8 rows, row 6 is -2.
                    // The first and last columns pack their vertical spectrum the same way, so
                    // they use (dy+1)/2 instead.
                    int u = (dx + 1) / 2;
                    int v = dy < fullHeight / 2 ? dy : -(fullHeight - dy);

                    if (dx == 0 || dx == fullWidth - 1)
                    {
                        v = (dy + 1) / 2;
                    }

                    // Squared frequency radius in DFT index units. Comparing it with beta3 tests
                    // the radius against beta without taking a square root.
                    float ufx2 = u * u + v * v;

                    // The zero-frequency term is set to 0, which removes the image mean from the
                    // result.
                    if (ufx2 == 0)
                    {
                        *((float*)(imgData + lineOffset) + dx) = 0.0f;
                    }
                    else if (ufx2 < beta3)
                    {
                        *((float*)(imgData + lineOffset) + dx) = beta2 * (float)(Math.Sqrt(ufx2));
                    }
                    else
                    {
                        *((float*)(imgData + lineOffset) + dx) = (float)(1 / (ufx2 + alpha2));
                    }
                }
            }
        }

        /// <summary>
        /// Builds filter T: f²/(f²+10^alpha)², written as 1/(f² + 2·10^alpha + 10^(2alpha)/f²), and
        /// 0 at the DC term. It rises from 0, peaks where f² equals 10^alpha, and falls again; with
        /// alpha 3 the peak is at f² = 1000 with value 1/4000.
        /// </summary>
        private static unsafe void MakeTIEFilterT(IplImage img, double alpha)
        {
            img.Zero();

            var fullWidth = img.Width;
            var fullHeight = img.Height;
            var imgStride = img.WidthStep;
            var imgData = img.ImageDataPtr;

            int sx = 0, sy = 0;
            float alpha2 = (float)Math.Pow(10.0, alpha);
            // Squares 10^alpha in float; for alpha near 8 this is about 1e16, still well within
            // float range.
            float alpha3 = alpha2 * alpha2;

            for (int dy = sy; dy < fullHeight - sy; dy++)
            {
                int lineOffset = imgStride * dy;
                for (int dx = sx; dx < fullWidth - sx; dx++)
                {
                    // Same packed-spectrum indexing as in MakeTIEFilterS, including the special
                    // first and last columns.
                    int u = (dx + 1) / 2;
                    int v = dy < fullHeight / 2 ? dy : -(fullHeight - dy);
                    if (dx == 0 || dx == fullWidth - 1)
                    {
                        v = (dy + 1) / 2;
                    }

                    // Math.Powの計算を二乗計算と掛け算に置き換えて高速化
                    float ufx2 = u * u + v * v;

                    if (ufx2 == 0)
                    {
                        *((float*)(imgData + lineOffset) + dx) = 0.0f;
                    }
                    else
                    {
                        *((float*)(imgData + lineOffset) + dx) = (float)(1 / (ufx2 + 2 * alpha2 + (alpha3 / ufx2)));
                    }
                }
            }
        }

        #endregion PrivateMethods
    }
}
