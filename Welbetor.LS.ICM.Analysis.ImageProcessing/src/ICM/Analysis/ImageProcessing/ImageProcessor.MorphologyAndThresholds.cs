/*
 * Binarizes and reshapes stacks of single-channel images, one slice at a time, with OpenCV. There
 * are threshold modes based on Otsu, on an iterative mean-plus-sigma estimate, and on a
 * min-shifted high-pass image, plus dilation, erosion, opening and closing with elliptical or
 * rectangular elements. Most operations come in pairs: an allocating overload creates the output
 * and calls an in-place overload, which checks image types and sizes and then runs ParallelFor
 * over the slices with numThread workers and a callback that reports isStoping.
 * FindMaximumDistance and FindMaximumImage chain other operations into point-extraction pipelines,
 * and they free their scratch images in finally blocks.
 */
using System;
using OpenCvSharp;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Allocating overload: it creates an 8-bit output with the source's width, height and
        /// slice count and fills it through the in-place overload. If an AbortedException comes
        /// out, it releases the new image before rethrowing, so the caller never receives a partly
        /// filled result. The allocating overloads below work the same way.
        /// </summary>
        public IImageData AdaptiveThreshold(IImageData src, int maskSize, double userThreshold)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                AdaptiveThreshold(src, maskSize, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 輝度補正
        * @param src 入力画像
        * @param maskSize マスクサイズ[pixel]
        * @param userThreshold 最小しきい値
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void AdaptiveThreshold(IImageData src, int maskSize, double userThreshold, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            // The source must be a 32-bit float stack and the destination an 8-bit stack. The
            // Gaussian mask must be odd, between 3 and 1001, and userThreshold must be a fraction
            // from 0 to 1.
            if (src == null || src.Type != ImageType.F32)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new System.ArgumentException("Invalid Parameter", "maskSize");
            }
            if (userThreshold < 0 || userThreshold > 1)
            {
                throw new System.ArgumentException("Invalid Parameter", "userThreshold");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }

            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;
            // The relative-deviation image built below is scaled by 1000, so the fractional
            // userThreshold is moved to the same scale. For example, 0.05 becomes 50, a deviation
            // of 5% above the local mean.
            double ut1K = userThreshold * 1000;

            // Each index i is one slice of the stack. The first delegate only returns isStoping.
            // The second delegate processes slice i into the matching destination slice.
            ParallelFor(0, o_src.OImage.Count, numThread, delegate()
            {
                return isStoping;
            }, delegate(int i)
            {
                // Scratch images are created inside the delegate, so parallel slices never share a
                // buffer. Each one is released right after its last use, so at most two are alive
                // at a time per slice.
                IplImage work_1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                Cv.Smooth(o_src.OImage[i], work_1, SmoothType.Gaussian, maskSize);

                IplImage work_2 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // Source minus its Gaussian blur leaves only local contrast, so slow changes in
                // background brightness drop out before thresholding.
                Cv.Sub(o_src.OImage[i], work_1, work_2);
                Cv.ReleaseImage(work_1);

                IplImage work_3 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // Div with scale 1000 gives 1000·(src−blur)/src. For example, a pixel of 110 on a
                // local mean of 100 gives 10/110·1000 ≈ 90.9, while a pixel at the local mean
                // gives 0.
                Cv.Div(work_2, o_src.OImage[i], work_3, 1000);
                Cv.ReleaseImage(work_2);

                // Otsu runs over 65535 grey levels of the scaled deviation image. The larger of
                // the Otsu value and ut1K is used, so userThreshold acts as a floor. If ut1K is 50
                // and Otsu returns 32, the threshold is 50.
                double otsu = OtsuMethod(work_3, 65535);
                double thre = ut1K > otsu ? ut1K : otsu;

                // Binary mode writes 255 where a value is strictly greater than thre and 0
                // elsewhere. It writes straight into the 8-bit destination slice.
                Cv.Threshold(work_3, o_dst.OImage[i], thre, 255, ThresholdType.Binary);
                Cv.ReleaseImage(work_3);
            });
        }

        /**
        * 下限しきい値による２値化
        * @param src 入力画像
        * @param userThreshold 最小しきい値
        * @param ratio 標準偏差からしきい値を算出する際の比率
        * @return 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public IImageData ThresholdSigma(IImageData src, double userThreshold, double ratio)
        {
            IImageData dst;

            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ThresholdSigma(src, userThreshold, ratio, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }


        /**
        * 下限しきい値による２値化
        * @param src 入力画像
        * @param userThreshold 最小しきい値
        * @param ratio 標準偏差からしきい値を算出する際の比率
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void ThresholdSigma(IImageData src, double userThreshold, double ratio, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.F32)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            // Thresholds the raw float values with no high-pass step. userThreshold is compared in
            // the image's own units here: it is neither multiplied by 1000 nor range-checked,
            // unlike the adaptive variants.
            ParallelFor(0, o_src.OImage.Count, numThread, delegate()
            {
                return isStoping;
            }, delegate(int i)
            {
                // SigmaMethod returns an int in pixel units (its +1000 offset already removed).
                // Taking the larger value with userThreshold makes userThreshold a lower bound.
                double sigma = SigmaMethod(o_src.OImage[i], 65535, ratio);
                double thre = userThreshold > sigma ? userThreshold : sigma;
                Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], thre, 255, ThresholdType.Binary);
            });
        }

        /**
        * 標準偏差法によるしきい値算出
        * @param img 入力画像
        * @param maxGrayLevel 最大検知輝度
        * @param ratio 標準偏差からしきい値を算出する際の比率
        * @return しきい値
        */
        unsafe int SigmaMethod(IplImage img, int maxGrayLevel, double ratio)
        {
            // Builds a histogram with 65536 bins (maxGrayLevel + 1) of the float pixels, walking
            // each row through WidthStep because rows may be padded beyond Width floats.
            int bitmaplength = maxGrayLevel + 1;
            int[] hist_array = new int[bitmaplength];
            byte* input = img.ImageDataPtr;
            int width = img.Width;
            int widthstep = img.WidthStep;
            int height = img.Height;

            double sumfield = 0;
            int stepcount = 0;
            for (int i = 0; i < height; i++)
            {
                float* srcptr = (float*)input;
                for (int j = 0; j < width; j++)
                {
                    // Each value is shifted by +1000 so that negative values down to −1000 still
                    // land in a bin. Values outside [−1000, maxGrayLevel−1000) are skipped and
                    // affect neither the histogram nor the mean. The cast truncates, so 3.7
                    // becomes bin 1003.
                    float t = srcptr[j] + 1000;
                    if (t < 0 || t >= bitmaplength)
                    {
                        continue;
                    }
                    hist_array[(int)t]++;
                    sumfield += (int)t;
                    stepcount++;
                }
                input += widthstep;
            }

            int N = 1;
            // The starting threshold A is the mean bin of all counted pixels, still in offset
            // units.
            int Thre_SigmaA = (int)(sumfield / stepcount);
            int Thre_SigmaB = 0;

            // At most four refinement passes (N = 1 to 4). Each pass recomputes the statistics
            // from only the bins below the current A.
            while (N < 5)
            {
                double sumpixel = 0; //ヒストグラム頻度積算値
                double sumfield2 = 0;//ヒストグラム度数積算値
                double sumfield2_sq = 0;//ヒストグラム度数二乗積算値
                // Collects the pixel count, the first moment and the second moment of the bins
                // strictly below A.
                for (int k = 0; k < Thre_SigmaA; k++)
                {
                    sumfield2 += (double)k * hist_array[k];
                    sumpixel += hist_array[k];
                    sumfield2_sq += (double)k * k * hist_array[k];
                }

                double ave = (sumfield2 / sumpixel);

                //分母が0かそうでないか
                double zero_kari = sumpixel - 1;
                // Variance uses the n−1 denominator: (E[k²] − mean²)·n/(n−1). When exactly one
                // pixel lies below A, the factor is set to 0, so sigma becomes 0 instead of
                // dividing by zero.
                double zero = zero_kari == 0 ? 0 : 1 / zero_kari;
                double sigsq = (sumfield2_sq / sumpixel - ave * ave) * sumpixel * zero;
                if (sigsq < 0)
                {
                    // Rounding in E[k²] − mean² can make the difference slightly negative;
                    // clamping keeps Sqrt real.
                    sigsq = 0;
                }
                double sigma = Math.Sqrt(sigsq);
                // B = mean + ratio·sigma of the lower population, truncated to an int bin.
                Thre_SigmaB = (int)(ave + sigma * ratio);
                double t1 = Thre_SigmaA - Thre_SigmaB;
                double t2 = Thre_SigmaA + 1000;
                // Stops when A − B is under 5% of A + 1000. Because the test is signed, a B above
                // A also stops at once. Example: bins 1000×8 and 1010×2 give A = 1002. Below A
                // only bin 1000 remains, so sigma = 0 and B = 1000, and 2/2002 < 0.05, so the loop
                // stops.
                if ((t1 / t2) < 0.05)
                {
                    break;
                }
                Thre_SigmaA = Thre_SigmaB;

                N++;
            }
            // Removes the +1000 offset. In the example above, the result is 0 in pixel units.
            return Thre_SigmaB - 1000;
        }

        /**
        * 輝度補正
        * @param src 入力画像(浮動小数点)
        * @param maskSize マスクサイズ[pixel]
        * @param userThreshold 最小しきい値
        * @param ratio 標準偏差からしきい値を算出する際の比率
        * @return 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public IImageData AdaptiveSigmaThreshold(IImageData src, int maskSize, double userThreshold, double ratio)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                AdaptiveSigmaThreshold(src, maskSize, userThreshold, ratio, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }


        /**
         * 輝度補正
        * @param src 入力画像(浮動小数点)
        * @param maskSize マスクサイズ[pixel]
        * @param userThreshold 最小しきい値
        * @param ratio 標準偏差からしきい値を算出する際の比率
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void AdaptiveSigmaThreshold(IImageData src, int maskSize, double userThreshold, double ratio, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.F32)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new System.ArgumentException("Invalid Parameter", "maskSize");
            }
            if (userThreshold < 0 || userThreshold > 1)
            {
                throw new System.ArgumentException("Invalid Parameter", "userThreshold");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            double ut1K = userThreshold * 1000;

            // Same high-pass and ×1000 relative-deviation pipeline as AdaptiveThreshold, with the
            // same argument limits. Only the automatic threshold source differs.
            ParallelFor(0, o_src.OImage.Count, numThread, delegate()
            {
                return isStoping;
            }, delegate(int i)
            {
                IplImage work_1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                Cv.Smooth(o_src.OImage[i], work_1, SmoothType.Gaussian, maskSize);

                IplImage work_2 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                Cv.Sub(o_src.OImage[i], work_1, work_2);
                Cv.ReleaseImage(work_1);

                IplImage work_3 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                Cv.Div(work_2, o_src.OImage[i], work_3, 1000);
                Cv.ReleaseImage(work_2);

                // SigmaMethod runs on the deviation image, so its result is already in
                // thousandths, which matches ut1K. The +1000 offset inside SigmaMethod lets
                // negative deviations down to −1000 (a pixel at or below half its local mean,
                // roughly) be counted.
                double sigma = SigmaMethod(work_3, 65535, ratio);
                double thre = ut1K > sigma ? ut1K : sigma;

                Cv.Threshold(work_3, o_dst.OImage[i], thre, 255, ThresholdType.Binary);
                Cv.ReleaseImage(work_3);
            });
        }

        /**
        * 動的しきい値法による2値化
        * @param src 入力画像(浮動小数点)
        * @param maskSize マスクサイズ[pixel]
        * @param thresholdFactor しきい値の補正値
        * @param userThreshold 最小しきい値[0.0-1.0]
        * @return 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public IImageData DynamicThreshold(IImageData src, int maskSize, double thresholdFactor, double userThreshold)
        {
            IImageData dst;

            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                DynamicThreshold(src, maskSize, thresholdFactor, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 動的しきい値法による2値化
        * @param src 入力画像(浮動小数点)
        * @param maskSize マスクサイズ[pixel]
        * @param thresholdFactor しきい値の補正値
        * @param userThreshold 最小しきい値[0.0-1.0]
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void DynamicThreshold(IImageData src, int maskSize, double thresholdFactor, double userThreshold, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.F32)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            // The mask here feeds a box blur and may go up to 10001, but it must still be odd and
            // at least 3. thresholdFactor is a divisor below, which is why it must be nonzero.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 10001)
            {
                throw new System.ArgumentException("Invalid Parameter", "maskSize");
            }
            if (thresholdFactor == 0)
            {
                throw new System.ArgumentException("Invalid Parameter", "userThreshold");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            ParallelFor(0, o_src.OImage.Count, numThread, delegate()
            {
                return isStoping;
            }, delegate(int i)
            {
                IplImage work_1 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                Cv.Smooth(o_src.OImage[i], work_1, SmoothType.Blur, maskSize);

                IplImage work_2 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                // Source minus box blur gives a signed high-pass image whose range is unknown, so
                // the steps below normalise it before Otsu.
                Cv.Sub(o_src.OImage[i], work_1, work_2);
                Cv.ReleaseImage(work_1);

                double min_value, max_value;
                CvPoint min_position, max_position;

                // The minimum is subtracted so the shifted image starts at 0. This lets Otsu's
                // 0-to-65535 levels cover the data.
                Cv.MinMaxLoc(work_2, out min_value, out max_value, out min_position, out max_position);

                IplImage work_4 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                Cv.SubS(work_2, min_value, work_4);
                Cv.ReleaseImage(work_2);

                // A range below 1000 is scaled up by 10^(3−power). For a range of 5.2, log10 is
                // 0.72 and power is 0, so mag = 1000 and the range becomes 5200. For a range of
                // 0.05, log10 is −1.3, the cast truncates to −1, mag = 10⁴, and the range becomes
                // 500. Ranges of 1000 or more keep mag = 1.
                int power = (int)Math.Log10(max_value - min_value);
                int mag = 1;

                if (power < 3)
                {
                    mag = (int)Math.Pow(10.0, 3 - power);
                    IplImage work_3 = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                    Cv.CvtScale(work_4, work_3, mag);
                    Cv.ReleaseImage(work_4);
                    work_4 = work_3;
                }

                // Dividing the Otsu level by thresholdFactor lowers it when the factor is above 1
                // and raises it when the factor is below 1.
                double otsu = OtsuMethod(work_4, 65535) / thresholdFactor;
                // Maps userThreshold through the same shift and scale as the pixels, so it is
                // compared as a high-pass value. With min −3, mag 1000 and userThreshold 0.5,
                // minthre is 3500. If Otsu/factor is 1200, the threshold is 3500.
                double minthre = (userThreshold - min_value) * mag; //userThesholdは0.0-1.0で指定
                double thre = minthre > otsu ? minthre : otsu;

                Cv.Threshold(work_4, o_dst.OImage[i], thre, 255, ThresholdType.Binary);
                Cv.ReleaseImage(work_4);
            });
        }




        /**
        * 各領域毎に２値化を行う
        * @param src 入力画像(8bit)
        * @return 出力画像
        */
        public IImageData BinarizeRegion(IImageData src)
        {
            // Passes the image to FilterLabels with no type or argument checks of its own.
            return FilterLabels(src);
        }

        /**
        * 円形膨張
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData DilationCircle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                DilationCircle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }


        /**
        * 円形膨張
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void DilationCircle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            // The element must be odd and at least 3, with no upper bound. For an odd size, size/2
            // is the exact centre, so a size of 5 anchors at (2, 2) and the dilation does not
            // shift the image.
            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            // One elliptical element serves all parallel slices. The finally block frees it
            // however the loop ends.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    // Dilation sets each output pixel to the maximum of the source under the
                    // element, so bright (255) regions grow by about size/2 pixels.
                    Cv.Dilate(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /**
        * 長方形膨張
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData DilationRectangle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                DilationRectangle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }


        /**
        * 長方形膨張
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void DilationRectangle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            // Same as DilationCircle but with a full square element, so regions grow by size/2 in
            // x and y, including the corners.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    Cv.Dilate(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel); 
            }
        }

        /**
        * 円形浸食
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData ErosionCircle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ErosionCircle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }


        /**
        * 円形浸食
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void ErosionCircle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            // Erosion takes the minimum under the elliptical element, so bright regions shrink by
            // about size/2 and parts thinner than the element vanish.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    Cv.Erode(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /**
        * 長方形浸食
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData ErosionRectangle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ErosionRectangle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }


        /**
        * 長方形浸食
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void ErosionRectangle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            // Square-element erosion: a pixel stays 255 only if the entire size×size square around
            // it is 255.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    Cv.Erode(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /**
        * 円形closing
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData ClosingCircle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ClosingCircle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 円形closing
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void ClosingCircle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }

            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    // Each slice gets its own clone as the scratch image that MorphologyEx takes,
                    // so parallel slices never write to a shared buffer.
                    IplImage tmp = Cv.CloneImage(o_src.OImage[i]);
                    // Closing is a dilation followed by an erosion. It fills holes and gaps
                    // narrower than the element while keeping the outline of larger regions close
                    // to its original place.
                    Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], tmp, kernel, MorphologyOperation.Close);
                    Cv.ReleaseImage(tmp);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /**
        * 長方形closing
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData ClosingRectangle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ClosingRectangle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 長方形closing
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void ClosingRectangle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    IplImage tmp = Cv.CloneImage(o_src.OImage[i]);
                    Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], tmp, kernel, MorphologyOperation.Close);
                    Cv.ReleaseImage(tmp);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /**
        * 円形opening
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData OpeningCircle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                OpeningCircle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 円形opening
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void OpeningCircle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }

            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    IplImage tmp = Cv.CloneImage(o_src.OImage[i]);
                    // Opening is an erosion followed by a dilation. It removes specks and bridges
                    // smaller than the element, and larger regions come back at about their
                    // original size.
                    Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], tmp, kernel, MorphologyOperation.Open);
                    Cv.ReleaseImage(tmp);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /**
        * 長方形opening
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @return 出力画像
        */
        public IImageData OpeningRectangle(IImageData src, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                OpeningRectangle(src, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 長方形opening
        * @param src 入力画像
        * @param size 構造エレメントのサイズ
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void OpeningRectangle(IImageData src, int size, IImageData dst)
        {
            OcvImageData o_src;
            OcvImageData o_dst;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "src");
            }
            if (size % 2 == 0 || size < 3)
            {
                throw new System.ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new System.ArgumentException("Invalid Parameter", "dst");
            }
            o_src = src as OcvImageData;
            o_dst = dst as OcvImageData;

            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect, null);
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, delegate()
                {
                    return isStoping;
                }, delegate(int i)
                {
                    IplImage tmp = Cv.CloneImage(o_src.OImage[i]);
                    Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], tmp, kernel, MorphologyOperation.Open);
                    Cv.ReleaseImage(tmp);
                });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }
        
        /**
        * 棒状画像の中心点抽出
        * @param src 入力画像
        * @param size1 フィルタサイズ
        * @param size2 下限しきい値 [0.0-1.0]
        * @return 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public IImageData FindMaximumDistance(IImageData src, int size1, double size2)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                FindMaximumDistance(src, size1, size2, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * 棒状画像の中心点抽出
        * @param src 入力画像
        * @param size1 フィルタサイズ
        * @param size2 下限しきい値 [0.0-1.0]
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void FindMaximumDistance(IImageData src, int size1, double size2, IImageData dst)
        {
            IImageData image_distance;
            IImageData image_smooth;
            IImageData image_localmax;
            IImageData image_thresholdsigma;

            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // size1 is the Gaussian mask and must be odd and at least 3. size2 is passed on to
            // Threshold as the lower limit and is not checked here.
            if (size1 % 2 == 0 || size1 < 3)
            {
                throw new ArgumentException("Invalid Parameter", "size1");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // Four stack-sized scratch images: two float images for the distance map and its
            // smoothed form, and two 8-bit masks for the local maxima and the threshold result.
            image_distance = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            image_smooth = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            image_localmax = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            image_thresholdsigma = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_ditance = image_distance as OcvImageData;
            OcvImageData o_smooth = image_smooth as OcvImageData;
            OcvImageData o_localmax = image_localmax as OcvImageData;
            OcvImageData o_thresholdsigma = image_thresholdsigma as OcvImageData;

            try
            {
                // Pipeline: distance transform of the 8-bit src, then Gaussian smoothing of the
                // distances. The raw distance image is released as soon as it has been smoothed.
                DistanceImage(src, o_ditance);
                Gaussian(o_ditance, size1, o_smooth);
                ReleaseIImageData(o_ditance);

                // Local maxima of the smoothed distances are taken with src supplied as the second
                // image. Separately, the smoothed distances are thresholded at size2.
                FindMaximumWithoutBackground(o_smooth, o_src, o_localmax);
                Threshold(o_smooth, size2, o_thresholdsigma);

                // A pixel reaches dst only if it is both a local maximum and above the threshold.
                // This keeps centre points of shapes wide enough to pass size2.
                AndImage(o_localmax, o_thresholdsigma, dst);

                ReleaseIImageData(o_smooth);
                ReleaseIImageData(o_localmax);
                ReleaseIImageData(o_thresholdsigma);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                // The finally block releases every scratch image on any exit, including an
                // AbortedException from any step of the pipeline.
                ReleaseIImageData(o_ditance);
                ReleaseIImageData(o_smooth);
                ReleaseIImageData(o_localmax);
                ReleaseIImageData(o_thresholdsigma);
            }
        }

        /**
        * Sizeがのっていない場合 
        * Max値のみの抽出
        * @param src1 入力画像1
        * @param src2 入力画像2
        * @param size Sizeがのっていない場合
        * @return 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public IImageData FindMaximumImage(IImageData src1, IImageData src2, int size)
        {
            IImageData dst;
            dst = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);
            try
            {
                FindMaximumImage(src1, src2, size, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /**
        * Sizeがのっていない場合 
        * Max値のみの抽出
        * @param src1 入力画像1
        * @param src2 入力画像2
        * @param size Sizeがのっていない場合
        * @param dst 出力画像
        * @exception Exception エラー発生時
        * @exception AbortedException 中断発生時
        */
        public void FindMaximumImage(IImageData src1, IImageData src2, int size, IImageData dst)
        {
            IImageData image_localmax;
            IImageData work_1;

            if (src1 == null || src1.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }
            if (src2 == null || src2.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }
            // size only has to be odd. 1 and negative odd values are allowed and select the
            // unfiltered branch below.
            if (size % 2 == 0)
            {
                throw new ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            image_localmax = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);
            work_1 = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages); ;

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_localmax = image_localmax as OcvImageData;
            OcvImageData o_work_1 = work_1 as OcvImageData;

            try
            {
                // With size above 1 (odd, so at least 3), maxima of the float src2 are ANDed with
                // src1 eroded by a circle of that size. Maxima within about size/2 pixels of a
                // region border are dropped. For size 5, that is 2 pixels.
                if (size > 1)
                {
                    FindMaximumWithoutBackground(o_src2, o_src1, o_localmax);
                    ErosionCircle(o_src1, size, o_work_1);
                    AndImage(o_localmax, o_work_1, dst);
                }
                else
                {
                    // Without erosion, the maxima go straight to dst. The two scratch images are
                    // still allocated and then released.
                    FindMaximumWithoutBackground(o_src2, o_src1, dst);
                }

                ReleaseIImageData(o_localmax);
                ReleaseIImageData(o_work_1);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseIImageData(o_localmax);
                ReleaseIImageData(o_work_1);
            }
        }

        /**
        * 距離画像の生成
        * @param src 入力画像
        * @return 出力画像
        */
        public IImageData DistanceImage(IImageData src)
        {
            IImageData dst;
            // Unlike the other allocating overloads here, this output is 32-bit float, because it
            // holds distance values rather than a 0/255 mask.
            dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                DistanceImage(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }
    }
}
