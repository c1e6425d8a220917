/*
 * Gathers imaging helpers for training data: saving bitmaps as JPEG, PNG or TIFF, and blending two
 * images into one JPEG. It also loads image files into WriteableBitmaps under format rules, crops
 * them, and turns 16-bit gray data into a YImage with its value range or into an 8-bit image
 * stretched over a given range. Loading runs GetBitmapDecoder per path, then GetWritableBitmap
 * checks the set of formats, so callers get either all-gray images or one Rgb24 image. CalcMinMax
 * and Convert16bitto8bit read the source through raw pointers as 16 bits per pixel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public static class TrainImageUtil
    {
        #region 画像保存処理
        /// <summary>
        /// Stacks the two images in a detached white Grid sized to the first image's pixels, with
        /// the second on top at the given opacity (0.3 by default). The Grid is rendered at 96 dpi
        /// into Pbgra32 and saved as JPEG, so the blend is flattened and compressed.
        /// </summary>
        public static void SaveMergeImage(string path, BitmapSource bmpSource1, BitmapSource bmpSource2, double opacity = 0.3)
        {
            Grid canvasMix = new Grid();
            canvasMix.Background = Brushes.White;
            canvasMix.Width = bmpSource1.PixelWidth;
            canvasMix.Height = bmpSource1.PixelHeight;

            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image()
            {
                Source = bmpSource1
            };

            System.Windows.Controls.Image img2 = new System.Windows.Controls.Image()
            {
                Source = bmpSource2,
                Opacity = opacity
            };

            canvasMix.Children.Add(img1);
            canvasMix.Children.Add(img2);

            // Arrange gives the detached Grid a position and size, so it has a layout before
            // Render draws it.
            canvasMix.Arrange(new Rect(0f, 0f, bmpSource1.PixelWidth, bmpSource1.PixelHeight));
            canvasMix.UpdateLayout();

            RenderTargetBitmap renderTarget = new RenderTargetBitmap(bmpSource1.PixelWidth, bmpSource1.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            renderTarget.Render(canvasMix);
            // Freezing makes the rendered bitmap read-only before it is handed to the encoder.
            renderTarget.Freeze();

            TrainImageUtil.SaveJPG(path, renderTarget);
        }

        /// <summary>
        /// Each save helper opens the target with FileMode.Create, overwriting any existing file,
        /// and writes one frame with no thumbnail, metadata or color contexts.
        /// </summary>
        public static void SaveJPG(string path, BitmapSource src)
        {
            using (FileStream os = new FileStream(path, FileMode.Create))
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(src, null, null, null));
                encoder.Save(os);
            }
        }

        public static void SavePng(string path, BitmapSource src)
        {
            using (FileStream os = new FileStream(path, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(src, null, null, null));
                encoder.Save(os);
            }
        }

        public static void SaveTiff(string path, BitmapSource src)
        {
            using (FileStream os = new FileStream(path, FileMode.Create))
            {
                TiffBitmapEncoder encoder = new TiffBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(src, null, null, null));
                encoder.Save(os);
            }
        }
        #endregion

        /// <summary>
        /// These are the color formats GetWritableBitmap accepts, and only when a single image is
        /// loaded.
        /// </summary>
        private static List<PixelFormat> adopttedColorFormat = new List<PixelFormat>()
        {
            PixelFormats.Rgb24,
            PixelFormats.Bgr24,
            PixelFormats.Bgr32,
            PixelFormats.Bgra32,
            PixelFormats.Pbgra32,
        };

        /// <summary>
        /// ファイルのフルパスを指定して、BitmapDecoderを生成
        /// </summary>
        /// <param name="srcPath">読み込み予定ファイルのフルパス</param>
        /// <returns>生成したデコーダ</returns>
        public static BitmapDecoder GetBitmapDecoder(string srcPath)
        {
            BitmapDecoder retDecoder = null;

            // The file is opened first for every path, so a missing file throws here before any
            // format check. Only the TIFF decoder reads from this stream; the others open the path
            // through a Uri, and OnLoad caching lets every decoder outlive the stream.
            using (var fs = new FileStream(srcPath, FileMode.Open, FileAccess.Read))
            {
                // Formats are picked by substring, not by extension, and in this order. A path
                // containing .tif anywhere, such as a.tif.png, goes to the TIFF decoder, and .tif
                // also matches .tiff; only the JPEG test accepts upper case.
                if (srcPath.Contains(".tif"))
                {
                    retDecoder = new TiffBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                else if (srcPath.Contains(".png"))
                {
                    retDecoder = new PngBitmapDecoder(new Uri(srcPath), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                else if (srcPath.Contains(".jpg") || srcPath.Contains(".JPG") || srcPath.Contains(".jpeg") || srcPath.Contains(".JPEG"))
                {
                    retDecoder = new JpegBitmapDecoder(new Uri(srcPath), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                else if (srcPath.Contains(".bmp"))
                {
                    retDecoder = new BmpBitmapDecoder(new Uri(srcPath), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                else
                {
                    // Any other path throws a general Exception after the file has been opened and
                    // closed.
                    throw new Exception("CommonWindowViewModel GetBitmapDecoder Error");
                }
            }

            return retDecoder;
        }

        /// <summary>
        /// Decodes the first frame of each file into a WriteableBitmap that keeps the file's pixel
        /// format.
        /// </summary>
        public static List<WriteableBitmap> GetWritableBitmap(List<string> srcPaths)
        {
            List<WriteableBitmap> ret = new List<WriteableBitmap>();

            foreach (var path in srcPaths)
            {
                var bmp = TrainImageUtil.GetBitmapDecoder(path);
                var x = bmp.Frames[0];

                var wr = new WriteableBitmap(bmp.Frames[0]);

                ret.Add(wr);
            }

            // Accepts the set only when every image is Gray8, every image is Gray16, or there is
            // exactly one image in a listed color format. An empty list passes the first test and
            // comes back empty; two Bgr24 files, or a Gray8 mixed with a Gray16, fall through to
            // the exception.
            if (ret.All(img => img.Format == PixelFormats.Gray8) || ret.All(img => img.Format == PixelFormats.Gray16) || ret.Count == 1 && adopttedColorFormat.Contains(ret[0].Format))
            {
                // The single color image is converted to Rgb24 and returned alone; gray sets are
                // returned unchanged.
                if(ret.Count ==1 && adopttedColorFormat.Contains(ret[0].Format))
                {
                    var conbmp = new WriteableBitmap(new FormatConvertedBitmap(ret[0], PixelFormats.Rgb24, ret[0].Palette, 0));
                    return new List<WriteableBitmap>() { conbmp } ;
                }

                return ret;
            }

            throw new Exception("Image Read Exception");
        }

        /// <summary>
        /// Allocates a bitmap of the requested size with the source's dpi, format and palette, then
        /// copies the source rectangle straight into its back buffer, sized as output stride times
        /// height. Example: cropping 100x50 at (10,20) yields a 100x50 bitmap whose pixel (0,0) is
        /// source pixel (10,20).
        /// </summary>
        public static unsafe WriteableBitmap CropImage(WriteableBitmap src, int xOffset, int yOffset, int width, int height)
        {
            var rcvBmp = new WriteableBitmap(width, height, src.DpiX, src.DpiY, src.Format, src.Palette);

            var inBuf = src.BackBuffer;
            var outBuf = rcvBmp.BackBuffer;

            var inStride = src.BackBufferStride;
            var outStride = rcvBmp.BackBufferStride;

            src.CopyPixels(new Int32Rect(xOffset, yOffset, width, height), outBuf, outStride * rcvBmp.PixelHeight, outStride);

            return rcvBmp;
        }

        /// <summary>
        /// Copies each pixel as a UInt16 into a new U16 YImage of the same size and widens min and
        /// max in place. The incoming values act as seeds: min=65535 and max=0 give the image's
        /// true range, while passing min=0 keeps 0.
        /// </summary>
        public static unsafe void CalcMinMax(WriteableBitmap src, ref UInt16 min, ref UInt16 max, out YImage dst)
        {
            //YImageを生成
            dst = new Welbetor.LS.PFAnalysis.Image.YImage(ImageType.U16, src.PixelWidth, src.PixelHeight);

            var width = src.PixelWidth;
            var height = src.PixelHeight;

            byte* ptr_in = (byte*)src.BackBuffer.ToPointer();
            byte* ptr_out = (byte*)dst.ImageData.ToPointer();

            var stride_in = src.BackBufferStride;
            var stride_out = dst.Stride;

            for (int h = 0; h < height; h++)
            {
                // Only width values are read per row; the two pointers then advance by each
                // buffer's own stride, which may include padding.
                var linebuf_in = (UInt16*)ptr_in;
                var linebuf_out = (UInt16*)ptr_out;

                for (int w = 0; w < width; w++)
                {
                    var val = linebuf_in[w];

                    if (val < min)
                        min = val;
                    if (val > max)
                        max = val;

                    linebuf_out[w] = val;
                }
                ptr_in += stride_in;
                ptr_out += stride_out;
            };
        }

        /// <summary>
        /// Stretches 16-bit values linearly so min maps to 0 and max to 255, clamping values
        /// outside that range and truncating the fraction. Example with min=1000 and max=3000: 2000
        /// gives 127.5 and is stored as 127, 500 gives 0, and 3500 gives 255.
        /// </summary>
        public static unsafe WriteableBitmap Convert16bitto8bit(WriteableBitmap src, int min, int max)
        {
            var width = src.PixelWidth;
            var height = src.PixelHeight;

            var dst = new WriteableBitmap(width, height,
                                          96,
                                          96,
                                          PixelFormats.Gray8,
                                          null);

            src.Lock();
            dst.Lock();

            byte* ptr_in = (byte*)src.BackBuffer.ToPointer();
            byte* ptr_out = (byte*)dst.BackBuffer.ToPointer();

            var stride_in = src.BackBufferStride;
            var stride_out = dst.BackBufferStride;

            for (int h = 0; h < height; h++)
            {
                UInt16* linebuf_in = (UInt16*)ptr_in;
                for (int w = 0; w < width; w++)
                {
                    double tmp_real = (linebuf_in[w] - min) / (double)(max - min) * 255;

                    //もとから小さい値の所＋α以上の値は全て白へ変換
                    if (tmp_real > 255)
                        tmp_real = 255;
                    if (tmp_real < 0)
                        tmp_real = 0;

                    // Gray8 has one byte per pixel, so the output index is simply the pixel
                    // column.
                    ptr_out[w] = (byte)tmp_real;
                }

                ptr_in += stride_in;
                ptr_out += stride_out;
            }

            // Marks the whole output as changed before Unlock, so the written pixels are taken up.
            dst.AddDirtyRect(new Int32Rect(0, 0, width, height));

            src.Unlock();
            dst.Unlock();

            return dst;
        }

        /// <summary>
        /// Passes through the color list supplied by TrainImageProvider.
        /// </summary>
        public static List<System.Windows.Media.Color> GetVOCColorList()
        {
            return TrainImageProvider.GetVOCColorList();
        }
    }
}
