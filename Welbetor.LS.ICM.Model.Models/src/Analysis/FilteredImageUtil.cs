/*
 * Turns analysis images into WPF bitmaps and picks a display contrast range. Binary and 16-bit
 * gray images become a one-colour Bgra32 overlay whose alpha marks the set pixels, and normalised
 * float images become a Gray32Float bitmap or a palette-indexed 8-bit bitmap. GetSigmaMinMax
 * scales a float image to 0..255, counts it into a 256-bin histogram and trims both tails to a
 * min/max pair. No method keeps state between calls.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Data;

namespace Welbetor.LS.ICM.Model.Models.Analysis
{
    public class FilteredImageUtil
    {
        /// <summary>
        /// GetSigmaMinMax drops this fraction of the non-saturated pixels from each end of the
        /// histogram.
        /// </summary>
        static double Outσ3 = 0.0026997960632599850;                       //標準偏差3でのcut_off 確率

        /// <summary>
        /// Binary images use their stored bits and ignore thresh, 16-bit gray images are
        /// thresholded with thresh, and any other type throws ArgumentException.
        /// </summary>
        public static BitmapSource ToBinaryImageBitmap(FilteredImage img, Color color, int thresh = 127)
        {
           if(img.ImageType == EImageType.Binary)
           {
                return ToBinaryImageBitmapBinary(img.binaryData, img.Width, img.Height, ref color);
            }
           else if(img.ImageType == EImageType.Gray16)
           {
                return ToBinaryImageBitmapGray(img.data, img.Width, img.Height, thresh, ref color);
            }
            else
            {
                throw new ArgumentException(Resources.EXEC_FilteredImage_BinaryImage, "FilteredImage.ImageType");
            }
        }

        /// <summary>
        /// Every pixel gets the RGB of color. Samples strictly above thresh get alpha 176, and all
        /// others get alpha 0, so they are fully transparent. imgData must hold Width × Height
        /// samples.
        /// </summary>
        public static BitmapSource ToBinaryImageBitmapGray(ushort[] imgData, int imgWidth, int imgHeight, int thresh, ref Color color)
        {
            var datas = new uint[imgData.Length];

            uint blue = color.B;
            uint green = (uint)color.G;
            uint red = (uint)color.R;
            // Packs 0x00RRGGBB. Stored little-endian with alpha in the top byte, this is the B, G,
            // R, A byte order Bgra32 expects; for example pure red becomes 0x00FF0000.
            uint col = blue | (green << 8) | (red << 16);

            for (int i = 0; i < imgData.Length; i++)
            {
                uint colAlpha = (uint)(imgData[i] > thresh ? 176 : 0);
                uint d = col | (colAlpha << 24);
                datas[i] = d;
            }
            var format = PixelFormats.Bgra32;
            var stride = imgWidth * format.BitsPerPixel / 8;
            var dpi = YCVImage.Dpi;
            return BitmapSource.Create(imgWidth, imgHeight, dpi, dpi, format, null, datas, stride);
        }

        /// <summary>
        /// Byte-per-pixel binary data uses a fixed threshold of 127 and alpha 128 for set pixels.
        /// </summary>
        private static BitmapSource ToBinaryImageBitmapBinary(byte[] imgData, int imgWidth, int imgHeight, ref Color color)
        {
            var thresh = 127;
            var datas = new uint[imgData.Length];

            uint blue = color.B;
            uint green = (uint)color.G;
            uint red = (uint)color.R;
            uint col = blue | (green << 8) | (red << 16);

            for (int i = 0; i < imgData.Length; i++)
            {
                uint colAlpha = (uint)(imgData[i] > thresh ? 128 : 0);
                uint d = col | (colAlpha << 24);
                datas[i] = d;
            }
            var format = PixelFormats.Bgra32;
            var stride = imgWidth * format.BitsPerPixel / 8;
            var dpi = YCVImage.Dpi;
            return BitmapSource.Create(imgWidth, imgHeight, dpi, dpi, format, null, datas, stride);
        }

        /// <summary>
        /// Each true bit gets alpha 128 and each false bit is transparent. The BitArray length must
        /// equal Width × Height.
        /// </summary>
        private static BitmapSource ToBinaryImageBitmapBinary(BitArray imgData, int imgWidth, int imgHeight, ref Color color)
        {
            var datas = new uint[imgData.Length];

            uint blue = color.B;
            uint green = (uint)color.G;
            uint red = (uint)color.R;
            uint col = blue | (green << 8) | (red << 16);

            for (int i = 0; i < imgData.Length; i++)
            {
                uint colAlpha = (uint)(imgData[i] ? 128 : 0);
                uint d = col | (colAlpha << 24);
                datas[i] = d;
            }
            var format = PixelFormats.Bgra32;
            var stride = imgWidth * format.BitsPerPixel / 8;
            var dpi = YCVImage.Dpi;
            return BitmapSource.Create(imgWidth, imgHeight, dpi, dpi, format, null, datas, stride);
        }

        //グレースケールImageの表示変換
        public static BitmapSource Float32ToGrayScaledBitmap(FilteredImage img)
        {
            PixelFormat format = PixelFormats.Gray32Float;
            int stride = (img.Width * format.BitsPerPixel) / 8;
            int height = img.Height;

            int dpi = YCVImage.Dpi;
            return BitmapSource.Create(img.Width, img.Height,
                dpi, dpi,
                format, null,
                img.floatData, stride);
        }

        //グレースケールImageの表示変換
        public static BitmapSource Float32ToGrayScaledBitmap(FilteredImage img, Tuple<int, int> minmax, Tuple<int, int> minmaxCri)
        {
            var maker = new Gray8LUTMaker(8);
            byte[] LUT = null;
            maker.GenLUT(ref LUT, minmax.Item1, minmax.Item2);

            PixelFormat format = PixelFormats.Indexed8;
            int stride = (img.Width * format.BitsPerPixel) / 8;
            int height = img.Height;

            int dpi = YCVImage.Dpi;
            // MinIntensity and MaxIntensity restore each normalised sample to intensity units
            // before it is compared with minmaxCri.
            byte[] bytes = Float32ToGray8(img.floatData, LUT, new Tuple<int, int>(img.Description.MinIntensity,img.Description.MaxIntensity), minmaxCri);

            var colors = new List<Color>(256);
            for (var i = 0; i < 256; i++)
            {
                var color = new Color();
                color.A = 255;
                // Green and blue follow the index while red is scaled down by 1.3, which gives a
                // cyan tint; index 255 maps to R=196, G=B=255.
                color.R = (byte)(i / 1.3);
                color.G = (byte)(i);
                color.B = (byte)(i);
                colors.Add(color);
            }
            var palette = new BitmapPalette(colors);



            return BitmapSource.Create(img.Width, img.Height,
                dpi, dpi,
                format, 
                palette,
                bytes, stride);
        }

        //32bit to 8 bit
        private static unsafe byte[] Float32ToGray8(float[] image, byte[] LUT , Tuple<int, int> minmaxOrg, Tuple<int, int> minmaxCri)
        {
            var length = image.Length;
            var cpp = 1;

            byte[] bytes = new byte[length * cpp];

            fixed (float* Pimage = image)
            {
                fixed (byte* Pbytes = bytes)
                {
                    float* im = Pimage;
                    byte* by = Pbytes;
                    // With MinIntensity 100 and MaxIntensity 4100, a sample of 0.5 becomes 2100.
                    float range = minmaxOrg.Item2 - minmaxOrg.Item1;
                    float rangeCri = minmaxCri.Item2 == minmaxCri.Item1 ? 1 : 255.0f / (minmaxCri.Item2 - minmaxCri.Item1);

                    for (int i = 0; i < length; i++)
                    {
                        float val = *im * range + minmaxOrg.Item1;
                        // Outside the critical range, values clip to 0 or 255. Inside a range of
                        // 1000..3000, the value 2100 gives LUT index 1100 × 0.1275 = 140. Equal
                        // ends give a factor of 1, so only index 0 is reached.
                        if (val < minmaxCri.Item1)
                        {
                            *by = 0;
                        }
                        else if (val > minmaxCri.Item2)
                        {
                            *by = 255;
                        }
                        else
                        {
                            *by = LUT[(int)((val - minmaxCri.Item1)* rangeCri)];
                        }
                        im += 1;
                        by += 1;
                    }
                }
            }

            return bytes;
        }





        //32bit to 8 bit
        private static unsafe byte[] Float32ToGray8(float[] image, byte[] LUT)
        {
            // Expects samples in 0..1. Each is scaled by 255, truncated, and then used directly,
            // or through LUT when one is given.
            var length = image.Length;
            var cpp = 1;

            byte[] bytes = new byte[length * cpp];

            fixed (float* Pimage = image)
            {
                fixed (byte* Pbytes = bytes)
                {
                    float* im = Pimage;
                    byte* by = Pbytes;

                    if (LUT != null)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            *by = LUT[(int)(*im * 255)];
                            im += 1;
                            by += 1;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < length; i++)
                        {
                            *by = (byte)(*im * 255);
                            im += 1;
                            by += 1;
                        }
                    }

                }
            }

            return bytes;
        }

        //グレースケール8bitImage　に変換時の標準偏差3でのCutOff値を算出
        public static Tuple<int,int> GetSigmaMinMax(FilteredImage img)
        {
            int minval = 0;
            int maxval = 255;

            var byteData = Float32ToGray8(img.floatData, null);
            var histo = CreateHistogram(byteData);

            // Bin 255 holds the samples of 1.0 and is left out of the count and of both searches,
            // so saturated pixels neither widen the tails nor become a bound. With 1,000,000
            // pixels, 10,000 of them in bin 255, sigCnt is 990,000 × 0.0027 = 2,672.
            int sigCnt = (int)((byteData.Length - histo.Last())* Outσ3);

            int sum = 0;
            // Walks down from bin 254 to the first bin where the running count exceeds sigCnt. If
            // no bin does, maxval stays 255.
            for (int i = histo.Length-1 - 1; i >= 0; i--)
            {
                sum += histo[i];
                if (sum > sigCnt)
                {
                    maxval = i;
                    break;
                }
            }

            sum = 0;
            // Same walk upward from bin 0; minval stays 0 if the count never exceeds sigCnt.
            for (int i = 0; i < histo.Length -1; i++)
            {
                sum += histo[i];
                if (sum > sigCnt)
                {
                    minval = i;
                    break;
                }
            }

            // Keeps the range at least one bin wide when both tails meet in one bin, as in a
            // near-constant image. When that bin is 255, the pair is left equal.
            maxval = (minval == maxval && maxval < 255) ? maxval + 1 : maxval;
            return new Tuple<int,int>(minval, maxval);
        }



        private static int[] CreateHistogram(byte[] img)
        {

            // One row of 256 counters per processor lets each range count without locks; the rows
            // are summed afterwards.
            int[,] chunkHist = new int[Environment.ProcessorCount, 256];

            // Rounds the range size up so the ranges number at most the processor count,
            // keeping each chunk index within the histogram rows.
            int size = (img.Length - 1) / Environment.ProcessorCount + 1;
            Parallel.ForEach(Partitioner.Create(0, img.Length, size), (range) =>
            {
                // Ranges start at multiples of size, so start / size picks a distinct row. For
                // example, 10 pixels on 4 processors give size 3, starts 0, 3, 6 and 9, and rows 0
                // to 3.
                int chunkIndex = range.Item1 / size; // thread uniq index
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    chunkHist[chunkIndex, img[i]]++;
                }
            });

            var hist = new int[256];
            for (int i = 0; i < Environment.ProcessorCount; i++)
            {
                for (int j = 0; j < hist.Length; j++)
                {
                    hist[j] += chunkHist[i, j];
                }
            }
            return hist;
        }
    }
}
