/*
 * Runs per-plane bitwise XOR and NOT in parallel, merges two 8-bit images into a color bitmap, and
 * derives texture and intensity features for SVM classification. Texture features follow one path:
 * float pixels are quantized into gray levels, each square cell or rectangle gets a gray-level
 * co-occurrence matrix summed over four directions, and six statistics are read from it. Cell
 * results go to a six-plane float image; rectangle results form feature vectors.
 * SetNormalizeFeatures must first run over a whole training list to get per-feature ranges, which
 * the single-sample overload then reuses. The parallel methods share the numThread and isStoping
 * fields.
 */
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Implement XOR (src1 ^ src2).
        /// </summary>
        /// <param name="src1">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <param name="src2">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <returns>
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </returns>
        /// <exception cref="System.ArgumentException">Raise exception when paramter src1, src2 is null, those image type are different.</exception>
        public IImageData XorImage(IImageData src1, IImageData src2)
        {
            // Allocates a destination with src1's type, size and plane count; the caller owns the
            // returned image.
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);

            try
            {
                // The overload below does the validation and the per-plane work into dst.
                XorImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                // On abort the freshly allocated dst is released before rethrowing, so the caller
                // never receives a partially written image.
                ReleaseIImageData(dst);

                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Implement XOR (src1 ^ src2).
        /// </summary>
        /// <param name="src1">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <param name="src2">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <param name="dst">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <exception cref="System.ArgumentException">Raise exception when paramter src1, src2, dst is null or those image type are different.</exception>
        public void XorImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new System.ArgumentException("Invalid Parameter", "src1");
            }
            if (src2 == null)
            {
                throw new System.ArgumentException("Invalid Parameter", "src2");
            }
            if (dst == null)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            // Only Type is compared, so callers must also ensure the three images have the same
            // size and that src2 and dst have at least as many planes as src1.
            if (src1.Type != src2.Type)
            {
                throw new System.ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new System.ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            // These casts assume OcvImageData; the OpenCV planes are reached through OImage.
            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Each plane index from 0 to Count - 1 is handled independently across numThread
            // workers, and the predicate hands ParallelFor the current isStoping flag.
            ParallelFor(0, o_src1.OImage.Count, numThread,
                    () =>
                    {
                        return isStoping;
                    },
                    i =>
                    {
                        Cv.Xor(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
                    });
        }

        /// <summary>
        /// Implement Not.
        /// </summary>
        /// <param name="src">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <returns>
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </returns>
        /// <exception cref="System.ArgumentException">Raise exception when paramter src is null.</exception>
        public IImageData NotImage(IImageData src)
        {
            // Allocates a destination like src's; the caller owns the result unless an abort
            // releases it below.
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);

            try
            {
                NotImage(src, dst);
            }
            catch (AbortedException e)
            {
                // Releases the half-filled image so an aborted NOT leaks nothing, then rethrows.
                ReleaseIImageData(dst);

                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Implement Not.
        /// </summary>
        /// <param name="src">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <param name="dst">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <exception cref="System.ArgumentException">Raise exception when paramter src, dst is null or those image type are different.</exception>
        public void NotImage(IImageData src, IImageData dst)
        {
            if (src == null)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            // Only Type is compared; dst needs at least as many planes as src and the same size.
            if (src.Type != dst.Type)
            {
                throw new System.ArgumentException("Invalid Parameter (src.Type != dst.Type)", "src, dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Inverts every bit of each plane, one plane per parallel iteration.
            ParallelFor(0, o_src.OImage.Count, numThread,
                    () =>
                    {
                        return isStoping;
                    },
                    i =>
                    {
                        Cv.Not(o_src.OImage[i], o_dst.OImage[i]);
                    });
        }

        /// <summary>
        /// The BlueImage and GreenImage contain to WriteableBitmap[].
        /// Pixels are set as Blue(255, 0, 0) or Green(0, 255, 0).
        /// </summary>
        /// <param name="blueImageData">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <param name="greenImageData">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <returns>
        /// Merged image WriteableBitmap.
        /// </returns>
        public WriteableBitmap GetMergedImageFromIImageDataOfFirstZ(IImageData blueImageData, IImageData greenImageData)
        {
            // Only the first plane of each input is used; the clones are disposed after the merge
            // because the bitmap holds its own copy of the pixels.
            IplImage blueImage = ((OcvImageData)blueImageData).OImage.First().Clone();
            IplImage greenImage = ((OcvImageData)greenImageData).OImage.First().Clone();

            WriteableBitmap result = GetMergedImage(blueImage, greenImage);
            blueImage.Dispose();
            greenImage.Dispose();

            return result;
        }

        /// <summary>
        /// Writes the green image to the green channel and the blue image to the blue channel of an
        /// Rgb24 bitmap, leaving red at 0.
        /// </summary>
        internal unsafe WriteableBitmap GetMergedImage(IplImage blueImage, IplImage greenImage)
        {
            int w = blueImage.Width;
            int h = blueImage.Height;
            // Rows of the source are stepped by WidthStep, so row padding is skipped. This assumes
            // 8-bit single-channel images. Both inputs must have the blue image's size.
            int bufSize = blueImage.WidthStep;



            // Rgb24 stores three bytes per pixel in R, G, B order at 96 dpi.
            WriteableBitmap outputImage = new WriteableBitmap(w, h, 96, 96, PixelFormats.Rgb24, null);


            // WriteableBitmapのピクセルデータにアクセスするためにLockをかける
            outputImage.Lock();


            // The back buffer stride can exceed w * 3, so output rows are stepped by stride rather
            // than by width.
            int stride = outputImage.BackBufferStride;

            byte* bluePtr = (byte*)blueImage.ImageData.ToPointer();
            byte* greenPtr = (byte*)greenImage.ImageData.ToPointer();
            byte* imgPtr = (byte*)outputImage.BackBuffer.ToPointer();


            // Example: a pixel with blue 200 and green 50 is written as bytes 0, 50, 200.
            for (int y = 0; y < h; y++)
            {
                byte* blueStart = bluePtr + y * bufSize;
                byte* greenStart = greenPtr + y * bufSize;
                byte* imgStart = imgPtr + y * stride;

                for (int x = 0; x < w; x++)
                {
                    byte blueValue = blueStart[x];
                    byte greenValue = greenStart[x];

                    // Byte 0 is red, set to 0; byte 1 is green; byte 2 is blue.
                    imgStart[x * 3] = 0;
                    imgStart[x * 3 + 1] = greenValue;
                    imgStart[x * 3 + 2] = blueValue;
                }
            }


            // いじっていく範囲を指定
            outputImage.AddDirtyRect(new System.Windows.Int32Rect(0, 0, outputImage.PixelWidth, outputImage.PixelHeight));


            // ロック解除
            outputImage.Unlock();

            return outputImage;
        }

        /// <summary>
        /// Gray Level Co-Occurrence Matrix
        /// </summary>
        /// <param name="src">
        /// Image data builded by some log file contained in RAW folder or frame file.
        /// </param>
        /// <exception cref="System.ArgumentException">Raise exception when paramter src is null or its image type is not U8.</exception>
        public IImageData CalcGrayLevelCooccurrence(IImageData src, int gridSize, byte gradient)
        {
            // Only the first plane is analysed, and its pixel values index a gradient by gradient
            // matrix, so every pixel must be below gradient.
            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }

            OcvImageData o_src = src as OcvImageData;

            return CalcGrayLevelCooccurrence_Main(o_src.OImage[0], gridSize, gradient);
        }

        /// <summary>
        /// Quantizes every float plane into gradient levels over [rangeMin, rangeMax], then
        /// computes the texture grid from the first quantized plane only.
        /// </summary>
        public unsafe IImageData CalcGrayLevelCooccurrence(IImageData src, float rangeMin, float rangeMax, int gridSize, byte gradient)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (rangeMax < rangeMin)
            {
                throw new System.ArgumentException("Invalid Parameter", "rangeMin and rangeMax");
            }

            OcvImageData o_src = src as OcvImageData;

            OcvImageData work = (OcvImageData)CreateIImageData(ImageType.U8, o_src.Width, o_src.Height, o_src.NumImages);

            // gradient is expected in 2 to 256 so that grayMax fits a byte.
            byte grayMax = (byte)(gradient - 1);
            // Width of one gray level. Example: range 0 to 1 with gradient 16 gives grayMax 15 and
            // a step of 1/15, so 0.5 maps to 7.
            float rangeAvg = (rangeMax - rangeMin) / grayMax;

            for (int img = 0; img < o_src.NumImages; ++img)
            {
                int width = o_src.OImage[img].Width;
                int height = o_src.OImage[img].Height;

                byte* srcPtr = o_src.OImage[img].ImageDataPtr;
                int srcWidthStep = o_src.OImage[img].WidthStep;
                byte* workPtr = work.OImage[img].ImageDataPtr;
                int workWidthStep = work.OImage[img].WidthStep;

                for (int y = 0; y < height; ++y)
                {
                    int srcOffset = srcWidthStep * y;
                    int workOffset = workWidthStep * y;

                    for (int x = 0; x < width; ++x)
                    {
                        // Steps x as 4-byte ints and reads the bits as a float, which gives the
                        // x-th float of the row.
                        float val = *(float*)((int*)(srcPtr + srcOffset) + x);
                        // Values at or below rangeMin become 0 and values at or above rangeMax
                        // become grayMax. If the two bounds are equal, every value takes one of
                        // these branches and the division is never reached.
                        if (val <= rangeMin)
                        {
                            (workPtr + workOffset)[x] = 0;
                        }
                        else if (val >= rangeMax)
                        {
                            (workPtr + workOffset)[x] = grayMax;
                        }
                        else
                        {
                            (workPtr + workOffset)[x] = (byte)((val - rangeMin) / rangeAvg);
                        }
                    }
                }
            }

            IImageData result = CalcGrayLevelCooccurrence_Main(work.OImage[0], gridSize, gradient);
            // The temporary quantized image is released once the texture image is built.
            ReleaseIImageData(work);

            return result;
        }

        /// <summary>
        /// Splits the image into gridSize squares and stores six texture statistics per square in a
        /// six-plane F32 image: ASM, contrast, correlation, sum of squares, inverse difference
        /// moment and entropy, in that order.
        /// </summary>
        private unsafe IImageData CalcGrayLevelCooccurrence_Main(IplImage src, int gridSize, int gradient)
        {
            // Pairs are always taken between neighbours one pixel apart.
            int distance = 1;


            int width = src.Width;
            int height = src.Height;
            int widthStep = src.WidthStep;

            // Integer division drops partial cells: width 100 with gridSize 32 gives 3 cells, and
            // the last 4 columns are ignored.
            int rectWidthCount = width / gridSize;
            int rectHeightCount = height / gridSize;

            OcvImageData iimageData = (OcvImageData)CreateIImageData(ImageType.F32, rectWidthCount, rectHeightCount, 6);

            // All six planes are created with the same size and type, so plane 0's row step is
            // used for every plane.
            int oWidthStep = iimageData.OImage[0].WidthStep;
            byte* asmPtr = iimageData.OImage[0].ImageDataPtr;
            byte* conPtr = iimageData.OImage[1].ImageDataPtr;
            byte* corPtr = iimageData.OImage[2].ImageDataPtr;
            byte* sosPtr = iimageData.OImage[3].ImageDataPtr;
            byte* idmPtr = iimageData.OImage[4].ImageDataPtr;
            byte* entPtr = iimageData.OImage[5].ImageDataPtr;


            Stopwatch sw = new Stopwatch();

            for (int y = 0; y < rectHeightCount; ++y)
            {
                int oOffset = oWidthStep * y;

                for (int x = 0; x < rectWidthCount; ++x)
                {
                    sw.Restart();
                    RectangleInt rect = new RectangleInt() { X = (x * gridSize), Y = (y * gridSize), Width = gridSize, Height = gridSize };

                    // Item1 holds the raw pair counts and Item2 holds them scaled to
                    // probabilities.
                    Tuple<CvMat, CvMat> mat = CalcGLCMatrix(src, rect, gradient, distance);
                    sw.Stop();


                    sw.Restart();
                    double asm = CalcAngularSecondMoment(mat.Item2);
                    // Contrast is computed from raw counts while the other five use probabilities,
                    // so contrast grows with the number of pairs. An 8 by 8 cell yields 420 pairs,
                    // so its contrast is 420 times the probability-based value.
                    double cnt = CalcCntrast(mat.Item1);
                    double cor = CalcCorrelation(mat.Item2);
                    double sos = CalcSumOfSquares(mat.Item2);
                    double idm = CalcInverseDifferenceMoment(mat.Item2);
                    double ent = CalcEntropy(mat.Item2);

                    *(float*)((int*)(asmPtr + oOffset) + x) = (float)asm;
                    *(float*)((int*)(conPtr + oOffset) + x) = (float)cnt;
                    *(float*)((int*)(corPtr + oOffset) + x) = (float)cor;
                    *(float*)((int*)(sosPtr + oOffset) + x) = (float)sos;
                    *(float*)((int*)(idmPtr + oOffset) + x) = (float)idm;
                    *(float*)((int*)(entPtr + oOffset) + x) = (float)ent;

                    // Both matrices are disposed per cell, because a new pair is allocated on
                    // every call.
                    mat.Item1.Dispose();
                    mat.Item2.Dispose();
                    sw.Stop();
                }
            }

            return iimageData;
        }

        /// <summary>
        /// Builds a symmetric co-occurrence matrix for the rectangle by adding all four directions,
        /// each counted forward and backward, and returns it together with a copy scaled to sum to
        /// 1.
        /// </summary>
        private Tuple<CvMat, CvMat> CalcGLCMatrix(IplImage image, RectangleInt rect, int gradient, int distance)
        {
            // グレースケール行列のサイズを求めるためのデータ数
            int dataCount = 0;

            // Pixel values index this matrix directly, so they must be below gradient.
            CvMat matrix = new CvMat(gradient, gradient, MatrixType.F64C1);
            matrix.SetZero();

            // Each call adds its pair count to dataCount. For an 8 by 8 rectangle at distance 1
            // the totals are 112, 98, 112 and 98, giving 420.
            SumGLCMatrix0deg(image, matrix, rect, gradient, distance, ref dataCount);
            SumGLCMatrix45deg(image, matrix, rect, gradient, distance, ref dataCount);
            SumGLCMatrix90deg(image, matrix, rect, gradient, distance, ref dataCount);
            SumGLCMatrix135deg(image, matrix, rect, gradient, distance, ref dataCount);

            CvMat mat = new CvMat(gradient, gradient, MatrixType.F64C1);
            // Dividing by the total pair count makes the entries of mat sum to 1. A rectangle with
            // no pairs, such as 1 by 1, leaves dataCount at 0 and the scale at positive infinity.
            matrix.CvtScale(mat, 1.0 / dataCount);

            // The caller must dispose both matrices.
            return new Tuple<CvMat, CvMat>(matrix, mat);
        }

        /// <summary>
        /// 0度方向のグレー値の生起確率の和を求める
        /// </summary>
        /// <param name="image">元画像</param>
        /// <param name="dst">生起確率を足していくマトリックス</param>
        /// <param name="gradient">グレーの諧調</param>
        /// <param name="distance">距離</param>
        private unsafe void SumGLCMatrix0deg(IplImage image, CvMat dst, RectangleInt rect, int gradient, int distance, ref int dataCount)
        {
            int imgWidth = image.Width;
            int imgHeight = image.Height;

            int imgWidthStep = image.WidthStep;
            // Points at the rectangle's top-left pixel; no bounds checks follow, so the rectangle
            // must lie inside the image.
            byte* imagePtr = image.ImageDataPtr + imgWidthStep * rect.Y + rect.X;

            int width = rect.Width;
            int height = rect.Height;

            // First pass: each pixel is paired with the pixel distance columns to its right,
            // giving width - distance pairs per row.
            for (int y = 0; y < height; ++y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = 0; x < width - distance; ++x)
                {
                    dst[start[x], (start + x)[distance]]++;
                    dataCount++;
                }
            }

            // Second pass: each pixel is paired with the pixel distance columns to its left, which
            // adds the transposed pair and keeps the matrix symmetric.
            for (int y = height - 1; y >= 0; --y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = width - 1; x >= distance; --x)
                {
                    dst[(start + x)[0], *(start + x - distance)]++;
                    dataCount++;
                }
            }
        }

        /// <summary>
        /// 45度方向のグレー値の生起確率の和を求める
        /// </summary>
        /// <param name="image">元画像</param>
        /// <param name="dst">生起確率を足していくマトリックス</param>
        /// <param name="gradient">グレーの諧調</param>
        /// <param name="distance">距離</param>
        private unsafe void SumGLCMatrix45deg(IplImage image, CvMat dst, RectangleInt rect, int gradient, int distance, ref int dataCount)
        {
            int imgWidth = image.Width;
            int imgHeight = image.Height;

            int imgWidthStep = image.WidthStep;
            byte* imagePtr = image.ImageDataPtr + imgWidthStep * rect.Y + rect.X;

            int width = rect.Width;
            int height = rect.Height;

            // Byte offset of distance rows, used to step up or down.
            int disIndex = distance * imgWidthStep;

            // First pass: pixel (x, y) is paired with (x + distance, y - distance), the neighbour
            // up and to the right; rows start at distance so the neighbour stays inside the
            // rectangle.
            for (int y = distance; y < height; ++y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = 0; x < width - distance; ++x)
                {
                    dst[(start + x)[0], *(start + x + distance - disIndex)]++;
                    dataCount++;
                }
            }

            // Second pass: pixel (x, y) is paired with (x - distance, y + distance), the opposite
            // diagonal neighbour, giving (height - distance) * (width - distance) more pairs.
            for (int y = height - distance - 1; y >= 0; --y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = width - 1; x >= distance; --x)
                {
                    dst[(start + x)[0], (start + x - distance)[disIndex]]++;
                    dataCount++;
                }
            }
        }

        /// <summary>
        /// 90度方向のグレー値の生起確率の和を求める
        /// </summary>
        /// <param name="image">元画像</param>
        /// <param name="dst">生起確率を足していくマトリックス</param>
        /// <param name="gradient">グレーの諧調</param>
        /// <param name="distance">距離</param>
        private unsafe void SumGLCMatrix90deg(IplImage image, CvMat dst, RectangleInt rect, int gradient, int distance, ref int dataCount)
        {
            int imgWidth = image.Width;
            int imgHeight = image.Height;

            int imgWidthStep = image.WidthStep;
            byte* imagePtr = image.ImageDataPtr + imgWidthStep * rect.Y + rect.X;

            int width = rect.Width;
            int height = rect.Height;

            int disIndex = distance * imgWidthStep;

            // First pass: pixel (x, y) is paired with the pixel distance rows below, in every
            // column.
            for (int y = 0; y < height - distance; ++y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = 0; x < width; ++x)
                {
                    dst[(start + x)[0], (start + x)[disIndex]]++;
                    dataCount++;
                }
            }

            // Second pass: pixel (x, y) is paired with the pixel distance rows above, the
            // transposed pair.
            for (int y = height - 1; y >= distance; --y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = width - 1; x >= 0; --x)
                {
                    dst[(start + x)[0], *(start + x - disIndex)]++;
                    dataCount++;
                }
            }
        }

        /// <summary>
        /// 135度方向のグレー値の生起確率の和を求める
        /// </summary>
        /// <param name="image">元画像</param>
        /// <param name="dst">生起確率を足していくマトリックス</param>
        /// <param name="gradient">グレーの諧調</param>
        /// <param name="distance">距離</param>
        private unsafe void SumGLCMatrix135deg(IplImage image, CvMat dst, RectangleInt rect, int gradient, int distance, ref int dataCount)
        {
            int imgWidth = image.Width;
            int imgHeight = image.Height;

            int imgWidthStep = image.WidthStep;
            byte* imagePtr = image.ImageDataPtr + imgWidthStep * rect.Y + rect.X;

            int width = rect.Width;
            int height = rect.Height;

            int disIndex = distance * imgWidthStep;

            // First pass: pixel (x, y) is paired with (x - distance, y - distance), the neighbour
            // up and to the left.
            for (int y = distance; y < height; ++y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = distance; x < width; ++x)
                {
                    dst[(start + x)[0], *(start + x - distance - disIndex)]++;
                    dataCount++;
                }
            }

            // Second pass: pixel (x, y) is paired with (x + distance, y + distance), the neighbour
            // down and to the right.
            for (int y = height - distance - 1; y >= 0; --y)
            {
                byte* start = imagePtr + imgWidthStep * y;
                for (int x = width - distance - 1; x >= 0; --x)
                {
                    dst[(start + x)[0], (start + x + distance)[disIndex]]++;
                    dataCount++;
                }
            }
        }

        /// <summary>
        /// グレースケール行列から一様性を求める関数
        /// </summary>
        /// <param name="matrix">グレースケール行列</param>
        /// <returns>一様性</returns>
        private double CalcAngularSecondMoment(CvMat matrix)
        {
            // Sums the squared probabilities. The result is 1 when a single entry holds every
            // pair; four entries of 0.25 give 0.25.
            double sum = 0;

            for (int i = 0; i < matrix.Rows; i++)
            {
                for (int j = 0; j < matrix.Cols; j++)
                {
                    sum += matrix[i, j] * matrix[i, j];
                }
            }

            return sum;
        }

        /// <summary>
        /// グレースケール行列からコントラストを求める関数
        /// </summary>
        /// <param name="matrix">グレースケール行列</param>
        /// <returns>コントラスト</returns>
        private double CalcCntrast(CvMat matrix)
        {
            // Diagonal entries add nothing. Each entry is weighted by the squared gray-level
            // difference, so entries 2 levels apart count four times.
            double sum = 0;

            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    int value = i - j;
                    sum += (value * value) * matrix[i, j];
                }
            }

            return sum;
        }

        /// <summary>
        /// グレースケール行列から相関を求める関数
        /// </summary>
        /// <param name="matrix">グレースケール行列</param>
        /// <returns>相関</returns>
        private double CalcCorrelation(CvMat matrix)
        {
            // mean_i is the mean of the column index j and mean_j the mean of the row index i. For
            // the symmetric matrices built here the two are equal.
            double mean_ij = 0;
            double mean_i = 0;
            double mean_j = 0;

            double variance_i;
            double variance_j;
            double std_deviation_i;
            double std_deviation_j;

            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    mean_ij += (i * j) * matrix[i, j];
                    mean_i += j * matrix[i, j];
                    mean_j += i * matrix[i, j];
                }
            }

            variance_i = variance_j = 0;
            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    variance_i += ((j - mean_i) * (j - mean_i)) * matrix[i, j];
                    variance_j += ((i - mean_j) * (i - mean_j)) * matrix[i, j];
                }
            }

            // Each variance is divided by the row count, which is the gradient, before the square
            // root.
            std_deviation_i = Math.Sqrt(variance_i / matrix.Rows);
            std_deviation_j = Math.Sqrt(variance_j / matrix.Rows);

            // If every pair has the same gray level, both the numerator and the denominator are 0
            // and the double division yields NaN.
            return (mean_ij - mean_i * mean_j) / (std_deviation_i * std_deviation_j);
        }

        /// <summary>
        /// グレースケール行列から分散を求める関数
        /// </summary>
        /// <param name="matrix">グレースケール行列</param>
        /// <returns>分散</returns>
        private double CalcSumOfSquares(CvMat matrix)
        {
            // As in the correlation, mean_i averages the column index and mean_j the row index.
            double mean_i = 0;
            double mean_j = 0;

            double variance_ij;

            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    mean_i += j * matrix[i, j];
                    mean_j += i * matrix[i, j];
                }
            }

            variance_ij = 0;
            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    // Weights the product of the column deviation and the row deviation by each
                    // probability, which gives the covariance of the two gray levels of a pair.
                    variance_ij += ((j - mean_i) * (i - mean_j)) * matrix[i, j];
                }
            }

            return variance_ij;
        }

        /// <summary>
        /// グレースケール行列から逆差分モーメントを求める関数
        /// </summary>
        /// <param name="matrix">グレースケール行列</param>
        /// <returns>逆差分モーメント</returns>
        private double CalcInverseDifferenceMoment(CvMat matrix)
        {
            double sum = 0;

            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    // The denominator is integer arithmetic. Diagonal entries keep full weight,
                    // entries one level apart count half, and entries two apart count a fifth.
                    sum += matrix[i, j] / (1 + ((j - i) * (j - i)));
                }
            }

            return sum;
        }

        /// <summary>
        /// グレースケール行列からエントロピーを求める関数
        /// </summary>
        /// <param name="matrix">グレースケール行列</param>
        /// <returns>エントロピー</returns>
        private double CalcEntropy(CvMat matrix)
        {
            double sum = 0;

            for (int i = 0; i < matrix.Rows; ++i)
            {
                for (int j = 0; j < matrix.Cols; ++j)
                {
                    // Zero entries are skipped because log(0) is not finite, and they add nothing
                    // in the limit.
                    if (matrix[i, j] <= 0) continue;

                    // Natural log: four equal entries of 0.25 give ln 4, about 1.386.
                    sum -= matrix[i, j] * Math.Log(matrix[i, j], Math.E);
                }
            }

            return sum;
        }

        public ISVM CreateSVM(IEnumerable<ISVMFeature> data, double gamma)
        {
            // The returned wrapper has already had Train called with the given samples and gamma.
            YSVM svm = new YSVM();
            svm.SVM = new CvSVM();
            svm.Train(data, gamma);

            return svm;
        }

        public float[] CalcSVMFeatureIntensity(IImageData src, RectangleInt rect)
        {
            // Six values: mean and standard deviation at scale 0.5, at scale 1, then at scale 2.
            float[] resultOrg = CalcMeanAndSDVIntensity(src, rect);

            // Scale 0.5 halves the rectangle about its centre. Example: 40 by 40 at (100, 100)
            // becomes 20 by 20 at (110, 110).
            RectangleInt rectWide = ScaleRectangle(rect, 0.5, src.Width, src.Height);
            float[] resultWide = CalcMeanAndSDVIntensity(src, rectWide);

            // Scale 2 doubles it about its centre, to 80 by 80 at (80, 80), and clips it to the
            // image.
            RectangleInt rectNarrow = ScaleRectangle(rect, 2, src.Width, src.Height);
            float[] resultNarrow = CalcMeanAndSDVIntensity(src, rectNarrow);

            float[] result = { resultWide[0], resultWide[1], resultOrg[0], resultOrg[1], resultNarrow[0], resultNarrow[1] };

            return result;
        }

        public float[] CalcSVMFeatureHuMoment(IImageData src, RectangleInt rect)
        {
            float[] dummyResult = CalcMeanAndSDVIntensity(src, rect);

            float[] result = CalcHuMoments(src, rect);
            // Nine values: two zeros, then the seven Hu moments of the rectangle.
            float[] svmData = { 0, 0, result[0], result[1], result[2], result[3], result[4], result[5], result[6] };

            return svmData;
        }

        public float[] CalcSVMFeatureGrayLevelContrast(IImageData src, RectangleInt rect, int gradient)
        {
            // Uses only the rectangle at its own size.
            return CalcSVMFeatureGrayLevelContrast(src, rect, gradient, new List<double>() { 1 });
        }

        /// <summary>
        /// Returns six co-occurrence statistics per scale, in ascending scale order, so three
        /// scales give 18 values. Plane 0 is read as 8-bit gray levels that must be below gradient,
        /// such as the output of DownContrast.
        /// </summary>
        public float[] CalcSVMFeatureGrayLevelContrast(IImageData src, RectangleInt rect, int gradient, List<double> scaleList)
        {
            OcvImageData o_src = src as OcvImageData;

            List<float> result = new List<float>();

            // Sorting fixes the position of each scale's block, so the vector layout does not
            // depend on the order of scaleList.
            foreach (double scale in scaleList.OrderBy((val) => val))
            {
                RectangleInt scaledRect = ScaleRectangle(rect, scale, src.Width, src.Height);

                Tuple<CvMat, CvMat> glc = CalcGLCMatrix(o_src.OImage[0], scaledRect, gradient, 1);

                result.Add((float)CalcAngularSecondMoment(glc.Item2));
                // Like the grid version, contrast here comes from raw counts while the rest use
                // probabilities.
                result.Add((float)CalcCntrast(glc.Item1));
                result.Add((float)CalcCorrelation(glc.Item2));
                result.Add((float)CalcSumOfSquares(glc.Item2));
                result.Add((float)CalcInverseDifferenceMoment(glc.Item2));
                result.Add((float)CalcEntropy(glc.Item2));

                glc.Item1.Dispose();
                glc.Item2.Dispose();
            }

            return result.ToArray();
        }

        /// <summary>
        /// Scales the rectangle about its centre, truncating toward zero, and then clips it so that
        /// X + Width and Y + Height never exceed the image size minus 1.
        /// </summary>
        private RectangleInt ScaleRectangle(RectangleInt rect, double scale, int imageWidth, int imageHeight)
        {
            double diffW = rect.Width * (scale - 1);
            double diffH = rect.Height * (scale - 1);

            int x = (int)(rect.X - diffW / 2);
            int y = (int)(rect.Y - diffH / 2);

            RectangleInt scaledRect = new RectangleInt() { X = x, Y = y, Width = (int)(rect.Width + diffW), Height = (int)(rect.Height + diffH) };
            // A negative origin is moved to 0 and the size is shrunk by the same amount.
            if (scaledRect.X < 0)
            {
                scaledRect.Width += scaledRect.X;
                scaledRect.X = 0;
            }
            // Example: in an image 100 wide, X 90 with Width 20 gives a right edge of 110, so
            // Width becomes 9 and covers columns 90 to 98.
            if (scaledRect.X + scaledRect.Width > imageWidth - 1)
            {
                scaledRect.Width -= (scaledRect.X + scaledRect.Width) - (imageWidth - 1);
            }
            if (scaledRect.Y < 0)
            {
                scaledRect.Height += scaledRect.Y;
                scaledRect.Y = 0;
            }
            if (scaledRect.Y + scaledRect.Height > imageHeight - 1)
            {
                scaledRect.Height -= (scaledRect.Y + scaledRect.Height) - (imageHeight - 1);
            }

            return scaledRect;
        }

        /// <summary>
        /// Reads plane 0 as 32-bit floats inside the rectangle and returns its mean and sample
        /// standard deviation.
        /// </summary>
        public unsafe float[] CalcMeanAndSDVIntensity(IImageData src, RectangleInt rect)
        {
            OcvImageData o_src = src as OcvImageData;

            int width = o_src.OImage[0].Width;
            int height = o_src.OImage[0].Height;

            int widthStep = o_src.OImage[0].WidthStep;
            // The rectangle is not checked, so it must lie inside the image.
            float* ptr = (float*)(o_src.OImage[0].ImageDataPtr + widthStep * rect.Y) + rect.X;

            double sum = 0;
            double squaredSum = 0;
            int w = rect.Width;
            int h = rect.Height;
            for (int y = 0; y < h; ++y)
            {
                float* p = (float*)((byte*)(ptr)+widthStep * y);

                for (int x = 0; x < w; ++x)
                {
                    float val = p[x];

                    sum += val;
                    squaredSum += val * val;
                }
            }

            double num = w * h;
            double avg = sum / num;
            // Holds 1 / (n - 1), the sample-variance factor. A single pixel gives 0, so its
            // deviation is 0.
            double variance = (num - 1 != 0) ? (1 / (num - 1)) : 0;
            // Equals (sum of squares - n * mean²) / (n - 1). Example: values 1, 2 and 3 give (14/3
            // - 4) * 3 / 2 = 1, so the deviation is 1.
            double sd = ((squaredSum / num) - (avg * avg)) * num * variance;
            // Rounding can push the difference slightly below 0, so it is clamped before the
            // square root.
            if (sd < 0)
            {
                sd = 0;
            }
            double std_dev = Math.Sqrt(sd);

            return new float[] { (float)avg, (float)std_dev };
        }

        public float[] CalcHuMoments(IImageData src, RectangleInt rect)
        {
            OcvImageData o_src = src as OcvImageData;

            int width = o_src.OImage[0].Width;
            int height = o_src.OImage[0].Height;

            int widthStep = o_src.OImage[0].WidthStep;
            IplImage ipl = o_src.OImage[0];
            // The ROI is set on the shared image and reset after the moments are taken.
            ipl.SetROI(new OpenCvSharp.CvRect(rect.X, rect.Y, rect.Width, rect.Height));
            CvHuMoments huMoments;
            // With the binary flag false, pixel values act as weights. The moments are taken
            // inside the ROI, so they are relative to the rectangle's corner.
            ipl.Moments(false).GetHuMoments(out huMoments);
            ipl.ResetROI();

            float[] result = { (float)huMoments.Hu1, (float)huMoments.Hu2, (float)huMoments.Hu3, (float)huMoments.Hu4, (float)huMoments.Hu5, (float)huMoments.Hu6, (float)huMoments.Hu7 };

            return result;
        }

        /// <summary>
        /// Quantizes every float plane into gradient levels over [rangeMin, rangeMax] and returns
        /// the U8 image, which the caller must release.
        /// </summary>
        public unsafe IImageData DownContrast(IImageData src, int gradient, int rangeMin, int rangeMax)
        {
            OcvImageData o_src = src as OcvImageData;

            OcvImageData work = (OcvImageData)CreateIImageData(ImageType.U8, o_src.Width, o_src.Height, o_src.NumImages);

            byte grayMax = (byte)(gradient - 1);
            // As in the float version, the step keeps its fraction. For example, a range of 0 to
            // 100 with gradient 16 gives 100 / 15 = 6.67.
            float rangeAvg = (float)(rangeMax - rangeMin) / grayMax;

            for (int img = 0; img < o_src.NumImages; ++img)
            {
                int width = o_src.OImage[img].Width;
                int height = o_src.OImage[img].Height;

                byte* srcPtr = o_src.OImage[img].ImageDataPtr;
                int srcWidthStep = o_src.OImage[img].WidthStep;
                byte* workPtr = work.OImage[img].ImageDataPtr;
                int workWidthStep = work.OImage[img].WidthStep;

                for (int y = 0; y < height; ++y)
                {
                    int srcOffset = srcWidthStep * y;
                    int workOffset = workWidthStep * y;

                    for (int x = 0; x < width; ++x)
                    {
                        // Reads the x-th 4-byte float of the row.
                        float val = *(float*)((int*)(srcPtr + srcOffset) + x);
                        // Clamping as in the float overload: at or below rangeMin gives 0, at or
                        // above rangeMax gives grayMax. Example: range 0 to 100 with gradient 16
                        // maps 50 to 50 / 6.67 = 7.
                        if (val <= rangeMin)
                        {
                            (workPtr + workOffset)[x] = 0;
                        }
                        else if (val >= rangeMax)
                        {
                            (workPtr + workOffset)[x] = grayMax;
                        }
                        else
                        {
                            (workPtr + workOffset)[x] = (byte)((val - rangeMin) / rangeAvg);
                        }
                    }
                }
            }

            return work;
        }

        /// <summary>
        /// Finds the minimum and maximum of each feature position over the whole list, writes
        /// normalized vectors into every sample, and returns the ranges for later single-sample
        /// normalization.
        /// </summary>
        public List<MinMax<float>> SetNormalizeFeatures(IEnumerable<ISVMFeature> srcList)
        {
            List<MinMax<float>> rangeList = new List<MinMax<float>>();

            // The list must not be empty, since First throws on an empty sequence. Every sample
            // must have at least as many features as the first.
            int featureCount = srcList.First().Features.Length;
            for (int i = 0; i < featureCount; ++i)
            {
                // Starting at the extremes means the first sample sets both the minimum and the
                // maximum of each position.
                MinMax<float> range = new MinMax<float>() { Min = float.MaxValue, Max = float.MinValue };
                rangeList.Add(range);
            }

            foreach (ISVMFeature feature in srcList)
            {
                for (int i = 0; i < feature.Features.Length; ++i)
                {
                    if (rangeList[i].Min > feature.Features[i])
                    {
                        rangeList[i].Min = feature.Features[i];
                    }
                    if (rangeList[i].Max < feature.Features[i])
                    {
                        rangeList[i].Max = feature.Features[i];
                    }
                }
            }

            SetNormalizeFeatures(srcList, rangeList);

            return rangeList;
        }

        /// <summary>
        /// Maps each feature into [0, 1] with the given ranges. Example: with Min 2 and a Range of
        /// 4, the value 4 maps to 0.5.
        /// </summary>
        private void SetNormalizeFeatures(IEnumerable<ISVMFeature> srcList, List<MinMax<float>> rangeList)
        {
            foreach (ISVMFeature feature in srcList)
            {
                feature.NormarizeFeatures = new float[feature.Features.Length];

                for (int i = 0; i < feature.Features.Length; ++i)
                {
                    // A constant feature has no spread, so it is written as 0 instead of dividing
                    // by zero.
                    if (rangeList[i].Range == 0)
                    {
                        feature.NormarizeFeatures[i] = 0;
                    }
                    else
                    {
                        float normalized = (feature.Features[i] - rangeList[i].Min) / rangeList[i].Range;
                        feature.NormarizeFeatures[i] = normalized;
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes one new sample with ranges taken from training. Values outside the training
        /// range are clamped to 0 or 1 before the zero-range check, so a constant training feature
        /// still gives 0 or 1 for values outside it.
        /// </summary>
        public void SetNormalizeFeatures(ISVMFeature src, List<MinMax<float>> rangeList)
        {
            src.NormarizeFeatures = new float[src.Features.Length];

            for (int i = 0; i < src.Features.Length; ++i)
            {
                float value = src.Features[i];

                if (value < rangeList[i].Min)
                {
                    src.NormarizeFeatures[i] = 0;
                }
                else if (value > rangeList[i].Max)
                {
                    src.NormarizeFeatures[i] = 1;
                }
                else if (rangeList[i].Range == 0)
                {
                    src.NormarizeFeatures[i] = 0;
                }
                else
                {
                    float normalized = (value - rangeList[i].Min) / rangeList[i].Range;
                    src.NormarizeFeatures[i] = normalized;
                }
            }
        }

        /// <summary>
        /// A layered histogram of 32-bit values: HGcoarse0 counts bits 16 to 23, HGcoarse1 counts
        /// bits 16 to 23 together with bits 8 to 15, and HGfine marks each full value as present or
        /// absent.
        /// </summary>
        private struct HierarichicalHG
        {
            private const int C256 = 256;
            private const int XFF = 255;

            public int[] HGcoarse0;
            public int[,] HGcoarse1;
            public System.Collections.BitArray HGfine;

            /// <summary>
            /// The constructor must be used, because a default struct leaves all three arrays null.
            /// Copies of the struct share the same arrays.
            /// </summary>
            public HierarichicalHG(int bitSize)
            {
                this.HGcoarse0 = new int[C256];
                this.HGcoarse1 = new int[C256, C256];
                this.HGfine = new BitArray(bitSize);
            }

            /// <summary>
            /// Adds the ints from index start up to, but not including, end of one row. Each value
            /// must be non-negative and below the BitArray length.
            /// </summary>
            public unsafe void AddX(byte* ptr, int start, int end)
            {
                int* first = (int*)ptr + start;
                int* last = (int*)ptr + end;
                while (first < last)
                {
                    int value = *first;

                    // Example: value 0x123456 increments HGcoarse0[0x12] and HGcoarse1[0x12,
                    // 0x34].
                    this.HGcoarse0[(value >> 16) & XFF]++;
                    this.HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF]++;
                    // The fine layer records presence rather than a count, so removing one of two
                    // equal values clears the bit.
                    this.HGfine.Set(value, true);

                    ++first;
                }
            }

            /// <summary>
            /// Reverses AddX over the same index range.
            /// </summary>
            public unsafe void SubX(byte* ptr, int start, int end)
            {
                int* first = (int*)ptr + start;
                int* last = (int*)ptr + end;
                while (first < last)
                {
                    int value = *first;

                    this.HGcoarse0[(value >> 16) & XFF]--;
                    this.HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF]--;
                    this.HGfine.Set(value, false);

                    ++first;
                }
            }


            /// <summary>
            /// Walks down a column from ptr, moving one widthStep per element, for end - start
            /// elements. start only sets the count, not the starting position.
            /// </summary>
            public unsafe void AddY(byte* ptr, int widthStep, int start, int end)
            {
                byte* first = ptr;
                byte* last = first + (end - start) * widthStep;
                while (first < last)
                {
                    int value = *(int*)first;

                    this.HGcoarse0[(value >> 16) & XFF]++;
                    this.HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF]++;
                    this.HGfine.Set(value, true);

                    first += widthStep;
                }
            }

            /// <summary>
            /// Reverses AddY over the same number of rows.
            /// </summary>
            public unsafe void SubY(byte* ptr, int widthStep, int start, int end)
            {
                byte* first = ptr;
                byte* last = first + (end - start) * widthStep;
                while (first < last)
                {
                    int value = *(int*)first;

                    this.HGcoarse0[(value >> 16) & XFF]--;
                    this.HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF]--;
                    this.HGfine.Set(value, false);

                    first += widthStep;
                }
            }
        }

        /// <summary>
        /// Eight neighbour offsets with y pointing down, starting straight up and going clockwise.
        /// Index i and index (i + 4) % 8 are opposite directions.
        /// </summary>
        static int[] DIR_X_OFFSET = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };
        static int[] DIR_Y_OFFSET = new int[] { -1, -1, 0, 1, 1, 1, 0, -1 };
        /// <summary>
        /// Length of one diagonal step, used beside the unit steps of the direction tables.
        /// </summary>
        static float SQRT2 = 1.41421356f;
        /// <summary>
        /// A fixed palette of twelve colors.
        /// </summary>
        static List<Color> colorList = new List<Color>()
        {
            Colors.LightPink,
            Colors.SpringGreen,
            Colors.Yellow,
            Colors.Aqua,
            Colors.Plum,
            Colors.Khaki,
            Colors.LawnGreen,
            Colors.RoyalBlue,
            Colors.Crimson,
            Colors.DarkGoldenrod,
            Colors.DarkOrchid,
            Colors.DarkSeaGreen
        };
    }
}
