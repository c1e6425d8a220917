/*
 * Counts the decimal places a decimal shows once trailing zeros are trimmed: 2.500 gives 1, and
 * 100 gives 0.
 */
using System;

namespace Welbetor.LS.PF.Utility
{
    public class MathUtil
    {
        // (2034.0000000000000000000000000400)
        public static Int32 GetPrecision(Decimal price)
        {

            var str = price.ToString().TrimEnd('0');

            var index = str.IndexOf('.');
            if (index == -1) return 0;

            return str.Substring(index + 1).Length;
        }
    }
}
