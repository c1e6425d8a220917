/*
 * Writes YCVImage pixel data to TIFF files through the WPF TIFF encoder and builds the EXIF
 * metadata that goes with them. MakeExifMetadata stores description strings, already encoded by
 * the caller, in the ImageDescription and MakerNote tags, the two tags
 * YCVImageLoader.GetImageDescription reads back. It also adds camera, time and resolution tags.
 * SaveTiffImage takes that result, wraps the pixel array in a bitmap and encodes one frame with
 * the metadata. SaveTiffDebug writes the pixels as plain Gray16 without any metadata.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// YCV画像イメージを画像ファイルに書き込む
    /// </summary>
    public class YCVImageWriter
    {
        /// <summary>
        /// YCV画像イメージをファイルに書き込む
        /// </summary>
        /// <param name="ycvImage">YCV画像イメージ</param>
        /// <param name="imageFileNameFullPath">書き込み先のファイル名。指定したときは、ycvImage.DescriptionのFileNameFullPathは上書きされる。</param>
        /// <param name="tiffMetadata">書き込むEXIF情報</param>
        public static void SaveTiffImage(YCVImage ycvImage, string imageFileNameFullPath = "", BitmapMetadata tiffMetadata = null, TiffCompressOption compress = TiffCompressOption.None)
        {
            // A non-empty path overwrites the path in the image's own description, so the caller's
            // Description changes as a side effect. An empty path keeps the stored one.
            ycvImage.Description.FileNameFullPath = string.IsNullOrEmpty(imageFileNameFullPath) ? ycvImage.Description.FileNameFullPath : imageFileNameFullPath;

            // Row stride is width × bits per pixel / 8 with integer division. Gray16 at width 2048
            // gives 4096 bytes.
            var bitmapImage = BitmapSource.Create(ycvImage.Width, ycvImage.Height, YCVImage.Dpi, YCVImage.Dpi, ycvImage.Description.PixelFormat, null, ycvImage.data, ycvImage.Width * ycvImage.Description.PixelFormat.BitsPerPixel / 8);

            try
            {
                // FileMode.Create replaces any existing file at that path.
                using (var stream = new FileStream(ycvImage.Description.FileNameFullPath, FileMode.Create))
                {
                    var encoder = new TiffBitmapEncoder
                    {
                        Compression = compress
                    };
                    // Passing MakeExifMetadata output here lets the loader read the description
                    // back from the saved file.
                    encoder.Frames.Add(BitmapFrame.Create(bitmapImage, null, tiffMetadata, null));
                    encoder.Save(stream);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// TiffメタデータをExifスキームで生成する。この処理だけではTiffメタデータにはならない。
        /// ImageDescriptionのDescriptionのメタ情報をそれぞれExif.MakerNoteと
        /// Exif.ImageDescriptionに格納し、SaveTiffImageのtif保存メソッドで使われるビットマップエンコーダに渡すことで、Tiffメタデータと
        /// しての記述が確定する。
        /// </summary>
        /// <param name="Description"></param>
        /// <param name="tag270"></param>
        /// <param name="makerNote"></param>
        /// <param name="company"></param>
        /// <param name="product"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static BitmapMetadata MakeExifMetadata(ImageDescription Description, string tag270, string makerNote, string company = "Welbetor Electric Coporation", string product = "", string model = "")
        {
            var img_metadata = new BitmapMetadata("tiff");

            // tag270 and makerNote arrive already encoded; the Description argument feeds only the
            // other tags below.
            img_metadata.SetQuery(Exif.ImageDescription.Query, tag270);            
            img_metadata.SetQuery(Exif.MakerNote.Query, makerNote);

            img_metadata.SetQuery(Exif.ExifVersion.Query, "0220");
            img_metadata.SetQuery(Exif.ImageUniqueID.Query, Description.UUID.ToString());
            img_metadata.SetQuery(Exif.Make.Query, company);
            img_metadata.SetQuery(Exif.Model.Query, model);
            img_metadata.SetQuery(Exif.Software.Query, product);

            // Exposure time in milliseconds is cast to uint, so any fractional part is dropped
            // before conversion to a rational.
            img_metadata.SetQuery(Exif.ExposureTime.Query, Exif.CreateUnsignedRationalFromMilliSeconds((uint)Description.ExpotureTime_ms));
            // One sample per pixel at the pixel format's full bit depth marks a single-channel
            // image.
            img_metadata.SetQuery(Exif.BitsPerSample.Query, Description.PixelFormat.BitsPerPixel);
            img_metadata.SetQuery(Exif.SamplesPerPixel.Query, 1);
            img_metadata.SetQuery(Exif.DateTimeOriginal.Query, Exif.CreateTimeStamp(Description.TimeStamp));
            img_metadata.SetQuery(Exif.DateTimeDigitized.Query, Exif.CreateTimeStamp(Description.TimeStamp));

            // In EXIF, unit 3 is centimetres, matching the centi-from-micron conversion below. X
            // and Y get the same value because a single XY resolution covers both axes.
            img_metadata.SetQuery(Exif.FocalPlaneResolutionUnit.ToString(), 3);
            img_metadata.SetQuery(Exif.FocalPlaneXResolution.Query, Exif.CreateUnsignedRationalCentiFromMicron(Description.XYResolution_um));
            img_metadata.SetQuery(Exif.FocalPlaneYResolution.Query, Exif.CreateUnsignedRationalCentiFromMicron(Description.XYResolution_um));

            return img_metadata;
        }

        /// <summary>
        /// 内部デバッグ用：Tiff画像保存
        /// </summary>
        /// <param name="ycvImage"></param>
        /// <param name="path"></param>
        public static void SaveTiffDebug(YCVImage ycvImage, string path)
        {
            // Always 96 dpi, Gray16 and uncompressed, whatever the description says, and written
            // without metadata, so the file holds neither tag that GetImageDescription looks for.
            var bitmapImage = BitmapSource.Create(ycvImage.Width, ycvImage.Height, 96, 96,
                PixelFormats.Gray16, null, ycvImage.data, ycvImage.Width * PixelFormats.Gray16.BitsPerPixel / 8);
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var encoder = new TiffBitmapEncoder
                {
                    Compression = TiffCompressOption.None,
                };
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(stream);
            }
        }
    }
}
