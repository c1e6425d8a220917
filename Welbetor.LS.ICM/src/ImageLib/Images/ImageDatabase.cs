/*
 * Writes each YCVImage as a TIFF file with EXIF metadata that carries its encoded description. It
 * also records the image's indices, positions and relative path as an ImageCursor in an ImageIndex
 * stored as ImageIndex.xml under the source folder. Images are read back by asking the index for
 * the file names that match a cursor and loading each of those files that exists. Open or
 * OpenViewerMode must run before Post or any Get call so the index holds data, and Close or Save
 * ends its use. The two static encoding delegates and the tag-270 flag are shared by every
 * instance and must be set before any save, because both save methods invoke the delegates
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Util;
using System.Windows.Media;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class ImageDatabase
    {
        #region Declarations

        /// <summary>
        /// Root folder for the index file and for every relative image path the Get methods combine
        /// with it.
        /// </summary>
        private string sourceFolder;
        private const string FILE_NAME = "ImageIndex.xml";
        public ImageIndex ImageIndex { get { return imageIndex; } }
        /// <summary>
        /// Starts as an empty index, so the property is not null after construction; Open loads
        /// into this instance and OpenViewerMode swaps it for another.
        /// </summary>
        private ImageIndex imageIndex = new ImageIndex();

        private object syncObj = new object();

        /// <summary>
        /// Only reduced-scale loads use this instance; full-scale loads call static loader methods.
        /// </summary>
        private YCVImageLoader ycvImageLoader = new YCVImageLoader();

        public ImageDatabase(string sourceFolder)
        {
            this.sourceFolder = sourceFolder;
        }

        public string SourceFolder
        {
            get { return sourceFolder; }
        }

        /// <summary>
        /// Produces the string written to tag 270; it is called only when
        /// WriteOriginalDescriptionTag270 is true.
        /// </summary>
        public static Func<YCVImage, string> EncodeImageDescriptionDeligate { get; set; }
        /// <summary>
        /// Produces the MakerNote string and is called on every save, so it must be assigned first
        /// or the save throws NullReferenceException.
        /// </summary>
        public static Func<YCVImage, string> EncodeImageDescriptionOriginalDeligate { get; set; }


        #endregion

        #region Methods

        public void Open()
        {

            // The index file sits directly inside the source folder.
            var filePath = Path.Combine(sourceFolder, FILE_NAME);
            imageIndex.Open(filePath);
        }
        /// <summary>
        /// for YimmView app.
        /// This method overwrite already opend imageIndex with Decoded instance to open that within ViewerMode.
        /// </summary>
        /// <param name="imageIndex">index that replaces the current one</param>
        public void OpenViewerMode(ImageIndex imageIndex)
        {

            // The previous index object is dropped without being closed; later Post, Get, Close
            // and Save calls act on the supplied one.
            this.imageIndex = imageIndex;
        }


        /// <summary>
        /// The TIFF is written before the index entry is added, so if the save throws, no cursor is
        /// recorded for the image.
        /// </summary>
        public void Post(YCVImage ycvImage)
        {
            SaveTiffImage(ycvImage);

            // Single-letter description fields map to named cursor indices: W to WellIndex, T to
            // TimePointIndex, F to FieldIndex, Z to Zindex and C to ChannelIndex. SideRangeY
            // becomes the height and SideRangeX the width. Only the relative path is stored, so
            // the Get methods can resolve files against the folder this database was opened on.
            var insert = new ImageCursor
            {
                GUID = ycvImage.Description.UUID,
                WellIndex = ycvImage.Description.W,
                WellNumber = ycvImage.Description.WellNumber,
                ColumnIndex = ycvImage.Description.ColumnIndex,
                RowIndex = ycvImage.Description.RowIndex,
                TimeStamp = ycvImage.Description.TimeStamp,
                TimePointIndex = ycvImage.Description.T,
                FieldIndex = ycvImage.Description.F,
                Zindex = ycvImage.Description.Z,
                ChannelIndex = ycvImage.Description.C,
                ChannelNumber = ycvImage.Description.ChannelNumber,
                XPos_um = ycvImage.Description.CenterPositionX,
                YPos_um = ycvImage.Description.CenterPositionY,
                ZPos_um = ycvImage.Description.PositionZ,
                LensMagnification = ycvImage.Description.Magnification,
                ImageHeight_um = ycvImage.Description.SideRangeY,
                ImageWidth_um = ycvImage.Description.SideRangeX,
                Mip = ycvImage.Description.Mip,
                Sum = ycvImage.Description.Sum,
                XYResolution_um = ycvImage.Description.XYResolution_um,
                ZResolution_um = ycvImage.Description.ZResolution_um,
                FilePath = ycvImage.Description.FileNameRelativePath
            };
            imageIndex.Add(insert);
        }

        /// <summary>
        /// Writes one uncompressed TIFF frame to Description.FileNameFullPath and replaces any
        /// existing file there, because of FileMode.Create.
        /// </summary>
        public static void SaveTiffImage(YCVImage ycvImage)
        {
            string path = ycvImage.Description.FileNameFullPath;

            // The last argument is the stride in bytes per row: a 2048-pixel Gray16 row gives 2048
            // * 16 / 8 = 4096 bytes and a Gray8 row gives 2048. The data must hold Height rows of
            // that size.
            var bmpSource = BitmapSource.Create(
                 ycvImage.Width,
                 ycvImage.Height,
                 YCVImage.Dpi, YCVImage.Dpi,
                 ycvImage.Description.PixelFormat,
                 null, ycvImage.data,
                 ycvImage.Width * ycvImage.Description.PixelFormat.BitsPerPixel / 8);  // Not ycvImage.Width * 2  for gray 16 need x2 for bytesize of uint16

            // The original encoding always goes to MakerNote; tag 270 gets the other encoding only
            // when the flag is set, and a null there makes MakeExifMetadata skip that tag.
            var description = EncodeImageDescriptionOriginalDeligate(ycvImage);
            var tag270 = WriteOriginalDescriptionTag270 ? EncodeImageDescriptionDeligate(ycvImage) : null;
            var wave = MakeExifMetadata(ycvImage, tag270: tag270, tagMakerNote: description);

            try
            {
                using (var fs = new FileStream(path, FileMode.Create))
                {
                    var encoder = new TiffBitmapEncoder
                    {
                        Compression = TiffCompressOption.None,
                        Frames =
                            {
                                 BitmapFrame.Create(bmpSource, null, wave, null)
                        }
                    };
                    encoder.Save(fs);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Writes the caller's already-built bitmap as a Zip-compressed TIFF, using ycvImage only
        /// for the destination path and the metadata; otherwise it follows the same steps as
        /// SaveTiffImage.
        /// </summary>
        public static void SavePngImage(BitmapSource bmpSource, YCVImage ycvImage)
        {
            string path = ycvImage.Description.FileNameFullPath;
            var description = EncodeImageDescriptionOriginalDeligate(ycvImage);

            var tag270 = WriteOriginalDescriptionTag270 ? EncodeImageDescriptionDeligate(ycvImage) : null;
            var wave = MakeExifMetadata(ycvImage, tag270: tag270, tagMakerNote: description);

            try
            {
                using (var fs = new FileStream(path, FileMode.Create))
                {
                    var encoder = new TiffBitmapEncoder
                    {
                        Compression = TiffCompressOption.Zip,
                        Frames =
                            {
                                 BitmapFrame.Create(bmpSource, null, wave, null)
                        }
                    };
                    encoder.Save(fs);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        #region Tag270

        /// <summary>
        /// Static, so one setting applies to every ImageDatabase and every save in the process; the
        /// default writes tag 270.
        /// </summary>
        static bool writeOriginalDescriptionTag270 = true;
        /// <summary>
        /// When true, the encoded image description is also written to tag 270 (ImageDescription).
        /// The original description is always written to tag 37500 (MakerNote).
        /// </summary>
        public static bool WriteOriginalDescriptionTag270
        {
            get { return writeOriginalDescriptionTag270; }
            set { writeOriginalDescriptionTag270 = value; }
        }

        #endregion

        /// <summary>
        /// Builds a TIFF metadata block in which tag 270 is set only for a non-empty string.
        /// MakerNote, the unique ID from the description UUID, the assembly company and product,
        /// exposure, bit depth, one sample per pixel, both capture timestamps and the focal-plane
        /// resolution are always set.
        /// </summary>
        private static BitmapMetadata MakeExifMetadata(YCVImage ycvImage,
            string tag270,
            string tagMakerNote)
        {
            var meta = new BitmapMetadata("tiff");
            if (!string.IsNullOrEmpty(tag270))
            {
                meta.SetQuery(Exif.ImageDescription.Query, tag270);
            }
            meta.SetQuery(Exif.MakerNote.Query, tagMakerNote);

            meta.SetQuery(Exif.ExifVersion.Query, "0220");
            meta.SetQuery(Exif.ImageUniqueID.Query, ycvImage.Description.UUID.ToString());
            meta.SetQuery(Exif.Make.Query, Company);
            meta.SetQuery(Exif.Model.Query, "CQ1");
            meta.SetQuery(Exif.Software.Query, Product);
            // The exposure in milliseconds is cast to uint before the Exif helper turns it into an
            // unsigned rational.
            meta.SetQuery(Exif.ExposureTime.Query, Exif.CreateUnsignedRationalFromMilliSeconds((uint)ycvImage.Description.ExpotureTime_ms));
            meta.SetQuery(Exif.BitsPerSample.Query, ycvImage.Description.PixelFormat.BitsPerPixel);
            meta.SetQuery(Exif.SamplesPerPixel.Query, 1);
            meta.SetQuery(Exif.DateTimeOriginal.Query, Exif.CreateTimeStamp(ycvImage.Description.TimeStamp));
            meta.SetQuery(Exif.DateTimeDigitized.Query, Exif.CreateTimeStamp(ycvImage.Description.TimeStamp));
            meta.SetQuery(Exif.FocalPlaneResolutionUnit.ToString(), 3); //[1]None  [2]Inch [3]Centimeter  [4]Millimeter  [5]Micrometer
            // X and Y both take XYResolution_um, which the Exif helper converts to go with unit
            // code 3.
            meta.SetQuery(Exif.FocalPlaneXResolution.Query,
                Exif.CreateUnsignedRationalCentiFromMicron(ycvImage.Description.XYResolution_um));
            meta.SetQuery(Exif.FocalPlaneYResolution.Query,
                Exif.CreateUnsignedRationalCentiFromMicron(ycvImage.Description.XYResolution_um));
            return meta;
        }

        static string Company => company;
        static string Product => product;
        /// <summary>
        /// Read once from the assembly attributes through VersionInfoCollecter when the class is
        /// first used, then shared by all saves.
        /// </summary>
        static string company = VersionInfoCollecter.AssemblyCompany;
        static string product = VersionInfoCollecter.AssemblyProduct;

        #region Images Read, Post

        // 外部からYCVImageを取得するのは、極力避け、代わりにまず、カーソルを取得する。 
        public List<Images.YCVImage> GetImage(ImageCursor cursor)
        {
            // A reduced scale of 1 selects the full-resolution loader.
            return GetImage(cursor, reducedScale: 1);
        }
        /// <summary>
        /// Returns one image per indexed file that matches the cursor and exists on disk, in the
        /// index's order. Missing files are skipped silently. A FileFormatException shows a message
        /// box and skips that file, while any other exception propagates. The loader receives the
        /// inverse of reducedScale, so reducedScale 4 loads at 0.25 size. An empty list means
        /// nothing matched or nothing could be loaded.
        /// </summary>
        public List<Images.YCVImage> GetImage(ImageCursor cursor, double reducedScale, YCVImageLoader.BinningMethod method = YCVImageLoader.BinningMethod.Average)
        {
            var images = new List<YCVImage>();
            foreach (var fileName in imageIndex.GetImageFileNames(cursor))
            {
                var path = Path.Combine(sourceFolder, fileName);
                if (!File.Exists(path)) continue;
                YCVImage ycvImage = null;
                try
                {
                    // Exact comparison: only a value of exactly 1.0 takes the unscaled path, so
                    // 0.999 is still scaled.
                    if (reducedScale == 1)
                    {
                        ycvImage = YCVImageLoader.LoadFromTiffFileOrg(path);
                    }
                    else
                    {
                        ycvImage = ycvImageLoader.LoadFromTiffFileScaled(path, 1.0 / reducedScale, null, method);
                    }
                    images.Add(ycvImage);
                }
                catch (FileFormatException ex)
                {
                    MessageBox.Show(ex.Message, "Image File Loader", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            return images;
        }
        /// <summary>
        /// Same lookup as GetImage, but with no exception handling and the loader's default binning
        /// method. Each loaded file's full path is appended to listFilePath, so its new entries
        /// follow the order of the returned images. The list must already exist; the ref parameter
        /// is never reassigned.
        /// </summary>
        public List<Images.YCVImage> GetImageWithPath(ImageCursor cursor, double reducedScale, ref List<string> listFilePath)
        {
            var images = new List<YCVImage>();
            foreach (var fileName in imageIndex.GetImageFileNames(cursor))
            {
                var path = Path.Combine(sourceFolder, fileName);
                if (!File.Exists(path)) continue;
                YCVImage ycvImage = null;

                if (reducedScale == 1)
                {
                    ycvImage = YCVImageLoader.LoadFromTiffFileOrg(path);
                }
                else
                {
                    ycvImage = ycvImageLoader.LoadFromTiffFileScaled(path, 1.0 / reducedScale, null);
                }
                listFilePath.Add(path);
                images.Add(ycvImage);
            }

            return images;
        }

        /// <summary>
        /// Loads the cursor's images once per field index and groups them by channel number across
        /// all fields. Each channel's list is then joined into one image by
        /// ImageUtility.GetJointedYCVImage using indeX and indexY, so the result holds one montage
        /// per channel found. Within a channel the images follow the order of fieldIndexs, and an
        /// empty fieldIndexs gives an empty result.
        /// </summary>
        public List<Images.YCVImage> GetMontageImage(ImageCursor cursor, List<int> fieldIndexs, List<int> indeX, List<int> indexY, double reducedScale)
        {
            var montageImages = new List<YCVImage>();
            var channelizeImages = new Dictionary<int, List<YCVImage>>();
            foreach (var fieldZ in fieldIndexs)
            {
                // This writes to the caller's cursor, which keeps the last field index after the
                // call.
                cursor.FieldIndex = fieldZ;

                foreach (var img in GetImage(cursor, reducedScale))
                {
                    if (!channelizeImages.ContainsKey(img.Description.ChannelNumber))
                    {
                        channelizeImages[img.Description.ChannelNumber] = new List<YCVImage>();
                    }
                    channelizeImages[img.Description.ChannelNumber].Add(img);
                }
            }

            foreach (var field in channelizeImages.Values)
            {

                montageImages.Add(ImageUtility.GetJointedYCVImage(field, indeX, indexY));
            }
            return montageImages;
        }
        /// <summary>
        /// Defaults to full resolution; doCrop chooses between trimmed and untrimmed loading later.
        /// </summary>
        public List<Images.YCVImage> GetDyanmicImage(ImageCursor cursor, bool doCrop = true)
        {
            return GetDyanmicImage(cursor, reducedScale: 1, doCrop: doCrop);
        }

        /// <summary>
        /// Creates a DynamicYCVImage for each matching file without reading its pixels here. The
        /// object gets the path, scale, binning method, crop flag, a description reader and
        /// LoadYCVImage, so loading is deferred to it. File existence is checked only at this
        /// point.
        /// </summary>
        public List<Images.YCVImage> GetDyanmicImage(ImageCursor cursor, double reducedScale, YCVImageLoader.BinningMethod method = YCVImageLoader.BinningMethod.Average, bool doCrop = true)
        {
            var images = new List<YCVImage>();
            foreach (var fileName in imageIndex.GetImageFileNames(cursor))
            {
                var path = Path.Combine(sourceFolder, fileName);
                if (!File.Exists(path)) continue;
                var d = new DynamicYCVImage(path, reducedScale, method, doCrop, YCVImageLoader.GetImageDescription, LoadYCVImage);

                images.Add(d);
            }

            return images;
        }
        /// <summary>
        /// Picks one of four loader calls from doCrop and from whether reducedScale is exactly 1;
        /// without crop the WithoutTrimming variants are used. A FileFormatException shows a
        /// message box and the method returns null, so callers must handle a null image.
        /// </summary>
        private YCVImage LoadYCVImage(string path, double reducedScale, YCVImageLoader.BinningMethod method, bool doCrop = true)
        {
            YCVImage ycvImage = null;
            try
            {
                if (doCrop)
                {
                    if (reducedScale == 1)
                    {
                        ycvImage = YCVImageLoader.LoadFromTiffFileOrg(path);
                    }
                    else
                    {

                        ycvImage = ycvImageLoader.LoadFromTiffFileScaled(path, 1.0 / reducedScale, null, method);
                    }
                }
                else
                {
                    if (reducedScale == 1)
                    {
                        ycvImage = YCVImageLoader.LoadFromTiffFileOrgWithoutTrimming(path);
                    }
                    else
                    {
                        ycvImage = ycvImageLoader.LoadFromTiffFileScaledWithoutTrimming(path, 1.0 / reducedScale, null, method);
                    }
                }
            }
            catch (FileFormatException ex)
            {
                MessageBox.Show(ex.Message, "Image File Loader", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return ycvImage;
        }
        #endregion
        #region Sytem Behaviar Overloading
        /// <summary>
        /// Skips the call when the index reference is null, which OpenViewerMode allows by
        /// accepting null.
        /// </summary>
        public void Close()
        {
            if (imageIndex != null)
            {
                imageIndex.Close();
            }
        }

        /// <summary>
        /// Makes the same ImageIndex.Close call as Close, without the null test.
        /// </summary>
        public void Save()
        {
            imageIndex.Close();
        }


        #endregion

        #endregion

    }

}
