/*
 * Saves and restores IImage pixel buffers in a gzip-compressed byte format. SetStream builds an
 * uncompressed header and packed pixel rows in a memory buffer, then compresses the whole buffer
 * into the target. FromSteam decompresses everything, checks the header against the data size,
 * allocates an image of the saved or requested kind and copies rows into it at its stride.
 * FromBinary, ToBinary and GetStream wrap these for byte arrays and memory streams. GetSubStream
 * and WriteBinaryWithLength support embedding such blocks in a larger stream behind an 8-byte
 * length.
 */
#region Using directives

using System;
using System.IO;
using System.Text;

#endregion
namespace Welbetor.LS.PFAnalysis.Image
{
    public class ImageBinaryConverter
    {
        /// <summary>
        /// Version written by SetStream; from version 2 on, the format field sits at offset 8, and
        /// FromSteam reads it only when the version is at least Version2.
        /// </summary>
        internal const int Current_Version = 2;
        internal const int Version1 = 1;
        internal const int Version2 = 2;

        /// <summary>
        /// Values stored in the format field. YImageFormat equals Version1, so data without the
        /// field is restored as a YImage when no type is requested.
        /// </summary>
        internal const int YImageFormat = 1;
        internal const int OpenCVFormat = 2;
        /// <summary>
        /// UTF-8 encodes the timestamp text and is handed to the BinaryWriter and BinaryReader.
        /// </summary>
        static Encoding encoding = Encoding.UTF8;

        #region バイナリ基本係
        /// <summary>
        /// バイナリから変換<br />
        /// Y型インターフェースのImageからバイナリへ変換されたものを、Y型インターフェースのImageに戻す。<br />
        /// </summary>
        /// <param name="binary">先に、ImageBinarConverter.ToBinaryで保存された画像を示すバイト配列</param>
        /// <returns>2次元画像の格納されたImageオブジェクト</returns>
        public static IImage FromBinary(byte[] binary)
        {
            MemoryStream outputStream = new MemoryStream(binary);
            // FromSteam disposes the stream it is given once decompression ends, because its
            // GZipStream is created without leaveOpen.
            var ret = FromSteam(outputStream);
            outputStream.Close();
            return ret;
        }
        /// <summary>
        /// Y型インターフェースのImageからバイナリに変換
        /// </summary>
        /// <param name="img">2次元画像の格納されたImageオブジェクト</param>
        /// <returns>変換されたバイト配列</returns>
        public static byte[] ToBinary(IImage img)
        {
            var ms = GetStream(img);
            var byte_array = ms.ToArray();
            ms.Close();
            ms.Dispose();
            return byte_array;
        }

        /// <summary>
        /// ストリームの取得
        /// </summary>
        public static MemoryStream GetStream(IImage img)
        {
            // SetStream leaves its target open, so the compressed bytes stay readable here; the
            // position is reset so the caller reads from the start.
            var ms = new MemoryStream();
            SetStream(ms, img);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;

        }

        public static unsafe void SetStream(Stream outputStream, IImage img)
        {
            var ms = new MemoryStream();
            // Header and rows go to an intermediate buffer first; leaveOpen keeps that buffer
            // usable after the writer is closed, so it can then be compressed.
            var bw = new BinaryWriter(ms, encoding, true);

            //        スタート位置            サイズ     意味  
            //常時    0                       4          ヘッダ長(このフィールドを含む)  
            //>=Ver1  4                       4          バージョン
            //>=Ver2  8                       4          ImageFormat
            //常時    12                      4          日時のサイズ(d)  
            //常時    16                      d          日時[yyyy-MM-dd HH:mm:ss.fffffffzzz固定]  
            //常時    16+d                    4          図の横幅[pix]  
            //常時    20+d                    4          図の縦幅[pix]  
            //常時    24+d                    4          Pixelのタイプ  
            //常時    28+d                    横幅×縦幅×画素サイズ  ピクセルデータ  
            var datestr = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
            var datebinary = encoding.GetBytes(datestr);
            // Seven 4-byte fields plus the date bytes, so length is the offset of the first pixel
            // byte; the 33-byte date string gives 61.
            int length = 28 + datebinary.Length;

            bw.Write(BitConverter.GetBytes(length));
            //Version
            bw.Write(BitConverter.GetBytes(Current_Version));

            //IImageType
            if (img.GetType() == typeof(YImage))
            {
                // Exact runtime types are compared, so a subclass of YImage or OpenCVImage counts
                // as unknown and throws before anything reaches outputStream.
                bw.Write(BitConverter.GetBytes(YImageFormat));
            }
            else if (img.GetType() == typeof(OpenCVImage))
            {
                bw.Write(BitConverter.GetBytes(OpenCVFormat));
            }
            else
            {
                //存在しないイメージタイプのデータをここに保存し、かえってくるとネイティブイメージに変換できないのでエラー
                throw new FormatException("新しいIImageの型です");
            }

            bw.Write(BitConverter.GetBytes(datebinary.Length));
            bw.Write(datebinary);
            bw.Write(BitConverter.GetBytes(img.Width));
            bw.Write(BitConverter.GetBytes(img.Height));
            bw.Write(BitConverter.GetBytes((int)img.Type));

            var sp = (byte*)((IntPtr)img.ImageData).ToPointer();

            // Only width × pixel size bytes are copied per row, and the source pointer then
            // advances by Stride, so row padding is dropped and the stored rows are packed.
            var pl = img.Width * ImageTypeUtil.GetByteSizeByImageType(img.Type);
            var dp = new byte[pl];
            for (int i = 0; i < img.Height; i++)
            {
                System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)sp, dp, 0, pl);
                bw.Write(dp);
                sp += img.Stride;
            }

