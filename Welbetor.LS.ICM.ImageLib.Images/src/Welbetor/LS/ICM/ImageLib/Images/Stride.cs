/*
 * Gives the unpadded byte length of one pixel row, from either a WPF bitmap or a YCVImage.
 */
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.ImageLib.Images {
    public class Stride {
        public static int ConvertTo(BitmapSource bitmap) {
            return GetBytes(bitmap.PixelWidth, (int)bitmap.Format.BitsPerPixel);
        }
        public static int ConvertTo(YCVImage source) {
            return GetBytes(source.Width, source.Description.PixelFormat.BitsPerPixel);
        }
        /// <summary>
        /// Partial bytes round up: width 5 at 12 bits gives (60 + 7) / 8 = 8 bytes, and at 16 bits
        /// gives 10.
        /// </summary>
        private static int GetBytes(int width, int bitsPerPixel) {
            // treat as 8 bits = 1 byte
            return (width * bitsPerPixel + 7) / 8;
        }
    }
}
