using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.Utility.MediaFoundation;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Media Foundation movie writer that resizes each frame to a canvas size the chosen encoder
    /// accepts. Gif is written by MovieWriterGif instead.
    /// </summary>
    public class MovieWriterMF : IMovieWriter, IDisposable
    {
        MMSinkWriter manager;

        public static IMovieWriter CreateMovieWriter(ImageExportSetting setting)
        {
            if (setting.FileFormat == MovieFileFormat.Gif)
            {
                return new MovieWriterGif(setting);
            }

            // The initial width and height are replaced by the canvas size of each frame in
            // AddMovieFrame.
            MovieWriterMF writer = new MovieWriterMF()
            {
                manager = new MMSinkWriter()
                {
                    VIDEO_FPS = (uint)setting.FrameRate_fps,
                    VIDEO_HEIGHT = (uint)setting.ImageHeight,
                    VIDEO_WIDTH = (uint)setting.ImageWidth,
                    FilePath = setting.FileName
                },
                setting = setting
            };
            switch (setting.FileFormat)
            {
                case MovieFileFormat.WMV:
                    // WMVの場合に映像を更新しないと拡張子が変わる動作を抑止する制限値
                    // 4008x3648 4K以上の映像でも拡張子が変わるので対応しているコーデックを選ぶこと
                    writer.isCalcCamvasEnabled = true;
                    writer.manager.VIDEO_ENCODING_FORMAT = Definitions.MFVideoFormat_WMV3;
                    writer.MaxWidth = 4008;
                    writer.MinWidth = 64;
                    writer.MaxHeight = 3648;
                    writer.MinHeight = 64;
                    writer.Alliment = 16;
                    break;
                case MovieFileFormat.MP4:
                    writer.isCalcCamvasEnabled = true;
                    writer.manager.VIDEO_ENCODING_FORMAT = Definitions.MFVideoFormat_H264;

                    bool mp4_supported = false;

                    //録画フレームが１（static)の時、無応答になる現象が発生する、回避策を実装
                    if (writer.manager.VIDEO_FPS == 1)
                    {
                        // At 1 fps each frame is written twice at 2 fps, so playback time stays
                        // the same.
                        writer.iteration = 2;
                        writer.manager.VIDEO_FPS = 2;
                    }

                    // Win7
                    Version vSupported = new Version(6, 1);
                    Version vCurrent = new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
                    if (vCurrent > vSupported)
                    {
                        // 4096x2304 Win 8.1 or higher
                        writer.MaxWidth = 4096;
                        writer.MinHeight = 64;
                        writer.MaxHeight = 2304;
                        writer.MinWidth = 64;
                        writer.Alliment = 16;
                        mp4_supported = true;
                    }
                    else if (vCurrent == vSupported)
                    {
                        // 1920x1088 Win 7の場合 これ以上はエンコードで失敗する
                        writer.MaxWidth = 1920;
                        writer.MinHeight = 64;
                        writer.MaxHeight = 1088;
                        writer.MinWidth = 64;
                        writer.Alliment = 16;
                        mp4_supported = true;
                    }
                    if (mp4_supported != true)
                    {
                        throw new NotImplementedException("MP4 is not supported on this OS.");
                    }
                    break;
            }
            return writer;
        }

        int iteration = 1; //FPSを２以上にするために数を増やす

        /// <summary>
        /// The frame is converted to 32-bit BGRA, fitted to the canvas and handed to the sink
        /// writer once per iteration.
        /// </summary>
        public void AddMovieFrame(BitmapFrame frame)
        {
            BitmapSource src = new FormatConvertedBitmap(frame, PixelFormats.Bgra32, null, 0);

            // direction of the image
            if (this.manager.VIDEO_ENCODING_FORMAT == Definitions.MFVideoFormat_H264)
            {
                // Only H.264 frames are flipped vertically to get the direction the encoder
                // expects.
                src = new TransformedBitmap(src, new ScaleTransform(1, -1));
            }

            int canvasWidth = src.PixelWidth;
            int canvasHeight = src.PixelHeight;

            // 横、縦それぞれ16ピクセルの倍数にそろえること
            if (isCalcCamvasEnabled)
            {
                CalcCanvasSize(ref canvasWidth, ref canvasHeight);
            }

            // The image is stretched only when the canvas differs, so frames already at a valid
            // size skip resampling.
            if (canvasWidth != src.PixelWidth || canvasHeight != src.PixelHeight)
            {
                src = StretchImageToUniform(src, canvasWidth, canvasHeight);
            }

            int stride = src.PixelWidth * 4;
            byte[] pixels = new byte[stride * src.PixelHeight];
            src.CopyPixels(pixels, stride, 0);

            this.manager.VIDEO_WIDTH = (uint)src.PixelWidth;
            this.manager.VIDEO_HEIGHT = (uint)src.PixelHeight;
            // 32 bits per pixel per frame, capped at MAX_BITRATE_BPS.
            this.manager.VIDEO_BIT_RATE = 32 * this.manager.VIDEO_FPS * this.manager.VIDEO_WIDTH * this.manager.VIDEO_HEIGHT;
            this.manager.VIDEO_BIT_RATE = this.manager.VIDEO_BIT_RATE > MAX_BITRATE_BPS ? MAX_BITRATE_BPS : this.manager.VIDEO_BIT_RATE;

            GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                for (int i = 1; i <= this.iteration; i++, totalFrameNum++)
                {
                    this.manager.AddVideoStream(handle.AddrOfPinnedObject());
                }
            }
            finally
            {
                handle.Free();
            }
        }

        public void Close()
        {
            if (this.isClosed)
            {
                return;
            }
            this.isClosed = true;
            // WMV files get one blank frame plus enough to reach MEDIA_PLAYER_WMV_MIN_FRAME.
            if (this.setting.FileFormat == MovieFileFormat.WMV && this.totalFrameNum > 0)
            {
                this.AddBlankImage(1);
                this.AddBlankImage(MEDIA_PLAYER_WMV_MIN_FRAME - this.totalFrameNum);
            }
            this.manager.Close();
        }

        public void Dispose()
        {
            Close();
        }

        bool isCalcCamvasEnabled;
        bool isClosed = false;
        private const int MEDIA_PLAYER_WMV_MIN_FRAME = 4;
        private const uint MAX_BITRATE_BPS = 245760000;
        int totalFrameNum = 0;
        ImageExportSetting setting;

        /// <summary>
        /// Blank frames are zero-filled images at the export size.
        /// </summary>
        private void AddBlankImage(int num)
        {
            for (int i = 0; i < num; i++)
            {
                //エンコードは空のビットマップを加算
                int strideValue_Int = setting.ImageWidth * setting.Format.BitsPerPixel / 8;
                byte[] pixels = new byte[setting.ImageWidth * setting.ImageHeight * setting.Format.BitsPerPixel / 8];

                this.AddMovieFrame(BitmapFrame.Create(BitmapSource.Create(setting.ImageWidth,
                                                                          setting.ImageHeight,
                                                                          setting.DpiX,
                                                                          setting.DpiY,
                                                                          setting.Format,
                                                                          null,
                                                                          pixels,
                                                                          strideValue_Int)));
            }
        }

        /// <summary>
        /// Fits the image inside maxWidth x maxHeight keeping its aspect ratio and centres it; the
        /// margins stay transparent.
        /// </summary>
        static BitmapSource StretchImageToUniform(BitmapSource image, int maxWidth, int maxHeight)
        {
            // 画像サイズを描画のために浮動小数点に変換
            double imageWidth = image.PixelWidth;
            double imageHeight = image.PixelHeight;
            double minScaledHv = Math.Min(maxWidth / imageWidth, maxHeight / imageHeight);
            imageWidth *= minScaledHv;
            imageHeight *= minScaledHv;

            // 画像をエリア中央に写す座標を計算
            double destX = (maxWidth - imageWidth) / 2.0;
            double destY = (maxHeight - imageHeight) / 2.0;

            // 縦横比維持で拡大・縮小して、エリア中央に描画
            DrawingVisual visual = new DrawingVisual();
            RenderOptions.SetBitmapScalingMode(visual, BitmapScalingMode.HighQuality);
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawImage(image, new Rect(destX, destY, imageWidth, imageHeight));
            }
            // At 96 DPI one pixel is one drawing unit, so the bitmap is exactly the canvas.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(maxWidth, maxHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        int MaxWidth;
        int MaxHeight;
        int MinWidth;
        int MinHeight;
        uint Alliment;

        /// <summary>
        /// Rounds up to the alignment, shrinks proportionally only if over the maximum, raises to
        /// the minimum, then aligns and clamps again.
        /// </summary>
        public void CalcCanvasSize(ref int width, ref int height)
        {
            width = alliment(width, Alliment);
            height = alliment(height, Alliment);

            float minScaledHv = 0;
            // 画像サイズを描画のために浮動小数点に変換
            float imageWidth = width;
            float imageHeight = height;
            minScaledHv = Math.Min(MaxWidth / imageWidth, MaxHeight / imageHeight);
            if (minScaledHv < 1)
            {
                imageWidth *= minScaledHv;
                imageHeight *= minScaledHv;
            }
            imageWidth = Math.Max(imageWidth, MinWidth);
            imageHeight = Math.Max(imageHeight, MinHeight);
            // 画像サイズを１６の倍数で丸める
            width = fit(alliment((int)imageWidth, Alliment), MaxWidth, MinWidth);
            height = fit(alliment((int)imageHeight, Alliment), MaxHeight, MinHeight);
        }

        private int fit(int src, int max, int min)
        {
            src = Math.Min(src, max);
            src = Math.Max(src, min);
            return src;
        }

        /// <summary>
        /// alline must be a power of two for the mask to round up; e.g. 1000 with 16 gives 1008.
        /// </summary>
        private int alliment(int src, uint alline)
        {
            uint rounder = alline - 1;
            src = (int)((uint)(src + rounder) & ~rounder);
            return src;
        }
    }
}
