/*
 * Maps each 16-bit gray sample to an 8-bit value by using the sample itself as an index into a
 * byte lookup table, writing one output byte per input pixel in the same order.
 */
namespace Welbetor.LS.ICM.ImageLib.ImageProcessingLib
{
    /// <summary>
    /// Provide image processing
    /// </summary>
    public class ContrastEnhancer
    {
        /// <summary>
        /// １６ビットのイメージ配列を8ビットの配列に変換する
        /// </summary>
        /// <param name="image"></param>
        /// <param name="LUT"></param>
        /// <returns></returns>
        public static unsafe byte[] Gray16ToGray8(ushort[] image, byte[] LUT)
        {
            int imageLength = image.Length;

            var lengthColor = 1;

            var outPointer = new byte[imageLength * lengthColor];

            fixed (ushort* imagePointer = image)
            {
                ushort* pSrc = imagePointer;
                fixed (byte* dst = outPointer)
                {
                    byte* pDst = dst;
                    // The LUT is indexed by the raw sample value and that managed access is bounds
                    // checked, so a sample beyond the table's end throws; a 65536-entry table
                    // covers every ushort.
                    for (var i = 0; i < imageLength; i++)
                    {
                        *pDst = LUT[*pSrc];
                        pSrc++;
                        pDst++;
                    }
                }
            }
            return outPointer;
        }
    }




}
