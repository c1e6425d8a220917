/*
 * Measures ridge, valley and edge texture strength in stacks of 32-bit float images by convolving
 * each image with a bank of small zero-sum kernels and keeping, per pixel, the strongest response.
 * Each kernel is built from raised-sine profiles, shifted by SubKernel so its coefficients sum to
 * zero, and copied into turned or mirrored variants to cover several orientations. The public
 * energy methods check their arguments, build the bank, run TextureFilter and dispose the kernels
 * afterwards. TextureFilter first shifts every image up so its minimum is zero, then takes the
 * maximum of the responses and divides it by a box mean of the shifted image. The console methods
 * build a single kernel and return its largest positive coefficient.
 */
using OpenCvSharp;
using System;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 画像処理クラス
    /// </summary>
    public partial class ImageProcessor
    {
        /// <summary>
        /// 鞍部強度カーネルを作成する
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns></returns>
        private CvMat[] CreateSaddleKernel(int maskSize)
        {
            // Two kernels: mask[0] is strong at the top-left and bottom-right corners, and mask[1]
            // is its row mirror, strong at the other two corners.
            int maskNumber = 2;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // With the -pi/2 phase, (sin + 1) / 2 rises from near 0 to near 1 across the
                    // mask. For maskSize 3 it gives about 0.067, 0.5 and 0.933 for indices 0, 1
                    // and 2.
                    decimal a = ((decimal)Math.Sin((double)(3.14159265358979m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    decimal b = ((decimal)Math.Sin((double)(3.14159265358979m * (i + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    decimal u = a * b;
                    // With the -3pi/2 phase the profile falls instead, at about 0.933, 0.5 and
                    // 0.067 for maskSize 3. The product d is large near the top-left, and u is
                    // large near the bottom-right.
                    a = ((decimal)Math.Sin((double)(3.14159265358979m * (j + 0.5m) / maskSize - 4.712388980384685m)) + 1) / 2;
                    b = ((decimal)Math.Sin((double)(3.14159265358979m * (i + 0.5m) / maskSize - 4.712388980384685m)) + 1) / 2;
                    decimal d = a * b;
                    // For maskSize 3, c is about 0.875 at the two strong corners, 0.125 at the
                    // other two and 0.5 everywhere else. The sum is 4.5, so the mean is 0.5.
                    decimal c = u + d;
                    mask[0][i, j] = (float)c;
                    sum += c;
                }
            }
            // After subtracting the mean of 0.5, the 3x3 example becomes ±0.375 at the corners and
            // 0 elsewhere. The mirror below must run after this step so that mask[1] is zero-sum
            // too.
            SubKernel(mask[0], maskSize, sum);
            int ii;
            for (int i = 0; i < maskSize; i++)
            {
                // ii walks the rows bottom-up, so mask[1] is mask[0] flipped top to bottom.
                ii = (maskSize - 1) - i;
                for (int j = 0; j < maskSize; j++)
                {
                    mask[1][i, j] = mask[0][ii, j];
                }
            }
            return mask;
        }

        /// <summary>
        /// Ridgeエネルギーを算出する
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        /// <returns></returns>
        public IImageData RidgeEnergy(IImageData src, int maskSize, bool isRoundZero)
        {
            // Allocates an F32 output matching the source in width, height and image count. On
            // success the caller owns the returned image.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                // Only an AbortedException releases the new output before rethrowing it. The image
                // is not returned in that case.
                RidgeEnergy(src, maskSize, dst, isRoundZero);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        
        /// <summary>
        /// Ridgeエネルギーを算出する
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="dst">出力データ</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        public void RidgeEnergy(IImageData src, int maskSize, IImageData dst, bool isRoundZero)
        {
            // The filter reads pixels as floats through raw pointers, so both images must be F32.
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // The mask must be odd so it has a centre pixel for the convolution anchor. It must
            // also lie between 3 and 1001 inclusive.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            // The kernels are created for each call and disposed only after TextureFilter has used
            // all of them.
            CvMat[] mask = CreateRidgeKernel(maskSize);
            int maskNumber = mask.Length;
            TextureFilter(src, maskSize, dst, mask, isRoundZero);
            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
        }

        /// <summary>
        /// Ridgeカーネルを作成する
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns></returns>
        private CvMat[] CreateRidgeKernel(int maskSize)
        {
            // Four line kernels: a vertical line (mask[0]), an anti-diagonal line (mask[1]), their
            // transpose (mask[2]) and a column mirror (mask[3]).
            int maskNumber = 4;
            // mid holds the last index, so mid - j mirrors a column index.
            int mid = maskSize - 1;
            // total is 2n-1 because i + j runs from 0 to 2n-2, which is total - 1. The diagonal
            // profile therefore spans exactly one full period along the anti-diagonal.
            int total = (maskSize << 1) - 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum0 = 0;
            decimal sum1 = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // This is a full-period raised cosine over the columns that peaks at the
                    // centre column. For maskSize 3 the columns are 0.25, 1 and 0.25, so every row
                    // is the same and each row sums to 1.5.
                    decimal a = ((decimal)Math.Sin((double)(6.28318530717958m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    mask[0][i, j] = (float)a;
                    sum0 += a;
                    // The same profile runs along i + j and peaks where i + j equals n - 1, the
                    // anti-diagonal. For maskSize 3, k = i + j gives 0.095, 0.655, 1, 0.655 and
                    // 0.095.
                    a = ((decimal)Math.Sin((double)(6.28318530717958m * ((j + i) + 0.5m) / total - 1.570796326794895m)) + 1) / 2;
                    mask[1][i, j] = (float)a;
                    sum1 += a;
                }
            }
            // Each base kernel is centred with its own sum. For maskSize 3, mask[0] becomes -0.25,
            // 0.5 and -0.25 per row, with a mean of 4.5 / 9 = 0.5.
            SubKernel(mask[0], maskSize, sum0);
            SubKernel(mask[1], maskSize, sum1);
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // mask[2] transposes mask[0] into a horizontal line. mask[3] mirrors the
                    // columns of mask[1], which moves its peak onto the main diagonal where i
                    // equals j.
                    mask[2][i, j] = mask[0][j, i];
                    mask[3][i, j] = mask[1][i, mid - j];
                }
            }
            return mask;
        }

        /// <summary>
        /// Valleyエネルギーを算出する
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        /// <returns></returns>
        public IImageData ValleyEnergy(IImageData src, int maskSize, bool isRoundZero)
        {
            // Same allocation and abort handling as RidgeEnergy, using the valley kernels.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ValleyEnergy(src, maskSize, dst, isRoundZero);
            }
            catch(AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Valleyエネルギーを算出する
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="dst">出力データ</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        public void ValleyEnergy(IImageData src, int maskSize, IImageData dst, bool isRoundZero)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // Valley uses the same mask-size range as Ridge.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            // Valley has the same four orientations as Ridge, with each profile inverted.
            CvMat[] mask = CreateValleyKernel(maskSize);
            int maskNumber = mask.Length;
            TextureFilter(src, maskSize, dst, mask, isRoundZero);
            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
        }

        /// <summary>
        /// Valleyカーネルを作成する
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns></returns>
        private CvMat[] CreateValleyKernel(int maskSize)
        {
            // Same layout as the ridge bank, with each profile replaced by 1 minus itself so the
            // centre line is lowest.
            int maskNumber = 4;
            int mid = maskSize - 1;
            int total = (maskSize << 1) - 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum0 = 0;
            decimal sum1 = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    decimal a = ((decimal)Math.Sin((double)(6.28318530717958m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    // For maskSize 3 the columns become 0.75, 0 and 0.75. After subtracting the
                    // mean of 0.5 they are 0.25, -0.5 and 0.25.
                    decimal b = 1 - a;
                    mask[0][i, j] = (float)b;
                    sum0 += b;
                    a = ((decimal)Math.Sin((double)(6.28318530717958m * ((j + i) + 0.5m) / total - 1.570796326794895m)) + 1) / 2;
                    b = 1 - a;
                    mask[1][i, j] = (float)b;
                    sum1 += b;
                }
            }
            // Centring happens before the copies below so that all four kernels inherit a zero
            // sum.
            SubKernel(mask[0], maskSize, sum0);
            SubKernel(mask[1], maskSize, sum1);
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // The same transpose and column mirror as the ridge bank give the horizontal
                    // and main-diagonal valleys.
                    mask[2][i, j] = mask[0][j, i];
                    mask[3][i, j] = mask[1][i, mid - j];
                }
            }
            return mask;
        }

        /// <summary>
        /// Edgeエネルギーを算出する
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        /// <returns></returns>
        public IImageData EdgeEnergy(IImageData src, int maskSize, bool isRoundZero)
        {
            // Same allocation and abort handling as RidgeEnergy, using the edge kernels.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                EdgeEnergy(src, maskSize, dst, isRoundZero);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Edgeエネルギーを算出する
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="dst">出力データ</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        public void EdgeEnergy(IImageData src, int maskSize, IImageData dst, bool isRoundZero)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            // Edge uses eight kernels, so each pixel keeps the maximum of eight responses.
            CvMat[] mask = CreateEdgeKernel(maskSize);
            int maskNumber = mask.Length;
            TextureFilter(src, maskSize, dst, mask, isRoundZero);
            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
        }

        /// <summary>
        /// Edgeカーネルを作成する
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns></returns>
        private CvMat[] CreateEdgeKernel(int maskSize)
        {
            // Eight step kernels: a straight step and a diagonal step, each turned by 0, 90, 180
            // and 270 degrees.
            int maskNumber = 8;
            int mid = maskSize - 1;
            int total = (maskSize << 1) - 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum0 = 0;
            decimal sum1 = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // A half-period profile falling from left to right, with columns at about
                    // 0.933, 0.5 and 0.067 for maskSize 3. After centring the columns are about
                    // 0.433, 0 and -0.433.
                    decimal a = ((decimal)Math.Sin((double)(3.14159265358979m * (j + 0.5m) / maskSize - 4.712388980384685m)) + 1) / 2;
                    mask[0][i, j] = (float)a;
                    sum0 += a;
                    // The +pi/2 phase over i + j gives a step that falls from the top-left corner
                    // toward the bottom-right corner.
                    a = ((decimal)Math.Sin((double)(3.14159265358979m * (j + i + 0.5m) / total + 1.570796326794895m)) + 1) / 2;
                    mask[1][i, j] = (float)a;
                    sum1 += a;
                }
            }
            SubKernel(mask[0], maskSize, sum0);
            // Both base kernels are centred before the turns below, so every copy sums to zero.
            SubKernel(mask[1], maskSize, sum1);
            int ii, jj;
            for (int i = 0; i < maskSize; i++)
            {
                ii = mid - i;
                for (int j = 0; j < maskSize; j++)
                {
                    jj = mid - j;
                    // Reading [mid - j, i] turns a kernel a quarter turn: mask[2] is high at the
                    // top and mask[3] at the top-right corner. [ii, jj] gives a half turn and [j,
                    // ii] a three-quarter turn.
                    mask[2][i, j] = mask[0][jj, i];
                    mask[3][i, j] = mask[1][jj, i];
                    mask[4][i, j] = mask[0][ii, jj];
                    mask[5][i, j] = mask[1][ii, jj];
                    mask[6][i, j] = mask[0][j, ii];
                    mask[7][i, j] = mask[1][j, ii];
                }
            }
            return mask;
        }

        /// <summary>
        /// カーネルを初期化する
        /// </summary>
        /// <param name="maskNumber">マスク数</param>
        /// <param name="maskSizeY">マスクサイズ（y方向の要素数）</param>
        /// <param name="maskSizeX">マスクサイズ（x方向の要素数）</param>
        /// <returns></returns>
        private CvMat[] InitializeKernel(int maskNumber, int maskSizeY, int maskSizeX)
        {
            // Every kernel is a zeroed single-channel float matrix of the requested size. The
            // callers then fill all elements.
            CvMat[] mask = new CvMat[maskNumber];
            for (int i = 0; i < maskNumber; i++)
            {
                mask[i] = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
                mask[i].SetZero();
            }
            return mask;
        }

        /// <summary>
        /// テクスチャフィルターによる処理
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="dst">出力データ</param>
        /// <param name="mask">強度カーネル</param>
        /// <param name="sMask">鞍部強度カーネル</param>
        private void TextureFilter(IImageData src, int maskSize, IImageData dst, CvMat[] mask, CvMat sMask)
        {
            // This variant takes the running maximum over the kernels without clamping, then
            // divides by the response to the single kernel sMask instead of by a box mean.
            int maskNumber = mask.Length;
            int count = src.NumImages;
            IplImage cdst = Cv.CreateImage(new CvSize(src.Width, src.Height), BitDepth.F32, 1);
            IplImage sdst = Cv.CreateImage(new CvSize(src.Width, src.Height), BitDepth.F32, 1);
            // With `as`, anything that is not an OcvImageData becomes null, and the first OImage
            // access then throws. Both images must therefore be OcvImageData.
            OcvImageData osrc = src as OcvImageData;
            OcvImageData odst = dst as OcvImageData;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < maskNumber; j++)
                {
                    // mask[0] must come first because MIPTextureImage overwrites dst at index 0
                    // and only takes maxima for later indices.
                    ConvolutionImage(osrc.OImage[i], mask[j], cdst);
                    MIPTextureImage(cdst, odst.OImage[i], j, false);
                }
                // sdst is reused for every image, so the images are processed one after another.
                ConvolutionImage(osrc.OImage[i], sMask, sdst);
                NormalizeTextureImage(odst.OImage[i], sdst);
            }
            cdst.Dispose();
            sdst.Dispose();
        }
        
        
        
        /// <summary>
        /// テクスチャフィルターによる処理
        /// </summary>
        /// <param name="src">入力データ</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="dst">出力データ</param>
        /// <param name="mask">強度カーネル</param>
        /// <param name="isRoundZero">ゼロを切り上げ</param>
        private void TextureFilter(IImageData src, int maskSize, IImageData dst, CvMat[] mask, bool isRoundZero)
        {
            // This is the overload used by the energy methods. The images are processed in
            // parallel, so each image gets its own scratch buffers.
            int maskNumber = mask.Length;
            int count = src.NumImages;
            // offset, cdst, mdst and osrc are indexed by image. Each parallel iteration writes
            // only its own slot and its own dst image, and reads the shared kernels.
            float[] offset = new float[count];
            IplImage[] cdst = new IplImage[count];
            IplImage[] mdst = new IplImage[count];
            IplImage[] osrc = new IplImage[count];
            for (int i = 0; i < count; i++)
            {
                cdst[i] = Cv.CreateImage(new CvSize(src.Width, src.Height), BitDepth.F32, 1);
                mdst[i] = Cv.CreateImage(new CvSize(src.Width, src.Height), BitDepth.F32, 1);
                osrc[i] = Cv.CreateImage(new CvSize(src.Width, src.Height), BitDepth.F32, 1);
            }
            // The same OcvImageData requirement applies here. The loop bounds use OImage.Count, so
            // that count must match NumImages, which sized the arrays above.
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            //画像の正規化のため原画像のマイナスピクセルからオフセットを確認する
            ParallelFor(0, o_src.OImage.Count, numThread, () => { return isStoping; }, (i) => {
                // The offset is the magnitude of the most negative pixel, or 0. Adding it makes
                // the lowest pixel zero, so the box mean used as a divisor is never negative.
                offset[i] = ConfirmMinusImage(o_src.OImage[i]); //オフセットを取得する
                MakeOffsetImage(o_src.OImage[i], osrc[i], offset[i]); //正規化した原画像を作る
            });

            //テクスチャ画像の作成と正規化
            ParallelFor(0, osrc.Count(), numThread, () => { return isStoping; }, (i) => {
                // All kernels sum to zero, so away from the border the constant shift does not
                // change the convolution responses. It changes only the mean image.
                for (int j = 0; j < maskNumber; j++)
                {
                    ConvolutionImage(osrc[i], mask[j], cdst[i]);
                    // After this loop, each dst pixel holds the largest response over all kernel
                    // orientations.
                    MIPTextureImage(cdst[i], o_dst.OImage[i], j, isRoundZero);
                }
                // The mean uses the same square size as the kernels, so the divisor covers the
                // same neighbourhood as each response.
                MeanImage(osrc[i], maskSize, mdst[i]);
                // This turns the maximum response into a ratio to the local level of the shifted
                // image. Where that mean is 0 the result is set to 0.
                NormalizeTextureImage(o_dst.OImage[i], mdst[i]);
            });
            // The scratch images are released only after both parallel passes have finished with
            // them.
            for (int i = 0; i < count; i++)
            {
                cdst[i].Dispose();
                mdst[i].Dispose();
                osrc[i].Dispose();
            }
        }

        /// <summary>
        /// 畳み込みを行う
        /// </summary>
        /// <param name="src">入力イメージ</param>
        /// <param name="mask">カーネル</param>
        /// <param name="dst">出力イメージ</param>
        private void ConvolutionImage(IplImage src, CvMat mask, IplImage dst)
        {
            // Filter2D writes every pixel of dst. The anchor of -1,-1 places the kernel centre on
            // the output pixel, which is why the mask size must be odd.
            dst.Zero();
            // OpenCV's Filter2D correlates without flipping the kernel, so each kernel's
            // orientation applies as it is stored.
            src.Filter2D(dst, mask, new CvPoint(-1, -1));
        }

        /// <summary>
        /// 平均をとる
        /// </summary>
        /// <param name="src">入力イメージ</param>
        /// <param name="maskSize">カーネルサイズ</param>
        /// <param name="dst">出力イメージ</param>
        private void MeanImage(IplImage src, int maskSize, IplImage dst)
        {
            dst.Zero();
            // With only one size given, the blur averages a square window of maskSize by maskSize
            // pixels.
            src.Smooth(dst, SmoothType.Blur, maskSize);
        }

        /// <summary>
        /// マイナスピクセルを確認する
        /// </summary>
        /// <param name="src">入力イメージ</param>
        /// <returns>最小のピクセル値（プラスの場合はゼロ）</returns>

        
        unsafe private float ConfirmMinusImage(IplImage src)
        {
            // min starts at 0, so an image with no negative pixel yields 0. A NaN pixel never
            // compares as smaller and is skipped.
            float min = 0;
            int height = src.Height, width = src.Width;
            int stepSrc = src.WidthStep;
            byte* pSrc = src.ImageDataPtr;
            float* ps;
            for (int i = 0; i < height; i++)
            {
                ps = (float*)pSrc;
                for (int j = 0; j < width; j++)
                {
                    if (min > *ps)
                    {
                        min = *ps;
                    }
                    ps++;
                }
                // Rows are advanced by WidthStep rather than width * 4, because rows can be
                // padded.
                pSrc += stepSrc;
            }
            // Example: if the lowest pixel is -3.5, the method returns 3.5.
            return -min;
        }

        /// <summary>
        /// オフセット値でシフトしたイメージを作る
        /// </summary>
        /// <param name="src">入力イメージ</param>
        /// <param name="osrc">出力イメージ</param>
        /// <param name="offset">オフセットする値</param>

        unsafe private void MakeOffsetImage(IplImage src, IplImage osrc, float offset)
        {
            int height = src.Height, width = src.Width;
            // The source's row step is used for both images. This holds because the caller creates
            // osrc at the same size, depth and channel count.
            int step = src.WidthStep;
            byte* pSrc = src.ImageDataPtr;
            byte* pOsrc = osrc.ImageDataPtr;
            float* ps, pos;
            // Any pixel above fmax would overflow when offset is added. Such pixels are set to
            // float.MaxValue instead.
            float fmax = float.MaxValue - offset;
            // With no negative pixels the image is copied unchanged.
            if (offset == 0)
            {
                for (int i = 0; i < height; i++)
                {
                    ps = (float*)pSrc;
                    pos = (float*)pOsrc;
                    for (int j = 0; j < width; j++)
                    {
                        *pos++ = *ps++;
                    }
                    pSrc += step;
                    pOsrc += step;
                }
                return;
            }
            for (int i = 0; i < height; i++)
            {
                ps = (float*)pSrc;
                pos = (float*)pOsrc;
                for (int j = 0; j < width; j++)
                {
                    // Example: with offset 2, a pixel of -2 becomes 0 and a pixel of 5 becomes 7.
                    if (*ps > fmax)
                    {
                        *pos++ = float.MaxValue;
                        ps++;
                    }
                    else
                    {
                        *pos++ = *ps++ + offset;
                    }
                }
                pSrc += step;
                pOsrc += step;
            }
        }

        /// <summary>
        /// テクスチャ画像を正規化する
        /// </summary>
        /// <param name="srcT">テクスチャ画像（入出力）</param>
        /// <param name="srcM">平均画像（入力）</param>
        
        unsafe private void NormalizeTextureImage(IplImage srcT, IplImage srcM)
        {
            int height = srcT.Height, width = srcT.Width;
            int stepT = srcT.WidthStep;
            byte* pT = srcT.ImageDataPtr;
            // The mean image is walked with the texture's step, so the two images must match in
            // size and format.
            byte* pM = srcM.ImageDataPtr;
            float* pst, psm;
            for (int i = 0; i < height; i++)
            {
                pst = (float*)pT;
                psm = (float*)pM;
                for (int j = 0; j < width; j++)
                {
                    // A zero mean would divide by zero, so the output is forced to 0 there.
                    // Example: a texture of 0.3 over a mean of 1.5 gives 0.2.
                    if (*psm == 0)
                    {
                        *pst = 0;
                        pst++;
                        psm++;
                    }
                    else
                    {
                        *pst = *pst / *psm;
                        pst++;
                        psm++;
                    }
                }
                pT += stepT;
                pM += stepT;
            }
        }

        /// <summary>
        /// テクスチャ画像の最大値フィルタを作る
        /// </summary>
        /// <param name="srcT">畳み込みしたテクスチャ画像</param>
        /// <param name="dst">出力画像</param>
        /// <param name="maskNumber">カーネル数（0～3）</param>

        unsafe private void MIPTextureImage(IplImage srcT, IplImage dst, int maskNumber)
        {
            // Folds one kernel response into dst as a running maximum. Index 0 initialises dst,
            // and any higher index keeps the larger value.
            int height = srcT.Height, width = srcT.Width;
            int step = srcT.WidthStep;
            byte* pSrcT = srcT.ImageDataPtr;
            byte* pDst = dst.ImageDataPtr;
            float* pd, pst;
            // Copying on the first kernel discards whatever dst held before, so earlier contents
            // never leak into the maximum.
            if (maskNumber == 0)
            {
                for (int i = 0; i < height; i++)
                {
                    pd = (float*)pDst;
                    pst = (float*)pSrcT;
                    for (int j = 0; j < width; j++)
                    {
                        *pd++ = *pst;
                        pst++;
                    }
                    pDst += step;
                    pSrcT += step;
                }
                return;
            }
            // This keeps the element-wise maximum of dst and the new response.
            for (int i = 0; i < height; i++)
            {
                pd = (float*)pDst;
                pst = (float*)pSrcT;
                for (int j = 0; j < width; j++)
                {
                    if (*pd < *pst)
                    {
                        *pd = *pst;
                    }
                    pd++;
                    pst++;
                }
                pDst += step;
                pSrcT += step;
            }
            return;
        }

        /// <summary>
        /// テクスチャ画像の最大値フィルタを作る
        /// </summary>
        /// <param name="srcT">畳み込みしたテクスチャ画像</param>
        /// <param name="dst">出力画像</param>
        /// <param name="maskNumber">カーネル数（0～3）</param>
        
        unsafe private void MIPTextureImage(IplImage srcT, IplImage dst, int maskNumber, bool isRoundZero)
        {
            // Same running maximum, with an option to clamp the starting value at zero.
            int height = srcT.Height, width = srcT.Width;
            int step = srcT.WidthStep;
            byte* pSrcT = srcT.ImageDataPtr;
            byte* pDst = dst.ImageDataPtr;
            float* pd, pst;
            if (maskNumber == 0)
            {
                // Clamping only the first response still bounds the final maximum below by 0.
                // Example: responses of -0.2 and -0.5 give 0 when clamped and -0.2 otherwise.
                if (isRoundZero)
                {
                    for (int i = 0; i < height; i++)
                    {
                        pd = (float*)pDst;
                        pst = (float*)pSrcT;
                        for (int j = 0; j < width; j++)
                        {
                            *pd++ = *pst > 0 ? *pst : 0;
                            pst++;
                        }
                        pDst += step;
                        pSrcT += step;
                    }
                    return;
                }
                else
                {
                    for (int i = 0; i < height; i++)
                    {
                        pd = (float*)pDst;
                        pst = (float*)pSrcT;
                        for (int j = 0; j < width; j++)
                        {
                            *pd++ = *pst;
                            pst++;
                        }
                        pDst += step;
                        pSrcT += step;
                    }
                    return;
                }
            }
            // Later kernels only raise dst, so the maximum does not depend on their order as long
            // as index 0 comes first.
            for (int i = 0; i < height; i++)
            {
                pd = (float*)pDst;
                pst = (float*)pSrcT;
                for (int j = 0; j < width; j++)
                {
                    if (*pd < *pst)
                    {
                        *pd = *pst;
                    }
                    pd++;
                    pst++;
                }
                pDst += step;
                pSrcT += step;
            }
            return;
        }

        /// <summary>
        /// カーネルの部分的な平均を引く
        /// </summary>
        /// <param name="mask">カーネル</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="sum">カーネルの部分的な和</param>
        private void SubKernel(CvMat mask, int maskSize, decimal sum)
        {
            // Subtracting the mean makes the coefficients sum to zero, up to float rounding, so a
            // flat region gives no response. sum must be the sum of all maskSize by maskSize
            // elements.
            float iMaskSize = (maskSize) * maskSize; //マスクの全要素数
            decimal sub = sum / (decimal)iMaskSize; //部分的な平均
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // Each element is converted to decimal so the subtraction matches the
                    // precision used to build the sum.
                    mask[i, j] = (float)((decimal)mask[i, j] - sub);
                }
            }
        }

        /// <summary>
        /// 平均値カーネルを作成する
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns>作成したカーネル</returns>
        private CvMat CreateMeanKernel(int maskSize)
        {
            // A box kernel with every coefficient equal to 1 / n². For maskSize 3 each element is
            // 1/9, and the coefficients sum to 1.
            CvMat mask = new CvMat(maskSize, maskSize, MatrixType.F32C1);
            mask.SetZero();
            float sum = 1.0f / (maskSize * maskSize);
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    mask[i, j] = sum;
                }
            }
            return mask;
        }

        #region コンソール用計算プログラム

        /// <summary>
        /// 山部強度カーネルを作成して扱う係数の最大値を求める
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns>扱う係数の最大値</returns>
        public double CreatePeakKernelCalc(int maskSize)
        {
            // Builds a centre-peaked kernel, the product of row and column raised cosines, centres
            // it, and returns its largest positive coefficient. The result is 0 if no coefficient
            // is positive.
            int maskNumber = 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum = 0;
            decimal a, b, c;
            double d, max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                // a depends only on the row, so it is computed once per row. For maskSize 3 the
                // profile is 0.25, 1 and 0.25.
                a = ((decimal)Math.Sin((double)(6.28318530717958m * (i + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                for (int j = 0; j < maskSize; j++)
                {
                    b = ((decimal)Math.Sin((double)(6.28318530717958m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    // For maskSize 3 the products are 1 at the centre, 0.25 at the edges and
                    // 0.0625 at the corners. The sum is 2.25, so the mean is 0.25.
                    c = b * a;
                    mask[0][i, j] = (float)c;
                    sum += c;
                }
            }
            // After centring, the 3x3 centre is 1 - 0.25 = 0.75, and that is the value returned.
            SubKernel(mask[0], maskSize, sum);
            d = 0; max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // Negative coefficients are clamped to 0, so only positive weights can set the
                    // maximum.
                    d = mask[0][i, j] > 0 ? mask[0][i, j] : 0;
                    if (max < d)
                    {
                        max = d;
                    }
                }
            }

            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
            // The kernels are disposed before returning, because only the scalar maximum leaves
            // this method.
            return max;
        }

        /// <summary>
        /// 谷部強度カーネルを作成して扱う係数の最大値を求める
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns>扱う係数の最大値</returns>
        public double CreateHoleKernelCalc(int maskSize)
        {
            // Same procedure as the peak calculation, but with 1 minus the product, so the centre
            // is the lowest point.
            int maskNumber = 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum = 0;
            decimal a, b, c;
            double d, max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                a = ((decimal)Math.Sin((double)(6.28318530717958m * (i + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                for (int j = 0; j < maskSize; j++)
                {
                    b = ((decimal)Math.Sin((double)(6.28318530717958m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    // For maskSize 3 the grid is 0 at the centre, 0.75 at the edges and 0.9375 at
                    // the corners. The mean is 6.75 / 9 = 0.75, so the maximum returned is 0.1875.
                    c = 1 - b * a;
                    mask[0][i, j] = (float)c;
                    sum += c;
                }
            }
            SubKernel(mask[0], maskSize, sum);
            d = 0; max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    d = mask[0][i, j] > 0 ? mask[0][i, j] : 0;
                    if (max < d)
                    {
                        max = d;
                    }
                }
            }

            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
            return max;
        }

        /// <summary>
        /// 鞍部強度カーネルを作成して扱う係数の最大値を求める
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns>扱う係数の最大値</returns>
        public double CreateSaddleKernelCalc(int maskSize)
        {
            // Builds the same corner-weighted kernel as CreateSaddleKernel and returns its largest
            // positive coefficient. The second matrix is allocated but never filled.
            int maskNumber = 2;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum = 0;
            decimal a, b, c, u, d;
            double e, max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    a = ((decimal)Math.Sin((double)(3.14159265358979m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    b = ((decimal)Math.Sin((double)(3.14159265358979m * (i + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    u = a * b;
                    a = ((decimal)Math.Sin((double)(3.14159265358979m * (j + 0.5m) / maskSize - 4.712388980384685m)) + 1) / 2;
                    b = ((decimal)Math.Sin((double)(3.14159265358979m * (i + 0.5m) / maskSize - 4.712388980384685m)) + 1) / 2;
                    d = a * b;
                    c = u + d;
                    mask[0][i, j] = (float)c;
                    sum += c;
                }
            }
            // For maskSize 3 the corners become ±0.375 and everything else becomes 0, so 0.375 is
            // returned.
            SubKernel(mask[0], maskSize, sum);
            e = 0; max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // Only positive coefficients count. A kernel that centres to all zeros would
                    // return 0.
                    e = mask[0][i, j] > 0 ? mask[0][i, j] : 0;
                    if (max < e)
                    {
                        max = e;
                    }
                }
            }

            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
            return max;
        }

        /// <summary>
        /// Ridgeカーネルを作成して扱う係数の最大値を求める
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns>扱う係数の最大値</returns>
        public double CreateRidgeKernelCalc(int maskSize)
        {
            // Computes both ridge base profiles, but the returned maximum comes from mask[0]
            // alone.
            int maskNumber = 4;
            int total = (maskSize << 1) - 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum0 = 0;
            decimal sum1 = 0;
            decimal a;
            double d, max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    a = ((decimal)Math.Sin((double)(6.28318530717958m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    mask[0][i, j] = (float)a;
                    sum0 += a;
                    a = ((decimal)Math.Sin((double)(6.28318530717958m * (j + i + 0.5m) / total - 1.570796326794895m)) + 1) / 2;
                    mask[1][i, j] = (float)a;
                    sum1 += a;
                }
            }
            // Only mask[0] is centred and scanned. For maskSize 3 its rows become -0.25, 0.5 and
            // -0.25, so 0.5 is returned.
            SubKernel(mask[0], maskSize, sum0);
            d = 0; max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    d = mask[0][i, j] > 0 ? mask[0][i, j] : 0;
                    if (max < d)
                    {
                        max = d;
                    }
                }
            }

            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
            return max;
        }

        /// <summary>
        /// Valleyカーネルを作成して扱う係数の最大値を求める
        /// </summary>
        /// <param name="maskSize">マスクサイズ（奇数×奇数）</param>
        /// <returns>扱う係数の最大値</returns>
        public double CreateValleyKernelCalc(int maskSize)
        {
            // Computes both inverted valley profiles, but the returned maximum comes from mask[0]
            // alone.
            int maskNumber = 4;
            int total = (maskSize << 1) - 1;
            CvMat[] mask = InitializeKernel(maskNumber, maskSize, maskSize);
            decimal sum0 = 0;
            decimal sum1 = 0;
            decimal a, b;
            double d, max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    a = ((decimal)Math.Sin((double)(6.28318530717958m * (j + 0.5m) / maskSize - 1.570796326794895m)) + 1) / 2;
                    b = 1 - a;
                    mask[0][i, j] = (float)b;
                    sum0 += b;
                    a = ((decimal)Math.Sin((double)(6.28318530717958m * (j + i + 0.5m) / total - 1.570796326794895m)) + 1) / 2;
                    b = 1 - a;
                    mask[1][i, j] = (float)b;
                    sum1 += b;
                }
            }
            // For maskSize 3, mask[0] centres to 0.25, -0.5 and 0.25 per row, so 0.25 is returned.
            SubKernel(mask[0], maskSize, sum0);
            d = 0; max = 0;
            for (int i = 0; i < maskSize; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    d = mask[0][i, j] > 0 ? mask[0][i, j] : 0;
                    if (max < d)
                    {
                        max = d;
                    }
                }
            }

            foreach (CvMat m in mask)
            {
                m.Dispose();
            }
            return max;
        }

        #endregion
    }
}
