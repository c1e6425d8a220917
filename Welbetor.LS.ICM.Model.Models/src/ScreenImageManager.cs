/*
 * Composites one or more 16-bit grayscale images into a single 24-bit RGB WPF bitmap for display.
 * MergeImage fills in any missing gray-to-8-bit LUT on each ViewSetting, builds an unmanaged float
 * color LUT per image scaled by that image's color, and pins each pixel array. It then splits the
 * pixel range into partitions that are processed in parallel. A single image is only colored.
 * Further images are combined with the screen blend a + (1 − a/255)·b; with three or more images,
 * each partition accumulates into a float scratch buffer before the last image is blended into the
 * bitmap. Pins and LUT memory are released after the bitmap is unlocked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ScreenImageManager
    {
        /// <summary>
        /// ディスプレイ表示用の画像
        /// 透過PNG等は使用しない
        /// </summary>
        /// <param name="ycvImageList">
        /// 表示する画像
        /// 照明検出が行われていた場合は、ほぼ真っ暗になる
        /// </param>
        /// <param name="viewSettingList">
        /// 表示色
        /// </param>
        public static unsafe BitmapSource MergeImage(List<YCVImage> ycvImageList, List<ViewSetting> viewSettingList)
        {
            // Passed to Gray8LUTMaker. Raw pixel values are later used directly as LUT indices, so
            // each table needs an entry for every value a pixel can hold.
            const int bitDepth = 16;

            // 表示用画像の初期化(モノクロ画像)
            var imageList = InitializeYCVImage(ycvImageList, viewSettingList, bitDepth);
            // Rgb32と比較して転送量が少ない
            var pixcelFormat = PixelFormats.Rgb24;
            // At 96 dpi, one WPF device-independent unit equals one pixel.
            const double dpiX = 96;
            const double dpiY = 96;

            // Every image is assumed to have the first image's size, and viewSettingList is paired
            // with the images by index; an empty image list makes First throw.
            var firstImage = ycvImageList.First();
            var width = firstImage.Width;
            var height = firstImage.Height;

            var size = width * height;

            // Packed row width in bytes: with width 1000 at 24 bits per pixel, this is 3000.
            var stride = width * pixcelFormat.BitsPerPixel / 8;
            // The palette is null because Rgb24 carries its colors directly.
            var imageSource = new WriteableBitmap(width, height, dpiX, dpiY, pixcelFormat, null);

            // Ver.2.1.0.1 Jetsonでは高速化のため、WriteableBitmapを使用する
            imageSource.Lock();
            // The back buffer may only be written between Lock and Unlock, and every parallel
            // write below happens in that window.
            var outImagePointer = (byte*)imageSource.BackBuffer.ToPointer();
            var backBufferStride = imageSource.BackBufferStride; // 1行毎の次のバイト対策
            // Padding bytes at the end of each back-buffer row: if width is 1001 (stride 3003) and
            // BackBufferStride is 3004, the writers skip 1 byte after each row.
            var subStride = backBufferStride - stride;

            // 最適化はここから
            // 現在はTaskParallel.ForeachとHPCで最適化をしているが
            // さらに最適化するなら、Parallel.Forで個別最適化を行う
            // プログラミング難易度の上昇と実行時エラーの増加が見込まれるので、それで問題なければ実施する
            // 現状は問題なしなので、このまま
            var partitioner = Partitioner.Create(0, size);

            // The partitioner yields [from, to) ranges of pixel indices. Each range writes its own
            // disjoint bytes, so workers need no locking; the image count picks the blending
            // routine.
            if (ycvImageList.Count == 1)
            {
                Parallel.ForEach(partitioner, (range, loopState) =>
                {
                    RunSingleImage(outImagePointer, imageList, range, width, subStride);
                });
            }
            else if (ycvImageList.Count == 2)
            {
                Parallel.ForEach(partitioner, (range, loopState) =>
                {
                    RunTwoImage(outImagePointer, imageList, range, width, subStride);
                });
            }
            else
            {
                Parallel.ForEach(partitioner, (range, loopState) =>
                {
                    RunMultiImage(outImagePointer, imageList, range, width, subStride);
                });
            }
            // Marking the whole area dirty makes WPF redraw the bitmap once it is unlocked.
            imageSource.AddDirtyRect(new Int32Rect(0, 0, imageSource.PixelWidth, imageSource.PixelHeight));
            imageSource.Unlock();

            // 画像の破棄
            foreach (var image in imageList)
            {
                // Parallel.ForEach has returned by now, so no worker still reads through these
                // pointers when the pins are released.
                image.Item2.Free();
                // Frees the unmanaged color LUT that CreateColorLUT allocated for this image.
                Marshal.FreeHGlobal(image.Item3.IntPtr);
            }

            return imageSource;
        }

        /// <summary>
        /// 表示用の画像とカラーLUTを準備する
        /// </summary>
        /// <param name="ycvImageList"></param>
        /// <param name="viewSettingList"></param>
        /// <param name="bitDepth"></param>
        /// <returns></returns>
        private static List<Tuple<YCVImage, GCHandle, ImageInfo>> InitializeYCVImage(List<YCVImage> ycvImageList, List<ViewSetting> viewSettingList, int bitDepth)
        {
            // 必要ならViewSettingにLUTを生成する
            GenLUT(bitDepth, viewSettingList);

            // Each tuple holds the image, the pin on its pixel array and its color LUT; MergeImage
            // must free the last two.
            var imageList = new List<Tuple<YCVImage, GCHandle, ImageInfo>>();
            for (var index = 0; index < ycvImageList.Count; index++)
            {
                var ycvImage = ycvImageList[index];
                var setting = viewSettingList[index];
                // The array is pinned so the garbage collector cannot move it while the workers
                // read it through raw pointers.
                var handle = GCHandle.Alloc(ycvImage.data, GCHandleType.Pinned);
                // The color LUT is built from the setting's color and its gray-to-8-bit table.
                var colorInfo = CreateColorLUT(setting.Color, setting.Gray8LUT);
                var tuple = new Tuple<YCVImage, GCHandle, ImageInfo>(ycvImage, handle, colorInfo);
                imageList.Add(tuple);
            }

            return imageList;
        }

        /// <summary>
        /// 各画像のGray8配列を決定する
        /// </summary>
        /// <param name="bitDepth"></param>
        /// <param name="viewSettingList"></param>
        private static void GenLUT(int bitDepth, List<ViewSetting> viewSettingList)
        {
            var gray8LUTMaker = new Gray8LUTMaker(bitDepth);
            foreach (var setting in viewSettingList)
            {
                // A table already on the setting is reused as is, even if MinContrast or
                // MaxContrast have changed since; the setting's Gray8LUT must be set to null to
                // get a new one.
                var gray8LUT = setting.Gray8LUT;
                if (gray8LUT is null)
                {
                    // The generated table is written back into the setting, so later calls reuse
                    // it.
                    gray8LUTMaker.GenLUT(ref gray8LUT, setting.MinContrast, setting.MaxContrast);
                    setting.Gray8LUT = gray8LUT;
                }
            }
        }

        /// <summary>
        /// 指定した色を最大濃淡とするカラールックアップテーブルを作成する
        /// </summary>
        /// <param name="color">
        /// 指定色
        /// </param>
        /// <param name="gray8LUT">
        /// グレーの値
        /// </param>
        /// <returns></returns>
        private static unsafe ImageInfo CreateColorLUT(Color color, byte[] gray8LUT)
        {
            // RGB
            const int Channel = 3;
            // Three floats per LUT entry in unmanaged memory; a 256-entry table would take 256 × 4
            // × 3 = 3072 bytes, and the caller frees it through IntPtr.
            var intPtr = Marshal.AllocHGlobal(gray8LUT.Length * sizeof(float) * Channel);
            var p = (float*)intPtr.ToPointer();

            // 表示色LUTを作っている
            var length = gray8LUT.Length;
            for (var i = 0; i < length; i++)
            {
                // Each gray level scales the color; gray 200 with color (255, 128, 0) gives (200,
                // about 100.4, 0), so no channel exceeds 255.
                var a = (float)gray8LUT[i];
                *p = a * color.R / 255.0f;
                p[1] = a * color.G / 255.0f;
                p[2] = a * color.B / 255.0f;
                p += Channel;
            }

            // Length counts floats, not bytes.
            var imageInfo = new ImageInfo
            {
                IntPtr = intPtr,
                Pointer = (float*)intPtr.ToPointer(),
                Length = gray8LUT.Length * Channel
            };

            return imageInfo;
        }

        /// <summary>
        /// カラーリングする
        /// </summary>
        /// <param name="outImagePointer"></param>
        /// <param name="imageList"></param>
        /// <param name="range"></param>
        /// <param name="width"></param>
        /// <param name="subStride"></param>
        private static unsafe void RunSingleImage(byte* outImagePointer, List<Tuple<YCVImage, GCHandle, ImageInfo>> imageList, Tuple<int, int> range, int width, int subStride)
        {
            // Works out where this partition begins in rows: with width 1000 and range start 2500,
            // it begins at row 2, column 500.
            var length = range.Item2 - range.Item1;
            var startRow = range.Item1 / width;
            var startRowIndex = range.Item1 % width;
            // The output offset is 3 bytes per pixel plus the padding of each full row above; in
            // the example that is 7500 + 2 × subStride.
            var outputImagePointer = outImagePointer + range.Item1 * 3 + subStride * startRow;
            var tuple = imageList[0];
            // Pointer arithmetic on short* moves in 2-byte steps, which matches the ushort
            // elements the pointer is then read as.
            var imagePointer1 = (ushort*)(((short*)tuple.Item2.AddrOfPinnedObject().ToPointer()) + range.Item1);

            SetBitmapSource(outputImagePointer, imagePointer1, length, tuple.Item3, startRowIndex, width, subStride);
        }

        private static unsafe void SetBitmapSource(byte* outImagePointer, ushort* imagePointer, int length, ImageInfo colorLUT, int startRowIndex, int width, int subStride)
        {
            var colorLUTPointer = colorLUT.Pointer;
            // The loop stops after exactly this partition's pixel count.
            var endPointer = imagePointer + length;
            while (imagePointer < endPointer)
            {
                // A pixel value v selects floats 3v to 3v+2 of the color LUT, and the byte casts
                // below truncate them.
                var lut = colorLUTPointer + *imagePointer * 3;
                *outImagePointer = (byte)(*lut);
                outImagePointer[1] = (byte)lut[1];
                outImagePointer[2] = (byte)lut[2];
                outImagePointer += 3;
                ++imagePointer;

                ++startRowIndex;
                // startRowIndex began at the partition's first column, so reaching a multiple of
                // width means a row has just ended and the write pointer must step over the row
                // padding.
                if (startRowIndex % width == 0)
                {
                    outImagePointer += subStride;
                }
            }
        }

        /// <summary>
        /// カラーリングする(2重露光画像)
        /// </summary>
        /// <param name="outImagePointer"></param>
        /// <param name="imageList"></param>
        /// <param name="range"></param>
        /// <param name="width"></param>
        /// <param name="subStride"></param>
        private static unsafe void RunTwoImage(byte* outImagePointer, List<Tuple<YCVImage, GCHandle, ImageInfo>> imageList, Tuple<int, int> range, int width, int subStride)
        {
            var length = range.Item2 - range.Item1;
            // The two images and their LUTs are read at the same pixel offset, so both arrays must
            // be the same size.
            var firstTuple = imageList[0];
            var startRow = range.Item1 / width;
            var startRowIndex = range.Item1 % width;
            var imagePointer1 = (ushort*)(((short*)firstTuple.Item2.AddrOfPinnedObject().ToPointer()) + range.Item1);
            var secondTuple = imageList[1];
            var imagePointer2 = (ushort*)(((short*)secondTuple.Item2.AddrOfPinnedObject().ToPointer()) + range.Item1);

            // The output start uses the same row and padding offset as in RunSingleImage.
            SetBitmapSource(outImagePointer + range.Item1 * 3 + subStride * startRow, imagePointer1, firstTuple.Item3.Pointer, imagePointer2, secondTuple.Item3.Pointer, length, startRowIndex, width, subStride);
        }

        /// <summary>
        /// カラーリングして1プロセスで重複させる
        /// </summary>
        /// <param name="outputImagePointer"></param>
        /// <param name="imagePointer1"></param>
        /// <param name="colorLUT1"></param>
        /// <param name="imagePointer2"></param>
        /// <param name="colorLUT2"></param>
        /// <param name="length"></param>
        /// <param name="startRowIndex"></param>
        /// <param name="width"></param>
        /// <param name="subStride"></param>
        private static unsafe void SetBitmapSource(byte* outputImagePointer, ushort* imagePointer1, float* colorLUT1, ushort* imagePointer2, float* colorLUT2, int length, int startRowIndex, int width, int subStride)
        {
            // Multiplying by this constant replaces a division by 255 for every channel.
            const float oneDivision255 = 1.0f / 255.0f;
            var endPointer = imagePointer1 + length;
            while (imagePointer1 < endPointer)
            {
                // RGBAの場合は全体に*4
                var c1 = colorLUT1 + *imagePointer1 * 3;
                var d1 = *c1;
                var d2 = c1[1];
                var d3 = c1[2];
                // Screen blend per channel: first 200 and second 100 give 200 + (55/255) × 100 ≈
                // 221.6, stored as 221. Since both inputs are at most 255, the result never
                // exceeds 255.
                var c2 = colorLUT2 + *imagePointer2 * 3;
                *outputImagePointer = (byte)(d1 + (1 - d1 * oneDivision255) * *c2);
                outputImagePointer[1] = (byte)(d2 + (1 - d2 * oneDivision255) * c2[1]);
                outputImagePointer[2] = (byte)(d3 + (1 - d3 * oneDivision255) * c2[2]);
                outputImagePointer += 3;
                ++imagePointer1;
                ++imagePointer2;

                ++startRowIndex;
                // Same row-end check as in the single-image path, with the column count carried
                // from the partition start.
                if (startRowIndex % width == 0)
                {
                    outputImagePointer += subStride;
                }
            }
        }

        /// <summary>
        /// 複数重複画像の表示
        /// </summary>
        /// <param name="outImagePointer"></param>
        /// <param name="imageList"></param>
        /// <param name="range"></param>
        /// <param name="width"></param>
        /// <param name="subStride"></param>
        private static unsafe void RunMultiImage(byte* outImagePointer, List<Tuple<YCVImage, GCHandle, ImageInfo>> imageList, Tuple<int, int> range, int width, int subStride)
        {
            var length = range.Item2 - range.Item1;
            var startRow = range.Item1 / width;
            var startRowIndex = range.Item1 % width;

            var firstTuple = imageList[0];
            // Images 0 and 1 seed the scratch buffer, images 2 to Count−2 are added in order, and
            // the last is blended into the bitmap; with five images, 2 and 3 are added and 4 is
            // written out.
            var imagePointer1 = (short*)firstTuple.Item2.AddrOfPinnedObject().ToPointer() + range.Item1;
            var secondTuple = imageList[1];
            var imagePointer2 = (ushort*)(((short*)secondTuple.Item2.AddrOfPinnedObject().ToPointer()) + range.Item1);
            // The scratch buffer covers only this partition's pixels, so parallel workers share no
            // intermediate memory.
            var tempImage = InitializeScreenImage((ushort*)imagePointer1, firstTuple.Item3.Pointer, imagePointer2, secondTuple.Item3.Pointer, length);

            // With exactly three images this loop does not run, and image 2 is handled as the last
            // image.
            for (int index = 2; index < imageList.Count - 1; index++)
            {
                var subTuple = imageList[index];
                var subPointer = (ushort*)(((short*)subTuple.Item2.AddrOfPinnedObject().ToPointer()) + range.Item1);
                AddScreenImage(tempImage, subPointer, subTuple.Item3.Pointer, length);
            }

            var lastTuple = imageList[imageList.Count - 1];
            var lastPointer = (ushort*)(((short*)lastTuple.Item2.AddrOfPinnedObject().ToPointer()) + range.Item1);
            SetBitmapSource(outImagePointer + range.Item1 * 3 + subStride * startRow, tempImage, lastPointer, lastTuple.Item3.Pointer, length, startRowIndex, width, subStride);

            // Each partition frees its own scratch buffer once its output has been written.
            Marshal.FreeHGlobal(tempImage.IntPtr);
        }

        /// <summary>
        /// 2枚の画像を合成した一時画像を作成
        /// </summary>
        /// <param name="imagePointer1"></param>
        /// <param name="colorLUT1"></param>
        /// <param name="imagePointer2"></param>
        /// <param name="colorLUT2"></param>
        /// <param name="length"></param>
        private static unsafe ImageInfo InitializeScreenImage(ushort* imagePointer1, float* colorLUT1, ushort* imagePointer2, float* colorLUT2, int length)
        {
            const float oneDivision255 = 1.0f / 255.0f;
            const int Channel = 3;
            // Holds three floats per pixel of the partition.
            var intPtr = Marshal.AllocHGlobal(length * sizeof(float) * Channel);

            var imageInfo = new ImageInfo
            {
                IntPtr = intPtr,
                Pointer = (float*)intPtr.ToPointer(),
                Length = length * Channel
            };

            var screenPointer = imageInfo.Pointer;

            var endPointer = imagePointer1 + length;
            while (imagePointer1 < endPointer)
            {
                var c1 = colorLUT1 + *imagePointer1 * Channel;
                var d1 = *c1;
                var d2 = c1[1];
                var d3 = c1[2];
                // Same screen blend as the two-image path, but kept in float so no rounding
                // happens between images.
                var c2 = colorLUT2 + *imagePointer2 * Channel;
                *screenPointer = d1 + (1 - d1 * oneDivision255) * *c2;
                screenPointer[1] = d2 + (1 - d2 * oneDivision255) * c2[1];
                screenPointer[2] = d3 + (1 - d3 * oneDivision255) * c2[2];
                screenPointer += Channel;
                ++imagePointer1;
                ++imagePointer2;
            }

            return imageInfo;
        }

        /// <summary>
        /// 加算・カラー化
        /// </summary>
        /// <param name="tempImage"></param>
        /// <param name="addImagePointer"></param>
        /// <param name="addImageColorLUT"></param>
        /// <param name="length"></param>
        private static unsafe void AddScreenImage(ImageInfo tempImage, ushort* addImagePointer, float* addImageColorLUT, int length)
        {
            // 8(2^3)乗より配列が変わる場合は要注意
            // 8乗以下であれば、後半のByte変換以降では問題ない
            const float oneDivision255 = 1.0f / 255.0f;
            const int Rgb = 3;
            var screenPointer = tempImage.Pointer;

            var endPointer = addImagePointer + length;
            while (addImagePointer < endPointer)
            {
                // Blends in place into the running result. Screen blending is commutative and
                // associative, so the order in which middle images arrive does not change the
                // result apart from float rounding.
                var d1 = *screenPointer;
                var d2 = screenPointer[1];
                var d3 = screenPointer[2];
                var c2 = addImageColorLUT + *addImagePointer * Rgb;
                *screenPointer = d1 + (1 - d1 * oneDivision255) * *c2;
                screenPointer[1] = d2 + (1 - d2 * oneDivision255) * c2[1];
                screenPointer[2] = d3 + (1 - d3 * oneDivision255) * c2[2];
                screenPointer += Rgb;
                ++addImagePointer;
            }
        }

        /// <summary>
        /// 加算したものをビットマップにする
        /// </summary>
        /// <param name="outputImagePointer"></param>
        /// <param name="tempImage"></param>
        /// <param name="addImagePointer"></param>
        /// <param name="addImageColorLUT"></param>
        /// <param name="length"></param>
        /// <param name="startRowIndex"></param>
        private static unsafe void SetBitmapSource(byte* outputImagePointer, ImageInfo tempImage, ushort* addImagePointer, float* addImageColorLUT, int length, int startRowIndex, int width, int subStride)
        {
            const float oneDivision255 = 1.0f / 255.0f;
            const int Rgb = 3;
            var tempPointer = tempImage.Pointer;

            var endPointer = addImagePointer + length;
            while (addImagePointer < endPointer)
            {
                var d1 = *tempPointer;
                var d2 = tempPointer[1];
                var d3 = tempPointer[2];
                // The last image is blended with the accumulated floats and truncated to bytes
                // only at this final step.
                var c2 = addImageColorLUT + *addImagePointer * Rgb;
                *outputImagePointer = (byte)(d1 + (1 - d1 * oneDivision255) * *c2);
                outputImagePointer[1] = (byte)(d2 + (1 - d2 * oneDivision255) * c2[1]);
                outputImagePointer[2] = (byte)(d3 + (1 - d3 * oneDivision255) * c2[2]);
                outputImagePointer += 3;
                tempPointer += Rgb;
                ++addImagePointer;

                ++startRowIndex;
                // Row padding is skipped in the output exactly as in the other writers, while the
                // scratch pointer stays packed.
                if (startRowIndex % width == 0)
                {
                    outputImagePointer += subStride;
                }
            }
        }

        /// <summary>
        /// Describes an unmanaged float array: IntPtr is what Marshal.FreeHGlobal needs, Pointer is
        /// for reading and writing, and Length counts floats.
        /// </summary>
        private class ImageInfo
        {
            /// <summary>
            /// 配列のメモリアドレス
            /// float型
            /// </summary>
            public IntPtr IntPtr { get; set; }
            /// <summary>
            /// 配列のポインタ
            /// float型
            /// </summary>
            public unsafe float* Pointer { get; set; }
            /// <summary>
            /// 配列の長さ
            /// </summary>
            public int Length { get; set; }
        }
    }
}
