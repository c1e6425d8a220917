/*
 * Provides locally varying binarization and binary morphology (dilation, erosion, closing,
 * opening) for multi-slice images, with every slice handled in its own ParallelFor iteration that
 * can stop through the isStoping callback. DynamicSigmaThreshold labels the excluded regions found
 * by ThresholdSigma and gets one sigma per slice. It fills each region with the mean intensity
 * along its border, computed by GetBoundaryMeanIntensity and CheckBoundaryPixel, then marks pixels
 * whose excess over a box blur is above the scaled sigma. The circle operations choose one of
 * three implementations by comparing size with two class constants: an OpenCV ellipse structuring
 * element, a mask-based routine, or repeated Filter2D plus Threshold passes with kernels from
 * CreateCircleKernel on a padded canvas. The overloads that return an image allocate a U8 result
 * of the same size and slice count and release it if an AbortedException escapes.
 */
namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OpenCvSharp;

    public partial class ImageProcessor
    {
        /// <summary>
        /// Sigmaしきい値をピクセルごとに変化させて二値化する。
        /// ブロブ図にしきい値画像を乗算する前に使われるのと同じアルゴリズムで、
        /// テストのために移植したメソッド。
        /// </summary>
        /// <param name="src">[IN] 対象となるIImageData（たぶんフォワード図）</param>
        /// <param name="maskSize">[IN] Sigma二値化で使用する平滑化フィルタのサイズ</param>
        /// <param name="thresholdFactor">[IN] Sigma二値化で使用する倍率</param>
        /// <param name="truncateThresholdFactor">[IN] 除外領域のSigmaを指定するための倍率</param>
        /// <param name="userThreshold">[IN] 二値化で使用する輝度値の下限</param>
        /// <param name="dst">[OUT] 結果を格納するIImageData</param>
        public unsafe void DynamicSigmaThreshold(IImageData src, int maskSize, double thresholdFactor, double truncateThresholdFactor, double userThreshold, IImageData dst)
        {
            // Input must be single-channel float (F32) and the output 8-bit (U8), because the
            // pixel loops below read src rows as float and write dst rows as bytes.
            if (src == null || src.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            // The mask must be odd and within 3..10001, so the box blur window has a centre pixel;
            // for example 15 passes, while 14 or 1 throws.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 10001)
                throw new ArgumentException("Invalid Parameter", "maskSize");
            // Both factors are used as divisors further down (2.5 / truncateThresholdFactor and
            // sigmaArray[i] / thresholdFactor), so zero is rejected; negative values are not
            // checked.
            if (thresholdFactor == 0D || truncateThresholdFactor == 0D)
                throw new ArgumentException("Invalid Parameter", "thresholdFactor or truncateThresholdFactor");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            // Everything after this point dereferences the concrete OcvImageData, so src and dst
            // must be of that type; any other implementation gives null here and fails at first
            // use.
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 除外領域を求め、領域ごとに分割する
            double[] dummy;
            // Receives one sigma per slice and is indexed by slice number in the parallel loop;
            // the other out array from ThresholdSigma is not used.
            double[] sigmaArray;
            // The truncate factor is passed inverted and scaled; for example
            // truncateThresholdFactor 1.0 gives 2.5, and 2.0 gives 1.25.
            IImageData thresholdSigma = ThresholdSigma(o_src, userThreshold, 2.5 / truncateThresholdFactor, out dummy, out sigmaArray);
            // The label image is read below as one uint per pixel, where 0 and uint.MaxValue mean
            // outside any region and a label n from 1 upwards selects element n - 1 of the
            // per-region arrays.
            OcvImageData labelSigma = DivideEachRegion(thresholdSigma) as OcvImageData;
            // Only the labelled image is needed from here on, so the intermediate is disposed
            // before the per-slice work starts.
            thresholdSigma.Dispose();

            // スレッド数を超えない範囲でMulti-Thread
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // 対象画像の領域を抽出し、最大ラベルを求める
                var labelInfos = labelSigma.Feature2D.LabelInfoList
                    .Where(item => item.Z == i);
                // Labels are collected per slice (Z == i), so maxLabel is the highest label on
                // this slice only, and 0 when it has none; that makes GetBoundaryMeanIntensity
                // return an empty array and sends control to the clone branch.
                uint maxLabel = labelInfos.Count() > 0 ? labelInfos.Max(item => item.Label2D) : 0;

                // 領域ごとの境界の平均輝度値
                double[] boundaryMean = GetBoundaryMeanIntensity(o_src.OImage[i], labelSigma.OImage[i], maxLabel);

                // The src row pointer and stride are shared by both pixel passes; the stride is in
                // bytes, so each row start is computed in bytes and only then cast to float.
                byte* srcPtr = o_src.OImage[i].ImageDataPtr;
                int srcStep = o_src.OImage[i].WidthStep;

                IplImage filterImage;
                // A non-empty array means the slice has at least one region to fill; otherwise the
                // original slice is blurred unchanged.
                if (boundaryMean.Length != 0)
                {
                    uint* dummyCheck = null;
                    byte* labelPtr = labelSigma.OImage[i].ImageDataPtr;
                    int labelStep = labelSigma.OImage[i].WidthStep;

                    // The filled image has the same size as src and is single-channel float, so
                    // the same float row addressing applies to it.
                    filterImage = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(src.Width, src.Height), BitDepth.F32, 1);

                    byte* filterPtr = filterImage.ImageDataPtr;
                    int filterStep = filterImage.WidthStep;

                    // 領域内のピクセルは領域の境界の平均輝度値で塗り、
                    // 領域外のピクセルは元画像の輝度値をそのまま使う
                    for (int y = 0; y < src.Height; y++)
                    {
                        // Each row start is recomputed from WidthStep instead of continuing from
                        // the previous row, because the stride can be larger than Width * 4 bytes.
                        float* filterCurrent = (float*)(filterPtr + filterStep * y);
                        float* srcCurrent = (float*)(srcPtr + srcStep * y);
                        uint* labelCurrent = (uint*)(labelPtr + labelStep * y);

                        for (int x = 0; x < src.Width; x++)
                        {
                            // A pixel with label 3, for example, takes boundaryMean[2], so the
                            // blur below sees every region as flat at its border level; pixels
                            // labelled 0 or uint.MaxValue keep their own intensity.
                            if (*labelCurrent != 0 && *labelCurrent != uint.MaxValue)
                            {
                                *filterCurrent = (float)boundaryMean[*labelCurrent - 1];
                            }
                            else
                            {
                                *filterCurrent = *srcCurrent;
                            }

                            filterCurrent++;
                            srcCurrent++;
                            labelCurrent++;
                        }
                    }
                }
                else
                {
                    // With no regions on this slice, the blur runs on a plain copy of the source
                    // slice.
                    filterImage = o_src.OImage[i].Clone();
                }

                // 平滑化した画像との差分を求める
                IplImage src_f = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // Box blur over a maskSize × maskSize window gives the local mean of the filled
                // image.
                OpenCvSharp.Cv.Smooth(filterImage, src_f, OpenCvSharp.SmoothType.Blur, maskSize);

                IplImage diffImage = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // The difference is positive where a pixel is brighter than its local mean; inside
                // regions it is computed from the filled values, not from the original pixels.
                OpenCvSharp.Cv.Sub(filterImage, src_f, diffImage);

                // Both intermediate images are freed as soon as the difference exists; only
                // diffImage is needed for the threshold pass.
                OpenCvSharp.Cv.ReleaseImage(filterImage);
                OpenCvSharp.Cv.ReleaseImage(src_f);

                // Sigmaに倍率をかけてしきい値とする
                var sigma = sigmaArray[i] / thresholdFactor;

                // The threshold is the slice's sigma divided by thresholdFactor; for example sigma
                // 12.0 with factor 3.0 gives 4.0.
                byte* outImagePtr = o_dst.OImage[i].ImageDataPtr;
                int outImageStep = o_dst.OImage[i].WidthStep;
                byte* diffPtr = diffImage.ImageDataPtr;
                int diffStep = diffImage.WidthStep;
                for (int y = 0; y < src.Height; ++y)
                {
                    byte* dest = outImagePtr + outImageStep * y;
                    // src1 reads the original slice, not the filled one, so the userThreshold test
                    // always uses the real intensity, while src2 carries the filled-and-blurred
                    // difference.
                    float* src1 = (float*)(srcPtr + srcStep * y);
                    float* src2 = (float*)(diffPtr + diffStep * y);

                    // Both tests must hold: with userThreshold 100 and sigma 4.0, a pixel of 150
                    // with difference 6 becomes 255, while the same pixel with difference 3, or a
                    // pixel of 90, becomes 0.
                    for (int x = 0; x < src.Width; x++)
                    {
                        //二値化
                        if (*src1 > userThreshold && *src2 > sigma)
                            *dest = 255;
                        else
                            *dest = 0;

                        dest++;
                        src1++;
                        src2++;
                    }
                }

                // Every temporary image is created and released inside the iteration, so parallel
                // iterations share only read-only inputs and each writes to its own dst slice.
                OpenCvSharp.Cv.ReleaseImage(diffImage);
            });
            // The label image is shared by all slices and is disposed only after ParallelFor has
            // returned.
            labelSigma.Dispose();
        }

        /// <summary>
        /// Returns, for each label 1..maxLabel at index label - 1, the mean src intensity of that
        /// region's boundary pixels, meaning region pixels with at least one 4-neighbour labelled 0
        /// or uint.MaxValue. The scan is split into the interior, the top and bottom rows, and the
        /// left and right columns, so that no neighbour read falls outside the image; the four
        /// corner pixels are never visited. Every label in the image must be at most maxLabel, or
        /// the array index goes out of range.
        /// </summary>
        private unsafe double[] GetBoundaryMeanIntensity(OpenCvSharp.IplImage src, OpenCvSharp.IplImage label, uint maxLabel)
        {
            // An empty array is how DynamicSigmaThreshold learns that the slice has no regions.
            if (maxLabel == 0)
                return new double[] { };

            byte* labelPtr = label.ImageDataPtr;
            int labelStep = label.WidthStep;

            byte* srcPtr = src.ImageDataPtr;
            int srcStep = src.WidthStep;

            // 上下左右の隣接ピクセルへのオフセット
            int[] pointerOffsetArray = new int[] { -4, 4, -labelStep, labelStep };

            // Both arrays are indexed by label - 1; intensitySum later holds the means in place
            // and is returned.
            double[] intensitySum = new double[maxLabel];
            int[] boundaryCount = new int[maxLabel];

            // 画像の内側を走査
            for (int y = 1; y < src.Height - 1; y++)
            {
                // The extra 4 bytes skip column 0 in both images; since float and uint are both 4
                // bytes, the two pointers stay on the same column.
                uint* labelCurrent = (uint*)(labelPtr + labelStep * y + 4);
                float* srcCurrent = (float*)(srcPtr + srcStep * y + 4);

                for (int x = 1; x < src.Width - 1; x++)
                {
                    // Interior pixels get all four neighbours checked.
                    CheckBoundaryPixel(labelCurrent, srcCurrent, pointerOffsetArray, ref intensitySum, ref boundaryCount);

                    labelCurrent++;
                    srcCurrent++;
                }
            }

            // 上下
            uint* topLabel = (uint*)(labelPtr + 4);
            // The top row starts at column 1 (byte 4) of row 0, and the bottom row at column 1 of
            // row Height - 1.
            float* topSrc = (float*)(srcPtr + 4);

            uint* bottomLabel = (uint*)(labelPtr + labelStep * (src.Height - 1) + 4);
            float* bottomSrc = (float*)(srcPtr + srcStep * (src.Height - 1) + 4);

            // Edge rows check only their left and right neighbours, because the row above the top
            // or below the bottom lies outside the image.
            int[] pointerOffsetArray2 = new int[] { -4, 4 };

            // Columns 1..Width-2 are walked, so the corner pixels are left out of the top and
            // bottom rows as well.
            for (int x = 1; x < src.Width - 1; x++)
            {
                CheckBoundaryPixel(topLabel, topSrc, pointerOffsetArray2, ref intensitySum, ref boundaryCount);
                CheckBoundaryPixel(bottomLabel, bottomSrc, pointerOffsetArray2, ref intensitySum, ref boundaryCount);
                topLabel++;
                topSrc++;

                bottomLabel++;
                bottomSrc++;
            }

            // 左右
            uint* leftLabel = (uint*)(labelPtr + labelStep);
            float* leftSrc = (float*)(srcPtr + srcStep);

            // The int* cast makes the addition count whole 4-byte pixels; with a width of 512, for
            // example, the pointer lands at byte 2044 of row 1, the last column.
            uint* rightLabel = (uint*)((int*)(labelPtr + labelStep) + (src.Width - 1));
            float* rightSrc = (float*)((int*)(srcPtr + srcStep) + (src.Width - 1));

            // Edge columns check only the pixels above and below.
            int[] pointerOffsetArray3 = new int[] { -labelStep, labelStep };

            for (int y = 1; y < src.Height - 1; y++)
            {
                CheckBoundaryPixel(leftLabel, leftSrc, pointerOffsetArray3, ref intensitySum, ref boundaryCount);
                CheckBoundaryPixel(rightLabel, rightSrc, pointerOffsetArray3, ref intensitySum, ref boundaryCount);

                // Moving down one row means adding the row stride in bytes, so the pointer goes
                // through byte* before the addition.
                leftLabel = (uint*)((byte*)leftLabel + labelStep);
                leftSrc = (float*)((byte*)leftSrc + srcStep);

                rightLabel = (uint*)((byte*)rightLabel + labelStep);
                rightSrc = (float*)((byte*)rightSrc + srcStep);
            }

            // Converts sums to means in place; a sum of 300 over 3 boundary pixels gives 100, and
            // a label with no boundary pixel gets 0.
            for (int i = 0; i < intensitySum.Length; i++)
            {
                intensitySum[i] = boundaryCount[i] != 0 ? intensitySum[i] / boundaryCount[i] : 0;
            }

            return intensitySum;
        }

        /// <summary>
        /// Adds the pixel's intensity once to its label's total when any of the given neighbour
        /// offsets points at a pixel labelled 0 or uint.MaxValue; the break makes a pixel with
        /// several outside neighbours count only once. The arrays are changed element by element,
        /// so the caller's arrays receive the sums.
        /// </summary>
        private unsafe void CheckBoundaryPixel(uint* label_pointer_i, float* src_pointer_f,
            int[] pointerOffsetArray, ref double[] intensitySum, ref int[] boundaryCount)
        {
            // The label value is reused below as the index n - 1; it is read only when it is
            // neither 0 nor uint.MaxValue, so n - 1 cannot wrap around.
            uint n = *label_pointer_i;

            // 領域内のピクセルの場合
            if (*label_pointer_i != 0 && *label_pointer_i != uint.MaxValue)
            {
                for (int i = 0; i < pointerOffsetArray.Length; i++)
                {
                    // 隣接ピクセルが領域外であれば境界ピクセルとして加算
                    if (*(uint*)((byte*)label_pointer_i + pointerOffsetArray[i]) == uint.MaxValue ||
                        *(uint*)((byte*)label_pointer_i + pointerOffsetArray[i]) == 0)
                    {
                        intensitySum[n - 1] += *src_pointer_f;
                        boundaryCount[n - 1]++;
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Returns the result of FilterLabels with the IsSkeleton flag copied from src; both images
        /// must be OcvImageData for the cast and the assignment to work.
        /// </summary>
        public IImageData BinarizeRegion(IImageData src)
        {
            var ret = FilterLabels(src);
            (ret as OcvImageData).IsSkeleton = (src as OcvImageData).IsSkeleton;
            return ret;
        }

        /// <summary>
        /// Allocates a U8 result with the same width, height and slice count as src and fills it
        /// through the overload below; if processing is aborted, the half-written result is
        /// released before the exception is rethrown.
        /// </summary>
        public IImageData DilationCircle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                // Argument validation happens inside this call, so an invalid size or image type
                // is reported from here.
                DilationCircle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        /// <summary>
        /// Chooses an implementation by size: below Original_Mode_Threshold_For_Binarize_Morphology
        /// it uses the OpenCV path, below FFT_Mode_Threshold_For_Binarize_Morphology the mask-based
        /// path, and otherwise the kernel-filter path. All three take the same arguments and write
        /// into dst slice by slice.
        /// </summary>
        public void DilationCircle(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            // Size must be odd and at least 3, so size / 2 lands on the exact centre pixel; for
            // example size 7 gives anchor 3.
            if (size % 2 == 0 || size < 3)
                throw new ArgumentException("Invalid Parameter", "size");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            if (size < Original_Mode_Threshold_For_Binarize_Morphology)
            {
                DilationCircle_OpenCV(src, size, dst);
            }
            else if (size < FFT_Mode_Threshold_For_Binarize_Morphology)
            {
                DilationCircle_Original(src, size, dst);
            }
            else
            {
                DilationCircle_FFT(src, size, dst);
            }
        }

        internal void DilationCircle_OpenCV(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // A single ellipse structuring element of size × size, anchored at its centre, is
            // shared read-only by all parallel iterations and released in finally once every slice
            // has finished or the loop has been aborted.
            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    OpenCvSharp.Cv.Dilate(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }

        internal void DilationCircle_Original(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            // offsetSize is the radius; for example size 21 gives 10.
            int offsetSize = size / 2;

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // The last argument is 255 for dilation, while ErosionCircle_Original passes 0
                    // to the same routine.
                    DilationAndErosionCircle(o_src.OImage[i], o_dst.OImage[i], size, offsetSize, 255);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
        }

        internal void DilationCircle_FFT(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Each tuple holds a CvMat used as the Filter2D kernel, the threshold applied after
            // filtering, and a repeat count; the list is shared by all slices and each CvMat is
            // disposed in finally.
            var kernelInfo = CreateCircleKernel(size);
            int halfSize = size / 2;
            // The canvas is padded by twice the radius; for example size 101 gives halfSize 50 and
            // a padding of 100.
            int offsetTemp = halfSize * 2;

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // The padding is filled with 0 for dilation, while ErosionCircle_FFT pads with
                    // 255.
                    IplImage expanded = ChangeCanvasSize(o_src.OImage[i], offsetTemp, 0);
                    IplImage dilationianTemp = new IplImage(expanded.Width, expanded.Height, expanded.Depth, expanded.NChannels);

                    DilationCircle_FFT_Main(expanded, kernelInfo, dilationianTemp);

                    // Copies the region at offset offsetTemp of the padded result back into the
                    // destination slice, which has the original size.
                    ClipImage(dilationianTemp, o_dst.OImage[i], offsetTemp);

                    OpenCvSharp.Cv.ReleaseImage(expanded);
                    OpenCvSharp.Cv.ReleaseImage(dilationianTemp);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                foreach (var item in kernelInfo)
                {
                    item.Item1.Dispose();
                }
            }
        }

        public IImageData DilationRectangle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                DilationRectangle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        public void DilationRectangle(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (size % 2 == 0 || size < 3)
                throw new ArgumentException("Invalid Parameter", "size");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            
            // Rectangle dilation always uses the OpenCV structuring element, whatever the size;
            // the validation is the same as for the circle version.
            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    OpenCvSharp.Cv.Dilate(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }

        /// <summary>
        /// Allocates a U8 result like DilationCircle and releases it when an AbortedException
        /// escapes.
        /// </summary>
        public IImageData ErosionCircle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                ErosionCircle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        public void ErosionCircle(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (size % 2 == 0 || size < 3)
                throw new ArgumentException("Invalid Parameter", "size");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            // Uses the same size thresholds and the same three kinds of implementation as
            // DilationCircle.
            if (size < Original_Mode_Threshold_For_Binarize_Morphology)
            {
                ErosionCircle_OpenCV(src, size, dst);
            }
            else if (size < FFT_Mode_Threshold_For_Binarize_Morphology)
            {
                ErosionCircle_Original(src, size, dst);
            }
            else
            {
                ErosionCircle_FFT(src, size, dst);
            }
        }

        internal void ErosionCircle_OpenCV(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Same ellipse element as the dilation path, applied with Erode.
            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    OpenCvSharp.Cv.Erode(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }

        internal void ErosionCircle_Original(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            int offsetSize = size / 2;

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // Same routine as dilation, with 0 as the last argument instead of 255.
                    DilationAndErosionCircle(o_src.OImage[i], o_dst.OImage[i], size, offsetSize, 0);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
        }

        internal void ErosionCircle_FFT(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            var kernelInfo = CreateCircleKernel(size);
            int halfSize = size / 2;
            int offsetTemp = halfSize * 2;

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // Pads with 255, the opposite of dilation's 0, and uses the same padding width
                    // of twice the radius.
                    IplImage expanded = ChangeCanvasSize(o_src.OImage[i], offsetTemp, 255);
                    IplImage erosionTemp = new IplImage(expanded.Width, expanded.Height, expanded.Depth, expanded.NChannels);

                    // Erosion is carried out by complementing, dilating and complementing again
                    // (see ErosionCircle_FFT_Main).
                    ErosionCircle_FFT_Main(expanded, kernelInfo, erosionTemp);

                    ClipImage(erosionTemp, o_dst.OImage[i], offsetTemp);

                    OpenCvSharp.Cv.ReleaseImage(expanded);
                    OpenCvSharp.Cv.ReleaseImage(erosionTemp);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                foreach (var item in kernelInfo)
                {
                    item.Item1.Dispose();
                }
            }
        }

        public IImageData ErosionRectangle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                ErosionRectangle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        public void ErosionRectangle(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (size % 2 == 0 || size < 3)
                throw new ArgumentException("Invalid Parameter", "size");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Rectangular element centred at size / 2; no size-based dispatch.
            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    OpenCvSharp.Cv.Erode(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }

        public IImageData ClosingCircle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                ClosingCircle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        /// <summary>
        /// Dispatches by size exactly like DilationCircle, but checks no arguments itself; the
        /// OpenCV path expects valid U8 OcvImageData inputs.
        /// </summary>
        public void ClosingCircle(IImageData src, int size, IImageData dst)
        {
            if (size < Original_Mode_Threshold_For_Binarize_Morphology)
            {
                ClosingCircle_OpenCV(src, size, dst);
            }
            else if (size < FFT_Mode_Threshold_For_Binarize_Morphology)
            {
                ClosingCircle_Original(src, size, dst);
            }
            else
            {
                ClosingCircle_FFT(src, size, dst);
            }
        }

        internal void ClosingCircle_OpenCV(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // The clone serves only as the work buffer that MorphologyEx needs for
                    // closing; it is released in the same iteration.
                    IplImage temp = OpenCvSharp.Cv.CloneImage(o_src.OImage[i]);
                    OpenCvSharp.Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], temp, kernel, MorphologyOperation.Close);
                    OpenCvSharp.Cv.ReleaseImage(temp);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }

        internal void ClosingCircle_Original(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            int offsetSize = size / 2;

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // Calls the IplImage overload below, one slice per iteration.
                    ClosingCircle(o_src.OImage[i], o_dst.OImage[i], size, offsetSize);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
        }

        /// <summary>
        /// Convert the image by Closing arithmetic.
        /// </summary>
        /// <param name="src">Image to be converted</param>
        /// <param name="dst">Image after conversion</param>
        /// <param name="size">Mask size</param>
        /// <param name="offsetSize">Number of pixels to drag</param>
        private void ClosingCircle(IplImage src, IplImage dst, int size, int offsetSize)
        {
            // The padding is twice the radius; for example size 15 gives offsetSize 7 and a
            // padding of 14 on the canvas.
            int allocatedSize = offsetSize * 2;

            // Copy the entire image with a blank area corresponding to the maximum value
            IplImage expanded = ChangeCanvasSize(src, allocatedSize, 0);

            // Create a mask
            MorphologyMask maskImageData = MorphologyMask.CreateCircleMaskOffset(size, offsetSize, expanded.WidthStep);

            // Processing through white
            IplImage dilationTemp = Morphology_Base(expanded, allocatedSize, maskImageData, 255);

            // The padded source is no longer needed once the dilated image exists.
            OpenCvSharp.Cv.ReleaseImage(expanded);

            // Processing through black
            IplImage erosionTemp = Morphology_Base(dilationTemp, offsetSize, maskImageData, 0);

            OpenCvSharp.Cv.ReleaseImage(dilationTemp);

            // The padded result is cropped at allocatedSize back to the size of the destination
            // slice.
            ClipImage(erosionTemp, dst, allocatedSize);

            OpenCvSharp.Cv.ReleaseImage(erosionTemp);
        }

        internal void ClosingCircle_FFT(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            var kernelInfo = CreateCircleKernel(size);
            int halfSize = size / 2;
            // Closing runs two kernel passes, so the padding is four times halfSize; for example
            // size 101 gives 200.
            int offsetTemp = halfSize * 2 * 2;

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    IplImage expanded = ChangeCanvasSize(o_src.OImage[i], offsetTemp, 0);
                    IplImage dilationTemp = new IplImage(expanded.Width, expanded.Height, expanded.Depth, expanded.NChannels);

                    DilationCircle_FFT_Main(expanded, kernelInfo, dilationTemp);

                    // The erosion writes its result back into expanded, reusing that buffer, which
                    // is why ClipImage reads from expanded and not from dilationTemp.
                    ErosionCircle_FFT_Main(dilationTemp, kernelInfo, expanded);

                    ClipImage(expanded, o_dst.OImage[i], offsetTemp);

                    OpenCvSharp.Cv.ReleaseImage(expanded);
                    OpenCvSharp.Cv.ReleaseImage(dilationTemp);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                foreach (var item in kernelInfo)
                {
                    item.Item1.Dispose();
                }
            }
        }

        /// <summary>
        /// Erosion by duality: the slice is complemented with Not, dilated with the same kernels,
        /// and complemented again into o_dst, which gives the erosion when the kernel is symmetric,
        /// as a circle is.
        /// </summary>
        private void ErosionCircle_FFT_Main(IplImage o_src, List<Tuple<OpenCvSharp.CvMat, double, int>> kernelInfo, IplImage o_dst)
        {
            var o_src_reverse = new IplImage(o_src.Width, o_src.Height, o_src.Depth, o_src.NChannels);
            OpenCvSharp.Cv.Not(o_src, o_src_reverse);

            var tmp = new IplImage(o_src.Width, o_src.Height, o_src.Depth, o_src.NChannels);

            DilationCircle_FFT_Main(o_src_reverse, kernelInfo, tmp);

            OpenCvSharp.Cv.Not(tmp, o_dst);

            OpenCvSharp.Cv.ReleaseImage(o_src_reverse);
            OpenCvSharp.Cv.ReleaseImage(tmp);
        }

        /// <summary>
        /// Dilates by applying each kernel in list order Item3 times; every step filters into a
        /// float buffer and thresholds back to 255 or 0 at Item2. The work happens on a clone, so
        /// o_src stays unchanged, and kernelInfo must not be empty because the last kernel is
        /// always used.
        /// </summary>
        private void DilationCircle_FFT_Main(IplImage o_src, List<Tuple<OpenCvSharp.CvMat, double, int>> kernelInfo, IplImage o_dst)
        {
            var orgIamge = o_src.Clone();
            var temp = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(o_src.Width, o_src.Height), BitDepth.F32, 1);

            Tuple<OpenCvSharp.CvMat, double, int> lastKernel = null;

            // The total number of steps is the sum of all repeat counts; one step is held back so
            // that the final application can write straight into o_dst.
            int sum = 0;
            foreach (var item in kernelInfo)
            {
                sum += item.Item3;
                lastKernel = item;
            }
            sum += -1;

            int count = 0;
            // With counts [1, 2], for example: sum is 2, the loop applies kernel 0 once and kernel
            // 1 once, and the call after the loop applies kernel 1 a second time into o_dst, so
            // each kernel runs exactly Item3 times.
            for (int i = 0; i < kernelInfo.Count; i++)
            {
                if (count == sum)
                {
                    break;
                }

                var kernels = kernelInfo[i];

                for (int j = 0; j < kernels.Item3; j++)
                {
                    if (count == sum)
                    {
                        break;
                    }

                    // An anchor of (-1, -1) centres the kernel; the filter response goes into the
                    // float buffer so that the threshold compares unclamped sums.
                    OpenCvSharp.Cv.Filter2D(orgIamge, temp, kernels.Item1, new OpenCvSharp.CvPoint(-1, -1));
                    OpenCvSharp.Cv.Threshold(temp, orgIamge, kernels.Item2, 255, ThresholdType.Binary);

                    count++;
                }
            }

            // The final step always uses the last kernel and writes straight to o_dst, so o_dst
            // needs no separate copy.
            OpenCvSharp.Cv.Filter2D(orgIamge, temp, lastKernel.Item1, new OpenCvSharp.CvPoint(-1, -1));
            OpenCvSharp.Cv.Threshold(temp, o_dst, lastKernel.Item2, 255, ThresholdType.Binary);

            OpenCvSharp.Cv.ReleaseImage(orgIamge);
            OpenCvSharp.Cv.ReleaseImage(temp);
        }

        /// <summary>
        /// Allocates a U8 result and releases it when an AbortedException escapes, like the other
        /// allocating overloads.
        /// </summary>
        public IImageData ClosingRectangle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                ClosingRectangle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        public void ClosingRectangle(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (size % 2 == 0 || size < 3)
                throw new ArgumentException("Invalid Parameter", "size");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Rectangular element centred at size / 2; closing is done by OpenCV MorphologyEx with
            // a cloned work buffer per slice.
            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    IplImage temp = OpenCvSharp.Cv.CloneImage(o_src.OImage[i]);
                    OpenCvSharp.Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], temp, kernel, MorphologyOperation.Close);
                    OpenCvSharp.Cv.ReleaseImage(temp);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }

        /// <summary>
        /// Allocates a U8 result and releases it when an AbortedException escapes, like the other
        /// allocating overloads.
        /// </summary>
        public IImageData OpeningCircle(IImageData src, int size)
        {
            IImageData dst = null;
            try
            {
                dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

                OpeningCircle(src, size, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        public void OpeningCircle(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (size % 2 == 0 || size < 3)
                throw new ArgumentException("Invalid Parameter", "size");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            // Uses the same size thresholds as DilationCircle to choose between the OpenCV,
            // mask-based and kernel-filter implementations.
            if (size < Original_Mode_Threshold_For_Binarize_Morphology)
            {
                OpeningCircle_OpenCV(src, size, dst);
            }
            else if (size < FFT_Mode_Threshold_For_Binarize_Morphology)
            {
                OpeningCircle_Original(src, size, dst);
            }
            else
            {
                OpeningCircle_FFT(src, size, dst);
            }
        }

        internal void OpeningCircle_OpenCV(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Ellipse element centred at size / 2, shared by all slices and released in finally.
            var kernel = OpenCvSharp.Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    // MorphologyEx needs a work image for the opening; a clone of the slice serves
                    // as that buffer and is released in the same iteration.
                    IplImage temp = OpenCvSharp.Cv.CloneImage(o_src.OImage[i]);
                    OpenCvSharp.Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], temp, kernel, MorphologyOperation.Open);
                    OpenCvSharp.Cv.ReleaseImage(temp);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                OpenCvSharp.Cv.ReleaseStructuringElement(kernel);
            }
        }
    }
}
