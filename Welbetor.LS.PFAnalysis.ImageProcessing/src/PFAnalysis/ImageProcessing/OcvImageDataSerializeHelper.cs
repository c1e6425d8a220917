/*
 * Turns XML elements, single-channel image pixel data and several LabelInfo-keyed collections into
 * Base64 strings and back. Each collection shape follows the same pattern. SetStream writes a
 * 4-byte count and then each entry. The matching *FromBinary reader reads that count and then
 * reads entries until a given byte budget, measured from where it started, is used up. GetBase64
 * writes into a MemoryStream, rewinds it and hands it to GetBase64String. The *FromBase64 method
 * decodes the string and calls the reader with the decoded length minus one. Images are stored as
 * bare pixel bytes, so the decoder needs width, height and type from the caller.
 */
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Region;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    // 共通でシリアライズ関係のメソッドを提供するクラス
    internal class OcvImageDataSerializeHelper
    {
        #region XMLを圧縮して保存を行う
        /// <summary>
        /// xml要素を、圧縮をかけたBase64形式に変換する
        /// </summary>
        /// <param name="element">XML要素リスト</param>
        /// <returns>文字列</returns>
        static public string GetBase64(XElement element)
        {
            //圧縮結果の格納先ストリーム
            var outputMemoryStream = new MemoryStream();
            //圧縮形式のストリームを作る
            using (ZipArchive arc = new ZipArchive(outputMemoryStream, ZipArchiveMode.Update, true))
            {
                //ファイルエントリ作成
                using (Stream entryStream = arc.CreateEntry("Element").Open())
                {
                    // Disposing the entry stream and then the archive, in that order, writes the
                    // compressed entry and the zip directory into outputMemoryStream. The archive
                    // was opened with leaveOpen set to true, so the memory stream is still
                    // readable for the Base64 step that follows.
                    element.Save(entryStream);
                }
            }
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //base64へ変換
            string retStr = GetBase64String(outputMemoryStream);
            //後始末
            outputMemoryStream.Close();
            // GetBase64String wraps the stream in a BinaryReader that closes it, so by now the
            // stream is already closed. MemoryStream accepts further Close and Dispose calls
            // without effect.
            outputMemoryStream.Dispose();
            //戻す
            return retStr;
        }
        /// <summary>
        /// Base64文字列からXML要素リストを作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>XML要素リスト</returns>
        static public XElement GetXElementFromBase64(string base64Str)
        {
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //解凍する
            XElement element = null;
            //圧縮形式のストリームを作る
            using (ZipArchive arc = new ZipArchive(inputMemoryStream, ZipArchiveMode.Read, true))
            {
                //ファイルエントリ作成
                using (Stream entryStream = arc.Entries[0].Open())
                {
                    //Xml要素リストにしてみる
                    element = XElement.Load(entryStream);
                }
            }
            //後始末
            inputMemoryStream.Close();
            // Only Entries[0] is read and its name is not checked. This matches the single
            // "Element" entry that GetBase64 creates. A string that is not valid Base64 makes
            // Convert.FromBase64String throw FormatException before any zip work. An archive with
            // no entries makes the Entries[0] index throw. The archive was opened with leaveOpen
            // set to true, so the memory stream stays open until these calls.
            inputMemoryStream.Dispose();
            //戻す
            return element;
        }
        #endregion

        #region IplImageの処理

        /// <summary>
        /// 指定ストリームにIplImage情報を書き込む
        /// </summary>
        /// <param name="image">書き込むIplImage</param>
        /// <param name="index">書き込みチャンネル</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static unsafe void SetStream(IplImage image, int index,Stream outputStream)
        {
            // A multi-channel image is split first, and only the named channel is written.
            if (image.NChannels > 1)
            {
                // For a multi-channel image, a one-channel buffer with the same size and bit depth
                // receives the plane picked by index. The using frees that buffer once its bytes
                // have been copied out.
                using (var channel = new IplImage(image.Size, image.Depth, 1))
                {
                    // Only the slot at index holds a real image; the other three slots are passed
                    // to Split as null. An index outside 0 to 3 throws IndexOutOfRangeException on
                    // this assignment, before any pixels are touched.
                    var planes = new IplImage[4];
                    planes[index] = channel;
                    // Split writes the chosen channel of image into channel. For example, index 2
                    // on a three-channel image fills channel with the third plane, and the other
                    // null destinations receive nothing.
                    Cv.Split(image, planes[0], planes[1], planes[2], planes[3]);
                    // The recursive call always takes the single-channel path below because
                    // channel has one plane, so the 0 passed as index has no effect there.
                    SetStream(channel, 0, outputStream);
                }
                // Returning here means only the extracted plane is written, never the
                // multi-channel buffer itself.
                return;
            }
            // The read-only UnmanagedMemoryStream covers ImageSize bytes starting at the pixel
            // pointer. ImageSize counts whole rows including any alignment padding, so padding
            // bytes are copied too. For example, a 10x5 8-bit image whose rows are padded to 12
            // bytes gives 60 bytes, not 50.
            using (var inputStream = new UnmanagedMemoryStream(image.ImageDataPtr,image.ImageSize,image.ImageSize,FileAccess.Read))
            {
                // The bytes are appended at outputStream's current position, which then advances
                // by ImageSize. Nothing about width, height or depth is written, so a reader must
                // be given these separately.
                inputStream.CopyTo(outputStream);
            }
        }   


        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、IplImageを作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <param name="width">画像幅</param>
        /// <param name="height">画像高さ</param>
        /// <param name="imageType">IplImageの型</param>
        /// <returns>IplImage</returns>
        public static IplImage GetImageFromBinary(Stream inputStream, int readSize, int width, int height, ImageType imageType)
        {
            //引数のストリームから、処理を行えるストリームを作る
            using (MemoryStream memoryStream = new MemoryStream())
            {
                //指定したサイズまで書き込み
                var buffer = new byte[readSize];
                // Stream.Read may return fewer bytes than requested, so the loop keeps reading
                // into the buffer at offset totalRead until readSize bytes have been gathered.
                int totalRead = 0;
                while (totalRead < readSize)
                {
                    int count = inputStream.Read(buffer, totalRead, readSize - totalRead);
                    // A return of zero or less means the input has no more data. The loop stops
                    // and only the bytes read so far are kept.
                    if (count <= 0)
                    {
                        break;
                    }
                    // totalRead is both the amount gathered so far and the offset for the next
                    // Read. For example, reads of 40 and then 20 bytes with readSize 60 end the
                    // loop at 60.
                    totalRead += count;
                }
                // Only totalRead bytes go into memoryStream. If the input ended after 40 of 60
                // requested bytes, memoryStream holds 40 bytes, while readSize, still 60, is
                // passed on as the buffer size.
                memoryStream.Write(buffer, 0, totalRead);
                //先頭に戻しておく
                memoryStream.Seek(0, SeekOrigin.Begin);
                //IplImageを作る
                var image = GetImageFromBinary(memoryStream, width, height, imageType, readSize);
                //使ったストリームは破棄しておく
                memoryStream.Close();
                // The enclosing using disposes memoryStream again on exit, which MemoryStream
                // allows. The returned image does not depend on this stream any more.
                memoryStream.Dispose();
                //返す
                return image;
            }
        }

        /// <summary>
        /// バイナリデータから、IplImageを作る
        /// </summary>
        /// <param name="memoryStream">バイナリデータStream</param>
        /// <param name="width">画像幅</param>
        /// <param name="height">画像高さ</param>
        /// <param name="imageType">IplImageの型</param>
        /// <param name="dataSize">バイナリデータのサイズ</param>
        /// <returns>IplImage</returns>
        /// <remarks>ここから読み取れるのは一つのチャンネルのみ</remarks>
        private unsafe static IplImage GetImageFromBinary(MemoryStream memoryStream, int width, int height, ImageType imageType, int dataSize)
        {
            //画像データを領域を確保する
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataSize);
            //読み書きを簡単にするためにストリームを作成する
            using (UnmanagedMemoryStream dataStream = new UnmanagedMemoryStream((byte*)ptr.ToPointer(), dataSize, dataSize, FileAccess.Write))
            {
                //画像データを書き込む
                memoryStream.CopyTo(dataStream);
            }
            //IplImageを作る
            IplImage data = Cv.CreateImage(new CvSize(width, height), (BitDepth)imageType, 1);
            //IplImage内に、先ほど作った領域から画像データをコピーする
            data.CopyPixelData(ptr);
            //領域を解放する
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            // The pixel bytes are first copied into a native buffer of dataSize bytes through a
            // write-only stream of that capacity, then copied into a newly created single-channel
            // image, and the native buffer is freed. The ImageType value is cast straight to
            // BitDepth, so each ImageType member must carry the BitDepth number it stands for. The
            // caller owns the returned IplImage and is responsible for disposing it.
            return data;
        }


        /// <summary>
        /// Base64形式に画像情報を変更する
        /// </summary>
        /// <param name="image">変換するIplImage</param>
        /// <param name="index">変換する画像のチャンネル。1チャンネルしか変換できないので、指定が必要</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(IplImage image, int index)
        {
            //Base64で出力する、出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //画像情報からバイナリデータを作る
            SetStream(image, index,outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //どちらも、もういらないので破棄する
            outputMemoryStream.Close();
            // The string holds only raw pixel bytes of one channel, with no size or type header.
            // For example, 60 pixel bytes become 80 Base64 characters, since each 3 bytes map to 4
            // characters.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からIplImageを作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <param name="width">画像幅</param>
        /// <param name="height">画像高さ</param>
        /// <param name="imageType">IplImageの型</param>
        /// <returns>IplImage</returns>
        /// <remarks>ここから読み取れるのは一つのチャンネルのみ</remarks>
        public static IplImage GetImageFromBase64(string base64Str, int width, int height, ImageType imageType)
        {
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、画像作成
            var image = GetImageFromBinary(inputMemoryStream, width, height, imageType, (int)inputMemoryStream.Length);
            //ここでもう画像にされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // dataSize is the decoded byte count, so the native buffer holds exactly what was
            // encoded. Width, height and type must describe the same layout the encoder had; for
            // example, 80 characters decode back to 60 bytes.
            inputMemoryStream.Dispose();
            //戻す
            return image;
        }
        #endregion

        #region LabelInfoリスト
        /// <summary>
        /// 指定ストリームにLabelInfoリスト情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfoリスト</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(List<LabelInfo> labelList,  Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelList)
                {
                    // BinaryWriter.Write(byte[]) writes the 4 count bytes raw, without a length
                    // prefix. After that, each LabelInfo writes its own bytes through the shared
                    // writer. No per-item length is stored, so the reader must consume exactly as
                    // many bytes per item as SetStream produced. The writer was opened with
                    // leaveOpen set to true, so the caller's stream stays open after the using
                    // ends.
                    value.SetStream(outputStream);
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfoリストを作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfoリスト</returns>
        public static List<LabelInfo> GetLabelListFromBinary(Stream stream, long readSize)
        {
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint bodyNum = inputStream.ReadUInt32();

                //ボディの保存場所を作る
                var bodyList = new List<LabelInfo>();
                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //ボディの構築
                    var body = LabelInfo.GetInstanceFromStream(inputStream);
                    //リストに入れておく
                    bodyList.Add(body);
                }
                // Items are read while fewer than readSize bytes have been consumed since
                // startPosition, with the 4-byte count included in that total. The stream must
                // therefore support Position. The reader was opened with leaveOpen set to true, so
                // the caller's stream stays open.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfoリストからBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfoリスト</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(List<LabelInfo> labelList)
        {
            // An empty list becomes an empty string, not an encoded zero count. The decoder reads
            // the empty string back as an empty list.
            if (labelList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);

            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, two LabelInfo items of 10 bytes each give a 24-byte stream (4 count
            // bytes plus 20) and a 32-character Base64 string.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfoリストを作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfoリスト</returns>
        public static List<LabelInfo> GetLabelListBase64(string base64Str)
        {
            // An empty string short-circuits to an empty list, matching what GetBase64 produces
            // for an empty list. A null string throws NullReferenceException on Length.
            if (base64Str.Length == 0)
            {
                return new List<LabelInfo>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、リスト作成
            var list = GetLabelListFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
            //ここでもうリストにされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // The list was read with readSize one less than the decoded length, so reading stops
            // once the last item ends. For example, with 24 bytes, readSize is 23; items ending at
            // positions 14 and 24 are read, and then the check 24 < 23 fails.
            inputMemoryStream.Dispose();
            //戻す
            return list;
        }
        #endregion

        #region LabelInfo辞書(型1)
        /// <summary>
        /// 指定ストリームにLabelInfo辞書情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfo辞書</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(SortedList<LabelInfo, LabelInfo> labelList, Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelList)
                {
                    // Each pair is stored as the key's LabelInfo bytes followed directly by the
                    // value's. SortedList enumerates in key order, so the output is ordered by
                    // LabelInfo comparison.
                    value.Key.SetStream(outputStream);
                    // The value is written with the same LabelInfo encoding as the key. The reader
                    // therefore calls GetInstanceFromStream twice per pair, key first.
                    value.Value.SetStream(outputStream);
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfo辞書を作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfo辞書</returns>
        public static SortedList<LabelInfo, LabelInfo> GetLabelAndLabelFromBinary(Stream stream, long readSize)
        {
            //辞書の保存場所を作る
            var bodyList = new SortedList<LabelInfo, LabelInfo>();
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint itemNum = inputStream.ReadUInt32();

                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //Keyの構築
                    var keyBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //Valの構築
                    var valBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //辞書に入れておく
                    bodyList.Add(keyBody, valBody);
                }
                // Pairs go in through SortedList.Add, which throws ArgumentException if two
                // decoded keys compare as equal. The default comparer needs LabelInfo to be
                // comparable.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfo辞書からBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfo辞書</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(SortedList<LabelInfo, LabelInfo> labelList)
        {
            // An empty dictionary becomes an empty string, which the decoder reads back as empty.
            if (labelList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, one pair of 10-byte LabelInfo values gives 4 + 10 + 10 = 24 bytes and
            // therefore 32 Base64 characters.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfo辞書を作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfo辞書</returns>
        public static SortedList<LabelInfo, LabelInfo> GetLabelAndLabelFromBase64(string base64Str)
        {
            // An empty string maps back to an empty SortedList, the inverse of GetBase64's empty
            // result. A null string throws NullReferenceException.
            if (base64Str.Length == 0)
            {
                return new SortedList<LabelInfo, LabelInfo>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、辞書作成
            var list = GetLabelAndLabelFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
            //ここでもう辞書にされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // readSize is the decoded length minus one, so the loop in GetLabelAndLabelFromBinary
            // stops right after the last pair ends at the stream's final byte.
            inputMemoryStream.Dispose();
            //戻す
            return list;
        }
        #endregion

        #region LabelInfo辞書(型2)
        /// <summary>
        /// 指定ストリームにLabelInfo辞書情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfo辞書</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(SortedList<LabelInfo, List<LabelInfo>> labelsList, Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelsList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelsList)
                {
                    //Keyの書き込み
                    var keyBody = value.Key;
                    // Each entry is stored as: key LabelInfo bytes, a 4-byte count of the value
                    // list, then that many LabelInfo encodings. The nested count is what tells the
                    // reader where one key's list ends and the next key begins.
                    keyBody.SetStream(outputStream);
                    //配列の数書き込み
                    outputStream.Write(BitConverter.GetBytes(value.Value.Count));
                    //配列の内容を書き込み
                    foreach(var valueBody in value.Value)
                    {
                        // Values are written in list order, and the reader adds them back in the
                        // same order, so list order survives the round trip.
                        valueBody.SetStream(outputStream);
                    }
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfo辞書を作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfo辞書</returns>
        public static SortedList<LabelInfo, List<LabelInfo>> GetLabelAndLabelsFromBinary(Stream stream, long readSize)
        {
            //辞書の保存場所を作る
            var bodyList = new SortedList<LabelInfo, List<LabelInfo>>();
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint itemNum = inputStream.ReadUInt32();

                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //Keyの構築
                    var keyBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //配列数読み込む
                    uint labelNum = inputStream.ReadUInt32();
                    // A new list is created for every key, even when labelNum is zero. Such a key
                    // comes back with an empty list rather than being dropped.
                    var labelList = new List<LabelInfo>();
                    // The counter is a long compared against the uint count, so the whole uint
                    // range can be counted without overflow. Exactly labelNum LabelInfo items are
                    // read before the next key.
                    for(long cnt = 0; cnt < labelNum; ++cnt)
                    {
                        //LabelInfoの構築
                        var valueBody = LabelInfo.GetInstanceFromStream(inputStream);
                        //辞書に入れておく
                        labelList.Add(valueBody);
                    }
                    //構築したデータから辞書に入れておく
                    bodyList.Add(keyBody, labelList);
                }
                // SortedList.Add throws ArgumentException when two decoded keys compare as equal.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfo辞書からBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfo辞書</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(SortedList<LabelInfo, List<LabelInfo>> labelsList)
        {
            // An empty dictionary becomes an empty string, which the decoder reads back as empty.
            if (labelsList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelsList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, a 10-byte key with two 10-byte values gives 4 + 10 + 4 + 20 = 38 bytes,
            // which encode to 52 Base64 characters with padding.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfo辞書を作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfo辞書</returns>
        public static SortedList<LabelInfo, List<LabelInfo>> GetLabelAndLabelsFromBase64(string base64Str)
        {
            // An empty string maps back to an empty SortedList. A null string throws
            // NullReferenceException.
            if (base64Str.Length == 0)
            {
                return new SortedList<LabelInfo, List<LabelInfo>>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));

            //数値の取出しを簡略化する
            using (var reader = new BinaryReader(inputMemoryStream))
            {
                //受け取ったストリームから、辞書作成
                var list = GetLabelAndLabelsFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
                //ここでもう辞書にされたので、使わないストリームは破棄
                inputMemoryStream.Close();
                // GetLabelAndLabelsFromBinary read until one byte before the decoded length. For
                // example, with a 38-byte buffer, readSize is 37, and the loop ends once position
                // 38 is reached.
                inputMemoryStream.Dispose();
                //戻す
                return list;
            }
        }
        #endregion

        #region LabelInfo辞書(型3)
        /// <summary>
        /// 指定ストリームにLabelInfo辞書情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfo辞書</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(Dictionary<LabelInfo, uint> labelList, Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelList)
                {
                    //Keyの書き込み
                    value.Key.SetStream(outputStream);
                    //uintを書き込み
                    outputStream.Write(BitConverter.GetBytes(value.Value));
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfo辞書を作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, uint> GetLabelAndUIntFromBinary(Stream stream, long readSize)
        {
            //辞書の保存場所を作る
            var bodyList = new Dictionary<LabelInfo, uint>();
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint itemNum = inputStream.ReadUInt32();

                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //Keyの構築
                    var keyBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //値読み込む
                    var value = inputStream.ReadUInt32();
                    //構築したデータから辞書に入れておく
                    bodyList.Add(keyBody, value);
                }
                // Each entry is a LabelInfo followed by a 4-byte uint, which SetStream writes with
                // BitConverter and this loop reads with ReadUInt32. Dictionary.Add throws
                // ArgumentException if two decoded keys are equal by LabelInfo's equality. Entry
                // order follows the dictionary's enumeration order at write time.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfo辞書からBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfo辞書</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(Dictionary<LabelInfo, uint> labelList)
        {
            // An empty dictionary becomes an empty string, which the decoder reads back as empty.
            if (labelList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, one entry with a 10-byte LabelInfo gives 4 + 10 + 4 = 18 bytes and a
            // 24-character Base64 string.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfo辞書を作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, uint> GetLabelAndUIntFromBase64(string base64Str)
        {
            // An empty string maps back to an empty dictionary, matching GetBase64's empty result.
            // A null string throws NullReferenceException.
            if (base64Str.Length == 0)
            {
                return new Dictionary<LabelInfo, uint>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、辞書作成
            var list = GetLabelAndUIntFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
            //ここでもう辞書にされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // The decoded length minus one is used as readSize. With an 18-byte buffer, the single
            // entry ends at position 18, and 18 < 17 stops the loop.
            inputMemoryStream.Dispose();
            //戻す
            return list;
        }
        #endregion

        #region LabelInfo辞書(型4)
        /// <summary>
        /// 指定ストリームにLabelInfo辞書情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfo辞書</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(Dictionary<LabelInfo, double> labelList, Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelList)
                {
                    //Keyの書き込み
                    value.Key.SetStream(outputStream);
                    //doubleを書き込み
                    outputStream.Write(BitConverter.GetBytes(value.Value));
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfo辞書を作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, double> GetLabelAndDoubleFromBinary(Stream stream, long readSize)
        {
            //辞書の保存場所を作る
            var bodyList = new Dictionary<LabelInfo, double>();
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint itemNum = inputStream.ReadUInt32();

                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //Keyの構築
                    var keyBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //値読み込む
                    var value = inputStream.ReadDouble();
                    //構築したデータから辞書に入れておく
                    bodyList.Add(keyBody, value);
                }
                // Each entry is a LabelInfo followed by an 8-byte double, which BitConverter
                // writes and ReadDouble reads back. Duplicate keys make Dictionary.Add throw
                // ArgumentException.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfo辞書からBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfo辞書</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(Dictionary<LabelInfo, double> labelList)
        {
            // An empty dictionary becomes an empty string, which the decoder reads back as empty.
            if (labelList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, one entry with a 10-byte LabelInfo gives 4 + 10 + 8 = 22 bytes. This
            // rounds up to 8 groups of 3 bytes and so 32 Base64 characters.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfo辞書を作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, double> GetLabelAndDoubleFromBase64(string base64Str)
        {
            // An empty string maps back to an empty dictionary. A null string throws
            // NullReferenceException.
            if (base64Str.Length == 0)
            {
                return new Dictionary<LabelInfo, double>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、辞書作成
            var list = GetLabelAndDoubleFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
            //ここでもう辞書にされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // readSize is the decoded length minus one. A 22-byte buffer gives 21, and the loop
            // stops after the entry ending at 22.
            inputMemoryStream.Dispose();
            //戻す
            return list;
        }
        #endregion

        #region LabelInfo辞書(型5)
        /// <summary>
        /// 指定ストリームにLabelInfo辞書情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfo辞書</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(Dictionary<LabelInfo, List<System.Windows.Media.Media3D.Point3D>> labelList, Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelList)
                {
                    //Keyの書き込み
                    var keyBody = value.Key;
                    // Per key, the layout is: LabelInfo bytes, a 4-byte point count, then 24 bytes
                    // per point. The count lets the reader know how many coordinate triples belong
                    // to this key.
                    keyBody.SetStream(outputStream);
                    //配列の数書き込み
                    outputStream.Write(BitConverter.GetBytes(value.Value.Count));
                    //配列の内容を書き込み
                    foreach (var valueBody in value.Value)
                    {
                        // X, Y and Z are each written as an 8-byte double, in that order. For
                        // example, two points add 4 + 48 = 52 bytes after the key.
                        outputStream.Write(BitConverter.GetBytes(valueBody.X));
                        outputStream.Write(BitConverter.GetBytes(valueBody.Y));
                        outputStream.Write(BitConverter.GetBytes(valueBody.Z));
                    }
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfo辞書を作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, List<System.Windows.Media.Media3D.Point3D>> GetLabelAndPoint3DListFromBinary(Stream stream, long readSize)
        {
            //辞書の保存場所を作る
            var bodyList = new Dictionary<LabelInfo, List<System.Windows.Media.Media3D.Point3D>>();
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint itemNum = inputStream.ReadUInt32();

                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //Keyの構築
                    var keyBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //配列数読み込む
                    uint labelNum = inputStream.ReadUInt32();
                    // A fresh list is built for each key. A count of zero gives an empty list that
                    // is still stored under the key.
                    var labelList = new List<System.Windows.Media.Media3D.Point3D>();
                    // Exactly labelNum triples are read, which keeps the stream aligned on the
                    // next key's LabelInfo.
                    for (long cnt = 0; cnt < labelNum; ++cnt)
                    {
                        // The coordinates are read in the same X, Y, Z order SetStream wrote them,
                        // and rebuilt into a Point3D.
                        double x = inputStream.ReadDouble();
                        double y = inputStream.ReadDouble();
                        double z = inputStream.ReadDouble();
                        //3dpoinの構築
                        var valueBody = new System.Windows.Media.Media3D.Point3D(x, y, z);
                        //辞書に入れておく
                        labelList.Add(valueBody);
                    }
                    //構築したデータから辞書に入れておく
                    bodyList.Add(keyBody, labelList);
                }
                // Duplicate keys make Dictionary.Add throw ArgumentException.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfo辞書からBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfo辞書</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(Dictionary<LabelInfo, List<System.Windows.Media.Media3D.Point3D>> labelList)
        {
            // An empty dictionary becomes an empty string, which the decoder reads back as empty.
            if (labelList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, one 10-byte key with two points gives 4 + 10 + 4 + 48 = 66 bytes and 88
            // Base64 characters.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfo辞書を作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, List<System.Windows.Media.Media3D.Point3D>> GetLabelAndPoint3DListFromBase64(string base64Str)
        {
            // An empty string maps back to an empty dictionary. A null string throws
            // NullReferenceException.
            if (base64Str.Length == 0)
            {
                return new Dictionary<LabelInfo, List<System.Windows.Media.Media3D.Point3D>>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、辞書作成
            var list = GetLabelAndPoint3DListFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
            //ここでもう辞書にされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // The reader gets the decoded length minus one. With 66 bytes, readSize is 65, and the
            // entry ending at 66 is the last one read.
            inputMemoryStream.Dispose();
            //戻す
            return list;
        }
        #endregion

        #region LabelInfo辞書(型6)
        /// <summary>
        /// 指定ストリームにLabelInfo辞書情報を書き込む
        /// </summary>
        /// <param name="labelList">書き込むLabelInfo辞書</param>
        /// <param name="outputStream">書き込むストリーム</param>
        public static void SetStream(Dictionary<LabelInfo, List<List<System.Windows.Media.Media3D.Point3D>>> labelList, Stream outputMemoryStream)
        {
            //数値の書き込みを簡略化するためにイントの変換機能持ちのストリームを作っておく。
            using (var outputStream = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                //ボディの数書きこむ
                outputStream.Write(BitConverter.GetBytes(labelList.Count));
                //ボディの分だけ書き込む
                foreach (var value in labelList)
                {
                    //Keyの書き込み
                    var keyBody = value.Key;
                    // Per key, the layout is: LabelInfo bytes, a 4-byte count of inner lists, and
                    // then for each inner list its own 4-byte point count followed by 24 bytes per
                    // point.
                    keyBody.SetStream(outputStream);
                    //配列の数書き込み
                    outputStream.Write(BitConverter.GetBytes(value.Value.Count));
                    //配列の内容を書き込み
                    foreach (var valueBody in value.Value)
                    {
                        // Each inner list's point count comes before its points. This lets the
                        // reader rebuild inner lists of different lengths, including empty ones.
                        outputStream.Write(BitConverter.GetBytes(valueBody.Count));
                        //配列の内容を書き込み
                        foreach (var vvalueBody in valueBody)
                        {
                            // X, Y and Z are written as 8-byte doubles in this order, which is the
                            // order the reader expects.
                            outputStream.Write(BitConverter.GetBytes(vvalueBody.X));
                            outputStream.Write(BitConverter.GetBytes(vvalueBody.Y));
                            outputStream.Write(BitConverter.GetBytes(vvalueBody.Z));
                        }
                    }
                }
                //流す
                outputStream.Flush();
            }
        }

        /// <summary>
        /// ストリームから指定サイズのバイナリを読み込んで、LabelInfo辞書を作る
        /// </summary>
        /// <param name="inputStream">読み込むストリーム</param>
        /// <param name="readSize">ストリームから読み取るサイズ</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, List<List<System.Windows.Media.Media3D.Point3D>>> GetLabelAndPoint3DListInListFromBinary(Stream stream, long readSize)
        {
            //辞書の保存場所を作る
            var bodyList = new Dictionary<LabelInfo, List<List<System.Windows.Media.Media3D.Point3D>>>();
            //読み込みの開始位置取っておく
            var startPosition = stream.Position;

            //数値の取出しを簡略化する
            using (var inputStream = new BinaryReader(stream, Encoding.UTF8, true))
            {
                //ボディの数取得
                uint itemNum = inputStream.ReadUInt32();

                //数だけやる
                while (stream.Position - startPosition < readSize)
                {
                    //Keyの構築
                    var keyBody = LabelInfo.GetInstanceFromStream(inputStream);
                    //配列数読み込む
                    uint labelNum = inputStream.ReadUInt32();
                    // The outer list for a key is rebuilt with the same number of inner lists as
                    // were written. An outer count of zero gives an empty outer list.
                    var labelList = new List<List<System.Windows.Media.Media3D.Point3D>>();
                    // The outer loop runs once per inner list, and each pass starts by reading
                    // that inner list's own count.
                    for (long cnt = 0; cnt < labelNum; ++cnt)
                    {
                        // An inner count of zero gives an empty inner list, which is still added,
                        // so empty inner lists are kept in position.
                        uint vlabelNum = inputStream.ReadUInt32();
                        var vlabelList = new List<System.Windows.Media.Media3D.Point3D>();
                        for (long vcnt = 0; vcnt < vlabelNum; ++vcnt)
                        {
                            // Each point is read as three doubles, X, Y and Z, mirroring the
                            // writer.
                            double x = inputStream.ReadDouble();
                            double y = inputStream.ReadDouble();
                            double z = inputStream.ReadDouble();
                            //3dpoinの構築
                            var valueBody = new System.Windows.Media.Media3D.Point3D(x, y, z);
                            //辞書に入れておく
                            vlabelList.Add(valueBody);
                        }
                        //辞書に入れておく
                        labelList.Add(vlabelList);
                    }
                    //構築したデータから辞書に入れておく
                    bodyList.Add(keyBody, labelList);
                }
                // Duplicate keys make Dictionary.Add throw ArgumentException.
                return bodyList;
            }
        }

        /// <summary>
        /// LabelInfo辞書からBase64文字列を作る
        /// </summary>
        /// <param name="labelList">LabelInfo辞書</param>
        /// <returns>Base64形式の文字列</returns>
        public static string GetBase64(Dictionary<LabelInfo, List<List<System.Windows.Media.Media3D.Point3D>>> labelList)
        {
            // An empty dictionary becomes an empty string, which the decoder reads back as empty.
            if (labelList.Count == 0)
            {
                return "";
            }
            //出力用のバイナリ出力先を作成する
            var outputMemoryStream = new MemoryStream();
            //バイナリデータを作る
            SetStream(labelList, outputMemoryStream);
            //先頭にカーソルを戻す
            outputMemoryStream.Seek(0, SeekOrigin.Begin);
            //Base64形式にする
            string result = GetBase64String(outputMemoryStream);
            //もうストリームは使わないので破棄
            outputMemoryStream.Close();
            // For example, a 10-byte key holding one inner list of two points gives 4 + 10 + 4 + 4
            // + 48 = 70 bytes, and therefore 96 Base64 characters.
            outputMemoryStream.Dispose();
            //値を返す
            return result;
        }

        /// <summary>
        /// Base64文字列からLabelInfo辞書を作る
        /// </summary>
        /// <param name="base64Str">Base64文字列</param>
        /// <returns>LabelInfo辞書</returns>
        public static Dictionary<LabelInfo, List<List<System.Windows.Media.Media3D.Point3D>>> GetLabelAndPoint3DListInListFromBase64(string base64Str)
        {
            // An empty string maps back to an empty dictionary. A null string throws
            // NullReferenceException.
            if (base64Str.Length == 0)
            {
                return new Dictionary<LabelInfo, List<List<System.Windows.Media.Media3D.Point3D>>>();
            }
            //受け取った文字送をストリームに変換する
            var inputMemoryStream = new MemoryStream(Convert.FromBase64String(base64Str));
            //受け取ったストリームから、辞書作成
            var list = GetLabelAndPoint3DListInListFromBinary(inputMemoryStream, inputMemoryStream.Length - 1);
            //ここでもう辞書にされたので、使わないストリームは破棄
            inputMemoryStream.Close();
            // readSize was the decoded length minus one. A 70-byte buffer gives 69, so reading
            // stops after the entry ending at byte 70.
            inputMemoryStream.Dispose();
            //戻す
            return list;
        }

        #endregion

        /// <summary>
        /// ストリームからBase64形式への変換
        /// </summary>
        /// <param name="stream">変換するストリーム</param>
        /// <returns>Base64文字列</returns>
        public static string GetBase64String(Stream stream)
        {
            // Every GetBase64 method in this class funnels through here to turn its rewound
            // MemoryStream into a Base64 string.
            string result;
            //数値の取出しを簡略化する
            using (var reader = new BinaryReader(stream))
            {
                // The buffer is sized to the whole stream length while reading starts at the
                // current position. Callers must therefore rewind to 0 first, as each caller in
                // this class does with Seek.
                byte[] buffer = new byte[reader.BaseStream.Length];
                // A single Read call fills the buffer. For a MemoryStream at position 0, this
                // returns every byte of the stream.
                reader.Read(buffer, 0, buffer.Length);
                // Every 3 bytes become 4 characters, with padding at the end. For example, 24
                // bytes give 32 characters and 22 bytes give 32 characters ending in padding.
                result = Convert.ToBase64String(buffer);
            }
            // The BinaryReader was created without leaveOpen, so disposing it closed the stream
            // that was passed in. The caller cannot read from that stream after this returns.
            return result;
        }

    }
}
