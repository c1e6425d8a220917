/*
 * Builds 16-bit intensity histograms of ushort pixel arrays in parallel. PartitionerUtil splits
 * the array into index ranges, and each range gets its own 65536-bin count array plus its min and
 * max. The chunk results are then either summed into a full-resolution histogram (public
 * CreateHistogram) or rebinned to a UI width (MakeUIHistogram). Both paths finish with the most
 * frequent count and with σ-based bounds from CalucSigma. MakeHistogramPlotPoints turns a
 * histogram into WPF points for drawing.
 */
namespace Welbetor.LS.ICM.ImageLib.Images {

    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    using Welbetor.LS.ICM.Util;

    /// <summary>
    /// Histgramクラスの作成処理をパラレル処理で実装したクラスです。
    /// </summary>
    public class ImageHistogramMaker {
        /// <summary>
        /// Width used when MakeUIHistogram is given 0, which yields 130 bins.
        /// </summary>
        private static int dummyUIWidth_pixel = 129; // UI描画の締め
        /// <summary>
        /// The two-sided fraction of a normal distribution outside ±3σ (1 − 0.9973). CalucSigma
        /// uses it as the count cut for each tail.
        /// </summary>
        private static double Outσ3 = 0.002699796063259985; // 3σは99.73% ;

        /// <summary>
        /// 最大輝度に満たないものも含めた16Bit輝度分析用ヒストグラムデータの作成を行います。
        /// </summary>
        /// <returns>
        /// 分析用ヒストグラムのデータ配列
        /// </returns>
        private static int[] Create16BitHistogramData() {
            // One bin per possible ushort value, so a pixel value can be used directly as the
            // index.
            return new int[65536]; // 配列長 2^16
        }

        /// <summary>
        /// 最小、最大輝度を算出します。
        /// </summary>
        /// <param name="image">
        /// 源泉画像データ
        /// </param>
        /// <param name="startIndex">
        /// 開始時点
        /// </param>
        /// <param name="offsetLength">
        /// 配列長
        /// </param>
        /// <param name="min">
        /// 最小値
        /// </param>
        /// <param name="max">
        /// 最大値
        /// </param>
        public static void CalcMinMax(ushort[] image, int startIndex, int offsetLength, ref ushort min, ref ushort max) {
            // Starting min at the highest value and max at 0 lets the first pixel replace both.
            // For an empty range, they stay at 0xffff and 0.
            const ushort minLimit = 0xffff;

            min = minLimit;
            max = 0x0000;

            // offsetLength acts as an exclusive end index, not a count: startIndex 1000 with
            // offsetLength 2000 scans 1000 pixels.
            for ( int i = startIndex; i < offsetLength; i++ ) {
                var pixel = image[i];

                max = pixel > max ? pixel : max;
                min = pixel < min ? pixel : min;
            }
        }

        /// <summary>
        /// 最小、最大輝度をパラレル処理し算出を行います。
        /// </summary>
        /// <param name="image">
        /// 源泉画像データ
        /// </param>
        /// <param name="min">
        /// 最小値
        /// </param>
        /// <param name="max">
        /// 最大値
        /// </param>
        public static void CalcMinMaxAsParallel(ushort[] image, ref ushort min, ref ushort max) {
            // Each partition records its own min and max in these bags, and they are reduced only
            // after the parallel loop ends.
            ConcurrentBag<ushort> mins = new ConcurrentBag<ushort>();
            ConcurrentBag<ushort> maxes = new ConcurrentBag<ushort>();

            Parallel.ForEach(
                            PartitionerUtil.CreateImagePartitioner(image.Length),
                            (range) => {
                                ushort w_min = 65535;
                                ushort w_max = 0;
                                ImageHistogramMaker.CalcMinMax(image, range.Item1, range.Item2, ref w_min, ref w_max);
                                mins.Add(w_min);
                                maxes.Add(w_max);
                            }
                         );
            min = mins.Min();
            max = maxes.Max();
        }

        /// <summary>
        /// 指定した箇所のヒストグラムを計算します。
        /// </summary>
        /// <param name="image">
        /// 源泉画像データ
        /// </param>
        /// <param name="startIndex">
        /// 開始時点
        /// </param>
        /// <param name="offsetLength">
        /// 配列長
        /// </param>
        /// <param name="calcMinMax">
        /// 最大・最小値を算出する
        /// </param>
        /// <param name="calcHistOption">
        /// Σ平方根オプションの計算をする
        /// </param>
        /// <returns>
        /// Histogram
        /// </returns>
        private static Histogram CreateHistogram(ushort[] image, int startIndex, int offsetLength, bool calcMinMax, bool calcHistOption) {

            // Counts only the pixels in the given range, and builds no σ data unless
            // calcHistOption is set.
            int[] histogramData = ImageHistogramMaker.Create16BitHistogramData();
            //countを取るのみ！
            for ( int i = startIndex; i < offsetLength; i++ ) {
                histogramData[image[i]] += 1;
            }

            Histogram hist = new Histogram{
                Data         = histogramData,
                DataBining   = 1,    // 等幅のため、データ数は１と固定
                Origin       = 0,
            };

            if ( calcMinMax == true ) {
                ushort min = 0xffff;
                ushort max = 0x0000;
                CalcMinMax(image, startIndex, offsetLength, ref min, ref max);

                hist.Min     = min;
                hist.Max     = max;
            }

            if ( calcHistOption == true ) {
                hist.SamplesCount = image.Length;

                hist.SetMaxFrequency(histogramData);

                // Σオプションの計算
                CalucSigma(hist);
            }

            return hist;
        }

