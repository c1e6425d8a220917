/*
 * Writes a 3 by 3 BMP for each of five pixel formats into a directory, filled with a counting byte
 * pattern. Each file is then read back through TrainImageUtil.GetWritableBitmap, read again with
 * an explicit Rgb24 conversion, and every pixel of the results is walked. Files are named from the
 * format's string form and overwritten on each run. The unsafe pointer walks depend on each
 * bitmap's back buffer being locked while it is touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public static class MakeTestImage
    {
        public static void CreateTestImage(string directory)
        {
            var formatList1 = new List<PixelFormat>()
                              {
                                  PixelFormats.Bgr24,
                                  PixelFormats.Rgb24,
                              };

            var formatList2 = new List<PixelFormat>()
                              {
                                  PixelFormats.Bgr32,
                                  PixelFormats.Bgra32,
                                  PixelFormats.Pbgra32,
                              };

            // The 3-byte formats and the 32-bit formats go through identical save, read and
            // convert steps.
            foreach (var fmt in formatList1)
            {
                var path = Path.Combine(directory, fmt + ".bmp");

                SaveTestImage(path, fmt);
                ReadTestImage(path, fmt);
                ConvertRgb24TestImage(path);
            }

            foreach (var fmt in formatList2)
            {
                var path = Path.Combine(directory, fmt + ".bmp");

                SaveTestImage(path, fmt);
                ReadTestImage(path, fmt);
                ConvertRgb24TestImage(path);
            }
        }

        /// <summary>
        /// Fills the bitmap so that byte p of the n-th pixel, counted row by row, holds p*50+n,
        /// with n running from 1 to 9. Example for a 3-byte format: pixel 1 is 1,51,101 and pixel 9
        /// is 9,59,109; 4-byte formats add a fourth byte of 150+n.
        /// </summary>
        private static unsafe void SaveTestImage(string path, PixelFormat format)
        {
            var bmp = new WriteableBitmap(3, 3, 96.0, 96.0, format, null);
            bmp.Lock();

            byte* pbuf = (byte*)bmp.BackBuffer.ToPointer();

            Int32 stride = bmp.BackBufferStride;
            byte pcnt = 1;

            int pixelByte = bmp.Format.BitsPerPixel / 8;

            for (int y = 0; y < bmp.PixelHeight; y++)
            {
                // Rows start at multiples of the stride, since the back buffer may pad each row
                // beyond width times bytes per pixel.
                byte* prow = pbuf + stride * y;

                for (int x = 0; x < bmp.PixelWidth; x++)
                {

                    for (int p = 0; p < pixelByte; p++)
                    {
                        prow[x * pixelByte + p] = (byte)(p * 50 + pcnt);
                    }
                    pcnt++;
                }
            }

            // Marks the whole 3 by 3 area as changed before Unlock, so the new back buffer content
            // is taken up before encoding.
            bmp.AddDirtyRect(new Int32Rect(0, 0, 3, 3));

            bmp.Unlock();

            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                switch (pixelByte)
                {
                    case 3:
                        BmpBitmapEncoder encoder3 = new BmpBitmapEncoder();
                        encoder3.Frames.Add(BitmapFrame.Create(bmp));
                        encoder3.Save(stream);
                        break;

                    default:
                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bmp));
                        encoder.Save(stream);
                        break;
                }
            }
        }

        /// <summary>
        /// GetWritableBitmap turns a single color image of a supported format into Rgb24, so the
        /// bitmap read here is already Rgb24 rather than the saved format.
        /// </summary>
        private static void ReadTestImage(string path, PixelFormat format)
        {
            var bmps = TrainImageUtil.GetWritableBitmap(new List<string>() { path });

            ReadWritableBitmapBase(bmps[0]);
        }

        private static void ConvertRgb24TestImage(string path)
        {
            var bmps = TrainImageUtil.GetWritableBitmap(new List<string>() { path });
            var bmp = bmps[0];

            // Converts the loaded bitmap to Rgb24 again, passing its palette and an alpha
            // threshold of 0.
            var conbmp = new WriteableBitmap(new FormatConvertedBitmap(bmp, PixelFormats.Rgb24, bmp.Palette, 0));
            ReadWritableBitmapBase(conbmp);
        }

        /// <summary>
        /// Walks every pixel under the lock and builds a text line of the pixel's coordinates
        /// followed by one three-digit valN entry per byte.
        /// </summary>
        private static unsafe void ReadWritableBitmapBase(WriteableBitmap bmp)
        {
            bmp.Lock();

            byte* pbuf = (byte*)bmp.BackBuffer.ToPointer();

            Int32 stride = bmp.BackBufferStride;
            int pixelByte = bmp.Format.BitsPerPixel / 8;
            byte pcnt = 1;

            for (int y = 0; y < bmp.PixelHeight; y++)
            {
                byte* prow = pbuf + stride * y;

                for (int x = 0; x < bmp.PixelWidth; x++)
                {
                    string str = "(" + x.ToString() + "," + y.ToString() + ")";
                    for (int p = 0; p < pixelByte; p++)
                    {
                        var val = prow[x * pixelByte + p];
                        str += ", val" + (p + 1).ToString() + "=" + val.ToString("000");
                    }

                    pcnt++;
                }
            }

            bmp.Unlock();
        }
    }
}
