/*
 * Provides pixel-wise division, bitwise logic and binarization for multi-plane images held as
 * OcvImageData, handling each plane on its own through ParallelFor with numThread and the
 * isStoping probe. Most operations come as a pair: an allocating overload creates dst with
 * CreateIImageData, calls the in-place overload, and releases dst if AbortedException escapes; the
 * in-place overload checks its arguments and then runs OpenCV calls plane by plane. The threshold
 * methods need F32 sources and U8 destinations and write 255 where a pixel exceeds the threshold.
 * That threshold is often the larger of a caller value and one computed per plane by OtsuMethod or
 * SigmaMethod from a histogram of float values. The adaptive and dynamic variants first turn each
 * plane into its deviation from a smoothed copy and threshold that deviation image.
 */
using OpenCvSharp;
using System;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region DivImage（画像÷画像）
        /// <summary>
        /// src1画像とsrc2画像の割算をしdst画像に返す
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <param name="dst">変換画像</param>
        public void DivImage(IImageData src1, IImageData src2, IImageData dst)
        {
            // Every check runs before any plane is touched, so a rejected call leaves dst
            // unchanged; a null argument raises ArgumentException naming the parameter, not
            // ArgumentNullException.
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // Type判定
            if (src1.Type != src2.Type)
            {
                // Only the element type is compared here; the plane loop below indexes src2 and
                // dst with the same index i, which runs up to src1's plane count.
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            // The arguments are viewed as OcvImageData to reach their OImage plane lists, which
            // hold one IplImage per plane.
            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // Cv.Div divides element by element into the matching dst plane; OpenCV writes 0
                // where the divisor element is 0. ParallelFor runs this body once for each plane
                // index from 0 up to the plane count, with numThread and the isStoping delegate
                // passed in.
                Cv.Div(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }
        #endregion

        #region DivSImage（画像÷スカラ）
        /// <summary>
        /// 画像srcをスカラ値valueで割ったものを出力画像とする
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="value">除数</param>
        /// <returns>除算された出力画像</returns>
        public IImageData DivSImage(IImageData src, double value)
        {
            // The result copies src's type, width, height and plane count; on a normal return it
            // belongs to the caller, who releases it.
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            // Only AbortedException is caught here. The partly written dst is then released and
            // the exception rethrown, so the caller never gets a half-computed image.
            try
            {
                DivSImage(src, value, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 画像srcをスカラ値valueで割る
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="value">除数</param>
        /// <param name="dst">除算された出力画像</param>
        public void DivSImage(IImageData src, double value, IImageData dst)
        {
            // 除数入力チェック
            if (value == 0)
            {
                // Zero is refused because the division is done as a multiplication by 1.0 / value;
                // for example value 4 becomes a multiplication of every element by 0.25.
                throw new ArgumentException("Invalid Parameter", "value");
            }

            // [パフォーマンス]
            // 除算するより乗算する方が速い
            MulSImage(src, 1.0 / value, dst);
        }
        #endregion

        #region OrImage（画像＋画像）
        /// <summary>
        /// 入力画像src1と入力画像src2の和を取り、出力画像を出力する
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <returns>加算結果の画像</returns>
        public IImageData OrImage(IImageData src1, IImageData src2)
        {
            // Despite the summary's wording of a sum, the in-place overload performs a bitwise OR
            // through Cv.Or, not an addition.
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                OrImage(src1, src2, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 入力画像src1と入力画像src2の和を取り、出力画像を出力する
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <param name="dst">加算結果の画像</param>
        public void OrImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // Type判定
            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // Cv.Or combines the raw bits of each element pair; on U8 data, 0x0F | 0xF0 gives
                // 0xFF.
                Cv.Or(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }
        #endregion

        #region AndImage（画像＋画像）
        /// <summary>
        /// 入力画像src1と入力画像src2のand演算を取り、出力画像を出力する
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <returns>演算結果の画像</returns>
        public IImageData AndImage(IImageData src1, IImageData src2)
        {
            // The result copies src1's type and size; src2 is not consulted when allocating.
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                AndImage(src1, src2, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 入力画像src1と入力画像src2のand演算を取り、出力画像を出力する
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <param name="dst">演算結果の画像</param>
        public void AndImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // Type判定
            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // Cv.And keeps only the bits set in both elements; on a U8 mask pair, 255 AND 0
                // gives 0, so it acts as an intersection of binary masks.
                Cv.And(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }
        #endregion

        #region XorImage（画像＋画像）
        /// <summary>
        /// 入力画像src1と入力画像src2のxor演算を取り、出力画像を出力する
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <returns>演算結果の画像</returns>
        public IImageData XorImage(IImageData src1, IImageData src2)
        {
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                XorImage(src1, src2, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 入力画像src1と入力画像src2のxor演算を取り、出力画像を出力する
        /// </summary>
        /// <param name="src1">ソース画像</param>
        /// <param name="src2">ソース画像</param>
        /// <param name="dst">演算結果の画像</param>
        public void XorImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // Type判定
            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // Cv.Xor sets the bits that differ; two identical planes give an all-zero plane.
                Cv.Xor(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }
        #endregion

        #region NotImage（画像）
        /// <summary>
        /// srcの反転画像を出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <returns>反転画像</returns>
        public IImageData NotImage(IImageData src)
        {
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            try
            {
                NotImage(src, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// srcの反転画像を出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="dst">反転画像</param>
        public void NotImage(IImageData src, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // Type判定
            if (src.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src.Type != dst.Type)", "src, dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // Cv.Not flips every bit, so on U8 data a value v becomes 255 − v, and a binary
                // mask of 0/255 swaps its foreground and background.
                Cv.Not(o_src.OImage[i], o_dst.OImage[i]);
            });
        }
        #endregion

        #region Threshold（画像）
        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="threshold">閾値</param>
        /// <returns>変換後画像</returns>
        public IImageData Threshold(IImageData src, double threshold)
        {
            // The output is always U8, whatever src's type; the in-place overload then demands
            // that src is F32.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                Threshold(src, threshold, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="threshold">閾値</param>
        /// <param name="dst">変換後画像</param>
        public void Threshold(IImageData src, double threshold, IImageData dst)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                // Only type and null are checked; width, height and plane count of src and dst are
                // not compared.
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // Binary mode writes 255 where a source value is strictly greater than threshold
                // and 0 elsewhere; with threshold 100, a pixel of 100.0 gives 0 and 100.5 gives
                // 255.
                Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255, ThresholdType.Binary);
            });
        }
        #endregion

        #region ThresholdOtsu（画像）
        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <returns>変換後画像（U8）</returns>
        public IImageData ThresholdOtsu(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ThresholdOtsu(src, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="dst">変換後画像（U8）</param>
        public void ThresholdOtsu(IImageData src, IImageData dst)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // 大津法でしきい値を算出し、しきい値で２値化する
                double threshold = OtsuMethod(o_src.OImage[i], 65535);
                // The Otsu threshold comes from each plane's own histogram of 65536 bins, so each
                // plane can get a different, integral threshold.
                Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255, ThresholdType.Binary);
            });
        }
        #endregion

        #region ThresholdOtsuWithUserThres（画像）
        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="userThreshold">userThreshold</param>
        /// <returns>変換後画像（U8）</returns>
        public IImageData ThresholdOtsu(IImageData src, double userThreshold)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ThresholdOtsu(src, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="userThreshold">userThreshold</param>
        /// <param name="dst">変換後画像（U8）</param>
        public void ThresholdOtsu(IImageData src, double userThreshold, IImageData dst)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // 大津法でしきい値を算出し、しきい値で２値化する
                double otsuThreshold = OtsuMethod(o_src.OImage[i], 65535);
                // The caller's value acts as a floor: with userThreshold 500 and an Otsu result of
                // 320 the plane is cut at 500, and with an Otsu result of 700 it is cut at 700.
                double threshold = userThreshold > otsuThreshold ? userThreshold : otsuThreshold;
                Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255, ThresholdType.Binary);
            });
        }
        #endregion

        #region OtsuMethod
        /// <summary>
        /// 大津法でしきい値算出
        /// </summary>
        /// <param name="img">画像</param>
        /// <param name="maxGrayLevel">最大の輝度値 例えば輝度値の最大が255なら maxGrayLevel = 255</param>
        /// <returns></returns>
        private int OtsuMethod(IplImage img, int maxGrayLevel)
        {
            // Step 1 samples every column of every row.
            return this.OtsuMethod(img, maxGrayLevel, 1);
        }

        /// <summary>
        /// 大津法でしきい値算出
        /// </summary>
        /// <param name="img">画像</param>
        /// <param name="maxGrayLevel">最大の輝度値 例えば輝度値の最大が255なら maxGrayLevel = 255</param>
        /// <param name="step">何画素置きに計算に利用するか（大きいほど速くなるが精度が落ちる）</param>
        /// <returns></returns>
        private unsafe int OtsuMethod(IplImage img, int maxGrayLevel, int step)
        {
            // One histogram bin per integer level from 0 to maxGrayLevel; with 65535 this is 65536
            // bins.
            int each = maxGrayLevel + 1;

            // 各輝度値毎にカウントするための変数 要素数はmaxGrayLevel + 1で0で初期化
            int[] n = new int[each];

            // 各輝度値毎の画素数
            byte* dataPtr = img.ImageDataPtr;
            // Rows are walked from ImageDataPtr using WidthStep, the byte length of a row, which
            // may exceed Width × 4.
            int width = img.Width;
            int widthStep = img.WidthStep;
            int height = img.Height;
            int alldata = 0;
            
            // Every row is visited; step thins only the columns, so step 2 samples x = 0, 2, 4, …
            // in every row.
            for (int y = 0; y < height; y++)
            {
                // Each row is read as 32-bit floats, so the image must be single-channel F32.
                Single* p = (Single*)dataPtr;
                for (int x = 0; x < width; x += step)
                {
                    float aaa = p[x];
                    // Values below 0 or at or above each are skipped and not counted in alldata;
                    // kept values are truncated, so 12.9 lands in bin 12.
                    if (aaa >= 0 && aaa < each)
                    {
                        n[((int)aaa)]++;
                        alldata++;
                    }
                }
                dataPtr = dataPtr + widthStep;
            }

            // 最小の輝度値
            int minLevel = maxGrayLevel;
            // minLevel is the first non-empty bin below maxGrayLevel; if none is found it stays at
            // maxGrayLevel.
            for (int i = 0; i < maxGrayLevel; i++)
            {
                if (n[i] != 0)
                {
                    minLevel = i;
                    break;
                }
            }

            // 最大の輝度値
            int maxLevel = 0;
            // maxLevel is the highest non-empty bin searched from maxGrayLevel down to 1; bin 0 is
            // never tested, so it stays 0 if only bin 0 holds pixels.
            for (int i = maxGrayLevel; i > 0; i--)
            {
                if (n[i] != 0)
                {
                    maxLevel = i;
                    break;
                }
            }

            // SUM is the first moment Σ i·n[i] over [minLevel, maxLevel]; divided by alldata it
            // gives the mean level ave.
            double SUM = 0;
            for (int i = minLevel; i < maxLevel + 1; i++)
            {
                if (n[i] != 0)
                {
                    SUM += (double)n[i] * (double)i;
                }
            }

            // 平均輝度値
            double ave = SUM / (double)alldata;

            double omega1 = 0; // 画素数
            double mu = 0; // 画素数 * 輝度値の和

            // If no pixel fell in range, minLevel is maxGrayLevel and maxLevel is 0, the loop
            // below does not run, and the result is maxLevel, that is 0.
            double maxSigma = 0;

            // 結果のしきい値
            int resultThreshold = maxLevel;

            // For each candidate i, omega1 is the share of pixels at or below i and mu their
            // share-weighted level sum. sigma = (ave·omega1 − mu)² / (omega1·(1 − omega1)) is the
            // between-class variance, and the i that maximizes it is kept. For example, two pixels
            // at 10 and two at 20 give ave 15; at i = 10, omega1 = 0.5 and mu = 5, so sigma = 2.5²
            // / 0.25 = 25, and the result is 10.
            for (int i = minLevel; i < maxLevel; i++)
            {
                if (n[i] != 0)
                {
                    double p = (double)n[i] / (double)alldata;

                    omega1 += p;
                    mu += p * i;

                    double mu_t = ave * omega1 - mu;
                    // The loop stops below maxLevel, whose bin is non-empty, so omega1 stays below
                    // 1 and the denominator is positive.
                    double sigma = (mu_t * mu_t) / (omega1 * (1.0 - omega1));

                    // The strict comparison keeps the lowest i among equal maxima.
                    if (maxSigma < sigma)
                    {
                        maxSigma = sigma;
                        resultThreshold = i;
                    }
                }
            }

            return resultThreshold;
        }
        #endregion

        #region Adaptive Threshold ---------------------------------------------------------------
        /// <summary>
        /// 局所的に大津法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <returns>変換後画像（U8）</returns>
        public IImageData AdaptiveThreshold(IImageData src, int maskSize, double userThreshold)
        {
            // The output is U8 and sized like src, even though the source must be F32.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                AdaptiveThreshold(src, maskSize, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 局所的に大津法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <param name="dst">変換後画像（U8）</param>
        public void AdaptiveThreshold(IImageData src, int maskSize, double userThreshold, IImageData dst)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // maskSizeチェック
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 10001)
            {
                // maskSize must be odd and in [3, 10001], because it is the Gaussian aperture used
                // below.
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }

            // userThreshold
            if (userThreshold < 0 || userThreshold > 1)
            {
                // userThreshold is a fraction in [0, 1]; ut1K scales it into the same thousandths
                // as temp3, so 0.05 becomes 50.
                throw new ArgumentException("Invalid Parameter", "userThreshold");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            double ut1K = userThreshold * 1000;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // Each iteration creates and releases its own scratch images, so parallel plane
                // iterations share no working buffers.
                IplImage temp1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);

                // 平滑化
                Cv.Smooth(o_src.OImage[i], temp1, SmoothType.Gaussian, maskSize);

                // temp2 = o_src.OImage[i] - temp1
                IplImage temp2 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // temp2 holds each pixel's deviation from its Gaussian-weighted neighbourhood:
                // positive where the pixel is brighter than its surroundings.
                Cv.Sub(o_src.OImage[i], temp1, temp2);

                // ワークメモリ開放
                Cv.ReleaseImage(temp1);

                // temp3
                IplImage temp3 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // Dividing by the source pixel and scaling by 1000 gives the relative deviation in
                // thousandths; a pixel of 110 with a smoothed value of 100 gives 10 / 110 × 1000 ≈
                // 90.9.
                Cv.Div(temp2, o_src.OImage[i], temp3, 1000);

                // ワークメモリ開放
                Cv.ReleaseImage(temp2);

                // 大津法でしきい値を算出し、しきい値と２値化する
                double otsuThreshold = OtsuMethod(temp3, 65535);
                // Otsu's histogram counts only values in [0, 65536), so negative deviations
                // (pixels darker than their surroundings) do not shape the computed threshold;
                // ut1K then serves as a floor.
                double threshold = ut1K > otsuThreshold ? ut1K : otsuThreshold;
                // The cut is made on the relative-deviation image temp3, not on the source values.
                Cv.Threshold(temp3, o_dst.OImage[i], threshold, 255, ThresholdType.Binary);

                // ワークメモリ開放
                Cv.ReleaseImage(temp3);

                return;
            });
        }
        #endregion ---------------------------------------------------------------

        #region Dynamic Threshold ---------------------------------------------------------------
        /// <summary>
        /// 局所的に大津法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="thresholdFactor">ThresholdFactor</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <returns>変換後画像（U8）</returns>
        public IImageData DynamicThreshold(IImageData src, int maskSize, double thresholdFactor, double userThreshold)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                DynamicThreshold(src, maskSize, thresholdFactor, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 局所的に大津法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="thresholdFactor">ThresholdFactor</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <param name="dst">変換後画像（U8）</param>
        public void DynamicThreshold(IImageData src, int maskSize, double thresholdFactor, double userThreshold, IImageData dst)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // maskSizeチェック
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 10001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }

            // thresholdFactor
            if (thresholdFactor == 0.0)
            {
                // Zero is refused because the Otsu result is divided by thresholdFactor below; the
                // exception names userThreshold as its parameter.
                throw new ArgumentException("Invalid Parameter", "userThreshold");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // Unlike AdaptiveThreshold, the smoothing here is a plain box average of maskSize
                // × maskSize pixels.
                IplImage temp1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);

                // 平滑化
                Cv.Smooth(o_src.OImage[i], temp1, SmoothType.Blur, maskSize);

                // temp2 = o_src.OImage[i] - temp1
                IplImage temp2 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // temp2 is an absolute deviation, not divided by the source as in the adaptive
                // variant.
                Cv.Sub(o_src.OImage[i], temp1, temp2);

                // ワークメモリ開放
                Cv.ReleaseImage(temp1);

                // temp3のオフセッ出し
                double minVal, maxVal;
                CvPoint minLoc, maxLoc;
                // The minimum and maximum deviation fix the offset and the range used to rescale
                // the plane.
                Cv.MinMaxLoc(temp2, out minVal, out maxVal, out minLoc, out maxLoc);
                IplImage temp3 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // Subtracting minVal makes temp3 start at 0, so all of it lands in Otsu's
                // non-negative histogram; deviations from −40 to 60 become 0 to 100.
                Cv.SubS(temp2, minVal, temp3);

                // ワークメモリ開放
                Cv.ReleaseImage(temp2);

                // 値の桁に応じて拡大
                int diffD = (int)Math.Log10(maxVal - minVal);

                // convFac records the scaling so the caller threshold can get the same change.
                int convFac = 1;
                // diffD is log10 of the range, truncated toward zero. Below 3, the plane is scaled
                // by 10^(3 − diffD) so the integer Otsu bins resolve it: a range of 100 gives
                // diffD 2 and convFac 10, a range of 5 gives diffD 0 and convFac 1000, and a range
                // of 0.5 also gives diffD 0 and convFac 1000.
                if (diffD < 3)
                {
                    convFac = (int)Math.Pow(10, 3 - diffD);
                    IplImage temp3_1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                    Cv.CvtScale(temp3, temp3_1, convFac);

                    // ワークメモリ開放
                    Cv.ReleaseImage(temp3);

                    // The unscaled temp3 is released just above and replaced by its scaled copy,
                    // so one release at the end covers either path.
                    temp3 = temp3_1;
                }

                // 大津法でしきい値を算出し、しきい値と２値化する
                double otsuThreshold = OtsuMethod(temp3, 65535) / thresholdFactor;
                // The caller threshold gets the same offset and scale as the pixels, so the two
                // can be compared: with userThreshold 10, minVal −40 and convFac 10 it becomes
                // 500.
                double ut1K = (userThreshold - minVal) * convFac;
                // A thresholdFactor above 1 lowers the Otsu cut; for example 2 turns 640 into 320
                // before the comparison with ut1K.
                double threshold = ut1K > otsuThreshold ? ut1K : otsuThreshold;
                // The resulting mask marks pixels whose shifted and scaled deviation exceeds the
                // chosen cut.
                Cv.Threshold(temp3, o_dst.OImage[i], threshold, 255, ThresholdType.Binary);

                // ワークメモリ開放
                Cv.ReleaseImage(temp3);

                return;
            });
        }
        #endregion ---------------------------------------------------------------

        #region ThresholdSigma（画像）
        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="userThreshold">閾値</param>
        /// <param name="ratio">倍率</param>
        /// <returns>変換後画像（U8）</returns>
        public IImageData ThresholdSigma(IImageData src, double userThreshold, double ratio)
        {
            // The per-plane mean and deviation outputs are computed but discarded here.
            double[] aveArray, sdArray;
            return this.ThresholdSigma(src, userThreshold, ratio, out aveArray, out sdArray);
        }

        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="userThreshold">閾値</param>
        /// <param name="ratio">倍率</param>
        /// <param name="dst">変換後画像（U8）</param>
        public void ThresholdSigma(IImageData src, double userThreshold, double ratio, IImageData dst)
        {
            // Same as above for a caller-supplied dst; the statistics arrays are dropped.
            double[] aveArray, sdArray;
            this.ThresholdSigma(src, userThreshold, ratio, dst, out aveArray, out sdArray);
        }

        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="userThreshold">閾値</param>
        /// <param name="ratio">倍率</param>
        /// <param name="aveArray">シグマ法で算出した平均出力配列</param>
        /// <param name="sdArray">シグマ法で算出した標準偏差出力配列</param>
        /// <returns>変換後画像（U8）</returns>
        public IImageData ThresholdSigma(IImageData src, double userThreshold, double ratio, out double[] aveArray, out double[] sdArray)
        {
            // The statistics are passed to the caller only when the in-place work finishes; on
            // AbortedException dst is released and the out arrays never reach the caller.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                this.ThresholdSigma(src, userThreshold, ratio, dst, out aveArray, out sdArray);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// srcの画像を圧縮しdstに出力する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="userThreshold">閾値</param>
        /// <param name="ratio">倍率</param>
        /// <param name="dst">変換後画像（U8）</param>
        /// <param name="aveArray">シグマ法で算出した平均出力配列</param>
        /// <param name="sdArray">シグマ法で算出した標準偏差出力配列</param>
        private void ThresholdSigma(IImageData src, double userThreshold, double ratio, IImageData dst, out double[] aveArray, out double[] sdArray)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                // Same type rules as the other threshold methods: an F32 source and a U8
                // destination.
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Each array has one slot per plane; each iteration writes only its own index i, so
            // the parallel bodies do not touch the same element.
            double[] tempAveArray = new double[o_src.OImage.Count];
            double[] tempSdArray = new double[o_src.OImage.Count];

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // シグマ法でしきい値を算出し、しきい値で２値化する
                double ave, sd;
                // SigmaMethod returns an integral threshold in source units, together with the
                // background mean and deviation of the last pass, both in bin units shifted by
                // 1000.
                double sigmaThreshold = this.SigmaMethod(o_src.OImage[i], 65535, ratio, out ave, out sd);
                // The caller value acts as a floor, as in the Otsu variants.
                double threshold = userThreshold > sigmaThreshold ? userThreshold : sigmaThreshold;
                tempAveArray[i] = ave;
                tempSdArray[i] = sd;
                Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255, ThresholdType.Binary);
            });

            // The out parameters are set only after every plane has been processed.
            aveArray = tempAveArray;
            sdArray = tempSdArray;
        }
        #endregion

        #region SigmaMethod
        /// <summary>
        /// A convenience overload that discards the mean and deviation outputs.
        /// </summary>
        private int SigmaMethod(IplImage img, int maxGrayLevel, double ratio)
        {
            double ave, sd;
            return this.SigmaMethod(img, maxGrayLevel, ratio, out ave, out sd);
        }

        private unsafe int SigmaMethod(IplImage img, int maxGrayLevel, double ratio, out double ave, out double sd)
        {
            // The out values are given defaults first, because C# requires them to be set on every
            // return path.
            ave = 0.0;
            sd = 0.0;

            // One bin per integer level from 0 to maxGrayLevel, as in OtsuMethod.
            int each = maxGrayLevel + 1;

            // 各輝度値毎にカウントするための変数 要素数はmaxGrayLevel + 1で0で初期化
            int[] n = new int[each];

            // 各輝度値毎の画素数
            byte* dataPtr = img.ImageDataPtr;
            int width = img.Width;
            int widthStep = img.WidthStep;
            int height = img.Height;
            double sum = 0;
            int alldata = 0;

            for (int y = 0; y < height; y++)
            {
                Single* p = (Single*)dataPtr;
                for (int x = 0; x < width; x++)
                {
                    // Each value is shifted up by 1000 so that values down to −1000 land in bin 0;
                    // values below −1000 or at or above maxGrayLevel − 999 are dropped. sum adds
                    // the truncated bin index, not the raw float.
                    float aaa = p[x] + 1000;
                    if (aaa >= 0 && aaa < each)
                    {
                        n[((int)aaa)]++;
                        sum += ((int)aaa);
                        alldata++;
                    }
                }
                dataPtr = dataPtr + widthStep;
            }

            const int MAX_ZERO_POINT = 1000;    // 明るさ限界(0点)
            const int MAX_AUTO_LOOP = 5;        // 自動限界最大ループ(5回)
            const double MAX_DIFF_RATE_AVE = 0.05;  // 平均値差限界割合

            // 自動限界値初期値
            int iAutoThrshold = 1;              // 1回目自動限界値
            // iBackground starts as the mean bin index of all counted pixels, truncated; it is the
            // first cut that splits the background from the rest.
            int iBackground = (int)(sum / alldata); // 平均輝度値

            // 判定値初期値
            int iB = 0;
            // iAutoThrshold runs from 1 to 4, so at most four refinement passes are made; without
            // convergence the last pass's iB is used.
            for (; iAutoThrshold < MAX_AUTO_LOOP; iAutoThrshold++)
            {
                double sum0 = 0;
                double sum1 = 0.0;      // 背景部のみ輝度にして足す 分散値用
                double sum2 = 0.0;      // 背景部のみ輝度を掛け算してから足す 標準偏差値用
                // 自動限界値計算
                for (int i = 0; i < iBackground; i++)
                {
                    // Only bins below the current cut are treated as background: sum0 is their
                    // count, sum1 the first moment and sum2 the second moment.
                    sum1 += ((double)i * n[i]);
                    sum0 += n[i];
                    sum2 += ((double)i * i * n[i]);
                }

                double sigma = 0.0;
                // This turns the moments into a mean and an unbiased variance (E[i²] − mean²)·N /
                // (N − 1); with one pixel the factor is 0 and the variance 0, and a slightly
                // negative result from rounding is clamped to 0.
                if (sum0 > 0.0)
                {
                    // スレッド単位座標の背景平均値
                    sum1 = sum1 / sum0;

                    // スレッド単位座標の不偏分散
                    double unbiasFactor = (sum0 - 1.0 == 0.0) ? 0.0 : 1.0 / (sum0 - 1.0);
                    double py1 = (sum2 / sum0 - sum1 * sum1) * sum0 * unbiasFactor;
                    if (py1 < 0.0)
                    {
                        py1 = 0.0;
                    }

                    // スレッド単位座標の標準偏差
                    sigma = Math.Sqrt(py1);
                }
                else
                {
                    // With no pixel below the cut, the mean falls back to bin 1000, which matches
                    // a raw value of 0 after the shift, and sigma stays 0.
                    sum1 = MAX_ZERO_POINT;
                }

                // The outputs hold the statistics of the last pass, in shifted bin units (raw
                // value + 1000).
                ave = sum1;
                sd = sigma;

                // The new cut is the background mean plus ratio standard deviations, truncated; a
                // mean of 1100, sigma 20 and ratio 3 give 1160.
                iB = (int)(sum1 + sigma * ratio);

                // 判定 差異が5%未満なら判定終了
                if ((iBackground - iB) / (double)(iBackground + MAX_ZERO_POINT) < MAX_DIFF_RATE_AVE)
                {
                    // The test uses the signed difference scaled by iBackground + 1000. A cut that
                    // did not drop, or dropped by less than 5%, ends the search: 1200 → 1150 gives
                    // 50 / 2200 ≈ 0.023 and stops, while 1200 → 1000 gives 200 / 2200 ≈ 0.09 and
                    // repeats with iBackground 1000.
                    break;
                }

                // 差異が5％以上なら結果をセットして次の計算へ
                iBackground = iB;
            }

            // The shift is undone so the threshold is in the same units as the unshifted pixels; a
            // final iB of 1150 returns 150.
            return iB - MAX_ZERO_POINT;
        }
        #endregion

        #region Adaptive Sigma Threshold ---------------------------------------------------------------
        /// <summary>
        /// 局所的にシグマ法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <param name="ratio">ratio</param>
        /// <returns>変換後画像</returns>
        public IImageData AdaptiveSigmaThreshold(IImageData src, int maskSize, double userThreshold, double ratio)
        {
            // Allocates a U8 result and delegates; on AbortedException the result is released
            // before rethrowing.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                AdaptiveSigmaThreshold(src, maskSize, userThreshold, ratio, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 局所的にシグマ法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <param name="ratio">ratio</param>
        /// <param name="dst">変換後画像（U8）</param>
        public void AdaptiveSigmaThreshold(IImageData src, int maskSize, double userThreshold, double ratio, IImageData dst)
        {
            // srcチェック
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // maskSizeチェック
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 10001)
            {
                // The same odd range [3, 10001] as AdaptiveThreshold, since maskSize is again a
                // Gaussian aperture.
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }

            // userThreshold
            if (userThreshold < 0 || userThreshold > 1)
            {
                throw new ArgumentException("Invalid Parameter", "userThreshold");
            }

            // dstチェック
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // The fraction in [0, 1] is scaled to thousandths to match temp3.
            double ut1K = userThreshold * 1000;

            // 並列化
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // Per-iteration scratch images, released inside the body as in AdaptiveThreshold.
                IplImage temp1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);

                // 平滑化
                Cv.Smooth(o_src.OImage[i], temp1, SmoothType.Gaussian, maskSize);

                // temp2 = o_src.OImage[i] - temp1
                IplImage temp2 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // temp2 is the deviation from the Gaussian-smoothed neighbourhood.
                Cv.Sub(o_src.OImage[i], temp1, temp2);

                // ワークメモリ開放
                Cv.ReleaseImage(temp1);

                // temp3
                IplImage temp3 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // temp3 is the relative deviation in thousandths: 1000 × (src − smoothed) / src.
                Cv.Div(temp2, o_src.OImage[i], temp3, 1000);

                // ワークメモリ開放
                Cv.ReleaseImage(temp2);

                // シグマ法でしきい値を算出し、しきい値と２値化する
                double sigmaThreshold = SigmaMethod(temp3, 65535, ratio);
                // SigmaMethod shifts values by 1000 before binning, so negative relative
                // deviations down to −1000 take part in the statistics, unlike in the Otsu path;
                // ut1K acts as a floor.
                double threshold = ut1K > sigmaThreshold ? ut1K : sigmaThreshold;
                // The mask marks pixels whose relative deviation exceeds the chosen cut.
                Cv.Threshold(temp3, o_dst.OImage[i], threshold, 255, ThresholdType.Binary);

                // ワークメモリ開放
                Cv.ReleaseImage(temp3);

                return;
            });
        }
        #endregion ---------------------------------------------------------------

        #region Dynamic Sigma Threshold ---------------------------------------------------------------
        /// <summary>
        /// 局所的にシグマ法で閾値を設定して、画像を２値化する
        /// </summary>
        /// <param name="src">ソース画像</param>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="thresholdFactor">ThresholdFactor</param>
        /// <param name="truncateThresholdFactor">TruncateThresholdFactor</param>
        /// <param name="userThreshold">USERThreshold</param>
        /// <returns>変換後画像</returns>
        public IImageData DynamicSigmaThreshold(IImageData src, int maskSize, double thresholdFactor, double truncateThresholdFactor, double userThreshold)
        {
            // The output is U8, sized like src, with one plane per source plane.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                // All validation and per-plane work happen in the six-argument overload; this
                // wrapper only owns the allocation and its release on AbortedException.
                DynamicSigmaThreshold(src, maskSize, thresholdFactor, truncateThresholdFactor, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                // タスクキャンセルされた場合は画像データ解放して通知
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }
        #endregion ---------------------------------------------------------------
    }
}
