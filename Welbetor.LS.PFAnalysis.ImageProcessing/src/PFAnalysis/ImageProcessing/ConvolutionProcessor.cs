/*
 * Builds Gabor filter banks and circular averaging kernels as single-channel float CvMat objects
 * and applies them to 32-bit float images with Cv.Filter2D. CreateGaborMask produces the bank.
 * GaborImage or the three-argument AvgGaborImage convolves with each real part and keeps absolute
 * values. The circle-mask helpers supply a kernel that sums to 1, used for averaging and for local
 * mean and standard-deviation images. The CenterPoint methods compute the same kernel-weighted
 * statistics for the kernel-sized window at the image centre only. Returned kernels are newly
 * allocated and released by the caller.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 画像データのたたみこみ演算器
    /// </summary>
    internal class ConvolutionProcessor
    {
        /// <summary>
        ///  特徴抽出用のガボールマスク生成
        /// </summary>
        /// <typeparam name="stage">スケール階層数</typeparam>
        /// <typeparam name="orientation">回転方向数</typeparam>
        /// <param name="Ul">ガプール変換に用いる下限周波数</param>
        /// <param name="Uh">ガプール変換に用いる上限周波数</param>
        /// <param name="maskSize">マスクの大きさ</param>
        /// <returns>ガボールマスク</returns>
        public static CvMat[][] CreateGaborMask(int stage, int orientation, float Ul, float Uh, int maskSize)
        {
            // The bank is scale-major: entry (i-1)·orientation + (j-1) holds scale i and
            // orientation j. So 7 scales and 6 orientations give 42 entries, and entries 0 to 5
            // are the six orientations of scale 1.
            CvMat[][] arr = new CvMat[stage * orientation][];
            int k = 0;
            for (int i = 1; i < stage + 1; i++)
            {
                for (int j = 1; j < orientation + 1; j++)
                {
                    arr[k] = CreateOneGaborMask(i, j, stage, orientation, Ul, Uh, maskSize);
                    k++;
                }
            }
            return arr;
        }

        /// <summary>
        ///  特徴抽出用のガボールマスク生成
        /// </summary>
        /// <typeparam name="s">スケールインデックス</typeparam>
        /// <typeparam name="n">回転方向インデックスを指定する引数</typeparam>
        /// <typeparam name="stage">スケール階層数</typeparam>
        /// <typeparam name="orientation">回転方向数</typeparam>
        /// <param name="Ul">ガプール変換に用いる下限周波数</param>
        /// <param name="Uh">ガプール変換に用いる上限周波数</param>
        /// <param name="maskSize">マスクの大きさ</param>
        /// <returns>ガボールマスク</returns>
        public static unsafe CvMat[] CreateOneGaborMask(int s, int n, int stage, int orientation, float Ul, float Uh, int maskSize)
        {
            // Index 0 is the cosine (real) kernel and index 1 the sine (imaginary) kernel of one
            // complex Gabor filter; the filtering methods in this class convolve only with index
            // 0.
            CvMat[] gaborKernel = new CvMat[2]{
                new CvMat(maskSize, maskSize, MatrixType.F32C1),
                new CvMat(maskSize, maskSize, MatrixType.F32C1)
            };

            // m is the frequency ratio between neighbouring scales, chosen so that stage-1 steps
            // of m span Uh/Ul; a single stage has no step, so m is 1.
            float a = Uh / Ul;
            float m;
            if (stage == 1)
            {
                m = 1.0f;
            }
            else
            {
                m = (float)Math.Pow(a, 1.0 / (stage - 1));
            }
            m = Math.Abs(m);
            // Centre frequency of scale s: s = stage gives Uh and s = 1 gives Uh/m^(stage-1),
            // which is Ul. Example: stage 3, Ul 0.1 and Uh 0.4 give m = 2 and u = 0.1, 0.2 and 0.4
            // for s = 1, 2 and 3.
            float u = Uh / (float)Math.Pow(m, stage - s);
            // sqrt(2 ln 2) converts a Gaussian's half width at half maximum into its standard
            // deviation. sigmaU follows from m and u, and k, built from the angular step
            // π/(2·orientation), is the cross-axis spread.
            float sigmaU = (m - 1) * u / ((m + 1) * (float)Math.Sqrt(2 * Math.Log(2)));
            float sigmaV = (float)-(2 * Math.Log(2)) * (float)Math.Pow(sigmaU, 2.0) / u;
            float k = (float)Math.Tan(Math.PI / (2 * orientation)) * (u + sigmaV) / (float)Math.Sqrt(2 * Math.Log(2) - (sigmaV * sigmaV) / (float)Math.Pow(sigmaU, 2.0));
            // The filter angle is π/orientation·(n-1), so 6 orientations give 0°, 30°, … 150°.
            // Half a turn is enough because the cosine kernel at θ+180° equals the one at θ.
            float Wa = (float)Math.Cos(Math.PI / orientation * (n - 1));
            float Wb = (float)Math.Sin(Math.PI / orientation * (n - 1));
            // Each spatial deviation is 1/(2π·spread) of the matching frequency spread. A
            // normalizes the 2-D Gaussian envelope to unit integral before the per-scale factor
            // m^(stage-s) is applied.
            float sigmaX = (float)(1.0 / (2 * Math.PI * sigmaU));
            float sigmaY = (float)(1.0 / (2 * Math.PI * k));
            float A = (float)(1.0 / (2.0 * Math.PI * sigmaX * sigmaY));
            byte* ptr1 = (byte*)gaborKernel[0].Data;
            byte* ptr2 = (byte*)gaborKernel[1].Data;
            int step1 = gaborKernel[0].Step;
            int step2 = gaborKernel[1].Step;
            for (int j = 0; j < maskSize; j++)
            {
                float y = j + 0.5f;
                float* ptr1_ = (float*)(ptr1);
                float* ptr2_ = (float*)(ptr2);
                for (int i = 0; i < maskSize; i++)
                {
                    float x = i + 0.5f;
                    // Samples sit at pixel centres (index + 0.5), measured from maskSize/2 with
                    // integer division, and are rotated so that xDash runs along the modulation
                    // direction and yDash across it.
                    float xDash = (x - maskSize / 2) * Wa + (y - maskSize / 2) * Wb;
                    float first = (float)Math.Pow(xDash, 2.0);
                    float yDash = (float)(Wa * (y - (maskSize / 2)) - (x - maskSize / 2) * Wb);
                    // Both kernels share the envelope A·m^(stage-s)·exp(-(x'²/σx² + y'²/σy²)/2)
                    // and differ only in the carrier, cosine or sine of 2π·u·x'. Rows advance by
                    // Step, which skips any row padding.
                    float second = (float)Math.Pow(yDash, 2.0);
                    *ptr1_ = (float)(Math.Pow(m, stage - s) * A * Math.Exp(-0.5 * (first / (float)Math.Pow(sigmaX, 2.0) + second / (float)Math.Pow(sigmaY, 2.0))) * Math.Cos(2 * Math.PI * (u * xDash)));
                    *ptr2_ = (float)(Math.Pow(m, stage - s) * A * Math.Exp(-0.5 * (first / (float)Math.Pow(sigmaX, 2.0) + second / (float)Math.Pow(sigmaY, 2.0))) * Math.Sin(2 * Math.PI * (u * xDash)));
                    ptr1_++;
                    ptr2_++;
                }
                ptr1 = ptr1 + step1;
                ptr2 = ptr2 + step2;
            }
            return gaborKernel;
        }

        /// <summary>
        /// ガボールフィルタ画像生成
        /// </summary>
        /// <param name="src">ガボールフィルタをかける画像</param>
        /// <param name="dst">ガボールフィルタをかけた画像</param>
        /// <param name="gaborKernel">ガボールマスク</param>
        public static void GaborImage(IplImage src, IplImage[] dst, CvMat[][] gaborKernel, int binning = 1)
        {
            // The output count follows dst.Length, not the bank size. With 6 destinations and a
            // 42-entry bank, only entries 0 to 5 are used, which in the scale-major layout are the
            // six orientations of scale 1.
            int orientation = dst.Length;
            CvPoint anchor = new CvPoint(-1, -1);
            Parallel.ForEach(Partitioner.Create(0, orientation), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    // Anchor (-1,-1) centres the kernel on each output pixel; the absolute
                    // real-part response then overwrites dst[i] in place. Each index writes only
                    // its own dst[i].
                    Cv.Filter2D(src, dst[i], gaborKernel[i][0], anchor);
                    Cv.Abs(dst[i], dst[i]);
                }
                return;
            });
        }

        /// <summary>
        /// 工程平均画像取得
        /// </summary>
        /// <param name="src">処理前</param>
        /// <param name="dst">処理後</param>
        /// <param name="kernel">平均化カーネル</param>
        public static void AvgGaborImage(IplImage[] src, IplImage[] dst, CvMat kernel, int binning = 1)
        {
            int orientation = dst.Length;
            CvPoint anchor = new CvPoint(-1, -1);
            Parallel.ForEach(Partitioner.Create(0, orientation), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    Cv.Filter2D(src[i], dst[i], kernel, anchor);
                }
            });
        }

        /// <summary>
        /// 特徴量画像取得
        /// </summary>
        /// <param name="src">処理前</param>
        /// <param name="dst">処理後</param>
        /// <param name="gaborKernel">ガボールマスク</param>
        /// <param name="kernel">平均化カーネル</param>
        public static void AvgGaborImage(IplImage src, IplImage[] dst, CvMat[][] gaborKernel, CvMat kernel)
        {
            int width = src.Width;
            int height = src.Height;
            int orientation = dst.Length;
            CvPoint anchor = new CvPoint(-1, -1);
            // One scratch F32 image is created per partition chunk, reused for every index in that
            // chunk and released at its end. The raw Gabor response is therefore never kept, and
            // threads never share a scratch image.
            Parallel.ForEach(Partitioner.Create(0, orientation), range =>
            {
                IplImage processImage = new IplImage(new CvSize(width, height), BitDepth.F32, 1);
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    // Convolve, take the absolute value, then average, so that dst[i] is the local
                    // mean Gabor magnitude.
                    Cv.Filter2D(src, processImage, gaborKernel[i][0], anchor);
                    Cv.Abs(processImage, processImage);
                    Cv.Filter2D(processImage, dst[i], kernel, anchor);
                }
                Cv.ReleaseImage(processImage);
            });
        }

        /// <summary>
        /// 円形状マスク画像作成
        /// </summary>
        /// <param name="maskSize">マスクサイズ</param>
        /// <returns>円形状マスク画像</returns>
        public static unsafe CvMat CreateCircleMask(int maskSize)
        {
            // Sizes of zero or less throw ArgumentException; this includes a hole size of 0 coming
            // from CreateAvgCircleMaskWithHole.
            if (maskSize <= 0)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            CvMat mask = new CvMat(maskSize, maskSize, MatrixType.F32C1);
            if (maskSize == 1)
            {
                *mask.DataSingle = 1;
                return mask;
            }
            int step = mask.Step;
            byte* maskPtr0 = (byte*)mask.Data;
            mask.SetZero();
            int centerOfImage = maskSize / 2;
            int centerOfMask = 0;
            int y = centerOfImage;
            int deltaD = 4;
            int deltaE = -8 * y + 8;
            // D is a midpoint-style decision value starting at the topmost row, y = maskSize/2.
            // deltaD (4, 12, 20, …) is added at each column step, and deltaE, which grows by 8, is
            // added when y steps one row inward.
            double D = 4 * y * y - 4 * y + 2 - maskSize * maskSize;
            // For odd sizes both halves start at the centre pixel. For even sizes the right and
            // lower spans start one pixel earlier, so for size 4 the spans cover columns 1-3 and
            // 0-2, together all four columns.
            int iniU = maskSize % 2 == 0 ? centerOfImage - 1 : centerOfImage;

            Action<int, int> fillRow = (int offset, int width) =>
            {
                float* ptr = (float*)(maskPtr0 + offset);
                for (int j = 0; j < width; j++)
                {
                    *ptr = 1;
                    ptr++;
                }
            };

            int centerOfImageAt2 = centerOfImage;
            // Walks one octant, with centerOfMask as the outward column and y as the shrinking
            // row, and stops once centerOfMask exceeds y. A positive D means y is outside the
            // circle, so y moves inward before drawing.
            for (; centerOfMask <= y; centerOfMask++)
            {
                if (D > 0)
                {
                    D += deltaE;
                    deltaE += 8;
                    y--;
                }
                int x = centerOfMask + 1;
                int borderLength = y + 1;
                // The eight spans mirror this octant step into all four quadrants; offsets are in
                // bytes, using step per row and 4 per float. Traced for size 5, the loop leaves a
                // 5×5 block with only the four corners at 0, giving 21 ones.
                fillRow((iniU + centerOfMask) * step + iniU * 4, borderLength);
                fillRow((iniU + y) * step + iniU * 4, x);
                fillRow((iniU + y) * step + (centerOfImageAt2 - centerOfMask) * 4, x);
                fillRow((iniU + centerOfMask) * step + (centerOfImageAt2 - y) * 4, borderLength);
                fillRow((centerOfImageAt2 - centerOfMask) * step + (centerOfImageAt2 - y) * 4, borderLength);
                fillRow((centerOfImageAt2 - y) * step + (centerOfImageAt2 - centerOfMask) * 4, x);
                fillRow((centerOfImageAt2 - y) * step + iniU * 4, x);
                fillRow((centerOfImageAt2 - centerOfMask) * step + iniU * 4, borderLength);

                D += deltaD;
                deltaD += 8;
            }
            return mask;
        }

        /// <summary>
        /// 平均マスク画像と画素数を返す
        /// </summary>
        /// <param name="maskSize">マスクサイズ</param>
        /// <returns>平均マスク画像、画素数</returns>
        public static Tuple<CvMat, int> CreateAvgCircleMask(int maskSize)
        {
            // 円形状マスク作成
            CvMat mask = CreateCircleMask(maskSize);
            // 画素数
            Tuple<CvMat, int> maskTup = CreateAvgCircleMask(mask);
            Cv.ReleaseMat(mask);

            return maskTup;
        }

        /// <summary>
        ///  円形状マスク取得
        /// </summary>
        /// <param name="mask">円形状マスク</param>
        /// <returns>平均円形状マスク画像、平均円形状マスク画素数</returns>
        public static Tuple<CvMat, int> CreateAvgCircleMask(CvMat mask)
        {
            // The mask holds only 0 and 1, so its sum is the pixel count, for example 21 for size
            // 5.
            int maskArea = (int)Cv.Sum(mask).Val0;
            CvMat kernel = new CvMat(mask.Width, mask.Height, MatrixType.F32C1);
            // Scaling by 1/area makes the kernel sum to 1, so Filter2D with it averages over the
            // disc (1/21 per pixel for size 5). An area of 0 gives an all-zero kernel instead of
            // dividing by zero.
            double scale = maskArea == 0 ? 0 : 1.0 / maskArea;
            Cv.ConvertScale(mask, kernel, scale);
            return new Tuple<CvMat, int>(kernel, maskArea);
        }

        /// <summary>
        ///  平均穴あきマスク取得
        /// </summary>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="holeSize">穴サイズ</param>
        /// <returns>平均穴あき円形状マスク画像、平均穴あき円形状マスク画素数</returns>
        public static unsafe Tuple<CvMat, int> CreateAvgCircleMaskWithHole(int maskSize, int holeSize)
        {
            Tuple<CvMat, int> kernelTup;
            // A hole at least as large as the mask leaves no ring, so a zero-filled maskSize
            // matrix with area 0 is returned.
            if (maskSize <= holeSize)
            {
                // 作成できないのでガプールカーネルの代わりに0データを返す
                kernelTup = new Tuple<CvMat, int>(new CvMat(maskSize, maskSize, MatrixType.F32C1, 0), 0);
                return kernelTup;
            }

            // 円形状マスク
            CvMat circleMask = CreateCircleMask(maskSize);
            CvMat circleHole = CreateCircleMask(holeSize);

            // `穴` のサイズから `穴` を抜く
            int iniU = (maskSize - holeSize) / 2;

            int circleHoleStep = circleHole.Step;
            byte* circleHolePtr = (byte*)circleHole.Data;
            int circleMaskStep = circleMask.Step;
            // The hole is centred by offsetting it (maskSize-holeSize)/2 rows and columns. For
            // sizes 7 and 3 it covers rows and columns 2 to 4, and each of its ones clears the
            // outer mask there.
            byte* circleMaskPtr = (byte*)circleMask.Data + (iniU * circleMaskStep) + (iniU * 4);

            for (int y = 0; y < holeSize; y++)
            {
                float* circleHolePtr_ = (float*)(circleHolePtr);
                float* circleMaskPtr_ = (float*)(circleMaskPtr);
                for (int x = 0; x < holeSize; x++)
                {
                    if (*circleHolePtr_ == 1)
                    {
                        *circleMaskPtr_ = 0;
                    }
                    circleHolePtr_++;
                    circleMaskPtr_++;
                }
                circleHolePtr = circleHolePtr + circleHoleStep;
                circleMaskPtr = circleMaskPtr + circleMaskStep;
            }

            // Normalizing after the cut sets each weight to 1 over the ring's pixel count, which
            // is also the area returned.
            kernelTup = CreateAvgCircleMask(circleMask);

            // メモリ解放
            Cv.ReleaseMat(circleMask);
            Cv.ReleaseMat(circleHole);

            return kernelTup;
        }

        /// <summary>
        /// 平均化画像、標準偏差画像の作成
        /// </summary>
        /// <param name="img">入力画像</param>
        /// <param name="kernel">平均化カーネル</param>
        /// <param name="maskArea">平均化カーネル面積</param>
        /// <returns>教師データ配列</returns>
        public static List<IplImage> AvgSdvImage(IplImage img, CvMat kernel, int maskArea, int binning = 1)
        {
            int width = img.Width;
            int height = img.Height;
            // Both results are new F32 images of the input size, owned by the caller and returned
            // as [average, standard deviation].
            IplImage avgImg = new IplImage(new CvSize(width, height), BitDepth.F32, 1);
            IplImage sdvImg = new IplImage(new CvSize(width, height), BitDepth.F32, 1);
            AvgSdvImage(img, avgImg, sdvImg, kernel, maskArea, binning);

            // 入力はリストの方が良い
            return new List<IplImage>() { avgImg, sdvImg };
        }

        /// <summary>
        /// 平均化画像、標準偏差画像の作成
        /// </summary>
        /// <param name="img">入力画像</param>
        /// <param name="avgImg">平均化画像</param>
        /// <param name="sdvImg">標準偏差画像</param>
        /// <param name="kernel">平均化カーネル</param>
        /// <param name="maskArea">平均化カーネル面積</param>
        public static unsafe void AvgSdvImage(IplImage img, IplImage avgImg, IplImage sdvImg, CvMat kernel, int maskArea, int binning = 1)
        {
            int width = img.Width;
            int height = img.Height;
            int widthStep = img.WidthStep;
            // 1/(maskArea-1) is used for the sample-variance correction. An area of 1 gives 0
            // here, and so a standard deviation of 0 everywhere.
            float maskAreaD = (maskArea - 1) == 0 ? 0 : 1.0f / (maskArea - 1);
            // 平均化画像
            Cv.Filter2D(img, avgImg, kernel, new CvPoint(-1, -1));
            // 標準偏差計算のための元画像の2乗値
            IplImage img2 = new IplImage(new CvSize(width, height), BitDepth.F32, 1);
            // The row pointers below all advance by img.WidthStep, so avgImg and sdvImg must share
            // img's size and its single-channel 32-bit float layout.
            Cv.Mul(img, img, img2);
            // 標準偏差計算のための元画像の2乗に対する平均化画像
            IplImage sImg = new IplImage(new CvSize(width, height), BitDepth.F32, 1);
            // With a kernel that sums to 1, sImg is the local mean of squares and avgImg the local
            // mean, the two terms of E[x²] - E[x]².
            Cv.Filter2D(img2, sImg, kernel, new CvPoint(-1, -1));
            Cv.ReleaseImage(img2);

            // 2乗値の平均化画像と1乗値の平均化画像から標準偏差を求める
            // originPixelVal = maskPixelVal * ((maskArea - 1)/(originArea - 1))
            byte* sImgPtr = sImg.ImageDataPtr;
            byte* avgImgPtr = avgImg.ImageDataPtr;
            byte* sdvImgPtr = sdvImg.ImageDataPtr;
            for (int y = 0; y < height; y++)
            {
                float* sImgPtr_ = (float*)(sImgPtr);
                float* avgImgPtr_ = (float*)(avgImgPtr);
                float* sdvImgPtr_ = (float*)(sdvImgPtr);
                for (int x = 0; x < width; x++)
                {
                    float scale = *sImgPtr_ - *avgImgPtr_ * *avgImgPtr_;
                    // maskArea/(maskArea-1) turns the population variance into the sample
                    // variance, a factor of 1.05 for area 21. Float rounding can leave a small
                    // negative value, which is clamped so that Sqrt never returns NaN.
                    scale *= maskArea * maskAreaD;
                    if (scale < 0)
                    {
                        scale = 0;
                    }

                    *sdvImgPtr_ = (float)Math.Sqrt(scale);

                    sImgPtr_++;
                    avgImgPtr_++;
                    sdvImgPtr_++;
                }
                sImgPtr = sImgPtr + widthStep;
                avgImgPtr = avgImgPtr + widthStep;
                sdvImgPtr = sdvImgPtr + widthStep;
            }

            Cv.ReleaseImage(sImg);
        }

        /// <summary>
        /// 平均化画像、標準偏差画像中心の抽出
        /// </summary>
        /// <param name="img">入力画像</param>
        /// <param name="kernel">平均化カーネル</param>
        /// <param name="aveCount">平均化画素数</param>
        /// <param name="fea">平均化画像中心(出力)</param>
        /// <param name="fea2">標準偏差画像中心(出力)</param>
        public static unsafe void AvgSdvCenterPoint(IplImage img, out float fea, out float fea2, CvMat kernel, int aveCount)
        {
            int maskSize = kernel.Width;
            if (kernel.Width != kernel.Height)
            {
                throw new Exception("Kernel width differs height");
            }

            // シート中心の抽出
            int iniU = (img.Width - kernel.Width) / 2;
            int iniV = (img.Height - kernel.Height) / 2;
            byte* imgPtr = img.ImageDataPtr;
            int step = img.WidthStep;
            // Only square kernels pass the check above. The window is centred in the image, so a
            // 64×64 image with a 21×21 kernel starts at (21,21). The image must be 32-bit float
            // and at least the kernel's size.
            imgPtr = imgPtr + iniU * 4 + iniV * step;
            byte* kernelPtr0 = (byte*)kernel.Data;
            int step2 = kernel.Step;

            float avg = 0f;
            float avg2 = 0f;
            for (int y = 0; y < maskSize; y++)
            {
                float* imgPtr_ = (float*)(imgPtr);
                float* kernelPtr_ = (float*)kernelPtr0;
                for (int x = 0; x < maskSize; x++)
                {
                    float val1 = imgPtr_[x];
                    float val2 = kernelPtr_[x];
                    // With the normalized circle kernel, each weight is 1/aveCount inside the disc
                    // and 0 outside. So avg becomes the disc mean, and avg2 becomes Σx²/aveCount².
                    float avgSub = val1 * val2;
                    avg += avgSub;
                    avg2 += (avgSub * avgSub);
                }
                imgPtr = imgPtr + step;
                kernelPtr0 = kernelPtr0 + step2;
            }
            float avgMean = avg;
            // SDV算出時は面積に差異を持たせない
            float scale2 = aveCount - 1 == 0 ? 0 : 1.0f / (aveCount - 1);
            // avg2·aveCount is the mean of squares; subtracting the squared mean gives the
            // population variance, and aveCount/(aveCount-1) turns it into the sample variance, as
            // in AvgSdvImage. This holds only when aveCount is the kernel's area, and aveCount 1
            // gives 0.
            float avgVar = (avg2 * aveCount - avgMean * avgMean) * aveCount * scale2;
            if (avgVar < 0)
            {
                avgVar = 0;
            }
            float avgVarRoot = (float)Math.Sqrt(avgVar);
            fea = avgMean;
            fea2 = avgVarRoot;
        }

        /// <summary>
        /// ガボールフィルタ中心の抽出
        /// </summary>
        /// <param name="gabor">ガボールフィルタ画像</param>
        /// <param name="fea">ガボールフィルタ画像中央(出力)</param>
        /// <param name="kernel">平均化カーネル</param>
        public static unsafe void AvgGaborCenterPoint(IplImage[] gabor, float[] fea, CvMat kernel)
        {
            int kerLen = kernel.Width;
            if (kernel.Width != kernel.Height)
            {
                throw new Exception("Kernel width differs height");
            }

            // シート中心の抽出
            int iniU;

            for (int i = 0; i < gabor.Length; i++)
            {
                IplImage img = gabor[i];
                // Each image gets its own centred window, so the images may differ in size, but
                // each must be 32-bit float and at least the kernel's size.
                iniU = (img.Width - kernel.Width) / 2;
                int iniV = (img.Height - kernel.Height) / 2;
                byte* imgPtr = img.ImageDataPtr;
                int step = img.WidthStep;
                imgPtr = imgPtr + iniU * 4 + iniV * step;
                byte* kernelPtr0 = (byte*)((IntPtr)kernel.Data).ToPointer();
                int step2 = kernel.Step;

                float avg = 0f;
                for (int y = 0; y < kerLen; y++)
                {
                    float* imgPtr_ = (float*)(imgPtr);
                    float* kernelPtr_ = (float*)kernelPtr0;
                    for (int x = 0; x < kerLen; x++)
                    {
                        float val1 = imgPtr_[x];
                        float val2 = kernelPtr_[x];
                        // Absolute weighted samples are summed, so fea[i] is the kernel-weighted
                        // mean magnitude of image i over the window; fea needs at least
                        // gabor.Length entries.
                        avg += Math.Abs(val1 * val2);
                    }
                    imgPtr = imgPtr + step;
                    kernelPtr0 = kernelPtr0 + step2;
                }
                fea[i] = avg;
            }
        }
    }
}
