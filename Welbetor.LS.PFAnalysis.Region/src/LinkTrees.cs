/*
 * Holds the link trees of one well together with their node definitions, and saves and loads them
 * as a GZip-compressed binary. GetStream writes a header (length, format version, timestamp,
 * structure version, well ID), then TreeInfo, the node-info table and the tree table. FromSteam
 * reads the same fields back in the same order, then ReCreateLinkTreeDatas rebuilds the lookup
 * dictionaries, which are never stored. Those dictionaries map link names, source objects, unique
 * IDs, track IDs and per-node object IDs to node infos and trees. The pointer methods use
 * RegionImageCreator to paint the chosen nodes' regions into caller-owned label or mask buffers. A
 * 16-bit variant also dilates and erodes the labels and can clear pixels where two labels touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// リンク木の木情報。各オブジェクトと対応。
    /// </summary>
    public class LinkTrees
    {
        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion = Struct_Version;

        /// <summary>
        /// ノード情報
        /// </summary>
        private Dictionary<int, LinkNodeInfo> linkNodeInfoOfInfoKey = new Dictionary<int, LinkNodeInfo>();

        /// <summary>
        /// リンク木ID辞書
        /// </summary>
        private Dictionary<int, LinkTree> treeIDDic = new Dictionary<int, LinkTree>();

        /// <summary>
        /// USRID指定のリンク木辞書
        /// </summary>
        private Dictionary<long, LinkTree> treeUIDDic = new Dictionary<long, LinkTree>();

        /// <summary>
        /// 追跡IDのリンク木辞書
        /// </summary>
        private Dictionary<long, LinkTree> treeTrackIDDic = new Dictionary<long, LinkTree>();

        /// <summary>
        /// オブジェクトのノード情報
        /// </summary>
        private Dictionary<string, List<LinkNodeInfo>> linkNodeInfoOfObject = new Dictionary<string, List<LinkNodeInfo>>();

        /// <summary>
        /// リンクのノード情報
        /// </summary>
        private Dictionary<string, LinkNodeInfo> linkNodeInfoOfLink = new Dictionary<string, LinkNodeInfo>();

        /// <summary>
        /// ノードからリンク木IDの辞書
        /// </summary>
        private Dictionary<string, Dictionary<int, LinkTree>> treeFromNodeIDDic = new Dictionary<string, Dictionary<int, LinkTree>>();

        /// <summary>
        /// ノードからリンク木UIDの辞書
        /// </summary>
        private Dictionary<string, Dictionary<long, LinkTree>> treeFromNodeUIDDic = new Dictionary<string, Dictionary<long, LinkTree>>();
        /// <summary>
        /// Stored as a length-prefixed UTF-8 string; both null and an empty string are written with
        /// length 0, and a length of 0 is read back as null.
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }
        /// <summary>
        /// 井戸番号
        /// </summary>
        private int wellID;
        public int WellID { get { return wellID; } set { wellID = value; } }

        /// <summary>
        /// リンク木情報
        /// </summary>
        private TreeInfo treeInfo;
        public TreeInfo TreeInfo { get { return treeInfo; } set { treeInfo = value; } }

        /// <summary>
        /// ノード情報
        /// </summary>
        public Dictionary<int, LinkNodeInfo> LinkNodeInfoOfInfoKey { get { return linkNodeInfoOfInfoKey; } set { linkNodeInfoOfInfoKey = value; } }

        /// <summary>
        /// リンク木ID辞書
        /// </summary>
        public Dictionary<int, LinkTree> TreeIDDic { get { return treeIDDic; } set { treeIDDic = value; } }

        /// <summary>
        /// USRID指定のリンク木辞書
        /// </summary>
        public Dictionary<long, LinkTree> TreeUIDDic { get { return treeUIDDic; } set { treeUIDDic = value; } }

        /// <summary>
        /// 追跡IDのリンク木辞書
        /// </summary>
        public Dictionary<long, LinkTree> TreeTrackIDDic { get { return treeTrackIDDic; } set { treeTrackIDDic = value; } }

        /// <summary>
        /// オブジェクトのノード情報
        /// </summary>
        public Dictionary<string, List<LinkNodeInfo>> LinkNodeInfoOfObject { get { return linkNodeInfoOfObject; } set { linkNodeInfoOfObject = value; } }

        /// <summary>
        /// リンクのノード情報
        /// </summary>
        public Dictionary<string, LinkNodeInfo> LinkNodeInfoOfLink { get { return linkNodeInfoOfLink; } set { linkNodeInfoOfLink = value; } }

        /// <summary>
        /// ノードからリンク木IDの辞書
        /// </summary>
        public Dictionary<string, Dictionary<int, LinkTree>> TreeFromNodeIDDic { get { return treeFromNodeIDDic; } set { treeFromNodeIDDic = value; } }

        /// <summary>
        /// ノードからリンク木UIDの辞書
        /// </summary>
        public Dictionary<string, Dictionary<long, LinkTree>> TreeFromNodeUIDDic { get { return treeFromNodeUIDDic; } set { treeFromNodeUIDDic = value; } }
        /// <summary>
        /// The single encoding used for every string read and written here and passed down to
        /// TreeInfo, LinkNodeInfo and LinkTree, so the writer and reader always agree.
        /// </summary>
        private static Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// 現在のバージョン
        /// </summary>
        internal const int Current_Version = 2;
        internal const int Version1 = 1;
        internal const int Version2 = 2;
        /// <summary>
        /// 構造バージョン
        /// </summary>
        public const string Struct_Version = "1.0";
        /// <summary>
        /// Returns the first node info whose NodePath is empty, which marks the root; returns null
        /// when the table is null, empty or has no such entry.
        /// </summary>
        public LinkNodeInfo GetRootNodeInfo()
        {
            LinkNodeInfo nodeInfo = null;
            if (linkNodeInfoOfInfoKey != null)
            {
                foreach (KeyValuePair<int, LinkNodeInfo> pair in linkNodeInfoOfInfoKey)
                {
                    // An empty path means no child steps from the tree's root node, as
                    // RootNode.SetNodePath assigns to the root.
                    if (pair.Value.NodePath.Count == 0)//0:root
                    {
                        nodeInfo = pair.Value;
                        break;
                    }
                }
            }

            return nodeInfo;
        }
        /// <summary>
        /// Null when no root node info exists; otherwise the root's LinkName.
        /// </summary>
        public string GetRootNodeName()
        {
            var rootInfo = GetRootNodeInfo();
            if (rootInfo == null)
            {
                return null;
            }
            else
            {
                return rootInfo.LinkName;
            }
        }
        /// <summary>
        /// バイナリーからインスタンスを構築します。
        /// </summary>
        /// <param name="binary">リンク木を作成するバイナリー</param>
        /// <returns>インスタンス生成したリンク木</returns>
        public static LinkTrees FromBinary(byte[] binary)
        {
            // The whole compressed buffer is read from position 0; the result is fully built
            // before the stream is closed.
            var stream = new MemoryStream(binary);
            var info = FromSteam(stream);
            stream.Close();

            return info;
        }

        /// <summary>
        /// バイナリー化します。
        /// </summary>
        /// <returns>バイナリー化したもの</returns>
        public byte[] ToBinary()
        {
            // GetStream returns the GZip output already rewound to position 0.
            MemoryStream stream = GetStream();

            // ToArray copies the whole buffer whatever the position, so the rewind does not matter
            // here.
            byte[] binary = stream.ToArray();

            stream.Close();
            stream.Dispose();

            return binary;
        }
        /// <summary>
        /// パスからバイナリーを作成します。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>作成したリンク木</returns>
        public static LinkTrees Load(string path)
        {
            // Checked first so a missing file raises FileNotFoundException (with no message)
            // before any stream is opened.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }
            // Read-only access; FromSteam decompresses the whole file into memory before parsing.
            FileStream inputStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            var info = FromSteam(inputStream);
            inputStream.Close();

            return info;
        }
        /// <summary>
        /// ファイルに保存
        /// </summary>
        /// <param name="path">パス</param>
        public void Save(string path)
        {
            // The compressed data is fully built in memory first, so the file is created only
            // after serialization has succeeded.
            var tempStream = GetStream();

            // FileMode.Create overwrites any existing file; CopyTo starts at position 0 because
            // GetStream rewound its output.
            using (FileStream fileStrem = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                tempStream.CopyTo(fileStrem);
            }
            tempStream.Close();
            tempStream.Dispose();
        }
        /// <summary>
        /// ストリームからリンク木を作成する
        /// </summary>
        /// <param name="inputStrem">入力ストリーム</param>
        /// <returns>リンク木</returns>
        private static LinkTrees FromSteam(Stream inputStrem)
        {
            // The whole payload is decompressed into memory so the nested readers can share one
            // seekable stream and advance its position in order.
            MemoryStream stream = new MemoryStream();
            // Disposing the GZipStream also closes the input stream, since leaveOpen is not set.
            using (var gzStream = new System.IO.Compression.GZipStream(inputStrem, System.IO.Compression.CompressionMode.Decompress))
            {
                gzStream.CopyTo(stream);
            }
            // Rewinds to the first decompressed byte before parsing begins.
            stream.Seek(0, SeekOrigin.Begin);

            // leaveOpen is true so that disposing this reader does not close the memory stream
            // that the nested readers still use.
            BinaryReader br = new BinaryReader(stream, encoding, true);
            // The total length written by GetStream is read only to step past it.
            br.ReadInt32();//length
            // The file's format version; it is needed later when the trees are read.
            int version = br.ReadInt32();
            int length1 = br.ReadInt32();
            // The save timestamp is parsed and then discarded; a malformed timestamp makes
            // DateTimeOffset.Parse throw, which stops the load.
            DateTimeOffset.Parse(encoding.GetString(br.ReadBytes(length1)));//property version

            var info = new LinkTrees();

            int length2 = br.ReadInt32();
            // A length of 0 means the structure version was null (or empty) when saved.
            info.StructVersion = length2 == 0 ? null : encoding.GetString(br.ReadBytes(length2));
            info.WellID = br.ReadInt32();
            // The order below must match GetStream: TreeInfo, then the node-info table, then the
            // tree table.
            info.treeInfo = TreeInfo.GetInstanceFromBinary(stream, encoding);
            info.FromStreamOfLinkNodeInfoList(stream);
            // The file version selects how each LinkTree body is read.
            info.FromStreamOfTreeDic(stream, version);
            // Must run last, because it rebuilds the lookup dictionaries from the node infos and
            // trees loaded just above.
            info.ReCreateLinkTreeDatas();

            br.Close();
            br.Dispose();
            stream.Close();
            stream.Dispose();

            return info;
        }

        /// <summary>
        /// ストリームを取得
        /// </summary>
        /// <returns>ストリーム</returns>
        private MemoryStream GetStream()
        {
            // The uncompressed payload is written here first and then compressed into a second
            // stream.
            var tempStream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(tempStream, encoding, true);

            // The timestamp is written with seven fractional digits and the UTC offset; FromSteam
            // parses it back with DateTimeOffset.Parse.
            var proVersion = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
            var proVersionBytes = encoding.GetBytes(proVersion);
            // A null structure version becomes an empty byte array, so only a length of 0 is
            // written for it.
            var structVersionBytes = structVersion == null ? new byte[0] : encoding.GetBytes(structVersion);

            // The 20 bytes are the five Int32 header fields (this length, the version, two string
            // lengths and the well ID) plus both strings, so it covers the header only. Example: a
            // 33-byte timestamp and "1.0" give 20+33+3 = 56.
            var length = 20 + proVersionBytes.Length + structVersionBytes.Length;

            bw.Write(BitConverter.GetBytes(length));
            bw.Write(BitConverter.GetBytes(Current_Version));

            bw.Write(proVersionBytes.Length);
            bw.Write(proVersionBytes);

            bw.Write(structVersionBytes.Length);
            // The string bytes are skipped when empty, which matches the reader's zero-length
            // check.
            if (structVersionBytes.Length != 0)
            {
                bw.Write(structVersionBytes);
            }

            //井戸番号
            bw.Write(BitConverter.GetBytes(wellID));
            //リンク木情報
            treeInfo.SetStream(tempStream, encoding);

            //ノード
            SetStreamOfLinkNodeInfoList(tempStream);

            // The tree table comes last; each entry is an Int32 key followed by the tree body.
            SetStreamOfTreeDic(tempStream);

            // Rewinds the uncompressed payload before copying it into the compressor; the writer
            // was opened with leaveOpen true, so closing it does not close tempStream.
            tempStream.Seek(0, SeekOrigin.Begin);
            bw.Close();
            bw.Dispose();

            var outputStream = new MemoryStream();
            // leaveOpen true keeps outputStream alive after the GZip stream is disposed. Disposing
            // it at the end of the using block writes the final compressed bytes, so the Seek must
            // come after the block.
            using (var gzStream = new System.IO.Compression.GZipStream(outputStream, System.IO.Compression.CompressionLevel.Optimal,true))
            {
                tempStream.CopyTo(gzStream);
            }
            outputStream.Seek(0, SeekOrigin.Begin);

            tempStream.Close();
            tempStream.Dispose();

            return outputStream;
        }

        /// <summary>
        /// ストリームからノード一覧読み込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        private void FromStreamOfLinkNodeInfoList(Stream stream)
        {
            // Each entry is an Int32 key followed by a LinkNodeInfo body read from the same
            // stream, so the reads must stay in this exact order.
            BinaryReader br = new BinaryReader(stream, encoding, true);
            var count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var key = br.ReadInt32();
                LinkNodeInfo info = LinkNodeInfo.GetInstanceFromBinary(stream, encoding);
                // Add throws on a duplicate key in the data.
                linkNodeInfoOfInfoKey.Add(key, info);
            }
            br.Dispose();
        }

        /// <summary>
        /// ストリームにノード一覧を設定
        /// </summary>
        /// <param name="stream">ストリーム</param>
        private void SetStreamOfLinkNodeInfoList(Stream stream)
        {
            BinaryWriter bw = new BinaryWriter(stream, encoding, true);
            // Count first, then key and body pairs, which is the layout
            // FromStreamOfLinkNodeInfoList reads.
            bw.Write(BitConverter.GetBytes(linkNodeInfoOfInfoKey.Count));
            foreach (KeyValuePair<int, LinkNodeInfo> pair in linkNodeInfoOfInfoKey)
            {
                bw.Write(BitConverter.GetBytes(pair.Key));
                pair.Value.SetStream(stream, encoding);
            }
            bw.Flush();
            bw.Dispose();
        }

        /// <summary>
        /// ストリームからリンク木読み込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="version">バージョン</param>
        private void FromStreamOfTreeDic(Stream stream, int version)
        {
            // Same layout as the node table, but each tree body is read according to the file
            // version.
            BinaryReader br = new BinaryReader(stream, encoding, true);
            var count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var key = br.ReadInt32();
                LinkTree tree = LinkTree.GetInstanceFromBinary(stream, encoding, version);
                // Fills only the ID dictionary; the unique-ID and track-ID dictionaries are
                // rebuilt later in ReCreateLinkTreeDatas.
                treeIDDic.Add(key, tree);
            }
            br.Dispose();
        }

        /// <summary>
        /// ストリームにリンク木を設定
        /// </summary>
        /// <param name="stream">ストリーム</param>
        private void SetStreamOfTreeDic(Stream stream)
        {
            BinaryWriter bw = new BinaryWriter(stream, encoding, true);
            bw.Write(BitConverter.GetBytes(treeIDDic.Count));
            foreach (KeyValuePair<int, LinkTree> pair in treeIDDic)
            {
                bw.Write(BitConverter.GetBytes(pair.Key));
                pair.Value.SetStream(stream, encoding);
            }
            bw.Flush();
            bw.Dispose();
        }

        /// <summary>
        /// リンク木データを再生
        /// </summary>
        private void ReCreateLinkTreeDatas()
        {
            // The root node info is also registered under the tree name, both as a link and as an
            // object.
            LinkNodeInfo linkNodeInfo = GetRootNodeInfo();

            LinkNodeInfoOfLink.Add(treeInfo.Name, linkNodeInfo);
            LinkNodeInfoOfObject.Add(treeInfo.Name, new List<LinkNodeInfo>() { linkNodeInfo });

            // For each node info, this indexes it by link name and source object and builds its
            // object-ID and unique-ID reverse lookups.
            foreach (LinkNodeInfo info in LinkNodeInfoOfInfoKey.Values)
            {
                ReCreateNodeInfoDic(info);
                ReCreateReverseLookupIDDic(info);
            }
            // Every tree is indexed by UniqueID. Add throws if two trees share a UniqueID.
            foreach (LinkTree tree in TreeIDDic.Values)
            {
                treeUIDDic.Add(tree.UniqueID, tree);
                // Trees with TrackID -1 or below are left out of the track index, and two tracked
                // trees with the same TrackID make Add throw.
                if (tree.TrackID > -1)
                {
                    treeTrackIDDic.Add(tree.TrackID, tree);
                }
            }
        }

        /// <summary>
        /// ノードの辞書を再生
        /// </summary>
        /// <param name="info">リンク木ノード情報</param>
        private void ReCreateNodeInfoDic(LinkNodeInfo info)
        {
            // Each link name may appear only once, because Add throws on duplicates; several node
            // infos may share one source object, so they are grouped in a list.
            LinkNodeInfoOfLink.Add(info.LinkName, info);
            if (!LinkNodeInfoOfObject.ContainsKey(info.SourceObject))
            {
                LinkNodeInfoOfObject.Add(info.SourceObject, new List<LinkNodeInfo>());
            }
            LinkNodeInfoOfObject[info.SourceObject].Add(info);
        }
        /// <summary>
        /// リンク木の逆参照IDの辞書を再生
        /// </summary>
        /// <param name="info">リンク木ノード情報</param>
        private void ReCreateReverseLookupIDDic(LinkNodeInfo info)
        {
            // These map each object ID and each unique ID held at this node position, in any tree,
            // to the tree that holds it.
            var dicID = new Dictionary<int, LinkTree>();
            var dicUID = new Dictionary<long, LinkTree>();
            var path = info.NodePath;

            foreach (LinkTree tree in TreeIDDic.Values)
            {
                // The same path is followed in each tree to find the node that corresponds to this
                // node info.
                var node = tree.GetNode(path);
                // ObjectIndices and UniqueIndices are read in parallel by index. An ID that turns
                // up twice at this position, in one tree or across trees, makes Add throw.
                for (int i = 0; i < node.ObjectIndices.Count; i++)
                {
                    dicID.Add(node.ObjectIndices[i], tree);
                    dicUID.Add(node.UniqueIndices[i], tree);
                }
            }
            // Keyed by link name, so a lookup needs the node's LinkName and then an object ID or
            // unique ID.
            TreeFromNodeIDDic.Add(info.LinkName, dicID);
            TreeFromNodeUIDDic.Add(info.LinkName, dicUID);
        }

        /// <summary>
        /// リンク木ラベル画像をポインタへ出力
        /// </summary>
        /// <param name="targetInfoList">ノード情報一覧</param>
        /// <param name="image">出力ポインタ</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="stride">出力ポインタのバイト幅</param>
        /// <param name="regionsList">現像結果一覧</param>
        /// <param name="isDeleteBoudary">境界線を削除するかどうか。減算してオーバーフローしたところを処理するので負の数を許容できるint型がよい</param>
        /// <param name="dilateSize">オブジェクト範囲を伸ばしてノード範囲からはみ出させる大きさ。境界線削除と併用する</param>
        /// <param name="z">Z位置</param>
        /// <param name="strokeThickness">線幅</param>
        /// <param name="isFill">塗りつぶすかどうか</param>
        public static void ToLabelImagePointer(IEnumerable<Tuple<LinkTrees, LinkNodeInfo>> targetInfoList, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, bool isDeleteBoudary = true, int dilateSize = 5, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            // Paints the regions of each (trees, node) pair into the caller's buffer, which is
            // treated as a label image because ToBinaryPointer allocates 4 bytes per pixel for it.
            RegionImageCreator.LinkTreesToLabelImagePointer(targetInfoList, image, width, height, stride, regionsList, z, strokeThickness, isFill);

            // Boundary removal runs after painting and passes -1 both to the boundary pass and to
            // the dilation of size dilateSize.
            if (isDeleteBoudary)
            {
                RegionImageCreator.WriteRegionBoundary(image, width, height, stride, -1);
                RegionImageCreator.DilateTargetNo(image, dilateSize, width, height, stride, -1);
            }
        }
        /// <summary>
        /// リンク木バイナリ画像をポインタへ出力
        /// </summary>
        /// <param name="targetInfoList">ノード情報一覧</param>
        /// <param name="image">出力ポインタ</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="stride">出力ポインタのバイト幅</param>
        /// <param name="regionsList">現像結果一覧</param>
        /// <param name="isDeleteBoudary">境界線を削除するかどうか。減算してオーバーフローしたところを処理するので負の数を許容できるint型がよい</param>
        /// <param name="dilateSize">オブジェクト範囲を伸ばしてノード範囲からはみ出させる大きさ。境界線削除と併用する</param>
        /// <param name="maskingVal">マスキング値。OpenCV向けに255はマスクと認識しない事から、マスキングで255とそれ以外を選ぶ想定で、マスキング値を指定できるようにした</param>
        /// <param name="strokeThickness">線幅</param>
        /// <param name="isFill">塗りつぶすかどうか</param>
        /// <param name="isPaintLinkOrderFromChildToParent">リンク木の奥から上にペイントするかどうか</param>
        public static void ToBinaryPointer(List<Tuple<LinkTrees, LinkNodeInfo, byte>> targetInfoList, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, int z = 1, bool isDeleteBoudary = true, int dilateSize = 5, byte maskingVal = 254, int strokeThickness = 1, bool isFill = true, bool isPaintLinkOrderFromChildToParent = true)
        {
            IntPtr ptrLabel = IntPtr.Zero;
            int labelStride = 0;
            // A label image is built only when boundaries are to be removed; otherwise ptrLabel
            // stays IntPtr.Zero and labelStride stays 0 when passed on.
            if (isDeleteBoudary == true)
            {
                //境界選択はラベル画像が必要
                labelStride = width * 4;
                // One 4-byte label per pixel in unmanaged memory, released again at the end of
                // this method.
                ptrLabel = Marshal.AllocHGlobal(height * labelStride);
                // The mask byte is dropped for the label pass. The argument order differs from
                // this method's own signature (isDeleteBoudary and dilateSize come before z
                // there).
                ToLabelImagePointer(targetInfoList.Select(node => new Tuple<LinkTrees, LinkNodeInfo>(node.Item1, node.Item2)), ptrLabel, width, height, labelStride, regionsList, isDeleteBoudary, dilateSize, z, strokeThickness, isFill);
            }
            // Writes the mask into image, using the label buffer when one was built.
            RegionImageCreator.LinkTreesToBinaryPointer(targetInfoList, image, width, height, stride, regionsList, ptrLabel, labelStride, maskingVal, z, strokeThickness, isFill,isPaintLinkOrderFromChildToParent);
            // Frees only what was allocated above.
            if (ptrLabel != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptrLabel);
            }
        }

        /// <summary>
        /// リンク木ラベル画像をポインタへ出力
        /// </summary>
        /// <param name="targetNode">ノード一覧</param>
        /// <param name="isDeleteBoudary">境界線を削除するかどうか。減算してオーバーフローしたところを処理するので負の数を許容できるint型がよい</param>
        /// <param name="dilateSize">オブジェクト範囲を伸ばしてノード範囲からはみ出させる大きさ。境界線削除と併用する</param>
        /// <param name="z">Z位置</param>
        /// <param name="strokeThickness">線幅</param>
        /// <param name="isFill">塗りつぶすかどうか</param>
        public void ToLabelImagePointer(IEnumerable<LinkNodeInfo> targetNode, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, bool isDeleteBoudary = true, int dilateSize = 5, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            // Pairs each node with this instance so the static overload can be reused.
            var list = new List<Tuple<LinkTrees, LinkNodeInfo>>();
            foreach (var node in targetNode)
            {
                list.Add(new Tuple<LinkTrees, LinkNodeInfo>(this, node));
            }
            ToLabelImagePointer(list, image, width, height, stride, regionsList, isDeleteBoudary, dilateSize, z, strokeThickness, isFill);
        }
        /// <summary>
        /// リンク木ラベル画像を16ビットのポインタへ出力（学習用ラベル画像）
        /// The labels are painted on a 32-bit buffer as in the overload above, worked on there and written as ushort.
        /// </summary>
        /// <param name="targetNode">ノード一覧</param>
        /// <param name="image">出力ポインタ（16ビット）</param>
        /// <param name="stride">出力ポインタのバイト幅</param>
        /// <param name="isPaintLink">true: a region takes the label of its node in the link tree; false: each node's own regions take their own object ID + 1</param>
        /// <param name="morphCount">size of the square morphology window (morphCount x morphCount)</param>
        /// <param name="dilationCount">dilations into the background; a background pixel takes a label only when one label alone lies in its window, so objects do not merge</param>
        /// <param name="erosionCount">erosions after the dilations (a labelled pixel with background in its window becomes background)</param>
        /// <param name="ignoreTouchingRegion">clears the pixels where two labels touch, so touching objects stay apart</param>
        public unsafe void ToLabelImagePointer(IEnumerable<LinkNodeInfo> targetNode, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, bool isPaintLink, int morphCount, int dilationCount, int erosionCount, bool ignoreTouchingRegion, int z = 1)
        {
            // Labels are worked on as one int per pixel in a managed array, 4 bytes per pixel with
            // no row padding.
            int labelStride = width * 4;
            var label = new int[width * height];
            // The array is pinned only while the painting code writes to it through a pointer.
            fixed (int* labelPointer = label)
            {
                // With isPaintLink, every node's regions go through the same link-tree painter as
                // the other overloads.
                if (isPaintLink)
                {
                    RegionImageCreator.LinkTreesToLabelImagePointer(targetNode.Select(node => new Tuple<LinkTrees, LinkNodeInfo>(this, node)), (IntPtr)labelPointer, width, height, labelStride, regionsList, z);
                }
                else
                {
                    foreach (var node in targetNode)
                    {
                        // SingleOrDefault throws if more than one region set has the same
                        // ObjectName; if none match it gives null, and that node is skipped.
                        var targetRegions = regionsList.SingleOrDefault(item => item.ObjectName == node.SourceObject);
                        if (targetRegions != null && targetRegions.Count != 0)
                        {
                            // ObjectID + 1 keeps object 0 from being read as background, which is
                            // 0. Example: ObjectID 4 is painted as label 5.
                            RegionImageCreator.ToBitmapPointer_Main(targetRegions, (IntPtr)labelPointer, height, labelStride, (region, regionIndex) => (uint)(region[regionIndex].ObjectID + 1), z);
                        }
                    }
                }
            }

            // All dilations run before any erosion. Each MorphLabel call returns a new array, so
            // label is reassigned each time.
            for (int i = 0; i < dilationCount; i++)
            {
                label = MorphLabel(label, width, height, morphCount, true);
            }
            for (int i = 0; i < erosionCount; i++)
            {
                label = MorphLabel(label, width, height, morphCount, false);
            }

            // The array is pinned again, because the morphology steps may have replaced it with a
            // new one.
            fixed (int* labelPointer = label)
            {
                if (ignoreTouchingRegion)
                {
                    // Pixels where different labels meet are set to 0, which keeps touching
                    // objects apart in the output.
                    RegionImageCreator.WriteRegionBoundary((IntPtr)labelPointer, width, height, labelStride, 0);
                }
            }

            // The output rows use the caller's stride in bytes, while the label array has no row
            // padding.
            byte* pointer = (byte*)image.ToPointer();
            for (int y = 0; y < height; y++)
            {
                ushort* row = (ushort*)(pointer + y * stride);
                for (int x = 0; x < width; x++)
                {
                    // The cast keeps only the low 16 bits, so label 65537 is written as 1.
                    row[x] = (ushort)label[y * width + x];
                }
            }
        }

        /// <summary>
        /// One dilation (background pixels take the single label of their window) or erosion (labelled pixels with
        /// background in their window become background) of a label image, with a size x size window.
        /// </summary>
        private static int[] MorphLabel(int[] source, int width, int height, int size, bool isDilation)
        {
            // Reads always come from source and writes go to the copy, so one pass never sees its
            // own changes.
            var result = (int[])source.Clone();
            // The window spans lower to upper around the pixel. Example: size 3 gives -1..1, size
            // 4 gives -2..1 (one more on the lower side), and size 0 gives an empty window, which
            // changes nothing.
            int lower = -(size / 2);
            int upper = lower + size - 1;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int value = source[y * width + x];
                    // A dilation changes only background (0) pixels and an erosion changes only
                    // labelled pixels, so each pass skips the other kind.
                    if (isDilation == (value != 0))
                    {
                        continue;
                    }
                    // found holds the first nonzero label seen in the window; isConflict marks
                    // either a second, different label (dilation) or a background neighbour
                    // (erosion).
                    int found = 0;
                    bool isConflict = false;
                    // Neighbours outside the image are skipped rather than treated as background,
                    // so the image edge alone never erodes a label.
                    for (int dy = lower; dy <= upper && !isConflict; dy++)
                    {
                        int ny = y + dy;
                        if (ny < 0 || height <= ny) continue;
                        for (int dx = lower; dx <= upper; dx++)
                        {
                            int nx = x + dx;
                            if (nx < 0 || width <= nx) continue;
                            int neighbor = source[ny * width + nx];
                            if (!isDilation)
                            {
                                // During erosion, a single background neighbour is enough to clear
                                // the pixel.
                                if (neighbor == 0) { isConflict = true; break; }
                            }
                            else if (neighbor != 0)
                            {
                                // Repeats of the same label are allowed; example: neighbours 5, 5,
                                // 0 give 5, while 5 and 7 give a conflict, and the pixel stays 0.
                                if (found == 0) found = neighbor;
                                else if (found != neighbor) { isConflict = true; break; }
                            }
                        }
                    }
                    // A background pixel takes a label only when exactly one distinct label lies
                    // in its window.
                    if (isDilation && !isConflict && found != 0)
                    {
                        result[y * width + x] = found;
                    }
                    else if (!isDilation && isConflict)
                    {
                        result[y * width + x] = 0;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// リンク木バイナリ画像をポインタへ出力
        /// </summary>
        /// <param name="targetNode">ノード一覧</param>
        /// <param name="isDeleteBoudary">境界線を削除するかどうか。減算してオーバーフローしたところを処理するので負の数を許容できるint型がよい</param>
        /// <param name="dilateSize">オブジェクト範囲を伸ばしてノード範囲からはみ出させる大きさ。境界線削除と併用する</param>
        /// <param name="maskingVal">マスキング値。OpenCV向けに255はマスクと認識しない事から、マスキングで255とそれ以外を選ぶ想定で、マスキング値を指定できるようにした</param>
        /// <param name="strokeThickness">線幅</param>
        /// <param name="isFill">塗りつぶすかどうか</param>
        public void ToBinaryPointer(List<Tuple<LinkNodeInfo, byte>> targetNode, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, int z = 1, bool isDeleteBoudary = true, int dilateSize = 5, byte maskingVal = 254, int strokeThickness = 1, bool isFill = true)
        {
            // The byte paired with each node is passed through unchanged as that node's mask
            // value.
            var list = new List<Tuple<LinkTrees, LinkNodeInfo, byte>>();
            foreach (var node in targetNode)
            {
                list.Add(new Tuple<LinkTrees, LinkNodeInfo, byte>(this, node.Item1, node.Item2));
            }
            // This overload always paints from child to parent; the static overload must be called
            // to choose otherwise.
            var isPaintLinkOrderFromChildToParent = true;
            ToBinaryPointer(list, image, width, height, stride, regionsList, z, isDeleteBoudary, dilateSize, maskingVal, strokeThickness, isFill, isPaintLinkOrderFromChildToParent);
        }

    }
}
