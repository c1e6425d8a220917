/*
 * Copies pixels from a WPF BitmapSource into the raw buffer of an IImage. The copy is either byte
 * for byte through CopyPixels, or a per-pixel conversion from one source layout (8- or 16-bit
 * gray, 3- or 4-byte color, 4-byte float or int gray) into one destination element type (byte,
 * ushort, int or float). Each converting method copies the source into a local WriteableBitmap,
 * locks it and walks rows with raw pointers. The source row starts at srcStride*(y+srcOffsetY)
 * plus srcOffsetX pixels, and the destination row at image.Stride*y. Only the destination size
 * bounds the loops, so the caller must keep the offset window inside the source and pick the
 * method whose layout matches the source bytes. For 4-byte gray sources, ChangeFormat first
 * relabels the caller's bitmap as Bgra32 through reflection, and that label stays on the object
 * after the call returns.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PFAnalysis.Image
{
    internal class ImageValueSetter
    {
        /// <summary>
        /// Private instance field of BitmapSource that holds its pixel format; it is looked up once
        /// so that ChangeFormat can overwrite it on any bitmap instance.
        /// </summary>
        private static FieldInfo format_field = typeof(BitmapSource).GetField("_format", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Raw copy with no value conversion: the bytes land in image.ImageData as the source
        /// stores them, so the source must already have the destination's bytes per pixel. For
        /// example, a 640x480 source copied into a 100x100 image with offsets 20 and 30 takes
        /// columns 20-119 and rows 30-129.
        /// </summary>
        public static void SetImageValue(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            //Gray32Floatはフォーマットに変換しなおしてから
            if (sourceBitmap.Format == PixelFormats.Gray32Float)
            {
                // Bgra32 also uses 4 bytes per pixel, so CopyPixels moves the same 4 bytes per
                // pixel and the float bits reach the image buffer as they are.
                ChangeFormat(sourceBitmap);
            }

            // When the sizes match, Int32Rect.Empty makes CopyPixels take the whole bitmap and the
            // offsets are ignored; otherwise a window of the image's size is cut out at the
            // offsets.
            var renderRect = sourceBitmap.PixelWidth == image.Width && sourceBitmap.PixelHeight == image.Height
                ? Int32Rect.Empty
                : new Int32Rect(srcOffsetX, srcOffsetY, image.Width, image.Height);
            // image.DataSize gives CopyPixels the size of the destination buffer, and image.Stride
            // the byte distance between its rows.
            sourceBitmap.CopyPixels(renderRect, image.ImageData, image.DataSize, image.Stride);
        }

        /// <summary>
        /// Changes the passed bitmap itself, not a copy, so its Format reports Bgra32 to every
        /// later user. Bgra32 has 4 bytes per pixel like Gray32Float, so for such a source the
        /// pixel bytes and the stride keep their sizes and only the label changes.
        /// </summary>
        private static void ChangeFormat(BitmapSource sourceBitmap) 
        {
            //PixelFormatsの型はstaticで、参照しているだけなのでプロパティを変えても影響がない
            //なので、Reflectionを使って変更する
            format_field.SetValue(sourceBitmap, PixelFormats.Bgra32);
        }

        /// <summary>
        /// Keeps the high byte of each 16-bit sample through integer division by 256: 65535 gives
        /// 255, 511 gives 1, and anything below 256 gives 0.
        /// </summary>
        public static unsafe void SetU8ImageFromGray16(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            // A WriteableBitmap built from the source exposes a BackBuffer pointer to its pixels;
            // this copy is only read, never written.
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            // The back buffer pointer is used only between Lock and Unlock.
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                // Destination rows are addressed through image.Stride, so any row padding in the
                // image buffer is skipped rather than written.
                byte* ptrIn0 = dstBase + dstStride * y;
                // Casting to Int16* before adding srcOffsetX steps 2 bytes per pixel:
                // srcOffsetX=10 skips 20 bytes into the row, after the row skip of
                // srcStride*(y+srcOffsetY) bytes.
                ushort* ptrInU16 = (ushort*)((Int16*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX);

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (byte)(*ptrInU16 / 256);

                    // Each pointer advances by its own element size, 2 bytes for the source and 1
                    // byte for the destination here.
                    ptrInU16++;
                    ptrIn0++;
                }
            }

            // No dirty rect is added before Unlock because the back buffer was only read.
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Averages the three bytes with equal weight, so channel order does not matter. The int
        /// sum peaks at 765 and the integer division truncates, e.g. (10+20+31)/3 = 20. Source
        /// pixels must be exactly 3 bytes each.
        /// </summary>
        public static unsafe void SetU8ImageFromRGB(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {

                byte* ptrIn0 = dstBase + dstStride * y;
                // srcOffsetX counts pixels, so it is scaled by 3 bytes: offset 5 starts 15 bytes
                // into row y+srcOffsetY.
                byte* ptrInRGB = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 3;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (byte)((ptrInRGB[0] + ptrInRGB[1] + ptrInRGB[2]) / 3);

                    ptrInRGB += 3;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// The first three bytes are averaged with integer division and then scaled by alpha/255 in
        /// float, and the product is truncated. For example, (200+100+0)/3 = 100, and alpha 128
        /// gives 100*0.502 ≈ 50.2, stored as 50. Alpha 0 yields 0, and alpha 255 leaves the average
        /// unchanged.
        /// </summary>
        public static unsafe void SetU8ImageFromRGBA(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                byte* ptrIn0 = dstBase + dstStride * y;
                // 4 bytes per pixel, so the column offset is srcOffsetX*4.
                byte* ptrInRGBA = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 4;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (byte)((ptrInRGBA[0] + ptrInRGBA[1] + ptrInRGBA[2]) / 3 * ((float)ptrInRGBA[3] / 255));

                    ptrInRGBA += 4;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Reads each 4-byte pixel as a float, clamps it to 0..255 and truncates toward zero: -3.5
        /// gives 0, 12.9 gives 12, and 300 gives 255. Values are not rescaled, so data in 0..1
        /// truncates to 0, or to 1 only at exactly 1.0.
        /// </summary>
        public static unsafe void SetU8ImageFromGrayFloat(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            // Must run before the WriteableBitmap copy so that the copy is made from the
            // relabelled 4-byte pixels; the caller's bitmap keeps the Bgra32 label afterwards.
            ChangeFormat(sourceBitmap);

            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                byte* ptrIn0 = dstBase + dstStride * y;
                // Casting to int* first makes srcOffsetX advance 4 bytes per pixel, the size of a
                // float.
                float* ptrInF32 = (float*)((int*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX);

                for (int x = 0; x < image.Width; x++)
                {
                    if (0 > *ptrInF32)
                    {
                        *ptrIn0 = 0;
                    }
                    else if (255 < *ptrInF32)
                    {
                        *ptrIn0 = 255;
                    }
                    else
                    {
                        *ptrIn0 = (byte)(*ptrInF32);
                    }
                    ptrInF32++;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Same clamp as the float version but on ints: -5 gives 0, 1000 gives 255, and 77 stays
        /// 77.
        /// </summary>
        public static unsafe void SetU8ImageFromGrayInt32(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            // The relabel again comes before the copy; the loop then takes every 4-byte pixel as a
            // signed int, whatever the original format was called.
            ChangeFormat(sourceBitmap);

            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                byte* ptrIn0 = dstBase + dstStride * y;
                // Adding srcOffsetX to an int* steps 4 bytes per pixel.
                int* ptrInI32 = (int*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX;

                for (int x = 0; x < image.Width; x++)
                {
                    if (0 > *ptrInI32)
                    {
                        *ptrIn0 = 0;
                    }
                    else if (255 < *ptrInI32)
                    {
                        *ptrIn0 = 255;
                    }
                    else
                    {
                        *ptrIn0 = (byte)(*ptrInI32);
                    }
                    ptrInI32++;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Widens each byte without scaling, so 255 stays 255 in the 16-bit image rather than
        /// becoming 65535.
        /// </summary>
        public static unsafe void SetU16ImageFromGray8(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();

            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;
            for (int y = 0; y < image.Height; y++)
            {
                // The destination row is found in bytes through image.Stride and then cast to
                // ushort*, so ptrIn0++ moves 2 bytes.
                ushort* ptrIn0 = (ushort*)(dstBase + dstStride * y);
                byte* ptrInU8 = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = *ptrInU8;
                    ptrInU8++;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Same truncated equal-weight average as the 8-bit version, so results stay within 0..255
        /// even in the 16-bit buffer.
        /// </summary>
        public static unsafe void SetU16ImageFromRGB(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                ushort* ptrIn0 = (ushort*)(dstBase + dstStride * y);
                byte* ptrInRGB = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 3;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (ushort)((ptrInRGB[0] + ptrInRGB[1] + ptrInRGB[2]) / 3);

                    ptrInRGB += 3;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Alpha-weighted average as in SetU8ImageFromRGBA, stored as ushort; the result never
        /// exceeds 255.
        /// </summary>
        public static unsafe void SetU16ImageFromRGBA(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);
            //ロックする
            writableBitmap.Lock();

            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                ushort* ptrIn0 = (ushort*)(dstBase + dstStride * y);
                byte* ptrInRGBA = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 4;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (ushort)((ptrInRGBA[0] + ptrInRGBA[1] + ptrInRGBA[2]) / 3 * ((float)ptrInRGBA[3] / 255));

                    ptrInRGBA += 4;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Clamps to 0..65535 and then truncates: 70000.0 gives 65535, 1234.7 gives 1234, and -0.5
        /// gives 0.
        /// </summary>
        public static unsafe void SetU16ImageFromGrayFloat(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            // Relabel before copying, as in the other 4-byte gray readers.
            ChangeFormat(sourceBitmap);
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);
            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                ushort* ptrIn0 = (ushort*)(dstBase + dstStride * y);
                float* ptrInF32 = (float*)((int*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX);

                for (int x = 0; x < image.Width; x++)
                {
                    if (0 > *ptrInF32)
                    {
                        *ptrIn0 = 0;
                    }
                    else if (65535 < *ptrInF32)
                    {
                        *ptrIn0 = 65535;
                    }
                    else
                    {
                        *ptrIn0 = (ushort)(*ptrInF32);
                    }
                    ptrInF32++;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Integer clamp to 0..65535: -1 gives 0 and 65536 gives 65535.
        /// </summary>
        public static unsafe void SetU16ImageFromGrayInt32(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            ChangeFormat(sourceBitmap);
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);
            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                ushort* ptrIn0 = (ushort*)(dstBase + dstStride * y);
                int* ptrInI32 = (int*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX;

                for (int x = 0; x < image.Width; x++)
                {
                    if (0 > *ptrInI32)
                    {
                        *ptrIn0 = 0;
                    }
                    else if (65535 < *ptrInI32)
                    {
                        *ptrIn0 = 65535;
                    }
                    else
                    {
                        *ptrIn0 = (ushort)(*ptrInI32);
                    }
                    ptrInI32++;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Copies each byte as a non-negative int; the destination row is cast to int*, so each
        /// step writes 4 bytes.
        /// </summary>
        public static unsafe void SetI32ImageFromGray8(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                int* ptrIn0 = (int*)(dstBase + dstStride * y);
                byte* ptrInU8 = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = *ptrInU8;
                    ptrInU8++;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Samples are read as ushort, so values 32768..65535 stay positive in the int image
        /// instead of turning negative.
        /// </summary>
        public static unsafe void SetI32ImageFromGray16(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                int* ptrIn0 = (int*)(dstBase + dstStride * y);
                ushort* ptrInU16 = (ushort*)((Int16*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX);

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = *ptrInU16;

                    ptrInU16++;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Truncated average of three bytes, stored as int in the range 0..255.
        /// </summary>
        public static unsafe void SetI32ImageFromRGB(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();

            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;
            for (int y = 0; y < image.Height; y++)
            {
                int* ptrIn0 = (int*)(dstBase + dstStride * y);
                byte* ptrInRGB = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 3;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (ptrInRGB[0] + ptrInRGB[1] + ptrInRGB[2]) / 3;
                    ptrInRGB += 3;
                    ptrIn0++;
                }
            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Alpha-weighted average whose float product is converted to int by truncation, e.g.
        /// average 100 with alpha 128 gives 50.
        /// </summary>
        public static unsafe void SetI32ImageFromRGBA(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();

            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                int* ptrIn0 = (int*)(dstBase + dstStride * y);
                byte* ptrInRGBA = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 4;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = (int)((ptrInRGBA[0] + ptrInRGBA[1] + ptrInRGBA[2]) / 3 * ((float)ptrInRGBA[3] / 255));

                    ptrInRGBA += 4;
                    ptrIn0++;
                }

            }
            writableBitmap.Unlock();
        }

        /// <summary>
        /// Clamps to the int range before the cast; within it, (int) truncates toward zero, so -2.7
        /// gives -2 and 2.7 gives 2.
        /// </summary>
        public static unsafe void SetI32ImageFromGrayFloat(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            // Relabel first so the copy carries the float bits unchanged in 4-byte pixels.
            ChangeFormat(sourceBitmap);
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);
            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                int* ptrIn0 = (int*)(dstBase + dstStride * y);
                float* ptrInF32 = (float*)((int*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX);

                for (int x = 0; x < image.Width; x++)
                {
                    if (int.MinValue > *ptrInF32)
                    {
                        *ptrIn0 = int.MinValue;
                    }
                    else if (int.MaxValue < *ptrInF32)
                    {
                        *ptrIn0 = int.MaxValue;
                    }
                    else
                    {
                        *ptrIn0 = (int)(*ptrInF32);
                    }

                    ptrInF32++;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Widens bytes to float with no scaling, so values stay in 0..255.
        /// </summary>
        public static unsafe void SetF32ImageFromGray8(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {

                float* ptrIn0 = (float*)(dstBase + dstStride * y);
                byte* ptrInU8 = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = *ptrInU8;

                    ptrInU8++;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Every 16-bit value converts to float exactly, so 0..65535 is kept without rounding.
        /// </summary>
        public static unsafe void SetF32ImageFromGray16(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);
            //ロックする
            writableBitmap.Lock();
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {

                float* ptrIn0 = (float*)(dstBase + dstStride * y);
                ushort* ptrInU16 = (ushort*)((Int16*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX);

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = *ptrInU16;

                    ptrInU16++;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Casting the first operands to float makes the sum and the division floating point and
        /// keeps the fraction: (10+20+31)/3 = 20.333..., where the integer versions give 20.
        /// </summary>
        public static unsafe void SetF32ImageFromRGB(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();
            
            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {

                float* ptrIn0 = (float*)(dstBase + dstStride * y);
                byte* ptrInRGB = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 3;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = ((float)ptrInRGB[0] + (float)ptrInRGB[1] + ptrInRGB[2]) / 3;

                    ptrInRGB += 3;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Float average scaled by alpha/255 with no truncation: (200+100+0)/3 with alpha 128 gives
        /// about 50.2.
        /// </summary>
        public static unsafe void SetF32ImageFromRGBA(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();

            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {
                float* ptrIn0 = (float*)(dstBase + dstStride * y);
                byte* ptrInRGBA = srcBase + srcStride * (y + srcOffsetY) + srcOffsetX * 4;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = ((float)ptrInRGBA[0] + (float)ptrInRGBA[1] + ptrInRGBA[2]) / 3 * ((float)ptrInRGBA[3] / 255);

                    ptrInRGBA += 4;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }

        /// <summary>
        /// Converts each int to float; magnitudes above 2^24 can round, e.g. 16777217 becomes
        /// 16777216.
        /// </summary>
        public static unsafe void SetF32ImageFromGrayInt32(IImage image, BitmapSource sourceBitmap, int srcOffsetX = 0, int srcOffsetY = 0) 
        {
            // Relabels the caller's bitmap before copying, as in the other 4-byte gray readers.
            ChangeFormat(sourceBitmap);
            WriteableBitmap writableBitmap = new WriteableBitmap(sourceBitmap);

            //ロックする
            writableBitmap.Lock();

            byte* srcBase = (byte*)writableBitmap.BackBuffer.ToPointer();
            var srcStride = writableBitmap.BackBufferStride;
            byte* dstBase = (byte*)image.ImageData.ToPointer();
            var dstStride = image.Stride;

            for (int y = 0; y < image.Height; y++)
            {

                float* ptrIn0 = (float*)(dstBase + dstStride * y);
                int* ptrInI32 = (int*)(srcBase + srcStride * (y + srcOffsetY)) + srcOffsetX;

                for (int x = 0; x < image.Width; x++)
                {
                    *ptrIn0 = *ptrInI32;

                    ptrInI32++;
                    ptrIn0++;
                }
            }

            writableBitmap.Unlock();
        }
    }
}
