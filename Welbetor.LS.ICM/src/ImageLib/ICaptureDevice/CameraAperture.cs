/*
 * Holds process-wide numerical aperture factors and uses them to shrink a pixel count, rounding
 * the result down to a multiple of the largest binning. Because the factors are static, changing
 * one affects every later reading by any caller.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    public static class CameraAperture
    {
        public static decimal HolizontalNA
        {
            get { return holizontalNA; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                holizontalNA = value;
            }
        }

        public static decimal VerticalNA
        {
            get { return verticalNA; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                verticalNA = value;
            }
        }

        public static int GetEffectiveHolizontalPixels_pixel(int pixel, int maxBinning)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, and
            // dividing then multiplying truncates to a multiple of maxBinning. For example, 1000 ×
            // 0.8 = 800 with maxBinning 3 gives 798. A maxBinning of zero throws
            // DivideByZeroException.
            return Convert.ToInt32(pixel * HolizontalNA) / maxBinning * maxBinning;
        }

        public static int GetEffectiveVerticalPixels_pixel(int pixel, int maxBinning)
        {
            return Convert.ToInt32(pixel * VerticalNA) / maxBinning * maxBinning;
        }

        /// <summary>
        /// Same formula with a factor supplied by the caller instead of the static ones, and with
        /// no range check on it.
        /// </summary>
        public static int GetEffectivePixels(int pixel, int maxBinning, decimal na)
        {
            return Convert.ToInt32(pixel * na) / maxBinning * maxBinning;
        }

        private static decimal holizontalNA = 1.0M;
        private static decimal verticalNA = 1.0M;
    }
}
