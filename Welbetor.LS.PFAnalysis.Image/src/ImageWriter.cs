/*
 * Saves an IImage to disk as TIFF, or re-saves a BitmapSource as PNG at 150 DPI. WriteTIFF checks
 * that the image type has a pixel format entry and creates the target folder if it is missing. It
 * then sends 8- and 16-bit images through the WPF TIFF encoder and 32-bit int or float images
 * through a hand-built file. That file holds an 8-byte header, the packed pixels, one IFD of 13
 * entries and two resolution rationals. Files already at the path are overwritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class ImageWriter
    {
        /// <summary>
        /// The Gray8 and Gray16 entries are used to wrap U8 and U16 buffers; the I32 and F32
        /// entries only pass the HasValue check, because those pixels are written by hand.
        /// </summary>
        private static Dictionary<ImageType, PixelFormat?> tiffImageTypeToPixelFormat
            = new Dictionary<ImageType, PixelFormat?>()
            { { ImageType.U8, PixelFormats.Gray8}, { ImageType.U16, PixelFormats.Gray16 }, { ImageType.I32, PixelFormats.Pbgra32 }, { ImageType.F32, PixelFormats.Pbgra32} };

        public static void WriteTIFF(string path, IImage image, TiffCompressOption compress = TiffCompressOption.None)
        {
            // An ImageType with no entry makes the indexer throw KeyNotFoundException here; an
            // entry holding null leads to NotSupportedException.
            if (!tiffImageTypeToPixelFormat[image.Type].HasValue)
            {
                throw new NotSupportedException();
            }

            var directoryPath = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Only U8 and U16 use the compress option; the hand-built writer stores its pixels
            // uncompressed.
            if (image.Type == ImageType.U8 || image.Type == ImageType.U16)
            {
                WriteTIFF_U8AndU16(path, image, compress);
                return;
            }

            WriteTIFF_I32AndF32(path, image);
        }
        private static void WriteTIFF_U8AndU16(string path, IImage image, TiffCompressOption compress)
        {

            try
            {
                // Wraps the image buffer at 96 DPI with the mapped Gray8 or Gray16 format and the
                // image's own stride.
                BitmapSource bs = BitmapSource.Create(image.Width, image.Height, 96, 96, tiffImageTypeToPixelFormat[image.Type].Value, null, image.ImageData, image.DataSize, image.Stride);
                var tiffEnc = new TiffBitmapEncoder() { Compression = compress };
                tiffEnc.Frames.Add(BitmapFrame.Create(bs));
                using (var fs = new FileStream(path, FileMode.Create))
                {
                    tiffEnc.Save(fs);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private static unsafe void WriteTIFF_I32AndF32(string path, IImage src)
        {
            try
            {
                using (var fs = new FileStream(path, FileMode.Create))
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    //IFHをバイナリ化
                    byte[] IFH = { 0x49, 0x49, 0x2a, 0x00 }; //IIは”Intel形式”，*は42のこと

                    bw.Write(IFH);

                    //画素データ
                    int sizePixelData = (src.Width * src.Height) * 4; //色数を32bit(Int32orFloat)としてデータ量を確定する
                    // Pixels start right after the 8-byte header, so the IFD begins at 8 plus the
                    // packed data size: a 100x50 image gives 20000 bytes and an IFD offset of
                    // 20008.
                    int offsetIFD = sizePixelData + 8;//Headerは8Byteなので Ignoreであり、Exifタグから始まる

                    //Header
                    bw.Write(offsetIFD);

                    //ImageData出力
                    byte* srcBase = (byte*)src.ImageData.ToPointer();

                    for (int y = 0; y < src.Height; y++)
                    {
                        // Rows are read through src.Stride but written packed at 4 bytes per
                        // pixel, so the block matches sizePixelData. I32 pixels are also read as
                        // float, and writing that float writes the same 4 bytes.
                        float* ptrSrc = (float*)(srcBase + src.Stride * y);

                        for (int x = 0; x < src.Width; x++)
                        {
                            bw.Write(*ptrSrc);
                            ptrSrc++;
                        }
                    }

                    //IFD

                    //画像のExifタグを書いていく
                    //
                    //Exif系は以下項目がRequiredだったため使用する
                    //ImageWidth, ImageHeight, BitsPerSample, Compression, PhotometricInterpretation, StripOffsets, RowsPerStrip, StripByteCounts
                    //
                    //以下項目は選択的だったため、以下のとおり使用した
                    //XResolution, YResolution, ResolutionUnit, Orientation

                    //なお、Exifの侍は緩く、画像はバイナリで問題ないので画像エンコーダにTIFFではなく独自エンコーダを使用する。
                    //タグに書く内容は仕様書に規定される範囲で記述する。

                    //取り急ぎExif(Propety Map IDTag)を出力項目リストアップ。タグトータル2byte
                    int xreso = offsetIFD + 2 + 12 * 13 + 4;
                    // xreso skips the 2-byte entry count, 13 entries of 12 bytes and the 4-byte
                    // next-IFD field, so the rationals follow the IFD directly. In the 100x50
                    // example it is 20008+2+156+4 = 20170, and YResolution sits 8 bytes later at
                    // 20178. Adding or removing an entry means changing the 13.
                    Dictionary<PMD, int> ifdDic = new Dictionary<PMD, int>();
                    ifdDic.Add(Exif.ImageWidth, src.Width);
                    ifdDic.Add(Exif.ImageLength, src.Height);
                    ifdDic.Add(Exif.BitsPerSample, 32);
                    // Offset 8 points at the pixel block written right after the header.
                    ifdDic.Add(Exif.StripOffsets, 8);
                    ifdDic.Add(Exif.PhotometricInterpretation, 1);
                    ifdDic.Add(Exif.Orientation, 1);
                    ifdDic.Add(Exif.RowsPerStrip, src.Height);
                    ifdDic.Add(Exif.StripByteCounts, sizePixelData);
                    ifdDic.Add(Exif.XResolution, xreso);
                    ifdDic.Add(Exif.YResolution, xreso + 8);
                    ifdDic.Add(Exif.ResolutionUnit, 1);
                    // 2 for I32 sources, 3 for F32.
                    ifdDic.Add(Exif.SampleFormat, (src.Type == ImageType.I32) ? 2 : 3);
                    ifdDic.Add(Exif.ImageDescription, 0);

                    short countIFDData = (short)ifdDic.Count;
                    bw.Write(countIFDData);
                    foreach (var p in ifdDic)
                    {
                        // Each entry takes 12 bytes: a 2-byte tag, a 2-byte type, a count of 1 and
                        // a 4-byte value.
                        bw.Write((short)(p.Key.TagID));
                        bw.Write((short)(p.Key.Type));
                        bw.Write(1);
                        bw.Write(p.Value);
                    }

                    //末尾にFE-80 or 0が4byteで入っている(ファイルエンド)。これを書く
                    bw.Write(0);

                    //xresolution 8Byte&Data　8Byte(without IFH & IFD)
                    // num : 0 deno : 1
                    bw.Write(0);
                    // Two rationals of 0/1, 16 bytes in all, sitting at the XResolution and
                    // YResolution offsets.
                    bw.Write(1);
                    bw.Write(0);
                    bw.Write(1);
                    // Closing the writer also closes fs before the using block disposes it.
                    bw.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Copies every pixel into a new bitmap of the same size and format but 150x150 DPI, then
        /// writes it as PNG, so only the DPI differs. The loop moves 4 bytes per pixel, so the
        /// source format must have 4 bytes per pixel.
        /// </summary>
        public static unsafe void ChangeDPIFromPNG(string path, BitmapSource sourceBitmap) 
        {
            WriteableBitmap sourceWritableImage = new WriteableBitmap(sourceBitmap);
            WriteableBitmap writableImage = new WriteableBitmap(sourceBitmap.PixelWidth, sourceBitmap.PixelHeight, 150, 150,
                sourceBitmap.Format, null);

            writableImage.Lock();
            byte* srcBase = (byte*)sourceWritableImage.BackBuffer.ToPointer();
            var srcStride = sourceWritableImage.BackBufferStride;
            byte* dstBase = (byte*)writableImage.BackBuffer.ToPointer();
            var dstStride = writableImage.BackBufferStride;

            for (int y = 0; y < sourceBitmap.PixelHeight; y++)
            {
                byte* ptrIn0 = srcBase + srcStride * y; byte* ptrOut0 = dstBase + dstStride * y;
                for (int x = 0; x < sourceBitmap.PixelWidth; x++)
                {
                    ptrOut0[0] = ptrIn0[0];
                    ptrOut0[1] = ptrIn0[1];
                    ptrOut0[2] = ptrIn0[2];
                    ptrOut0[3] = ptrIn0[3];

                    ptrIn0 += 4; ptrOut0 += 4;
                }
            }

            // Marks the whole bitmap as changed before Unlock, since its back buffer was written
            // directly.
            writableImage.AddDirtyRect(new Int32Rect(0, 0, writableImage.PixelWidth, writableImage.PixelHeight));
            writableImage.Unlock();

            using (var fs = new FileStream(path, FileMode.Create))
            {
                var pngEnc = new PngBitmapEncoder();
                pngEnc.Frames.Add(BitmapFrame.Create(writableImage));
                pngEnc.Save(fs);
            }
        }
    }
}
