/*
 * Converts analysis data to and from byte streams and Base64 text. It handles three kinds of data:
 * an XElement zipped into a one-entry archive, the raw pixel buffer of a single-channel OpenCV
 * IplImage, and several collections keyed by LabelInfo. Each collection type has a SetStream
 * writer and a matching FromBinary reader, and a GetBase64 / FromBase64 pair wraps them; output
 * goes through GetBase64String and input through FromBase64. Each collection block starts with a
 * 4-byte count, but readers stop when the bytes consumed reach a byte budget, so nothing else may
 * sit inside that budget. Empty collections become the empty string and come back as new empty
 * collections.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// Holds no fields, only static methods, so calls need no set-up or order; a writer and its
    /// reader are tied together only by the byte layout both follow.
    /// </summary>
    class OcvImageDataSerializeHelper
    {
        #region XElement

        /// <summary>
        /// Zips the element into one archive entry and returns the Base64 of the whole archive;
        /// GetXElementFromBase64 reverses this.
        /// </summary>
        public static string GetBase64(XElement element)
        {
            var memStreamFroBase64 = new MemoryStream();
            // leaveOpen is true so the memory stream outlives the archive. The zip's central
            // directory is written only when the archive is disposed, which is why the seek and
            // read come after this block.
            using (var archive = new ZipArchive(memStreamFroBase64, ZipArchiveMode.Update, true))
            {
                // Only one entry is ever written here, which is what lets the reader take
                // Entries[0] without a name lookup.
                using (var entry = archive.CreateEntry("Element").Open())
                {
                    element.Save(entry);
                }
            }
            // GetBase64String sizes its buffer from the stream length and reads from the current
            // position, so the stream must be rewound after the archive writes leave it at the
            // end.
            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            // The BinaryReader inside GetBase64String has already closed this stream; closing and
            // disposing a MemoryStream again has no effect.
            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();
            return stringBase64;
        }

        public static XElement GetXElementFromBase64(string base64Str)
        {
            // Text that is not valid Base64 throws FormatException here, before any zip handling.
            var memstreamFromBase64 = new MemoryStream(Convert.FromBase64String(base64Str));
            XElement xelement = null;
            using (var archive = new ZipArchive(memstreamFromBase64, ZipArchiveMode.Read, true))
            {
                // Takes whichever entry comes first instead of looking up "Element". An archive
                // with no entries throws at Entries[0].
                using (var entry = archive.Entries[0].Open())
                {
                    xelement = XElement.Load(entry);
                }
            }

            memstreamFromBase64.Close();
            memstreamFromBase64.Dispose();
            return xelement;
        }
        #endregion

        #region  Image

        /// <summary>
        /// Writes the image's whole data buffer to outputStream with no header: ImageSize bytes
        /// starting at ImageDataPtr. Width, height and depth must therefore be kept elsewhere to
        /// rebuild the image. ImageSize counts full rows of widthStep bytes, so any row padding is
        /// copied as well.
        /// </summary>
        public static unsafe void SetStream(IplImage image, int index, Stream outputStream)
        {
            // The unmanaged stream only views the native buffer, so the image must stay alive
            // until CopyTo returns.
            using (var stream = new UnmanagedMemoryStream((byte*)image.ImageDataPtr, image.ImageSize, image.ImageSize, FileAccess.Read))
            {
                // Writing starts at outputStream's current position and ends just after the image
                // bytes, so further data can follow in the same stream. Reading it back needs
                // GetImageFromBinary with readSize equal to the ImageSize written here.
                stream.CopyTo(outputStream);
            }
        }

        /// <summary>
        /// OpenCVのIplImageを復元
        /// </summary>
        /// <param name="inputStream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageType"></param>
        /// <returns></returns>
        public static IplImage GetImageFromBinary(Stream inputStream, int readSize, int width, int height, ImageType imageType)
        {
            //データ読み込むためにストリームを確保する必要がある
            var memstreamForImage = new MemoryStream();
            // Only readSize bytes are taken from inputStream, so any data after the image stays in
            // inputStream. readSize is then treated as the data size in the call below.
            using (var reader = new BinaryReader(inputStream, Encoding.UTF8, true))
            {
                // ReadBytes returns fewer than readSize bytes if inputStream ends first; it does
                // not throw.
                var imageBytes = reader.ReadBytes(readSize);
                // The bytes are staged in a MemoryStream because the private overload takes one
                // and copies from its current position.
                memstreamForImage.Write(imageBytes, 0, imageBytes.Length);
            }

            // Rewound so the copy in the private overload starts at the first image byte, not at
            // the end where Write left it.
            memstreamForImage.Seek(0, SeekOrigin.Begin);

            // Five arguments with a MemoryStream first select the private overload. readSize is at
            // least the staged length, so the copy into the native buffer fits.
            var ipImage = GetImageFromBinary(memstreamForImage, width, height, imageType, readSize);

            memstreamForImage.Close();
            memstreamForImage.Dispose();

            return ipImage;
        }

        /// <summary>
        /// バイナリデータからOpenCVのIplImageを復元
        /// </summary>
        /// <param name="memoryStream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageType"></param>
        /// <returns></returns>
        static unsafe IplImage GetImageFromBinary(MemoryStream memoryStream, int width, int height, ImageType imageType, int dataSize)
        {
            // Creates a single-channel image. The ImageType value is cast directly to BitDepth, so
            // its numbers must equal BitDepth's. Example: 640x480 at 8 bits gives rows of 640
            // bytes and an ImageSize of 307200.
            var ipImage = Cv.CreateImage(new CvSize(width, height), (BitDepth)imageType, 1);
            // Data shorter than the image is rejected before any native memory is allocated. The
            // new image is disposed first so it is not left behind. Data longer than ImageSize
            // passes this check.
            if (dataSize < ipImage.ImageSize)
            {
                ipImage.Dispose();
                throw new ArgumentException("Image data is smaller than the image size.", nameof(dataSize));
            }

            // The buffer is sized to dataSize, not ImageSize, so the whole remaining stream fits.
            // Both callers pass a size at least as large as the stream's length.
            var ptr = Marshal.AllocHGlobal(dataSize);
            using (var stream = new UnmanagedMemoryStream((byte*)ptr.ToPointer(), dataSize, dataSize, FileAccess.Write))
            {
                memoryStream.CopyTo(stream);
            }

            ipImage.CopyPixelData(ptr);    //使い終わったらFreeHGlobalする必要あり

            Marshal.FreeHGlobal(ptr);
            return ipImage;
        }

        #endregion

        #region Image For Base64

        /// <summary>
        /// OpenCvSharpのIplImageをBase64化する
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static string GetBase64(IplImage image, int index)
        {
            var memStreamFroBase64 = new MemoryStream();
            // The result holds pixel bytes only, so GetImageFromBase64 needs the same width,
            // height and ImageType to rebuild the image.
            SetStream(image, index, memStreamFroBase64);

            // Rewound because GetBase64String reads from the current position, and SetStream left
            // the stream at its end.
            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();


            return stringBase64;
        }

        /// <summary>
        /// Base64文字列からOpenCVのIplImageを復元
        /// </summary>
        /// <param name="base64Str"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageType"></param>
        /// <returns></returns>
        public static IplImage GetImageFromBase64(string base64Str, int width, int height, ImageType imageType)
        {
            var memstreamFromBase64 = new MemoryStream(Convert.FromBase64String(base64Str));
            // The whole decoded length is the data size. A string from GetBase64(IplImage) for an
            // image of the same shape decodes to exactly ImageSize bytes and passes the size
            // check.
            var ipImage = GetImageFromBinary(memstreamFromBase64, width, height, imageType, (int)memstreamFromBase64.Length);

            memstreamFromBase64.Close();
            memstreamFromBase64.Dispose();

            return ipImage;
        }
        #endregion

        #region LabelList (shared)

        /// <summary>
        /// LabelListをバイナリする
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static void SetStream(List<LabelInfo> labelList, Stream outputMemoryStream)
        {
            // Layout: a 4-byte Count, then each LabelInfo in list order as LabelInfo.SetStream
            // writes it. leaveOpen keeps outputMemoryStream usable after the writer is disposed.
            using (var br = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                br.Write(BitConverter.GetBytes(labelList.Count));

                foreach (var label in labelList)
                {
                    label.SetStream(br);
                }
                br.Flush();
            }
        }

        /// <summary>
        /// LabelListをデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static List<LabelInfo> GetLabelListFromBinary(Stream stream, long readSize)
        {
            var labels = new List<LabelInfo>();

            // Bytes are counted from this position, so readSize covers this block only, including
            // its 4-byte header.
            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // Consumes the 4-byte count so the reader sits on the first record. How many
                // records are read is decided by the byte check in the loop below.
                var listCount = br.ReadUInt32();
                // Example: a 4-byte header and two 10-byte labels make 24 bytes. With readSize 23,
                // positions 4 and 14 are below the budget and a label is read at each. Position 24
                // ends the loop. A readSize of 4 or less reads no records.
                while ((stream.Position - streampos) < readSize)
                {
                    var label = LabelInfo.GetInstanceFromStream(br);
                    labels.Add(label);
                }
            }
            return labels;
        }

        /// <summary>
        /// List<LabelInfo>をBase64化する
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static string GetBase64(List<LabelInfo> labelList)
        {
            // An empty list gives the empty string rather than a 4-byte zero header; FromBase64
            // turns the empty string back into an empty list.
            if (labelList.Count == 0)
            {
                return "";
            }
            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();
            return stringBase64;
        }

        /// <summary>
        /// Decodes base64Str and hands the bytes to read with a budget of the decoded length
        /// minus one, so reading stops once at most one byte remains after a whole record. The
        /// empty string, which GetBase64 writes for an empty collection, gives an empty one.
        /// </summary>
        private static T FromBase64<T>(string base64Str, Func<Stream, long, T> read) where T : new()
        {
            using (var mse = new MemoryStream(Convert.FromBase64String(base64Str)))
            {
                return mse.Length == 0 ? new T() : read(mse, mse.Length - 1);
            }
        }

        public static List<LabelInfo> GetLabelListBase64(string base64Str)
        {
            // The method group fits Func<Stream, long, T>, with T inferred as List<LabelInfo>.
            return FromBase64(base64Str, GetLabelListFromBinary);
        }

        #endregion

        #region LabelAndLabelList (SortedList<LabelInfo, LabelInfo>)

        /// <summary>
        /// LabelListをバイナリする
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static void SetStream(SortedList<LabelInfo, LabelInfo> labelList, Stream outputMemoryStream)
        {
            using (var br = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                // The count uses the same 4-byte header as the plain list, so every block in this
                // class starts the same way.
                br.Write(BitConverter.GetBytes(labelList.Count));

                // A SortedList enumerates in key order, so the records are written sorted by key,
                // each key record directly followed by its value record.
                foreach (var label in labelList)
                {
                    label.Key.SetStream(br);
                    label.Value.SetStream(br);
                }
                br.Flush();
            }
        }

        /// <summary>
        /// LabelListをデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static SortedList<LabelInfo, LabelInfo> GetLabelAndLabelFromBinary(Stream stream, long readSize)
        {
            var labels = new SortedList<LabelInfo, LabelInfo>();

            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // Only steps past the header; the loop below consumes one key record and one value
                // record per pass.
                var listCount = br.ReadUInt32();
                while ((stream.Position - streampos) < readSize)
                {
                    var keyLabel = LabelInfo.GetInstanceFromStream(br);
                    var valueLabel = LabelInfo.GetInstanceFromStream(br);
                    // SortedList.Add throws ArgumentException for a key equal to one already read.
                    // It also needs LabelInfo to be comparable by the default comparer.
                    labels.Add(keyLabel, valueLabel);
                }
            }
            return labels;
        }

        /// <summary>
        /// SortedList<LabelInfo, LabelInfo>をBase64化する
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static string GetBase64(SortedList<LabelInfo, LabelInfo> labelList)
        {
            if (labelList.Count == 0)
            {
                return "";
            }
            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();

            return stringBase64;
        }

        /// <summary>
        /// LabelListをデシリアライズする
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static SortedList<LabelInfo, LabelInfo> GetLabelAndLabelFromBase64(string base64Str)
        {
            return FromBase64(base64Str, GetLabelAndLabelFromBinary);
        }
        #endregion

        #region LabelAndLabelsList (SortedList<LabelInfo, List<LabelInfo>>)

        /// <summary>
        /// LabelAndLabelsList<LabelInfo, List<LabelInfo>>をバイナリする
        /// </summary>
        /// <param name="labelsList"></param>
        /// <returns></returns>
        public static void SetStream(SortedList<LabelInfo, List<LabelInfo>> labelsList, Stream outputMemoryStream)
        {
            using (var br = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                // Layout: a 4-byte pair count, then for each pair the key record, a 4-byte list
                // count and that many label records.
                br.Write(BitConverter.GetBytes(labelsList.Count));

                foreach (var pair in labelsList)
                {
                    //keyを格納
                    var key = pair.Key;
                    key.SetStream(br);

                    //valueを格納
                    var list = pair.Value;
                    // This inner count is what lets the reader find the end of each value list.
                    // Without it, the reader could not tell where one key's labels stop and the
                    // next key begins.
                    br.Write(BitConverter.GetBytes(list.Count));
                    foreach (var label in list)
                    {
                        label.SetStream(br);
                    }
                }
                br.Flush();
            }
        }

        /// <summary>
        /// バイナリデータから、SortedList<LabelInfo, List<LabelInfo>>をデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static SortedList<LabelInfo, List<LabelInfo>> GetLabelAndLabelsFromBinary(Stream stream, long readSize)
        {
            var labelAndLabels = new SortedList<LabelInfo, List<LabelInfo>>();

            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var listCount = br.ReadUInt32();
                // Example: a key of K bytes with three labels of L bytes each moves the position
                // by K + 4 + 3L bytes in one pass.
                while ((stream.Position - streampos) < readSize)
                {
                    //keyを取得する
                    var keyLabel = LabelInfo.GetInstanceFromStream(br);

                    //valueを取得する
                    var labelCount = br.ReadUInt32();

                    var labels = new List<LabelInfo>();
                    // Unlike the leading count, the per-key count does bound this loop. An empty
                    // value list is written as count 0 and comes back as an empty list.
                    for (var i = 0; i < labelCount; i++)
                    {
                        var labelFromKeyList = LabelInfo.GetInstanceFromStream(br);
                        labels.Add(labelFromKeyList);
                    }
                    // A key equal to one already added throws ArgumentException from
                    // SortedList.Add.
                    labelAndLabels.Add(keyLabel, labels);
                }
            }
            return labelAndLabels;
        }

        /// <summary>
        /// SortedList<LabelInfo, List<LabelInfo>>をBase64化する
        /// </summary>
        /// <param name="labelsList"></param>
        /// <returns></returns>
        public static string GetBase64(SortedList<LabelInfo, List<LabelInfo>> labelsList)
        {
            if (labelsList.Count == 0)
            {
                return "";
            }
            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelsList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();

            return stringBase64;
        }

        /// <summary>
        /// Base64からLabelAndLabelsListをデシリアライズする
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static SortedList<LabelInfo, List<LabelInfo>> GetLabelAndLabelsFromBase64(string base64Str)
        {
            return FromBase64(base64Str, GetLabelAndLabelsFromBinary);
        }
        #endregion

        #region LabelList & ListStringPair (Dictionary<LabelInfo, uint>)

        /// <summary>
        /// Dictionary<LabelInfo, uint>をバイナリする
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static void SetStream(Dictionary<LabelInfo, uint> labelList, Stream outputMemoryStream)
        {
            using (var br = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                // Layout: a 4-byte pair count, then each key record followed by its value as 4
                // bytes. Pairs are written in the dictionary's enumeration order.
                br.Write(BitConverter.GetBytes(labelList.Count));

                foreach (var labelUintPair in labelList)
                {
                    labelUintPair.Key.SetStream(br);
                    // GetBytes(uint) gives 4 bytes, read back with ReadUInt32 in
                    // GetLabelAndUIntFromBinary.
                    br.Write(BitConverter.GetBytes(labelUintPair.Value));
                }
                br.Flush();
            }
        }

        /// <summary>
        /// Bianrayから、Dictionary<LabelInfo, uint>をデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, uint> GetLabelAndUIntFromBinary(Stream stream, long readSize)
        {
            var labelAndUInts = new Dictionary<LabelInfo, uint>();

            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
#pragma warning disable IDE0059 // 値の不必要な代入
                // The count is read only to move past the header.
                var listCount = br.ReadUInt32();
#pragma warning restore IDE0059 // 値の不必要な代入
                while ((stream.Position - streampos) < readSize)
                {
                    //keyを取得する
                    var labelKey = LabelInfo.GetInstanceFromStream(br);
                    //valueを取得する
                    var value = br.ReadUInt32();
                    // Dictionary.Add throws ArgumentException if two records carry keys that are
                    // equal under LabelInfo's equality.
                    labelAndUInts.Add(labelKey, value);
                }
            }
            return labelAndUInts;
        }

        /// <summary>
        /// Dictionary<LabelInfo, uint>をBase64化する
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static string GetBase64(Dictionary<LabelInfo, uint> labelList)
        {
            // The empty string stands for an empty dictionary; GetLabelAndUIntFromBase64 maps it
            // back through FromBase64.
            if (labelList.Count == 0)
            {
                return "";
            }

            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();

            return stringBase64;
        }

        /// <summary>
        /// Base64から、Dictionary<LabelInfo, uint>をデシリアライズする
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, uint> GetLabelAndUIntFromBase64(string base64Str)
        {
            return FromBase64(base64Str, GetLabelAndUIntFromBinary);
        }
        #endregion

        #region LabelList & ListStringPair (Dictionary<LabelInfo, double>)

        /// <summary>
        /// Dictionary<LabelInfo, double>をバイナリする
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static void SetStream(Dictionary<LabelInfo, double> labelList, Stream outputMemoryStream)
        {
            using (var br = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                // Same layout as the uint form, except each value takes 8 bytes.
                br.Write(BitConverter.GetBytes(labelList.Count));

                foreach (var labelDoublePair in labelList)
                {
                    labelDoublePair.Key.SetStream(br);
                    // GetBytes(double) gives 8 bytes, matched by ReadDouble in the reader.
                    br.Write(BitConverter.GetBytes(labelDoublePair.Value));
                }
                br.Flush();
            }
        }

        /// <summary>
        /// Bianrayから、Dictionary<LabelInfo, double>をデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, double> GetLabelAndDoubleFromBinary(Stream stream, long readSize)
        {
            var labelAndDoubles = new Dictionary<LabelInfo, double>();

            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
#pragma warning disable IDE0059 // 値の不必要な代入
                var listCount = br.ReadUInt32();
#pragma warning restore IDE0059 // 値の不必要な代入
                while ((stream.Position - streampos) < readSize)
                {
                    //keyを取得する
                    var labelKey = LabelInfo.GetInstanceFromStream(br);
                    //valueを取得する
                    var value = br.ReadDouble();
                    // Keys come back in stream order, which is the writer's enumeration order.
                    labelAndDoubles.Add(labelKey, value);
                }
            }
            return labelAndDoubles;
        }

        /// <summary>
        /// Dictionary<LabelInfo, double>をBase64化する
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static string GetBase64(Dictionary<LabelInfo, double> labelList)
        {
            if (labelList.Count == 0)
            {
                return "";
            }

            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();

            return stringBase64;
        }

        /// <summary>
        /// Base64から、Dictionary<LabelInfo, double>をデシリアライズする
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, double> GetLabelAndDoubleFromBase64(string base64Str)
        {
            return FromBase64(base64Str, GetLabelAndDoubleFromBinary);
        }

        #endregion

        #region LabelList & ListStringPair (Dictionary<LabelInfo, List<Point3D>>)
        /// <summary>
        /// Dictionary<LabelInfo, List<Point3D>>をバイナリする
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static void SetStream(Dictionary<LabelInfo, List<Point3D>> labelList, Stream outputMemoryStream)
        {
            using (var br = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                // Layout: a 4-byte key count, then for each key the key record, a 4-byte point
                // count and the points.
                br.Write(BitConverter.GetBytes(labelList.Count));

                foreach (var labelAndList in labelList)
                {
                    labelAndList.Key.SetStream(br);

                    br.Write(BitConverter.GetBytes(labelAndList.Value.Count));
                    foreach (var point3D in labelAndList.Value)
                    {
                        // Each point takes 24 bytes: X, Y and Z as 8-byte doubles, read back in
                        // the same order. Example: a key with two points uses the key's bytes plus
                        // 4 + 48.
                        br.Write(BitConverter.GetBytes(point3D.X));
                        br.Write(BitConverter.GetBytes(point3D.Y));
                        br.Write(BitConverter.GetBytes(point3D.Z));
                    }
                }
                br.Flush();
            }
        }

        /// <summary>
        /// Bianrayから、Dictionary<LabelInfo, List<Point3D>>をデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, List<Point3D>> GetLabelAndPoint3DListFromBinary(Stream stream, long readSize)
        {
            var labelAndLists = new Dictionary<LabelInfo, List<Point3D>>();

            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
#pragma warning disable IDE0059 // 値の不必要な代入
                var listCount = br.ReadUInt32();
#pragma warning restore IDE0059 // 値の不必要な代入
                while ((stream.Position - streampos) < readSize)
                {
                    //key
                    var labelKey = LabelInfo.GetInstanceFromStream(br);

                    // This per-key count bounds the point loop, so the byte check is made only
                    // between keys, not between points.
                    var valueCount = br.ReadUInt32();
                    var values = new List<Point3D>();
                    for (var i = 0; i < valueCount; i++)
                    {
                        var value1 = br.ReadDouble();
                        var value2 = br.ReadDouble();
                        var value3 = br.ReadDouble();
                        values.Add(new Point3D(value1, value2, value3));
                    }
                    // A duplicate key throws ArgumentException from Dictionary.Add.
                    labelAndLists.Add(labelKey, values);
                }
            }
            return labelAndLists;
        }

        /// <summary>
        /// Dictionary<LabelInfo, List<Point3D>>をBase64化する
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static string GetBase64(Dictionary<LabelInfo, List<Point3D>> labelList)
        {
            if (labelList.Count == 0)
            {
                return "";
            }

            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();

            return stringBase64;
        }

        /// <summary>
        /// Base64からDictionary<LabelInfo, List<Point3D>>をデシリアライズする
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, List<Point3D>> GetLabelAndPoint3DListFromBase64(string base64Str)
        {
            return FromBase64(base64Str, GetLabelAndPoint3DListFromBinary);
        }
        #endregion

        #region LabelList & ListStringPair (Dictionary<LabelInfo, List<List<Point3D>>>)
        /// <summary>
        /// Dictionary<LabelInfo, List<List<Point3D>>> をバイナリする
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static void SetStream(Dictionary<LabelInfo, List<List<Point3D>>> labelList, Stream outputMemoryStream)
        {
            using (var bw = new BinaryWriter(outputMemoryStream, Encoding.UTF8, true))
            {
                // Layout: a 4-byte key count, then per key the key record and an outer list count.
                // Each inner list follows as its own count and its 24-byte points.
                bw.Write(BitConverter.GetBytes(labelList.Count));

                foreach (var labelAndLists in labelList)
                {
                    labelAndLists.Key.SetStream(bw);

                    bw.Write(BitConverter.GetBytes(labelAndLists.Value.Count));
                    foreach (var pointList in labelAndLists.Value)
                    {
                        // Example: the value [[p1], [p2, p3]] writes 4 bytes (outer count 2), then
                        // 4 + 24 for the first list and 4 + 48 for the second, 84 bytes after the
                        // key.
                        bw.Write(BitConverter.GetBytes(pointList.Count));
                        foreach (var point3D in pointList)
                        {
                            bw.Write(BitConverter.GetBytes(point3D.X));
                            bw.Write(BitConverter.GetBytes(point3D.Y));
                            bw.Write(BitConverter.GetBytes(point3D.Z));
                        }
                    }
                }
                bw.Flush();
            }
        }

        /// <summary>
        /// Bianrayから、Dictionary<LabelInfo, List<List<Point3D>>> をデシリアライズする
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, List<List<Point3D>>> GetLabelAndPoint3DListInListFromBinary(Stream stream, long readSize)
        {
            var labelAndList = new Dictionary<LabelInfo, List<List<Point3D>>>();

            var streampos = stream.Position;
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
#pragma warning disable IDE0059 // 値の不必要な代入
                var listCount = br.ReadUInt32();
#pragma warning restore IDE0059 // 値の不必要な代入
                // The byte budget is checked only before each key, so the nested loops always
                // finish a whole key's lists once a key has been started.
                while ((stream.Position - streampos) < readSize)
                {
                    //key
                    var labelKey = LabelInfo.GetInstanceFromStream(br);

                    //value
                    var valueCount = br.ReadUInt32();
                    var valueOuterList = new List<List<Point3D>>();
                    for (var i = 0; i < valueCount; i++)
                    {
                        //sub
                        var subCount = br.ReadUInt32();
                        var valueInnerList = new List<Point3D>();
                        for (var j = 0; j < subCount; j++)
                        {
                            var value1 = br.ReadDouble();
                            var value2 = br.ReadDouble();
                            var value3 = br.ReadDouble();
                            valueInnerList.Add(new Point3D(value1, value2, value3));
                        }
                        valueOuterList.Add(valueInnerList);
                    }
                    labelAndList.Add(labelKey, valueOuterList);
                }
            }
            return labelAndList;
        }

        /// <summary>
        /// Dictionary<LabelInfo, List<List<Point3D>>> をBase64化する
        /// </summary>
        /// <param name="labelList"></param>
        /// <returns></returns>
        public static string GetBase64(Dictionary<LabelInfo, List<List<Point3D>>> labelList)
        {
            // The empty string is returned here; GetLabelAndPoint3DListInListFromBase64 turns it
            // back into an empty dictionary.
            if (labelList.Count == 0)
            {
                return "";
            }

            var memStreamFroBase64 = new MemoryStream();
            SetStream(labelList, memStreamFroBase64);

            memStreamFroBase64.Seek(0, SeekOrigin.Begin);
            var stringBase64 = GetBase64String(memStreamFroBase64);

            memStreamFroBase64.Close();
            memStreamFroBase64.Dispose();

            return stringBase64;
        }

        /// <summary>
        /// Base64から Dictionary<LabelInfo, List<List<Point3D>>> をデシリアライズする
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static Dictionary<LabelInfo, List<List<Point3D>>> GetLabelAndPoint3DListInListFromBase64(string base64Str)
        {
            return FromBase64(base64Str, GetLabelAndPoint3DListInListFromBinary);
        }
        #endregion

        /// <summary>
        /// Sizes the buffer from the full stream length but reads from the current position, so
        /// callers rewind to 0 first. The reader is made without leaveOpen, so disposing it also
        /// closes the stream passed in.
        /// </summary>
        public static string GetBase64String(Stream stream)
        {
            using (var br = new BinaryReader(stream))
            {
                var buffer = new byte[br.BaseStream.Length];
                // On a MemoryStream at position 0, one Read call fills the whole buffer.
                br.Read(buffer, 0, buffer.Length);
                return Convert.ToBase64String(buffer);
            }
        }
    }
}
