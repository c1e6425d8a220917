/*
 * Scores a two-dimensional Gaussian, given as parameters, against the image in SubDataGl by
 * summing squared differences over the image area inside the edge margins. The size, margin, data
 * and threshold properties must be set before any method is called, because every method reads
 * them. TestChi2_rev2 samples every fourth pixel. TestChi2_rev4_Beads uses every pixel that
 * BinaryDataGl marks with 1 and that lies below the threshold, and CreateTestChi2_rev4_BeadsMask
 * returns that same pixel selection.
 */
using System;

namespace Correction
{
    /// <summary>
    /// ガウス分布 NN * Exp(-0.5*((x - x0)*(x - x0)/(sx*sx) + (y - y0)*(y - y0)/(sy*sy)));
    /// </summary>
    internal class SigmaChi2Model
    {
        int imgXsizeGl;
        int imgYsizeGl;

        /// <summary>
        /// This is the margin in pixels skipped on each side. The loops run from the margin up to
        /// the size minus the margin.
        /// </summary>
        int edgeSkipXGl;
        int edgeSkipYGl;

        /// <summary>
        /// This is the upper limit on SubDataGl values counted as bead pixels. A value equal to or
        /// above it is left out.
        /// </summary>
        double beadsThreshGlHi = 99999;

        /// <summary>
        /// Both arrays are read as [y, x] and must cover at least ImgYsizeGl by ImgXsizeGl.
        /// </summary>
        double[,] subDataGl;
        int[,] binaryDataGl;

        public int ImgXsizeGl { get => imgXsizeGl; set => imgXsizeGl = value; }
        public int ImgYsizeGl { get => imgYsizeGl; set => imgYsizeGl = value; }
        public int EdgeSkipXGl { get => edgeSkipXGl; set => edgeSkipXGl = value; }
        public int EdgeSkipYGl { get => edgeSkipYGl; set => edgeSkipYGl = value; }
        public double[,] SubDataGl { get => subDataGl; set => subDataGl = value; }
        public int[,] BinaryDataGl { get => binaryDataGl; set => binaryDataGl = value; }
        public double BeadsThreshGlHi { get => beadsThreshGlHi; set => beadsThreshGlHi = value; }

        //// FCSに用いる基本フィッテイング関数
        public double TestChi2_rev2(double[] par)
        {
            // The loop samples every fourth pixel in each direction. For example, width 20 with
            // margin 2 visits x = 2, 6, 10 and 14.
            int skipX = 4;
            int skipY = 4;

            double chi2 = 0, para = 0;
            double L;

            for (int y = edgeSkipYGl; y < ((imgYsizeGl - edgeSkipYGl)); y = y + skipY)
                for (int x = edgeSkipXGl; x < ((imgXsizeGl - edgeSkipXGl)); x = x + skipX)
                {
                    // par[0] is the amplitude, par[1] and par[2] are the sigmas, and par[3] and
                    // par[4] are the centre, as in the class formula. L is the Gaussian's exponent
                    // at (x, y).
                    L = -0.5 * ((x - par[3]) * (x - par[3]) / (par[1] * par[1]) + (y - par[4]) * (y - par[4]) / (par[2] * par[2]));
                    para = par[0] * (Math.Exp(L));
                    chi2 += (para - subDataGl[y, x]) * (para - subDataGl[y, x]);
                }
            return chi2;
        }


        /// <summary>
        /// This forms the same sum as TestChi2_rev2, but over every interior pixel where
        /// BinaryDataGl is 1 and the value is below BeadsThreshGlHi.
        /// </summary>
        public double TestChi2_rev4_Beads(double[] par)
        {
            int skipX = 1;
            int skipY = 1;

            double chi2 = 0, para = 0;
            double L;

            for (int y = edgeSkipYGl; y < ((imgYsizeGl - edgeSkipYGl)); y = y + skipY)
                for (int x = edgeSkipXGl; x < ((imgXsizeGl - edgeSkipXGl)); x = x + skipX)
                {
                    if ((binaryDataGl[y, x] == 1) && (subDataGl[y, x] < beadsThreshGlHi))
                    {

                        L = -0.5 * ((x - par[3]) * (x - par[3]) / (par[1] * par[1]) + (y - par[4]) * (y - par[4]) / (par[2] * par[2]));
                        para = par[0] * (Math.Exp(L));
                        chi2 += (para - subDataGl[y, x]) * (para - subDataGl[y, x]);
                    }
                }
            return chi2;
        }

        /// <summary>
        /// Marks the pixels that TestChi2_rev4_Beads includes. Entries in the edge margins stay
        /// false, because a new bool array starts all false.
        /// </summary>
        public bool[,] CreateTestChi2_rev4_BeadsMask()
        {
            bool[,] beadsMaskData = new bool[imgYsizeGl, imgXsizeGl];

            for (int y = edgeSkipYGl; y < ((imgYsizeGl - edgeSkipYGl)); y = y + 1)
                for (int x = edgeSkipXGl; x < ((imgXsizeGl - edgeSkipXGl)); x = x + 1)
                {
                    beadsMaskData[y, x] = (binaryDataGl[y, x] == 1) && (subDataGl[y, x] < beadsThreshGlHi);
                }

            return beadsMaskData;
        }


    }

}
