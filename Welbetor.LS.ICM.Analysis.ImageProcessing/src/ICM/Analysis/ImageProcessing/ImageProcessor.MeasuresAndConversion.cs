/*
 * Measures shape statistics on stacks of single-channel 32-bit float planes, and converts between
 * the OcvImageData wrapper, raw IplImage planes, YCVImage stacks and FilteredImage outputs. The
 * measurements read pixels through unsafe pointers: the kurtosis of a Sobel response around a
 * thresholded centroid, the skewness of a clipped image, a top-fraction intensity in a rectangle,
 * and a radial diameter. Rows are stepped by WidthStep because OpenCV rows may be padded. Work per
 * plane is split with Parallel.ForEach or the class's ParallelFor helper, and shared totals are
 * merged under a lock. The conversions allocate new planes through CopyPixelData or
 * CreateIImageData, then take Type, Width, Height and NumImages from the first plane.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region Peakness Operator

        /// <summary>
        /// Measure the kurtosis of the area around the target.
        /// </summary>
        /// <param name="sub">An input image in which a target has been measured.</param>
        /// <param name="sobel">An input image After image processing has been performed with the sobel filter.
        /// The filter is performed after the XY direction filter is gave up.</param>
        /// <param name="maxGrayValOfFirstSubImage"> subImage: A maximum intensity of target on first image of target measurement</param>
        /// <param name="measureLengthPixel">Target Detected RegionSize X and Y</param>
        /// <param name="tipThresholdRatio">Target DetectTipThreshold</param>
        /// <returns>A kurtosis calculation is performed to get data.
        /// If an error occurs, it is -1.</returns>
        public double GetKurtosis(IImageData sub, IImageData sobel, double maxGrayValOfFirstSubImage, int measureLengthPixel, int minOccupyPixels = 0, double occupyRatio = 0.8, double tipThresholdRatio = 0.5)
        {
            // Both inputs must be OcvImageData with F32 planes, because the pointer loops below
            // read each pixel as a 4-byte float; any other type is rejected before a pixel is
            // touched.
            OcvImageData o_sub = sub as OcvImageData;
            OcvImageData o_sobel = sobel as OcvImageData;
            if (o_sub == null || o_sub.Type != ImageType.F32 || 
                o_sobel == null || o_sobel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "subImage or sobel imag");

            // The Sobel image is read at the same coordinates and plane index as the sub image, so
            // their sizes and plane counts must match exactly.
            if (o_sub.Width != o_sobel.Width || o_sub.Height != o_sobel.Height || o_sub.NumImages != o_sobel.NumImages)
                throw new ArgumentException("Invalid Parameter", "subImage or sobel imag size");
            // Item1 and Item2 are used as the mean and standard deviation of the whole sub image,
            // and Item2 of the min/max tuple supplies this image's maximum.
            Tuple<double, double> tup_mean_sd = GetMeanAndSdvIntensity(sub);
            Tuple<double, double> tup_result_minmax = GetMinMaxValueForImage(sub);
            // 背景平均＋4シグマ
            double threshold1 = tup_mean_sd.Item1 + 4 * tup_mean_sd.Item2;
            // The second candidate lies tipThresholdRatio of the way from the first image's
            // maximum to this image's maximum; for example, a first max of 600, a current max of
            // 1000 and a ratio of 0.5 give 800.
            double threshold2 = (tup_result_minmax.Item2 - maxGrayValOfFirstSubImage) * tipThresholdRatio 
                                + maxGrayValOfFirstSubImage;
            // The higher candidate wins: with mean 100 and sigma 10 the first candidate is 140, so
            // against 800 the threshold is 800 and only the bright tip is kept.
            double threshold = threshold1 > threshold2 ? threshold1 : threshold2;

            // This is the centroid of all pixels above the threshold across every plane; Item4 is
            // their count, and a count of 0 makes the method return -1 below.
            Tuple<double, double, double, int> centroid = GetCentroidForImage(sub, threshold);
            double measureLength = measureLengthPixel;

            /// 特定領域の算出
            int limX_l = (int)(centroid.Item1 - measureLength / 2.0);
            int limY_l = (int)(centroid.Item2 - measureLength / 2.0);
            int limX_r = (int)(centroid.Item1 + measureLength / 2.0);
            int limY_r = (int)(centroid.Item2 + measureLength / 2.0);

            // Clamping keeps the inclusive window on valid pixel indices; for example, a centroid
            // at x 3.6 with length 10 gives limX_l (int)-1.4 = -1, clamped to 0, and limX_r
            // (int)8.6 = 8.
            if (limX_l < 0) limX_l = 0;
            if (limY_l < 0) limY_l = 0;
            if (limX_r > o_sub.Width - 1) limX_r = o_sub.Width - 1;
            if (limY_r > o_sub.Height - 1) limY_r = o_sub.Height - 1;

            // ソーベル画像の背景平均値、背景シグマを取得
            Tuple<double, double> tup_mean_sd_sobel = GetMeanAndSdvIntensity(sobel);

            // The Sobel mean and sigma come from the whole image, not just the window, so the
            // window's fourth moment is measured against these global statistics.
            double mean_val_2nd = tup_mean_sd_sobel.Item1;
            double sdv_2nd = tup_mean_sd_sobel.Item2;
            double sub_mean_power = 0.0;
            long num_pixel = 0;
            int numObjPixel = 0;
            // The same x/y window is scanned in every plane; the centroid's plane coordinate
            // (Item3) does not restrict which planes are read.
            for (int ch = 0; ch < o_sub.OImage.Count; ch++)
            {
                IplImage imgData = o_sub.OImage[ch];

                unsafe
                {
                    byte* src_p = imgData.ImageDataPtr;
                    int widthStep = imgData.WidthStep;

                    IplImage imgDataSobel = o_sobel.OImage[ch];
                    byte* src_p_sobel = imgDataSobel.ImageDataPtr;
                    int widthStep_sobel = imgDataSobel.WidthStep;

                    for (int y = limY_l; y <= limY_r; y++)
                    {
                        // Rows are addressed through WidthStep because OpenCV may pad each row; x
                        // then indexes floats within that row.
                        float* address = (float*)(src_p + y * widthStep);
                        float* address_sobel = (float*)(src_p_sobel + y * widthStep_sobel);

                        for (int x = limX_l; x <= limX_r; x++)
                        {
                            float gray_value = address[x];
                            // The fourth power of the Sobel deviation is summed over every window
                            // pixel, whether or not the sub pixel passes the threshold.
                            double work = address_sobel[x] - mean_val_2nd;
                            sub_mean_power += work * work * work * work;
                            num_pixel++;
                            // numObjPixel counts the bright sub pixels inside the window and is
                            // checked against minOccupyPixels after the loop.
                            if (gray_value > threshold)
                            {
                                numObjPixel++;
                            }
                        }
                    }
                }
            }

            // -1 marks an unusable measurement: either too few bright pixels lie in the window, or
            // no pixel passed the threshold anywhere, in which case the centroid coordinates came
            // from a 0/0 division.
            if (numObjPixel < minOccupyPixels || centroid.Item4 == 0)
            {
                return -1;
            }

            // This is the excess kurtosis: the mean fourth central moment divided by sigma to the
            // fourth, minus 3. A flat Sobel image (sigma 0) returns 0 instead of dividing by zero.
            if (sdv_2nd > 0)
                return (sub_mean_power / (num_pixel * sdv_2nd * sdv_2nd * sdv_2nd * sdv_2nd)) - 3;
            return 0;
        }

        /// <summary>
        /// Calculate event of centroid.
        /// </summary>
        /// <param name="img">The image for centroid.</param>
        /// <param name="threshold">The value of thershold to calculate.</param>
        /// <returns>x: The X-coordinate of the centroid, y: The Y-coordinate of the centroid, n: Number of pixels at the centroid calculation point</returns>
        private Tuple<double, double, double, int> GetCentroidForImage(IImageData img, double threshold)
        {
            // Only F32 images are accepted, because each row is read as floats.
            OcvImageData o_img = img as OcvImageData;
            if (o_img == null || o_img.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "subImage or sobel imag");
            double sumX = 0.0;
            double sumY = 0.0;
            double sumZ = 0.0;
            int sum_n = 0;
            // l is the plane index, so averaging it gives the centroid's plane coordinate in
            // Item3.
            for (int l = 0; l < o_img.OImage.Count; l++)
            {
                IplImage imgData = o_img.OImage[l];

                unsafe
                {
                    byte* src_p = imgData.ImageDataPtr;
                    int widthStep = imgData.WidthStep;

                    int width = imgData.Width;
                    int hight = imgData.Height;

                    for (int h = 0; h < hight; h++)
                    {
                        // src_p moves on by WidthStep at the end of each row, so address always
                        // points at the start of row h.
                        float* address = (float*)src_p;

                        for (int w = 0; w < width; w++)
                        {
                            if (address[w] > threshold)
                            {
                                sumX = sumX + w;
                                sumY = sumY + h;
                                sumZ = sumZ + l;
                                sum_n++;
                            }
                        }
                        src_p += widthStep;
                    }
                }
            }

            // With sum_n at 0 these divisions are 0/0 and give NaN; the count is returned in Item4
            // so that callers can tell this case apart.
            sumX /= sum_n;
            sumY /= sum_n;
            sumZ /= sum_n;

            return new Tuple<double, double, double, int>(sumX, sumY, sumZ, sum_n);
        }

        /// <summary>
        /// Get image maxima and minima on the smallest two-dimensional slice.
        /// </summary>
        /// <param name = "img" > Image data for which the maximum value and minimum value are measured.</param>
        /// <returns>Maximum and minimum values</returns>
        public Tuple<double, double> GetMinMaxValueForImage(IImageData img)
        {
            OcvImageData o_img = img as OcvImageData;
            if (o_img == null || o_img.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "subImage or sobel imag");

            // Starting from the opposite extremes lets the first plane's values replace them; an
            // image with no planes returns (double.MaxValue, double.MinValue).
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;
            for (int i = 0; i < o_img.OImage.Count; i++)
            {
                double minVal;
                double maxVal;
                // Cv.MinMaxLoc gives each plane's extremes, and folding them yields the minimum
                // (Item1) and maximum (Item2) over the whole stack.
                Cv.MinMaxLoc(o_img.OImage[i], out minVal, out maxVal);
                if (minVal < minValue)
                    minValue = minVal;
                if (maxVal > maxValue)
                    maxValue = maxVal;
            }
            return new Tuple<double, double>(minValue, maxValue);
        }
        #endregion Peakness Operator

        #region Measure Skewness and so on
        /// <summary>
        /// Computes the skewness of the image after clipping at maxGrayValue: the summed third
        /// central moment divided by N times sigma cubed, where sigma is the sample standard
        /// deviation of the clipped values. Returns 0 when sigma is 0.
        /// </summary>
        public double GetSkewness(IImageData imgLabel, float maxGrayValue)
        {
            OcvImageData o_image = imgLabel as OcvImageData;
            if (o_image == null || o_image.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "imgLabel");

            double meanVal;
            double sdv;
            // Clipping first keeps values above maxGrayValue from dominating the moment; the mean
            // and sigma of the clipped copy come back through the out parameters.
            OcvImageData truncated_image = GetTruncatedImage(imgLabel, maxGrayValue, o_image, out meanVal, out sdv);

            // Deviations are taken from the clipped mean and cubed (pow 3), so pixels above the
            // mean push the result positive.
            double sub_mean_power = GetSubMeanTotalPower(truncated_image, meanVal, 3);

            int widthSize = o_image.Width;
            int heightSize = o_image.Height;
            // The third central moment is normalised by the total pixel count across all planes.
            double outVal = sdv > 0 ? sub_mean_power / (heightSize * widthSize * (double)o_image.NumImages * sdv * sdv * sdv) : 0;
            // The clipped copy is only needed for the moment sum, so it is released before
            // returning.
            ReleaseIImageData(truncated_image);
            return outVal;
        }

        /// <summary>
        /// Returns the integer intensity level at which the brightest topRatio fraction of the
        /// rectangle is reached, using a 65536-bin histogram over every plane; the bounds are
        /// inclusive and clamped to the image.
        /// </summary>
        public double GetMaxIntensityInSpecifiedRect(IImageData imgData, int startX, int startY, int endX, int endY, double topRatio = 0.02)
        {
            OcvImageData o_imgData = imgData as OcvImageData;
            if (o_imgData == null || o_imgData.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "imgLabel");

            //MeasureRegionThresholdUpperRatioを使った厚さ測定
            //最大値を計算
            double sumInRegion = 0.0;
            double maxInRegion = double.MinValue;
            // Levels cover 0..65535. Pixel values are truncated toward zero by the int cast, and
            // values outside that range still count in pixelCount but are left out of the
            // histogram.
            int LEVEL_Max = 65536;
            int[] hist = new int[LEVEL_Max];
            int charnum = o_imgData.OImage.Count;

            if (startX < 0) startX = 0;
            if (startY < 0) startY = 0;
            if (endX > imgData.Width - 1) endX = imgData.Width - 1;
            if (endY > imgData.Height - 1) endY = imgData.Height - 1;

            int pixelCount = 0;
            for (int i = 0; i < charnum; i++)
            {
                IplImage src = o_imgData.OImage[i];
                unsafe
                {
                    for (int y = startY; y <= endY; y++)
                    {
                        // ImageData is the plane's base address; adding WidthStep times y reaches
                        // row y, and 4 * startX skips startX floats into that row.
                        float* address = (float*)((IntPtr)src.ImageData + src.WidthStep * y + 4 * startX);
                        for (int x = startX; x <= endX; x++)
                        {
                            float val = *address;
                            sumInRegion += val;
                            pixelCount++;
                            if (maxInRegion < val)
                            {
                                maxInRegion = val;
                            }

                            int ival = (int)val;
                            if (0 <= ival && ival < LEVEL_Max)
                            {
                                hist[ival]++;
                            }
                            address++;
                        }
                    }
                }
            }
            // pixelCountが0にならない場合
            if (pixelCount != 0)
            {
                // The target count uses the clamped rectangle area of a single plane; for example,
                // a 10×10 rectangle with topRatio 0.02 gives (int)2.0 = 2.
                int numPixelsForLarge = (int)((endX - startX + 1) * (endY - startY + 1) * topRatio);

                // The histogram is walked from level 65535 downward, and the first level where the
                // cumulative count exceeds the target is returned; with a target of 2, that is the
                // level holding the third-brightest counted pixel.
                int cumSum = 0;
                for (int i = 0; i < LEVEL_Max; i++)
                {
                    cumSum += hist[LEVEL_Max - 1 - i];
                    if (cumSum > numPixelsForLarge)
                    {
                        return LEVEL_Max - 1 - i;
                    }
                }

                // Reached only when the histogram total never exceeds the target count, for
                // example when few values fall inside 0..65535.
                return 0;
            }
            // pixelCountが0になった場合
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Creates a copy of the image whose values are clipped at the specified maximum,
        /// and returns the mean and standard deviation of the clipped values.
        /// </summary>
        private unsafe OcvImageData GetTruncatedImage(IImageData imgLabel, float maxGrayValue, OcvImageData o_image, out double mean, out double sdv)
        {
            // The output copy has the same type, size and plane count as the input; its WidthStep
            // is read separately below because it is a distinct allocation.
            OcvImageData truncated_image = CreateIImageData(imgLabel.Type, imgLabel.Width, imgLabel.Height, imgLabel.NumImages) as OcvImageData;
            int width = o_image.Width;
            int height = o_image.Height;
            double sum = 0.0;
            double sqsum = 0.0;
            object lockObj = new object();

            for (int ch = 0; ch < o_image.NumImages; ch++)
            {
                int widthStep = o_image.OImage[ch].WidthStep;
                int truncatedWidthStep = truncated_image.OImage[ch].WidthStep;

                // The rows of each plane are split into ranges and processed in parallel. Each
                // range builds its own sums and merges them once under lockObj, so the shared
                // totals are updated without races.
                Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) =>
                {
                    double partialSum = 0.0;
                    double partialSqSum = 0.0;
                    // Each worker starts at the first row of its range in both the source and
                    // destination buffers.
                    byte* src_p = o_image.OImage[ch].ImageDataPtr + widthStep * range.Item1;
                    byte* dst_p = truncated_image.OImage[ch].ImageDataPtr + truncatedWidthStep * range.Item1;

                    for (int y = range.Item1; y < range.Item2; y++)
                    {
                        float* src = (float*)src_p;
                        float* dst = (float*)dst_p;

                        for (int x = 0; x < width; x++)
                        {
                            *dst = *src < maxGrayValue ? *src : maxGrayValue;
                            // The sums are taken over the clipped values, so the mean and sigma
                            // describe the truncated image, not the input.
                            partialSum += *dst;
                            partialSqSum += *dst * *dst;
                            src++;
                            dst++;
                        }
                        src_p += widthStep;
                        dst_p += truncatedWidthStep;
                    }

                    lock (lockObj)
                    {
                        sum += partialSum;
                        sqsum += partialSqSum;
                    }
                });
            }

            // N counts the pixels of every plane.
            double number = width * height * o_image.NumImages;
            mean = sum / number;
            double dev = number - 1 == 0 ? 0 : 1.0 / (number - 1.0);
            // This equals (sqsum - N·mean²)/(N-1), the sample variance. For example, clipped
            // values 1 and 3 give mean 2 and sqsum 10, so (5 - 4)·2·1 = 2 and sdv is √2. With N
            // equal to 1, dev is 0 and so is the variance.
            double variance = (sqsum / number - mean * mean) * number * dev;
            // Rounding in sqsum/N - mean² can dip slightly below zero for near-constant images, so
            // the variance is floored at 0 before the square root.
            if (variance < 0)
            {
                variance = 0;
            }
            sdv = Math.Sqrt(variance);

            return truncated_image;
        }

        /// <summary>
        /// Returns the total of the differences from the mean raised to the specified power.
        /// </summary>
        private unsafe double GetSubMeanTotalPower(OcvImageData o_image, double mean, int pow)
        {
            int width = o_image.Width;
            int height = o_image.Height;
            object lockObj = new object();
            double sumPow = 0.0;

            // Planes are processed one at a time, each split into row ranges across threads, and
            // every partial sum ends up in sumPow.
            foreach (IplImage image in o_image.OImage)
            {
                int widthStep = image.WidthStep;

                Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) =>
                {
                    double partialSum = 0.0;
                    byte* src_p = image.ImageDataPtr + widthStep * range.Item1;

                    for (int y = range.Item1; y < range.Item2; y++)
                    {
                        float* address = (float*)src_p;

                        for (int x = 0; x < width; x++)
                        {
                            double diff = *address - mean;
                            double power = diff;
                            // The loop multiplies diff by itself pow-1 times, so pow 3 gives diff
                            // cubed; a pow of 1 or less returns diff unchanged.
                            for (int p = 1; p < pow; p++)
                            {
                                power *= diff;
                            }
                            partialSum += power;
                            address++;
                        }
                        src_p += widthStep;
                    }

                    // The lock merges each range's partial sum once, which keeps contention out of
                    // the pixel loop.
                    lock (lockObj)
                    {
                        sumPow += partialSum;
                    }
                });
            }

            return sumPow;
        }
        #endregion Measure Skewness and so on

        #region Measure Section  Diameter
        /// <summary>
        /// Returns the section diameter of the specified point of the image.
        /// 指定点の画像の断面径を返す
        /// </summary>
        /// <param name="imgData">Image</param>
        /// <param name="centerX">Center of section diameter calculation X</param>
        /// <param name="centerY">Center of section diameter calculation Y</param>
        /// <param name="measureLength">Measurement diameter</param>
        /// <returns>Inner and outer diameter of the bright region around the center, or null if it cannot be measured</returns>
        public Tuple<double, double> MeasureDiameter(IImageData imgData, int centerX, int centerY, int measureLength, double ratio = -1)
        {
            OcvImageData o_imgData = imgData as OcvImageData;
            if (o_imgData == null || o_imgData.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "imgLabel");

            // Only a single-plane image is accepted; a null plane list is rejected as well.
            if (o_imgData.OImage == null || o_imgData.OImage.Count > 1)
                throw new ArgumentException("Invalid Parameter", "imgLabel");

            //指定した中心位置から切断方向に指定した距離が、画像サイズを上回っていれば空を返す（処理中断）
            int startX = centerX - measureLength / 2;
            int endX = centerX + measureLength / 2;
            int startY = centerY - measureLength / 2;
            int endY = centerY + measureLength / 2;
            // A window that would leave the image returns null rather than a truncated
            // measurement.
            if (startX < 0 || startY < 0 || endX > imgData.Width - 1 || endY > imgData.Height - 1)
                return null;

            IplImage img = o_imgData.OImage[0];

            //画像内の最大値と最小値を算出して閾値を求める
            double minVal;
            double maxVal;
            // The minimum and maximum of the single plane set the threshold below.
            Cv.MinMaxLoc(img, out minVal, out maxVal);

            CalcMeanAndSDVIntensity(imgData, new RectangleInt
            {
                X = 0,
                Y = 0,
                Width = imgData.Width,
                Height = imgData.Height
            });

            double rectSize = measureLength;
            // Only pixels in the top 10% of the min–max range count as the bright region; for
            // example, min 100 and max 1100 give a threshold of 1000.
            double threshold = (maxVal - minVal) * 0.9 + minVal;

            //断面径計算（X座標側）
            double[] distanceAverageListX = new double[measureLength];
            int[] distancekCountListX = new int[measureLength];
            unsafe
            {
                byte* src_p = img.ImageDataPtr;
                int widthStep = img.WidthStep;  //1行に使ってるバイト数

                // The loops stop before endX and endY: measureLength 20 around (50, 40) scans x
                // 40..59 and y 30..49.
                for (int y = startY; y < endY; y++)
                {
                    float* address = (float*)((IntPtr)src_p + y * widthStep + startX * 4);
                    for (int x = startX; x < endX; x++)
                    {
                        float val = *address;
                        if (val > threshold)
                        {
                            // The distance is truncated to an integer radius; for example, an
                            // offset of (3, 4) falls in bin 5 and adds both a count and its value
                            // there.
                            int distance = (int)(Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY)));
                            distancekCountListX[distance]++;
                            distanceAverageListX[distance] += val;
                        }
                        address++;
                    }
                }
            }

            double average_value_X = 0.0;
            double average_value2_X = 0.0;
            double number_X = 0.0;
            for (int i = 0; i < rectSize; i++)
            {
                if (distancekCountListX[i] != 0)
                {
                    // Each radius bin is weighted by its mean bright value, so ave_X is an
                    // intensity-weighted mean radius; for example, bins 4 and 6 with means 1000
                    // and 3000 give ave_X = (4000 + 18000)/4000 = 5.5.
                    double cur_val = distanceAverageListX[i] / (double)distancekCountListX[i];
                    average_value_X += i * cur_val;
                    average_value2_X += i * i * cur_val;
                    number_X += cur_val;
                }
            }
            // If no pixel passed the threshold, number_X is 0 and ave_X is NaN; NaN fails both
            // comparisons at the end, which leads to null.
            double ave_X = average_value_X / number_X;
            double dev_X = number_X - 1 == 0 ? 0 : 1.0 / (number_X - 1.0);
            double var_X = (average_value2_X / number_X - ave_X * ave_X) * number_X * dev_X;

            //取得した分散の値にブレが生じるのか、0以下の値が発生することがあるので0とする
            if (var_X < 0)
            {
                var_X = 0;
            }

            // 5% of the bright-pixel count is trimmed from each end of the radial distribution, so
            // a few stray pixels cannot set the inner or outer edge.
            double ratio_var_X = distancekCountListX.Sum() * 0.05;
            int lerft_X = 0;
            int i_left_X = 0;
            // i_left_X is the first radius where the cumulative count from the center exceeds the
            // 5% margin. For example, 200 bright pixels give a margin of 10; if radii 0..2 hold 8
            // pixels and radius 3 holds 5, i_left_X is 3.
            for (int i = 0; i < measureLength; i++)
            {
                lerft_X += distancekCountListX[i];
                if (lerft_X > ratio_var_X)
                {
                    i_left_X = i;
                    break;
                }
            }
            lerft_X = 0;
            int i_right_X = 0;
            // The same scan, run from the outermost bin inward, finds i_right_X as the outer edge.
            for (int i = 0; i < measureLength; i++)
            {
                lerft_X += distancekCountListX[measureLength - 1 - i];
                if (lerft_X > ratio_var_X)
                {
                    i_right_X = measureLength - 1 - i;
                    break;
                }
            }
            // A result is returned only when the weighted mean radius lies strictly between the
            // two edges. The radii are doubled to give diameters, so edges 3 and 12 give (6, 24).
            if (i_left_X < ave_X && ave_X < i_right_X)
            {
                return new Tuple<double, double>(i_left_X * 2, i_right_X * 2);
            }
            else
            {
                return null;
            }
        }
        #endregion Measure Section  Diameter

        #region Image Convert
        /// <summary>
        /// Convert to IImageData to IplImage
        /// </summary>
        /// <param name="img">image</param>
        /// <returns></returns>
        public IplImage ConvertToIImageDataToIplImage(IImageData img)
        {
            // Returns the first plane object held by the wrapper, not a copy; any further planes
            // are ignored.
            OcvImageData o_img = img as OcvImageData;

            return o_img.OImage[0];
        }


        /// <summary>
        /// Convert to IplImage to IImageData
        /// </summary>
        /// <param name="img">image</param>
        /// <returns></returns>
        public IImageData ConvertToIplImageToIImageData(IplImage img)
        {
            // The given IplImage is wrapped as the sole plane, not copied.
            OcvImageData o_data = new OcvImageData();
            o_data.OImage.Add(img);
            // ImageType is cast from the OpenCV Depth value, and CreateIImageData casts the other
            // way, so the numbers of the two enums are relied on to match.
            o_data.Type = (ImageType)o_data.OImage[0].Depth;
            o_data.Width = o_data.OImage[0].Width;
            o_data.Height = o_data.OImage[0].Height;
            o_data.NumImages = o_data.OImage.Count;

            return o_data;
        }

        /// <summary>
        /// Convert YCVImage to IImageData
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <returns></returns>
        public IImageData ConvertYCVImageToIImageData(ImageStack<YCVImage> yImage)
        {
            IImageData img;
            // Delegates to the out overload with useFastMethod false.
            ConvertYCVImageToIImageData(yImage, out img);

            return img;
        }

        /// <summary>
        /// Convert YCVImage to IImageData
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <param name="useFastMethod">Switch the processing method</param>
        /// <returns></returns>
        public IImageData ConvertYCVImageToIImageData(ImageStack<YCVImage> yImage, bool useFastMethod)
        {
            IImageData img;
            ConvertYCVImageToIImageData(yImage, out img, useFastMethod);

            return img;
        }

        /// <summary>
        /// Convert YCVImage to IImageData
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <param name="img">The converted image</param>
        /// <param name="useFastMethod">Switch the processing method</param>
        public void ConvertYCVImageToIImageData(ImageStack<YCVImage> yImage, out IImageData img, bool useFastMethod = false)
        {
            // Key 0 is excluded from the planes, so a stack that is empty or holds only key 0 has
            // nothing to convert.
            if (yImage == null || yImage.Count == 0 || (yImage.Count == 1 && yImage.ContainsKey(0)))
                throw new ArgumentException("Invalid Parameter", "yImage");

            // Planes are read from keys 1..planes; for example, keys 0..5 give 5 planes, taken
            // from keys 1 to 5.
            int planes = yImage.ContainsKey(0) ? yImage.Count - 1 : yImage.Count;

            IplImage[] ipl = new IplImage[planes];

            //IImageDataの作成
            OcvImageData img_p = null;
            try
            {
                // The default path and the multi-plane fast path both copy planes through
                // ParallelFor; only the fast path with a single plane copies directly on the
                // calling thread.
                if (useFastMethod == false)
                {
                    // コピーはマルチスレッドで実行
                    ParallelFor(0, planes, numThread, () => isStoping,
                                                i =>
                        {
                            // Plane i of the result comes from key i + 1, which skips key 0.
                            ipl[i] = CopyPixelData(yImage[i + 1]);
                        });
                }

                else if (planes == 1)
                {
                    ipl[0] = CopyPixelData(yImage[1]);
                }
                else
                {
                    // コピーはマルチスレッドで実行
                    ParallelFor(0, planes, numThread, () => isStoping,
                                                i =>
                        {
                            ipl[i] = CopyPixelData(yImage[i + 1]);
                        });
                }
            }
            catch (OpenCVException ex)
            {
                // On an allocation failure, any planes already copied are disposed before the
                // error is rethrown as a general exception carrying the OpenCV message.
                for (int i = 0; i < planes; i++)
                {
                    if (ipl[i] != null)
                    {
                        ipl[i].Dispose();
                    }
                }
                throw new Exception("Out Of Memory: " + ex.ErrMsg);
            }

            img_p = new OcvImageData();
            // メンバ関連の設定
            for (int ch = 0; ch < planes; ch++)
            {
                img_p.OImage.Add(ipl[ch]);
            }
            // The metadata comes from the first plane, and CopyPixelData always creates F32
            // planes.
            img_p.Type = (ImageType)img_p.OImage[0].Depth;
            img_p.Width = img_p.OImage[0].Width;
            img_p.Height = img_p.OImage[0].Height;
            img_p.NumImages = img_p.OImage.Count;
            img = img_p;
        }

        /// <summary>
        /// Convert YCVImage to IImageData from MIP
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <returns></returns>
        public IImageData ConvertYCVImageToIImageDataMIP(ImageStack<YCVImage> yImage)
        {
            IImageData img;
            ConvertYCVImageToIImageDataMIP(yImage, out img);

            return img;
        }

        /// <summary>
        /// Convert YCVImage to IImageData from MIP
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <param name="img">The converted image</param>
        public void ConvertYCVImageToIImageDataMIP(ImageStack<YCVImage> yImage, out IImageData img)
        {
            if (yImage == null || yImage.MIPImage == null)
                throw new ArgumentException("Invalid Parameter", "yImage");

            // Only the stack's MIPImage is converted, giving a one-plane result.
            img = ConvertYCVImageToOneIImageData(yImage.MIPImage);
        }

        /// <summary>
        /// Convert YCVImage to IImageData from SUM
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <returns></returns>
        public IImageData ConvertYCVImageToIImageDataSum(ImageStack<YCVImage> yImage)
        {
            IImageData img;
            ConvertYCVImageToIImageDataSum(yImage, out img);

            return img;
        }

        /// <summary>
        /// Convert YCVImage to IImageData from SUM
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <param name="img">The converted image</param>
        public void ConvertYCVImageToIImageDataSum(ImageStack<YCVImage> yImage, out IImageData img)
        {
            if (yImage == null || yImage.SumImage == null)
                throw new ArgumentException("Invalid Parameter", "yImage");

            // Only the stack's SumImage is converted, giving a one-plane result.
            img = ConvertYCVImageToOneIImageData(yImage.SumImage);
        }

        //early depotのcodeを使用する時、1stはデータセットの中央となるので、使用する際はCenterを使用する。
        /// <summary>
        /// Convert YCVImage to IImageData from the center plane
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <returns></returns>
        public IImageData ConvertYCVImageToIImageDataCenter(ImageStack<YCVImage> yImage)
        {
            IImageData img;
            ConvertYCVImageToIImageDataCenter(yImage, out img);

            return img;
        }

        /// <summary>
        /// Convert YCVImage to IImageData from the center plane
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <param name="img">The converted image</param>
        public void ConvertYCVImageToIImageDataCenter(ImageStack<YCVImage> yImage, out IImageData img)
        {
            if (yImage == null || yImage.Count == 0 || (yImage.Count == 1 && yImage.ContainsKey(0)))
                throw new ArgumentException("Invalid Parameter", "yImage");

            // 全画像枚数を2で割って、中央の画像を求める。ただし、Index:0は除く
            int centerImage = (yImage.Max(i => i.Key) + 1) / 2;

            img = ConvertYCVImageToOneIImageData(yImage[centerImage]);
        }

        /// <summary>
        /// Convert YCVImage to IImageData from designated image
        /// </summary>
        /// <param name="yImage">The image to be converted. It must be YCVImage</param>
        /// <returns></returns>
        private IImageData ConvertYCVImageToOneIImageData(YCVImage yImage)
        {
            OcvImageData img_p = new OcvImageData();
            // メンバ関連の設定

            try
            {
                // Copies one plane; a failed OpenCV allocation becomes a general exception
                // carrying the OpenCV message.
                img_p.OImage.Add(CopyPixelData(yImage));
            }
            catch (OpenCVException ex)
            {
                throw new Exception("Out Of Memory: " + ex.ErrMsg);
            }


            img_p.Type = (ImageType)img_p.OImage[0].Depth;
            img_p.Width = img_p.OImage[0].Width;
            img_p.Height = img_p.OImage[0].Height;
            img_p.NumImages = img_p.OImage.Count;

            return img_p;
        }

        /// <summary>
        /// Copy the data of the image.
        /// </summary>
        /// <param name="yImage">The source of the image data to be copied. It must be YCVImage</param>
        /// <returns></returns>
        private unsafe IplImage CopyPixelData(YCVImage yImage)
        {
            // The destination is always a single-channel 32-bit float plane of the source's size.
            IplImage ipl = Cv.CreateImage(Cv.Size(yImage.Width, yImage.Height), BitDepth.F32, 1);

            ////address
            byte* dst_p = ipl.ImageDataPtr;
            int widthStep = ipl.WidthStep;

            // 転送
            fixed (ushort* yP = yImage.Data)
            {
                int width = yImage.Width;
                int height = yImage.Height;
                // coef walks the ushort source contiguously, with no row padding, while the
                // destination advances by WidthStep per row; each ushort becomes a float of the
                // same value.
                int coef = 0;
                for (int i = 0; i < height; i++)
                {
                    float* address = (float*)dst_p;

                    for (int j = 0; j < width; j++)
                    {
                        address[j] = yP[coef];
                        coef++;
                    }
                    dst_p += widthStep;
                }
            }

            return ipl;
        }

        /// <summary>
        /// Converts an OCV-specific image format to an ImageFillter.
        /// </summary>
        /// <param name="img">Image to be converted</param>
        /// <returns>Converted image</returns>
        public List<FilteredImage> ConvertIImageDataToFilteredImageFloat(IImageData img)
        {
            if (img == null || img.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "img");

            OcvImageData o_img = img as OcvImageData;

            FilteredImage[] fImg = new FilteredImage[img.NumImages];

            try
            {
                // Each plane is converted on its own and written to its own array slot, so no
                // locking is needed and the results keep plane order.
                ParallelFor(0, img.NumImages, numThread, () => isStoping,
                                                i =>
                {
                    fImg[i] = ConvertIplImageToFilteredImageFloat(o_img.OImage[i]);
                });
            }
            catch (AbortedException e) { throw e; }
            // The array is copied into a list in plane order.
            List<FilteredImage> fImg2 = new List<FilteredImage>(fImg.Length);
            for (int ch = 0; ch < fImg.Length; ch++)
            {
                fImg2.Add(fImg[ch]);
            }
            return fImg2;
        }

        /// <summary>
        /// Converts an OCV-specific image format to an ImageFillter.
        /// </summary>
        /// <param name="img">Image to be converted</param>
        /// <returns>Converted image</returns>
        private unsafe FilteredImage ConvertIplImageToFilteredImageFloat(IplImage img)
        {
            // 画素を配列に格納する
            byte* src_p = img.ImageDataPtr;
            int widthStep = img.WidthStep;

            int width = img.Width;
            int hight = img.Height;

            double minVal;
            double maxVal;
            Cv.MinMaxLoc(img, out minVal, out maxVal);
            // Min and max are widened to whole numbers, and the output maps minInt to 0 and maxInt
            // to 1. For example, min 10.2 and max 50.7 give minInt 10, maxInt 51 and gain 1/41, so
            // a pixel of 30 becomes 20/41 ≈ 0.49.
            int minInt = (int)Math.Floor(minVal);
            int maxInt = (int)Math.Ceiling(maxVal);
            // Equal bounds occur only when the plane is constant at a whole number; gain 1 then
            // turns every pixel into 0.
            float gain = (maxInt == minInt) ? 1.0f : 1.0f / (maxInt - minInt);

            float[] fImage = new float[width * hight];

            fixed (float* fImagePtr = fImage)
            {
                int coef = 0;

                for (int h = 0; h < hight; h++)
                {
                    float* address = (float*)src_p;

                    for (int w = 0; w < width; w++)
                    {
                        fImagePtr[coef] = (address[w] - minInt) * gain;
                        coef++;
                    }
                    src_p += widthStep;
                }
            }

            // MinIntensity and MaxIntensity record the integer bounds used for the scaling.
            return new FilteredImage()
            {
                Width = width,
                Height = hight,
                Description = new ImageDescription()
                {
                    MinIntensity = minInt,
                    MaxIntensity = maxInt
                },
                FloatData = fImage
            };
        }

        /// <summary>
        /// Converts an OCV-specific image format to an ImageFillter.
        /// </summary>
        /// <param name="img">Image to be converted</param>
        /// <returns>Converted image</returns>
        public List<FilteredImage> ConvertIImageDataToFilteredImageByte(IImageData img)
        {
            // Only U8 images are accepted, and their bytes are copied without scaling.
            if (img == null || img.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "img");

            OcvImageData o_img = img as OcvImageData;

            FilteredImage[] fImg = new FilteredImage[img.NumImages];

            try
            {
                ParallelFor(0, img.NumImages, numThread, () => isStoping,
                                                i =>
                {
                    fImg[i] = ConvertIplImageToFilteredImageByte(o_img.OImage[i]);
                });
            }
            catch (AbortedException e) { throw e; }
            List<FilteredImage> fImg2 = new List<FilteredImage>(fImg.Length);
            for (int ch = 0; ch < fImg.Length; ch++)
            {
                fImg2.Add(fImg[ch]);
            }
            return fImg2;
        }

        /// <summary>
        /// Converts an OCV-specific image format to an ImageFillter.
        /// </summary>
        /// <param name="img">Image to be converted</param>
        /// <returns>Converted image</returns>
        private unsafe FilteredImage ConvertIplImageToFilteredImageByte(IplImage img)
        {
            // 画素を配列に格納する
            byte* src_p = img.ImageDataPtr;
            int widthStep = img.WidthStep;

            int width = img.Width;
            int hight = img.Height;

            byte[] bImage = new byte[width * hight];

            fixed (byte* _bImage = bImage)
            {
                int coef = 0;

                for (int h = 0; h < hight; h++)
                {
                    // Rows are copied without the WidthStep padding, so the output is a dense
                    // width×height byte array.
                    byte* address = src_p;

                    for (int w = 0; w < width; w++)
                    {
                        _bImage[coef] = address[w];
                        coef++;
                    }
                    src_p += widthStep;
                }
            }

            // Only BinaryData is filled; no intensity range is recorded for byte images.
            return new FilteredImage()
            {
                Width = width,
                Height = hight,
                BinaryData = bImage
            };
        }

        /// <summary>
        /// Converts an OCV-specific image format to an ImageFillter.
        /// </summary>
        /// <param name="img">Image to be converted</param>
        /// <returns>Converted image</returns>
        public List<FilteredImage> ConvertIImageDataToFilteredImageYRegions(IImageData img, string name, int ch, ZTargetType zTarget)
        {
            if (img == null || img.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "img");

            // The conversion into regions is delegated to ImageDataIO with name, ch and zTarget,
            // and the null arguments are passed as given.
            YRegions yReg = ImageDataIO.ConvertYRegions(img, name, null, null, null, null, null, ch, zTarget);

            // The result is a one-element list whose FilteredImage carries only LabelData.
            List<FilteredImage> imgList = new List<FilteredImage>(1) { new FilteredImage() { LabelData = yReg } };

            return imgList;
        }

        /// <summary>
        /// Create IImageData
        /// </summary>
        /// <param name="type">Image bit depth</param>
        /// <param name="width">image: Width</param>
        /// <param name="height">image: Height</param>
        /// <param name="num">image:Number of OImage</param>
        /// <returns></returns>
        public IImageData CreateIImageData(ImageType type, int width, int height, int num)
        {
            IImageData img;
            // Delegates to the out overload, which validates the arguments.
            CreateIImageData(type, width, height, num, out img);

            return img;
        }

        /// <summary>
        /// Create IImageData
        /// </summary>
        /// <param name="type">Image bit depth</param>
        /// <param name="width">image: Width</param>
        /// <param name="height">image: Height</param>
        /// <param name="num">image:Number of OImage</param>
        /// <param name="img">Created image data</param>
        /// <returns></returns>
        public void CreateIImageData(ImageType type, int width, int height, int num, out IImageData img)
        {
            // Only F32, U8 and S16 are allowed; the type is later cast straight to BitDepth, which
            // relies on matching numeric values.
            if (ImageType.F32 != type && ImageType.U8 != type && ImageType.S16 != type)
                throw new ArgumentException("Invalid Parameter", "type");
            if (width < 1)
                throw new ArgumentException("Invalid Parameter", "width");
            if (height < 1)
                throw new ArgumentException("Invalid Parameter", "height");
            if (num < 1)
                throw new ArgumentException("Invalid Parameter", "num");

            OcvImageData img_p = new OcvImageData();

            img_p.Type = type;
            img_p.Width = width;
            img_p.Height = height;
            img_p.NumImages = num;

            // Each plane is a separate single-channel IplImage of the same size; no pixel values
            // are written here.
            for (int ch = 0; ch < num; ch++)
            {
                try
                {
                    IplImage ipl = Cv.CreateImage(Cv.Size(width, height), (BitDepth)type, 1);

                    img_p.OImage.Add(ipl);
                }
                catch (OpenCVException ex)
                {
                    // An allocation failure is rethrown as a general exception carrying the OpenCV
                    // message.
                    throw new Exception("Out Of Memory: " + ex.ErrMsg);
                }


            }

            img = img_p;
            return;
        }

        #region Region of Interest
        /// <summary>
        /// Returns the bitmaps produced by the out overload of the same name.
        /// </summary>
        public List<BitmapSource> CreateRegionBitmapData(IImageData img)
        {
            List<BitmapSource> bitmapSourceList;
            CreateRegionBitmapData(img, out bitmapSourceList);

            return bitmapSourceList;
        }
        #endregion Region of Interest

        #endregion Image Convert
    }
}
