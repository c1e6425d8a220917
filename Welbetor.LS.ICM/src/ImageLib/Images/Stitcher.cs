/*
 * Crops an image to the ROI rectangle in its description using WPF CroppedBitmap. Stitch returns
 * the source unchanged when the ROI is disabled. Otherwise it clones the image, wraps the source
 * pixels in a BitmapSource with the description's pixel format, crops it and copies the result
 * into the clone's resized buffer. Both Crop overloads return their input when
 * IsStitchEnabledImage is false. The overload with para widens the rectangle before cropping.
 */
using System;
using Welbetor.LS.ICM.Util;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// 画像をつなげるクラス
    /// </summary>
    public class Stitcher
    {
        /// <summary>
        /// Welbetorの画像に対して,Stitchをかけ，stitchがついた場合のみCrop後のWelbetorの画像を返す，それ以外はsourceを返す
        /// </summary>
        /// <param name="source">Welbetorの画像</param>
        /// <returns>Welbetorの画像のクローン</returns>
        public YCVImage Stitch(YCVImage source)
        {
            if (!source.Description.IsRoiEnabled)
            {
                return source;
            }
            var ret = source.Clone() as YCVImage;
            // The buffer is resized to the ROI size before CopyPixels fills it, so it holds
            // exactly the cropped pixels.
            Array.Resize(ref ret.data, ret.Description.RoiRectHeight * ret.Description.RoiRectWidth);
            var srcBufferStride = Stride.ConvertTo(source);
            BitmapSource inBitmap = BitmapSource.Create(
                source.Width,
                source.Height,
                YCVImage.Dpi,
                YCVImage.Dpi,
                source.Description.PixelFormat,
                null,
                source.data,
                srcBufferStride);

            var output = this.Crop(inBitmap, source.Description);

            ret.Width = output.PixelWidth;
            ret.Height = output.PixelHeight;
            // The stride is in bytes: width times bits per pixel over 8. A 16-bit format at width
            // 200 gives 400.
            var dstBufferStride = ret.Width * ret.Description.PixelFormat.BitsPerPixel / 8;
            output.CopyPixels(ret.data, dstBufferStride, 0);

            return ret;
        }

        /// <summary>
        /// 入ってきた画像をCropする
        /// </summary>
        /// <param name="source">入ってきた画像</param>
        /// <param name="description">Cropに入ってきた画像情報</param>
        /// <returns></returns>
        public BitmapSource Crop(BitmapSource source, ImageDescription description)
        {
            if (!IsStitchEnabledImage(description))
            {
                return source;
            }

            // A fractional ROI origin is truncated toward zero by the int cast, so 10.7 becomes
            // 10.
            var rect = new Int32Rect { X = (int)description.RoiRectX, Y = (int)description.RoiRectY, Width = description.RoiRectWidth, Height = description.RoiRectHeight };
            return new CroppedBitmap(source, rect);
        }

        /// <summary>
        /// 入ってきた画像をCropする
        /// </summary>
        /// <param name="source">入ってきた画像</param>
        /// <param name="description">Cropに入ってきた画像情報</param>
        /// <returns></returns>
        public BitmapSource Crop(BitmapSource source, ImageDescription description, int para)
        {
            if (!IsStitchEnabledImage(description))
            {
                return source;
            }

            // The rectangle grows by 2·para on every side. With para 3, ROI (100, 50, 200×150)
            // becomes (94, 44, 212×162). The widened rectangle must still fit inside the source
            // bitmap.
            var rect = new Int32Rect { X = (int)description.RoiRectX - (2 * para), Y = (int)description.RoiRectY - (2 * para), Width = description.RoiRectWidth + (4 * para), Height = description.RoiRectHeight + (4 * para) };
            return new CroppedBitmap(source, rect);
        }

        /// <summary>
        /// 画像がタイリング可能かを判定する.
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static bool IsStitchEnabledImage(ImageDescription description)
        {
            // An image can be stitched exactly when its description has the ROI enabled.
            return description.IsRoiEnabled;
        }
    }

}
