/*
 * Computes a mean and sample standard deviation of integers with iterative 3-sigma clipping.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Correction
{
    public class MathExtended
    {
        /// <summary>
        /// Empty input returns 0 with sd 0, and a single value returns itself with sd 0. Otherwise
        /// the (n−1) SD is computed, then up to maxLoop−1 passes recompute both from the full
        /// array's values within average ± 3·sd. Passes stop when sd is 0, or when both the average
        /// and the SD moved less than endRatio relative to the previous pass. In that case the
        /// previous values, not the new ones, are returned.
        /// </summary>
        public static double AverageAndSD(int[] values, out double sd, int maxLoop, double endRatio)
        {
            if (values.Length == 0)
            {
                sd = 0;
                return 0;
            }
            if (values.Length == 1)
            {
                sd = 0;
                return values[0];
            }

            double average = values.Average();

            double work = 0;
            for (int i = 0; i < values.Length; i++)
            {
                work += (values[i] - average) * (values[i] - average);
            }
            sd = System.Math.Sqrt(work / (values.Length - 1));

            for (int i = 1; i < maxLoop; i++)
            {
                if (sd == 0)
                {
                    break;
                }

                double min = average - (sd * 3);
                double max = average + (sd * 3);

                IEnumerable<int> tempValue = values.Where(val => val >= min && val <= max);
                List<int> valueList = tempValue.ToList();
                double tempAvg = valueList.Average();

                work = 0;
                for (int j = 0; j < valueList.Count; j++)
                {
                    work += (valueList[j] - tempAvg) * (valueList[j] - tempAvg);
                }
                double tempSD = System.Math.Sqrt(work / (valueList.Count - 1));
                // A zero average gives avgRatio 0, so |1 − 0| = 1 and the convergence test fails
                // unless endRatio is above 1.
                double avgRatio = average == 0 ? 0 : tempAvg / average;
                double sdRatio = tempSD / sd;

                if (Math.Abs(1 - avgRatio) < endRatio && Math.Abs(1 - sdRatio) < endRatio)
                {
                    break;
                }

                average = tempAvg;
                sd = tempSD;
            }

            return average;
        }
    }
}
