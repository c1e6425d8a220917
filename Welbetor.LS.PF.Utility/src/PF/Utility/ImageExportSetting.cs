using System;
using System.Windows;
using System.Windows.Media;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Image export setting, including image size, frame rate, file name, file format, exporting code and express range etc.
    /// </summary>
    public class ImageExportSetting
    {
        /// <summary>
        /// 解析済時刻
        /// </summary>
        private System.Collections.Generic.List<int> analysisedTimePoints = new System.Collections.Generic.List<int>();
        /// <summary>
        /// 解析済み時刻
        /// </summary>
        public System.Collections.Generic.List<int> AnalysisedTimePoints
        {
            // The setter accepts any list, including null, and replaces the default empty list.
            get { return analysisedTimePoints; }
            set { analysisedTimePoints = value; }
        }
        /// <summary>
        /// 時刻数
        /// </summary>
        private int timePointCount = 1;
        /// <summary>
        /// 時刻数
        /// </summary>
        public int TimePointCount
        {
            get { return this.timePointCount; }
            set { this.timePointCount = value; }
        }
        /// <summary>
        /// 開始時刻
        /// </summary>
        private int startTimePoint = 1;
        /// <summary>
        /// 開始時刻
        /// </summary>
        public int StartTimePoint
        {
            get { return this.startTimePoint; }
            set { this.startTimePoint = value; }
        }
        /// <summary>
        /// 終了時刻
        /// </summary>
        private int endTimePoint = 1;
        /// <summary>
        /// 終了時刻
        /// </summary>
        public int EndTimePoint
        {
            get { return this.endTimePoint; }
            set { this.endTimePoint = value; }
        }
        /// <summary>
        /// EXPRESSモード
        /// </summary>
        private bool isExpressModeSelected = false;
        /// <summary>
        /// EXPRESSモード
        /// </summary>
        public bool IsExpressModeSelected
        {
            get { return this.isExpressModeSelected; }
            set { this.isExpressModeSelected = value; }
        }
        /// <summary>
        /// 時刻数間引き数
        /// </summary>
        private int express = 10;
        /// <summary>
        /// 時刻数間引き数
        /// </summary>
        public int Express
        {
            // This defaults to 10. It holds the express thinning count that goes with
            // IsExpressModeSelected.
            get { return this.express; }
            set { this.express = value; }
        }
        /// <summary>
        /// 出力フレームレート
        /// </summary>
        private decimal frameRate_fps = 7.0m;
        /// <summary>
        /// 出力フレームレート
        /// </summary>
        public decimal FrameRate_fps
        {
            // This defaults to 7 fps. The value is decimal, so a fractional rate is allowed here.
            get { return this.frameRate_fps; }
            set { this.frameRate_fps = value; }
        }
        /// <summary>
        /// Image Height
        /// </summary>
        public Int32 ImageHeight { get; set; }
        /// <summary>
        /// 出力画像テータフォーマット
        /// </summary>
        private MovieFileFormat fileFormat = MovieFileFormat.WMV;
        /// <summary>
        /// 出力画像テータフォーマット
        /// </summary>
        public MovieFileFormat FileFormat
        {
            get { return this.fileFormat; }
            set { this.fileFormat = value; }
        }
        /// <summary>
        /// 出力画像品質
        /// </summary>
        private decimal quality = 100m;
        /// <summary>
        /// 出力画像品質
        /// </summary>
        public decimal Quality
        {
            get { return this.quality; }
            set { this.quality = value; }
        }
        /// <summary>
        /// Dpi of x 
        /// </summary>
        private double dpiX = 96; // Display.X
        /// <summary>
        /// Dpi of x 
        /// </summary>
        public double DpiX
        {
            get { return this.dpiX; }
            set { this.dpiX = value; }
        }
        /// <summary>
        /// Dpi of y 
        /// </summary>
        private double dpiY = 96; // Display.Y
        /// <summary>
        /// Dpi of y 
        /// </summary>
        public double DpiY
        {
            get { return this.dpiY; }
            set { this.dpiY = value; }
        }
        /// <summary>
        /// フォーマット
        /// </summary>
        private PixelFormat pformat = PixelFormats.Pbgra32;
        /// <summary>
        /// フォーマット
        /// </summary>
        public PixelFormat Format
        {
            get { return this.pformat; }
            set { this.pformat = value; }
        }
        /// <summary>
        /// 出力フォルダ名
        /// </summary>
        private string outputFolder = "";
        /// <summary>
        /// 出力フォルダ名
        /// </summary>
        public string OutputFolder
        {
            get { return this.outputFolder; }
            set { this.outputFolder = value; }
        }
        /// <summary>
        /// 出力ファイル名
        /// </summary>
        private string fileName;
        /// <summary>
        /// 出力ファイル名
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }
        /// <summary>
        /// 画像横サイズ
        /// </summary>
        public int ImageWidth { get; set; }
        /// <summary>
        /// None of ImageWidth, ImageHeight, WindowHandle and BitsPerPixel has an initializer, so
        /// they start at 0 or IntPtr.Zero.
        /// </summary>
        public IntPtr WindowHandle { get; set; }
        public int BitsPerPixel { get; set; }
        public double FrameSizeMB
        {
            get
            {
                // The width × height × bits product and the division by 8 are done in int
                // arithmetic before the double division. The product must therefore stay below
                // int.MaxValue. For example, 1920 × 1080 × 32 = 66355200, then /8 = 8294400 bytes,
                // then /1048576 ≈ 7.91 MB.
                return (this.ImageWidth * this.ImageHeight * this.BitsPerPixel
                    / 8 / Math.Pow(1024, 2));
            }
        }
        private EImageSavingFormat imageSavingFormat;

        public EImageSavingFormat ImageSavingFormat
        {
            get { return imageSavingFormat; }
            set { imageSavingFormat = value; }
        }


    }
}
