/*
 * Converts a set of tracking records for one well and Z-slice range into a gzip-compressed binary
 * record, and back, as a byte array or a file. ToBinary and Save both call GetStream. GetStream
 * writes a header of int32 fields and length-prefixed strings into memory, appends the tracking
 * entries through SetStreamOfTrackingObjectList, then gzips the whole buffer. FromBinary and Load
 * both call FromSteam. FromSteam gunzips into memory and reads the header back in the same order,
 * and FromStreamOfTrackingObjectList then continues from the same stream position. Any change to
 * the field order must be made the same way in both paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// トラッキング情報構造体
    /// </summary>
    public class TrackingObjects
    {

        /// <summary>
        /// 覚書： 新しい要素を追加する場合は後方に追加すること
        /// バージョン情報：バージョン1：初期バージョン
        /// </summary>
        public const string Struct_Version = "1.0";
        /// <summary>
        /// Written as the second int32 of every record, but FromSteam reads past it without
        /// checking it.
        /// </summary>
        internal const int Current_Version = 1;
        internal const int Version1 = 1;
        /// <summary>
        /// UTF-8 is used for every string field and is also passed to each TrackingObject, so both
        /// the write side and the read side share it.
        /// </summary>
        private static Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// トラッキング情報のバージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }
        /// <summary>
        /// ウェル情報ID
        /// </summary>
        public int WellID
        {
            get { return wellID; }
            set { wellID = value; }
        }
        private int wellID = new int();

        /// <summary>
        /// ターゲット情報のツリー情報
        /// </summary>
        public string TargetTree
        {
            get { return targetTree; }
            set { targetTree = value; }
        }
        private string targetTree;
        /// <summary>
        /// ターゲット情報のテーブル名
        /// </summary>
        public string FeatureTargetTableName
        {
            get { return featureTargetTableName; }
            set { featureTargetTableName = value; }
        }
        private string featureTargetTableName;

        /// <summary>
        /// 追跡の始点となるZスライスインデックス
        /// </summary>
        public int BeginZIndex
        {
            get { return beginZIndex; }
            set { beginZIndex = value; }
        }
        /// <summary>
        /// Defaults to Struct_Version, so a new instance writes "1.0" unless it is changed. A null
        /// value is written as length 0 and is read back as null.
        /// </summary>
        private string structVersion = Struct_Version;
        /// <summary>
        /// Begin, end and step all default to 1 and are stored as raw int32 values with no range
        /// check on either side.
        /// </summary>
        private int beginZIndex = 1;
        /// <summary>
        /// 追跡の終点となるZスライスインデックス
        /// </summary>
        public int EndZIndex
        {
            get { return endZIndex; }
            set { endZIndex = value; }
        }
        private int endZIndex = 1;
        
        /// <summary>
        /// 追跡対象のZスライス間隔
        /// </summary>
        public int ZIndexStep
        {
            get { return zIndexStep; }
            set { zIndexStep = value; }
        }
        private int zIndexStep = 1;
        /// <summary>
        /// トラッキング情報のバイナリデータを
        /// 格納するためにハッシュテーブル
        /// </summary>

        public Dictionary<long, TrackingObject> TrackingObjectDic
        {
            get { return trackingObjectDic; }
            set { trackingObjectDic = value; }
        }
        /// <summary>
        /// Keyed by TrackID. Reading adds entries with Add, so data that repeats a TrackID makes
        /// loading throw.
        /// </summary>
        private Dictionary<long, TrackingObject> trackingObjectDic = new Dictionary<long, TrackingObject>();

        /// <summary>
        /// バイナリデータからトラッキング情報を取得する。
        /// </summary>
        /// <param name="binary">バイナリデータ</param>
        /// <returns>トラッキング情報</returns>
        public static TrackingObjects FromBinary(byte[] binary)
        {

            // The array must hold the gzip output of ToBinary or Save, because FromSteam
            // decompresses it.
            MemoryStream decompressStream = new MemoryStream(binary);

            TrackingObjects resultTracking = FromSteam(decompressStream);
            
            decompressStream.Close();
            return resultTracking;
        }

        /// <summary>
        /// トラッキング情報のバイナリデータを取得する。
        /// </summary>
        /// <returns></returns>
        public byte[] ToBinary()
        {
            MemoryStream resultStream = GetStream();
            // ToArray copies the whole buffer whatever the current position is.
            byte[] resultBytes = resultStream.ToArray();
            resultStream.Close();
            resultStream.Dispose();
            return resultBytes;
        }

        /// <summary>
        /// ファイル保存されたトラッキング情報を読み込む。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static TrackingObjects Load(string path)
        {
            // A missing path fails here with FileNotFoundException before any stream is opened.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            FileStream inputStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            TrackingObjects resultTrakking = FromSteam(inputStream);
            inputStream.Close();
            return resultTrakking;
        }

        /// <summary>
        /// ファイル保存する。
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            MemoryStream compressStream = GetStream();

            // FileMode.Create truncates an existing file, so the new record replaces it entirely.
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                // Copies from the start because GetStream returns the compressed stream rewound to
                // position 0.
                compressStream.CopyTo(fileStream);
            }
            compressStream.Close();
            compressStream.Dispose();
        }
        /// <summary>
        /// ストリームから取得
        /// </summary>
        /// <param name="inputStrem"></param>
        private static TrackingObjects FromSteam(Stream inputStrem)
        {
            // The whole payload is decompressed into memory first, so the header reader and the
            // list reader can share one seekable stream.
            MemoryStream rawStream = new MemoryStream();
            using (GZipStream decompress = new GZipStream(inputStrem, CompressionMode.Decompress))
            {
                decompress.CopyTo(rawStream);
            }
            // CopyTo leaves the position at the end, so reading must restart from 0.
            rawStream.Seek(0, SeekOrigin.Begin);

            // leaveOpen true keeps rawStream usable for the list reader after this reader is
            // disposed.
            BinaryReader reader = new BinaryReader(rawStream, encoding, true);
            reader.ReadInt32();//レコードの長さを飛ばす
            reader.ReadInt32();//現行バージョン情報を飛ばす


            // The creation timestamp must be consumed to reach the fields after it.
            // DateTimeOffset.Parse throws if the stored text is not a valid date.
            int createAtLength = reader.ReadInt32();
            string createAt = encoding.GetString(reader.ReadBytes(createAtLength));
            DateTimeOffset createAtDate = DateTimeOffset.Parse(createAt);


            TrackingObjects resultTrackingObjects = new TrackingObjects();

            // A zero length maps to null, so an empty string saved by GetStream comes back as
            // null.
            int structVersionLength = reader.ReadInt32();
            resultTrackingObjects.StructVersion 
                = (structVersionLength == 0)? null: encoding.GetString(reader.ReadBytes(structVersionLength));

            // These four int32 fields follow the struct version in exactly the order GetStream
            // writes them.
            resultTrackingObjects.WellID = reader.ReadInt32();
            resultTrackingObjects.BeginZIndex = reader.ReadInt32();
            resultTrackingObjects.EndZIndex = reader.ReadInt32();
            resultTrackingObjects.ZIndexStep = reader.ReadInt32();



            int targetTreeLength = reader.ReadInt32();
            resultTrackingObjects.TargetTree 
                = (targetTreeLength == 0) ? null : encoding.GetString(reader.ReadBytes(targetTreeLength));


            int featureTargetTableNameLength = reader.ReadInt32();
            resultTrackingObjects.FeatureTargetTableName = (featureTargetTableNameLength== 0)?
                null : encoding.GetString(reader.ReadBytes(featureTargetTableNameLength));

            // Continues reading rawStream from where the header reader stopped, just after the
            // table name bytes.
            resultTrackingObjects.FromStreamOfTrackingObjectList(rawStream);

            reader.Close();
            reader.Dispose();

            rawStream.Close();
            rawStream.Dispose();

            return resultTrackingObjects;
        }
        /// <summary>
        /// ストリームを取得
        /// </summary>
        /// <returns></returns>
        private MemoryStream GetStream()
        {
            MemoryStream rawStream = new MemoryStream();
            // leaveOpen true lets this writer be disposed before rawStream is compressed.
            BinaryWriter binaryWriter = new BinaryWriter(rawStream, encoding, true);


            // The format gives seven fractional-second digits plus the UTC offset, 33 characters
            // in all, which FromSteam parses back.
            string createDate = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
            byte[] byte_createDate = encoding.GetBytes((createDate));

            // Null strings become empty arrays, so each field can still be written as a length of
            // 0 with no bytes after it.
            byte[] byte_structVersion 
                = (structVersion == null)? new byte[0]:encoding.GetBytes(structVersion);

            byte[] byte_targetTree = (targetTree == null) ? new byte[0]: encoding.GetBytes(targetTree);
            // The record length computed next is 40 bytes plus the four string byte counts. The 40
            // bytes are the ten int32 header fields: record length, version, four string lengths,
            // well ID and three Z values. For example, a 33-byte timestamp, the 3-byte "1.0" and
            // two null names give 76. The track list is not included.
            byte[] byte_featureTargetTableName =
                (featureTargetTableName == null) ? new byte[0]: encoding.GetBytes(featureTargetTableName);

            // 可変長のデータ長
            int vLen = 40
                       + byte_createDate.Length
                       + byte_structVersion.Length
                       + byte_targetTree.Length
                       + byte_featureTargetTableName.Length;


            // レコード長
            binaryWriter.Write(BitConverter.GetBytes(vLen));//4バイト
            // 現行バージョン
            binaryWriter.Write(BitConverter.GetBytes(Current_Version));//4バイト
                                                                       // ファイルの作成時刻
            binaryWriter.Write((byte_createDate.Length));//4バイト
            // Byte arrays are written raw with no prefix, which is why each one is preceded by its
            // own int32 length.
            binaryWriter.Write(byte_createDate);//バイト配列
            binaryWriter.Write((byte_structVersion.Length));//4バイト
            // An empty array is skipped, which matches the reader, since it reads no bytes when
            // the length is 0.
            if(byte_structVersion.Length != 0)
            {
                binaryWriter.Write(byte_structVersion);
            }
 

            // Each field is written as its four bytes, in the order FromSteam reads them.
            binaryWriter.Write(BitConverter.GetBytes(wellID));//4バイト
            binaryWriter.Write(BitConverter.GetBytes(beginZIndex));//4バイト
            binaryWriter.Write(BitConverter.GetBytes(endZIndex));//4バイト
            binaryWriter.Write(BitConverter.GetBytes(zIndexStep));//4バイト


            binaryWriter.Write((byte_targetTree.Length));//4バイト

            if (byte_targetTree.Length != 0)
            {
                binaryWriter.Write(byte_targetTree);
            }
            binaryWriter.Write((byte_featureTargetTableName.Length));//4バイト
            if (byte_featureTargetTableName.Length != 0)
            {
                binaryWriter.Write(byte_featureTargetTableName);
            }
            // The track list is appended after the header on the same stream.
            SetStreamOfTrackingObjectList(rawStream);

            // Rewind so the whole raw record is copied into the compressor, not just the empty
            // tail.
            rawStream.Seek(0, SeekOrigin.Begin);

            binaryWriter.Close();
            binaryWriter.Dispose();

            MemoryStream compressStream = new MemoryStream();
            // leaveOpen true keeps compressStream alive. Disposing the GZipStream at the end of
            // the block flushes the final gzip data, so the result is only complete after this
            // block.
            using (GZipStream compress = new GZipStream(compressStream, CompressionLevel.Optimal, true))
            {
                rawStream.CopyTo(compress);
            }

            compressStream.Seek(0, SeekOrigin.Begin);

            rawStream.Close();
            rawStream.Dispose();

            // The caller owns the returned stream and must dispose it.
            return compressStream;
        }

        /// <summary>
        /// ストリームからTrackingObjectListを取得する
        /// </summary>
        /// <param name="stream"></param>
        private void FromStreamOfTrackingObjectList(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream, encoding, true);

            // This is the count written by SetStreamOfTrackingObjectList. A count of 0 leaves the
            // dictionary empty.
            int dictCount = binaryReader.ReadInt32();

            for (int i = 0; i < dictCount; i++)
            {
                // Each TrackingObject reads its own bytes from the shared stream and advances it,
                // so entries must be read in the order they were written.
                TrackingObject trackObject = TrackingObject.GetInstanceFromBinary(stream, encoding);
                trackingObjectDic.Add(trackObject.TrackID, trackObject);
            }
            binaryReader.Dispose();
        }
        /// <summary>
        /// ストリームにTrackingObjectListをセットする 
        /// </summary>
        /// <param name="stream"></param>
        private void SetStreamOfTrackingObjectList(Stream stream)
        {
            BinaryWriter binaryWriter = new BinaryWriter(stream, encoding, true);
            // The entry count comes before the entries so the reader knows how many to read.
            binaryWriter.Write(BitConverter.GetBytes(trackingObjectDic.Count));

            foreach(TrackingObject trackingObject in trackingObjectDic.Values)
            {
                // Entries are written in the dictionary's Values order. Keys are not written
                // separately, because the reader rebuilds them from TrackID.
                trackingObject.SetStream(stream, encoding);
            }

            binaryWriter.Flush();

            binaryWriter.Dispose();


        }
    }
}
