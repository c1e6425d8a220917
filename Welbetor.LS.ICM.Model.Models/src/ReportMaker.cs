/*
 * Saves rendered WPF bitmaps to image files and prepares movie writers, naming every output file
 * so that it does not overwrite an existing one. Each public Save method asks one
 * CreateFilenameFor builder for a path and then hands the bitmap to SaveBitmapImage. Each builder
 * first creates the output folder, then tries names with "(1)", "(2)" and so on before the
 * extension until one is free. The CreateMovie_ methods pass a matching movie-name builder as a
 * delegate to CreateMovie, which writes the window handle and chosen name into the caller's
 * ImageExportSetting before MovieWriterMF builds the writer. The three dictionaries are read by
 * indexer only and never changed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models.Report;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// レポートメーカー
    /// </summary>
    public class ReportMaker
    {
        public static readonly string REPORT_DIRECTORY_NAME = "Reports";

        /// <summary>
        /// Extension per still-image format, read by every still-image name builder. A format
        /// missing here makes the indexer throw KeyNotFoundException before any file is written.
        /// </summary>
        private Dictionary<EImageSavingFormat, string> extDic = new Dictionary<EImageSavingFormat, string>()
        {
            { EImageSavingFormat.Png, ".png" },
            { EImageSavingFormat.Jpeg, ".jpg" },
        };

        /// <summary>
        /// Encoder type per format, keyed the same way as extDic. GetBitmapEncoder instantiates one
        /// of these on each save, so no frames carry over from an earlier save. A format must be
        /// added to both dictionaries to be savable.
        /// </summary>
        private Dictionary<EImageSavingFormat, Type> encorderDic = new Dictionary<EImageSavingFormat, Type>()
        {
            { EImageSavingFormat.Png, typeof(PngBitmapEncoder) },
            { EImageSavingFormat.Jpeg, typeof(JpegBitmapEncoder) },
        };

        /// <summary>
        /// Extension per movie container, read only by the movie name builders through
        /// setting.FileFormat. A missing format throws KeyNotFoundException.
        /// </summary>
        private Dictionary<MovieFileFormat, string> movExtDic = new Dictionary<MovieFileFormat, string>()
        {
            { MovieFileFormat.Avi, ".avi" },
            { MovieFileFormat.QuickTime, ".mov" },
            { MovieFileFormat.Wmv, ".wmv" },
            { MovieFileFormat.Mp4, ".mp4" },
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportMaker"/> class.
        /// </summary>
        public ReportMaker()
        {
        }

        /// <summary>
        /// 出力フォルダを作成
        /// </summary>
        /// <param name="outputFolder">作成するフォルダ名</param>
        private void CreateOutputFolder(string outputFolder)
        {
            // CreateDirectory also makes any missing parent folders, so a nested OutputFolder
            // works in one call.
            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }
        }

        /// <summary>
        /// Windowを保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SaveWindow(RenderTargetBitmap renderTargetBitmap, ImageExportSetting setting)
        {
            // The name is chosen, and the folder created, before SaveBitmapImage checks the bitmap
            // for null. A null bitmap can therefore leave an empty folder behind but never a file.
            var fileNameFullPath = CreateFilenameForWindowOrChart(setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// 画像タブの画像を保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SaveImage(RenderTargetBitmap renderTargetBitmap, int wellNumber, int fieldNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            // Builds an Image_ name from the well, field, time and Z values, then saves it in the
            // chosen format.
            var fileNameFullPath = CreateFilenameForImageTab(wellNumber, fieldNumber, zIndex, timePoint, zImageType, setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// Zスタック画像タブのZStack画像を保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SaveZ(RenderTargetBitmap renderTargetBitmap, int wellNumber, int fieldNumber, int timePoint, ImageExportSetting setting)
        {
            // Builds a ZStack_ name, which has no Z part, then saves.
            var fileNameFullPath = CreateFilenameForZTab(wellNumber, fieldNumber, timePoint, setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// Chタブの画像を保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SaveChannel(RenderTargetBitmap renderTargetBitmap, int wellNumber, int fieldNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            // Same path as SaveImage, but with the Channel_ prefix.
            var fileNameFullPath = CreateFilenameForChannelTab(wellNumber, fieldNumber, zIndex, timePoint, zImageType, setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// 画像エリアタブの統合画像を保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="areaNumber">画像エリアNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SaveImageArea(RenderTargetBitmap renderTargetBitmap, int wellNumber, int areaNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            // The area number takes the place of the field number in the name, as A followed by
            // two digits.
            var fileNameFullPath = CreateFilenameForAreaTab(wellNumber, areaNumber, zIndex, timePoint, zImageType, setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// 指定の画像を保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SaveWellPlate(RenderTargetBitmap renderTargetBitmap, int wellNumber, int fieldNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            // The well number is passed on but the Thumbnail_ name builder does not use it.
            var fileNameFullPath = CreateFilenameForWellPlateTab(wellNumber, fieldNumber, zIndex, timePoint, zImageType, setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// PastMapタブの画像を保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        public void SavePastMap(RenderTargetBitmap renderTargetBitmap, int wellNumber, ImageExportSetting setting)
        {
            // The name ignores wellNumber, so maps from different wells get the same base name and
            // are told apart only by the counter suffix.
            var fileNameFullPath = CreateFilenameForPastMapTab(wellNumber, setting);
            SaveBitmapImage(renderTargetBitmap, fileNameFullPath, setting.ImageSavingFormat);
        }

        /// <summary>
        /// Windowのファイル名を作成
        /// </summary>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForWindowOrChart(ImageExportSetting setting)
        {
            // The folder must exist before File.Exists is tried and before File.Create runs in
            // SaveBitmapImage.
            CreateOutputFolder(setting.OutputFolder);

            // count 0 gives the bare name. Each later pass adds "(count)", so the first clash
            // tries "(1)". The loop has no upper limit and ends only when a name is free.
            var count = 0;
            string fileName, filePathFull;
            do
            {
                // CaptureRange's enum name, an underscore, and the current time in yyyyMMdd_HHmmss
                // form, plus suffix and extension. DateTime.Now is read again on each pass, so if
                // the second changes between tries, the retry can carry a new stamp as well as a
                // suffix. The format "(#)" turns 1 into "(1)" and 12 into "(12)".
                fileName = setting.CaptureRange.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// 画像タブのファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForImageTab(int wellNumber, int fieldNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Well 0 drops the W part. For example, well 3, field 12, time 5 and a Slice at
                // index 7 in PNG give Image_W03F012T005Z007.png. The "00" and "000" formats pad
                // but never cut, so well 123 gives W123.
                fileName = "Image_" + (wellNumber == 0 ? "" : "W" + wellNumber.ToString("00")) + "F" + fieldNumber.ToString("000") + "T" + timePoint.ToString("000") + this.GetZNameStr(zIndex, zImageType) + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// Zスタック画像タブのファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForZTab(int wellNumber, int fieldNumber, int timePoint, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Same layout as Image_ without a Z part. Well 0, field 1, time 2 in JPEG give
                // ZStack_F001T002.jpg.
                fileName = "ZStack_" + (wellNumber == 0 ? "" : "W" + wellNumber.ToString("00")) + "F" + fieldNumber.ToString("000") + "T" + timePoint.ToString("000") + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// Chタブのファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForChannelTab(int wellNumber, int fieldNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Same layout as the Image_ name, with the Channel_ prefix. Well 1, field 4, time
                // 0 and Slice 2 give Channel_W01F004T000Z002 plus the extension.
                fileName = "Channel_" + (wellNumber == 0 ? "" : "W" + wellNumber.ToString("00")) + "F" + fieldNumber.ToString("000") + "T" + timePoint.ToString("000") + this.GetZNameStr(zIndex, zImageType) + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// 画像エリアタブのファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="areaNumber">画像エリアNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForAreaTab(int wellNumber, int areaNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // The area is padded to two digits after A, where fields use three after F. Well
                // 2, area 3, time 10 and Slice 0 give AreaImage_W02A03T010Z000 plus the extension.
                fileName = "AreaImage_" + (wellNumber == 0 ? "" : "W" + wellNumber.ToString("00")) + "A" + areaNumber.ToString("00") + "T" + timePoint.ToString("000") + this.GetZNameStr(zIndex, zImageType) + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// マイクロプレートタブのファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="timePoint">タイムポイントNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForWellPlateTab(int wellNumber, int fieldNumber, int zIndex, int timePoint, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // No well part. Field 5, time 1 and Slice 3 give Thumbnail_F005T001Z003, so the
                // same field and time from different wells clash and fall back to the counter.
                fileName = "Thumbnail_F" + fieldNumber.ToString("000") + "T" + timePoint.ToString("000") + this.GetZNameStr(zIndex, zImageType) + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// PastMapタブのファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateFilenameForPastMapTab(int wellNumber, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Only the counter varies, so successive saves go Map_.png, Map_(1).png,
                // Map_(2).png and so on. The bare first name still ends with the underscore.
                fileName = "Map_" + (count > 0 ? count.ToString("(#)") : "") + this.extDic[setting.ImageSavingFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// 画像保存
        /// </summary>
        /// <param name="renderTargetBitmap"><see cref="RenderTargetBitmap"/></param>
        /// <param name="fileNameFullPath">ファイル名</param>
        /// <param name="imageSavingFormat"><see cref="EImageSavingFormat"/></param>
        private void SaveBitmapImage(RenderTargetBitmap renderTargetBitmap, string fileNameFullPath, EImageSavingFormat imageSavingFormat)
        {
            // A null bitmap shows an error box and returns without writing. The caller gets no
            // error signal, so it cannot tell that nothing was saved.
            if (renderTargetBitmap == null)
            {
                MessageBox.Show(Resources.MSG_ReportMaker_ErrorMSG, Resources.COMMON_MSG_Error);
                return;
            }

            var encoder = this.GetBitmapEncoder(imageSavingFormat);
            // The bitmap becomes the encoder's only frame, since each call starts from a fresh
            // encoder.
            encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            // File.Create makes the file, or truncates it if it exists. The using block closes the
            // stream even if encoding throws, which can leave a partial file.
            using (var stream = File.Create(fileNameFullPath))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// 画像保存フォーマットからエンコーダーを作成
        /// </summary>
        /// <param name="imageFormat"><see cref="EImageSavingFormat"/></param>
        /// <returns><see cref="BitmapEncoder"/></returns>
        private BitmapEncoder GetBitmapEncoder(EImageSavingFormat imageFormat)
        {
            // Looks up the encoder type for the format, and throws KeyNotFoundException for a
            // format with no entry. The type must have a public parameterless constructor for
            // Activator to build it.
            var encorderType = this.encorderDic[imageFormat];
            return (BitmapEncoder)Activator.CreateInstance(encorderType);
        }

        /// <summary>
        /// 動画作成（Field対象）
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns><see cref="IMovieWriter"/></returns>
        public IMovieWriter CreateMovie_Field(int wellNumber, int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            // The delegate fixes the Movie_W..F.. naming. Everything else goes through the shared
            // CreateMovie path.
            return this.CreateMovie(wellNumber, fieldNumber, zIndex, zImageType, setting, this.CreateMovieFileName);
        }

        /// <summary>
        /// 動画作成（Area対象）
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="areaNumber">画像エリアNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns><see cref="IMovieWriter"/></returns>
        public IMovieWriter CreateMovie_Area(int wellNumber, int areaNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            // The area number travels through CreateMovie's fieldNumber parameter, and
            // CreateMovieFileName_Area writes it as A plus two digits.
            return this.CreateMovie(wellNumber, areaNumber, zIndex, zImageType, setting, this.CreateMovieFileName_Area);
        }

        /// <summary>
        /// 動画作成（WellPlate対象）
        /// </summary>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns><see cref="IMovieWriter"/></returns>
        public IMovieWriter CreateMovie_MicroPlate(int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            // Well is fixed at 0, and the MicroPlate builder ignores it anyway. Its names match
            // what CreateMovie_Field gives for well 0, and the counter separates them.
            int wellNumber = 0;
            return CreateMovie(wellNumber, fieldNumber, zIndex, zImageType, setting, this.CreateMovieFileName_MicroPlate);
        }

        /// <summary>
        /// 動画作成（Thumbnail対象）
        /// </summary>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns><see cref="IMovieWriter"/></returns>
        public IMovieWriter CreateMovie_Thumbnail(int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            // Well is fixed at 0. The Thumbnail builder uses only the Z part and the time range.
            int wellNumber = 0;
            return CreateMovie(wellNumber, fieldNumber, zIndex, zImageType, setting, this.CreateMovieFileName_Thumbnail);
        }

        /// <summary>
        /// Writes WindowHandle and FileName into the caller's setting object, so they stay changed
        /// after the call. Application.Current and its MainWindow must be reachable when this runs.
        /// The delegate creates the folder and picks the free name before the writer is built.
        /// </summary>
        private IMovieWriter CreateMovie(int wellNumber, int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting, Func<int, int, int, ZImageType, ImageExportSetting, string> createMovieFileNameDlg)
        {
            // ウィンドウのハンドルを取得。
            setting.WindowHandle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;

            // 保存先フォルダの作成とファイル名の作成（すでに存在したらインクリメント）
            setting.FileName = createMovieFileNameDlg(wellNumber, fieldNumber, zIndex, zImageType, setting);

            // The writer is built from the setting after FileName has been filled in, so it
            // receives the name just chosen.
            return MovieWriterMF.CreateMovieWriter(setting);
        }

        /// <summary>
        /// Field動画のファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateMovieFileName(int wellNumber, int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Unlike the still-image names, the Z part comes before T, and T holds the start
                // and end time points. For example, well 2, field 1, Slice 0, times 1 to 10 in MP4
                // give Movie_W02F001Z000T001-010.mp4.
                fileName = "Movie_" + (wellNumber == 0 ? "" : "W" + wellNumber.ToString("00")) + "F" + fieldNumber.ToString("000") + this.GetZNameStr(zIndex, zImageType) + "T" + setting.StartTimePoint.ToString("000") + "-" + setting.EndTimePoint.ToString("000") + (count > 0 ? count.ToString("(#)") : "") + this.movExtDic[setting.FileFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// Area動画のファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="areaNumber">画像エリアNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateMovieFileName_Area(int wellNumber, int areaNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Same as the field movie, with A and two digits in place of F. Well 1, area 4,
                // Slice 2, times 0 to 5 give Movie_W01A04Z002T000-005 plus the extension.
                fileName = "Movie_" + (wellNumber == 0 ? "" : "W" + wellNumber.ToString("00")) + "A" + areaNumber.ToString("00") + this.GetZNameStr(zIndex, zImageType) + "T" + setting.StartTimePoint.ToString("000") + "-" + setting.EndTimePoint.ToString("000") + (count > 0 ? count.ToString("(#)") : "") + this.movExtDic[setting.FileFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// WellPlate動画のファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateMovieFileName_MicroPlate(int wellNumber, int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // No well part, whatever wellNumber holds. Field 3, Slice 1, times 1 to 20 give
                // Movie_F003Z001T001-020 plus the extension.
                fileName = "Movie_" + "F" + fieldNumber.ToString("000") + this.GetZNameStr(zIndex, zImageType) + "T" + setting.StartTimePoint.ToString("000") + "-" + setting.EndTimePoint.ToString("000") + (count > 0 ? count.ToString("(#)") : "") + this.movExtDic[setting.FileFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// Thumbnail動画のファイル名を作成
        /// </summary>
        /// <param name="wellNumber">ウェルNo</param>
        /// <param name="fieldNumber">フィールドNo</param>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <param name="setting"><see cref="ImageExportSetting"/></param>
        /// <returns>作成されたファイル名</returns>
        private string CreateMovieFileName_Thumbnail(int wellNumber, int fieldNumber, int zIndex, ZImageType zImageType, ImageExportSetting setting)
        {
            CreateOutputFolder(setting.OutputFolder);

            var count = 0;
            string fileName, filePathFull;
            do
            {
                // Only the Z part and time range appear. Thumbnail movies with the same Z and
                // range but different fields share a base name and are separated only by the "(n)"
                // counter.
                fileName = "Movie_" + this.GetZNameStr(zIndex, zImageType) + "T" + setting.StartTimePoint.ToString("000") + "-" + setting.EndTimePoint.ToString("000") + (count > 0 ? count.ToString("(#)") : "") + this.movExtDic[setting.FileFormat];
                filePathFull = System.IO.Path.Combine(setting.OutputFolder, fileName);
                ++count;
            }
            while (File.Exists(filePathFull));

            return filePathFull;
        }

        /// <summary>
        /// Zスタック名を定数から取得する
        /// </summary>
        /// <param name="zIndex">ZスタックNo</param>
        /// <param name="zImageType"><see cref="ZImageType"/></param>
        /// <returns>文字列</returns>
        private string GetZNameStr(int zIndex, ZImageType zImageType)
        {
            // Slice gives a 3-digit index such as "Z007"; any other type uses its enum name, e.g.
            // "ZMip" for a value named Mip, and the index is ignored.
            return (zImageType == ZImageType.Slice) ? "Z" + zIndex.ToString("000") : "Z" + zImageType.ToString();
        }
    }
}
