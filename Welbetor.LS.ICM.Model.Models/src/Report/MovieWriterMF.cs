/*
 * Encodes a sequence of image streams into a WMV or MP4 movie through an MMSinkWriter.
 * CreateMovieWriter picks the encoder, the size limits and the row alignment for the format and,
 * for MP4, the OS version. AddMovieFrame decodes each stream, flips H.264 frames, fits each frame
 * into a canvas within those limits and hands its pixels to the sink writer, setting size and bit
 * rate again for every frame. Close pads a short WMV movie with blank frames before closing the
 * sink writer; Dispose only calls Close, and any Close after the first does nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
// The Media Foundation sink writer stands in PFUtility (058).
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.Utility.MediaFoundation;

namespace Welbetor.LS.ICM.Model.Models.Report
{
    using RotateFlipType_N = System.Drawing.RotateFlipType;

    public class MovieWriterMF : IMovieWriter, IDisposable
    {
        MMSinkWriter manager;

        /// <summary>
        /// For a format other than Wmv or Mp4 the switch sets nothing, so isCalcCamvasEnabled stays
        /// false and frames are written at their decoded size.
        /// </summary>
        public static IMovieWriter CreateMovieWriter(ImageExportSetting setting)
        {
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
                case MovieFileFormat.Wmv:
                    // WMVの場合に映像を更新しないと拡張子が変わる動作を抑止する制限値に仕様書から決定した値を設定
                    // 4008x3648 WMVの場合4008x3664 4K以上の映像でも拡張子が変わるので対応しているコーデックを選ぶこと
                    writer.isCalcCamvasEnabled = true;
                    writer.manager.VIDEO_ENCODING_FORMAT = Definitions.MFVideoFormat_WMV3;
                    writer.MaxWidth = 4008;
                    writer.MinWidth = 64;
                    writer.MaxHeight = 3648;
                    writer.MinHeight = 64;
                    // Alliment must be a power of two, because alliment rounds up with a bit mask.
                    writer.Alliment = 16;
                    break;
                case MovieFileFormat.Mp4:
                    writer.isCalcCamvasEnabled = true;

                    // 4K以上の映像でも拡張子が変わらない、クリエイター向けコーデックを選ぶこと
                    // ベーシックコーデックではビットレートが映像のビットレートを超えてしまう。映像より大きいとエンコードを拒否するため。
                    writer.manager.VIDEO_ENCODING_FORMAT = Definitions.MFVideoFormat_H264;

                    bool mp4_supported = false;

                    //録画フレームが１（static)の時、無応答になる現象が発生する、回避策を実装
                    if (writer.manager.VIDEO_FPS == 1)
                    {
                        writer.iteration = 2;
                        writer.manager.VIDEO_FPS = 2;
                    }

                    // Win7
                    Version vSupported = new Version(6, 1);
                    // Only the major and minor version are compared: 6.1 gets the 1920x1088 limit,
                    // anything above gets 4096x2304, and anything below leaves mp4_supported
                    // false, so the method throws and no writer is returned.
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
                        // 1920x1088 Win 7の場合    これ以上はエンコードで失敗する ワイド比率の制約。1080Pについては1080だが64の倍数になっていないため、1088で出力。応答をもらっているが未確認
                        writer.MaxWidth = 1920;
                        writer.MinHeight = 64;
                        writer.MaxHeight = 1088;
                        writer.MinWidth = 64;
                        writer.Alliment = 16;
                        mp4_supported = true;
                    }
                    if (mp4_supported != true)
                    {
                        throw new NotImplementedException(LocalizeResource.Properties.Resources.EXEC_MovieWriterMF_notSupported);
                    }
                    break;
            }
            return writer;
        }

        /// <summary>
        /// Number of times AddMovieFrame writes each source frame; it is 1 except in the 1 fps MP4
        /// case.
        /// </summary>
        int iteration = 1; //FPSを２以上にするために数を増やす
        public void AddMovieFrame(Stream data)
        {
            // The loop body is the using block, so each pass decodes data into a new Bitmap, and
            // totalFrameNum counts every written frame, repeats included.
            for (int i = 1; i <= this.iteration; i++, totalFrameNum++)
            using (Bitmap orgSrc = new Bitmap(data))
            {
                // direction of the image
                if (this.manager.VIDEO_ENCODING_FORMAT == Definitions.MFVideoFormat_H264)
                {
                    // Rotate180FlipX amounts to a vertical flip; only H.264 output gets it, so WMV
                    // frames go out in the bitmap's own row order.
                    orgSrc.RotateFlip(RotateFlipType_N.Rotate180FlipX);
                }



                int canvasWidth = orgSrc.Width;
                int canvasHeight = orgSrc.Height;

                // 横、縦それぞれ64 or 16ピクセルの倍数にそろえること
                // wmvのwmv3形式では幅、高さが制約を受ける。高さは64の倍数（大きいほうへ）WMV2は4の倍数。今のところ、WMV1とmgmvは対応不要なので除外しています
                if (isCalcCamvasEnabled)
                {
                    // After this call canvasWidth and canvasHeight hold the target size; when it
                    // differs from the decoded size, the frame is redrawn below by
                    // StretchImageToUniform.
                    CalcCanvasSize(ref canvasWidth, ref canvasHeight);
                }

                Action<int, int, Bitmap> edit = (width, height, src) =>
                {
                    BitmapData bitmapData = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadWrite, orgSrc.PixelFormat);

                    // WMVの規格。MS-MMSPより。最大4096画素X4096画素だが、Win7のWindowsMenuage上のサイズは4008×3640
                    // wmvのwmv3形式では 幅、高さともに制約を受ける。高さは4の倍数（大きいほうへ）、幅は64の倍数（大きいほうへ）
                    this.manager.VIDEO_WIDTH = (uint)width;
                    this.manager.VIDEO_HEIGHT = (uint)height;
                    // Bit rate is 32 × fps × width × height, capped at MAX_BITRATE_BPS; for
                    // example 30 fps at 1920x1088 gives 2,005,401,600 and is capped to
                    // 245,760,000.
                    this.manager.VIDEO_BIT_RATE = 32 * this.manager.VIDEO_FPS * this.manager.VIDEO_WIDTH * this.manager.VIDEO_HEIGHT;
                    this.manager.VIDEO_BIT_RATE = this.manager.VIDEO_BIT_RATE > MAX_BITRATE_BPS ? MAX_BITRATE_BPS : this.manager.VIDEO_BIT_RATE;
                    this.manager.AddVideoStream(bitmapData.Scan0);
                    // UnlockBits comes after AddVideoStream because Scan0 points at the pixels
                    // only while the bits are locked.
                    src.UnlockBits(bitmapData);
                };
                // Only a frame whose canvas differs from its decoded size is redrawn, and the
                // stretched copy is disposed once its pixels have been passed on.
                if (canvasWidth != orgSrc.Width || canvasHeight != orgSrc.Height)
                {
                    using (Bitmap image = StretchImageToUniform(orgSrc, canvasWidth, canvasHeight))
                    {
                        edit(image.Width, image.Height, image);
                    }
                }
                else
                {
                    edit(orgSrc.Width, orgSrc.Height, orgSrc);
                }
            }   //when this.iteration > 0 ends here
        }

        public void Close()
        {
            if (this.isClosed)
            {
                return;
            }
            this.isClosed = true;
            // For WMV with at least one frame, one blank frame is always added and then as many as
            // are needed to reach MEDIA_PLAYER_WMV_MIN_FRAME. For example, after 2 frames the
            // first call makes 3 and the second adds 4 − 3 = 1, giving 4. At 4 or more frames the
            // second count is zero or negative and adds nothing.
            if(this.setting.FileFormat == MovieFileFormat.Wmv && this.totalFrameNum > 0)
            {
                this.AddBlankImage(1);
                this.AddBlankImage(MEDIA_PLAYER_WMV_MIN_FRAME - this.totalFrameNum);
            }
            this.manager.Close();
            this.IsOpened = false;
        }

        public void Dispose()
        {
            Close();
        }
        public bool IsOpened { get; private set; } = false;

        bool isCalcCamvasEnabled;
        bool isClosed = false;
        private const int MEDIA_PLAYER_WMV_MIN_FRAME = 4;
        private const int MAX_BITRATE_BPS = 245760000;
        int totalFrameNum = 0;
        ImageExportSetting setting;
        /// <summary>
        /// Builds a zero-filled pixel buffer at the export size and format, encodes it as PNG in
        /// memory and feeds it through AddMovieFrame, so a blank frame gets the same flip, canvas
        /// fitting and frame count as a real one. Stride is width × bits per pixel / 8, with no row
        /// padding.
        /// </summary>
        private void AddBlankImage(int num)
        {
            for (int i = 0; i < num; i++)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    //エンコードは空のビットマップを加算
                    int strideValue_Int = setting.ImageWidth * setting.Format.BitsPerPixel / 8;
                    byte[] pixels = new byte[setting.ImageWidth * setting.ImageHeight * setting.Format.BitsPerPixel / 8];

                    BitmapFrame frame = BitmapFrame.Create(BitmapSource.Create(setting.ImageWidth,
                                                                               setting.ImageHeight,
                                                                               setting.DpiX,
                                                                               setting.DpiY,
                                                                               setting.Format,
                                                                               null,
                                                                               pixels,
                                                                               strideValue_Int));
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(frame);
                    encoder.Save(stream);
                    this.AddMovieFrame(stream);
                }
            }
        }
        /// <summary>
        /// Scales the image by the smaller of the two ratios so that it fits inside maxWidth x
        /// maxHeight with its aspect ratio kept, then centres it; the uncovered border keeps the
        /// new bitmap's initial pixels. For example, 1000x500 into 1008x512 gives scale min(1.008,
        /// 1.024) = 1.008, drawn at 1008x504 from (0, 4).
        /// </summary>
        static Bitmap StretchImageToUniform(Image image, int maxWidth, int maxHeight)
        {
            Bitmap bitmap = new Bitmap(maxWidth, maxHeight);
            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graph = Graphics.FromImage(bitmap))
            {
                // 拡大・縮小時の補間方法を決める
                graph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                float minScaledHv = 0;

                // 画像サイズを描画のために浮動小数点に変換
                float imageWidth = image.Width;
                float imageHeight = image.Height;
                minScaledHv = Math.Min(maxWidth / imageWidth, maxHeight / imageHeight);
                imageWidth *= minScaledHv;
                imageHeight *= minScaledHv;

                // 画像をエリア中央に写す座標を計算
                float destX = (maxWidth - imageWidth) / 2.0F;
                float destY = (maxHeight - imageHeight) / 2.0F;

                // 縦横比維持である程度に拡大・縮小して、
                // エリア中央に描画
                graph.DrawImage(image, destX, destY, imageWidth, imageHeight);
            }
            return bitmap;
        }


        /// <summary>
        /// Size limits and alignment set per format in CreateMovieWriter; only CalcCanvasSize reads
        /// them.
        /// </summary>
        int MaxWidth;
        int MaxHeight;
        int MinWidth;
        int MinHeight;
        uint Alliment;
        /// <summary>
        /// Rounds both sides up to Alliment, shrinks both in proportion only if a side exceeds its
        /// maximum (it never enlarges), raises each side to its minimum, then rounds again and
        /// clamps. For example, on MP4 above Windows 7, 5000x2000 aligns to 5008x2000, is scaled by
        /// 4096/5008 to about 4096x1635 and ends as 4096x1648. Likewise 50x30 aligns to 64x32, and
        /// its height is raised to 64, giving 64x64.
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
            // バグ対策(途中で拡張子やFPSが変わる）で画像サイズを１６の倍数で丸める。
            // 画質よりも動作安定性を優先のため、丸めること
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
        /// Rounds up to a multiple of alline with (src + alline − 1) &amp; ~(alline − 1); with 16,
        /// 1000 becomes 1008 and 1008 stays 1008.
        /// </summary>
        private int alliment(int src, uint alline)
        {
            uint rounder = alline - 1;
            src = (int)((uint)(src + rounder) & ~rounder);
            return src;
        }

        public MovieWriterMF() { }
    }


}