        /// <summary>
        /// 100万ピクセル以下の画像に画像全体のヒストグラムを作成する処理です。
        /// </summary>
		/// <param name="image">
		/// 作成する画像のソース
		/// </param>
        /// <returns>
        /// ヒストグラムの生成結果
        /// </returns>
        public static Histogram CreateHistogram(ushort[] image) {
              int[] histogramData = ImageHistogramMaker.Create16BitHistogramData();
            // The chunk histograms carry their min and max but no σ data; that is computed once,
            // on the merged result.
            var chunkHistos = CreateChunkHistogram(image, true);


            // 全Chunkヒストグラムの最大と最小
            var min = chunkHistos.Select(h => (int)h.Min).Min();
            var max = chunkHistos.Select(h => (int)h.Max).Max();

            // 全Chunkヒストグラムを合算して画像全体のヒストグラムを作成
            foreach ( var h in chunkHistos ) {
                // Sums the chunks bin by bin over all 65536 bins.
                for ( int i = 0; i < h.Data.Length; i++ ) {
                    histogramData[i] += h.Data[i];
                }
            }

            Histogram hist = new Histogram{
                Max          = (int)max,
                Min          = (int)min,
                Data         = histogramData,
                DataBining   = 1,    // 等幅のため、データ数は１と固定
                SamplesCount = image.Length,
                Origin       = 0,
            };

            // The most frequent count is set before CalucSigma runs.
            hist.SetMaxFrequency(histogramData);

            // Σオプションの計算
            CalucSigma(hist);

            return hist;
        }

        /// <summary>
        /// UI描画用のヒストグラムを作成します。
        /// </summary>
        /// <param name="image">
        /// ヒストグラム作成基本画像データ
        /// </param>
        /// <param name="UIWidth_pixel">
        /// UI描画タイプ
        /// </param>
        /// <returns>
        /// 作成ヒストグラム
        /// </returns>
        public static Histogram MakeUIHistogram(ushort[] image, int UIWidth_pixel) {
            int UIWidth_pixel_inner = UIWidth_pixel == 0 ? ImageHistogramMaker.dummyUIWidth_pixel : UIWidth_pixel;

            var chunkHistos = CreateChunkHistogram(image, true);

            int minIntensity = chunkHistos.Select(h => h.Min).Min();
            int maxIntensity = chunkHistos.Select(h => h.Max).Max();

            int width = maxIntensity - minIntensity;
            // For example, with min 100, max 4196 and a width of 128, bin = 4096 / 128 = 32. If
            // min equals max, bin would be 0, so it becomes 1 and every pixel lands in bin 0.
            double bin = (double)width / (double)UIWidth_pixel_inner;
            bin = bin == 0 ? 1 : bin;

            ConcurrentBag<int[]> chunkUiHistos = new ConcurrentBag<int[]>();
            // One extra slot is needed because the maximum maps to index width: in the example,
            // 4196 gives (4196 − 100) / 32 = 128.
            int uiHistoLen = ( UIWidth_pixel_inner + 1 );

            Parallel.ForEach(chunkHistos, h => {
                var chunkUiHisto = new int[uiHistoLen];
                // Only the occupied range from min to max is scanned. Each intensity goes to bin
                // (i − min) / bin, truncated toward zero.
                for ( int i = minIntensity; i <= maxIntensity; i++ ) {
                    // ヒストグラムの作成
                    ushort w = (ushort)( ( i - minIntensity ) / bin );
                    chunkUiHisto[w] += h.Data[i];
                }
                chunkUiHistos.Add(chunkUiHisto);
            });

            var uiHisto = new int[uiHistoLen];
            foreach ( var chunkUiHisto in chunkUiHistos ) {
                for ( int i = 0; i < uiHisto.Length; i++ ) {
                    uiHisto[i] += chunkUiHisto[i];
                }
            }

            // Origin is set to min so that CalucSigma can map bin k back to intensity k × bin +
            // min.
            Histogram hist = new Histogram{
                Max          = maxIntensity,
                Min          = minIntensity,        //ヒストグラム書き出しレンジ用
                Data         = uiHisto,
                DataBining   = bin,
                SamplesCount = image.Length,
                Origin       = minIntensity,        //ヒストグラム書き出しオリジン用
            };
            hist.SetMaxFrequency(uiHisto);

            // Σオプションの計算
            CalucSigma(hist);

            return hist;
        }

