/*
 * Turns one or more grayscale channel images into a color picture; the render paths handle 16-bit
 * samples. Each channel's contrast range, gamma, color and color mode become a float lookup table
 * in unmanaged memory. Every pixel value indexes that table, and channels are combined with a
 * screen blend, a + (1 - a/255) * b. MergeImage renders into a locked WPF WriteableBitmap,
 * optionally through its dispatcher, while SetImageData fills a caller buffer in RGB or BGRA.
 * Pixels are split into flat index ranges run by Parallel.ForEach, and the tables are freed once
 * the loop ends.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class ScreenImageManager
    {
        /// <summary>
        /// Pixel layout of the output. Its channel count in OutputFormatByteDic is both the bytes
        /// per output pixel and the floats per lookup-table entry.
        /// </summary>
        public enum OutputFormat
        {
            RGB,
            BGRA,
        }

        //color脈絡度から作成したグラフの下限に色が入らないバグの対応
        public static bool MinColorTransparentFromPseudoAndBGRA = true;

        /// <summary>
        /// Channels per pixel: 3 for RGB, 4 for BGRA. Table builders and render loops step their
        /// pointers by this count, so a table must be read with the same format it was built with.
        /// </summary>
        private static Dictionary<OutputFormat, int> OutputFormatByteDic = new Dictionary<OutputFormat, int>()
        {
            { OutputFormat.RGB, 3 },
            { OutputFormat.BGRA, 4 },
        };

        /// <summary>
        /// Describes one unmanaged block from Marshal.AllocHGlobal. IntPtr is the handle later
        /// passed to FreeHGlobal, Pointer views the same memory as floats, and Length counts floats
        /// (entries times channels), not bytes.
        /// </summary>
        private class ImageInfo
        {
            public IntPtr IntPtr { get; set; }
            public unsafe float* Pointer { get; set; }
            public int Length { get; set; }
        }

        /// <summary>
        /// Pairs a non-null input image with its lookup table. LUT stays null when the image type
        /// is neither U8 nor U16, or when the parameter's mode has no table builder.
        /// </summary>
        private class ChannelImage
        {
            public IImage Image { get; set; }
            public ImageInfo LUT { get; set; }
        }
        /// <summary>
        /// Divides each channel of a color by norm, in the format's channel order. With norm 255
        /// the results are 0..1 weights for the single-color ramp; the linear three-color table
        /// uses norm 128 to get the change per step of its 0..255 ramp value.
        /// </summary>
        private static Dictionary<OutputFormat, Func<System.Windows.Media.Color, float, float[]>> GetColorRationFuncDic =
            new Dictionary<OutputFormat, Func<System.Windows.Media.Color, float, float[]>>()
            {
                { OutputFormat.RGB, (color, norm) =>
                    {
                        return new[] { color.R / norm, color.G / norm, color.B / norm };
                    }},
                { OutputFormat.BGRA, (color, norm) =>
                    {
                        return new[] { color.B / norm, color.G / norm, color.R / norm, color.A / norm };
                    }},
            };

        /// <summary>
        /// Raw channel bytes of a color in the format's order, used as the start values of a linear
        /// table segment.
        /// </summary>
        private static Dictionary<OutputFormat, Func<System.Windows.Media.Color, byte[]>> ColorToArrayDic =
            new Dictionary<OutputFormat, Func<System.Windows.Media.Color, byte[]>>()
            {
                { OutputFormat.RGB, color =>
                    {
                        return new byte[] { color.R, color.G, color.B };
                    }},
                { OutputFormat.BGRA, color =>
                    {
                        return new byte[] { color.B, color.G, color.R, color.A };
                    }},
            };

        /// <summary>
        /// Writes one table entry holding a solid color with channel values 0..255. In BGRA the
        /// optional alpha replaces the color's own alpha, which lets entries below the contrast
        /// minimum be transparent; RGB ignores it.
        /// </summary>
        private unsafe delegate void SetColorValueDelegate(float* pointer, System.Windows.Media.Color color, byte? alfa);
        private unsafe static Dictionary<OutputFormat, SetColorValueDelegate> SetColorValueDic = new Dictionary<OutputFormat, SetColorValueDelegate>()
        {
            { OutputFormat.RGB, (pointer, color, afla) =>
                {
                    pointer[0] = color.R;
                    pointer[1] = color.G;
                    pointer[2] = color.B;
                }},
            { OutputFormat.BGRA, (pointer, color, afla) =>
                {
                    pointer[0] = color.B;
                    pointer[1] = color.G;
                    pointer[2] = color.R;
                    pointer[3] = afla.HasValue ? afla.Value : color.A;
                }},
        };

        private unsafe delegate void SetColorScreenValueDelegate(
            float* pointer, System.Windows.Media.Color first, System.Windows.Media.Color second, System.Windows.Media.Color third, double firstRatio, double secondRatio, double thirdRatio);
        /// <summary>
        /// Writes one entry as a weighted sum of three colors, clamping each channel at 255 because
        /// the weights can add up to more than 1. At exactly a quarter of the ramp the three-color
        /// tables give weights 1, 1 and 0, so blue (0,0,255) plus lime (0,255,0) becomes
        /// (0,255,255).
        /// </summary>
        private unsafe static Dictionary<OutputFormat, SetColorScreenValueDelegate> SetColorScreenValueDic = new Dictionary<OutputFormat, SetColorScreenValueDelegate>()
        {
            { OutputFormat.RGB, (pointer, first, second, third, firstRatio, secondRatio, thirdRatio) =>
                {
                    var r = firstRatio * first.R + secondRatio * second.R + thirdRatio * third.R;
                    var g = firstRatio * first.G + secondRatio * second.G + thirdRatio * third.G;
                    var b = firstRatio * first.B + secondRatio * second.B + thirdRatio * third.B;

                    pointer[0] = r <= 255 ? (byte)r : 255;
                    pointer[1] = g <= 255 ? (byte)g : 255;
                    pointer[2] = b <= 255 ? (byte)b : 255;
                }},
            { OutputFormat.BGRA, (pointer, first, second, third, firstRatio, secondRatio, thirdRatio) =>
                {
                    var a = firstRatio * first.A + secondRatio * second.A + thirdRatio * third.A;
                    var r = firstRatio * first.R + secondRatio * second.R + thirdRatio * third.R;
                    var g = firstRatio * first.G + secondRatio * second.G + thirdRatio * third.G;
                    var b = firstRatio * first.B + secondRatio * second.B + thirdRatio * third.B;

                    pointer[0] = b <= 255 ? (byte)b : 255;
                    pointer[1] = g <= 255 ? (byte)g : 255;
                    pointer[2] = r <= 255 ? (byte)r : 255;
                    pointer[3] = a <= 255 ? (byte)a : 255;
                }},
        };

        /// <summary>
        /// Passes a null target, which never matches the required size, so a new bitmap is always
        /// allocated; returns null for an empty image list.
        /// </summary>
        public static BitmapSource MergeImage(List<IImage> imageList, List<IScreenImageParameter> parameterList)
        {
            WriteableBitmap outImage = null;
            MergeImage(ref outImage, imageList, parameterList, null);
            return outImage;
        }

        /// <summary>
        /// Reuses outImage when its size and format match the first image and replaces it
        /// otherwise; the ref lets the caller keep the bitmap for the next call.
        /// </summary>
        public static BitmapSource MergeImage(ref WriteableBitmap outImage, List<IImage> imageList, List<IScreenImageParameter> parameterList)
        {
            MergeImage(ref outImage, imageList, parameterList, null);
            return outImage;
        }

        /// <summary>
        /// Main render path. All images are read with the first image's width and height, so every
        /// other image must have the same pixel count. The bitmap stays locked from creation until
        /// the final Unlock. When a dispatcher is given, creation, locking and unlocking run
        /// through it, while the pixel work runs on pool threads.
        /// </summary>
        public unsafe static void MergeImage(
            ref WriteableBitmap outImage, List<IImage> imageList, List<IScreenImageParameter> parameterList, Dispatcher createImageDispatcher)
        {
            // 1つも画像がない場合は何もしない
            if (imageList.Count == 0)
            {
                // An empty list also clears the caller's bitmap reference.
                outImage = null;
                return;
            }

            // This path always produces Rgb24, so the tables are built in the matching RGB order.
            OutputFormat format = OutputFormat.RGB;
            PixelFormat pixelFormat = PixelFormats.Rgb24;

            var first = imageList.First();
            var width = first.Width;
            var height = first.Height;
            // Pixel count of the output, and also the number of samples read from each image.
            var length = width * height;

            unsafe
            {
                byte* outImagePointer = null;
                var outImageStride = 0;
                var subStride = 0;

                // Runs synchronously, either directly or through Dispatcher.Invoke. The captured
                // pointer, stride and subStride are therefore set before the parallel loop reads
                // them.
                Func<WriteableBitmap, WriteableBitmap> createWritableImage = (tempOutImage) =>
                {
                    // A new bitmap is created only when the existing one is missing or differs in
                    // size or format; otherwise its back buffer is overwritten.
                    if (tempOutImage == null || tempOutImage.PixelWidth != width || tempOutImage.PixelHeight != height || tempOutImage.Format != pixelFormat)
                    {
                        tempOutImage = new WriteableBitmap(width, height, 96, 96, pixelFormat, null);
                    }

                    // Lock keeps the back buffer address stable for the unmanaged writes; it is
                    // released only by writeImage after all ranges are done.
                    tempOutImage.Lock();

                    outImagePointer = (byte*)tempOutImage.BackBuffer.ToPointer();
                    outImageStride = tempOutImage.BackBufferStride;
                    // subStride is the padding at the end of each row. For a width of 101 the
                    // pixels take 303 bytes, so a stride of 304 gives subStride 1.
                    subStride = outImageStride - width * pixelFormat.BitsPerPixel / 8;

                    return tempOutImage;
                };

                // A WriteableBitmap is tied to the thread that created it, so with a dispatcher
                // the bitmap is created and locked on that dispatcher's thread.
                outImage = createImageDispatcher != null ?
                    (WriteableBitmap)createImageDispatcher.Invoke(createWritableImage, outImage) :
                    createWritableImage(outImage);

                // Ranges are half-open [Item1, Item2) over flat pixel indices 0..width*height.
                // Each range writes a disjoint part of the output, so workers need no locking.
                OrderablePartitioner<Tuple<int, int>> partitioner = Partitioner.Create(0, length);

                // Builds one table per non-null image. Null entries are skipped, so the branch
                // below is chosen by the count of real images.
                var chImage = InitializeLUTMode(imageList, parameterList, format);

                // A single image is mapped straight through its table, and two are screen-blended
                // in one pass. Three or more go through a temporary float buffer per range.
                if (chImage.Count == 1)
                {
                    Parallel.ForEach(
                        partitioner,
                        (range, loopState) =>
                        {
                            RunSingleImage(outImagePointer, chImage, range, width, subStride, format);
                        }
                    );
                }
                else if (chImage.Count == 2)
                {
                    Parallel.ForEach(
                        partitioner,
                        (range, loopState) =>
                        {
                            RunTwoImage(outImagePointer, chImage, range, width, subStride, format);
                        }
                    );
                }
                else
                {
                    Parallel.ForEach(
                        partitioner,
                        (range, loopState) =>
                        {
                            RunMultiImage(outImagePointer, chImage, range, width, subStride, format);
                        }
                    );
                }

                // Parallel.ForEach returns only after every range has finished, so the tables can
                // be released here.
                foreach (var image in chImage)
                {
                    Marshal.FreeHGlobal(image.LUT.IntPtr);
                }

                // Marks the whole bitmap dirty so WPF redraws it, then releases the Lock taken in
                // createWritableImage. Both calls must run on the bitmap's thread, hence the
                // dispatcher branch.
                var writeImage = new Action<WriteableBitmap>((tempImage) =>
                {
                    tempImage.AddDirtyRect(new Int32Rect(0, 0, tempImage.PixelWidth, tempImage.PixelHeight));
                    tempImage.Unlock();
                });
                if (createImageDispatcher != null)
                {
                    createImageDispatcher.Invoke(writeImage, outImage);
                }
                else
                {
                    writeImage(outImage);
                }
            }
        }

        /// <summary>
        /// Draws a horizontal color bar for one channel. Column x shows the value origLower + x *
        /// (origUpper - origLower) / width through the channel's table, and every row is the same.
        /// It writes three bytes per pixel and locks on the calling thread, so the bitmap must be
        /// Rgb24, owned by that thread and at least width by height.
        /// </summary>
        public unsafe static void CreateContrastImage(int width, int height, IScreenImageParameter parameter, double min, double max, ref WriteableBitmap bitmap)
        {
            var outputBimap = bitmap;

            if (width < 0)
            {
                return;
            }

            if (bitmap == null)
            {
                outputBimap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Rgb24, null);
                bitmap = outputBimap;
            }

            var origLower = min;
            var origUpper = max;

            // Widens the bar range so that the parameter's MinContrast and MaxContrast always fall
            // inside it.
            if (min > parameter.MinContrast)
            {
                origLower = parameter.MinContrast;
            }
            if (max < parameter.MaxContrast)
            {
                origUpper = parameter.MaxContrast;
            }

            // The table is always built with 16 bits, so values from origLower to origUpper map
            // onto indices 0..65535.
            var bitDepth = 16;
            var origRange = Math.Pow(2, bitDepth) - 1;

            OutputFormat format = OutputFormat.RGB;

            var origDiv = origUpper - origLower;
            var origOfs = -origLower;

            // lutDiv is the value span per table index and lutOffsetValue the value span per
            // column. Example: min 0, max 1000, contrast 200..800 and width 100 give lutDiv =
            // 1000/65535 ≈ 0.01526 and lutOffsetValue 10.
            var lutDiv = origDiv / origRange;
            var lutOffsetValue = origDiv / width;

            // The contrast limits are rescaled into table-index units on a clone rather than on
            // the caller's parameter. With the numbers above, 200 becomes about 13107 and 800
            // about 52428.
            var tempParameter = parameter.Clone() as IScreenImageParameter;
            tempParameter.MinContrast = (parameter.MinContrast + origOfs) / lutDiv;
            tempParameter.MaxContrast = (parameter.MaxContrast + origOfs) / lutDiv;

            var lut = CreateColorLUT(tempParameter, bitDepth, format);

            outputBimap.Lock();
            var outPointer = (byte*)outputBimap.BackBuffer.ToPointer();
            var stride = outputBimap.BackBufferStride;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // In the example, column 50 gives value 500 and index 500 / 0.01526 = 32767.
                    // The last column, 99, gives 64879, so the index stays below 65535.
                    var lutIndex = (int)((x * lutOffsetValue + origLower + origOfs) / lutDiv);
                    var p = outPointer + x * 3 + y * stride;

                    *(p) = (byte)lut.Pointer[lutIndex * 3];
                    *(p + 1) = (byte)lut.Pointer[lutIndex * 3 + 1];
                    *(p + 2) = (byte)lut.Pointer[lutIndex * 3 + 2];
                }
            }
            outputBimap.AddDirtyRect(new Int32Rect(0, 0, outputBimap.PixelWidth, outputBimap.PixelHeight));
            outputBimap.Unlock();
            // The table is released after the last read in the loops above.
            Marshal.FreeHGlobal(lut.IntPtr);
        }

        /// <summary>
        /// Same pipeline as MergeImage, but it writes into a caller-owned buffer in the chosen
        /// format. Rows are packed back to back (subStride 0), so dst must hold width * height *
        /// channel-count bytes. An empty list or a null dst leaves the buffer untouched.
        /// </summary>
        public unsafe static void SetImageData(IntPtr dst, List<IImage> imageList, List<IScreenImageParameter> parameterList, OutputFormat format)
        {
            // 1つも画像がない場合は何もしない
            if (imageList.Count == 0 || dst == IntPtr.Zero)
            {
                return;
            }

            var first = imageList.First();
            var width = first.Width;
            var height = first.Height;
            var length = width * height;

            var outImagePointer = (byte*)dst.ToPointer();

            var stride = first.Width;

            var subStride = 0;
            var partitioner = Partitioner.Create(0, length);

            // The tables are built in the requested format, so their entry size matches the step
            // the render loops use.
            var chImage = InitializeLUTMode(imageList, parameterList, format);

            if (chImage.Count == 1)
            {
                Parallel.ForEach(
                    partitioner,
                    (range, loopState) =>
                    {
                        RunSingleImage(outImagePointer, chImage, range, width, subStride, format);
                    }
                );
            }
            else if (chImage.Count == 2)
            {
                Parallel.ForEach(
                    partitioner,
                    (range, loopState) =>
                    {
                        RunTwoImage(outImagePointer, chImage, range, width, subStride, format);
                    }
                );
            }
            else
            {
                Parallel.ForEach(
                    partitioner,
                    (range, loopState) =>
                    {
                        RunMultiImage(outImagePointer, chImage, range, width, subStride, format);
                    }
                );
            }

            // Each table came from AllocHGlobal in a builder and is released once all ranges have
            // finished.
            foreach (var image in chImage)
            {
                Marshal.FreeHGlobal(image.LUT.IntPtr);
            }

        }

        /// <summary>
        /// Pairs each non-null image with the entry of parameterList at the same index i. The
        /// parameter list must therefore stay aligned with imageList even where images are null. U8
        /// images get 256-entry tables and U16 images 65536-entry tables.
        /// </summary>
        private static List<ChannelImage> InitializeLUTMode(List<IImage> imageList, List<IScreenImageParameter> parameterList, OutputFormat format)
        {
            var chImage = new List<ChannelImage>();

            for (var i = 0; i < imageList.Count; i++)
            {
                var image = imageList[i];
                if (image != null)
                {
                    ImageInfo lut = null;
                    if (image.Type == ImageType.U8 || image.Type == ImageType.U16)
                    {
                        lut = CreateColorLUT(parameterList[i], image.Type == ImageType.U8 ? 8 : 16, format);
                    }

                    var chi = new ChannelImage()
                    {
                        Image = imageList[i],
                        LUT = lut,
                    };

                    chImage.Add(chi);
                }
            }

            return chImage;
        }

        /// <summary>
        /// Chooses the table builder by color mode, and Highlight multiplies the gamma by 1.5
        /// first. Any other mode returns null.
        /// </summary>
        private static ImageInfo CreateColorLUT(IScreenImageParameter parameter, int bitDepth, OutputFormat outputFormat)
        {
            ImageInfo outputImageInfo = null;

            if (parameter.Mode == ScreenColorMode.Single)
            {
                outputImageInfo = CreateColorSingleLUT(parameter, bitDepth, outputFormat);
            }
            else if (parameter.Mode == ScreenColorMode.PseudoColor)
            {
                outputImageInfo = CreatePseudoColorLUT(parameter, bitDepth, outputFormat);
            }
            else if (parameter.Mode == ScreenColorMode.Highlight)
            {
                outputImageInfo = CreateHighlightColorLUT(parameter, bitDepth, outputFormat, 1.5d);
            }

            return outputImageInfo;
        }

        /// <summary>
        /// Single-color table. Entries below min are black, entries from min up to max ramp from
        /// black to the full color along a gamma curve, and entries from max onward hold the full
        /// color. The three loops write min, max - min and totalColors - max entries, which
        /// together fill the table.
        /// </summary>
        private unsafe static ImageInfo CreateColorSingleLUT(IScreenImageParameter parameter, int bitDepth, OutputFormat outputFormat)
        {
            var totalColors = 1 << bitDepth;

            var color = parameter.Color;
            var min = (int)parameter.MinContrast;
            var max = (int)parameter.MaxContrast;
            // Swaps reversed limits, and clamps limits above the entry count so the fill loops end
            // at the table's end.
            if (min > max)
            {
                var tempValue = min;
                min = max;
                max = tempValue;
            }
            if (min > totalColors)
            {
                min = totalColors;
            }
            if (max > totalColors)
            {
                max = totalColors;
            }

            // lutMax is the input span per output step, so dividing by it maps the ramp onto
            // 0..255.
            var lutMax = (max - min) / (double)(255);
            var colorRatios = GetColorRationFuncDic[outputFormat](color, 255);
            // Each entry holds one 4-byte float per channel, so the block takes entries × channels
            // × 4 bytes.
            var memLength = totalColors * 4 * colorRatios.Length;
            var memPtr = Marshal.AllocHGlobal(memLength);
            var lutPtr = (float*)memPtr.ToPointer();

            for (var i = 0; i < min; i++)
            {
                for (var j = 0; j < colorRatios.Length; j++)
                {
                    *(lutPtr + j) = 0;
                }
                lutPtr += colorRatios.Length;
            }

            var div = max - min;

            // mulMax makes the gamma curve end where a linear ramp would: i^(1/gamma) * mulMax
            // equals div at i = div. Example with min 1000, max 2020 and gamma 2: div is 1020,
            // lutMax 4 and mulMax ≈ 31.94. For i = 255, sqrt(255) * 31.94 ≈ 510, and 510 / 4 =
            // 127.5 rounds to 128, so a full red channel gets 128.
            var parameterMul = 1d / parameter.Gamma;
            var mulMax = div / Math.Pow(div, parameterMul);
            for (var i = 0; i < div; i++)
            {
                // Adding 0.5 before the byte cast rounds to the nearest step; the step is then
                // scaled by each channel's 0..1 weight.
                var v = (byte)(Math.Pow(i, parameterMul) * mulMax / lutMax + 0.5d);
                for (var j = 0; j < colorRatios.Length; j++)
                {
                    *(lutPtr + j) = v * colorRatios[j];
                }
                lutPtr += colorRatios.Length;
            }

            // Entries from max onward get the unscaled channel values, weight × 255.
            var maxColor = new float[colorRatios.Length];

            for (var i = 0; i < colorRatios.Length; i++)
            {
                maxColor[i] = colorRatios[i] * 255;
            }

            for (var i = max; i < totalColors; i++)
            {
                for (var j = 0; j < colorRatios.Length; j++)
                {
                    *(lutPtr + j) = maxColor[j];
                }
                lutPtr += colorRatios.Length;
            }

            var imageInfo = new ImageInfo()
            {
                IntPtr = memPtr,
                Pointer = (float*)memPtr.ToPointer(),
                Length = totalColors * colorRatios.Length
            };

            return imageInfo;
        }

        /// <summary>
        /// Highlight table: black below min, then a linear blend from black to the channel color
        /// and on to white across min..max, and white from max onward. The gamma is multiplied by
        /// gammaRatio.
        /// </summary>
        private static ImageInfo CreateHighlightColorLUT(
            IScreenImageParameter parameter, int bitDepth, OutputFormat format, double gammaRatio)
        {
            var imageInfo = CreateThreeColorLinerLUT(
                (int)parameter.MinContrast,
                (int)parameter.MaxContrast,
                System.Windows.Media.Colors.Black,
                parameter.Color,
                System.Windows.Media.Colors.White,
                bitDepth,
                format,
                parameter.Gamma * gammaRatio);
            return imageInfo;
        }

        /// <summary>
        /// Pseudo-color table: black below min, then a curved sweep from blue through lime to red
        /// across min..max, and red from max onward. When MinColorTransparentFromPseudoAndBGRA is
        /// set and the format is BGRA, the entries below min get alpha 0.
        /// </summary>
        private static ImageInfo CreatePseudoColorLUT(IScreenImageParameter parameter, int bitDepth, OutputFormat format)
        {
            byte? minColorAlpha =
                (MinColorTransparentFromPseudoAndBGRA && format == OutputFormat.BGRA) ?
                (byte?)0 : null;

            var imageInfo = CreateThreeColorCurveLUT(
                (int)parameter.MinContrast,
                (int)parameter.MaxContrast,
                System.Windows.Media.Colors.Black,
                System.Windows.Media.Colors.Blue,
                System.Windows.Media.Colors.Lime,
                System.Windows.Media.Colors.Red,
                bitDepth,
                format,
                minAlfa: minColorAlpha);
            return imageInfo;
        }

        /// <summary>
        /// Three-color table with straight-line weights, split into quarters. The first color holds
        /// fully until a quarter of the range and fades out by half. The second rises over the
        /// first quarter and fades after three quarters, and the third rises between half and three
        /// quarters. The first loop writes min + 1 entries and the ramp starts at index 1, so
        /// together the loops fill exactly allCols entries.
        /// </summary>
        private unsafe static ImageInfo CreateThreeColorLUT(
            int min, int max, Color first, Color second, Color third, int bitDepth, OutputFormat format, double gamma = 1.0, byte? minAlfa = null)
        {
            var allCols = 1 << bitDepth;
            if (min > max)
            {
                var tempValue = min;
                min = max;
                max = tempValue;
            }
            if (min > allCols)
            {
                min = allCols;
            }
            if (max > allCols)
            {
                max = allCols;
            }

            var memLength = allCols * 4 * OutputFormatByteDic[format];
            var pMem = Marshal.AllocHGlobal(memLength);
            var pRamp = (float*)pMem.ToPointer();

            for (var index = 0; index <= min; index++)
            {
                SetColorValueDic[format](pRamp, first, minAlfa);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            var colRange = max - min;
            // fractionRange is a quarter of the contrast range; its double and triple mark half
            // and three quarters.
            var fractionRange = colRange / 4.0;
            var fractionRangeDouble = fractionRange * 2.0;
            var fractionRangeTriple = fractionRange * 3.0;

            // Reciprocal of a quarter range; it turns a distance within a quarter into a 0..1
            // weight.
            var colRangeOverOne = 1.0 / fractionRange;

            var _Parameter = 1.0f / gamma;
            var lutMult = colRange / Math.Pow(colRange, _Parameter);
            for (int index = 1; index < colRange; index++)
            {
                var lutData = Math.Pow(index, _Parameter) * lutMult;
                // Example: colRange 400 gives quarters of 100. At lutData 150 the weights are
                // first 0.5, second 1 and third 0; at 250 they are 0, 1 and 0.5.
                var lutPointTable = lutData <= fractionRange ? 1.0 : (lutData <= fractionRangeDouble ? 1.0 - (lutData - fractionRange) * colRangeOverOne : 0.0);
                var lutPointMiddle = lutData <= fractionRange ? lutData * colRangeOverOne : (lutData <= fractionRangeTriple ? 1.0 : 1.0 - (lutData - fractionRangeTriple) * colRangeOverOne);
                var lutPointUmber = lutData <= fractionRangeDouble ? 0.0 : (lutData <= fractionRangeTriple ? (lutData - fractionRangeDouble) * colRangeOverOne : 1.0);

                SetColorScreenValueDic[format](pRamp, first, second, third, lutPointTable, lutPointMiddle, lutPointUmber);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            for (var index = max; index < allCols; index++)
            {
                SetColorValueDic[format](pRamp, third, null);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            var imageInfo = new ImageInfo()
            {
                IntPtr = pMem,
                Pointer = (float*)pMem.ToPointer(),
                Length = allCols * OutputFormatByteDic[format],
            };

            return imageInfo;
        }

        /// <summary>
        /// Three-color table with curved weights. Each entry below min is minColor, with minAlfa in
        /// BGRA; across min..max three colors are mixed; from max onward each entry is the third
        /// color. The min, colRange and allCols - max entries together fill the table.
        /// </summary>
        private unsafe static ImageInfo CreateThreeColorCurveLUT(
            int min, int max, Color minColor, Color first, Color second, Color third, int bitDepth, OutputFormat format, double gamma = 1.0, byte? minAlfa = null)
        {
            var allCols = 1 << bitDepth;
            if (min > max)
            {
                var tempValue = min;
                min = max;
                max = tempValue;
            }
            if (min > allCols)
            {
                min = allCols;
            }
            if (max > allCols)
            {
                max = allCols;
            }

            var memLength = allCols * 4 * OutputFormatByteDic[format];
            var pMem = Marshal.AllocHGlobal(memLength);
            var pRamp = (float*)pMem.ToPointer();

            for (var index = 0; index < min; index++)
            {
                SetColorValueDic[format](pRamp, minColor, minAlfa);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            var colRange = max - min;
            var fractionRange = colRange / 4.0;
            var fractionRangeDouble = fractionRange * 2.0;
            var fractionRangeTriple = fractionRange * 3.0;

            var _Parameter = 1.0 / gamma;
            // lutMult makes index^(1/gamma) * lutMult reach colRange at index colRange, so the
            // gamma only reshapes positions while the sweep still spans the full range.
            var lutMult = colRange / Math.Pow(colRange, _Parameter);
            for (int index = 0; index < colRange; index++)
            {
                var lutData = Math.Pow(index, _Parameter) * lutMult;
                // g is the position within the current half of the range divided by the whole
                // range, so it runs 0..0.5 twice. y = 8g - 16g² is 0 at both ends and peaks at 1
                // in the middle: it rises over the first quarter of each half and falls over the
                // second.
                var g = (lutData % fractionRangeDouble) / (colRange);
                var y = 0 - 16 * g * g + 8 * g;
                // Per quarter: first is 1 while second rises along y; first falls along y while
                // second is 1; second is 1 while third rises along y; second falls along y while
                // third is 1. Example with the pseudo colors: colRange 400 and index 50 give g
                // 0.125 and y 0.75, so blue plus 0.75 of lime yields B 255, G 191.
                var lutPointTable = lutData <= fractionRange ? 1.0 : (lutData <= fractionRangeDouble ? y : 0.0);
                var lutPointMiddle = lutData <= fractionRange ? y : (lutData <= fractionRangeTriple ? 1.0 : y);
                var lutPointUmber = lutData <= fractionRangeDouble ? 0.0 : (lutData <= fractionRangeTriple ? y : 1.0);

                SetColorScreenValueDic[format](pRamp, first, second, third, lutPointTable, lutPointMiddle, lutPointUmber);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            for (var index = max; index < allCols; index++)
            {
                SetColorValueDic[format](pRamp, third, null);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            var imageInfo = new ImageInfo()
            {
                IntPtr = pMem,
                Pointer = (float*)pMem.ToPointer(),
                Length = allCols * OutputFormatByteDic[format],
            };

            return imageInfo;
        }

        /// <summary>
        /// Linear table through the colors in colorList, spaced colorScale apart on a 0..255 ramp.
        /// The gamma ramp value picks a segment, and each channel is interpolated from that
        /// segment's start color. Entries below min take the first color with minAlfa, and entries
        /// from max onward take the last color.
        /// </summary>
        private unsafe static ImageInfo CreateThreeColorLinerLUT(
            int min, int max, Color first, Color second, Color third, int bitDepth, OutputFormat format, double gamma = 1.0, byte? minAlfa = null)
        {
            var allCols = 1 << bitDepth;
            if (min > max)
            {
                var tempValue = min;
                min = max;
                max = tempValue;
            }
            if (min > allCols)
            {
                min = allCols;
            }
            if (max > allCols)
            {
                max = allCols;
            }

            var memLength = allCols * 4 * OutputFormatByteDic[format];
            var pMem = Marshal.AllocHGlobal(memLength);
            var pRamp = (float*)pMem.ToPointer();

            var colorList = new List<Color>() { first, second, third };

            for (var index = 0; index < min; index++)
            {
                SetColorValueDic[format](pRamp, colorList[0], minAlfa);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            var colorIndex = 0;
            // With three colors colorScale is 128: ramp values 0..127 fall in the first segment
            // and 128..255 in the second. The first segment starts at the first color and steps by
            // the second color's channels divided by 128.
            var colorScale = 256 / (colorList.Count - 1);
            var lutStart = ColorToArrayDic[format](colorList[colorIndex]);
            var lutPointTable = colorList[colorIndex + 1];
            var lutRatios = GetColorRationFuncDic[format](lutPointTable, colorScale);

            var colRange = max - min;
            var _Parameter = 1.0 / gamma;
            var lutMult = colRange / Math.Pow(colRange, _Parameter);

            // multiple is the input span per ramp step, so lutData lands on 0..255 after gamma, as
            // in the single-color table.
            var multiple = (double)(max - min) / 255;
            float next = 0;
            for (int index = 0; index < colRange; index++)
            {
                var lutData = (byte)(Math.Pow(index, _Parameter) * lutMult / multiple + 0.5d);

                // lutData never decreases as index grows, and it stays at or below 255. So the
                // segment switch happens at most once here, and colorIndex + 1 stays a valid color
                // index.
                var start = lutData / colorScale;
                if (start > colorIndex)
                {
                    colorIndex = start;

                    lutStart = ColorToArrayDic[format](colorList[colorIndex]);
                    // The step color is the per-channel byte difference from the current color to
                    // the next. next moves to the segment's start value, so lutData - next counts
                    // steps within the segment. Example with red (255,0,0): lutData 64 gives R
                    // 127.5, G 0 and B 0. lutData 192 starts from red and steps by 255/128 on G
                    // and B, giving R 255 and G, B 127.5.
                    lutPointTable = new Color()
                    {
                        A = (byte)(colorList[colorIndex + 1].A - colorList[colorIndex].A),
                        R = (byte)(colorList[colorIndex + 1].R - colorList[colorIndex].R),
                        G = (byte)(colorList[colorIndex + 1].G - colorList[colorIndex].G),
                        B = (byte)(colorList[colorIndex + 1].B - colorList[colorIndex].B),
                    };

                    lutRatios = GetColorRationFuncDic[format](lutPointTable, colorScale);

                    next += colorScale;
                }

                // Values stay float here; the render loops truncate them to bytes.
                for (var i = 0; i < lutRatios.Length; i++)
                {
                    *(pRamp + i) =
                        lutStart[i] + ((lutData - next) * lutRatios[i]);
                }

                pRamp = pRamp + lutRatios.Length;
            }

            for (var index = max; index < allCols; index++)
            {
                SetColorValueDic[format](pRamp, colorList[colorList.Count - 1], null);
                pRamp = pRamp + OutputFormatByteDic[format];
            }

            var imageInfo = new ImageInfo()
            {
                IntPtr = pMem,
                Pointer = (float*)pMem.ToPointer(),
                Length = allCols * OutputFormatByteDic[format],
            };

            return imageInfo;
        }

        /// <summary>
        /// Maps one range of a single image. rowCount is the number of rows before the range, and
        /// startRowIndex is the column of its first pixel. The output start skips the padding of
        /// those rows: width 100, subStride 4, RGB and range start 250 give row 2, column 50 and
        /// offset 750 + 8 = 758, which is 2 × 304 + 150. Only U16 data is rendered.
        /// </summary>
        private unsafe static void RunSingleImage(byte* outImagePointer, List<ChannelImage> imageList, Tuple<int, int> range, int width, int subStride, OutputFormat format)
        {
            var length = range.Item2 - range.Item1;
            var rowCount = range.Item1 / width;
            var startRowIndex = range.Item1 % width;

            var startPosition = outImagePointer + range.Item1 * OutputFormatByteDic[format] + subStride * rowCount;

            var image1 = imageList[0];

            if (image1.Image.Type == ImageType.U16)
            {
                // The source is read as packed 16-bit samples with no row padding, so pixel index
                // Item1 is also the sample offset.
                var imagePointer = (ushort*)((short*)image1.Image.ImageData.ToPointer() + range.Item1);
                SetBitmapSourceU16(startPosition, imagePointer, length, image1.LUT, startRowIndex, width, subStride, format);
            }
        }

        /// <summary>
        /// Copies table entries to the output. Sample value v selects the entry that starts at v ×
        /// channels, and each float is truncated to a byte. startRowIndex counts columns; when it
        /// reaches a multiple of width a row has ended and the row padding is skipped. For example,
        /// starting at column 50 with width 100, the skip comes after 50 pixels.
        /// </summary>
        private unsafe static void SetBitmapSourceU16(
            byte* outImagePointer, ushort* imagePointer, int length, ImageInfo colorLUT, int startRowIndex, int width, int subStride, OutputFormat format)
        {
            var imageColorLUT = colorLUT.Pointer;
            var ratioLength = OutputFormatByteDic[format];

            var modPointer = imagePointer + length;

            while (imagePointer < modPointer)
            {
                var tempColor = imageColorLUT + *imagePointer * ratioLength;
                for (var i = 0; i < ratioLength; i++)
                {
                    outImagePointer[i] = (byte)(tempColor[i]);
                }

                imagePointer++;
                outImagePointer += ratioLength;

                startRowIndex++;

                if (startRowIndex % width == 0)
                {
                    outImagePointer = outImagePointer + subStride;
                }
            }
        }

        /// <summary>
        /// Only the first image's type is checked. The second is read as 16-bit samples at the same
        /// offsets, so it must have the same type and size.
        /// </summary>
        private unsafe static void RunTwoImage(
            byte* outImagePointer, List<ChannelImage> imageList, Tuple<int, int> range, int width, int subStride, OutputFormat format)
        {
            var length = range.Item2 - range.Item1;
            var rowCount = range.Item1 / width;
            var startRowIndex = range.Item1 % width;

            var image1 = imageList[0];
            var image2 = imageList[1];
            var startPosition = outImagePointer + range.Item1 * OutputFormatByteDic[format] + subStride * rowCount;

            if (image1.Image.Type == ImageType.U16)
            {
                var imagePointer1 = (ushort*)((short*)image1.Image.ImageData.ToPointer() + range.Item1);
                var imagePointer2 = (ushort*)((short*)image2.Image.ImageData.ToPointer() + range.Item1);

                SetBitmapSourceU16(startPosition, imagePointer1, image1.LUT.Pointer, imagePointer2, image2.LUT.Pointer,
                    length, startRowIndex, width, subStride, format);
            }
        }

        /// <summary>
        /// Screen-blends two table colors per channel: a + (1 - a/255) × b, which equals 255 - (255
        /// - a)(255 - b)/255. The result therefore stays within 0..255, and black in either input
        /// leaves the other unchanged. Example: a 200 and b 100 give 200 + (55/255) × 100 ≈ 221.6,
        /// stored as 221.
        /// </summary>
        private unsafe static void SetBitmapSourceU16(
            byte* outputImagePointer, ushort* imagePointer1, float* colorLUT1, ushort* imagePointer2, float* colorLUT2,
            int length, int startRowIndex, int width, int subStride, OutputFormat format)
        {
            const float lutMax = 1F / 255;
            var ratioLength = OutputFormatByteDic[format];

            var modPointer = imagePointer1 + length;

            while (imagePointer1 < modPointer)
            {
                var colorLUT1Start = colorLUT1 + *imagePointer1 * ratioLength;
                var colorLUT2Start = colorLUT2 + *imagePointer2 * ratioLength;

                for (var i = 0; i < ratioLength; i++)
                {
                    outputImagePointer[i] = (byte)(colorLUT1Start[i] + (1 - (colorLUT1Start[i]) * lutMax) * colorLUT2Start[i]);
                }

                imagePointer1++;
                imagePointer2++;
                outputImagePointer += ratioLength;

                startRowIndex++;
                if (startRowIndex % width == 0)
                {
                    outputImagePointer = outputImagePointer + subStride;
                }
            }
        }

        /// <summary>
        /// Handles three or more images; only ranges whose first image is U16 are rendered.
        /// </summary>
        private unsafe static void RunMultiImage(
            byte* outImagePointer, List<ChannelImage> imageList, Tuple<int, int> range, int width, int subStride, OutputFormat format)
        {
            var length = range.Item2 - range.Item1;
            var rowCount = range.Item1 / width;
            var startRowIndex = range.Item1 % width;

            var dataType = imageList[0].Image.Type;

            if (dataType == ImageType.U16)
            {
                RunMultiImageU16(outImagePointer, imageList, range, width, subStride, length, rowCount, startRowIndex, format);
            }
        }

        /// <summary>
        /// Blends the images in list order into a float buffer the size of this range. The first
        /// two are combined, images 2 through count − 2 are folded in, and the last is blended
        /// while the output is written; with three images the middle loop does not run. Each range
        /// allocates and releases its own buffer, so parallel ranges share no scratch memory.
        /// </summary>
        private unsafe static void RunMultiImageU16(
            byte* outImagePointer, List<ChannelImage> imageList, Tuple<int, int> range, int width, int subStride,
            int length, int offsetCount, int startRowIndex, OutputFormat format)
        {
            var image1 = imageList[0];
            var image2 = imageList[1];

            var imagePointer1 = (ushort*)((short*)image1.Image.ImageData.ToPointer() + range.Item1);
            var imagePointer2 = (ushort*)((short*)image2.Image.ImageData.ToPointer() + range.Item1);

            var tempImage = InitializeScreenImageU16(imagePointer1, image1.LUT.Pointer, imagePointer2, image2.LUT.Pointer, length, format);

            var ratioLength = OutputFormatByteDic[format];

            for (var i = 2; i < imageList.Count - 1; i++)
            {
                var image = imageList[i];
                var imagePointer = (ushort*)((short*)image.Image.ImageData.ToPointer() + range.Item1);

                AddScreenImageU16(tempImage, imagePointer, image.LUT.Pointer, length, format);
            }

            var lastImage = imageList[imageList.Count - 1];
            var lastImagePointer = (ushort*)((short*)lastImage.Image.ImageData.ToPointer() + range.Item1);

            // The output address is computed here from the base pointer, in the same way as
            // startPosition in RunSingleImage; offsetCount is the number of rows before the range.
            SetBitmapSourceU16(
                outImagePointer + range.Item1 * ratioLength + subStride * offsetCount,
                tempImage, lastImagePointer, lastImage.LUT.Pointer, length, startRowIndex, width, subStride, format);

            // Only the scratch buffer is released here; the tables are released by the caller
            // after the parallel loop.
            Marshal.FreeHGlobal(tempImage.IntPtr);
        }

        /// <summary>
        /// Allocates length × channels floats and stores the screen blend of the first two images.
        /// Each value is truncated to a whole number before it is stored, as the output would be.
        /// The caller releases the block.
        /// </summary>
        private unsafe static ImageInfo InitializeScreenImageU16(
            ushort* imagePointer1, float* colorLUT1, ushort* imagePointer2, float* colorLUT2, int length, OutputFormat format)
        {
            const float lutMax = 1F / 255;
            var ratioLength = OutputFormatByteDic[format];

            var memLength = length * 4 * ratioLength;
            var pMem = Marshal.AllocHGlobal(memLength);

            var tempImage = new ImageInfo()
            {
                IntPtr = pMem,
                Pointer = (float*)pMem.ToPointer(),
                Length = length * ratioLength,
            };

            var pointer = tempImage.Pointer;
            var modPointer = imagePointer1 + length;

            while (imagePointer1 < modPointer)
            {
                var colorLUT1Start = colorLUT1 + *imagePointer1 * ratioLength;
                var colorLUT2Start = colorLUT2 + *imagePointer2 * ratioLength;

                for (var i = 0; i < ratioLength; i++)
                {
                    pointer[i] = (byte)(colorLUT1Start[i] + (1 - (colorLUT1Start[i]) * lutMax) * colorLUT2Start[i]);
                }

                pointer += ratioLength;

                imagePointer1++;
                imagePointer2++;
            }

            return tempImage;
        }

        /// <summary>
        /// Screen-blends one more image into the scratch buffer in place. The blend is symmetric
        /// and associative, so image order affects the result only through the truncation at each
        /// step.
        /// </summary>
        private unsafe static void AddScreenImageU16(
        ImageInfo tempImage, ushort* addImagePointer, float* addImageColorLUT, int length, OutputFormat format)
        {
            const float lutMax = 1F / 255;
            var ratioLength = OutputFormatByteDic[format];

            var tempImageBuffer = tempImage.Pointer;

            var modPointer = addImagePointer + length;

            while (addImagePointer < modPointer)
            {
                var colorLUTStart = addImageColorLUT + *addImagePointer * ratioLength;

                for (var i = 0; i < ratioLength; i++)
                {
                    tempImageBuffer[i] = (byte)(tempImageBuffer[i] + (1 - tempImageBuffer[i] * lutMax) * colorLUTStart[i]);
                }

                tempImageBuffer += ratioLength;
                addImagePointer++;
            }
        }

        /// <summary>
        /// Last step of the multi-image path: blends the last image into the scratch values and
        /// writes bytes to the output. The scratch buffer has no padding, so it advances one pixel
        /// at a time, while only the output jumps over padding at row ends, as in the single-image
        /// loop.
        /// </summary>
        private unsafe static void SetBitmapSourceU16(
            byte* outputImagePointer, ImageInfo tempImage, ushort* addImagePointer, float* addImageColorLUT, int length,
            int startRowIndex, int width, int subStride, OutputFormat format)
        {
            const float lutMax = 1F / 255;
            var ratioLength = OutputFormatByteDic[format];

            var tempImageBuffer = tempImage.Pointer;

            var modPointer = addImagePointer + length;

            while (addImagePointer < modPointer)
            {
                var colorLUTStart = addImageColorLUT + *addImagePointer * ratioLength;

                for (var i = 0; i < ratioLength; i++)
                {
                    outputImagePointer[i] = (byte)(tempImageBuffer[i] + (1 - tempImageBuffer[i] * lutMax) * colorLUTStart[i]);
                }

                outputImagePointer += ratioLength;
                tempImageBuffer += ratioLength;

                addImagePointer++;

                startRowIndex++;
                if (startRowIndex % width == 0)
                {
                    outputImagePointer = outputImagePointer + subStride;
                }
            }
        }
    }
}
