using System.Windows.Media.Imaging;

namespace Welbetor.LS.PF.Utility
{
    public static class BitmapEncoderUtil
    {
        /// <summary>
        /// A new encoder for the saving format; each encoder saves once.
        /// </summary>
        public static BitmapEncoder GetBitmapEncoder(EImageSavingFormat format)
        {
            if (format == EImageSavingFormat.JPG)
            {
                return new JpegBitmapEncoder();
            }
            return new PngBitmapEncoder();
        }
    }
}
