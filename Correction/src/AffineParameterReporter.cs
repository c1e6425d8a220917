/*
 * Turns an AffineParameterReport into a plain-text report and can write it to a file.
 * CreateReportText joins five sections: a header with timing and the fitted a–f values, the
 * parameter set, aggregate statistics, per-image statistics, and the file names used. Each section
 * is built by its own method in its own StringBuilder and returned as a finished string.
 * WriteReportFile creates the folder when needed and writes that text as UTF-8, replacing any
 * existing file of the same name.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;

namespace Correction
{
    public class AffineParameterReporter
    {
        /// <summary>
        /// Builds the full text in a fixed section order. Each section method returns a finished
        /// string, so an exception inside one section drops that whole section. The empty catch
        /// then ends the sequence, and the text built so far (earlier sections plus their
        /// separators) is returned as a partial report instead of an error.
        /// </summary>
        public string CreateReportText(AffineParameterReport report)
        {
            StringBuilder result = new StringBuilder();

            try
            {
                result.Append(this.GetHeadder(report));
                // Every section already ends in a newline, so these two AppendLine calls leave two
                // empty lines between sections.
                result.AppendLine();
                result.AppendLine();
                result.Append(this.GetParameter(report));
                result.AppendLine();
                result.AppendLine();
                result.Append(this.GetResult(report));
                result.AppendLine();
                result.AppendLine();
                result.Append(this.GetImageResult(report));
                result.AppendLine();
                result.AppendLine();
                result.Append(this.GetUseFileName(report));
            }
            catch
            {

            }
            finally
            {

            }

            return result.ToString();
        }

        public string GetHeadder(AffineParameterReport report)
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine("=== Affine Parameter Statistics Output ===");
            result.AppendLine("Begin - End   = " + report.AnalysisBeginTime.ToString("yyyy/MM/dd HH:mm:ss") + " - " + report.AnalysisEndTime.ToString("yyyy/MM/dd HH:mm:ss"));
            // The span prints as total seconds with three decimals, so a 2.5-second run shows
            // "2.500 sec". An end time before the begin time gives a negative value.
            result.AppendLine("Analysis time = " + (report.AnalysisEndTime - report.AnalysisBeginTime).TotalSeconds.ToString("F3") + " sec");
            result.AppendLine();

            // The a–f block appears only when a fitted matrix exists. a, b and c are the first row
            // (x' = a·x + b·y + c) and d, e and f are the second, matching how
            // ImageAffineConvertor.Convert applies a matrix to a point.
            if (report.AffineParameter != null)
            {
                result.AppendLine("----Result----");
                // These use default double formatting, so they keep full precision instead of the
                // 0.000 format used by the statistics sections.
                result.AppendLine("a =" + report.AffineParameter[0, 0]);
                result.AppendLine("b =" + report.AffineParameter[0, 1]);
                result.AppendLine("c =" + report.AffineParameter[0, 2]);
                result.AppendLine("d =" + report.AffineParameter[1, 0]);
                result.AppendLine("e =" + report.AffineParameter[1, 1]);
                result.AppendLine("f =" + report.AffineParameter[1, 2]);
            }

            // This check is independent of the result block, so a header can show both blocks,
            // either one or neither.
            if (report.Exception != null)
            {
                result.AppendLine("----Exception----");
                result.AppendLine(report.Exception.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Lists the run settings with default ToString formatting. report.Parameter is
        /// dereferenced directly here and in GetUseFileName, so it must be non-null or
        /// CreateReportText stops at this section.
        /// </summary>
        public string GetParameter(AffineParameterReport report)
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine("----Parameters----");
            result.AppendLine("Work folder            = " + report.Parameter.WorkFolder);
            result.AppendLine("File prefix            = " + report.Parameter.FilePrefix);
            result.AppendLine("Algorithm              = " + report.Parameter.Algorithm);
            result.AppendLine("ThresholdMode          = " + report.Parameter.ThresholdMode);
            result.AppendLine("MorphologyPixel        = " + report.Parameter.MorphologyPixel);
            result.AppendLine("SelectAreaSigma        = " + report.Parameter.SelectAreaSigma);
            result.AppendLine("PairDistancePixel      = " + report.Parameter.PairDistancePixel);
            result.AppendLine("ShadingDivValue        = " + report.Parameter.ShadingDivValue);
            result.AppendLine("MaxIntensity           = " + report.Parameter.MaxIntensity);
            result.AppendLine("AreaThresholdMaxLoop   = " + report.Parameter.AreaThresholdMaxLoop);
            result.AppendLine("AreaThresholdEndRatio  = " + report.Parameter.AreaThresholdEndRatio);
            result.AppendLine("PairAreaMinRatio[Ver2] = " + report.Parameter.PairAreaMinRatio);
            result.AppendLine("PairAreaMaxRatio[Ver2] = " + report.Parameter.PairAreaMaxRatio);

            return result.ToString();
        }

        /// <summary>
        /// Writes block statistics and the area averages and SDs of the based (Main) and target
        /// (Sub) images, all with three decimals. Paired center-difference statistics follow only
        /// when an affine matrix exists. SubAndMainSTA prints under "TargetAndBased" and
        /// MoveAndMainSTA under "CorrectTargetAndBased".
        /// </summary>
        public string GetResult(AffineParameterReport report)
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine("----Result Info----");

            result.AppendLine("BlockStatistics:");
            result.AppendLine("  BlockCountX            = " + report.BlockStatistics.BlockCountX.ToString());
            result.AppendLine("  BlockCountY            = " + report.BlockStatistics.BlockCountY.ToString());
            result.AppendLine("  AverageDifSource       = " + report.BlockStatistics.AverageDifSource.ToString("0.000"));
            result.AppendLine("  AverageDifCorrect      = " + report.BlockStatistics.AverageDifCorrect.ToString("0.000"));
            result.AppendLine("  FillRate               = " + report.BlockStatistics.FillRate.ToString("0.000"));

            result.AppendLine();
            result.AppendLine("BasedImageAreaSD         = " + report.MainImageAreaSD.ToString("0.000"));

            result.AppendLine("TargetImageAreaAverage   = " + report.SubImageAreaAverage.ToString("0.000"));
            result.AppendLine("TargetImageAreaSD        = " + report.SubImageAreaSD.ToString("0.000"));
            result.AppendLine("BasedImageAreaAverage    = " + report.MainImageAreaAverage.ToString("0.000"));
            result.AppendLine("BasedImageAreaSD         = " + report.MainImageAreaSD.ToString("0.000"));
            result.AppendLine("TargetImageAreaAverage   = " + report.SubImageAreaAverage.ToString("0.000"));
            result.AppendLine("TargetImageAreaSD        = " + report.SubImageAreaSD.ToString("0.000"));

            // Min and Max are read without null checks in this block, so they must be set whenever
            // AffineParameter is.
            if (report.AffineParameter != null)
            {
                result.AppendLine();
                result.AppendLine("TargetAndBasedStatistics:");
                result.AppendLine("  Count      = " + report.SubAndMainSTA.Count);
                result.AppendLine("  Average    = " + report.SubAndMainSTA.Average.ToString("0.000"));
                result.AppendLine("  SD         = " + report.SubAndMainSTA.SD.ToString("0.000"));
                result.AppendLine("  Center Dif");
                // Each extreme prints its Dif followed by its Point1 coordinates, for example "Min
                // = 0.125 (x:10.000, y:20.500)".
                result.AppendLine("    Min      = " + report.SubAndMainSTA.Min.Dif.ToString("0.000") + " (x:" + report.SubAndMainSTA.Min.Point1X.ToString("0.000") + ", y:" + report.SubAndMainSTA.Min.Point1Y.ToString("0.000") + ")");
                result.AppendLine("    Max      = " + report.SubAndMainSTA.Max.Dif.ToString("0.000") + " (x:" + report.SubAndMainSTA.Max.Point1X.ToString("0.000") + ", y:" + report.SubAndMainSTA.Max.Point1Y.ToString("0.000") + ")");

                result.AppendLine();
                result.AppendLine("CorrectTargetAndBasedStatistics:");
                result.AppendLine("  Count      = " + report.MoveAndMainSTA.Count);
                result.AppendLine("  Average    = " + report.MoveAndMainSTA.Average.ToString("0.000"));
                result.AppendLine("  SD         = " + report.MoveAndMainSTA.SD.ToString("0.000"));
                result.AppendLine("  Center Dif");
                result.AppendLine("    Min      = " + report.MoveAndMainSTA.Min.Dif.ToString("0.000") + " (x:" + report.MoveAndMainSTA.Min.Point1X.ToString("0.000") + ", y:" + report.MoveAndMainSTA.Min.Point1Y.ToString("0.000") + ")");
                result.AppendLine("    Max      = " + report.MoveAndMainSTA.Max.Dif.ToString("0.000") + " (x:" + report.MoveAndMainSTA.Max.Point1X.ToString("0.000") + ", y:" + report.MoveAndMainSTA.Max.Point1Y.ToString("0.000") + ")");
            }

            return result.ToString();
        }

        /// <summary>
        /// Repeats the paired statistics for each LabelImageSet in list order, numbering the sets
        /// from 1 ("----index1----", "----index2----", ...). Here Min and Max may be null for a
        /// given image. The "Center Dif" heading is written when either extreme exists, and each
        /// extreme line only when its own value exists.
        /// </summary>
        public string GetImageResult(AffineParameterReport report)
        {
            StringBuilder result = new StringBuilder();

            int i = 1;
            result.AppendLine("----Image Result----");
            foreach (LabelImageSet set in report.LabelImageSetList)
            {
                result.AppendLine("----index" + i.ToString() + "----");

                result.AppendLine("TargetAndBasedStatistics:");
                result.AppendLine("  Count      = " + set.SubAndMainSTA.Count);
                result.AppendLine("  Average    = " + set.SubAndMainSTA.Average.ToString("0.000"));
                result.AppendLine("  SD         = " + set.SubAndMainSTA.SD.ToString("0.000"));
                if (set.SubAndMainSTA.Min != null || set.SubAndMainSTA.Max != null)
                {
                    result.AppendLine("  Center Dif");
                    if (set.SubAndMainSTA.Min != null)
                    {
                        result.AppendLine("    Min      = " + set.SubAndMainSTA.Min.Dif.ToString("0.000") + " (x:" + set.SubAndMainSTA.Min.Point1X.ToString("0.000") + ", y:" + set.SubAndMainSTA.Min.Point1Y.ToString("0.000") + ")");
                    }
                    if (set.SubAndMainSTA.Max != null)
                    {
                        result.AppendLine("    Max      = " + set.SubAndMainSTA.Max.Dif.ToString("0.000") + " (x:" + set.SubAndMainSTA.Max.Point1X.ToString("0.000") + ", y:" + set.SubAndMainSTA.Max.Point1Y.ToString("0.000") + ")");
                    }
                }

                result.AppendLine();
                result.AppendLine("CorrectTargetAndBasedStatistics:");
                result.AppendLine("  Count      = " + set.MoveAndMainSTA.Count);
                result.AppendLine("  Average    = " + set.MoveAndMainSTA.Average.ToString("0.000"));
                result.AppendLine("  SD         = " + set.MoveAndMainSTA.SD.ToString("0.000"));
                if (set.SubAndMainSTA.Min != null || set.SubAndMainSTA.Max != null)
                {
                    result.AppendLine("  Center Dif");
                    if (set.MoveAndMainSTA.Min != null)
                    {
                        result.AppendLine("    Min      = " + set.MoveAndMainSTA.Min.Dif.ToString("0.000") + " (x:" + set.MoveAndMainSTA.Min.Point1X.ToString("0.000") + ", y:" + set.MoveAndMainSTA.Min.Point1Y.ToString("0.000") + ")");
                    }
                    if (set.MoveAndMainSTA.Max != null)
                    {
                        result.AppendLine("    Max      = " + set.MoveAndMainSTA.Max.Dif.ToString("0.000") + " (x:" + set.MoveAndMainSTA.Max.Point1X.ToString("0.000") + ", y:" + set.MoveAndMainSTA.Max.Point1Y.ToString("0.000") + ")");
                    }
                }

                i++;
            }

            return result.ToString();
        }

        /// <summary>
        /// Lists the dark and shading correction files, then the based and target image paths side
        /// by side.
        /// </summary>
        public string GetUseFileName(AffineParameterReport report)
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine("----Correction FileName----");
            result.AppendLine("BasedImageDarkPath     = " + report.Parameter.MainImageDarkPath);
            result.AppendLine("BasedImageShadingPath  = " + report.Parameter.MainImageShadingPath);
            result.AppendLine("TargetImageDarkPath    = " + report.Parameter.SubImageDarkPath);
            result.AppendLine("TargetImageShadingPath = " + report.Parameter.SubImageShadingPath);

            result.AppendLine();
            result.AppendLine("----Image File Name  (Based, Target) ----");
            // Rows run to the length of the longer list, and the missing side is left blank. With
            // 3 based paths and 2 target paths, the third row is the third based path followed by
            // ", ". Null entries also print as empty, but the ", " separator is always written.
            int maxCount = Math.Max(report.Parameter.MainImagePathList.Count, report.Parameter.SubImagePathList.Count);
            for (int i = 0; i < maxCount; i++)
            {
                if (report.Parameter.MainImagePathList.Count > i)
                {
                    if (report.Parameter.MainImagePathList[i] != null)
                    {
                        result.Append(report.Parameter.MainImagePathList[i]);
                    }
                }

                result.Append(", ");

                if (report.Parameter.SubImagePathList.Count > i)
                {
                    if (report.Parameter.SubImagePathList[i] != null)
                    {
                        result.Append(report.Parameter.SubImagePathList[i]);
                    }
                }

                result.AppendLine();
            }

            return result.ToString();
        }

        /// <summary>
        /// Writes the report to reportFolder joined with fileName. It returns false only when the
        /// write inside the try throws. A null report writes nothing and returns true. Folder
        /// creation and opening the file sit outside the try, so their exceptions reach the caller
        /// instead of producing false.
        /// </summary>
        public bool WriteReportFile(string reportFolder, string fileName, AffineParameterReport report)
        {
            bool result = true;
            
            if (report == null)
            {
                return result;
            }

            // CreateDirectory also creates any missing parent folders.
            if (Directory.Exists(reportFolder) == false)
            {
                Directory.CreateDirectory(reportFolder);
            }

            // Passing false for append replaces an existing file. Encoding.UTF8 makes the
            // StreamWriter write a byte-order mark first.
            using (StreamWriter sw = new StreamWriter(reportFolder + System.IO.Path.DirectorySeparatorChar + fileName, false, Encoding.UTF8))
            {
                try
                {
                    // CreateReportText catches its own exceptions, so this catch is reached
                    // through failures of sw.Write.
                    string mes = this.CreateReportText(report);
                    sw.Write(mes);
                }
                catch
                {
                    result = false;
                }
                finally
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
            
            return result;
        }
    }
}
