/*
 * Measures and reports image shading. It compares the mean brightness of four corner blocks with a
 * center block, and the pixels outside a centered rectangle with those inside. It also computes
 * the masked mean and sample SD, the centroid of the brightest pixels, and the RMS of relative
 * residuals between a true image and a rescaled measured image, with a 50-pixel mosaic of those
 * residuals. Two report builders turn Gaussian and spline result objects into fixed-layout text,
 * and the display helpers return the block rectangles and render a bitmap with a color gauge under
 * it. The CalcShading methods and GetShadingRect compute the block geometry the same way, so drawn
 * rectangles match the summed pixels and list order matches blockIntensity indexes. The class
 * keeps no state, pixels are indexed [y, x], and most calculation methods catch exceptions and
 * return -1 with empty or null outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Correction
{
    /// <summary>
    /// Holds no fields, so one instance can serve any sequence of calls, and every result depends
    /// only on the arguments passed in.
    /// </summary>
    public class ShadingRepoter
    {
        #region 0. Gaussian
        /// <summary>
        /// shading情報をstringにして取得
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public string GetShadingEvaluationStatisticsReport_Gaussian(ShadingOutput output)
        {
            // Builds the report top to bottom in a fixed order: header with times and input files,
            // an optional error block, the parameters, the fitted model values, then the shading
            // ratios before and after correction.
            ShadingCalcParameter parameter = output.Parameter;
            StringBuilder report = new StringBuilder();

            report.AppendLine("=== Shading Evaluation Statistics Output ===");
            // Both times use the same 24-hour pattern; the date separator and digits follow the
            // current culture because no format provider is passed.
            report.AppendLine("Begin - End   = " + output.AnalysisBeginTime.ToString("yyyy/MM/dd HH:mm:ss")
                                      + " - " + output.AnalysisEndTime.ToString("yyyy/MM/dd HH:mm:ss"));
            // Elapsed time is End minus Begin in seconds with three decimals, e.g. a run from
            // 12:00:00.000 to 12:00:02.500 prints 2.500; an End earlier than Begin prints a
            // negative number.
            report.AppendLine("Analysis time = " + (output.AnalysisEndTime - output.AnalysisBeginTime).TotalSeconds.ToString("F3") + " sec");
            report.AppendLine("Light file    = " + parameter.LightFilePath);
            report.Append("Dark file     = ");
            // A null dark path prints None, while an empty string prints as nothing after the
            // equals sign.
            report.AppendLine(parameter.DarkFilePath != null ? parameter.DarkFilePath : "None");
            report.AppendLine();

            // The error block appears only when Error is neither null nor empty, so a successful
            // run has no error heading at all.
            if (output.Error != null && output.Error != "")
            {
                report.AppendLine("=== Error ===");
                report.AppendLine(output.Error);
                report.AppendLine();
            }

            report.AppendLine("=== Parameters ===");
            report.AppendLine("DoBinarize                        = " + parameter.DoBinarize);
            report.AppendLine("Ignore margin in X direction      = " + parameter.EdgeSkipX);
            report.AppendLine("Ignore margin in Y direction      = " + parameter.EdgeSkipY);
            report.AppendLine("Number of erosions for beads area = " + parameter.NumberOfErosions);
            report.AppendLine("Beads threshold upper bound       = " + parameter.ThreshLimit);
            report.AppendLine("Max fitting loop = " + parameter.MaxFittingLoop);
            report.AppendLine();
            // These four values come from the run's results rather than from the parameter object.
            report.AppendLine("Min threhold = " + output.MinThrehold);
            report.AppendLine("Max threhold = " + output.MaxThrehold);
            report.AppendLine("Beads area   = " + output.UseArea + " pixel");
            report.AppendLine("Fitting loop = " + output.FittingLoopCount);
            report.AppendLine();
            report.AppendLine("=== Best-fit Model Parameters ===");
            report.AppendLine("Norm    = " + output.Normalize);
            report.AppendLine("SigmaX  = " + output.SigmaX);
            report.AppendLine("SigmaY  = " + output.SigmaY);
            report.AppendLine("X0      = " + output.X0);
            report.AppendLine("Y0      = " + output.Y0);
            report.AppendLine("===");
            // The ratio is printed once as a fraction and once multiplied by 100, e.g. an RMS of
            // 0.0234 gives 0.023 ... 2.3 %.
            report.AppendLine("RMS of (Residual/Model) within the calculated area = "
                        + output.RMS.ToString("F3") + " ... " + (100 * output.RMS).ToString("F1") + " %.");

            report.AppendLine("===");
            // Shading 0.756 prints as 0.756 = 75.6 %.; this block joins fraction and percent with
            // an equals sign, while the corrected block below puts the percent in parentheses.
            report.AppendLine("Shading : Average(corner block) / Image Center   "
                        + output.Shading.ToString("F3") + " = " + (100 * output.Shading).ToString("F1") + " %.");
            report.AppendLine("Shading : Average(corner block) / Shading Center "
                        + output.ShadingSC.ToString("F3") + " = " + (100 * output.ShadingSC).ToString("F1") + " %.");
            report.AppendLine("Shading : Minimum(corner block) / Shading Center "
                        + output.ShadingMin.ToString("F3") + " = " + (100 * output.ShadingMin).ToString("F1") + " %.");

            report.AppendLine();
            report.AppendLine();
            report.AppendLine("=== Correct Image Result ===");

            // Same three ratios, taken from the corrected-image fields of the output object, so
            // before and after values can be compared line by line.
            report.AppendLine("Shading : Average(corner block) / Image Center     = "
                        + output.CorrectedShading.ToString("F3") + " ( " + (100 * output.CorrectedShading).ToString("F1") + " % )");
            report.AppendLine("Shading : Average(corner block) / Shading Center   = "
                        + output.CorrectedShadingSC.ToString("F3") + " ( " + (100 * output.CorrectedShadingSC).ToString("F1") + " % )");
            report.AppendLine("Shading : Minimum(corner block) / Shading Center   = "
                        + output.CorrectedShadingMin.ToString("F3") + " ( " + (100 * output.CorrectedShadingMin).ToString("F1") + " % )");

            report.AppendLine();
            report.AppendLine();

            return report.ToString();
        }
        #endregion

        #region 1. Spline
        /// <summary>
        /// shading情報をstringにして取得
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public string GetShadingEvaluationStatisticsReport_Spline(ShadingOutput_Spline output)
        {
            // Uses the Gaussian report's header and error layout, adds output folder and prefix,
            // and then prints results before parameters, the reverse of the Gaussian report.
            ShadingCalcParameter_Spline parameter = output.Parameter;
            StringBuilder report = new StringBuilder();

            report.AppendLine("=== Shading Evaluation Statistics Output ===");
            report.AppendLine("Begin - End   = " + output.AnalysisBeginTime.ToString("yyyy/MM/dd HH:mm:ss")
                                      + " - " + output.AnalysisEndTime.ToString("yyyy/MM/dd HH:mm:ss"));
            report.AppendLine("Analysis time = " + (output.AnalysisEndTime - output.AnalysisBeginTime).TotalSeconds.ToString("F3") + " sec");
            report.AppendLine("Light file    = " + parameter.LightFilePath);
            report.Append("Dark file     = ");
            report.AppendLine(parameter.DarkFilePath != null ? parameter.DarkFilePath : "None");
            // String concatenation turns a null OutputFolder or FilePrefix into an empty value
            // rather than failing.
            report.AppendLine("OutputFolder  = " + parameter.OutputFolder);
            report.AppendLine("FilePrefix    = " + parameter.FilePrefix);
            report.AppendLine();

            if (output.Error != null && output.Error != "")
            {
                report.AppendLine("=== Error ===");
                report.AppendLine(output.Error);
                report.AppendLine();
            }

            // This blank line is written whether or not the error block was, so the result heading
            // always follows at least one empty line.
            report.AppendLine();
            report.AppendLine("=== Shading Result ===");
            report.AppendLine("ShadingCenterX             = " + output.ShadingCenterX.ToString("F3"));
            report.AppendLine("ShadingCenterY             = " + output.ShadingCenterY.ToString("F3"));
            // The offsets are read from the output object as shading center minus image center;
            // this method only formats them.
            report.AppendLine("CenterX (Shading  - Image) = " + output.Shading_ImageCenterDifX.ToString("F3"));
            report.AppendLine("CenterY (Shading  - Image) = " + output.Shading_ImageCenterDifY.ToString("F3"));
            report.AppendLine();

            report.AppendLine("Shading : Average(corner block) / Image Center     = " + output.Shading.ToString("F3") + " ( " + (100 * output.Shading).ToString("F1") + " % )");
            report.AppendLine("Shading : Average(corner block) / Shading Center   = " + output.ShadingSC.ToString("F3") + " ( " + (100 * output.ShadingSC).ToString("F1") + " % )");
            report.AppendLine("Shading : Minimum(corner block) / Shading Center   = " + output.ShadingMin.ToString("F3") + " ( " + (100 * output.ShadingMin).ToString("F1") + " % )");
            report.AppendLine("RMS of (Residual/Model) within the calculated area = " + output.RMS.ToString("F3") + " ... " + (100 * output.RMS).ToString("F1") + " %.");
            report.AppendLine();
            report.AppendLine();

            report.AppendLine("=== Correct Image Result ===");
            report.AppendLine("Shading : Average(corner block) / Image Center     = "
                        + output.CorrectedShading.ToString("F3") + " ( " + (100 * output.CorrectedShading).ToString("F1") + " % )");
            report.AppendLine("Shading : Average(corner block) / Shading Center   = "
                        + output.CorrectedShadingSC.ToString("F3") + " ( " + (100 * output.CorrectedShadingSC).ToString("F1") + " % )");
            report.AppendLine("Shading : Minimum(corner block) / Shading Center   = "
                        + output.CorrectedShadingMin.ToString("F3") + " ( " + (100 * output.CorrectedShadingMin).ToString("F1") + " % )");
            // Average and SD are joined with a space and comma, e.g. 1234.500 ,56.780.
            report.AppendLine("Re calculate shading Ave Intensity, SD             = "
                        + output.CorrectedImageShadingAveIntensity.ToString("F3") + " ," + output.CorrectedImageShadingSD.ToString("F3"));
            report.AppendLine("Correct : Average(corner block) / Image Center     = "
                        + output.CorrectedImageCalcShading.ToString("F3") + " ( " + (100 * output.CorrectedImageCalcShading).ToString("F1") + " % )");
            report.AppendLine();
            report.AppendLine();

            report.AppendLine("=== Binaryze Info ===");
            report.AppendLine("Beads Area = " + output.BeadsAreaCount + " pixel");
            // Divides the beads pixel total by the area of one object to estimate a count, and a
            // zero ObjectArea_pix yields 0 instead of Infinity or NaN; e.g. 5000 pixels / 250
            // gives 20.000.
            double beadsCount = output.ObjectArea_pix == 0 ? 0 : output.BeadsAreaCount / (double)output.ObjectArea_pix;
            report.AppendLine("Beads Count= " + beadsCount.ToString("F3"));
            report.AppendLine("Valid Area = " + output.ValidAreaCount + " pixel");
            report.AppendLine();
            report.AppendLine();

            report.AppendLine("=== Parameters ===");
            // DoBinarize also decides below which stage values are listed.
            report.AppendLine("DoBinarize                  = " + parameter.DoBinarize.ToString());
            report.AppendLine("Magnification               = " + parameter.Magnification.ToString());
            report.AppendLine("CameraPixel_um              = " + parameter.CameraPixel_um.ToString("F3"));
            report.AppendLine("BeadsDiameter_um            = " + parameter.BeadsDiameter_um.ToString("F3"));
            report.AppendLine("SplineRatio                 = " + parameter.SplineRatio.ToString("F5"));
            report.AppendLine("MorphologyPixel             = " + parameter.MorphologyPixel.ToString());
            report.AppendLine("LPFFrequency                = " + parameter.LPFFrequency.ToString("F5"));
            report.AppendLine();
            report.AppendLine("=== Parameters (use debug) ===");
            report.AppendLine("MaskRatio_Stage0                 = " + parameter.MaskRatio_Stage0.ToString("F5"));
            report.AppendLine("DefaultFillingRate_Stage0        = " + parameter.DefaultFillingRate_Stage0.ToString("F5"));
            report.AppendLine("CalcFillingRate_Stage0           = " + parameter.CalcFillingRate_Stage0.ToString());
            report.AppendLine("FillingRateMinAreaRatio_Stage0   = " + parameter.FillingRateMinAreaRatio_Stage0.ToString("F5"));
            report.AppendLine("MaskRatio_Stage1                 = " + parameter.MaskRatio_Stage1.ToString("F5"));
            report.AppendLine("SkipMinValue_Stage1              = " + parameter.SkipMinValue_Stage1.ToString("F5"));
            report.AppendLine("LoopMaskMag_Stage1               = " + parameter.LoopMaskMag_Stage1.ToString("F5"));
            report.AppendLine("MaskRatio_Stage2                 = " + parameter.MaskRatio_Stage2.ToString("F5"));
            report.AppendLine("SkipMinValue_Stage2              = " + parameter.SkipMinValue_Stage2.ToString("F5"));
            report.AppendLine("LoopMaskMag_Stage2               = " + parameter.LoopMaskMag_Stage2.ToString("F5"));
            report.AppendLine("NearyTopRatio_Stage2             = " + parameter.NearyTopRatio_Stage2.ToString("F5"));
            report.AppendLine("MaskRatio_Stage3                 = " + parameter.MaskRatio_Stage3.ToString("F5"));
            report.AppendLine("SkipMinValue_Stage3              = " + parameter.SkipMinValue_Stage3.ToString("F5"));
            report.AppendLine("LoopMaskMag_Stage3               = " + parameter.LoopMaskMag_Stage3.ToString("F5"));
            report.AppendLine("AutoYSplineNormalize_Stage3      = " + parameter.AutoYSplineNormalize_Stage3);
            report.AppendLine("ShadingMargin                    = " + parameter.ShadingMargin.ToString("F5"));
            report.AppendLine();

            report.AppendLine("=== Inner Parameters ===");
            // The same ObjectArea_pix value is used as the divisor for the beads count above.
            report.AppendLine("ObjectArea_pix               = " + output.ObjectArea_pix.ToString("F3"));
            report.AppendLine("ObjectFillingRate            = " + output.ObjectFillingRate.ToString("F3"));

            // Stage 0 to 2 inner values are printed only when binarization was on; stage 3 values
            // after this block are printed in every case.
            if (parameter.DoBinarize)
            {
                report.AppendLine("SplineStepX_Stage0           = " + output.SplineStepX_Stage0.ToString());
                report.AppendLine("SplineStepY_Stage0           = " + output.SplineStepY_Stage0.ToString());
                report.AppendLine("StartMaskSizeX_Stage0        = " + output.StartMaskSizeX_Stage0.ToString());
                report.AppendLine("StartMaskSizeY_Stage0        = " + output.StartMaskSizeY_Stage0.ToString());
                report.AppendLine("GaussianSigma_Stage0         = " + output.GaussianSigma_Stage0.ToString());
                report.AppendLine("SplineStepX_Stage1           = " + output.SplineStepX_Stage1.ToString());
                report.AppendLine("SplineStepY_Stage1           = " + output.SplineStepY_Stage1.ToString());
                report.AppendLine("StartMaskSizeX_Stage1        = " + output.StartMaskSizeX_Stage1.ToString());
                report.AppendLine("StartMaskSizeY_Stage1        = " + output.StartMaskSizeY_Stage1.ToString());
                report.AppendLine("SplineStepX_Stage2           = " + output.SplineStepX_Stage2.ToString());
                report.AppendLine("SplineStepY_Stage2           = " + output.SplineStepY_Stage2.ToString());
                report.AppendLine("StartMaskSizeX_Stage2        = " + output.StartMaskSizeX_Stage2.ToString());
                report.AppendLine("StartMaskSizeY_Stage2        = " + output.StartMaskSizeY_Stage2.ToString());
            }
            report.AppendLine("SplineStepX_Stage3           = " + output.SplineStepX_Stage3.ToString());
            report.AppendLine("SplineStepY_Stage3           = " + output.SplineStepY_Stage3.ToString());
            report.AppendLine("StartMaskSizeX_Stage3        = " + output.StartMaskSizeX_Stage3.ToString());
            report.AppendLine("StartMaskSizeY_Stage3        = " + output.StartMaskSizeY_Stage3.ToString());
            report.AppendLine("GaussianSigma_Stage3         = " + output.GaussianSigma_Stage3.ToString());
            report.AppendLine("IsYSplineNormalize_Stage3    = " + output.IsYSplineNormalize_Stage3.ToString());
            // The normalize value line appears only when the flag is true, so readers must not
            // expect it otherwise.
            if (output.IsYSplineNormalize_Stage3)
            {
                report.AppendLine("YSplineNormalizeValue_Stage3 = " + output.YSplineNormalizeValue_Stage3.ToString());
            }
            report.AppendLine();

            return report.ToString();
        }
        #endregion

        #region 2. 計算用
        /// <summary>
        /// Shadingの計算をする
        /// 周囲4角ｘ画像中心の輝度を使用する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="mask">計算に使用する配列</param>
        /// <param name="margin">幅・高さの比率</param>
        /// <param name="blockIntensity">ブロック毎の輝度 [0]:中心部, [1]～[4}:4隅</param>
        /// <returns></returns>
        public double CalcShading(ImageData image, bool[,] mask, double margin, out double[] blockIntensity)
        {
            // Compares four corner blocks with a block at the image center using only pixels whose
            // mask is true. It returns the mean of the available corner averages divided by the
            // center average, and fills blockIntensity as [0] center, [1] top-left, [2] top-right,
            // [3] bottom-left, [4] bottom-right. The mask must be at least the image size.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            try
            {
                int[] corrCount = new int[4];
                double[] corrData = new double[4];

                int centerCount = 0;
                double centerData = 0;

                // Each block is margin times the dimension, rounded up, and is inset from the
                // edges by half its own size; e.g. width 1000 and margin 0.1 give sizeX 100 and
                // inset 50, so the left block covers x 50..149 and the right block starts at
                // 1000-50-100 = 850 and covers 850..949.
                int sizeX = (int)Math.Ceiling(width * margin);
                int sizeY = (int)Math.Ceiling(height * margin);
                int heyokoSkipX = sizeX / 2;
                int tateSkipY = sizeY / 2;
                int rightStartX = width - heyokoSkipX - sizeX;
                int bottomStartY = height - tateSkipY - sizeY;

                // The center block is placed around the middle pixel, (width-1)/2 rounded half
                // away from zero, minus half a block; width 1000 gives 499.5, rounded to 500, so
                // the block starts at 450 and covers 450..549.
                int centerStartX = (int)(Math.Round((width - 1) / 2.0f, MidpointRounding.AwayFromZero) - heyokoSkipX);
                int centerStartY = (int)(Math.Round((height - 1) / 2.0f, MidpointRounding.AwayFromZero) - tateSkipY);

                // One pass walks a sizeY by sizeX offset grid and samples all five blocks at the
                // same offset, so every block has the same shape. There are no bounds checks: with
                // width 1000 a margin of 0.668 gives sizeX 668, inset 334 and a right start of -2,
                // so the index fails and the catch returns -1.
                for (int forY = 0; forY < sizeY; forY++) // 左上の開始を０基点でforY
                {
                    for (int forX = 0; forX < sizeX; forX++) // 左上の開始を０基点でforX
                    {
                        if (mask[tateSkipY + forY, heyokoSkipX + forX]) // 左上
                        {
                            corrData[0] += data[tateSkipY + forY, heyokoSkipX + forX];
                            corrCount[0]++;
                        }
                        if (mask[tateSkipY + forY, rightStartX + forX]) // 右上
                        {
                            corrData[1] += data[tateSkipY + forY, rightStartX + forX];
                            corrCount[1]++;
                        }
                        if (mask[bottomStartY + forY, heyokoSkipX + forX]) // 左下
                        {
                            corrData[2] += data[bottomStartY + forY, heyokoSkipX + forX];
                            corrCount[2]++;
                        }
                        if (mask[bottomStartY + forY, rightStartX + forX]) // 右下
                        {
                            corrData[3] += data[bottomStartY + forY, rightStartX + forX];
                            corrCount[3]++;
                        }

                        if (mask[centerStartY + forY, centerStartX + forX]) // 中心
                        {
                            centerData += data[centerStartY + forY, centerStartX + forX];
                            centerCount++;
                        }
                    }
                }

                List<double> blockAverage = new List<double>();
                blockIntensity = new double[5];

                // A corner with no masked pixels reports 0 in blockIntensity and is left out of
                // the average, so the ratio uses only corners that had data; e.g. corners 80, 90,
                // 70 and one empty average to 80.
                for (int i = 0; i < corrCount.Length; i++)
                {
                    if (corrCount[i] > 0)
                    {
                        double d = corrData[i] / corrCount[i];
                        blockAverage.Add(d);
                        blockIntensity[i + 1] = d;
                    }
                    else
                    {
                        blockIntensity[i + 1] = 0;
                    }
                }
                // If no corner had a masked pixel the list is empty and Average throws, which the
                // catch turns into a -1 result.
                double blockD = blockAverage.Average();

                // Example: a corner mean of 75 and a center mean of 100 return 0.75; a center
                // block without masked pixels throws and ends in the catch.
                if (centerCount > 0)
                {
                    blockIntensity[0] = centerData / centerCount;
                    return blockD / (centerData / centerCount);
                }
                else
                {
                    throw new Exception("No center area.");
                }
            }
            catch
            {
                // Any failure, including index errors from an undersized mask, leaves
                // blockIntensity empty, so callers must check for -1 before reading its elements.
                blockIntensity = new double[0];
                return -1;
            }
        }

        /// <summary>
        /// Shadingの計算をする
        /// 周囲4角ｘ画像中心の輝度を使用する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="margin">幅・高さの比率</param>
        /// <param name="blockIntensity">ブロック毎の輝度 [0]:中心部, [1]～[4}:4隅</param>
        /// <returns></returns>
        public double CalcShading(ImageData image, double margin, out double[] blockIntensity)
        {
            // Uses the same block layout as the masked overload but sums every pixel, so each
            // block average is its sum over the full sizeX*sizeY and all four corners always count
            // equally.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            try
            {
                double[] corrData = new double[4];

                double centerData = 0;

                int sizeX = (int)Math.Ceiling(width * margin);
                int sizeY = (int)Math.Ceiling(height * margin);
                int heyokoSkipX = sizeX / 2;
                int tateSkipY = sizeY / 2;
                int rightStartX = width - heyokoSkipX - sizeX;
                int bottomStartY = height - tateSkipY - sizeY;

                int centerStartX = (int)(Math.Round((width - 1) / 2.0f, MidpointRounding.AwayFromZero) - heyokoSkipX);
                int centerStartY = (int)(Math.Round((height - 1) / 2.0f, MidpointRounding.AwayFromZero) - tateSkipY);

                for (int forY = 0; forY < sizeY; forY++)
                {
                    for (int forX = 0; forX < sizeX; forX++) // 左上の開始を０基点でforX
                    {
                        corrData[0] += data[tateSkipY + forY, heyokoSkipX + forX]; // 左上
                        corrData[1] += data[tateSkipY + forY, rightStartX + forX]; // 右上
                        corrData[2] += data[bottomStartY + forY, heyokoSkipX + forX]; // 左下
                        corrData[3] += data[bottomStartY + forY, rightStartX + forX]; // 右下

                        centerData += data[centerStartY + forY, centerStartX + forX]; // 中心
                    }
                }

                int size = sizeY * sizeX;
                blockIntensity = new double[5];
                blockIntensity[0] = centerData / size;
                blockIntensity[1] = corrData[0] / size;
                blockIntensity[2] = corrData[1] / size;
                blockIntensity[3] = corrData[2] / size;
                blockIntensity[4] = corrData[3] / size;

                // Because the blocks are the same size, averaging the four block means equals
                // dividing the total corner sum by 4*size.
                double blockD = (corrData[0] / size + corrData[1] / size + corrData[2] / size + corrData[3] / size) / 4.0f;

                // Example: corner means 80, 90, 70 and 60 average 75, and with a center mean of
                // 100 the result is 0.75.
                return blockD / (centerData / size);
            }
            catch
            {
                blockIntensity = new double[0];
                return -1;
            }
        }

        /// <summary>
        /// Shadingの計算をする
        /// 周囲4角ｘ画像中心の輝度を使用する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="mask">計算に使用する配列</param>
        /// <param name="margin">幅・高さの比率</param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="blockIntensity">ブロック毎の輝度 [0]:中心部, [1]～[4}:4隅</param>
        /// <param name="minShading"></param>
        /// <returns></returns>
        public double CalcShading_SelectCenter(ImageData image, bool[,] mask, double margin, double centerX, double centerY, out double[] blockIntensity, out double minShading)
        {
            // Works like the masked CalcShading but places the center block around a caller-given
            // point, and also outputs minShading, the smallest positive corner average divided by
            // the center average.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            try
            {
                int[] corrCount = new int[4];
                double[] corrData = new double[4];

                int centerCount = 0;
                double centerData = 0;

                int sizeX = (int)Math.Ceiling(width * margin);
                int sizeY = (int)Math.Ceiling(height * margin);
                int heyokoSkipX = sizeX / 2;
                int tateSkipY = sizeY / 2;
                int rightStartX = width - heyokoSkipX - sizeX;
                int bottomStartY = height - tateSkipY - sizeY;

                // The point is rounded half away from zero and the block starts half a block
                // before it; centerX 980.5 with sizeX 100 gives 981 - 50 = 931, so the block runs
                // past a 1000-wide image.
                int centerStartX = (int)Math.Round(centerX, MidpointRounding.AwayFromZero) - heyokoSkipX;
                int centerStartY = (int)Math.Round(centerY, MidpointRounding.AwayFromZero) - tateSkipY;

                for (int forY = 0; forY < sizeY; forY++) // 左上の開始を０基点でforY
                {
                    for (int forX = 0; forX < sizeX; forX++) // 左上の開始を０基点でforX
                    {
                        if (mask[tateSkipY + forY, heyokoSkipX + forX]) // 左上
                        {
                            corrData[0] += data[tateSkipY + forY, heyokoSkipX + forX];
                            corrCount[0]++;
                        }
                        if (mask[tateSkipY + forY, rightStartX + forX]) // 右上
                        {
                            corrData[1] += data[tateSkipY + forY, rightStartX + forX];
                            corrCount[1]++;
                        }
                        if (mask[bottomStartY + forY, heyokoSkipX + forX]) // 左下
                        {
                            corrData[2] += data[bottomStartY + forY, heyokoSkipX + forX];
                            corrCount[2]++;
                        }
                        if (mask[bottomStartY + forY, rightStartX + forX]) // 右下
                        {
                            corrData[3] += data[bottomStartY + forY, rightStartX + forX];
                            corrCount[3]++;
                        }

                        // Only the center block can leave the image, so only its pixels are
                        // bounds-checked; parts outside are skipped rather than failing, which
                        // lowers centerCount.
                        if (centerStartX + forX >= 0 && centerStartX + forX < width && centerStartY + forY >= 0 && centerStartY + forY < height)
                        {
                            if (mask[centerStartY + forY, centerStartX + forX]) // 中心
                            {
                                centerData += data[centerStartY + forY, centerStartX + forX];
                                centerCount++;
                            }
                        }
                    }
                }

                List<double> blockAverage = new List<double>();
                blockIntensity = new double[5];

                for (int i = 0; i < corrCount.Length; i++)
                {
                    if (corrCount[i] > 0)
                    {
                        double d = corrData[i] / corrCount[i];
                        blockAverage.Add(d);
                        blockIntensity[i + 1] = d;
                    }
                    else
                    {
                        blockIntensity[i + 1] = 0;
                    }
                }
                double blockD = blockAverage.Average();

                if (centerCount > 0)
                {
                    blockIntensity[0] = centerData / centerCount;

                    // minShading is computed from the same blockIntensity, so corners set to 0 for
                    // lack of masked pixels drop out; corners 80, 90, 70 and 60 with center 100
                    // give minShading 0.60, while the return value is 0.75.
                    minShading = CalcShading_Min(blockIntensity);
                    return blockD / (centerData / centerCount);
                }
                else
                {
                    throw new Exception("No center area.");
                }
            }
            catch
            {
                // Both outputs are set to -1 so a failure shows in the return value and in
                // minShading alike.
                blockIntensity = new double[0];
                minShading = -1;
                return -1;
            }
        }

        /// <summary>
        /// Shadingの計算をする
        /// 周囲4角ｘ画像中心の輝度を使用する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="margin">幅・高さの比率</param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="blockIntensity">ブロック毎の輝度 [0]:中心部, [1]～[4}:4隅</param>
        /// <param name="minShading"></param>
        /// <returns></returns>
        public double CalcShading_SelectCenter(ImageData image, double margin, double centerX, double centerY, out double[] blockIntensity, out double minShading)
        {
            // Same as the masked CalcShading_SelectCenter without a mask: corner blocks are
            // averaged over their full size, while the center block averages only the pixels that
            // fall inside the image.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            try
            {
                double[] corrData = new double[4];

                int centerCount = 0;
                double centerData = 0.0;

                int sizeX = (int)Math.Ceiling(width * margin);
                int sizeY = (int)Math.Ceiling(height * margin);
                int heyokoSkipX = sizeX / 2;
                int tateSkipY = sizeY / 2;
                int rightStartX = width - heyokoSkipX - sizeX;
                int bottomStartY = height - tateSkipY - sizeY;

                int centerStartX = (int)Math.Round(centerX, MidpointRounding.AwayFromZero) - heyokoSkipX;
                int centerStartY = (int)Math.Round(centerY, MidpointRounding.AwayFromZero) - tateSkipY;

                for (int forY = 0; forY < sizeY; forY++)
                {
                    for (int forX = 0; forX < sizeX; forX++) // 左上の開始を０基点でforX
                    {
                        corrData[0] += data[tateSkipY + forY, heyokoSkipX + forX]; // 左上
                        corrData[1] += data[tateSkipY + forY, rightStartX + forX]; // 右上
                        corrData[2] += data[bottomStartY + forY, heyokoSkipX + forX]; // 左下
                        corrData[3] += data[bottomStartY + forY, rightStartX + forX]; // 右下

                        if (centerStartX + forX >= 0 && centerStartX + forX < width && centerStartY + forY >= 0 && centerStartY + forY < height)
                        {
                            centerData += data[centerStartY + forY, centerStartX + forX]; // 中心
                            centerCount++;
                        }
                    }
                }

                int size = sizeY * sizeX;
                blockIntensity = new double[5];
                // The center average divides by the in-image count, not the full block size, so a
                // center block partly outside the image still averages its real pixels; e.g. 5000
                // pixels summing to 500000 give 100.
                blockIntensity[0] = centerCount == 0 ? 0 : centerData / centerCount;
                blockIntensity[1] = corrData[0] / size;
                blockIntensity[2] = corrData[1] / size;
                blockIntensity[3] = corrData[2] / size;
                blockIntensity[4] = corrData[3] / size;

                // Here the ratio is built from the blockIntensity entries themselves, so it
                // matches the array returned to the caller.
                double blockD = (blockIntensity[1] + blockIntensity[2] + blockIntensity[3] + blockIntensity[4]) / 4.0f;

                minShading = CalcShading_Min(blockIntensity);
                return blockD / blockIntensity[0];
            }
            catch
            {
                blockIntensity = new double[0];
                minShading = -1;
                return -1;
            }
        }


        /// <summary>
        /// CalcShading_SelectCenter
        /// </summary>
        /// <param name="blockIntensity"></param>
        /// <returns></returns>
        private double CalcShading_Min(double[] blockIntensity)
        {
            if (blockIntensity.Length < 0)
            {
                return -1;
            }

            // Scans indexes 1 to 4 only, so the center at index 0 is never a candidate, and
            // ignores non-positive values, which is how corners without masked pixels drop out.
            double min = double.MaxValue;
            for (int forI = 1; forI < blockIntensity.Length; forI++)
            {
                if (min > blockIntensity[forI] && blockIntensity[forI] > 0)
                {
                    min = blockIntensity[forI];
                }
            }

            // Example: corners 80, 0, 70 and 60 with center 100 skip the 0, find 60 and return
            // 0.60.
            return min / blockIntensity[0];
        }

        /// <summary>
        /// ShadingCalc_ImageModelの計算をする
        /// Rect内とRect外の平均輝度の比を返す
        /// </summary>
        /// <param name="image"></param>
        /// <param name="innerRectMargin">幅・高さの比率</param>
        public double CalcShading_ImageRect(ImageData image, double innerRectMargin)
        {
            // Splits the image into a centered inner rectangle and everything else and returns the
            // outer mean over the inner mean; unlike the block methods it uses every pixel and no
            // mask.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            try
            {
                int count_Out = 0;
                double data_Out = 0;

                int count_In = 0;
                double data_In = 0;

                // The inner rectangle spans innerRectMargin of each dimension, rounded up; xStart
                // is one less than its first column because the test below uses a strict lower
                // bound. Width 1000 and margin 0.5 give innerWidtn 500, xStart 249 and xEnd 749,
                // so columns 250..749 (500 columns) are inside.
                int innerWidtn = (int)Math.Ceiling(width * innerRectMargin);
                int innerHeight = (int)Math.Ceiling(height * innerRectMargin);

                int xStart = ((width - innerWidtn) / 2) - 1;
                int yStart = ((height - innerHeight) / 2) - 1;
                int xEnd = xStart + innerWidtn;
                int yEnd = yStart + innerHeight;

                for (int forY = 0; forY < height; forY++)
                {
                    for (int forX = 0; forX < width; forX++)
                    {
                        if (forX > xStart && forX <= xEnd && forY > yStart && forY <= yEnd)
                        {
                            data_In += data[forY, forX];
                            count_In++;
                        }
                        else
                        {
                            data_Out += data[forY, forX];
                            count_Out++;
                        }
                    }
                }

                if (count_In > 0)
                {
                    // Example: an outer mean of 60 and an inner mean of 100 give 0.6, so a value
                    // below 1 means the border is darker than the middle.
                    return (data_Out / count_Out) / (data_In / count_In);
                }
                else
                {
                    throw new Exception("No center area.");
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 平均輝度とSDを計算する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="mask">計算に使用する配列</param>
        /// <param name="sd"></param>
        /// <returns></returns>
        public double CalcAverageAndSD(ImageData image, bool[,] mask, out double sd)
        {
            // Makes two passes over the masked pixels: the first finds the mean, the second sums
            // squared deviations from it, and the SD uses the sample form with count-1.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            try
            {
                double ave = 0;
                int count = 0;
                for (int forY = 0; forY < height; forY++)
                {
                    for (int forX = 0; forX < width; forX++)
                    {
                        if (mask[forY, forX])
                        {
                            ave += data[forY, forX];
                            count++;
                        }
                    }
                }
                // With no masked pixels the mean is 0 instead of a division by zero.
                ave = count > 0 ? ave / count : 0;

                // With one pixel count-1 would be 0, so SD is 0 for one pixel or none. Example:
                // values 2, 4 and 6 give mean 4, squared deviations summing to 8, 8/2 = 4, SD 2.
                if (count > 1)
                {
                    double sum = 0.0;
                    for (int forY = 0; forY < height; forY++)
                    {
                        for (int forX = 0; forX < width; forX++)
                        {
                            if (mask[forY, forX])
                            {
                                sum += (data[forY, forX] - ave) * (data[forY, forX] - ave);
                            }
                        }
                    }
                    sd = Math.Sqrt(sum / (count - 1));
                }
                else
                {
                    sd = 0.0;
                }

                return ave;
            }
            catch
            {
                // On an exception the mean is -1 and SD 0, so the -1 return is the only failure
                // signal.
                sd = 0.0;
                return -1;
            }
        }

        /// <summary>
        /// 最大輝度値の位置を計算する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void CalcShadingCenter(ImageData image, out double x, out double y)
        {
            // Finds the centroid of all pixels tied at the highest brightness after rounding each
            // value to an integer, so 199.6 and 200.4 both count as the maximum 200.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            long xSum = 0;
            long ySum = 0;
            int count = 0;

            try
            {
                int max = int.MinValue;
                for (int forY = 0; forY < height; forY++)
                {
                    for (int forX = 0; forX < width; forX++)
                    {
                        // Rounding half away from zero makes 199.5 count as 200.
                        int intData = (int)Math.Round(data[forY, forX], MidpointRounding.AwayFromZero);
                        // A new maximum discards the sums gathered for the old one, and the if
                        // below then adds this pixel as the first member of the new group.
                        if (max < intData)
                        {
                            max = intData;
                            xSum = ySum = count = 0;
                        }

                        if (max == intData)
                        {
                            xSum += forX;
                            ySum += forY;
                            count++;
                        }
                    }
                }

                // Example: the maximum 200 at (10,5) and (14,5) gives x 12 and y 5; an empty image
                // leaves count 0 and gives (0,0).
                x = count > 0 ? xSum / (double)count : 0;
                y = count > 0 ? ySum / (double)count : 0;
            }
            catch
            {
                // -1 for both coordinates marks a failure, which callers can tell apart from a
                // real position.
                x = -1;
                y = -1;
            }
        }

        /// <summary>
        /// 最大輝度値の位置を計算する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="mask">計算に使用する配列</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void CalcShadingCenter(ImageData image, bool[,] mask, out double x, out double y)
        {
            // Same centroid search, limited to pixels whose mask is true; the mask must cover the
            // image size.
            var data = image.Pixels;
            int width = image.Width;
            int height = image.Height;

            long xSum = 0;
            long ySum = 0;
            int count = 0;

            try
            {
                int max = int.MinValue;
                for (int forY = 0; forY < height; forY++)
                {
                    for (int forX = 0; forX < width; forX++)
                    {
                        // Unmasked pixels are skipped before rounding, so they can neither set the
                        // maximum nor join the tie group; with no masked pixels the result is
                        // (0,0).
                        if (!mask[forY, forX])
                        {
                            continue;
                        }

                        int intData = (int)Math.Round(data[forY, forX], MidpointRounding.AwayFromZero);
                        if (max < intData)
                        {
                            max = intData;
                            xSum = ySum = count = 0;
                        }

                        if (max == intData)
                        {
                            xSum += forX;
                            ySum += forY;
                            count++;
                        }
                    }
                }

                x = count > 0 ? xSum / (double)count : 0;
                y = count > 0 ? ySum / (double)count : 0;
            }
            catch
            {
                x = -1;
                y = -1;
            }
        }

        /// <summary>
        /// residualData RMS計算
        /// </summary>
        /// <param name="trueImage">true画像</param>
        /// <param name="measurementImage">測定画像</param>
        /// <param name="mask">確認に関するマスキング情報</param>
        /// <param name="residualData">true画像 - 測定画像</param>
        /// <param name="mosaicResidual">モザイク化したもの</param>
        public double CalcRMSE(ImageData trueImage, ImageData measurementImage, bool[,] mask, out double[,] residualData, out double[,] mosaicResidual)
        {
            // Images of different size are rejected with -1 and null outputs before any pixel is
            // read.
            if (trueImage.Width != measurementImage.Width || trueImage.Height != measurementImage.Height)
            {
                residualData = null;
                mosaicResidual = null;
                return -1;
            }

            double[,] trueData = trueImage.Pixels;
            // The measured image is rescaled to the true image's brightness by NormalizeTrueData
            // before the comparison, while the true image is used as it is.
            double[,] measurementData = NormalizeTrueData(trueImage.Pixels, measurementImage.Pixels, mask);

            int imgXsize = trueImage.Width;
            int imgYsize = trueImage.Height;

            // Allocated before the try so that pixels outside the mask keep 0 in the residual map.
            residualData = new double[imgYsize, imgXsize];

            try
            {
                double sum = 0;
                int count = 0;

                for (int imgY = 0; imgY < imgYsize; imgY++)
                {
                    for (int imgX = 0; imgX < imgXsize; imgX++)
                    {
                        if (mask[imgY, imgX])
                        {
                            // The residual is relative, (measured - true) / true, e.g. true 100
                            // and measured 110 give 0.1; a true value of 0 gives a residual of 0,
                            // avoiding division by zero, and the pixel still counts toward the
                            // RMS.
                            double difData = trueData[imgY, imgX] == 0 ? 0 : ((measurementData[imgY, imgX] - trueData[imgY, imgX]) / trueData[imgY, imgX]);
                            sum += difData * difData;
                            count++;

                            residualData[imgY, imgX] = difData;
                        }
                    }
                }

                // The mosaic is built from the raw residuals before the conversion below; after
                // it, unmasked zeros would become 10000 and be averaged into the blocks, since the
                // mosaic skips only exact zeros.
                mosaicResidual = CalcMosaicResidual(residualData, imgXsize, imgYsize);

                // Both maps are converted in place to residual*1000 + 10000 and clamped to
                // 0..65535.
                CorrectResidualData(mosaicResidual, imgXsize, imgYsize, 65535);
                CorrectResidualData(residualData, imgXsize, imgYsize, 65535);

                // Takes the RMS over masked pixels, e.g. residuals 0.1 and -0.1 give
                // sqrt((0.01+0.01)/2) = 0.1; with no masked pixels the result is 0.
                return count == 0 ? 0 : Math.Sqrt(sum / count);
            }
            catch
            {
                residualData = null;
                mosaicResidual = null;
                return -1;
            }
        }

        /// <summary>
        /// RMS算出時の正規化関数
        /// </summary>
        /// <param name="trueData">データ</param>
        /// <param name="src">モデルデータのみ作成された物</param>
        /// <param name="mask">計算に使用する配列</param>
        /// <returns>正規化したトゥルーデータ</returns>
        internal double[,] NormalizeTrueData(double[,] trueData, double[,] src, bool[,] mask)
        {
            // Scales src so that its value at the true data's peak matches that peak, and returns
            // the scaled copy; trueData only sets the scale. CalcRMSE passes the true image first
            // and the measurement as src.
            int cols = src.GetLength(1);
            int rows = src.GetLength(0);
            double[,] dst = new double[rows, cols];
            double maxmodelVal = 0;
            double maxtrueVal = 0;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    // maxtrueVal is a running maximum over masked pixels; src is read only where
                    // the true value reaches or ties that running maximum, and the largest src
                    // value seen there becomes maxmodelVal.
                    if (mask[row, col] && maxtrueVal <= trueData[row, col])
                    {
                        maxtrueVal = trueData[row, col];
                        if (src[row, col] > maxmodelVal)
                        {
                            maxmodelVal = src[row, col];
                        }
                    }
                }
            }

            // Example: a true peak of 2000 and a model value of 1000 there give coef 2, so a src
            // value of 333.3 becomes 666.6 and rounds to 667.
            double coef = maxtrueVal / maxmodelVal;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    // Values of 0 or below become 0, positive values are stored as rounded whole
                    // numbers, and the mask is not applied here.
                    dst[row, col] = src[row, col] > 0 ? (int)Math.Round(src[row, col] * coef, MidpointRounding.AwayFromZero) : 0;
                }
            }
            return dst;
        }

        /// <summary>
        /// Maps residuals in place so that 0 becomes 10000 and each 0.001 adds 1: 0.1 gives 10100
        /// and -0.05 gives 9950. Residuals below -10 clamp to 0, and with maxValue 65535 those
        /// above 55.535 clamp to 65535.
        /// </summary>
        private void CorrectResidualData(double[,] residualData, int imgXsize, int imgYsize, double maxValue)
        {
            for (int row = 0; row < imgYsize; row++)
            {
                for (int col = 0; col < imgXsize; col++)
                {
                    residualData[row, col] = residualData[row, col] * 1000 + 10000;
                    if (residualData[row, col] < 0)
                    {
                        residualData[row, col] = 0;
                    }
                    else if (residualData[row, col] > maxValue)
                    {
                        residualData[row, col] = maxValue;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each 50 by 50 block with the average of its nonzero values, giving a coarse map
        /// the same size as the input; a block with no nonzero values becomes 0.
        /// </summary>
        private double[,] CalcMosaicResidual(double[,] residualData, int imgXsize, int imgYsize)
        {
            double[,] retData = new double[imgYsize, imgXsize];
            int blockXsize = 50;
            int blockYsize = 50;
            // One extra block is added per axis to cover the remainder: width 120 gives 3 blocks
            // covering 0..149, and the bounds checks drop columns 120..149; width 100 also gives
            // 3, with the last lying fully outside and adding nothing.
            int blockXnum = imgXsize / blockXsize + 1;
            int blockYnum = imgYsize / blockYsize + 1;
            for (int blockX = 0; blockX < blockXnum; blockX++)
            {
                for (int blockY = 0; blockY < blockYnum; blockY++)
                {
                    double data = 0;
                    double num = 0;
                    for (int xx = 0; xx < blockXsize; xx++)
                    {
                        for (int yy = 0; yy < blockYsize; yy++)
                        {
                            if ((blockX * blockXsize + xx) < imgXsize && (blockY * blockYsize + yy) < imgYsize)
                            {
                                // Exact zeros are left out of the block average, which removes
                                // unmasked pixels left at 0 by CalcRMSE as well as masked pixels
                                // whose residual was exactly 0.
                                if (residualData[blockY * blockYsize + yy, blockX * blockXsize + xx] != 0)
                                {
                                    num += 1;
                                    data += residualData[blockY * blockYsize + yy, blockX * blockXsize + xx];
                                }
                            }
                        }
                    }
                    if (num > 0)
                    {
                        data /= num;
                    }
                    // The block average is written to every in-image pixel of the block, including
                    // those that were zero.
                    for (int xx = 0; xx < blockXsize; xx++)
                    {
                        for (int yy = 0; yy < blockYsize; yy++)
                        {
                            if ((blockX * blockXsize + xx) < imgXsize && (blockY * blockYsize + yy) < imgYsize)
                            {
                                retData[blockY * blockYsize + yy, blockX * blockXsize + xx] = data;
                            }
                        }
                    }
                }
            }
            return retData;
        }
        #endregion

        #region 3. 表示用

        /// <summary>
        /// Returns the five blocks used by CalcShading, computed the same way, as x, y, width,
        /// height rectangles in blockIntensity order: center, top-left, top-right, bottom-left,
        /// bottom-right.
        /// </summary>
        public List<Rect> GetShadingRect(int width, int height, double margin)
        {
            int sizeX = (int)Math.Ceiling(width * margin);
            int sizeY = (int)Math.Ceiling(height * margin);
            int sideMarginX = sizeX / 2;
            int sideMarginY = sizeY / 2;
            int rightSkipX = width - sideMarginX - sizeX;
            int bottomSkipY = height - sideMarginY - sizeY;

            int centerX = (int)(Math.Round((width - 1) / 2.0, MidpointRounding.AwayFromZero) - sideMarginX);
            int centerY = (int)(Math.Round((height - 1) / 2.0, MidpointRounding.AwayFromZero) - sideMarginY);

            List<Rect> retList = new List<Rect>();
            retList.Add(new Rect(centerX, centerY, sizeX, sizeY));
            retList.Add(new Rect(sideMarginX, sideMarginY, sizeX, sizeY));
            retList.Add(new Rect(rightSkipX, sideMarginY, sizeX, sizeY));
            retList.Add(new Rect(sideMarginX, bottomSkipY, sizeX, sizeY));
            retList.Add(new Rect(rightSkipX, bottomSkipY, sizeX, sizeY));

            return retList;
        }

        /// <summary>
        /// Gives the rectangles for CalcShading_SelectCenter: corners as in the other overload,
        /// with the center block placed around the rounded point (x, y).
        /// </summary>
        public List<Rect> GetShadingRect(int width, int height, double x, double y, double margin)
        {
            int sizeX = (int)Math.Ceiling(width * margin);
            int sizeY = (int)Math.Ceiling(height * margin);
            int sideMarginX = sizeX / 2;
            int sideMarginY = sizeY / 2;
            int rightSkipX = width - sideMarginX - sizeX;
            int bottomSkipY = height - sideMarginY - sizeY;

            int centerX = (int)Math.Round(x, MidpointRounding.AwayFromZero) - sideMarginX;
            int centerY = (int)Math.Round(y, MidpointRounding.AwayFromZero) - sideMarginY;

            // A center block reaching past the right or bottom edge is shortened to end at the
            // edge; x 980 with width 1000 and sizeX 100 gives start 930 and width 70.
            int vSizeW = centerX + sizeX > width ? width - centerX : sizeX; // 横短いやつ
            int vSizeH = centerY + sizeY > height ? height - centerY : sizeY; // 縦短いやつ

            List<Rect> retList = new List<Rect>();
            // A negative start is moved to 0 so the origin stays inside the image; this step does
            // not change the size.
            retList.Add(new Rect(centerX > 0 ? centerX : 0, centerY > 0 ? centerY : 0, vSizeW, vSizeH));
            retList.Add(new Rect(sideMarginX, sideMarginY, sizeX, sizeY));
            retList.Add(new Rect(rightSkipX, sideMarginY, sizeX, sizeY));
            retList.Add(new Rect(sideMarginX, bottomSkipY, sizeX, sizeY));
            retList.Add(new Rect(rightSkipX, bottomSkipY, sizeX, sizeY));

            return retList;
        }

        /// <summary>
        /// Stacks the bitmap, a black border of thickness 2 and a 48-high color gauge vertically in
        /// a StackPanel. It lays them out off screen and renders them into a new 96-DPI Pbgra32
        /// bitmap, and returns null if rendering throws.
        /// </summary>
        public RenderTargetBitmap AddColorBarBitmap(BitmapSource bitmap, int minContrast, int maxContrast, int blockLength)
        {
            // BitmapSource.Width and Height are in device-independent units of 1/96 inch and are
            // truncated to int here; at 96 DPI they equal the pixel size.
            int imageX = (int)bitmap.Width;
            int imageY = (int)bitmap.Height;

            StackPanel canvas = new StackPanel();

            System.Windows.Controls.Image image = new System.Windows.Controls.Image()
            {
                Source = bitmap,
                Width = imageX,
                Height = imageY,
            };
            canvas.Children.Add(image);

            Border border = new Border()
            {
                BorderBrush = System.Windows.Media.Brushes.Black,
                BorderThickness = new Thickness(2),
            };
            canvas.Children.Add(border);

            // The gauge width follows the image width but is at least 1, so a zero-width image
            // still gets a gauge with a nonzero width.
            int canvasX = imageX < 1 ? 1 : imageX;
            int canvasY = 48;

            var colorGaugeControl = new ColorGaugeControl();
            // Initialize runs before the size properties are set, and the control's own Width and
            // Height are then copied from those properties.
            colorGaugeControl.Initialize(minContrast, maxContrast, blockLength);
            colorGaugeControl.ImageXSize = canvasX;
            colorGaugeControl.ImageYSize = canvasY;
            colorGaugeControl.Width = colorGaugeControl.ImageXSize;
            colorGaugeControl.Height = colorGaugeControl.ImageYSize;
            canvas.Children.Add(colorGaugeControl);

            // The arranged height is the image height plus the 48 gauge rows plus 2.
            int total_Y = imageY + canvasY + 2;
            // Arrange and UpdateLayout lay out elements that are never shown, so ActualWidth and
            // ActualHeight are set before they size the render target.
            canvas.Arrange(new Rect(0, 0, imageX, total_Y));
            canvas.UpdateLayout();

            try
            {
                RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)canvas.ActualWidth, (int)canvas.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // The panel is painted through a VisualBrush into a DrawingVisual that fills
                    // the full laid-out size, and that visual is then rendered into the bitmap.
                    VisualBrush visualBrush = new VisualBrush(canvas);
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), new Size((int)canvas.ActualWidth, (int)canvas.ActualHeight)));
                }
                renderTarget.Render(drawingVisual);

                // The gauge is disposed once its image has been rendered into renderTarget, which
                // keeps the rendered pixels.
                colorGaugeControl.Dispose();

                return renderTarget;
            }
            catch
            {
                // A failure while rendering yields null, so callers must check for null before
                // using the bitmap.
                return null;
            }
        }
        #endregion
    }
}
