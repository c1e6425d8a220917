/*
 * Produces 1-based index sequences out of `all` positions: n evenly spaced indices, n centred
 * consecutive indices, or the single centre index.
 */
using System;
using System.Linq;

namespace Welbetor.LS.ICM.Model.Models
{
    public class NumericSequence
    {
        private class Pare : IComparable<Pare>
        {
            public int Index { get; set; }
            public double Val { get; set; }

            public int CompareTo(Pare other)
            {
                return this.Val.CompareTo(other.Val);
            }

            public override string ToString()
            {
                return "i:" + this.Index + ", v:" + this.Val;
            }
        }

        public static int[] GetExpressedSequence(int all, int n)
        {
            // This is the line through (1,1) and (n,all), rounded half up; for example, all=10 and
            // n=4 give a=3 and b=-2, so 1,4,7,10.
            double a = (double)(all - 1) / (double)(n - 1);
            double b = all - a * n;

            int[] ret = new int[n];
            for (int i = 1; i <= n; i++)
            {
                var m = a * i + b;
                ret[i - 1] = (int)(m + 0.5);
            }

            return ret;
        }

        public static int[] GetCenterNSequence(int all, int n)
        {
            // Integer division shifts an uneven margin to the left: all=10 and n=3 give 4,5,6.
            return Enumerable.Range((all - n) / 2 + 1, n).ToArray();
        }

        public static int[] GetCenter1(int all)
        {
            int cent;
            // Even counts take the upper middle: all=10 gives 6, while all=9 gives 5.
            if (all % 2 == 0)
            {
                cent = all / 2 + 1;
            }
            else
            {
                cent = (all + 1) / 2;
            }

            return Enumerable.Range(cent, 1).ToArray();
        }
    }
}
