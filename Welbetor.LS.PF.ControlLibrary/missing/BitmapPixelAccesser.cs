using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// BitmapSource の画素を読む
    /// Written for the build (no part holds it): the call ColorCircleViewModel makes.
    /// </summary>
    public static class BitmapPixelAccesser
    {
        /// <summary>
        /// 全画素の色を [行, 列] の配列で返す
        /// </summary>
        public static PixelColor[,] GetPixels(BitmapSource source)
        {
            // Converting first fixes the layout at 4 bytes per pixel in B, G, R, A order. The
            // stride and offsets below rely on that layout.
            if (source.Format != PixelFormats.Bgra32)
            {
                source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            }

            int width = source.PixelWidth;
            int height = source.PixelHeight;
            // Rows are packed with no padding. Example: width 100 gives stride 400, and pixel x 2,
            // y 1 starts at byte 408.
            int stride = width * 4;
            byte[] bytes = new byte[stride * height];
            source.CopyPixels(bytes, stride, 0);

            // Indexed [y, x], row first.
            var pixels = new PixelColor[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = y * stride + x * 4;
                    pixels[y, x] = new PixelColor { Blue = bytes[i], Green = bytes[i + 1], Red = bytes[i + 2], Alpha = bytes[i + 3] };
                }
            }
            return pixels;
        }
    }
}