        /// <summary>
        /// チャンクごとにHistogram作成処理を行います。
        /// </summary>
        /// <returns>
        /// 作成したチャンクごとのヒストグラム
        /// </returns>
        /// <param name="data">
        /// 作成する画像のソース
        /// </param>
        /// <param name="calcMinMax">
        /// 最大・最小値を算出する
        /// </param>
        private static ConcurrentBag<Histogram> CreateChunkHistogram(ushort[] data, bool calcMinMax) {
           
            var chunkHistos = new ConcurrentBag<Histogram>();

            Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(data.Length),
                             (range) => chunkHistos.Add(CreateHistogram(data, range.Item1, range.Item2, calcMinMax, false)));
            
            return chunkHistos;
        }
        /// <summary>
        /// Σオプションの計算
        /// </summary>
        /// <param name="histogram"></param>
        private static void CalucSigma(Histogram histogram) {
            // The count in the top bin is left out of the sample total, and both scans stop short
            // of that bin. For example, 1,048,576 samples with 576 in the top bin give (1,048,000
            // × 0.0027), truncated to 2829.
            var indexOfOutσ3 = (int)((histogram.SamplesCount - histogram.Data.Last()) * Outσ3);
            var indexOfMin   = 0;

            var origin   = histogram.Min;
            var posMax   = histogram.Max;
            var posMin   = histogram.Origin;
            var binning  = histogram.DataBining;

            // Walks down from the second-to-last bin; Maxσ is the first bin at which the running
            // count from the top exceeds the threshold.
            for ( int i = histogram.Data.Length - 1 - 1; i >= 0; i-- ) {
                indexOfMin  += histogram.Data[i];
                if ( indexOfMin > indexOfOutσ3 ) {
                    // Converts the bin index to an intensity: with binning 32 and Origin 100, bin
                    // 50 gives 1700; for a full histogram, the index itself is the intensity.
                    histogram.Maxσ =  (int)( i * binning + posMin );
                    break;
                }
            }

            indexOfMin = 0;
            // The same running-count search upward from bin 0 gives Minσ.
            for ( int i = 0; i < histogram.Data.Length - 1; i++ ) {
                indexOfMin  += histogram.Data[i];
                if ( indexOfMin > indexOfOutσ3 ) {
                    histogram.Minσ = (int)( i * binning + posMin );
                    break;
                }
            }
        }



        /// <summary>
        /// ヒストグラム情報から欲しい情報を取得されるClass
        /// </summary>
        /// <param name="histogram">
        /// ヒストグラム情報
        /// </param>
        /// <param name="UIWidth_pixel">
        /// 描画幅
        /// </param>
        /// <param name="UIHeight_pixel">
        /// 描画高さ
        /// </param>
        /// <param name="plotRangeMin">
        /// 表示する輝度レンジの最小値
        /// </param>
        /// <param name="plotRangeMax">
        /// 表示する輝度レンジの最大値
        /// </param>
        /// <returns>
        /// コントロール型のPointCollectionに必要な情報
        /// </returns>
        public static PointCollection MakeHistogramPlotPoints(Histogram histogram, int UIWidth_pixel, int UIHeight_pixel, int plotRangeMin, int plotRangeMax) {
            // 表示する輝度レンジ長
            double range = plotRangeMax - plotRangeMin;
            // For example, a plot range of 0 to 4096 and a histogram Min of 1024 and Max of 3072
            // give ratio 2, 0.0625 pixels per intensity at a width of 256, and offsetX 64. Index
            // 128 then maps to x = 128 / 2 + 64 = 128.
            double ratio = range / ( histogram.Max - histogram.Min );
            double pixelPerIntensity = UIWidth_pixel / range;
            double offsetX = ( histogram.Min - plotRangeMin ) * pixelPerIntensity;

            // ヒストグラムの横軸実輝度から、ヒストグラムポイントのｘ座標を算出するファンクション
            Func<int, double> calclutationX = delegate( int xi ) {
                return xi / ratio + offsetX;
            };

            // ヒストグラムのポイントのｙ座標
            double yRatio = ( UIHeight_pixel / (double)( histogram.MaxFrequency + 1 ) );

            // The capacity allows one point per bin for a UI histogram of UIWidth_pixel bins, plus
            // the two closing points.
            PointCollection plotPointCollection = new PointCollection(UIWidth_pixel + 2);
            int xCounter = 0;
            foreach ( var f in histogram.Data ) {
                var paintf = f * yRatio;
                var xValue = calclutationX(xCounter);
                var point  = new Point(xValue, paintf);

                plotPointCollection.Add(point);
                xCounter++;
            }
            //終点軸調整
            var pointLast = plotPointCollection.Last();
            // Adding points at y = 0 below the last and the first bin closes the outline into a
            // shape that can be filled.
            plotPointCollection.Add(new Point(pointLast.X, 0));

            var pointFirst = plotPointCollection.First();
            plotPointCollection.Add(new Point(pointFirst.X, 0));

            return plotPointCollection;
        }
    }
}
