/*
 * Builds intensity histograms for 16-bit grayscale pixel arrays and turns them into plot points.
 * PartitionerUtil cuts the pixel array into index ranges, and each range is counted in parallel
 * into its own 65,536-bin array with its own minimum and maximum. The partial results are then
 * summed, either with one bin per intensity or rebinned to a UI width between the observed minimum
 * and maximum. Each merged histogram then gets its peak count and its Minσ and Maxσ cut points
 * from CalucSigma, and MakeHistogramPlotPoints maps one histogram onto a closed WPF point outline.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class ImageHistogramMaker
    {
        // for dummy UI Histogram
        private static int dummyUIWidth_pixel = 129;

        /// <summary>
        /// Tail fraction that CalucSigma multiplies by the sample count to get how many pixels each
        /// end may hold before a cut point is set.
        /// </summary>
        private static double Outσ3 = 0.002699796063259985;

        #region helper methods
        /// <summary>
        /// One counter per possible ushort value, indices 0 to 65535.
        /// </summary>
        private static int[] Create16BitHistogramData()
        {
            int[] histogram = new int[0xFFFF + 1];
            return histogram;
        }

        /// <summary>
        /// offsetLength is an exclusive end index, not a length; an empty range leaves min at 65535
        /// and max at 0.
        /// </summary>
        private static void CalcMinMax(ushort[] image, int startIndex, int offsetLength, ref ushort min, ref ushort max)
        {
            min = ushort.MaxValue;
            max = ushort.MinValue;
            for (int i = startIndex; i < offsetLength; i++)
            {
                var val = image[i];
                max = val > max ? val : max;
                min = val < min ? val : min;
            }
        }
        /// <summary>
        /// Each partition finds its extremes in local variables, so no shared value is written in
        /// parallel; the bags are reduced sequentially at the end.
        /// </summary>
        public static void CalcMinMaxAsParallel(ushort[] image, ref ushort min, ref ushort max)
        {
            var mins = new ConcurrentBag<ushort>();
            var maxes = new ConcurrentBag<ushort>();
            Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(image.Length), range =>
           {
               ushort mi = ushort.MaxValue;
               ushort ma = ushort.MinValue;
               CalcMinMax(image, range.Item1, range.Item2, ref mi, ref ma);
               mins.Add(mi);
               maxes.Add(ma);
           }
            );
            min = mins.Min();
            max = maxes.Max();
        }
        #endregion
        /// <summary>
        /// ヒストグラムを作る。 True max min and intensity range.
        /// </summary>
        private static Histogram CreateHistogram(ushort[] image, int startIndex, int offsetLength, bool calcMinMax, bool calcHistOption)
        {
            // Counts pixels from startIndex up to, but not including, offsetLength. Chunk callers
            // pass calcHistOption false, so the sigma values are filled only on merged histograms.
            var histogram = Create16BitHistogramData();
            for (int i = startIndex; i < offsetLength; i++)
            {
                ++histogram[image[i]];
            }

            var histo = new Histogram() { Data = histogram, DataBining = 1, Origin = 0 };

            if (calcMinMax)
            {
                ushort min = ushort.MaxValue;
                ushort max = ushort.MinValue;
                CalcMinMax(image, startIndex, offsetLength, ref min, ref max);
                histo.Min = min;
                histo.Max = max;
            }
            if (calcHistOption)
            {
                histo.SamplesCount = image.Length;
                histo.SetMaxFrequency(histogram);
                CalucSigma(histo);
            }
            return histo;
        }
        /// <summary>
        /// ヒストグラムを作る。True max min and intensity range.
        /// </summary>
        public static Histogram CreateHistogram(ushort[] image)
        {
            // Sums the chunk histograms bin by bin, so chunks holding 3 and 5 pixels at intensity
            // 100 give 8. The overall minimum and maximum come from the chunk extremes, and each
            // bin stays one intensity wide with origin 0.
            var histogram = Create16BitHistogramData();
            var chunkHistos = CreateChunkHistogram(image, calcMinMax: true);
            var min = chunkHistos.Select(h => h.Min).Min();
            var max = chunkHistos.Select(h => h.Max).Max();
            foreach (var h in chunkHistos)
            {
                for (int i = 0; i < h.Data.Length; i++)
                {
                    histogram[i] += h.Data[i];
                }
            }

            var histo = new Histogram() {
                Max = max, Min = min,
                Data = histogram, DataBining = 1,
                SamplesCount = image.Length, Origin = 0
            }; 
            histo.SetMaxFrequency(histogram);
            CalucSigma(histo);
            return histo;
        }

        /// <summary>
        /// True max min, but Pixels/intensity is changed to UI size
        /// </summary>
        public static Histogram MakeUIHistogram(ushort[] image, int UIWidth_pixel)
        {
            // A width of 0 is replaced by dummyUIWidth_pixel, since the intensity range is divided
            // by the width. The range between the real minimum and maximum is spread over width +
            // 1 bins: minimum 100, maximum 4100 and width 200 give a bin width of 20.0, with 100
            // in bin 0 and 4100 in bin 200, hence the extra bin. A flat image gives a range of 0,
            // so the width is forced to 1 and every pixel lands in bin 0. Origin keeps the
            // minimum, so bin * DataBining + Origin gives back an intensity.
            var uiWidth_pixel = UIWidth_pixel == 0 ? dummyUIWidth_pixel : UIWidth_pixel;
            var chunkHistos = CreateChunkHistogram(image, calcMinMax: true);
            int minIntensity = chunkHistos.Select(h => h.Min).Min();
            int maxIntensity = chunkHistos.Select(h => h.Max).Max();
            var intensityRange = maxIntensity - minIntensity;

            double bin = (double)intensityRange / uiWidth_pixel;
            bin = bin == 0.0 ? 1.0 : bin;
            var chunkUiHistos = new ConcurrentBag<int[]>();
            var uiHistoLen = uiWidth_pixel + 1;
            // Each chunk is rebinned into its own array and the arrays are summed sequentially
            // afterwards, so no bin is written from two threads.
            Parallel.ForEach(chunkHistos, h =>
            {
                var uiHistogram = new int[uiHistoLen];
                for (int i = minIntensity; i <= maxIntensity; i++)
                {
                    // The quotient is truncated: intensity 4095 with minimum 100 and bin width 20
                    // gives 199.75 and lands in bin 199.
                    ushort uiIndex = (ushort)((i - minIntensity) / bin);
                    uiHistogram[uiIndex] += h.Data[i];
                }
                chunkUiHistos.Add(uiHistogram);
            });
            var histogram = new int[uiHistoLen];
            foreach (var h in chunkUiHistos)
            {
                for (int i = 0; i < histogram.Length; i++)
                {
                    histogram[i] += h[i];
                }
            }

            var histo = new Histogram()
            {
                Max = maxIntensity,
                Min = minIntensity,
                Data = histogram,
                DataBining = bin,
                SamplesCount = image.Length,
                Origin = minIntensity
            };
            histo.SetMaxFrequency(histogram);
            CalucSigma(histo);
            return histo;
        }

        #region 並列処理で分割ヒストグラムを取得する。 :Get partial histogram by parallel processing.
        /// <summary>
        /// Each chunk gets a full 65,536-bin array, so memory grows with the number of partitions.
        /// </summary>
        private static ConcurrentBag<Histogram> CreateChunkHistogram(ushort[] data, bool calcMinMax)
        {
            var chunkHistos = new ConcurrentBag<Histogram>();    
            Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(data.Length),
                range => {
                    chunkHistos.Add(CreateHistogram(data, range.Item1, range.Item2, calcMinMax: calcMinMax, calcHistOption: false));
                }
            );
            return chunkHistos;
        }
        #endregion
        /// <summary>
        /// Sigma値を計算し、保持データ(構造体Histogram）を更新する。 
        /// </summary>
        /// <param name="histogram">Sigma値を更新するHistogramクラス</param>
        private static void CalucSigma(Histogram histogram)
        {
            // The threshold leaves out the pixels in the last bin: 1,000,000 samples with 1,000 in
            // the last bin give 999,000 * Outσ3, truncated to 2697. Scanning down from the
            // second-to-last bin, the first bin where the running sum exceeds that count becomes
            // Maxσ. Scanning up from bin 0, also stopping short of the last bin, gives Minσ. A bin
            // index becomes an intensity as index * DataBining + Origin, so bin 150 at width 20
            // and origin 100 gives 3100. If a sum never exceeds the threshold, the old value
            // stays.
            var thresholdMaxσ = (int)((histogram.SamplesCount - histogram.Data.Last()) * Outσ3);
            int recursiveSum = 0;
            int origin = histogram.Origin;
            double dataBining = histogram.DataBining;
            for (int x = histogram.Data.Length-1-1; x >= 0; x--)
            {
                recursiveSum += histogram.Data[x];
                if (recursiveSum > thresholdMaxσ)
                {
                    histogram.Maxσ = (int)(x * dataBining + origin);
                    break;
                }
            }
            int recursiveSum2 = 0;
            for (int x = 0; x < histogram.Data.Length-1; x++)
            {
                recursiveSum2 += histogram.Data[x];
                if (recursiveSum2 > thresholdMaxσ)
                {
                    histogram.Minσ = (int)(x * dataBining + origin);
                    break;
                }
            }
        }

        #region for UI
        /// <summary>
        /// UI描画用のデータを作成する。
        /// </summary>
        /// <returns>WPF 2D point</returns>
        public static PointCollection MakeHistogramPlotPoints(
            Histogram histogram,
            int UIWidth_pixel, int UIHeight_pixel,
            int plotRangeMin, int plotRangeMax)
        {
            // Horizontal position is xi / ratio + offsetX, with ratio = plot range / histogram
            // range and offsetX = (Min - plotRangeMin) * pixels per intensity. For example, Min
            // 1000, Max 3000, plot range 0 to 4000 and width 400 give ratio 2, pitch 0.1 and
            // offset 100, so bin 200 lands at x 200. Heights scale by UIHeight / (MaxFrequency +
            // 1), so the tallest bin stays below the full height, and y grows with the count.
            var plotRange = plotRangeMax - plotRangeMin;
            var ratio = plotRange / (double)(histogram.Max - histogram.Min);
            var eachPitch = UIWidth_pixel / (double)plotRange;
            var offsetX = (histogram.Min - plotRangeMin) * eachPitch;
            // Function of XPoint
            Func<int, double> calcX = xi => (xi / ratio + offsetX);
            var maxFrequency = histogram.MaxFrequency + 1;
            var eachHeight = UIHeight_pixel / (double)maxFrequency;
            var points = new PointCollection(UIWidth_pixel + 2);
            var x = 0;
            foreach (int d in histogram.Data)
            {
                double y = d * eachHeight;
                var xx = calcX(x);
                var point = new Point(xx, y);
                points.Add(point);
                ++x;
            }
            var lastPoint = points.Last();
            // Two points at y 0 under the last and first data points close the outline along the
            // baseline; they use the 2 extra slots reserved in the capacity.
            points.Add(new Point(lastPoint.X, 0));
            var firstPoint = points.First();
            points.Add(new Point(firstPoint.X, 0));

            return points;
        }

        #endregion //  UI
    }
}
