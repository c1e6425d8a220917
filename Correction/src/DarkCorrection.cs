/*
 * Builds a dark-correction image from a set of TIFF frames. Each pixel is averaged over the
 * frames, and values outside a band around the typical brightness are left out; a text report on
 * the left-out pixels can also be written. Every Generate overload runs Generate_Main, which
 * reorders the files so that an evenly spread sample comes first. It reads that sample to get each
 * frame's mean and SD from a histogram, and sets the band as mean ± SD × ThresholdRatio. It then
 * sends every frame through CheckImagePixels to collect per-pixel sums and the left-out values.
 * Those left-out values feed both the fallback for fully excluded pixels and the bad-pixel
 * statistics in the report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.IO;

namespace Correction
{
    public class DarkCorrection
    {
        /// <summary>
        /// Shared reader and writer for every TIFF read during the calculation and for the final
        /// write.
        /// </summary>
        TiffIO io = new TiffIO();

        /// <summary>
        /// Backing settings object. The forwarding properties below read and write into it, so
        /// assigning Parameter swaps the values they all see.
        /// </summary>
        private DarkImageParameter parameter = new DarkImageParameter();
        /// <summary>補正画像生成用パラメータ</summary>
        public DarkImageParameter Parameter { get { return parameter; } set { parameter = value; } }
        /// <summary>補正画像生成のための輝度値計算に使用する画像の数</summary>
        public int DefaultParameterCalculateCount { get { return parameter.DefaultParameterCalculateCount; } set { parameter.DefaultParameterCalculateCount = value; } }
        /// <summary>輝度値の最大値（計測平均＋輝度値SD×閾値割合でさらに大きい数があれば除外）</summary>
        public int MaxIntensity { get { return parameter.MaxIntensity; } set { parameter.MaxIntensity = value; } }
        /// <summary>異常輝度値除外を行うための輝度値SDの割合</summary>
        public int ThresholdRatio { get { return parameter.ThresholdRatio; } set { parameter.ThresholdRatio = value; } }
        /// <summary>
        /// A run whose bad-pixel count reaches this value is reported as CameraOfBadPixel instead
        /// of Success.
        /// </summary>
        public int WarningCameraOfBadPixelCount { get { return parameter.WarningCameraOfBadPixelCount; } set { parameter.WarningCameraOfBadPixelCount = value; } }

        /// <summary>
        /// 暗画像生成
        /// </summary>
        /// <param name="writePath">書き込み先ファイルパス</param>
        /// <param name="readFiles">読み込みファイルインフォ</param>
        /// <param name="reportFolder">レポートフォルダ</param>
        /// <returns></returns>
        public DarkImageResult Generate(string writePath, IEnumerable<FileInfo> readFiles, string reportFolder)
        {
            //メイン処理(正常)
            DarkImageReport report = Generate_Main(writePath, readFiles);

            //レポートだけ別関数
            if (report != null)
            {
                DarkImageReporter reporter = new DarkImageReporter();
                // The name is the report's CreateTime in "yyyyMMdd HHmmss" form, an underscore,
                // the output image name without extension, and ".txt". Repeated runs for one
                // output therefore differ by time.
                string reportFile = report.CreateTime.ToString("yyyyMMdd HHmmss") + "_" + Path.GetFileNameWithoutExtension(writePath) + ".txt";
                reporter.WriteReportFile(reportFolder, reportFile, report);
            }

            return report.Result;
        }

        /// <summary>
        /// 暗画像生成
        /// </summary>
        /// <param name="writePath">書き込み先ファイルパス</param>
        /// <param name="readFiles">読み込みファイルインフォ</param>
        /// <param name="report">呼出元のレポート出力変数</param>
        /// <returns></returns>
        public DarkImageResult Generate(string writePath, IEnumerable<FileInfo> readFiles, out DarkImageReport report)
        {
            //メイン処理
            report = Generate_Main(writePath, readFiles);
            // The report goes back to the caller without anything being written to the report
            // folder.
            return report.Result;
        }

        /// <summary>
        /// 暗画像生成
        /// </summary>
        /// <param name="writePath">書き込み先ファイルパス</param>
        /// <param name="readFiles">読み込みファイルインフォ</param>
        public DarkImageResult Generate(string writePath, IEnumerable<FileInfo> readFiles)
        {
            //メイン処理
            DarkImageReport report = Generate_Main(writePath, readFiles);
            // Runs the same calculation as the other overloads, but the report is neither returned
            // nor written.
            return report.Result;
        }

        /// <summary>
        /// The output TIFF is written before the report is built, so a failure while building the
        /// report still leaves the image on disk.
        /// </summary>
        private DarkImageReport Generate_Main(string writePath, IEnumerable<FileInfo> readFiles)
        {

            //事前処理
            List<FileInfo> imageList = GetImageList(readFiles);
            int imageCount = imageList.Count;
            // An empty input set is rejected before any file is touched. CheckFiles then throws on
            // the first listed file that does not exist.
            if (imageCount == 0) { throw new ArgumentException("ReadFilesEroor"); }
            CheckFiles(imageList);

            // Only the first useImageCount entries of the reordered list set the thresholds. For
            // example, 50 files with a count of 10 give 10 statistic frames, and the other 40
            // frames are only averaged.
            int useImageCount = (DefaultParameterCalculateCount < imageCount) ? DefaultParameterCalculateCount : imageCount;
            // These arrays keep the statistic frames in memory so CreateDarkImage can reuse them
            // instead of reading them again.
            ushort[][] grayScaleList = new ushort[useImageCount][];
            double[] averageList = new double[useImageCount];
            double[] sdList = new double[useImageCount];

            //[計算に使用する画像からの輝度値計算]最初の一回は、画像情報も取得(幅WIDTH高さHEIGHT)
            BitmapSource bmp = io.ReadTiff(imageList[0].FullName, out grayScaleList[0]);

            // The first frame also supplies the size and resolution of the output, and later
            // frames are taken to have the same pixel count.
            CalcAverageAndSD(grayScaleList[0], out averageList[0], out sdList[0]);
            int width = bmp.PixelWidth;
            int height = bmp.PixelHeight;
            double dpiX = bmp.DpiX; //画像のdpiは同じ前提
            double dpiY = bmp.DpiY;

            //1枚目を除いた画像からの計算
            for (int imageIndex = 1; imageIndex < useImageCount; imageIndex++)
            {
                io.ReadTiff(imageList[imageIndex].FullName, out grayScaleList[imageIndex]);
                CalcAverageAndSD(grayScaleList[imageIndex], out averageList[imageIndex], out sdList[imageIndex]);
            }

            //画像数分の輝度値からの平均と標準偏差
            double average = CalcAverage(averageList);                  //全画像の輝度平均値の平均
            // The band is built from the mean of the per-frame means and the mean of the per-frame
            // SDs, not from all pixels pooled together.
            double sd = CalcAverage(sdList);                            //全画像の輝度標準偏差の平均
            // Example: average 100, sd 5 and ThresholdRatio 3 give a band from 85 to 115. A value
            // must lie strictly inside the band to be averaged.
            double maxThreshold = average + sd * ThresholdRatio;        //除外輝度値閾値(上限)
            double minThreshold = average - sd * ThresholdRatio;        //除外輝度値閾値(下限)

            //全画像の輝度値を積算しピクセル値を計算、補正画像作製
            Dictionary<int, Dictionary<int, int>> skipValueDic = new Dictionary<int, Dictionary<int, int>>(); //輝度値、補正画像の作製から除外された画像の情報を格納するDicデータ
            // skipValueDic is filled here as a side effect and is read again later for the report.
            ushort[] darkImageList = CreateDarkImage
                (
                grayScaleList,
                imageList,
                minThreshold,
                maxThreshold,
                ref skipValueDic
                );

            //画像から補正画像ファイルを作製
            io.WriteTiff(writePath, darkImageList, height, width, dpiX, dpiY);

            //レポート保存用データの作製、初期データの詰め込み
            DarkImageReport report;
            // Any exception while building the report, including one inside CreatePixelsReport, is
            // caught and sets the report to null.
            try
            {
                report = new DarkImageReport()
                {
                    Width = width,
                    Height = height,
                    UseImageList = imageList,
                    Average = average,
                    SD = sd,
                    MaxThreshold = maxThreshold,
                    MinThreshold = minThreshold,
                    Parameter = this.Parameter
                };

                //計算に使用した画像の輝度データの詰め込み
                for (int imageKey = 0; imageKey < useImageCount; imageKey++)
                {
                    // Per-frame statistics are recorded only for the frames that set the
                    // thresholds.
                    ImageInfo info = new ImageInfo(imageList[imageKey].FullName, averageList[imageKey], sdList[imageKey]);
                    report.StanderdImageList.Add(info);
                }

                //異常輝度値ピクセルのデータ詰め込み
                CreatePixelsReport(report, skipValueDic);

                // Success needs strictly fewer bad pixels than WarningCameraOfBadPixelCount, so an
                // equal count already gives the warning result.
                report.Result = (report.AllBadPixelStatistics.BadPixelCount < WarningCameraOfBadPixelCount)
                    ? DarkImageResult.Success
                    : DarkImageResult.CameraOfBadPixel;
            }
            catch
            {
                report = null;
            }

            return report;
        }

        /// <summary>
        /// 取得したデータ群と参考輝度データから補正画像を作製
        /// </summary>
        private ushort[] CreateDarkImage(
            ushort[][] imageList,
            List<FileInfo> infoList,
            double minThreshold, double maxThreshold,
            ref Dictionary<int, Dictionary<int, int>> skipValueDic
            )
        {
            // Running sum and number of accepted values for each pixel, indexed like the flat
            // pixel arrays.
            int[] darkSum = new int[imageList[0].Length]; //輝度値を格納するための変数
            int[] darkCount = new int[imageList[0].Length]; //輝度値を格納するための変数

            //計算済みの画像内各ピクセルの輝度値を格納する
            for (int imageKey = 0; imageKey < imageList.Length; imageKey++)
            {
                // imageKey is the position in infoList, so the keys from the reread loop below
                // continue after the statistic frames and never repeat.
                CheckImagePixels(imageKey, imageList[imageKey], minThreshold, maxThreshold, ref darkSum, ref darkCount, ref skipValueDic);
            }

            //計算していない画像を読み込んで格納する
            for (int imageKey = imageList.Length; imageKey < infoList.Count; imageKey++)
            {
                ushort[] iamgeArray;
                // Frames beyond the statistic sample are read one at a time and are not kept, so
                // only the sample stays in memory.
                io.ReadTiff(infoList[imageKey].FullName, out iamgeArray);
                CheckImagePixels(imageKey, iamgeArray, minThreshold, maxThreshold, ref darkSum, ref darkCount, ref skipValueDic);
            }

            //全画像のピクセルから最終的な補正画像を作製する（補正画像格納用ushort変数）
            ushort[] darkImage = new ushort[imageList[0].Length];

            //補正画像生成
            for (int pixelKey = 0; pixelKey < imageList[0].Length; pixelKey++)
            {
                // Kept values are averaged with half-up rounding. For example, a sum of 301 over 2
                // frames gives 150.5, which is stored as 151.
                if (darkCount[pixelKey] != 0)
                {
                    darkImage[pixelKey] = (ushort)Math.Round((double)darkSum[pixelKey] / (double)darkCount[pixelKey], MidpointRounding.AwayFromZero);
                }
                else
                {
                    //全画像が除外されているピクセル
                    //すでにskipValueDicに除外された輝度値が格納されてる
                    //平均しておく
                    Dictionary<int, int> skipValueData = skipValueDic[pixelKey];
                    // The fallback averages all of the pixel's out-of-band values, so a pixel that
                    // is always hot keeps its hot level in the output.
                    darkImage[pixelKey] = (ushort)Math.Round(skipValueData.Values.Average(), MidpointRounding.AwayFromZero);
                }
            }

            return darkImage;
        }

        /// <summary>各ピクセルの輝度値が閾値にかからなければ、平均用輝度値バッファに格納する</summary>
        private void CheckImagePixels(
            int imageKey, ushort[] image,
            double minThreshold, double maxThreshold,
            ref int[] sum, ref int[] count,
            ref Dictionary<int, Dictionary<int, int>> skipValueDic
            )
        {
            for (int pixKey = 0; pixKey < image.Length; pixKey++)
            {
                // Both comparisons are strict, so a value exactly on a threshold counts as
                // excluded.
                if (image[pixKey] > minThreshold && image[pixKey] < maxThreshold)
                {
                    //閾値以下であれば、平均値用変数に足し合わせる
                    sum[pixKey] = sum[pixKey] + image[pixKey];
                    count[pixKey]++;
                }
                else
                {
                    //閾値以上であれば登録する
                    if (!skipValueDic.ContainsKey(pixKey)) { skipValueDic.Add(pixKey, new Dictionary<int, int>()); }
                    // The inner key is the frame index and the value is the raw brightness. Each
                    // frame is visited once per pixel, so Add never meets a duplicate key.
                    skipValueDic[pixKey].Add(imageKey, (int)image[pixKey]);
                }
            }
        }

        /// <summary>配列全ての平均輝度値を算出</summary>
        private double CalcAverage(double[] list)
        {
            // Empty input returns 0 instead of dividing by zero.
            if (list.Length == 0) { return 0; }

            double average = 0;
            for (int i = 0; i < list.Length; i++)
            {
                double imageAverage = list[i];
                average += imageAverage;
            }
            average /= (double)list.Length;
            return average;
        }

        /// <summary>
        /// Checks only that each file exists; nothing is opened here.
        /// </summary>
        private void CheckFiles(List<FileInfo> infoList)
        {
            foreach (FileInfo info in infoList)
            {
                if (!info.Exists) { throw new FileNotFoundException("FileNotFound:" + info.FullName); }
            }
        }

        /// <summary>
        /// 輝度値から平均値と標準偏差を算出するメソッド
        /// </summary>
        /// <param name="value">画像の輝度値配列</param>
        /// <param name="average">上記輝度値の平均値</param>
        /// <param name="sd">同じく標準偏差</param>
        private void CalcAverageAndSD(ushort[] value, out double average, out double sd)
        {
            int[] histo = CreateHisto(value); // 引数配列の画像をヒストグラムに変換する
            long[] bunsi = new long[histo.Length];

            //ヒストグラムから、輝度値×面積を数えあげる
            for (int i = 0; i < histo.Length; i++)
            {
                // bunsi[i] is the brightness times the count for bin i; for example, 30 pixels at
                // level 100 give 3000. Summing it over the bins and dividing by the pixel count
                // gives the mean.
                bunsi[i] = (long)histo[i] * i;
            }

            double kekka = 0; //平均値
            sd = 0;

            //統計値が広い範囲でちらばっている場合のことを鑑み、範囲を限定して平均値を算出しなおす
            int histoIndex = histo.Length;

            // Runs two passes. The first uses the whole histogram; the second uses only the bins
            // below mean + 3 × SD from the first pass, which cuts off the bright tail.
            for (int i = 0; i < 2; i++)
            {
                double sumIntens = 0, sumArea = 0;

                //範囲内に存在する値の輝度値×面積、面積を数えあげる
                for (int j = 0; j < histoIndex; j++)
                {
                    sumArea += histo[j];
                    sumIntens += bunsi[j];
                }
                kekka = sumArea > 0
                    ? sumIntens / sumArea
                    : 0;

                sumIntens = 0;
                sumArea = 0;
                //数えあげた、輝度値×面積、面積から、標準偏差を計算する
                for (int j = 0; j < kekka; j++)
                {
                    // The spread is summed only over occupied bins below the current mean.
                    if (histo[j] > 0)
                    {
                        double si = j - kekka;
                        sumIntens += si * si * histo[j];
                        sumArea += histo[j];
                    }
                }
                // Sample variance with n − 1 in the denominator. When zero or one pixel is
                // counted, the SD is set to 0.
                if (sumArea > 1)
                {
                    //ガウス分布での標準偏差計算
                    double sigma2 = sumIntens / (sumArea - 1);
                    sd = Math.Sqrt(sigma2);
                }
                else
                {
                    sd = 0;
                }
                //再計算の開始位置、終了位置を決定
                histoIndex = (int)(kekka + sd * 3) != 0 ? (int)(kekka + sd * 3) : 1;
                // Example: mean 100.4 and SD 4 give a cut of 112, so the next pass uses bins 0 to
                // 111. A cut that truncates to 0 becomes 1, and a cut past the end of the
                // histogram stops the loop, keeping the first pass's values.
                if (histoIndex > histo.Length)
                {
                    break;
                }
            }

            // The average comes from the last pass that ran, and sd comes from that same pass.
            average = kekka;
        }

        /// <summary>16bit輝度値配列を素材にしてヒストグラム化</summary>
        private int[] CreateHisto(ushort[] value)
        {
            // There is one bin per level from 0 to MaxIntensity, so every pixel value must be at
            // most MaxIntensity to have a bin.
            int[] histo = new int[MaxIntensity + 1];
            for (int i = 0; i < value.Length; i++)
            {
                histo[value[i]]++;
            }
            return histo;
        }

        /// <summary>
        /// 取得した画像の一覧から、参照用画像一覧の作成
        /// 必要な数の参照用画像が選定される
        /// </summary>
        /// <param name="readFiles"></param>
        /// <returns></returns>
        private List<FileInfo> GetImageList(IEnumerable<FileInfo> readFiles)
        {
            // The source is turned into a list once, so counting and indexing don't enumerate it
            // again.
            List<FileInfo> fileList = readFiles.ToList();
            int imageCount = fileList.Count;
            // When there are no more files than the sample size, the order is kept and every file
            // is a statistic frame.
            if (imageCount <= DefaultParameterCalculateCount)
            {
                //参照用画像の上限未満であればそのまま
                return fileList;
            }

            //参照用の画像を抽出
            List<int> readAddrList = new List<int>();
            List<FileInfo> useReadFile = new List<FileInfo>();
            // Sampling step example: 10 files and a sample size of 4 give a step of 2.5. That
            // picks indices 0, 2, 5 and 7 after truncation, and then 1, 3, 4, 6, 8 and 9 follow in
            // their original order.
            decimal readInterval = (decimal)imageCount / (decimal)DefaultParameterCalculateCount;
            for (decimal fileIndex = new decimal(0); fileIndex < imageCount; fileIndex = fileIndex + readInterval)
            {
                useReadFile.Add(fileList[(int)fileIndex]);
                readAddrList.Add((int)fileIndex);
            }

            //参照されなかった画像を後ろに詰める
            for (int fileIndex = 0; fileIndex < fileList.Count; fileIndex++)
            {
                // The step is above 1 here, so the picked indices are distinct. This loop appends
                // each unpicked position once, so the returned list holds every input position
                // exactly once.
                if (!readAddrList.Contains(fileIndex))
                {
                    useReadFile.Add(fileList[fileIndex]);
                }
            }

            return useReadFile;
        }

        /// <summary>
        /// 異常輝度値ピクセルに関するデータを作製
        /// </summary>
        private void CreatePixelsReport(DarkImageReport report, Dictionary<int, Dictionary<int, int>> skipValueDic)
        {
            //ピクセル→輝度データ辞書をピクセルの小さい順に並べ替え
            var data = from pix in skipValueDic orderby pix.Key ascending select pix;
            foreach (var item in data)
            {
                // The flat pixel index splits into column and row; for example, width 640 and
                // index 1300 give X 20 and Y 2.
                PixelsInfo info = new PixelsInfo()
                {
                    X = item.Key % report.Width,
                    Y = item.Key / report.Width,
                    BadIntensityCount = item.Value.Values.Count,
                    AllBadIntensity = (item.Value.Values.Count == report.UseImageCount),
                    LimitUnderCount = item.Value.Values.Where(val => val <= report.MinThreshold).Count(),
                    LimitOverCount = item.Value.Values.Where(val => val >= report.MaxThreshold).Count(),
                    BadIntensityAverage = item.Value.Values.Average(),
                    IntensityDic = item.Value,
                };
                // Every stored value lies at or beyond a threshold, so a pixel with no value at or
                // below the lower one has only upper-side values and falls to Over.
                if (info.LimitUnderCount > 0 && info.LimitOverCount > 0)
                {
                    info.ErrorType = PixelsInfo.ErrorTypeEnum.Combination;
                }
                else if (info.LimitUnderCount > 0)
                {
                    info.ErrorType = PixelsInfo.ErrorTypeEnum.Under;
                }
                else
                {
                    info.ErrorType = PixelsInfo.ErrorTypeEnum.Over;
                }
                report.BadPixelInfo.Add(info);
            }

            //全異常輝度値計測ピクセルの統計
            report.AllBadPixelStatistics.BadPixelCount = report.BadPixelInfo.Count;
            // Each pixel has exactly one ErrorType, so the three counts add up to BadPixelCount.
            report.AllBadPixelStatistics.LimitUnderCount = report.BadPixelInfo.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Under).Count();
            report.AllBadPixelStatistics.LimitOverCount = report.BadPixelInfo.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Over).Count();
            report.AllBadPixelStatistics.CombinationCount = report.BadPixelInfo.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Combination).Count();

            //静異常輝度値計測ピクセルの統計
            IEnumerable<PixelsInfo> tempStatic = report.BadPixelInfo.Where(pix => pix.AllBadIntensity == true);
            // Static pixels are those whose excluded count equals report.UseImageCount; all the
            // others go to the dynamic statistics below.
            List<PixelsInfo> staticList = tempStatic.ToList();
            report.StaticPixelStatistics.BadPixelCount = staticList.Count;
            report.StaticPixelStatistics.LimitUnderCount = staticList.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Under).Count();
            report.StaticPixelStatistics.LimitOverCount = staticList.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Over).Count();
            report.StaticPixelStatistics.CombinationCount = staticList.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Combination).Count();

            //動異常輝度値計測ピクセルの統計
            IEnumerable<PixelsInfo> tempDynamic = report.BadPixelInfo.Where(pix => pix.AllBadIntensity == false);
            List<PixelsInfo> dynamicList = tempDynamic.ToList();
            report.DynamicPixelStatistics.BadPixelCount = dynamicList.Count;
            report.DynamicPixelStatistics.LimitUnderCount = dynamicList.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Under).Count();
            report.DynamicPixelStatistics.LimitOverCount = dynamicList.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Over).Count();
            report.DynamicPixelStatistics.CombinationCount = dynamicList.Where(val => val.ErrorType == PixelsInfo.ErrorTypeEnum.Combination).Count();
        }
    }
}
