/*
 * Keeps two shared fractions of usable sensor area, one horizontal and one vertical. Each starts
 * at 1.0 and is limited to the range 0 to 1. The helpers turn a raw pixel count into an effective
 * count: the count is scaled by a fraction, rounded to an integer and reduced to a multiple of the
 * largest binning. The horizontal and vertical helpers read the static fractions, so a change made
 * anywhere affects every later call, while GetEffectivePixels takes its fraction as an argument.
 */
using System;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラの画引き枚数比を表すクラスです。
    /// </summary>
    public static class CameraAperture
    {
        static decimal holizontalNA = (decimal)1.0;
        static decimal verticalNA = (decimal)1.0;

        /// <summary>
        /// 水平ディレクションの有効画素の割合を取得/設定します。
        /// </summary>
        public static decimal HolizontalNA
        {
            get
            {
                return holizontalNA;
            }
            set
            {
                // Both ends of the range are accepted, and a rejected value leaves the stored
                // fraction as it was.
                if (value < 0 || value > (decimal)1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                holizontalNA = value;
            }
        }

        /// <summary>
        /// 垂直ディレクションの有効画素の割合を取得/設定します。
        /// </summary>
        public static decimal VerticalNA
        {
            get
            {
                return verticalNA;
            }
            set
            {
                if (value < 0 || value > (decimal)1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                verticalNA = value;
            }
        }

        public static int GetEffectiveHolizontalPixels_pixel(int pixel, int maxBinning)
        {
            // For example, 1000 pixels at 0.95 give 950, then 950 / 4 = 237 and 237 * 4 = 948 with
            // maxBinning 4. Convert.ToInt32 rounds halves to even, and a maxBinning of 0 throws
            // DivideByZeroException.
            return Convert.ToInt32((decimal)pixel * HolizontalNA) / maxBinning * maxBinning;
        }

        public static int GetEffectiveVerticalPixels_pixel(int pixel, int maxBinning)
        {
            return Convert.ToInt32((decimal)pixel * VerticalNA) / maxBinning * maxBinning;
        }

        public static int GetEffectivePixels(int pixel, int maxBinning, decimal na)
        {
            return Convert.ToInt32((decimal)pixel * na) / maxBinning * maxBinning;
        }
    }

}
