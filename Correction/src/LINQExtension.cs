/*
 * Adds order statistics to sequences of doubles. Median averages the two middle values when the
 * sorted sequence has an even count, and Rate picks the sorted value at a fractional position.
 * Both throw InvalidOperationException on an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Correction
{
    public static class LINQExtension
    {
        /// <summary>
        /// 中央値取得メソッド
        /// </summary>
        public static double Median(this IEnumerable<double> source)
        {
            if (source.Count() == 0)
            {
                throw new InvalidOperationException(
                "Cannot compute median for an empty set.");
            }
            var sortedList = from number in source
                             orderby number
                             select number;
            // Example: {4, 1, 3, 2} sorts to 1, 2, 3, 4 and itemIndex is 2, so the result is (3 +
            // 2) / 2 = 2.5.
            int itemIndex = sortedList.Count() / 2;
            if (sortedList.Count() % 2 == 0)
                return (sortedList.ElementAt(itemIndex) +
                    sortedList.ElementAt(itemIndex - 1)) / 2; //偶数
            return sortedList.ElementAt(itemIndex); //奇数
        }

        /// <summary>
        /// 相対値取得メソッド
        /// </summary>
        /// <param name="rate_percent">何割か</param>
        public static double Rate(this IEnumerable<double> source, double rate_percent)
        {
            if (source.Count() == 0)
            {
                throw new InvalidOperationException(
                "Cannot compute rate for an empty set.");
            }
            var sortedList = from number in source
                             orderby number
                             select number;
            // rate_percent is used as a fraction and truncated: 10 values and 0.25 give index 2,
            // the third smallest. A fraction of 1 or more points past the end, and ElementAt then
            // throws.
            int itemIndex = (int)(sortedList.Count() * rate_percent);
            return sortedList.ElementAt(itemIndex);
        }
    }
}
