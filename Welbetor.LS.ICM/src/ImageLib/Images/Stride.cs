/*
 * Computes the bytes in one image row as width times bits per pixel divided by 8, rounded up, with
 * no further padding. For example, width 5 at 12 bits gives 8 bytes.
 */
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// 画像1行分のバイト数を求める
    /// </summary>
    public class Stride
    {
        public static int ConvertTo(BitmapSource bitmap)
        {
            return GetBytes(bitmap.PixelWidth, bitmap.Format.BitsPerPixel);
        }

        public static int ConvertTo(YCVImage source)
        {
            return GetBytes(source.Width, source.Description.PixelFormat.BitsPerPixel);
        }

        private static int GetBytes(int width, int bitsPerPixel)
        {
            return (width * bitsPerPixel + 7) / 8;
        }
    }
}
