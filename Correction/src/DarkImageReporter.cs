/*
 * Turns a DarkImageReport into a plain-text report and can save it to disk. CreateReportText calls
 * the section builders in a fixed order: header, parameters, result summary, per-image calculation
 * results, bad-pixel summary, bad-pixel per-image detail, then the file list. It puts two blank
 * lines after every section except the last. The two sort delegates keep listings in a fixed
 * order, with pixels sorted by X then Y and files sorted by full path. WriteReportFile writes the
 * whole text to one UTF-8 file and turns any exception into a false return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Correction
{
    public class DarkImageReporter
    {
        /// <summary>
        /// Returns a new list ordered by X, then Y, and leaves the report's own list untouched; for
        /// example, pixels (2,1), (1,5), (1,3) come out as (1,3), (1,5), (2,1).
        /// </summary>
        Func<List<PixelsInfo>, List<PixelsInfo>> sortFunc = (pixels) =>
        {
            var q = pixels.OrderBy(pix => pix.X).ThenBy(pix => pix.Y);

            return q.ToList();
        };

        /// <summary>
        /// Orders files by the whole path string with the default string comparer, so the
        /// detail-table columns and the file list follow the path, not the order in which the
        /// images were used.
        /// </summary>
        Func<List<FileInfo>, List<FileInfo>> sortFileFunc = (files) =>
        {
            var q = files.OrderBy(file => file.FullName);

            return q.ToList();
        };

        //結果文字列の取得
        public string CreateReportText(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            // Each section already ends with a newline, so the two AppendLine calls after it leave
            // two empty lines between sections.
            sb.Append(this.GetHeadder(report));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(this.GetParameter(report));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(this.GetResult(report));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(this.GetStanderdCalcResult(report));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(this.GetBadPixelStatistics(report));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(this.GetBadPixelDetaile(report));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(this.GetUseFileName(report));

            return sb.ToString();
        }

        //結果文字列取得
        //Header：日時＋結果
        public string GetHeadder(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            // In a custom format the '/' is the current culture's date separator, so on some
            // cultures the printed separator is not '/'.
            sb.AppendLine(report.CreateTime.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.AppendLine("Result:" + report.Result.ToString());

            return sb.ToString();
        }

        //結果文字列取得
        //演算Parameters
        public string GetParameter(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("----Parameters----");
            sb.AppendLine("DefaultParameterCalculateCount:" + report.Parameter.DefaultParameterCalculateCount);
            sb.AppendLine("MaxIntensity:" + report.Parameter.MaxIntensity);
            sb.AppendLine("ThreshRatio:" + report.Parameter.ThresholdRatio);
            sb.AppendLine("WarningCameraOfBadPixelCount:" + report.Parameter.WarningCameraOfBadPixelCount);

            return sb.ToString();
        }

        //結果文字列取得
        //演算結果
        public string GetResult(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("----Result Info----");
            sb.AppendLine("Image size:" + report.Width + " * " + report.Height);
            // The "#.000" format drops the leading zero: 0.5 prints as .500, 0 prints as .000 and
            // 12.3456 prints as 12.346.
            sb.AppendLine("Average:" + report.Average.ToString("#.000"));
            sb.AppendLine("SD:" + report.SD.ToString("#.000"));
            sb.AppendLine("MinThreshold:" + report.MinThreshold.ToString("#.000"));
            sb.AppendLine("MaxThreshold:" + report.MaxThreshold.ToString("#.000"));
            sb.AppendLine("UseImageCount:" + report.UseImageCount);
            sb.AppendLine();
            // Three blocks follow (all, static, dynamic), and each gives its bad-pixel total
            // followed by its under-limit, over-limit and combination counts.
            sb.AppendLine("AllBadPixelStatistics:" + report.AllBadPixelStatistics.BadPixelCount + " [pixel]");
            sb.AppendLine("  LimitUnderCount:" + report.AllBadPixelStatistics.LimitUnderCount + " [pixel]");
            sb.AppendLine("  LimitOverCount:" + report.AllBadPixelStatistics.LimitOverCount + " [pixel]");
            sb.AppendLine("  CombinationCount:" + report.AllBadPixelStatistics.CombinationCount + " [pixel]");
            sb.AppendLine();
            sb.AppendLine("StaticPixelStatistics:" + report.StaticPixelStatistics.BadPixelCount + " [pixel]");
            sb.AppendLine("  LimitUnderCount:" + report.StaticPixelStatistics.LimitUnderCount + " [pixel]");
            sb.AppendLine("  LimitOverCount:" + report.StaticPixelStatistics.LimitOverCount + " [pixel]");
            sb.AppendLine("  CombinationCount:" + report.StaticPixelStatistics.CombinationCount + " [pixel]");
            sb.AppendLine();
            sb.AppendLine("DynamicPixelStatistics:" + report.DynamicPixelStatistics.BadPixelCount + " [pixel]");
            sb.AppendLine("  LimitUnderCount:" + report.DynamicPixelStatistics.LimitUnderCount + " [pixel]");
            sb.AppendLine("  LimitOverCount:" + report.DynamicPixelStatistics.LimitOverCount + " [pixel]");
            sb.AppendLine("  CombinationCount:" + report.DynamicPixelStatistics.CombinationCount + " [pixel]");

            return sb.ToString();
        }

        public string GetStanderdCalcResult(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("----Default Parameter Calculate Result----");

            // Writes one line per entry in the order StanderdImageList holds them, unsorted,
            // unlike the bad-pixel and file listings.
            foreach (var image in report.StanderdImageList)
            {
                sb.AppendLine(image.FileName + ", Ave:" + image.Average.ToString("#.000") +
                ", SD:" + image.Sd.ToString("#.000"));
            }

            return sb.ToString();
        }
        //結果文字列取得
        //不良画素リスト(概要)
        public string GetBadPixelStatistics(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("----Bad Pixel Info----");

            // With no bad pixels only the section heading is written, and the column header line
            // is left out as well.
            if (report.BadPixelInfo.Count > 0)
            {
                sb.AppendLine("X, Y, Type, BadIntensityAverage, IsAllBadIntensity, BadCount, LimitUnderCount, LimitOverCount");

                // Rows come out in the same order as the detail table in GetBadPixelDetaile,
                // because both use sortFunc.
                foreach (var pix in sortFunc(report.BadPixelInfo))
                {
                    sb.Append(pix.X + ", ");
                    sb.Append(pix.Y + ", ");
                    sb.Append(pix.ErrorType + ", ");
                    sb.Append(pix.BadIntensityAverage.ToString("#.000") + ", ");
                    sb.Append(pix.AllBadIntensity + ", ");
                    sb.Append(pix.BadIntensityCount + ", ");
                    sb.Append(pix.LimitUnderCount + ", ");
                    sb.AppendLine(pix.LimitOverCount.ToString());
                }
            }

            return sb.ToString();
        }
        //結果文字列取得
        //不良画素詳細リスト
        public string GetBadPixelDetaile(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("----Bad Pixel Detaile----");
            //ワーニング対象機体の不良画素ありの場合
            if (report.BadPixelInfo.Count > 0)
            {
                sb.Append("X, Y, Type");
                // Column headings use FileInfo.Name only, so two images with the same file name in
                // different folders get identical headings.
                var sortImages = sortFileFunc(report.UseImageList);
                for (int i = 0; i < sortImages.Count; i++)
                {
                    sb.Append(", " + sortImages[i].Name);
                }
                sb.AppendLine();

                foreach (var pix in sortFunc(report.BadPixelInfo))
                {
                    sb.Append(pix.X + ", ");
                    sb.Append(pix.Y + ", ");
                    sb.Append(pix.ErrorType);

                    for (int i = 0; i < sortImages.Count; i++)
                    {
                        // IntensityDic is keyed by position in the unsorted UseImageList, so each
                        // sorted column is mapped back to that position; with UseImageList [b, a],
                        // sorted column 0 is a, whose key is 1.
                        var useImageIndex = report.UseImageList.IndexOf(sortImages[i]);
                        sb.Append(", ");
                        // The separator is written even when the pixel has no value for this
                        // image, which leaves an empty cell so later columns stay aligned.
                        if (pix.IntensityDic.ContainsKey(useImageIndex))
                            sb.Append(pix.IntensityDic[useImageIndex]);
                    }
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        //結果文字列取得
        //使用ファイル名リスト
        public string GetUseFileName(DarkImageReport report)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("----All FileName----");

            foreach (var file in sortFileFunc(report.UseImageList))
            {
                sb.AppendLine(file.FullName);
            }

            return sb.ToString();
        }

        //レポートファイルの作成（成功・失敗）
        public bool WriteReportFile(string reportFolder, string fileName, DarkImageReport report)
        {
            // Starts as true, so a null report, for which nothing is written, also returns true.
            bool ret = true;
            try
            {
                if (report != null)
                {
                    //フォルダが無ければ作成
                    if (!Directory.Exists(reportFolder))
                    {
                        Directory.CreateDirectory(reportFolder);
                    }
                    // Because append is false, an existing file with this name is overwritten, and
                    // Encoding.UTF8 writes a byte order mark first.
                    using (StreamWriter sw = new StreamWriter(reportFolder + Path.DirectorySeparatorChar + fileName, false, Encoding.UTF8))
                    {
                        DarkImageReporter reporter = new DarkImageReporter();
                        var resultText = reporter.CreateReportText(report);
                        sw.Write(resultText);
                        sw.Close();
                        sw.Dispose();
                    }
                }
            }
            catch
            {
                // Any failure, from creating the folder through formatting to writing, is
                // swallowed, and the caller gets only false with no message.
                ret = false;
            }

            return ret;
        }
    }
}
