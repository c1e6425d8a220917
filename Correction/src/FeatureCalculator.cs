/*
 * Computes per-region geometry (pixel count, centroid, bounding box, contour pixels) from masks or
 * label images, plus the maximum, mean and standard deviation of a grayscale image. Every array is
 * read as [y, x]. A bool mask yields one result, while an int label image yields a list where
 * label L sits at index L - 1. Labels 0 and below are background. Each label-image method makes
 * one full pass to find the largest label, sizes its per-label storage from it, then makes a
 * second pass to accumulate. The methods are static and share no state, so they can be called in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Correction
{
    /// <summary>
    /// Holds no fields; every result comes only from the array passed in.
    /// </summary>
    public class FeatureCalculator
    {
        /// <summary>
        /// 対象が1色の領域demでありそれをboolで表す
        /// </summary>
        public static AreaCenter GetAreaCenter(bool[,] region)
        {
            // Arrays are indexed as [y, x], so dimension 1 is the width.
            int width = region.GetLength(1);
            int height = region.GetLength(0);
            // Coordinate sums are long so that adding many x or y values cannot overflow an int.
            // For example, set pixels at x = 1, 2, 3 give xSum 6, area 3 and X 2.0.
            long xSum = 0, ySum = 0;
            int area = 0;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (region[y, x])
                    {
                        ySum += y;
                        xSum += x;
                        area++;
                    }
            // An empty mask returns Area 0 with center (0, 0) instead of dividing by zero.
            return new AreaCenter()
            {
                Area = area,
                X = (area == 0) ? 0 : (double)xSum / (double)area,
                Y = (area == 0) ? 0 : (double)ySum / (double)area,
            };
        }

        /// <summary>
        /// 対象が複数色の領域demでありそれをintで表す
        /// </summary>
        public static List<AreaCenter> GetAreaCenter(int[,] region)
        {
            int width = region.GetLength(1);
            int height = region.GetLength(0);

            //領域の中で最大の領域番号を見つける
            int maxRegion = int.MinValue;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (maxRegion < region[y, x])
                        maxRegion = region[y, x];
            //領域の番号の数
            long[] xSum = new long[maxRegion];
            long[] ySum = new long[maxRegion];
            int[] area = new int[maxRegion];
            //領域の番号の数だけ初期化
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Zero or negative labels are skipped as background, so they never index the
                    // arrays.
                    if (region[y, x] > 0)
                    {
                        //(括弧内)1はじまりにしための-1
                        xSum[region[y, x] - 1] += x;
                        ySum[region[y, x] - 1] += y;
                        area[region[y, x] - 1]++;
                    }
                }
            List<AreaCenter> areaCenters = new List<AreaCenter>();
            // One entry is produced per label number up to the maximum. A number with no pixels,
            // such as 2 in the example above, gets Area 0 and center (0, 0), which keeps list
            // positions aligned with labels.
            for (int i = 0; i < maxRegion; i++)
            {
                AreaCenter info = new AreaCenter()
                {
                    Area = area[i],
                    X = (area[i] == 0) ? 0 : (double)xSum[i] / (double)area[i],
                    Y = (area[i] == 0) ? 0 : (double)ySum[i] / (double)area[i]
                };
                areaCenters.Add(info);
            }
            return areaCenters;
        }

        /// <summary>
        /// 対象が１色の領域あるいは黒がいない画像から最小矩形領域を計算する
        /// </summary>
        public static Rect GetMinRect(bool[,] region)
        {
            int width = region.GetLength(1);
            int height = region.GetLength(0);

            // Extremes start crossed so that the first set pixel overwrites both the min and the
            // max.
            int xMin = int.MaxValue;
            int yMin = int.MaxValue;
            int xMax = int.MinValue;
            int yMax = int.MinValue;

            // Width and height are inclusive pixel counts. Pixels at x = 2..5 and y = 1..1 give
            // Rect(2, 1, 4, 1).
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (region[y, x])
                    {
                        if (xMin > x) { xMin = x; }
                        if (yMin > y) { yMin = y; }
                        if (xMax < x) { xMax = x; }
                        if (yMax < y) { yMax = y; }
                    }
            // If no pixel is set, the min/max values never cross, so an empty Rect is returned.
            return (xMin <= xMax) ? new Rect(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1) : new Rect(0, 0, 0, 0);

        }

        /// <summary>
        /// 対象が複数色の領域demでありそれをintで表している画像から最小矩形領域を計算する
        /// </summary>
        public static List<Rect> GetMinRect(int[,] region)
        {
            int width = region.GetLength(1);
            int height = region.GetLength(0);

            //領域の中で最大の領域番号を見つける
            int maxRegion = int.MinValue;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (maxRegion < region[y, x])
                        maxRegion = region[y, x];

            //領域の番号の数だけ、以下の配列を確保
            int[] xMin = new int[maxRegion];
            int[] yMin = new int[maxRegion];
            int[] xMax = new int[maxRegion];
            int[] yMax = new int[maxRegion];

            // Each label gets crossed sentinels. A label that never appears keeps them, and the
            // test at the end turns it into an empty Rect.
            for (int i = 0; i < maxRegion; i++)
            {
                xMin[i] = int.MaxValue;
                yMin[i] = int.MaxValue;
                xMax[i] = int.MinValue;
                yMax[i] = int.MinValue;
            }

            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (region[y, x] > 0)
                    {
                        //(括弧内)1はじまりのための-1
                        if (xMin[region[y, x] - 1] > x) { xMin[region[y, x] - 1] = x; }
                        if (yMin[region[y, x] - 1] > y) { yMin[region[y, x] - 1] = y; }
                        if (xMax[region[y, x] - 1] < x) { xMax[region[y, x] - 1] = x; }
                        if (yMax[region[y, x] - 1] < y) { yMax[region[y, x] - 1] = y; }
                    }

            List<Rect> rects = new List<Rect>();
            for (int i = 0; i < maxRegion; i++)
            {
                // Labels are handled as in the bool overload, for example label 2 covering x 3..3
                // and y 1..4 yields Rect(3, 1, 1, 4) at index 1.
                rects.Add
                    (
                     xMin[i] > xMax[i] ? new Rect(0, 0, 0, 0) :
                     new Rect(xMin[i], yMin[i], xMax[i] - xMin[i] + 1, yMax[i] - yMin[i] + 1)
                     );
            }
            return rects;
        }

        /// <summary>対象が複数色の領域demでありそれをintで表している画像から該当領域の輪郭になるピクセルを返す</summary>
        public static List<List<Point>> GetContourPoints(int[,] region)
        {
            int width = region.GetLength(1);
            int height = region.GetLength(0);

            //領域の中で最大の領域番号を見つける
            int maxRegion = int.MinValue;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (maxRegion < region[y, x])
                        maxRegion = region[y, x];

            // One list per label number up to the maximum, indexed by label - 1. Absent labels
            // keep an empty list.
            List<List<Point>> points = new List<List<Point>>();

            //領域の数だけ初期化
            for (int i = 0; i < maxRegion; i++)
            {
                points.Add(new List<Point>());
            }

            //天井と床の輪郭をピクセルごと調査して登録
            for (int x = 0; x < width; x++)
            {
                // Every labelled pixel on the image border counts as contour. The top and bottom
                // rows include the corners, so the side loop runs only from y = 1 to height - 2.
                if (region[0, x] > 0)
                {
                    points[region[0, x] - 1].Add(new Point(x, 0));
                }
                if (region[height - 1, x] > 0)
                {
                    points[region[height - 1, x] - 1].Add(new Point(x, height - 1));
                }
            }

            //左端と右端の輪郭をピクセルごと調査して登録
            for (int y = 1; y < height - 1; y++)
            {
                if (region[y, 0] > 0)
                {
                    points[region[y, 0] - 1].Add(new Point(0, y));
                }
                if (region[y, width - 1] > 0)
                {
                    points[region[y, width - 1] - 1].Add(new Point(width - 1, y));
                }
            }

            //縦に登って、領域番号が違うピクセルが一つでも該当領域のピクセルに隣接していたら、該当領域の輪郭になる
            for (int y = 1; y < height - 1; y++)
            {
                // An interior pixel is contour when any of its four direct neighbours has a
                // different label, including background. Diagonal neighbours are not checked.
                // Points are added in raster order, not in order around the outline.
                for (int x = 1; x < width - 1; x++)
                {
                    int regionKey = region[y, x];
                    if(regionKey > 0)
                        if(regionKey != region[y, x - 1] || regionKey != region[y, x + 1] || regionKey != region[y - 1, x] || regionKey != region[y + 1, x])
                            points[regionKey - 1].Add(new Point(x, y));
                }
            }

            return points;
        }

        /// <summary>画像の最大輝度値を返す</summary>
        public static double GetMaxIntensity(double[,] image)
        {
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            // Starts at 0, so an image whose values are all negative returns 0.
            double maxIntens = 0;
            // Scans every pixel and keeps the largest value seen.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (maxIntens < image[y, x])
                        maxIntens = image[y, x];
            return maxIntens;

        }

        /// <summary>画像の輝度平均値を返す</summary>
        public static double GetAverageIntensityAndSD(double[,] image, out double sd)
        {
            // Mean and deviation are taken over every element; no pixel is excluded.
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            try
            {
                double averageIntens = 0;
                int n = 0;
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        averageIntens += image[y, x];
                        n++;
                    }
                // An empty image gives a mean of 0, and n stays 0, so the deviation below becomes
                // 0.
                double averate = n > 0 ? averageIntens / n : 0;
                //1ピクセルだけの場合は直接算出
                if (n > 1)
                {
                    double sigma2 = 0;
                    // The second pass sums squared deviations from the mean already found. For
                    // values 1, 2 and 3 the mean is 2, sigma2 is 2, and sd is sqrt(2 / 2) = 1.
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            sigma2 += (image[y, x] - averate) * (image[y, x] - averate);
                        }
                    // Uses the sample SD with n − 1.
                    sd = Math.Sqrt(sigma2 / (n - 1));
                }
                else
                {
                    // With one pixel or none, n - 1 would be zero, so the deviation is set to 0.
                    sd = 0;
                }
                return averate;

            }
            catch
            {
                sd = 0;
                // -1 together with SD 0 signals that the calculation failed.
                return -1;
            }
        }
    }

    /// <summary>面積と中心を扱う構造体</summary>
    public struct AreaCenter
    {
        /// <summary>
        /// Plain backing fields. Because this is a struct, each list element and return value is an
        /// independent copy.
        /// </summary>
        private int area;
        private double x;
        private double y;

        public int Area { get { return area; } set { area = value; } }
        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
    }
}