            // The buffer is rewound so the copy into the compressor starts at the header.
            ms.Seek(0, SeekOrigin.Begin);
            //ms->outputStream

            bw.Close();
            bw.Dispose();

            // leaveOpen keeps outputStream open for the caller; disposing the GZipStream at the
            // end of the block flushes the compressed data into it.
            using (System.IO.Compression.GZipStream GZipStream = new System.IO.Compression.GZipStream(outputStream, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                ms.CopyTo(GZipStream);
            }
            ms.Close();
            ms.Dispose();
        }

        /// <summary>
        /// ストリームから画像を復元する
        /// </summary>
        /// <param name="inputStream">圧縮された画像データのストリーム</param>
        /// <param name="inputType">生成するIImageの型(nullの場合は保存時の型)</param>
        /// <returns>復元された画像</returns>
        public static unsafe IImage FromSteam(Stream inputStream, Type inputType = null)
        {
            var ms = new MemoryStream();
            // The whole payload is decompressed into memory before parsing, so ms.Length is the
            // uncompressed size used in the checks below.
            using (System.IO.Compression.GZipStream GZipStream = new System.IO.Compression.GZipStream(inputStream, System.IO.Compression.CompressionMode.Decompress))
            {
                GZipStream.CopyTo(ms);
            }

            ms.Seek(0, SeekOrigin.Begin);
            var br = new BinaryReader(ms, encoding, true);
            var length = br.ReadInt32();
            var version = br.ReadInt32();
            // Version 1 data has no format field, so the type defaults to Version1, the same value
            // as YImageFormat.
            var type = Version1;
            if (version >= Version2)
            {
                type = br.ReadInt32();
            }

            var datelength = br.ReadInt32();
            // Sizes read from the data are checked against the bytes actually left before they
            // drive a read or an allocation.
            if (datelength < 0 || datelength > ms.Length - ms.Position)
            {
                throw new FormatException("画像データの形式が不正です");
            }
            var datestr = encoding.GetString(br.ReadBytes(datelength));
            // DateTimeOffset.Parse throws FormatException when the stored date text is malformed,
            // which rejects the data.
            var date = DateTimeOffset.Parse(datestr);
            int width = br.ReadInt32();
            int height = br.ReadInt32();
            var t_ype = (ImageType)br.ReadInt32();

            if (length < ms.Position || length > ms.Length || width < 0 || height < 0)
            {
                throw new FormatException("画像データの形式が不正です");
            }
            var pixelSize = ImageTypeUtil.GetByteSizeByImageType(t_ype);
            long lineLength = (long)width * pixelSize;
            // lineLength is a long, so a large width cannot wrap, and the pixel bytes must fit
            // between the header end and the data end: 100 × 50 pixels at 2 bytes need 10000 bytes
            // after length.
            if (pixelSize <= 0 || lineLength > int.MaxValue || lineLength * height > ms.Length - length)
            {
                throw new FormatException("画像データの形式が不正です");
            }

            long offset = length;
            // Seeking to the stored header length skips any header bytes beyond the fields read
            // here.
            ms.Seek(offset, SeekOrigin.Begin);

            // An unrecognised stored format with no requested type leaves inputType null, and
            // CreateIImage then throws.
            if (inputType == null)
            {
                if (type == OpenCVFormat) { inputType = typeof(OpenCVImage); }
                else if (type == YImageFormat) { inputType = typeof(YImage); }
            }

            IImage returnImage = CreateIImage(inputType,width, height, t_ype);

            var p = (byte*)((IntPtr)returnImage.ImageData).ToPointer();

            var pl = (int)lineLength;
            // Rows are read packed, as SetStream writes them, and each is placed at the start of
            // its row in the new image by advancing Stride bytes.
            for (int i = 0; i < height; i++)
            {
                var line = br.ReadBytes(pl);
                if (line.Length != pl)
                {
                    throw new FormatException("画像データの形式が不正です");
                }
                System.Runtime.InteropServices.Marshal.Copy(line, 0,(System.IntPtr)p,  pl);
                p += returnImage.Stride;
            }
            br.Close();
            br.Dispose();
            ms.Close();
            ms.Dispose();
            return returnImage;
        }

