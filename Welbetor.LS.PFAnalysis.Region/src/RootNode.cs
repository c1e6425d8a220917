/*
 * Defines the top node of a link tree and the binary reading and writing for any node tree. A root
 * holds exactly one feature index, object ID and unique ID, kept as one-element lists that start
 * at -1 and are exposed through FeatureDataID, ObjectID and UniqueID. GetNode follows a path of
 * child indices down through the children. SetNodePath records paths top-down so that each child
 * can build its own path from its parent's. On load, each child's Int32 type key picks a reader
 * from GetNodeInstanceDic, and the child's parent is set to the node being read; SetStream writes
 * the same key before each child body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    public class RootNode : INode
    {
        /// <summary>
        /// ノードタイプキー
        /// </summary>
        public const int Node_Type_Key = 1;
        /// <summary>
        /// インフォキー
        /// </summary>
        private int infoKey;

        /// <summary>
        /// リンク木
        /// </summary>
        private LinkTree tree;


        /// <summary>
        /// 領域データペアインデックス(対象リストインデックス)
        /// </summary>
        private List<long> featureDataIndices = new List<long>() { -1 };

        /// <summary>
        /// オブジェクトID
        /// </summary>
        private List<int> objectIndices = new List<int>() { -1 };

        /// <summary>
        /// オブジェクトUID
        /// </summary>
        private List<long> uniqueIndices = new List<long>() { -1 };

        /// <summary>
        /// 子ノード一覧
        /// </summary>
        private List<INode> children = new List<INode>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RootNode(int infoKey, LinkTree tree)
        {
            this.infoKey = infoKey;
            this.tree = tree;
        }
        /// <summary>
        /// Used by the deserializer and CloneStructure, which then set the fields themselves.
        /// </summary>
        internal RootNode() { }

        /// <summary>
        /// ノードタイプキー
        /// </summary>
        public int NodeTypeKey { get { return Node_Type_Key; } }

        /// <summary>
        /// 領域データペアインデックス(対象リストインデックス)
        /// </summary>
        public List<long> FeatureDataIndices { get { return featureDataIndices; } set { featureDataIndices = value; } }

        /// <summary>
        /// インフォキー
        /// </summary>
        public int InfoKey { get { return infoKey; } set { infoKey = value; } }

        /// <summary>
        /// オブジェクトID
        /// </summary>
        public List<int> ObjectIndices { get { return objectIndices; } set { objectIndices = value; } }

        /// <summary>
        /// オブジェクトUID
        /// </summary>
        public List<long> UniqueIndices { get { return uniqueIndices; } set { uniqueIndices = value; } }

        /// <summary>
        /// リンク木
        /// </summary>
        public LinkTree Tree { get { return tree; } set { tree = value; } }

        /// <summary>
        /// 親ノード
        /// </summary>
        public INode Parent { get { return null; } set { throw new NotImplementedException("Root node"); } }

        /// <summary>
        /// 子ノード一覧
        /// </summary>
        public List<INode> Children { get { return children; } set { children = value; } }

        /// <summary>
        /// 関係性
        /// </summary>
        public RelationshipType Relationship { get { return RelationshipType.OneToOne; } }

        /// <summary>
        /// 領域データペアインデックス(対象リストインデックス)
        /// </summary>
        public long FeatureDataID { get { return featureDataIndices[0]; } set { featureDataIndices[0] = value; } }

        /// <summary>
        /// リンク木を作成した対象
        /// </summary>
        public int ObjectID { get { return objectIndices[0]; } set { objectIndices[0] = value; } }
        /// <summary>
        /// Like FeatureDataID and ObjectID, this reads or writes element 0 of its one-element list.
        /// </summary>
        public long UniqueID { get { return uniqueIndices[0]; } set { uniqueIndices[0] = value; } }

        /// <summary>
        /// 経路に従って下層ノードを再帰的に呼び出しノードを取得
        /// </summary>
        /// <param name="path">経路</param>
        /// <param name="index">経路のインデックス</param>
        /// <returns>経路のノード</returns>
        public INode GetNode(List<int> path, int index = 0)
        {
            // Each path element is a child index for one level. Example: path [1, 0] goes to
            // children[1] and then that node's child 0, and the node reached when the path runs
            // out is returned.
            if (index == path.Count)
            {
                return this;
            }
            else if (path[index] > -1 && children.Count > path[index])
            {
                return Children[path[index]].GetNode(path, index + 1);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 新しいリンク木の下層ノードを構造のみ作成
        /// </summary>
        /// <param name="tree">新しいリンク木</param>
        /// <returns>コピーしたノード</returns>
        public INode CloneStructure(LinkTree tree)
        {
            // Copies only the key and the tree; the ID lists start again at -1, and each child is
            // cloned and given the clone as its parent.
            RootNode clone = new RootNode()
            {
                infoKey = infoKey,
                tree = tree,
            };
            foreach (var item in children)
            {
                var child = item.CloneStructure(tree);
                child.Parent = clone;
                clone.children.Add(child);
            }
            return clone;
        }

        /// <summary>
        /// ノードパスを設定
        /// </summary>
        /// <param name="nodePath">ノードパス</param>
        public void SetNodePath(ref Dictionary<int, List<int>> nodePath)
        {
            // The root takes the empty path and then recurses depth-first, so each parent's path
            // is recorded before its children need it.
            nodePath.Add(infoKey, new List<int>());
            foreach (var child in children)
            {
                child.SetNodePath(ref nodePath);
            }
        }
        /// <summary>
        /// 文字列に変換
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Key:" + infoKey);
            sb.Append(", ID:" + ObjectID);
            sb.Append(", UID:" + UniqueID);
            sb.Append(", F:" + FeatureDataID);
            return sb.ToString();
        }

        /// <summary>
        /// 種類キーを指定してバイナリからインスタンスを作成する一覧
        /// </summary>
        private static Dictionary<int, Func<Stream, Encoding, LinkTree, INode, INode>> GetNodeInstanceDic =
            new Dictionary<int, Func<Stream, Encoding, LinkTree, INode, INode>>()
            {
                {1,(stream,encoding,tree,parent)=>GetInstanceFromBinary(stream,encoding,tree) },
                {2,(stream,encoding,tree,parent)=>SubNode.GetInstanceFromBinary(stream,encoding,tree,parent) },
                {3,(stream,encoding,tree,parent)=>ManyNode.GetInstanceFromBinary(stream,encoding,tree,parent) },
            };

        /// <summary>
        /// 種類キーを指定してバイナリからノードインスタンスを取得
        /// </summary>
        /// <param name="binaryKey">種類キー</param>
        /// <param name="stream">ストリーム</param>
        /// <param name="encoding">エンコード</param>
        /// <param name="tree">リンク木</param>
        /// <param name="parent">親ノード</param>
        /// <returns>ノードインスタンス</returns>
        internal static INode GetNodeInstance(int binaryKey, Stream stream, Encoding encoding, LinkTree tree, INode parent = null)
        {
            if (GetNodeInstanceDic.ContainsKey(binaryKey))
            {
                return GetNodeInstanceDic[binaryKey](stream, encoding, tree, parent);
            }
            else
            {
                // An unknown key gives null without reading that child's bytes, and the caller
                // adds that null to its children.
                Trace.WriteLine("Link Node load error");
                return null;
            }
        }
        /// <summary>
        /// ストリームからインスタンスを取得
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="encoding">エンコード</param>
        /// <param name="tree">リンク木</param>
        /// <returns>インスタンス</returns>
        internal static RootNode GetInstanceFromBinary(Stream stream, Encoding encoding, LinkTree tree)
        {
            RootNode node = new RootNode() { Tree = tree };
            BinaryReader br = new BinaryReader(stream, encoding, true);
            // The read order matches SetStream: key (Int32), feature index (Int64), object ID
            // (Int32), unique ID (Int64), child count, then a type key and a body for each child.
            node.infoKey = br.ReadInt32();
            node.FeatureDataID = br.ReadInt64();
            node.ObjectID = br.ReadInt32();
            node.UniqueID = br.ReadInt64();

            var length5 = br.ReadInt32();
            for (int i = 0; i < length5; i++)
            {
                var nodeKey = br.ReadInt32();
                // The new node is passed as the parent, so children are linked to it while they
                // are read.
                INode child = GetNodeInstance(nodeKey, stream, encoding, tree, node);
                node.children.Add(child);
            }
            br.Dispose();
            return node;
        }

        /// <summary>
        /// ストリームにインスタンスを設定
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="encoding">エンコード</param>
        public void SetStream(Stream stream, Encoding encoding)
        {
            BinaryWriter bw = new BinaryWriter(stream, encoding, true);
            bw.Write(BitConverter.GetBytes(infoKey));
            bw.Write(BitConverter.GetBytes(FeatureDataID));
            bw.Write(BitConverter.GetBytes(ObjectID));
            bw.Write(BitConverter.GetBytes(UniqueID));
            // Each child is written after its NodeTypeKey so GetNodeInstance can choose the right
            // reader on load.
            bw.Write(BitConverter.GetBytes(children.Count));
            foreach (INode node in children)
            {
                bw.Write(BitConverter.GetBytes(node.NodeTypeKey));
                node.SetStream(stream, encoding);
            }
            bw.Flush();
            bw.Dispose();
        }
    }
}
