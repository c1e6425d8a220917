/*
 * Serializes one gate result (well ID, target tree text, feature table name and a list of
 * ObjectsInGate) to GZip-compressed bytes and restores it. GetStream writes a header, then the
 * count and the list items, and compresses the whole buffer. FromSteam decompresses and reads the
 * same fields back in the same order. ToBinary, Save, FromBinary and Load only choose where those
 * bytes come from or go. Reader and writer must stay in step: any new field has to be added to
 * GetStream, to its totalCount sum and to FromSteam at the same position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// ゲート結果Tree
    /// </summary>
    public class GateTree
    {
        /// <summary>構造情報 変更不可 1.0は固定のため</summary>
        public const string Struct_Version = "1.0";

        /// <summary>現行バージョン</summary>
        internal const int Current_Version = 1;
        /// <summary>バージョン1</summary>
        internal const int Version1 = 1;

        /// <summary>構造情報</summary>
        private string structVersion = GateTree.Struct_Version;

        /// <summary>WellID</summary>
        private int wellID;

        /// <summary>ターゲットTree</summary>
        private string targetTree;
        /// <summary>ターゲットTreeの対象テーブル名</summary>
        private string featureTargetTableName;

        /// <summary>ゲートの内一致リスト</summary>
        private List<ObjectsInGate> objectsInGateList = new List<ObjectsInGate>();

        #region Property

        /// <summary>構造情報</summary>
        public string StructVersion { get { return this.structVersion; } set { this.structVersion = value; } }

        /// <summary>WellID</summary>
        public int WellID { get { return this.wellID; } set { this.wellID = value; } }

        /// <summary>ターゲットTree</summary>
        public string TargetTree { get { return this.targetTree; } set { this.targetTree = value; } }

        /// <summary>ターゲットTreeの対象テーブル名</summary>
        public string FeatureTargetTableName { get { return this.featureTargetTableName; } set { this.featureTargetTableName = value; } }

        /// <summary>ゲートの内一致リスト</summary>
        public List<ObjectsInGate> ObjectsInGateList { get { return this.objectsInGateList; } set { this.objectsInGateList = value; } }

        #endregion

        /// <summary>
        /// バイナリデータに変換します。
        /// </summary>
        /// <returns></returns>
        public byte[] ToBinary()
        {
            // GetStream returns the compressed buffer already rewound, and ToArray copies the
            // whole buffer whatever its position.
            var s = this.GetStream();
            var result = s.ToArray();
            s.Close();
            s.Dispose();

            return result;
        }

        /// <summary>
        /// バイナリデータから復元する。
        /// </summary>
        /// <returns></returns>
        public static GateTree FromBinary(byte[] binary)
        {
            // The byte array must hold GZip data as written by GetStream; anything else fails
            // inside FromSteam.
            var s = new MemoryStream(binary);

            // Disposing the GZipStream inside FromSteam also closes this stream, because no
            // leaveOpen flag is passed there.
            var result = FromSteam(s);
            s.Close();

            return result;
        }

        /// <summary>
        /// ファイルから復元する。
        /// </summary>
        /// <returns></returns>
        public static GateTree Load(string path)
        {
            // A missing file is reported before any stream is opened, so no empty handle is left
            // behind.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            var fs = new FileStream(path, FileMode.Open, FileAccess.Read);

            // FromSteam reads the whole file and decompresses it into memory before parsing, so a
            // truncated file fails during decompression or on a short read.
            var result = FromSteam(fs);

            fs.Close();

            return result;
        }

        /// <summary>
        /// ファイルに保存する。
        /// </summary>
        /// <returns></returns>
        public void Save(string path)
        {
            // The stream comes back at position 0, so CopyTo writes the full compressed content.
            var s = this.GetStream();
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                // FileMode.Create replaces an existing file, so nothing from an older, longer file
                // is left at the end.
                s.CopyTo(fs);
            }
            s.Close();
            s.Dispose();
        }

        /// <summary>
        /// ストリームからインスタンスを作成する
        /// </summary>
        /// <param name="inputStrem">作成元データストリーム</param>
        /// <returns>作成したインスタンス</returns>
        private static GateTree FromSteam(Stream inputStrem)
        {
            // Decompressing everything into a seekable MemoryStream first lets the BinaryReader
            // and ObjectsInGate read from one plain stream.
            var stream = new MemoryStream();

            using (var gs = new GZipStream(inputStrem, CompressionMode.Decompress))
            {
                gs.CopyTo(stream);
            }
            // CopyTo leaves the position at the end, so the read must start again from the
            // beginning.
            stream.Seek(0, SeekOrigin.Begin);

            // leaveOpen is true, so closing this reader later does not close the stream it shares
            // with the list reader.
            var r = new BinaryReader(stream, encoding, true);

            // The size and version fields are read only to move past them; neither value is
            // checked.
            r.ReadInt32(); // 総データサイズ
            r.ReadInt32(); // 現行バージョン
            var byteLength = r.ReadInt32();
            var str = encoding.GetString(r.ReadBytes(byteLength));
            // The timestamp is parsed but not kept; a string DateTimeOffset cannot parse throws
            // FormatException and loading stops.
            var dto = DateTimeOffset.Parse(str); // 出力時刻


            // A new instance starts with StructVersion set to "1.0", so a stored length of 0
            // overwrites it with null.
            var instance = new GateTree();

            var sVersionLength = r.ReadInt32();
            // A length of 0 means the writer had null or an empty string; both come back as null.
            instance.StructVersion = sVersionLength == 0 ? null : encoding.GetString(r.ReadBytes(sVersionLength));

            instance.WellID = r.ReadInt32();

            var target = r.ReadInt32();
            instance.TargetTree = target == 0 ? null : encoding.GetString(r.ReadBytes(target));

            var frtTargetName = r.ReadInt32();
            instance.FeatureTargetTableName = frtTargetName == 0 ? null : encoding.GetString(r.ReadBytes(frtTargetName));

            // The list section starts right after the feature table name, so this call must follow
            // the header reads.
            instance.FromStreamOfObjectsInGateList(stream);

            r.Close(); r.Dispose();
            stream.Close(); stream.Dispose();

            return instance;
        }

        /// <summary>
        /// ストリームを取得する
        /// </summary>
        /// <returns>データのストリーム</returns>
        private MemoryStream GetStream()
        {
            var stream = new MemoryStream();
            // leaveOpen is true so the MemoryStream survives w.Close and can be rewound and
            // compressed afterwards.
            var w = new BinaryWriter(stream, encoding, true);

            // The format keeps seven fractional digits and the offset, so DateTimeOffset.Parse in
            // FromSteam can read it back.
            var dto = DateTimeOffset.Now;
            var str = dto.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
            var byt = encoding.GetBytes(str);
            // Null strings become zero-length arrays; only the length 0 is written for them.
            var sVersion_byt = this.structVersion == null ? new byte[] { } : encoding.GetBytes(this.structVersion);
            var targetTreeByte = this.targetTree == null ? new byte[] { } : encoding.GetBytes(this.targetTree);
            var featureTargetByte = this.featureTargetTableName == null ? new byte[] { } : encoding.GetBytes(this.featureTargetTableName);

            //構造が変わった場合はここを優先的に書き足して改造する。
            var totalCount = 4 + 4 + 4 + byt.Length + 4 + sVersion_byt.Length + 4 + 4 + targetTreeByte.Length + 4 + featureTargetByte.Length;

            // totalCount covers the header only, up to the feature table name, not the gate list.
            // Example: a 33-byte timestamp, "1.0" (3 bytes) and both strings null give
            // 4+4+4+33+4+3+4+4+0+4+0 = 64.
            w.Write(BitConverter.GetBytes(totalCount));
            w.Write(BitConverter.GetBytes(GateTree.Current_Version));

            // Each string is a 4-byte length followed by its raw bytes, and FromSteam relies on
            // that to know how many bytes to read.
            w.Write(byt.Length);
            w.Write(byt);

            w.Write(sVersion_byt.Length);
            if (sVersion_byt.Length > 0)
            {
                w.Write(sVersion_byt);
            }

            // BitConverter bytes are written as a raw array with no length prefix, so they take
            // exactly 4 bytes and ReadInt32 consumes them.
            w.Write(BitConverter.GetBytes(this.wellID));

            w.Write(targetTreeByte.Length);
            if (targetTreeByte.Length > 0)
            {
                w.Write(targetTreeByte);
            }

            w.Write(featureTargetByte.Length);
            if (featureTargetByte.Length > 0)
            {
                w.Write(featureTargetByte);
            }

            // The list is written after the header fields, which is the order
            // FromStreamOfObjectsInGateList expects.
            this.SetStreamOfObjectsInGateList(stream);

            // The position has to return to 0, or CopyTo below would read nothing.
            stream.Seek(0, SeekOrigin.Begin);

            w.Close();
            w.Dispose();

            var cs = new MemoryStream();
            // leaveOpen keeps cs open; disposing gs at the end of the using block flushes the last
            // compressed bytes into cs.
            using (var gs = new GZipStream(cs, CompressionLevel.Optimal, true))
            {
                stream.CopyTo(gs);
            }
            // The caller receives cs rewound, ready to copy or convert to an array.
            cs.Seek(0, SeekOrigin.Begin);
            stream.Close();
            stream.Dispose();

            return cs;
        }

        #region ObjectsInGateList binary処理

        /// <summary>
        /// オブジェクトインゲートリストのストリームからリストに変換する。
        /// </summary>
        /// <param name="stream">入力ストリーム</param>
        private void FromStreamOfObjectsInGateList(Stream stream)
        {
            var oInGateReader = new BinaryReader(stream, encoding, true);
            // The item count comes first; a count of 0 or less reads no items and leaves the list
            // empty.
            var objInGateCount = oInGateReader.ReadInt32();
            for (int i = 0; i < objInGateCount; i++)
            {
                // Each ObjectsInGate reads its own fields straight from the stream, continuing
                // where the previous item stopped.
                var objInGate = ObjectsInGate.GetInstanceFromBinary(stream, encoding);

                this.objectsInGateList.Add(objInGate);
            }
            oInGateReader.Dispose();
        }

        /// <summary>
        /// リストをストリームに変換する。
        /// </summary>
        /// <param name="stream">出力ストリーム</param>
        private void SetStreamOfObjectsInGateList(Stream stream)
        {
            var objInGateCountWriter = new BinaryWriter(stream, encoding, true);

            // The count is written before any item, so the reader knows how many ObjectsInGate
            // records follow.
            objInGateCountWriter.Write(BitConverter.GetBytes(this.objectsInGateList.Count));

            // Items write directly to the stream in list order, and that order is how they are
            // restored.
            foreach (var objInGate in this.objectsInGateList)
                objInGate.SetStream(stream, encoding);

            objInGateCountWriter.Flush();
            objInGateCountWriter.Dispose();
        }

        #endregion

        #region private static

        /// <summary>文字コード。</summary>
        private static Encoding encoding = Encoding.UTF8;
        #endregion
    }
}
