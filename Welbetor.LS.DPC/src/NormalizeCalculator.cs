/*
 * Computes brightness measures of a 16-bit image: GetTotalEnergy sums squared pixel values row by
 * row using the byte stride, and CalcNormalizeEnergyOfPixel turns that sum into a root-mean-square
 * value.
 */
using System;

namespace Welbetor.LS.DPC
{
    public static class NormalizeCalculator
    {
        /// <summary>
        /// 二次元画像のピクセルの規格化明るさを取得
        /// </summary>
        public static unsafe double CalcNormalizeEnergyOfPixel(ushort* src, int width, int height, int strideIn)
        {
            var totalEnergy = GetTotalEnergy(src, width, height, strideIn);

            // 規格化明るさ取得
            var totalPixel = width * height;
            // For 2×2 pixels all equal to 100, the total is 40000; 40000/4 = 10000, giving an RMS
            // of 100.
            return Math.Sqrt(totalEnergy / totalPixel);
        }

        /// <summary>
        /// 総エネルギー量を求める
        /// </summary>
        public static unsafe double GetTotalEnergy(ushort* src, int width, int height, int strideIn)
        {
            var totalEnergy = 0.0;
            var lineOffset = (byte*)src;
            for (int iy = 0; iy < height; iy++)
            {
                var pixelptr = (ushort*)lineOffset;

                for (int ix = 0; ix < width; ix++)
                {
                    // Squaring in double avoids overflow, since a single 65535 squared already
                    // exceeds the int range.
                    var data = (double)pixelptr[ix];
                    totalEnergy += data * data;
                }
                lineOffset += strideIn;
            }
            return totalEnergy;
        }
    }
}
