using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Wraps given YCVImage and add some extra functions
    /// provide image processing functions to YCVImage
    /// </summary>
    public static class YCVImageWrapper
    {
        /// <summary>
        /// set GetChannelFromChannelNumberDeleg delegate
        /// to get corresponding imaging channel setting
        /// </summary>
        public static Func<int, Channel> GetChannelFromChannelNumberDeleg { get; set; }

        /// <summary>
        /// Requires GetChannelFromChannelNumberDeleg to be set first; otherwise this throws.
        /// </summary>
        public static Channel GetChannel(this YCVImage img)
        {
            return GetChannelFromChannelNumberDeleg(img.Description.ChannelNumber);
        }

        /// <summary>
        /// converts YCVImage to BitmapSource with using pseudo color look up table
        /// </summary>
        public static BitmapSource ToPseudoColeredBitmap(this YCVImage img)
        {
            var targetChannel = GetChannelFromChannelNumberDeleg(img.Description.ChannelNumber);
            // A zero bit depth is treated as 16 bits, so a 16-bit image gets a 65536-entry table.
            var bpp = img.Description.PixelFormat.BitsPerPixel == 0 ? 16 : img.Description.PixelFormat.BitsPerPixel;
            uint[] lut = new uint[(int)Math.Pow(2, bpp)];

            // This table maker receives the raw bit depth, not the value defaulted to 16 above.
            var maker2 = new BGRA32LUTMaker(img.Description.PixelFormat.BitsPerPixel);
            // In auto mode the contrast range comes from the image's own intensity range;
            // otherwise it uses the channel's fixed contrast settings.
            var min = targetChannel.ViewSetting.IsAuto ?
                            img.Description.MinIntensity
                            : targetChannel.ViewSetting.MinContrast;
            var max = targetChannel.ViewSetting.IsAuto ?
                            img.Description.MaxIntensity
                            : targetChannel.ViewSetting.MaxContrast;

            // make color look up table
            lut = maker2.GenLUT(min, max);

            // convert to colored image array
            var rgbData = RGBMaker.SingleGray16ToColor24(img.data, lut);  //pseudo coloring

            // Pbgra32 uses 4 bytes per pixel, so the stride is Width * 4 bytes, for example 2048
            // bytes for a 512-pixel-wide image.
            PixelFormat rgbbPixelFormat = PixelFormats.Pbgra32;
            int rgbStride = (img.Width * rgbbPixelFormat.BitsPerPixel) / 8;
            var dpi = YCVImage.Dpi;
            return BitmapSource.Create(img.Width, img.Height, dpi, dpi, rgbbPixelFormat, null, rgbData, rgbStride);
        }

        public static BitmapSource ToGrayScaledBitmap(this YCVImage img)
        {
            var ch = GetChannelFromChannelNumberDeleg(img.Description.ChannelNumber);
            return ToGrayScaledBitmap(img, ch);
        }

        public static BitmapSource ToGrayScaledBitmap(this YCVImage img, Channel ch)
        {
            // A zero bit depth is treated as 16 bits, so the table has 2^bpp entries, one for
            // every raw intensity value.
            var bpp = img.Description.PixelFormat.BitsPerPixel == 0 ? 16 : img.Description.PixelFormat.BitsPerPixel;
            byte[] lut = new byte[(int)System.Math.Pow(2, bpp)];

            var gray8LutMaker = new Gray8LUTMaker(img.Description.PixelFormat.BitsPerPixel);

            var min = ch.ViewSetting.IsAuto ?
                      img.Description.MinIntensity
                      : ch.ViewSetting.MinContrast;
            var max = ch.ViewSetting.IsAuto ?
                      img.Description.MaxIntensity
                      : ch.ViewSetting.MaxContrast;

            // Maps each raw intensity between min and max onto a single display byte.
            gray8LutMaker.GenLUT(ref lut, min, max);   // make look up table

            var gray8Data = ContrastEnhancer.Gray16ToGray8(img.data, lut); //converting using look up table
            PixelFormat BitsPerPixel = PixelFormats.Gray8;
            // Gray8 uses one byte per pixel, so the stride equals the image width.
            int stride = (img.Width * BitsPerPixel.BitsPerPixel) / 8;
            var dpi = YCVImage.Dpi;
            return BitmapSource.Create(img.Width, img.Height, dpi, dpi, BitsPerPixel, null, gray8Data, stride);
        }

        // Channel knows the min, max value
        // but passed by arguments to keep safe
        public static BitmapSource ToGrayScaledBitmap(this YCVImage img, int min, int max)
        {
            // This table is sized by the bit count itself, not by 2^bits as in the other
            // overloads.
            byte[] lut = new byte[img.Description.PixelFormat.BitsPerPixel];

            var gray8LutMaker = new Gray8LUTMaker(img.Description.PixelFormat.BitsPerPixel);
            gray8LutMaker.GenLUT(ref lut, min, max);   // make look up table

            PixelFormat BitsPerPixel = PixelFormats.Gray8;
            var bytesPerPixel = BitsPerPixel.BitsPerPixel / 8;
            var stride = img.Width * bytesPerPixel;
            var dpi = YCVImage.Dpi;

            var gray8Data = ContrastEnhancer.Gray16ToGray8(img.data, lut); //converting using look up table
            return BitmapSource.Create(img.Width, img.Height, dpi, dpi, BitsPerPixel, null, gray8Data, stride);
        }
    }
}
