/*
 * Writes YCVImage pixel data to TIFF files and builds the Exif metadata stored with them.
 * SaveTiffImage wraps the image's buffer in a BitmapSource using the pixel format from its
 * description and hands it to SaveTiffFile, which does the encoding and writing for every save
 * path here. MakeExifMetadata returns a metadata object that a caller can pass into SaveTiffImage,
 * where it is attached to the single encoded frame. SaveTiffDebug bypasses the description
 * entirely and writes the raw buffer as Gray16.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class YCVImageWriter
    {
        /// <summary>
        /// The path argument is written into the image's own description before encoding, so that
        /// change stays on the caller's image even if saving then fails.
        /// </summary>
        public static void SaveTiffImage(YCVImage ycvImage, string imageFileNameFullPath = "",
                                         BitmapMetadata tiffMetadata = null, TiffCompressOption compress = TiffCompressOption.None)
        {
            // An empty path keeps the stored name, and SaveTiffFile below is given the resulting
            // stored name.
            ycvImage.Description.FileNameFullPath = String.IsNullOrEmpty(imageFileNameFullPath)
                ? ycvImage.Description.FileNameFullPath : imageFileNameFullPath;

            // The stride is the row width in bytes, for example 1024 pixels at 16 bits per pixel
            // give 2048 bytes; the data array must hold Height rows of that length or
            // BitmapSource.Create throws.
            var bitmap = BitmapSource.Create(
                ycvImage.Width, ycvImage.Height, YCVImage.Dpi, YCVImage.Dpi,
                ycvImage.Description.PixelFormat, null,
                ycvImage.data, ycvImage.Width * ycvImage.Description.PixelFormat.BitsPerPixel /8);

            try{
                SaveTiffFile(bitmap, ycvImage.Description.FileNameFullPath,tiffMetadata,compress);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The description supplies the UUID, exposure time, pixel format, timestamp and
        /// resolution, while tag270 and makerNote are stored as given; the loader reads these two
        /// back, preferring MakerNote when it is present.
        /// </summary>
        public static BitmapMetadata MakeExifMetadata(ImageDescription Description,string tag270, string makerNote,string company= "Example Optics Ltd.", string product = "", string model= "") {
            var metadata = new BitmapMetadata("tiff");
            metadata.SetQuery(Exif.ImageDescription.Query, tag270);
            metadata.SetQuery(Exif.MakerNote.Query, makerNote);
            // The Exif version is written as four ASCII digits, as the Exif tag requires.
            metadata.SetQuery(Exif.ExifVersion.Query, "0220"); // 0220
            metadata.SetQuery(Exif.ImageUniqueID.Query, Description.UUID.ToString());
            metadata.SetQuery(Exif.Make.Query, company);
            metadata.SetQuery(Exif.Model.Query, model);
            metadata.SetQuery(Exif.Software.Query, product);
            // The exposure time is cast to uint, so fractional milliseconds are truncated and
            // negative values wrap.
            metadata.SetQuery(Exif.ExposureTime.Query, Exif.CreateUnsignedRationalFromMilliSeconds((uint)Description.ExpotureTime_ms));
            metadata.SetQuery(Exif.BitsPerSample.Query, Description.PixelFormat.BitsPerPixel);
            metadata.SetQuery(Exif.SamplesPerPixel.Query, 1);
            metadata.SetQuery(Exif.DateTimeOriginal.Query, Exif.CreateTimeStamp(Description.TimeStamp));
            metadata.SetQuery(Exif.DateTimeDigitized.Query, Exif.CreateTimeStamp(Description.TimeStamp));
            metadata.SetQuery(Exif.FocalPlaneResolutionUnit.ToString(), (int)Exif.FocalPlaneResolutionUnitEnum.CM);
            // The resolution unit set just above is centimetres, so the micrometre resolution goes
            // through a conversion helper for both axes.
            metadata.SetQuery(Exif.FocalPlaneXResolution.Query, Exif.CreateUnsignedRationalCentiFromMicron(Description.XYResolution_um));
            metadata.SetQuery(Exif.FocalPlaneYResolution.Query, Exif.CreateUnsignedRationalCentiFromMicron(Description.XYResolution_um));
            return metadata;
        }

        public static void SaveTiffDebug(YCVImage ycvImage, string path) {
            // Pixels are always treated as Gray16 at 96 dpi whatever the description says, so the
            // stride is the width times two bytes.
            var bitmap = BitmapSource.Create(
                ycvImage.Width, ycvImage.Height, 96, 96,
                PixelFormats.Gray16, null,
                ycvImage.data, ycvImage.Width * PixelFormats.Gray16.BitsPerPixel / 8);
                SaveTiffFile(bitmap, path, null, TiffCompressOption.None);
            }

        public static void SaveTiffFile(BitmapSource source, string path, BitmapMetadata metadata = null,
                                        TiffCompressOption compress = TiffCompressOption.None)
        {
            using (var ms = new MemoryStream())
            {
                // Only one frame is encoded, and with null metadata it carries none of the Exif
                // fields built by MakeExifMetadata.
                var encoder = new TiffBitmapEncoder
                {
                    Compression = compress,
                    Frames =
                    {
                        BitmapFrame.Create(source, null, metadata, null)
                    }
                };
                encoder.Save(ms);
                // The encoder writes to memory first. The target file is created or truncated only
                // after encoding has succeeded.
                ms.Seek(0, SeekOrigin.Begin);
                using (var fs = new FileStream(path, System.IO.FileMode.Create))
                {
                    ms.WriteTo(fs);
                }
            }
        }
    }
}
