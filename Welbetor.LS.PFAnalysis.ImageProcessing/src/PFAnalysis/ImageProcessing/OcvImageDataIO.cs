/*
 * Saves and loads image data in the .pfbin binary layout, and converts loaded data into YRegions
 * outlines. A file starts with a header (version, revision, a length-prefixed timestamp, image
 * type, width, height, image count). A table of block addresses follows at the fixed offset
 * HeaderByte, and after that come the data blocks: one per slice image, the 2D features, and four
 * label maps. WriteFile writes the data blocks first, records each block's offset and size, and
 * then seeks back to write the table. ReadFile reads the header, jumps to the table and then seeks
 * to each non-empty block. CopyStream moves block bytes through one shared static buffer under a
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 画像ファイルの保存・読込を行うクラス
    /// </summary>
    class OcvImageDataIO
    {
        #region フィールド

        /// <summary>
        /// ヘッダーバイト数
        /// </summary>
        private const int HeaderByte = 5120;

        /// <summary>
        /// アドレスバイト数
        /// </summary>
        private const int AddressByte = 5120;
        #endregion

        #region Static メソッド

        /// <summary>
        /// 画像ファイル(*.pfbin)を読み込む
        /// </summary>
        /// <param name="path">読み込む画像ファイルパス</param>
        /// <returns>読み込った画像</returns>
        public static IImageData ReadFile(string path)
        {
            // A missing path is rejected up front with a FileNotFoundException that carries no
            // message.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }
           
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                Encoding encoding = Encoding.UTF8;
                int tmpint;
                using (BinaryReader br = new BinaryReader(fs, encoding, true))
                {
                    // Version and revision are read only to move past their 4 bytes each.
                    br.ReadInt32(); // PFBin Version 未読込　 今後の為に待避
                    br.ReadInt32(); // PFBin Revision 未読込 今後の為に待避
                    tmpint = br.ReadInt32();
                    // The timestamp is discarded, but DateTimeOffset.Parse still throws if its
                    // text is not a valid date.
                    DateTimeOffset.Parse(encoding.GetString(br.ReadBytes(tmpint)));  // 未使用 今後の為に待避
                    OcvImageData obj = new OcvImageData();
                    // These four ints are read in the same order WriteFile writes them.
                    obj.Type = (ImageType)br.ReadInt32();
                    obj.Width = br.ReadInt32();
                    obj.Height = br.ReadInt32();
                    obj.NumImages = br.ReadInt32();
                    // The header must fit within the first HeaderByte bytes, because the address
                    // table always starts at that offset.
                    fs.Seek(HeaderByte, SeekOrigin.Begin);
                    OcvImageAddressInfo a = OcvImageAddressInfo.CreateInstance(fs);
                    // The loop count comes from the table, not from NumImages. Zero-size entries
                    // add null, so each OImage index still matches its slice index.
                    for (int i = 0; i < a.ImageAddress.Length; i++)
                    {
                        AddressInfo imgAddr = a.ImageAddress[i];
                        IplImage img = null;
                        if (imgAddr.Size > 0)
                        {
                            fs.Seek(imgAddr.Address, SeekOrigin.Begin);
                            // Only this block's bytes are copied into a separate memory stream. It
                            // is rewound so the helper reads the block from its start.
                            using (MemoryStream ms = new MemoryStream())
                            {
                                CopyStream(fs, ms, imgAddr.Size);
                                ms.Seek(0, SeekOrigin.Begin);
                                img = OcvImageDataSerializeHelper.GetImageFromBinary(ms, (int)imgAddr.Size, obj.Width, obj.Height, obj.Type);
                            }
                        }
                        obj.OImage.Add(img);
                    }
                    // Each optional block is loaded only when its recorded size is positive.
                    // Otherwise the property keeps whatever value the new OcvImageData started
                    // with.
                    if (a.Feature2DAddress.Size > 0)
                    {
                        fs.Seek(a.Feature2DAddress.Address, SeekOrigin.Begin);
                        obj.Feature2D = OcvImageDataFeature2D.GetInstanceFromBinary(fs);
                    }
                    if (a.RepLabelAddress.Size > 0)
                    {
                        fs.Seek(a.RepLabelAddress.Address, SeekOrigin.Begin);
                        obj.RepLabel = OcvImageDataSerializeHelper.GetLabelAndLabelFromBinary(fs, a.RepLabelAddress.Size);
                    }
                    if (a.ZstackLinkAddress.Size > 0)
                    {
                        fs.Seek(a.ZstackLinkAddress.Address, SeekOrigin.Begin);
                        obj.ZstackLink = OcvImageDataSerializeHelper.GetLabelAndLabelsFromBinary(fs, a.ZstackLinkAddress.Size);
                    }
                    if (a.ParentLabelAddress.Size > 0)
                    {
                        fs.Seek(a.ParentLabelAddress.Address, SeekOrigin.Begin);
                        obj.ParentLabel = OcvImageDataSerializeHelper.GetLabelAndLabelFromBinary(fs, a.ParentLabelAddress.Size);
                    }
                    if (a.ChannelLinkAddress.Size > 0)
                    {
                        fs.Seek(a.ChannelLinkAddress.Address, SeekOrigin.Begin);
                        obj.ChannelLink = OcvImageDataSerializeHelper.GetLabelAndLabelsFromBinary(fs, a.ChannelLinkAddress.Size);
                    }
                    return obj;
                }
            }
        }

        /// <summary>
        /// 画像ファイルを保存する
        /// </summary>
        /// <param name="path">保存するファイルパス</param>
        /// <param name="src">保存する画像</param>
        public static void WriteFile(string path, OcvImageData src)
        {
            // The target directory is created first so that opening the file cannot fail because a
            // folder is missing.
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            FileStream fs = null;
            try
            {
                // FileMode.Create truncates any existing file at this path.
                fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);

                Encoding encoding = Encoding.UTF8;
                BinaryWriter bw = null;
                try
                {
                    // leaveOpen true lets the writer and the FileStream be closed separately in
                    // the two finally blocks below.
                    bw = new BinaryWriter(fs, encoding, true);
                    // This format round-trips through the DateTimeOffset.Parse call in ReadFile.
                    string strTime = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
                    byte[] strBytes = encoding.GetBytes(strTime);
                    // バージョン
                    bw.Write(BitConverter.GetBytes(1));  // Pfbin Version
                    bw.Write(BitConverter.GetBytes(1));  // Pfbin Revision
                    // 時刻
                    bw.Write(strBytes.Length);
                    bw.Write(strBytes);

                    // イメージ部
                    bw.Write(BitConverter.GetBytes((int)src.Type));
                    bw.Write(BitConverter.GetBytes(src.Width));
                    bw.Write(BitConverter.GetBytes(src.Height));
                    bw.Write(BitConverter.GetBytes(src.NumImages));
                    OcvImageAddressInfo addressInfo = new OcvImageAddressInfo()
                    {
                        ImageAddress = new AddressInfo[src.NumImages]
                    };
                    // アドレスレコード
                    // The data starts after the reserved table space, or after the table when it
                    // needs more than AddressByte bytes, so writing it back overwrites no data.
                    long addressSize;
                    // The table is serialized into a scratch stream only to measure how many bytes
                    // it will need in the file.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        addressInfo.SetStream(ms);
                        addressSize = ms.Length;
                    }
                    // Example: a 300-byte table puts the first data block at 5120 + 5120 = 10240.
                    // A 6000-byte table moves it to 5120 + 6000 = 11120.
                    fs.Seek(HeaderByte + Math.Max(AddressByte, addressSize), SeekOrigin.Begin);

                    // z-stack数分のOutline画像をシリアライズしてファイルに保存
                    int i = 0;
                    // OImage must not hold more items than NumImages, or ImageAddress[i] goes out
                    // of range.
                    foreach (IplImage img in src.OImage)
                    {
                        // The offset is recorded before anything is written. A null image
                        // therefore gets Size 0, and ReadFile turns that back into null.
                        addressInfo.ImageAddress[i].Address = fs.Position;
                        if (img != null)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                OcvImageDataSerializeHelper.SetStream(img, i + 1, ms);
                                ms.Seek(0, SeekOrigin.Begin);
                                ms.CopyTo(fs);    // 一連のファイルに結合
                            }
                        }
                        addressInfo.ImageAddress[i].Size = fs.Position - addressInfo.ImageAddress[i].Address;
                        i++;
                    }

                    // Each remaining block follows the same pattern: record the start position,
                    // write the block only if it is non-null, then store the size as the position
                    // difference. Null values get a size of 0, which ReadFile skips.
                    addressInfo.Feature2DAddress.Address = fs.Position;
                    if (src.Feature2D != null)
                    {
                        src.Feature2D.SetStream(fs);
                    }
                    addressInfo.Feature2DAddress.Size = fs.Position - addressInfo.Feature2DAddress.Address;
                    addressInfo.RepLabelAddress.Address = fs.Position;
                    if (src.RepLabel != null)
                    {
                        OcvImageDataSerializeHelper.SetStream(src.RepLabel, fs);
                    }
                    addressInfo.RepLabelAddress.Size = fs.Position - addressInfo.RepLabelAddress.Address;
                    addressInfo.ZstackLinkAddress.Address = fs.Position;
                    if (src.ZstackLink != null)
                    {
                        OcvImageDataSerializeHelper.SetStream(src.ZstackLink, fs);
                    }
                    addressInfo.ZstackLinkAddress.Size = fs.Position - addressInfo.ZstackLinkAddress.Address;
                    addressInfo.ParentLabelAddress.Address = fs.Position;
                    if (src.ParentLabel != null)
                    {
                        OcvImageDataSerializeHelper.SetStream(src.ParentLabel, fs);
                    }
                    addressInfo.ParentLabelAddress.Size = fs.Position - addressInfo.ParentLabelAddress.Address;
                    addressInfo.ChannelLinkAddress.Address = fs.Position;
                    if (src.ChannelLink != null)
                    {
                        OcvImageDataSerializeHelper.SetStream(src.ChannelLink, fs);
                    }
                    addressInfo.ChannelLinkAddress.Size = fs.Position - addressInfo.ChannelLinkAddress.Address;
                    // Seeking through the writer moves the shared FileStream back to the table's
                    // fixed offset. The table is then written over the reserved space with the
                    // offsets and sizes gathered above.
                    bw.Seek(HeaderByte, SeekOrigin.Begin);
                    addressInfo.SetStream(fs);
                }
                finally
                {
                    // The writer is closed before the FileStream. Because it was created with
                    // leaveOpen true, closing it does not close the stream.
                    if (bw != null)
                    {
                        bw.Close();
                        bw.Dispose();
                    }
                }
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        /// <summary> 指定されたストリームの内容を、別のストリームにコピーします。 </summary>
        /// <param name="input"> コピー元ストリーム。</param>
        /// <param name="output"> コピー先ストリーム。</param>
        /// <param name="size"> コピーバイト数。</param>
        private static void CopyStream(Stream input, Stream output, long size)
        {
            // The lock is needed because the copy buffer is a single static array shared by every
            // call.
            lock (LockCopyBufferObject)
            {
                long s = size;
                // Each chunk is the full 32 KiB buffer while at least that much remains, and
                // otherwise the remainder. Example: size 70000 copies 32768, 32768 and 4464 bytes,
                // after which s reaches 0 and the loop ends.
                int bufferSize = (int)((s / StreamCopyBuffer.Length) == 0 ? s : StreamCopyBuffer.Length);
                while (bufferSize > 0)
                {
                    input.Read(StreamCopyBuffer, 0, bufferSize);
                    output.Write(StreamCopyBuffer, 0, bufferSize);
                    s -= bufferSize;
                    bufferSize = (int)((s / StreamCopyBuffer.Length) == 0 ? s : StreamCopyBuffer.Length);
                }
            }
        }

        // 読み書きバッファ
        private static byte[] StreamCopyBuffer = new byte[32 * 1024];

        /// <summary> Stream コピー時にロック制御を行うオブジェクトです </summary>
        private static object LockCopyBufferObject = new object();

        #endregion

        #region 出力データ

        /// <summary>
        /// Builds one YRegion per ZstackLink object, with one Outline per slice. Images of type U8
        /// are rejected with InvalidDataException before anything is built.
        /// </summary>
        public static YRegions ConvertYRegions(OcvImageData image, string objectName, string objectCaption, string zTarget, int beginZIndex, int zIndexStep, int ch)
        {
            if (image.Type == ImageType.U8)
            {
                throw new InvalidDataException("Binaryは未実装です");
            }

            YRegions yObjectRegion = new YRegions()
            {
                ObjectName = objectName,
                ObjectCaption = objectCaption,
                Width = image.Width,
                Height = image.Height,
                NumImages = image.NumImages,
                Type = (image.Type == ImageType.U8) ? RegionType.Binary : RegionType.Label,
                Ch = ch,
                ZTarget = zTarget
            };




            // Objects are taken in ZstackLink key order. ObjectID is the position in that order,
            // not the label value.
            int countObject = image.ZstackLink.Count;

            for (int objectIndex = 0; objectIndex < countObject; objectIndex++)
            {
                // page-region
                YRegion yRegion = new YRegion()
                {
                    ObjectID = (uint)objectIndex,
                    BeginZIndex = beginZIndex,
                    ZIndexStep = zIndexStep
                };
                // outline
                LabelInfo boundIndex = image.ZstackLink.Keys[objectIndex];
                // Every slice from 0 to NumImages−1 adds an Outline, so each region holds
                // NumImages outlines even where the object is absent.
                for (int zIndex = 0; zIndex < image.NumImages; zIndex++)
                {
                    Outline o = new Outline();

                    uint minX = uint.MaxValue, minY = uint.MaxValue;
                    uint maxX = uint.MinValue, maxY = uint.MinValue;
                    int area = 0;
                    // This is a deferred LINQ query, so Count() and each of the two foreach loops
                    // re-run the filter over the object's link list.
                    IEnumerable<LabelInfo> linkObjects = from param in image.ZstackLink[boundIndex]
                                                         where param.Z == zIndex
                                                         select param;

                    // A slice with no blobs of this object is marked by a location of −1 and zero
                    // size and area.
                    if (linkObjects.Count() == 0)
                    {
                        o.LocationBaseX = -1;
                        o.LocationBaseY = -1;
                        o.Width = 0;
                        o.Height = 0;
                        o.Area = 0;

                    }
                    else
                    {
                        // The first pass finds the combined bounding box and area of all of the
                        // object's blobs in this slice. It must finish before the second pass,
                        // because the points are made relative to minX and minY.
                        foreach (LabelInfo linkObject in linkObjects)
                        {
                            uint tminx = image.Feature2D.BlobsMinX[linkObject];
                            if (tminx < minX) { minX = tminx; }
                            uint tminy = image.Feature2D.BlobsMinY[linkObject];
                            if (tminy < minY) { minY = tminy; }

                            uint tmaxx = image.Feature2D.BlobsMaxX[linkObject];
                            if (tmaxx > maxX) { maxX = tmaxx; }
                            uint tmaxy = image.Feature2D.BlobsMaxY[linkObject];
                            if (tmaxy > maxY) { maxY = tmaxy; }

                            area += (int)image.Feature2D.BlobsArea[linkObject];
                        }

                        foreach (LabelInfo linkObject in linkObjects)
                        {
                            List<Point3D> outline = image.Feature2D.BlobsContourPolygon[linkObject];
                            PointInt[] pi = new PointInt[outline.Count];
                            for (int point = 0; point < outline.Count; point++)
                            {
                                // Contour points become offsets from the bounding box's top-left
                                // corner. Example: with minX = 100, a point at X = 105 becomes 5.
                                pi[point] = new PointInt() { X = (int)(outline[point].X - minX), Y = (int)(outline[point].Y - minY) };
                            }
                            o.OutlinePoints.Add(pi);

                            // The holes for each blob are stored at the same index as that blob's
                            // outline in OutlinePoints.
                            List<PointInt[]> holes = new List<PointInt[]>();
                            foreach (List<Point3D> l in image.Feature2D.BlobsInternalContourPolygon[linkObject])
                            {
                                PointInt[] pi2 = new PointInt[l.Count];
                                for (int point = 0; point < l.Count; point++)
                                {
                                    pi2[point] = new PointInt() { X = (int)(l[point].X - minX), Y = (int)(l[point].Y - minY) };
                                }
                                holes.Add(pi2);
                            }
                            o.HolesPoints.Add(holes);
                        }

                        o.LocationBaseX = (int)minX;
                        o.LocationBaseY = (int)minY;
                        // Width and height count both edge pixels. Example: minX = 100 and maxX =
                        // 104 give a width of 5.
                        o.Width = (int)(maxX - minX) + 1;
                        o.Height = (int)(maxY - minY) + 1;
                        o.Area = area;
                    }
                    yRegion.Add(o);
                }

                yObjectRegion.Add(yRegion);
            }

            return yObjectRegion;
        }

        /// <summary>
        /// XAML
        /// </summary>
        private static string GetFigures(List<Point3D> points, uint shiftX, uint shiftY)
        {
            // Null or empty input gives an empty string. Otherwise the first point, shifted by
            // (shiftX, shiftY), starts one closed figure and the remaining points form a stroked
            // polyline. The resulting WPF PathFigureCollection is returned in its string form.
            if (points == null || points.Count == 0) { return ""; }
            Point startp = new Point(points[0].X - shiftX, points[0].Y - shiftY);
            List<Point> pathP = new List<Point>();
            for (int i = 1; i < points.Count; i++)
            {
                pathP.Add(new Point(points[i].X - shiftX, points[i].Y - shiftY));
            }
            List<PathSegment> segmentCollection = new List<PathSegment>();
            segmentCollection.Add(new PolyLineSegment(pathP, true));
            return new PathFigureCollection{new PathFigure(startp,segmentCollection,true)}.ToString();
        }

        #endregion
    }
}