        /// <summary>
        /// Only OpenCVImage and YImage can be created; any other type, including null, throws.
        /// </summary>
        private static IImage CreateIImage(Type inputType, int width, int height, ImageType type)
        {
            IImage returnImage;
            if (inputType == typeof(OpenCVImage))
            {
                returnImage = new OpenCVImage(type, width, height);

            }
            else if (inputType == typeof(YImage))
            {
                returnImage = new YImage(type, width, height);
            }
            else
            {
                throw new Exception("arg invalid error");
            }
            return returnImage;
        }



        /// <summary>
        /// 指定のストリームから、部分的にストリームを切り出す
        /// </summary>
        /// <param name="stream">切り出し元のストリーム(現在位置から切り出す)</param>
        /// <param name="longLength">切り出すバイト数</param>
        /// <returns>切り出したデータのストリーム</returns>
        public static MemoryStream GetSubStream(Stream stream, long longLength)
        {
            var ms = new MemoryStream();

            //Streamのデフォルトコピーサイズ上限2147483647
            int num = longLength % int.MaxValue == 0 ? (int)(longLength / int.MaxValue) : (int)(longLength / int.MaxValue) + 1;
            // num is longLength divided by int.MaxValue, rounded up: 5,000,000,000 bytes gives 3
            // chunks of 2147483647, 2147483647 and 705032706, and a length of 0 gives no chunks
            // and an empty stream.
            for (int i = 0; i < num; i++)
            {
                var length = i == num - 1 ? (int)(longLength - (long)int.MaxValue * i) : int.MaxValue;
                // The start of each chunk is saved so the source can be moved to that chunk's end
                // however many bytes Read returned; this needs a seekable source and advances it
                // by the full requested length even when it ends early.
                var position = stream.Position;
                // Each chunk is read through a buffer of at most 81920 bytes, and reading stops
                // when the source returns no more data.
                var buffer = new byte[Math.Max(0, Math.Min(length, 81920))];
                var remaining = length;
                while (remaining > 0)
                {
                    var read = stream.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                    if (read <= 0) break;
                    ms.Write(buffer, 0, read);
                    remaining -= read;
                }
                //streamのポジションがズレないように保証する
                stream.Seek(position + length, SeekOrigin.Begin);
            }
            // The copy is rewound so the caller reads from its first byte.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// 先頭に8byteの領域を確保してからSetStreamでデータを書き込み、
        /// 書き込まれたバイト数をその8byteの領域に格納する。
        /// 書き込み後、writerの位置はデータの末尾に戻す。
        /// </summary>
        /// <param name="SetStream">データを書き込む処理</param>
        /// <param name="stream">書き込み先のストリーム</param>
        /// <param name="writer">長さを書き込むwriter</param>
        public static void WriteBinaryWithLength(Action<Stream> SetStream, Stream stream, BinaryWriter writer)
        {
            // Positions come from writer.BaseStream, so the recorded length counts SetStream's
            // bytes only when it writes to that same underlying stream. Example: begin 100 and 500
            // written bytes give end 608 and a stored length of 500.
            var begin = writer.BaseStream.Position;

            // Seeking through the writer flushes it and leaves an 8-byte gap for the length.
            writer.Seek(8, SeekOrigin.Current);

            SetStream(stream);

            var end = writer.BaseStream.Position;

            writer.BaseStream.Position = begin;
            var length = end - begin - 8;
            // length is a long, so BitConverter yields exactly the 8 bytes reserved.
            writer.Write(BitConverter.GetBytes(length));

            writer.BaseStream.Position = end;
        }

        #endregion

        #region 余計な関数群
        /// <summary>
        /// Returns true only when width, height and pixel type match and every pixel byte is equal.
        /// Bytes past width × pixel size in each row are not compared, so images with different
        /// strides but the same pixels still match.
        /// </summary>
        public static unsafe bool Check(IImage srcImg, IImage dstImg)
        {
            var srcSP = (byte*)((IntPtr)srcImg.ImageData).ToPointer();
            var dstSP = (byte*)((IntPtr)dstImg.ImageData).ToPointer();

            if (srcImg.Width != dstImg.Width)
            {
                return false;
            }

            if (srcImg.Height != dstImg.Height)
            {
                return false;
            }

            if (srcImg.Type != dstImg.Type)
            {
                return false;
            }
            //Pix1ラインあたりのデータ列の長さ
            var length = srcImg.Width * ImageTypeUtil.GetByteSizeByImageType(srcImg.Type);

            for (int i = 0; i < srcImg.Height; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    if (srcSP[j] != dstSP[j])
                    {
                        return false;
                    }
                }
                /**  Pixをすすめる */
                srcSP += srcImg.Stride;
                dstSP += dstImg.Stride;
            }
            return true;
        }

        #endregion


    }
}
