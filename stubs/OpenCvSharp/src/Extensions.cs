// Stand-in for OpenCvSharp 2.x written for this project: the OpenCvSharp.Extensions conversion to a
// WPF bitmap, and the OpenCvSharp.CPlusPlus namespace that the callers import.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.Extensions
{
    public static class WriteableBitmapConverter
    {
        /// <summary>Copies the image rows into a new 96-dpi bitmap of the given format.</summary>
        public static WriteableBitmap ToWriteableBitmap(this IplImage src, PixelFormat pf)
        {
            var bitmap = new WriteableBitmap(src.Width, src.Height, 96, 96, pf, null);
            bitmap.WritePixels(new Int32Rect(0, 0, src.Width, src.Height), src.ImageData, src.ImageSize, src.WidthStep);
            return bitmap;
        }
    }
}

namespace OpenCvSharp.CPlusPlus
{
    // The callers import this namespace but call none of its members; this marks it in the assembly.
    internal static class NamespaceMarker
    {
    }
}
