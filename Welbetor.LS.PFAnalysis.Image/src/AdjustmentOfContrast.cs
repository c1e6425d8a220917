/*
 * Picks a lower and an upper display level for contrast stretching from one or more images that
 * share one width, height and stride. For 16-bit data, the public overloads derive cut-off
 * fractions from a display colour. The private core then fills a 65536-bin histogram from a sparse
 * sample of pixels and takes the bounds from cumulative counts at each end, or takes the lower
 * bound from an Otsu threshold. For float data, the sampled values go into a list that is only
 * partly sorted, so the two order statistics at the cut-off positions can be read directly. Both
 * public entry points then widen the result to at least minRange and keep it within the
 * representable range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.Image
{
    /// <summary>
    /// ヒストグラムから指定比率のピクセルを構成する輝度レベルを取得する
    /// </summary>
    public class AdjustmentOfContrast
    {
        /// <summary>
        /// Per-channel weights for R, G and B that CalcHistgramRatio applies to a non-grey colour;
        /// green carries full weight.
        /// </summary>
        public static double[] colorRatio = new double[] { 0.50955, 1, 0.19516 };
        /// <summary>
        /// Selects how the 16-bit lower bound is found: Skip cuts a small fraction of the darkest
        /// sampled pixels, Otsu uses the Otsu threshold of the whole histogram. Only the 16-bit
        /// path takes this.
        /// </summary>
        public enum Mode
        {
            Skip, Otsu
        }
        #region Const
        /// <summary>
        /// Base fraction of sampled pixels cut from the dark end; it is divided by the colour
        /// ratio, so a weaker display colour cuts more, up to 0.2.
        /// </summary>
        private static double defaultOffsetMinPer = 0.0001;
        /// <summary>
        /// Base fraction cut from the bright end, scaled the same way, but the resulting upper
        /// fraction is held at no less than 0.9.
        /// </summary>
        private static double defaultOffsetMaxPer = 0.0001;

        /// <summary>
        /// ヒストグラム算出用のパラメータ
        /// </summary>
        private class HistParameter
        {
            /// <summary>
            /// skipCount is the number of pixels skipped between samples, so sampling steps by
            /// skipCount + 1; width and height are in pixels and stride is in bytes.
            /// </summary>
            public int skipCount;
            public int width;
            public int height;
            public int stride;
        }
        #endregion

        #region 開発用呼び出しAPI

        /// <summary>
        /// Convenience overloads use Colors.Gray, which is achromatic and so gives a colour ratio
        /// of 1, and a minimum range of 128.
        /// </summary>
        public static unsafe int[] GetContrastValueU16(IntPtr image, int width, int height, int stride, Mode minMode = Mode.Skip)
        {
            return GetContrastValue(new ushort*[]{(ushort*)image.ToPointer() }, width, height, stride, Colors.Gray, 128, minMode);
        }

        public static int[] GetContrastValueU16(IntPtr[] image, int width, int height, int stride, Mode minMode = Mode.Skip)
        {
            return GetContrastValueU16(image, width, height, stride, Colors.Gray, 128, minMode);
        }

        public static unsafe int[] GetContrastValueU16(IntPtr image, int width, int height, int stride, Color color, int minRange, Mode minMode = Mode.Skip)
        {
            return GetContrastValue(new ushort*[] { (ushort*)image.ToPointer() }, width, height, stride, color, minRange,minMode);
        }

        public static unsafe int[] GetContrastValueU16(IntPtr[] image, int width, int height, int stride, Color color, int minRange, Mode minMode = Mode.Skip)
        {
            // Each handle becomes a 16-bit pointer; all images are pooled into one histogram, so
            // they must share the given width, height and stride.
            var array = new ushort*[image.Length];
            for (int i=0;i<image.Length;i++)
            {
                array[i] = (ushort*)image[i].ToPointer();
            }
            return GetContrastValue(array, width, height, stride, color, minRange, minMode);
        }

        public static unsafe int[] GetContrastValue(ushort* image, int width, int height, int stride, Mode minMode = Mode.Skip)
        {
            return GetContrastValue(new ushort*[] { image }, width, height, stride, Colors.Gray,128, minMode);
        }

        public static unsafe int[] GetContrastValue(ushort* image, int width, int height, int stride, Color color, int minRange, Mode minMode = Mode.Skip)
        {
            return GetContrastValue(new ushort*[] { image }, width, height, stride, color, minRange, minMode);
        }

        /// <summary>
        /// 輝度ヒストグラムより、任意の割合のピクセルを構成するレベルをそれぞれ取得
        /// minmode=skip 切捨てコントラスト調整
        /// 指定割合の微量ピクセルを切り捨てて下限を決定
        /// minmode=otsu 大津式コントラスト調整
        /// 大津の二値化閾値を下限とする
        /// </summary>
        public static unsafe int[] GetContrastValue(ushort*[] image,int width, int height, int stride, Color color, int minRange, Mode minMode = Mode.Skip)
        {
            // Any grey gives ratio 1, so minPer is 0.0001 and maxPer 0.9999; pure red 255/0/0
            // gives ratio 0.50955, so minPer is about 0.000196 and maxPer about 0.999804.
            var ratio = CalcHistgramRatio(color);
            var minPer = defaultOffsetMinPer / ratio;
            // These caps limit the cut to at most 20% of samples at the dark end and 10% at the
            // bright end, even for a colour with a tiny ratio.
            minPer = minPer > 0.2 ? 0.2 : minPer;
            var maxPer = 1 - defaultOffsetMaxPer / ratio;
            maxPer = maxPer < 0.9 ? 0.9 : maxPer;
            var histParamList = new List<HistParameter>();
            for (int i=0;i<image.Length;i++)
            {
                // skipCount is the pixel count divided by 250000 in integer arithmetic: a 2048 x
                // 2048 image gives 16, so every 17th pixel is sampled, and any image under 250000
                // pixels gives 0, so every pixel is read.
                var param = new HistParameter()
                {
                    skipCount = width * height / 250000,
                    width = width,
                    height = height,
                    stride = stride
                };
                histParamList.Add(param);
            }
            int max;
            var returnVal = GetContrastValue(image, histParamList, minPer, maxPer, out max, minMode);

            // When the bounds are closer than minRange, the missing width zoom is split around
            // them: half goes below unless that would drop the lower bound under 0, and any
            // overshoot past 65535 moves to the lower side. For 100..150 with minRange 128, zoom
            // is 78 and start is 39, giving 61..189; for 10..20, start is 10, giving 0..128.
            var range = returnVal[1] - returnVal[0];
            if (range < minRange)
            {
                var zoom = minRange - range;
                var start = returnVal[0] - zoom / 2 > 0 ? zoom / 2 : returnVal[0];
                if ((returnVal[1] + zoom - start) > 65535)
                {
                    start += (returnVal[1] + zoom - start) - 65535;
                }

                returnVal[0] -= start;
                returnVal[1] += zoom - start;
            }
            // Shifting overshoot to the lower side can push it below 0, so both ends are clamped
            // to the 16-bit range.
            if (returnVal[0]<0)
            {
                returnVal[0] = 0;
            }
            if (returnVal[1]>65535)
            {
                returnVal[1] = 65535;
            }
            return returnVal;
        }

        private static unsafe int[] GetContrastValue(ushort*[] imageList, List<HistParameter> histParamList, double minPerPix, double maxPerPix, out int maxValue, Mode minMode = Mode.Skip)
        {
            maxValue = 0;
            var max = 65536;
            // AllocHGlobal does not zero memory, so the 65536 uint bins, one per 16-bit level, are
            // cleared before counting; the block is freed once both bounds are found.
            var ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(max * 4);
            var p = (uint*)ptr.ToPointer();
            for (int i = 0; i < max; i++)
            {
                *p = 0;
                p++;
            }

            p = (uint*)ptr.ToPointer();
            // countPix counts sampled pixels across all images, so the cut-off fractions are taken
            // of the sample, not of the full image.
            int countPix = 0;
            for (int j = 0; j < imageList.Length; j++)
            {
                var sp = (byte*)imageList[j];
                var histParam = histParamList[j];
                // Each row starts at column y mod step and then advances by step, so successive
                // rows shift by one column and the samples form a diagonal lattice instead of
                // fixed columns.
                var skipCount2 = histParam.skipCount + 1;
                for (int y = 0; y < histParam.height; y++)
                {
                    // stride is a byte count, so the row start is computed on a byte pointer and
                    // the column offset is then added in 16-bit elements.
                    var ptr2 = (ushort*)((short*)(sp + y * histParam.stride) + (y % skipCount2));
                    for (int x = y % skipCount2; x < histParam.width; x += skipCount2)
                    {
                        // The pixel value itself is the bin index.
                        var sumValue = (p + *ptr2);
                        *sumValue = *sumValue + 1;
                        if (*ptr2 > maxValue) maxValue = *ptr2;
                        countPix++;
                        ptr2 += skipCount2;
                    }
                }
            }
            // The upper bound always comes from the cumulative cut; the lower bound comes from the
            // cut or from Otsu over all 65536 bins, depending on minMode.
            var returnMax = GetMaxContrastU16(maxPerPix, (uint*)ptr.ToPointer(), countPix, maxValue);
            var returnMin = minMode == Mode.Skip ? GetMinContrastU16(minPerPix, (uint*)ptr.ToPointer(), countPix) : Otsu((uint*)ptr.ToPointer(), max);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

            // An Otsu threshold can lie above the upper cut, so the pair is swapped to keep the
            // lower value first.
            if(returnMin>returnMax)
            {
                var tmp = returnMin;
                returnMin = returnMax;
                returnMax = tmp;
            }

            return new int[2] { returnMin, returnMax };
        }

        /// <summary>
        /// Walks up from level 0, accumulating bin counts, and returns the first level whose
        /// cumulative count reaches countPix * minPerPix. With 1,000,000 samples and 0.0001 the
        /// target is 100, so the result is the lowest level at or below which at least 100 samples
        /// lie; with no samples the target is 0 and the result is 0.
        /// </summary>
        private static unsafe int GetMinContrastU16(double minPerPix, uint* hist, int countPix)
        {
            /** 微量ピクセルを無視したHistgramの輝度度数:境界値*/
            int retVal = 0;
            double wkValue = countPix * minPerPix;
            uint wkHist = hist[retVal];
            while (wkValue > wkHist)
            {
                retVal++;
                wkHist += hist[retVal];
            }
            return retVal;
        }

        /// <summary>
        /// Mirrors the lower search: it starts at the highest sampled level and walks down until
        /// the count at or above the current level reaches countPix * (1 - maxPerPix), about 100
        /// for 1,000,000 samples at 0.9999. Starting at maxValue keeps the empty bins above it out
        /// of the walk.
        /// </summary>
        private static unsafe int GetMaxContrastU16(double maxPerPix, uint* hist, int countPix, int maxValue)
        {
            /** 微量ピクセルを無視したHistgramの輝度度数:境界値*/
            int retVal = maxValue;
            double wkValue = countPix * (1 - maxPerPix);
            uint wkHist = hist[retVal];
            while (wkValue > wkHist)
            {
                retVal--;
                wkHist += hist[retVal];
            }
            return retVal;
        }
        #endregion

        #region F32 統合後
        /// <summary>
        /// 輝度ヒストグラムより、任意の割合のピクセルを構成するレベルをそれぞれ取得
        /// </summary>
        public static unsafe float[] GetContrastValueF32(IntPtr image, int width, int height, int stride)
        {
            // Float overloads default to Colors.Gray and a minimum range of 128 like the 16-bit
            // ones, but take no Mode.
            return GetContrastValue_F32(new float*[] { (float*)image.ToPointer() }, width, height, stride, Colors.Gray, 128);
        }

        public static float[] GetContrastValueF32(IntPtr[] image, int width, int height, int stride)
        {
            return GetContrastValueF32(image, width, height, stride, Colors.Gray, 128);
        }

        /// <summary>
        /// 輝度ヒストグラムより、任意の割合のピクセルを構成するレベルをそれぞれ取得
        /// </summary>
        public static unsafe float[] GetContrastValueF32(IntPtr image, int width, int height, int stride, Color color, int minRange)
        {
            return GetContrastValue_F32(new float*[] { ((float*)image.ToPointer()) }, width, height, stride, color, minRange);
        }

        public static unsafe float[] GetContrastValueF32(IntPtr[] image, int width, int height, int stride, Color color, int minRange)
        {
            var array = new float*[image.Length];
            for(int i=0;i<image.Length;i++)
            {
                array[i] = (float*)image[i].ToPointer();
            }
            return GetContrastValue_F32(array, width, height, stride, color, minRange);
        }

        /// <summary>
        /// minRange=128
        /// </summary>
        public static unsafe float[] GetContrastValue_F32(float* image, int width, int height, int stride)
        {
            return GetContrastValue_F32(new float*[] { image }, width, height, stride, Colors.Gray, 128);
        }

        /// <summary>
        /// minRange=任意の最小範囲
        /// </summary>
        public static unsafe float[] GetContrastValue_F32(float* image, int width, int height, int stride, Color color, int minRange)
        {
            return GetContrastValue_F32(new float*[] { image }, width, height, stride, color, minRange);
        }

        /// <summary>
        /// 輝度の分布より、下限と上限のレベルを取得
        /// </summary>
        /// <param name="image">画像データの先頭ポインタの配列</param>
        /// <param name="width">横幅[pix]</param>
        /// <param name="height">縦幅[pix]</param>
        /// <param name="stride">1ラインのバイト長</param>
        /// <param name="color">切り捨て割合の算出に使う表示色</param>
        /// <param name="minRange">下限と上限の最小幅</param>
        /// <returns>{下限, 上限}</returns>
        public static unsafe float[] GetContrastValue_F32(float*[] image, int width, int height, int stride, Color color, int minRange)
        {
            // The cut fractions and sampling step are derived exactly as in the 16-bit entry
            // point.
            var ratio = CalcHistgramRatio(color);
            var minPer = defaultOffsetMinPer / ratio;
            minPer = minPer > 0.2 ? 0.2 : minPer;
            var maxPer = 1 - defaultOffsetMaxPer / ratio;
            maxPer = maxPer < 0.9 ? 0.9 : maxPer;
            var histParamList = new List<HistParameter>();
            for (int i = 0; i < image.Length; i++)
            {
                var param = new HistParameter()
                {
                    skipCount = width * height / 250000,
                    width = width,
                    height = height,
                    stride = stride
                };
                histParamList.Add(param);
            }
            float max;
            var returnVal = GetContrastValue_F32(image, histParamList, minPer, maxPer, out max);
            // Non-finite results are mapped to finite values: NaN to 0 and the infinities to the
            // float extremes.
            for (int i = 0; i < returnVal.Length; i++)
            {
                if (float.IsNaN(returnVal[i]))
                {
                    returnVal[i] = 0;
                }
                else if (float.IsNegativeInfinity(returnVal[i]))
                {
                    returnVal[i] = float.MinValue;
                }
                else if (float.IsPositiveInfinity(returnVal[i]))
                {
                    returnVal[i] = float.MaxValue;
                }
            }
            // Unlike the 16-bit path, a short range is widened only upward: 0.2..0.5 with minRange
            // 128 becomes 0.2..128.2. An upper value that overflows to infinity is clamped back to
            // float.MaxValue.
            var range = returnVal[1] - returnVal[0];
            if (range < minRange)
            {
                returnVal[1] += minRange - range;
            }
            if (returnVal[1] > float.MaxValue)
            {
                returnVal[1] = float.MaxValue;
            }
            return returnVal;
        }

        private static unsafe float[] GetContrastValue_F32(float*[] imageList, List<HistParameter> histParamList, double minPerPix, double maxPerPix, out float maxValue)
        {
            // With no images, the result is {0, 0}.
            if (imageList.Length == 0)
            {
                maxValue = 0;
                return new float[2];
            }
            maxValue = float.MinValue;

            /** 変動した値を転写するためにコピーを作る */
            var pixCount = histParamList[0].width * histParamList[0].height;

            // Sampling walks each image as one linear pixel index stepping by skipCount + 1 from
            // pixel 0, and splits it into row i / width and column i % width, so stride padding is
            // never read.
            var list = new List<float>();
            for (int j = 0; j < imageList.Length; j++)
            {
                var skipCount = histParamList[j].skipCount + 1;
                for (int i = 0; i < pixCount; i += skipCount)
                {
                    // The row index is widened to long before it is multiplied by stride, so the
                    // byte offset of a late row in a large image does not overflow int.
                    list.Add(((float*)((byte*)imageList[j] + (long)(i / histParamList[j].width) * histParamList[j].stride))[i % histParamList[j].width]);
                }
            }
            // The indices of the two order statistics are floor((n-1)*minPer) and (n-1)*maxPer
            // rounded; for n = 10001 with the grey fractions they are 1 and 9999.
            var startEndPix = (int)((list.Count - 1) * minPerPix);
            var endEndPix = (int)((list.Count - 1) * maxPerPix + 0.5);
            // Only the parts of the list that contain these two indices are sorted further before
            // the values are read.
            QSortRange(ref list, 0, list.Count - 1, startEndPix, endEndPix);
            maxValue = list.Last();
            var start = list[startEndPix];
            var end = list[endEndPix];
            return new float[2] { start, end };
        }
        #endregion

        #region 共通関数
        /// <summary>
        /// Grey colours give 1. Otherwise each channel's 0..1 level is multiplied by its weight and
        /// the products are summed, capped at 1: pure red gives 0.50955, pure blue 0.19516, and
        /// 255/255/0 sums to 1.50955 and is capped to 1.
        /// </summary>
        private static double CalcHistgramRatio(Color color)
        {
            /** 無彩色は比率1とする*/
            if (color.R == color.G && color.R == color.B)
            {
                return 1;
            }
            var pixelHist1 = color.R / 255d * colorRatio[0];
            var pixelHist2 = color.G / 255d * colorRatio[1];
            var pixelHist3 = color.B / 255d * colorRatio[2];
            var total = pixelHist1 + pixelHist2 + pixelHist3;
            if (total >= 1)
            {
                return 1;
            }
            return total;
        }

        /// <summary>
        /// Otsu threshold over a histogram: for each candidate level i, it computes (wB/total*sum -
        /// sumB)^2 / (wB*(total - wB)), which is the between-class variance scaled by 1/total^2,
        /// and keeps the level with the largest value.
        /// </summary>
        private static unsafe int Otsu(uint* data, int dataLength)
        {
            double sum = 0;
            double total = 0;

            for (int i = 0; i < dataLength; i++)
            {
                sum += i * (long)data[i];
                total += data[i];
            }
            long sumB = 0;
            // wB starts with the bin-0 count while sumB starts at 0, which agrees because level 0
            // adds nothing to the weighted sum. Candidates run from 1 to dataLength - 2, so the
            // last level is never chosen.
            double wB = data[0], vMax = 0;
            var threshold = 0;

            for (int i = 1; i < dataLength - 1; i++)
            {
                // An empty bin changes neither class, so it cannot give a new value.
                if (data[i] == 0) continue;
                sumB += i * data[i];
                wB = wB + data[i];
                var denominator = wB * (total - wB);
                double v;
                if (denominator != 0)
                {
                    var diff = wB / total * sum - sumB;
                    v = diff * diff / denominator;
                }
                else
                {
                    v = 0;
                }

                // Because the comparison is >=, ties, including a run of zero values, go to the
                // higher level; threshold stays 0 only when every candidate bin is empty.
                if (v >= vMax)
                {
                    vMax = v;
                    threshold = i;
                }
            }

            return threshold;
        }
        #endregion

        #region Qsort
        /// <summary>
        /// Hoare partition around the middle element: afterwards positions up to i-1 hold values no
        /// greater than r, and positions from j+1 hold values no smaller. It then recurses only
        /// into a part of two or more elements whose bounds contain minEndPix or maxEndPix, so
        /// parts holding neither target stay unsorted.
        /// </summary>
        private static void QSortRange(ref List<float> x, int rangeStart, int rangeEnd, int minEndPix, int maxEndPix)
        {
            /** r を中心に2分*/
            var i = rangeStart;
            var j = rangeEnd;
            var r = x[(rangeStart + rangeEnd) >> 1];
            while (true)
            {
                while (x[i] < r) ++i;
                while (r < x[j]) --j;

                if (i >= j) break;

                Swap(x, i, j);
                ++i;
                --j;
            }

            /** 対象の位置を含む範囲のみ再帰的にソート*/
            if (rangeStart < i - 1
                && ((rangeStart <= minEndPix && i - 1 >= minEndPix)
                || (rangeStart <= maxEndPix && i - 1 >= maxEndPix)))
            {
                QSortRange(ref x, rangeStart, i - 1, minEndPix, maxEndPix);
            }

            if (j + 1 < rangeEnd
                && ((j + 1 <= minEndPix && rangeEnd >= minEndPix)
                || (j + 1 <= maxEndPix && rangeEnd >= maxEndPix)))
            {
                QSortRange(ref x, j + 1, rangeEnd, minEndPix, maxEndPix);
            }
        }

        private static void Swap(List<float> x, int i, int j)
        {
            var tmp = x[i];
            x[i] = x[j];
            x[j] = tmp;
        }

        #endregion
    }
}
