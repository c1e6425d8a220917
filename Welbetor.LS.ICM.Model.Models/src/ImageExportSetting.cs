/*
 * Holds the options for exporting displayed images: time-point range and thinning step, frame
 * rate, movie format, quality, resolution, pixel format, capture range, saving format and
 * output-folder choices, plus the image width, height, bit depth and window handle passed in by
 * the image display. Each settable property only reads or writes its field, with no validation and
 * no change notification, so callers keep related values consistent. FrameSizeMB is derived: width
 * × height × BitsPerPixel / 8 is computed in integer arithmetic as bytes, then divided by 1024².
 * For example, 1024 × 1024 at 32 bits gives 4194304 bytes, which is 4.0. AviCodecs and QTCodecs
 * only carry the extensions "avi" and "mov".
 */
using System;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Windows;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using System.Windows.Media;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// AVI形式の動画ファイル定義
    /// </summary>
    public class AviCodecs
    {
        /// <summary>
        /// ファイル拡張子
        /// </summary>
        public readonly string FileExtention = "avi";
    }

    /// <summary>
    /// QuickTime形式の動画ファイル定義
    /// </summary>
    public class QTCodecs
    {
        /// <summary>
        /// ファイル拡張子
        /// </summary>
        public readonly string FileExtention = "mov";
    }

    /// <summary>
    /// CV8000の表示用画像を動画ファイルとしてExportするための設定項目を保持するクラス
    /// </summary>
    public class ImageExportSetting
    {
        /// <summary>
        /// 掃引選択の数帳
        /// </summary>
        private int timePointCount = 1;

        /// <summary>
        /// 掃引選択の始まり
        /// </summary>
        private int startTimePoint = 1;

        /// <summary>
        /// 掃引選択の最後
        /// </summary>
        private int endTimePoint = 1;

        /// <summary>
        /// 掃引選択の間引き幅
        /// </summary>
        private int express = 10;

        /// <summary>
        /// 出力ファイルのフレームレート
        /// </summary>
        private decimal frameRate_fps = 7;

        /// <summary>
        /// 動画ファイルの出力形式
        /// </summary>
        private MovieFileFormat fileFormat = MovieFileFormat.Wmv;

        /// <summary>
        /// 出力画質
        /// </summary>
        private decimal quality = 100;

        /// <summary>
        /// 解像度:水平Resolution
        /// </summary>
        private double dpiX = 96.0;
        /// <summary>
        /// 解像度:垂直Resolution
        /// </summary>
        private double dpiY = 96.0;

        /// <summary>
        /// ピクセルフォーマット
        /// </summary>
        private PixelFormat pformat = PixelFormats.Pbgra32;

        /// <summary>
        /// 動画のExport範囲にExpressモードが選択されているかどうかのフラグ
        /// </summary>
        private bool isExpressModeSelected = false;

        /// <summary>
        /// 保存先のフォルダが指定されているかどうかのフラグ
        /// </summary>
        private bool isOutputFolderSpecified = false;

        /// <summary>
        /// 指定された保存先フォルダのパス
        /// </summary>
        private string specifiedFolderPath;

        /// <summary>
        /// 保存先のパス
        /// </summary>
        private string outputFolder = "";

        /// <summary>
        /// 実際の出力フォルダが機能対象のおいて求まっているかどうかのフラグ
        /// </summary>
        private bool isOutputFolderMeasurementResult = true;


        /// <summary>
        /// 画像のファイル名
        /// </summary>
        private string fileName;

        /// <summary>
        /// Image表示コントローラから入力画面へ渡される画像の幅
        /// </summary>
        public int ImageWidth { get; set; }

        /// <summary>
        /// Image表示コントローラから入力画面へ渡される画像の高さ
        /// </summary>
        public int ImageHeight { get; set; }

        /// <summary>
        /// Image表示コントローラから入力画面へ渡されるウィンドウのハンドル値
        /// </summary>
        public IntPtr WindowHandle { get; set; }

        /// <summary>
        /// 出力する画像の範囲(Window or Field)
        /// </summary>
        private ECaptureRange captureRange;

        /// <summary>
        /// Image表示コントローラから渡されるBit Depth
        /// </summary>
        public int BitsPerPixel { get; set; }

        /// <summary>
        /// Calculated Frame Size(MB/frame)を返却。
        /// </summary>
        public double FrameSizeMB { get { return (ImageWidth * ImageHeight * BitsPerPixel / 8) / (Math.Pow(1024, 2)); } }

        /// <summary>
        /// 保存する画像の形式
        /// </summary>
        private EImageSavingFormat imageSavingFormat;

        /// <summary>
        /// 掃引選択の数
        /// </summary>
        public int TimePointCount
        {
            // Starts at 1. The setter stores any value, so a count of zero or a negative count is
            // kept as given.
            get
            {
                return timePointCount;
            }
            set
            {
                this.timePointCount = value;
            }
        }

        /// <summary>
        /// 掃引選択の始まり
        /// </summary>
        public int StartTimePoint
        {
            // Defaults to 1, the same as EndTimePoint, so a fresh instance covers a single time
            // point.
            get
            {
                return startTimePoint;
            }
            set
            {
                this.startTimePoint = value;
            }
        }

        /// <summary>
        /// 掃引選択の最後
        /// </summary>
        public int EndTimePoint
        {
            get
            {
                return endTimePoint;
            }
            // Stored independently of StartTimePoint. Nothing here keeps End at or above Start,
            // and nothing updates TimePointCount.
            set
            {
                this.endTimePoint = value;
            }
        }

        /// <summary>
        /// 動画のExport範囲にExpressモードが選択されているかどうかのフラグ
        /// </summary>
        public bool IsExpressModeSelected
        {
            // False by default. This flag and the Express width are stored separately, and reading
            // Express does not check the flag.
            get
            {
                return isExpressModeSelected;
            }
            set
            {
                isExpressModeSelected = value;
            }
        }

        /// <summary>
        /// 掃引選択の間引き幅
        /// </summary>
        public int Express
        {
            // Defaults to 10. A width of zero or a negative width is accepted as given.
            get
            {
                return express;
            }
            set
            {
                express = value;
            }
        }

        /// <summary>
        /// 出力ファイルのフレームレート
        /// </summary>
        public decimal FrameRate_fps
        {
            // A decimal that defaults to 7 frames per second and is stored without bounds.
            get
            {
                return frameRate_fps;
            }
            set
            {
                frameRate_fps = value;
            }
        }

        /// <summary>
        /// 動画ファイルの出力形式
        /// </summary>
        public MovieFileFormat FileFormat
        {
            // Defaults to MovieFileFormat.Wmv. Changing the format does not alter FileName.
            get
            {
                return fileFormat;
            }
            set
            {
                fileFormat = value;
            }
        }

        /// <summary>
        /// 出力画質
        /// </summary>
        public decimal Quality
        {
            // Defaults to 100. The setter does not check the value against any scale.
            get
            {
                return quality;
            }
            set
            {
                quality = value;
            }
        }

        /// <summary>
        /// 解像度：水平レゾリューション
        /// </summary>
        public double DpiX
        {
            // Horizontal resolution defaults to 96.0 and is set independently of DpiY.
            get
            {
                return dpiX;
            }
            set
            {
                dpiX = value;
            }
        }
        /// <summary>
        /// 解像度：垂直レゾリューション
        /// </summary>
        public double DpiY
        {
            // Vertical resolution also defaults to 96.0. Changing it leaves DpiX as it was.
            get
            {
                return dpiY;
            }
            set
            {
                dpiY = value;
            }
        }

        /// <summary>
        /// ピクセルフォーマット
        /// </summary>
        public PixelFormat Format
        {
            // Defaults to PixelFormats.Pbgra32, a 32-bit format. BitsPerPixel is a separate value
            // that is not updated from this one, so FrameSizeMB uses BitsPerPixel alone.
            get
            {
                return pformat;
            }
            set
            {
                pformat = value;
            }
        }

        /// <summary>
        /// 保存先のパス
        /// </summary>
        public string OutputFolder
        {
            // Starts as an empty string, while SpecifiedFolderPath and FileName start as null.
            get
            {
                return outputFolder;
            }
            set
            {
                outputFolder = value;
            }
        }

        /// <summary>
        /// 実際の出力フォルダが機能対象のおいて求まっているかどうかのフラグ
        /// </summary>
        public bool IsOutputFolderMeasurementResult
        {
            // True by default. The setter does not change IsOutputFolderSpecified or either folder
            // path.
            get
            {
                return isOutputFolderMeasurementResult;
            }
            set
            {
                isOutputFolderMeasurementResult = value;
            }
        }

        /// <summary>
        /// 保存先のフォルダが指定されているかどうかのフラグ
        /// </summary>
        public bool IsOutputFolderSpecified
        {
            // False by default. Setting it does not fill SpecifiedFolderPath, which the caller
            // sets separately.
            get
            {
                return isOutputFolderSpecified;
            }
            set
            {
                isOutputFolderSpecified = value;
            }
        }

        /// <summary>
        /// 指定された保存先フォルダのパス
        /// </summary>
        public string SpecifiedFolderPath
        {
            // Null until a caller assigns it.
            get
            {
                return specifiedFolderPath;
            }
            set
            {
                specifiedFolderPath = value;
            }
        }

        /// <summary>
        /// 画像のファイル名
        /// </summary>
        public string FileName
        {
            // Null until set. It holds only a name and is not combined with OutputFolder here.
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Image出力の撮影範囲(Window or Field)を指定
        /// </summary>
        public ECaptureRange CaptureRange
        {
            // Holds the zero value of ECaptureRange until set.
            get
            {
                return captureRange;
            }
            set
            {
                captureRange = value;
            }
        }

        /// <summary>
        /// 保存する画像の形式
        /// </summary>
        public EImageSavingFormat ImageSavingFormat
        {
            // Holds the zero value of EImageSavingFormat until set.
            get
            {
                return imageSavingFormat;
            }
            set
            {
                imageSavingFormat = value;
            }
        }
    }
}
