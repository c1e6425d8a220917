/*
 * Summarizes a list of PointToPointInfo by their Dif values: count, mean, sample standard
 * deviation, and the entries with the smallest and largest Dif. All of these are computed once in
 * the constructor and then exposed as settable properties.
 */
using System.Collections.Generic;

namespace Correction
{
    /// <summary>
    /// 点対点補正における統計値情報ご
    /// </summary>
    public struct PointToPointStatistics
    {
        private int count;

        /// <summary>
        /// An empty list leaves Max and Min null and the numbers at 0. Each field is assigned on
        /// both branches, as a struct constructor requires.
        /// </summary>
        public PointToPointStatistics(List<PointToPointInfo> list)
        {
            count = list.Count;
            if (count == 0)
            {
                average = 0;
                sd = 0;
                max = null;
                min = null;
            }
            else
            {
                // These locals shadow the fields, so the fields are set only through this. below.
                double average = 0;
                PointToPointInfo min = list[0];
                PointToPointInfo max = list[0];

                foreach (PointToPointInfo info in list)
                {
                    double dif = info.Dif;
                    average += dif;
                    // Strict comparisons keep the earliest entry when several share the extreme
                    // Dif.
                    if (min.Dif > dif) min = info;
                    if (max.Dif < dif) max = info;
                }
                this.average = average / count;
                this.min = min;
                this.max = max;

                double sigma2 = 0;
                foreach (PointToPointInfo info in list)
                {
                    double dif = info.Dif;
                    sigma2 += (dif - this.average) * (dif - this.average);
                }
                // Divides by count − 1, and a single entry gives SD 0 instead of dividing by zero.
                // Example: Difs 1, 2 and 3 give mean 2 and SD 1.
                sd = count == 1 ? 0 : System.Math.Sqrt(sigma2 / (count - 1));
            }
        }

        private double average;
        private double sd;
        private PointToPointInfo max;
        private PointToPointInfo min;

        public int Count { get { return count; } set { count = value; } }
        public double Average { get { return average; } set { average = value; } }
        /// <summary>標準偏差</summary>
        public double SD { get { return sd; } set { sd = value; } }
        /// <summary>最大ずれ幅</summary>
        public PointToPointInfo Max { get { return max; } set { max = value; } }
        /// <summary>最小ずれ幅</summary>
        public PointToPointInfo Min { get { return min; } set { min = value; } }
    }
}
