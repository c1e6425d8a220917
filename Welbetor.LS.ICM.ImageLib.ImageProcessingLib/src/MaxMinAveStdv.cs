/*
 * Computes maximum, minimum, mean and population standard deviation in a single pass, summing
 * values and squared values and deriving variance as mean of squares minus squared mean. Overloads
 * handle ushort arrays, double arrays and two-dimensional double arrays, each returning the four
 * results in a generic struct of the input's element type.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.ImageProcessingLib
{
    public class MaxMinAveStdv
    {
        public static MaxMinAveStdv<ushort> GetMaxMinAveStdv(ushort[] data)
        {
            int N = data.Length;

            double total = 0;
            double totalSquare = 0;

            // Seeded with opposite extremes so the first element replaces both; for an empty array
            // they stay at these seeds.
            ushort max = UInt16.MinValue;
            ushort min = UInt16.MaxValue;

            foreach (var x in data)
            {
                total += x;

                // Casting before multiplying keeps the square in double; ushort operands would
                // multiply as int, and 65535*65535 exceeds int's range.
                totalSquare += (double)x * (double)x;

                if (max < x)
                {
                    max = x;
                }
                if (min > x)
                {
                    min = x;
                }
            }

            double ave = total / N;

            // Divides by N, giving the population deviation: data {1, 3} has total 4, sum of
            // squares 10, mean 2, variance 10/2 - 4 = 1, so stdv 1.
            double stdv = Math.Sqrt(totalSquare / N - ave * ave);

            // The casts truncate, so a mean of 2.5 is reported as 2.
            return new MaxMinAveStdv<ushort>() { Ave = (ushort)ave, StDv = (UInt16)stdv, Max = max, Min = min };
        }

        public static MaxMinAveStdv<double> GetMaxMinAveStdv(double[] data)
        {
            int N = data.Length;

            double total = 0;
            double totalSquare = 0;

            // Double.MinValue is the most negative finite double, so all-negative data still
            // updates max.
            double max = Double.MinValue;
            double min = Double.MaxValue;

            foreach (var x in data)
            {
                total += x;

                totalSquare += x * x;

                if (max < x)
                {
                    max = (double)x;
                }
                if (min > x)
                {
                    min = (double)x;
                }
            }

            double ave = total / N;

            // Clamping at zero keeps tiny negative rounding results, common with identical values,
            // from making Math.Sqrt return NaN.
            double stdv = Math.Sqrt(Math.Max(0.0, totalSquare / N - ave * ave));

            return new MaxMinAveStdv<double>() { Ave = (double)ave, StDv = (double)stdv, Max = (double)max, Min = (double)min };
        }

        public static MaxMinAveStdv<double> GetMaxMinAveStdv(double[,] data)
        {
            // Length of a rectangular array is the total element count, matching the number of
            // cells the loops visit.
            int N = data.Length;
            int XLength = data.GetLength(1);
            int YLength = data.GetLength(0);

            double total = 0;
            double totalSquare = 0;


            double max = Double.MinValue;
            double min = Double.MaxValue;


            // The outer index walks dimension 0 and the inner one dimension 1, so every element is
            // visited once.
            for (int x = 0; x < YLength; x++)
            {
                for (int y = 0; y < XLength; y++)
                {
                    var p = data[x, y];

                    total += p;

                    totalSquare += p * p;

                    if (max < p)
                    {
                        max = (double)p;
                    }
                    if (min > p)
                    {
                        min = (double)p;
                    }
                }
            }

            var ave = total / N;
            var stdv = Math.Sqrt(Math.Max(0.0, totalSquare / N - ave * ave));

            return new MaxMinAveStdv<double>() { Ave = (double)ave, StDv = (double)stdv, Max = (double)max, Min = (double)min };
        }
    }

    public struct MaxMinAveStdv<T>
    {
        public T Max { get; set; }
        public T Min { get; set; }
        public T Ave { get; set; }
        public T StDv { get; set; }
    }
}
