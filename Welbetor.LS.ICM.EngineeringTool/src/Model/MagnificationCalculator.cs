/*
 * Measures a magnification ratio from tick marks imaged inside a rectangle of a YCVImage. Calc
 * reads the pixel columns at the rectangle's left and right edges, thresholds them and labels each
 * dark run as one tick; both columns must show the same count of at least three ticks, and no tick
 * may touch a column end. The matching tick centroids give a tilt angle. Each column between the
 * edges is then measured from its first tick to its last, corrected for tilt and divided by the
 * nominal span, and the ratios are averaged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public static class MagnificationCalculator
    {
        /// <summary>
        /// Throws a plain Exception when the edge columns disagree on tick count, show fewer than
        /// three ticks, or start or end inside a tick; if no inner column yields the full tick
        /// count, Average on the empty list throws InvalidOperationException.
        /// </summary>
        public static double Calc(double mag, double OneTickDistance_um, double cameraPixelsize_um, YCVImage ycvImage, Rect rect)
        {
            int x1;
            int x2;
            int y;
            x1 = (int)rect.Left;
            x2 = (int)rect.Right;
            y = (int)rect.Top;
            int y2 = (int)rect.Bottom;
            int width = x2 - x1;
            int height = y2 - y;

            int[] line01 = new int[height];
            int[] line02 = new int[height];
            int[] line03 = new int[width * height];
            for (int i = 0; i < height; i++)
            {
                // Pixels are stored row by row, so column x1 at row y+i is at index x1 +
                // Width*(y+i).
                line01[i] = ycvImage.data[x1 + ycvImage.Width * (y + i)];
            }
            for (int i = 0; i < height; i++)
            {
                line02[i] = ycvImage.data[x2 + ycvImage.Width * (y + i)];
            }
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    line03[j + i * width] = ycvImage.data[x1 + i + ycvImage.Width * (y + j)];
                }
            }

            // The threshold found for the left column is reused for the right column and for every
            // inner column.
            int thresh = CalcThresh(line01);
            int[] label01 = BinarizeAndLabeling(line01, thresh);
            int[] label02 = BinarizeAndLabeling(line02, thresh);


            int max01 = label01.Max();
            int max02 = label02.Max();

            if (max01 != max02)
            {
                throw new Exception();
            }
            else
            {
                if (max01 < 3 || max02 < 3)
                {
                    throw new Exception();
                }
                else
                {
                    if ((label01[0] != 0) || (label01[label01.Count() - 1] != 0) || (label02[0] != 0) || (label02[label02.Count() - 1] != 0))
                    {
                        throw new Exception();
                    }
                }
            }
            double[] centroX = CalcCentro(label01, max01, y);
            double[] centroY = CalcCentro(label02, max01, y);

            double theta = CalcTheta(x1, centroX, x2, centroY, centroX.Count());

            // Example: 5 ticks 10 um apart give a nominal first-to-last span of 10 × 4 = 40 um.
            double oneDiv_um = OneTickDistance_um * (max01 - 1); //目盛の間隔[um]取得(備考:パターンは外周にあり、値は1,3,5番目に入っている)
            List<double> margList = new List<double>();
            // Covers columns x1 to x2 - 1; a column whose tick count differs from the edge count
            // returns null and is left out of the average.
            for (int i = 0; i < width; i++) //Eラインのカウント
            {
                int[] line = new int[height];
                for (int j = 0; j < height; j++)
                {
                    line[j] = ycvImage.data[x1 + i + ycvImage.Width * (y + j)];
                }
                double? theta_marg = CalcCorrectionValue(line, thresh, max01, theta, cameraPixelsize_um, mag, y);
                if (theta_marg != null)
                {
                    margList.Add((double)theta_marg / oneDiv_um); //目盛の「補正」を行った倍率間隔が格納される
                }
            }

            return margList.Average();//目盛の「補正」を行った倍率間隔の平均値
        }
        /// <summary>
        /// 補正値の計算
        /// </summary>
        /// <param name="line"></param>
        /// <param name="thresh"></param>
        /// <param name="crossPointCount"></param>
        /// <param name="theta"></param>
        /// <param name="cameraPixelSize_um"></param>
        /// <param name="mag"></param>
        /// <param name="startPointY"></param>
        /// <returns></returns>
        public static double? CalcCorrectionValue(int[] line, int thresh, int crossPointCount, double theta, double cameraPixelSize_um, double mag, int startPointY)
        {
            // The result counts only when this column's dark-run count equals crossPointCount.
            int[] labeledCount = BinarizeAndLabeling(line, thresh);
            if (crossPointCount != labeledCount.Max())
            {
                return null;
            }
            double[] centroid = CalcCentro(labeledCount, crossPointCount, startPointY);

            // Converts the first-to-last centroid distance from pixels to sample distance: for
            // example, 400 px with theta 0, 5 um pixels and mag 10 gives 400 × 1 × 5 / 10 = 200
            // um.
            return (centroid[centroid.Length - 1] - centroid[0]) * Math.Cos(theta) * cameraPixelSize_um / mag;
        }


        /// <summary>
        /// 閾値計算
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static int CalcThresh(int[] line)
        {
            int num = line.Count();
            // Histogram bins cover 0 to 65534, so every pixel value must fall in that range.
            int[] hist = new int[65535];
            for (int i = 0; i < num; i++)
            {
                hist[line[i]] = hist[line[i]] + 1;
            }

            int minimum = line.Min();
            int maximum = line.Max();
            double u = line.Average();
            double w_k = 0;
            double u_k = 0;
            double sigmaB_2 = 0;
            int max = maximum;
            // Otsu-style search: w_k and u_k accumulate the weight and mean mass of values up to
            // k, and the code keeps the k that maximises (u·w_k − u_k)² / (w_k(1 − w_k)). Stopping
            // below maximum keeps w_k under 1, and skipping empty bins keeps it above 0.
            for (int k = minimum; k < maximum; k++)
            {
                if (hist[k] != 0)
                {
                    double winduow = (double)hist[k] / num;//正規化用
                    w_k = w_k + winduow;
                    u_k = u_k + winduow * k;
                    double top = u * w_k - u_k;
                    double under = w_k * (1 - w_k);
                    double val = top * top;
                    double betweenClassVariance = val / under;
                    if (sigmaB_2 < betweenClassVariance)
                    {
                        sigmaB_2 = betweenClassVariance;
                        // Returning k + 1 puts value k itself in the dark class, because
                        // BinarizeAndLabeling tests line[i] < thresh.
                        max = k + 1;
                    }
                }
            }
            // When all pixels are equal the loop never runs and maximum is returned, so no pixel
            // falls below the threshold and no tick is labelled.
            return max;
        }
        /// <summary>
        /// 2値化処理とラベリング
        /// </summary>
        /// <param name="line"></param>
        /// <param name="thresh"></param>
        /// <returns></returns>
        private static int[] BinarizeAndLabeling(int[] line, int thresh)
        {
            int num = line.Count();
            int[] count = new int[line.Count()];

            // Dark pixels take the current run number, and a bright pixel that follows a dark one
            // advances it, so runs are numbered 1, 2, 3 in order and the largest label equals the
            // run count. Example: [9,2,2,9,3,9] with thresh 5 gives [0,1,1,0,2,0].
            int times = 1;
            for (int i = 0; i < num; i++)
            {
                if (line[i] < thresh)
                {
                    count[i] = times;
                }
                else
                {
                    count[i] = 0;
                    if (i != 0)
                    {
                        if (count[i - 1] != 0)
                        {
                            times = times + 1;
                        }
                    }
                }
            }

            return count;
        }
        /// <summary>
        /// 重心計算
        /// </summary>
        /// <param name="label"></param>
        /// <param name="centroCount"></param>
        /// <param name="starty"></param>
        /// <returns></returns>
        private static double[] CalcCentro(int[] label, int centroCount, int starty)
        {
            // Each centroid is the mean of starty + j over the pixels labelled i + 1; a label with
            // no pixels gives 0/0, which is NaN, so centroCount must not exceed the largest label.
            double[] centroid = new double[centroCount];

            for (int i = 0; i < centroCount; i++)
            {
                double sa = 0;
                int num = 0;
                for (int j = 0; j < label.Count(); j++)
                {
                    if (label[j] == i + 1)
                    {
                        sa = sa + starty + j;
                        num = num + 1;
                    }
                }
                centroid[i] = sa / num;
            }

            return centroid;
        }
        private static double CalcTheta(double x1, double[] y1, double x2, double[] y2, int dataCount)
        {
            double[] theta = new double[dataCount];
            for (int i = 0; i < dataCount; i++)
            {
                // The slope of the line joining the same tick in the left and right columns gives
                // a tilt angle through atan, and the per-tick angles are averaged.
                theta[i] = Math.Atan((y1[i] - y2[i]) / (x1 - x2));
            }
            return theta.Average();
        }


        /// <summary>
        /// Uses the same edge-column checks as Calc, but measures only the left and right columns.
        /// Each adjacent tick gap is converted to sample distance and the nominal tick distance is
        /// divided by it, so each ratio here is nominal over measured, the inverse of the ratio in
        /// Calc.
        /// </summary>
        public static double Calc_old(double mag, double OneTickDistance_um, double cameraPixelsize_um, YCVImage ycvImage, Rect rect)
        {
            int x1;
            int x2;
            int y;
            x1 = (int)rect.Left;
            x2 = (int)rect.Right;
            y = (int)rect.Top;
            int y2 = (int)rect.Bottom;
            int height = y2 - y;

            int[] line01 = new int[height];
            int[] line02 = new int[height];
            for (int i = 0; i < height; i++)
            {
                line01[i] = ycvImage.data[x1 + ycvImage.Width * (y + i)];
            }
            for (int i = 0; i < height; i++)
            {
                line02[i] = ycvImage.data[x2 + ycvImage.Width * (y + i)];
            }
            int thresh = CalcThresh(line01);
            int[] label01 = BinarizeAndLabeling(line01, thresh);
            int[] label02 = BinarizeAndLabeling(line02, thresh);
            int max01 = label01.Max();
            int max02 = label02.Max();
            if (max01 != max02)
            {
                throw new Exception();
            }
            else
            {
                if (max01 < 3 || max02 < 3)
                {
                    throw new Exception();
                }
                else
                {
                    if ((label01[0] != 0) || (label01[label01.Count() - 1] != 0) || (label02[0] != 0) || (label02[label02.Count() - 1] != 0))
                    {
                        throw new Exception();
                    }
                }
            }
            double[] centroL = CalcCentro(label01, max01, y);
            double[] centroR = CalcCentro(label02, max01, y);

            double theta = CalcTheta(x1, centroL, x2, centroR, centroL.Count());

            double val = OneTickDistance_um;

            double[] MoriL = new double[max01 - 1], MoriR = new double[max01 - 1];

            for (int i = 0; i < MoriL.Count(); i++)
            {
                double a1 = (centroL[i + 1] - centroL[i]) * Math.Cos(theta) * cameraPixelsize_um / mag;
                MoriL[i] = val / a1;
                double a2 = (centroR[i + 1] - centroR[i]) * Math.Cos(theta) * cameraPixelsize_um / mag;
                MoriR[i] = val / a2;
            }

            // Returns the mean of the left and right averages, each taken over max01 - 1 gaps.
            return (MoriL.Average() + MoriR.Average()) / 2;


        }
    }
}
