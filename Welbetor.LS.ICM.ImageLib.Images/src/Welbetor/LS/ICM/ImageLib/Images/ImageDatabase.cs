/*
 * Stores images as TIFF files under a source folder and keeps an ImageIndex of ImageCursor entries
 * that describe them. Writing goes through Post or the static save methods. These build a
 * BitmapSource from the raw pixel buffer, attach EXIF metadata from MakeExifMetadata and write
 * through YCVImageWriter; Post then also adds a cursor to the index. Reading asks the index for
 * the relative file names that match a cursor, joins each to the source folder and loads the files
 * that exist, either eagerly or wrapped in DynamicYCVImage. Open loads the index file from the
 * folder, while OpenViewerMode swaps in an index object supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Threading;
using Welbetor.LS.ICM.FrameWorkService;


namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// ICMで利用する画像のデータベースを利用するためのクラスです。
    /// </summary>
    public class ImageDatabase
    {
        /// <summary>
        /// Name of the index file, which Open joins to the source folder.
        /// </summary>
        public const string FILE_NAME = "ImageIndex.xml";
        /// <summary>
        /// Static, so this one setting applies to every database in the process. When false, saves
        /// skip EncodeImageDescriptionDeligate and leave TIFF tag 270 out, but the MakerNote is
        /// still written.
        /// </summary>
        private static bool writeOriginalDescriptionTag270 = true;

        /// <summary>
        /// 画像管理用ＸＭＬデータ
        /// </summary>
        public ImageIndex ImageIndex
        {
            get
            {
                return this.imageIndex;
            }
        }

        /// <summary>
        /// OpenViewerMode replaces this whole object, and Close and Save act on whichever instance
        /// is held here at the time.
        /// </summary>
        private ImageIndex imageIndex = new ImageIndex();
        private string sourceFolder;
        private object syncObj = new object();
        /// <summary>
        /// Read once when the class is first used and shared by all instances; it goes into the
        /// EXIF Make tag, and product goes into the Software tag.
        /// </summary>
        private static string company = Util.VersionInfoCollecter.AssemblyCompany;
        private static string product = Util.VersionInfoCollecter.AssemblyProduct;
        /// <summary>
        /// Static and overwritten by every constructor, so the Model tag of each saved file
        /// reflects the most recently constructed database.
        /// </summary>
        private static string model   = "";

        /// <summary>
        /// Used only for scaled loads; full-size loads call the static YCVImageLoader methods
        /// instead.
        /// </summary>
        private YCVImageLoader ycvImageLoader = new YCVImageLoader();

        public ImageDatabase( string sourceFolder, string _model )
        {
            this.sourceFolder = sourceFolder;
            ImageDatabase.model = _model;
        }

        /// <summary>
        /// データベース読み込み先のルートディレクトリを取得します。
        /// </summary>
        public string SourceFolder
        {
            get
            {
                return this.sourceFolder;
            }
        }

        /// <summary>
        /// Produces the tag 270 text. It is called only while WriteOriginalDescriptionTag270 is
        /// true.
        /// </summary>
        public static Func<YCVImage, string> EncodeImageDescriptionDeligate {
            get;
            set;
        }

        /// <summary>
        /// Produces the MakerNote text. Every save path calls it unconditionally, so it must be
        /// assigned before SaveTiffImage, Save8bitTIFFImage, GetImageBinaryToMemoryStream or Post
        /// is used.
        /// </summary>
        public static Func<YCVImage, string> EncodeImageDescriptionOriginalDeligate {
            get;
            set;
        }

        /// <summary>
        /// データベースを開いて作業を始める前に呼びます。
        /// </summary>
        public void Open()
        {
            // For example, a source folder of run1 gives run1\ImageIndex.xml.
            string path = Path.Combine(sourceFolder, ImageDatabase.FILE_NAME);
            imageIndex.Open(path);
        }
        public void OpenViewerMode(ImageIndex imageIndex)
        {
            // No file is opened here. The caller's index object is held by reference, so a later
            // Close on this database closes that same object.
            this.imageIndex = imageIndex;
        }

        /// <summary>
        /// 画像データベースに画像を追加します。
        /// </summary>
        /// <param name="ycvImage">
        /// 追加する画像。
        /// 必要な情報はDescriptionから取得されます。
        /// </param>
        /// <param name="compressOption">TIFFの圧縮方式</param>
        public void Post(YCVImage ycvImage, TiffCompressOption compressOption ) {
            // The file is written before the index entry is added, so if saving throws, the index
            // is left unchanged.
            SaveTiffImage(ycvImage, compressOption);

            // SideRangeX goes to ImageWidth_um and SideRangeY to ImageHeight_um. Keep the same
            // mapping in AddImageIndex so both paths agree.
            ImageCursor cursor = new ImageCursor {
                GUID            = ycvImage.Description.UUID,
                WellIndex       = ycvImage.Description.W,
                WellNumber      = ycvImage.Description.WellNumber,
                ColumnIndex     = ycvImage.Description.ColumnIndex,
                RowIndex        = ycvImage.Description.RowIndex,
                TimeStamp       = ycvImage.Description.TimeStamp,
                TimePointIndex  = ycvImage.Description.T,
                FieldIndex      = ycvImage.Description.F,
                Zindex          = ycvImage.Description.Z,
                ChannelIndex    = ycvImage.Description.C,
                ChannelNumber   = ycvImage.Description.ChannelNumber,
                XPos_um         = ycvImage.Description.CenterPositionX,
                YPos_um         = ycvImage.Description.CenterPositionY,
                ZPos_um         = ycvImage.Description.PositionZ,
                LensMagnification = ycvImage.Description.Magnification,
                ImageHeight_um    = ycvImage.Description.SideRangeY,
                ImageWidth_um     = ycvImage.Description.SideRangeX,
                Mip             = ycvImage.Description.Mip,
                Sum             = ycvImage.Description.Sum,
                XYResolution_um = ycvImage.Description.XYResolution_um,
                ZResolution_um  = ycvImage.Description.ZResolution_um,
                FilePath        = ycvImage.Description.FileNameRelativePath
            };

            imageIndex.Add( cursor );
        }

        /// <summary>
        /// Uses the same field mapping as Post but for an image that is already on disk, and writes
        /// no file.
        /// </summary>
        public void AddImageIndex( ImageDescription description )
        {
            ImageCursor cursor = new ImageCursor
            {
                GUID = description.UUID,
                WellIndex = description.W,
                WellNumber = description.WellNumber,
                ColumnIndex = description.ColumnIndex,
                RowIndex = description.RowIndex,
                TimeStamp = description.TimeStamp,
                TimePointIndex = description.T,
                FieldIndex = description.F,
                Zindex = description.Z,
                ChannelIndex = description.C,
                ChannelNumber = description.ChannelNumber,
                XPos_um = description.CenterPositionX,
                YPos_um = description.CenterPositionY,
                ZPos_um = description.PositionZ,
                LensMagnification = description.Magnification,
                ImageHeight_um = description.SideRangeY,
                ImageWidth_um = description.SideRangeX,
                Mip = description.Mip,
                Sum = description.Sum,
                XYResolution_um = description.XYResolution_um,
                ZResolution_um = description.ZResolution_um,
                FilePath = description.FileNameRelativePath
            };

            imageIndex.Add(cursor);
        }

        /// <summary>
        /// 画像データベースに画像を追加します。
        /// </summary>
        /// <param name="xe">
        /// 追加する画像のインデックス要素
        /// </param>
        public void AddImageIndex(XElement xe)
        {
            // Adds a ready-made XML element straight to the index, without building an
            // ImageCursor.
            imageIndex.Add(xe);
        }

        /// <summary>
        /// TIFF画像バイナリデータへの変換
        /// </summary>
        /// <param name="ycvImage">TIFF画像バイナリデータへの変換する画像</param>
        /// <returns>TIFF画像バイナリデータへの変換する</returns>
        public static MemoryStream GetImageBinaryToMemoryStream( YCVImage ycvImage, TiffCompressOption compressOption ) {

            // 画像の作成
            BitmapSource bitmapSource = BitmapSource.Create( 
                                             ycvImage.Width,
                                             ycvImage.Height,
                                             YCVImage.Dpi,
                                             YCVImage.Dpi,
                                             ycvImage.Description.PixelFormat,
                                             null, 
                                             ycvImage.data,
                                             ycvImage.Width * ycvImage.Description.PixelFormat.BitsPerPixel / 8 );
            // The stride passed to BitmapSource.Create is the row length in bytes: a width of 2048
            // at 16 bits per pixel gives 2048 × 16 / 8 = 4096. tag270 is null whenever the static
            // flag is off, and MakeExifMetadata then omits tag 270.
            string original = EncodeImageDescriptionOriginalDeligate(ycvImage);
            string tag270   = ImageDatabase.WriteOriginalDescriptionTag270 ? EncodeImageDescriptionDeligate(ycvImage) : null;

            BitmapMetadata meta = MakeExifMetadata(ycvImage, tag270, original);

            MemoryStream ms;
            try{
                ms = new MemoryStream();  

                TiffBitmapEncoder encoder = new TiffBitmapEncoder();
                encoder.Compression = compressOption;


                encoder.Frames.Add(BitmapFrame.Create(bitmapSource, null, meta, null));
                encoder.Save( ms );
                // The stream is rewound to position 0 so the caller can read the encoded TIFF from
                // its start. The caller owns the returned stream.
                ms.Seek( 0, SeekOrigin.Begin ); 
            }catch ( Exception ex ) {
                throw ex;
            }

            return ms;

        }
        /// <summary>
        /// 画像のバイナリデータにタグ情報を付けてファイルに保存します。
        /// </summary>
        /// <param name="ycvImage">画像のバイナリデータ</param>
        public static void SaveTiffImage( YCVImage ycvImage, TiffCompressOption compressOption ) {
            // ファイル名
            string path = ycvImage.Description.FileNameFullPath;

            // 画像の作成
            BitmapSource bitmapSource = BitmapSource.Create( 
                                             ycvImage.Width,
                                             ycvImage.Height,
                                             YCVImage.Dpi,
                                             YCVImage.Dpi,
                                             ycvImage.Description.PixelFormat,
                                             null, 
                                             ycvImage.data,
                                             ycvImage.Width * ycvImage.Description.PixelFormat.BitsPerPixel / 8
                                         );

            // Same metadata preparation as in GetImageBinaryToMemoryStream: the MakerNote text is
            // always encoded, and the tag 270 text only when the flag is on.
            string original = EncodeImageDescriptionOriginalDeligate(ycvImage);
            string tag270   = ImageDatabase.WriteOriginalDescriptionTag270 ? EncodeImageDescriptionDeligate(ycvImage) : null;

            BitmapMetadata meta = MakeExifMetadata(ycvImage, tag270, original);

            try {
                // Writes to Description.FileNameFullPath. Any failure reaches the caller on the
                // first attempt, since this path has no retry loop, unlike Save8bitTIFFImage.
                YCVImageWriter.SaveTiffFile( bitmapSource, path, meta, compressOption );
            }
            catch ( Exception ex ) {
                throw ex;
            }
           
        }

        /// <summary>
        /// Saves a BitmapSource the caller has already built, taking the path and metadata from
        /// ycvImage, and retries the write when it fails.
        /// </summary>
        public static void Save8bitTIFFImage( BitmapSource bmpSource, YCVImage ycvImage, TiffCompressOption compressOption = TiffCompressOption.Zip, int retry = 3 ) {
          
            string path = ycvImage.Description.FileNameFullPath;

            string original = EncodeImageDescriptionOriginalDeligate(ycvImage);
            string tag270   = ImageDatabase.WriteOriginalDescriptionTag270 ? EncodeImageDescriptionDeligate(ycvImage) : null;

            BitmapMetadata meta = MakeExifMetadata(ycvImage, tag270, original);

            Exception thrown = null;
            // Tries up to retry times, sleeping 10 ms after each failure. For example, with retry
            // 3, if two attempts fail and the third succeeds, thrown is cleared and nothing is
            // thrown; if all three fail, the last exception is rethrown. With retry 0 or less, no
            // write is attempted and nothing is thrown.
            for ( int i = 0; i < retry; i++ ) {
                try {
                    YCVImageWriter.SaveTiffFile( bmpSource, path, meta, compressOption );
                    thrown = null;
                }
                catch ( Exception ex ) {
                    thrown = ex;
                    Thread.Sleep( 10 );
                    continue;
                }
                break;
            }

            if ( thrown != null ) {
                throw thrown;
            }
        }

        /// <summary>
        /// Sets both the creation time and the last-write time, using the same retry pattern with
        /// five attempts by default. Failures are ignored unless throwException is true, in which
        /// case the last exception is rethrown once every attempt has failed.
        /// </summary>
        public static void UpdateTimeStamp( string path, DateTime time, int retry = 5, bool throwException = false ) {

            Exception thrown = null;
            for ( int i = 0; i < retry; i++ ) {
                try {
                    File.SetCreationTime( path, time );
                    File.SetLastWriteTime( path, time );
                    thrown = null;
                }
                catch ( Exception ex ) {
                    thrown = ex;
                    Thread.Sleep( 10 );
                    continue;
                }
                break;
            }

            if ( throwException && thrown != null ) {
                throw thrown;
            }
        }

        /// <summary>
        /// Sets the file's time stamps back to time after its content (changeType) was rewritten.
        /// </summary>
        public static void UpdateTimeStamp( string path, DateTime time, YCVImage.TimeStampChangeType changeType, int retry = 5, bool throwException = false ) {
            // Forwards path, time, retry and throwException to the retrying overload above.
            UpdateTimeStamp( path, time, retry, throwException );
        }

        /// <summary>
        /// Tiff Tag270 に格納する ImageDescription を書き込むか setter
        /// </summary>
        public static bool WriteOriginalDescriptionTag270 {
            get {
                return writeOriginalDescriptionTag270;
            }
            set {
                writeOriginalDescriptionTag270 = value;
            }
        }

        /// <summary>
        /// Exifのメタデータへの変換
        /// </summary>
        /// <param name="ycvImage">Exifのメタデータへの変換する画像</param>
        /// <returns>Exifのメタデータ</returns>
        private static BitmapMetadata MakeExifMetadata(YCVImage ycvImage, string tag270, string tagMakerNote) {
            BitmapMetadata metaData = new BitmapMetadata( "tiff" );

            // Tag 270 is written only for non-empty text; the text is null whenever
            // WriteOriginalDescriptionTag270 is false.
            if ( !string.IsNullOrEmpty( tag270 ) ) {
                metaData.SetQuery( Exif.ImageDescription.Query, tag270 );
            }

            // The MakerNote is always set, from the text produced by
            // EncodeImageDescriptionOriginalDeligate.
            metaData.SetQuery( Exif.MakerNote.Query, tagMakerNote );
            metaData.SetQuery( Exif.ExifVersion.Query, "0220" );
            metaData.SetQuery( Exif.ImageUniqueID.Query, ycvImage.Description.UUID.ToString() );
            metaData.SetQuery( Exif.Make.Query, Company );
            metaData.SetQuery( Exif.Model.Query, Model );

            metaData.SetQuery(Exif.Software.Query, Product);
            // The exposure time is cast to uint milliseconds before it is converted to an EXIF
            // rational.
            metaData.SetQuery( Exif.ExposureTime.Query, Exif.CreateUnsignedRationalFromMilliSeconds( (uint)ycvImage.Description.ExpotureTime_ms ) );
            // The bit depth comes from the pixel format, and one sample per pixel is declared.
            metaData.SetQuery( Exif.BitsPerSample.Query, ycvImage.Description.PixelFormat.BitsPerPixel );
            metaData.SetQuery( Exif.SamplesPerPixel.Query, 1 );
            // DateTimeOriginal and DateTimeDigitized both come from the same
            // Description.TimeStamp.
            metaData.SetQuery( Exif.DateTimeOriginal.Query, Exif.CreateTimeStamp( ycvImage.Description.TimeStamp ) );
            metaData.SetQuery( Exif.DateTimeDigitized.Query, Exif.CreateTimeStamp( ycvImage.Description.TimeStamp ) );
 
            // In EXIF, a FocalPlaneResolutionUnit of 3 means centimetres, which matches the centi
            // conversion of the micron resolution on the next two lines.
            metaData.SetQuery( Exif.FocalPlaneResolutionUnit.ToString(), 3 );
            metaData.SetQuery( Exif.FocalPlaneXResolution.Query, Exif.CreateUnsignedRationalCentiFromMicron( ycvImage.Description.XYResolution_um ) );
            metaData.SetQuery( Exif.FocalPlaneYResolution.Query, Exif.CreateUnsignedRationalCentiFromMicron( ycvImage.Description.XYResolution_um ) );

            return metaData;
        }
        private static string Company {
            get{
                return company;
            }
        }
        private static string Product {
            get {
                return product;
            }
        }
        private static string Model {
            get {
                return model;
            }
        }

        /// <summary>
        /// 指定された単一条件に合致する画像のリストを返します。
        /// </summary>
        /// <param name="cursor">条件</param>
        /// <returns>画像のリスト。</returns>
        public List<YCVImage> GetImage(ImageCursor cursor)
        {
            // A scale of 1 selects the full-size loader, so the binning method is not applied.
            return GetImage(cursor, 1);
        }

        /// <summary>
        /// 指定された単一条件に合致する画像のリストを返します。
        /// </summary>
        /// <param name="cursor">条件</param>
        /// <param name="reducedScale">
        /// 取得する画像の縮小率
        /// 2.0で長さ2の区間を1つに平均
        /// 1.0で、オリジナルの画像を返します。
        /// </param>
        /// <param name="method">縮小処理でのアルゴリズム</param>
        /// <returns>画像のリスト。</returns>
        public List<YCVImage> GetImage(ImageCursor cursor, double reducedScale, YCVImageLoader.BinningMethod method = YCVImageLoader.BinningMethod.Average) {
            List<YCVImage> images = new List<YCVImage>();

            // The index returns file paths relative to the source folder for every entry matching
            // the cursor.
            List<string> filePathList = imageIndex.GetImageFileNames(cursor);
            foreach ( var file in filePathList ) {
                string path = Path.Combine( sourceFolder, file );
                // Files missing on disk are skipped without notice, so the result can be shorter
                // than the list of matches.
                if ( File.Exists( path ) ) {
                    YCVImage image = null;
                    try {
                        // An exact comparison with 1.0 picks the unscaled loader. Any other value
                        // loads at a factor of 1 / reducedScale; for example, 2.0 becomes 0.5.
                        if ( reducedScale == 1.0 ) {
                            image = YCVImageLoader.LoadFromTiffFileOrg( path );
                        } else {
                            image = ycvImageLoader.LoadFromTiffFileScaled( path, 1.0 / reducedScale, null, method );
                        }
                        images.Add( image );
                    }
                    catch ( System.IO.FileFormatException ex ) {
                        // A FileFormatException shows a message box, is logged, and only that file
                        // is skipped. Any other exception ends the whole call.
                        MessageBox.Show( ex.Message, LocalizeResource.Properties.Resources.MSG_ImageDB_ImageFileLoader,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation
                        );
                        Provider.Current.WriteLog( new HandledException { InnerException = ex } );
                    }
                }
            }
                
            return images;
        }
        /// <summary>
        /// Works like GetImage, but catches nothing, always uses Average binning and also reports
        /// the full path of every loaded file.
        /// </summary>
        public List<YCVImage> GetImageWithPath(ImageCursor cursor, double reducedScale, 
                                               ref List< string > listFilePath) {
            List<YCVImage> images = new List<YCVImage>();

            List<string> filePathList = imageIndex.GetImageFileNames(cursor);
            foreach ( var file in filePathList ) {
                string path = Path.Combine( sourceFolder, file );
                if ( File.Exists( path ) ) {
                    YCVImage image = null;
                    if ( reducedScale == 1.0 ) {
                        image = YCVImageLoader.LoadFromTiffFileOrg( path );
                    } else {
                        image = ycvImageLoader.LoadFromTiffFileScaled( path, 1.0 / reducedScale, null, YCVImageLoader.BinningMethod.Average );
                    }
                    // The path is added in the same iteration as its image, so entries appended by
                    // this call line up with the returned images. The caller's list is appended
                    // to, never cleared.
                    listFilePath.Add( path );
                    images.Add(image);
                }
            }
            
            return images;
        }

        /// <summary>
        /// 指定された条件と視野に合致する画像をチャンネルごとに結合したリストを返します。
        /// </summary>
        /// <param name="cursor">条件</param>
        /// <param name="fieldIndexs">結合する視野のインデックス</param>
        /// <param name="indeX">各視野のX方向の位置</param>
        /// <param name="indexY">各視野のY方向の位置</param>
        /// <param name="reducedScale">
        /// 取得する画像の縮小率
        /// 2.0で長さ2の区間を1つに平均
        /// 1.0で、オリジナルの画像を返します。
        /// </param>
        /// <returns>画像のリスト。</returns>
        public List<YCVImage> GetMontageImage(ImageCursor cursor, List<int> fieldIndexs, List<int> indeX, List<int> indexY, double reducedScale) {
            List<YCVImage> images = new List<YCVImage>();

            var fieldImages = new Dictionary<int, List<YCVImage>>();

            foreach(var fieldIndex in fieldIndexs) {
                // This overwrites the caller's cursor: after the call, its FieldIndex holds the
                // last value in fieldIndexs.
                cursor.FieldIndex = fieldIndex;

                var imgs = GetImage(cursor, reducedScale, YCVImageLoader.BinningMethod.Average);
                foreach(var img in imgs) {
                    // Images are grouped by channel number, and each channel's list keeps the
                    // order in which the fields were visited.
                    if(!fieldImages.ContainsKey(img.Description.ChannelNumber)) {
                        fieldImages[img.Description.ChannelNumber] = new List<YCVImage>();
                    }
                    fieldImages[img.Description.ChannelNumber].Add(img);
                }
            }

            foreach(var chanel in fieldImages.Values) {
                // Produces one jointed image per channel, with indeX and indexY giving the
                // position of each field.
                images.Add(ImageUtility.GetJointedYCVImage(chanel, indeX, indexY));
            }

            return images;
        }

        /// <summary>
        /// 指定された単一条件に合致する画像のリストを返します。
        /// </summary>
        /// <param name="cursor">条件</param>
        /// <param name="doCrop">Crop情報を復元する="True", 復元しない="False"</param>
        /// <returns>画像のリスト。</returns>
        public List<YCVImage> GetDyanmicImage(ImageCursor cursor, bool doCrop = true)
        {
            return GetDyanmicImage(cursor, 1, YCVImageLoader.BinningMethod.Average, doCrop);
        }

        /// <summary>
        /// 指定された単一条件に合致する画像のリストを返します。
        /// </summary>
        /// <param name="cursor">条件</param>
        /// <param name="reducedScale">
        /// 取得する画像の縮小率
        /// 2.0で長さ2の区間を1つに平均
        /// 1.0で、オリジナルの画像を返します。
        /// </param>
        /// <param name="method">縮小処理でのアルゴリズム</param>
        /// <param name="doCrop">Crop情報を復元する="True", 復元しない="False"</param>
        /// <returns>画像のリスト。</returns>
        public List<YCVImage> GetDyanmicImage(ImageCursor cursor, double reducedScale,
            YCVImageLoader.BinningMethod method = YCVImageLoader.BinningMethod.Average, bool doCrop = true )
        {
            List<YCVImage> images = new List<YCVImage>();

            // Maps each matching cursor to its relative file name, so every image keeps the cursor
            // it was found under.
            Dictionary<ImageCursor, string> filePathList = imageIndex.GetImageFileNameDic(cursor);
            foreach (var kvPair in filePathList)
            {
                var file = kvPair.Value;
                var path = Path.Combine(sourceFolder, file);
                if (File.Exists(path))
                {
                    var cur = kvPair.Key;

                    // Hands DynamicYCVImage the path, the cursor, the scale, the binning method
                    // and the crop flag, along with YCVImageLoader.GetImageDescription and
                    // LoadYCVImage as callbacks.
                    DynamicYCVImage image = new DynamicYCVImage(path, cur, reducedScale, method, doCrop, YCVImageLoader.GetImageDescription, LoadYCVImage);

                    images.Add(image);
                }
            }

            return images;
        }

        /// <summary>
        /// With doCrop true, the trimming loaders are used, and with false, the WithoutTrimming
        /// variants. The scale rule is the same as in GetImage. On a FileFormatException, a message
        /// box is shown, the error is logged, and null is returned.
        /// </summary>
        private YCVImage LoadYCVImage(string path, double reducedScale, YCVImageLoader.BinningMethod method, bool doCrop = true)
        {
            YCVImage image = null;

            try
            {
                if (doCrop)
                {
                    if (reducedScale == 1.0)
                    {
                        image = YCVImageLoader.LoadFromTiffFileOrg(path);
                    }
                    else
                    {
                        image = ycvImageLoader.LoadFromTiffFileScaled(path, 1.0 / reducedScale, null, method);
                    }
                }
                else
                {
                    if (reducedScale == 1.0)
                    {
                        image = YCVImageLoader.LoadFromTiffFileOrgWithoutTrimming(path);
                    }
                    else
                    {
                        image = ycvImageLoader.LoadFromTiffFileScaledWithoutTrimming(path, 1.0 / reducedScale, null, method);
                    }
                }
            }
            catch (System.IO.FileFormatException ex)
            {
                MessageBox.Show(ex.Message, LocalizeResource.Properties.Resources.MSG_ImageDB_ImageFileLoader,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation
                );
                Provider.Current.WriteLog(new HandledException { InnerException = ex });
            }

            return image;
        }

        /// <summary>
        /// Databaseを閉じる処理(YCVファイルも自動で閉じられる)
        /// </summary>
        public void Close()
        {
            // Guards against a null index, which OpenViewerMode could have put here.
            if(imageIndex != null)
                imageIndex.Close();
        }
        /// <summary>
        /// Save the XML file of image index
        /// </summary>
        public void Save()
        {
            // Makes the same ImageIndex.Close call as Close, but without the null check.
            imageIndex.Close();
            return;
        }
    }
}
