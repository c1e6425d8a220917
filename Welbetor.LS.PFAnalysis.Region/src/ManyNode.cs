/*
 * A one-to-many end node of a link tree: it keeps, for each linked object, a feature-data index,
 * an object ID and a unique ID, stored as lists that run in parallel by index. It has no children
 * (Children returns null and its setter throws), so a path lookup ends here. Its node path comes
 * from the parent's path plus its own index in the parent's child list, which requires the
 * parent's path to be recorded first. SetStream writes its fields, with a child count of 0, in the
 * layout that GetInstanceFromBinary reads back; the type key 3 that comes before it is what makes
 * RootNode.GetNodeInstance dispatch to this reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    public class ManyNode : INode
    {
        /// <summary>
        /// ノードタイプキー
        /// </summary>
        public const int Node_Type_Key = 3;

        /// <summary>
        /// インフォキー
        /// </summary>
        private int infoKey;

        /// <summary>
        /// リンク木
        /// </summary>
        private LinkTree tree;

        /// <summary>
        /// Set by the deserializer or by the parent's CloneStructure; null marks a node without a
        /// parent in SetNodePath.
        /// </summary>
        private INode parent;

        /// <summary>
        /// 領域データペアインデックス一覧(対象リストインデックス)
        /// </summary>
        private List<long> featureDataIndices = new List<long>();

        /// <summary>
        /// オブジェクトID一覧
        /// </summary>
        private List<int> objectIndices = new List<int>();

        /// <summary>
        /// オブジェクトUID一覧
        /// </summary>
        private List<long> uniqueIndices = new List<long>();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ManyNode(int infoKey, LinkTree tree)
        {
            this.infoKey = infoKey;
            this.tree = tree;
        }
        /// <summary>
        /// Used by the deserializer and CloneStructure, which then set the fields themselves.
        /// </summary>
        internal ManyNode()
        { }
        /// <summary>
        /// ノードタイプキー
        /// </summary>
        public int NodeTypeKey { get { return Node_Type_Key; } }

        /// <summary>
        /// 領域データペアインデックス一覧(対象リストインデックス)
        /// </summary>
        public List<long> FeatureDataIndices { get { return featureDataIndices; } set { featureDataIndices = value; } }

        /// <summary>
        /// インフォキー
        /// </summary>
        public int InfoKey { get { return infoKey; } set { infoKey = value; } }

        /// <summary>
        /// オブジェクトID一覧
        /// </summary>
        public List<int> ObjectIndices { get { return objectIndices; } set { objectIndices = value; } }

        /// <summary>
        /// オブジェクトUID一覧
        /// </summary>
        public List<long> UniqueIndices { get { return uniqueIndices; } set { uniqueIndices = value; } }

        /// <summary>
        /// リンク木
        /// </summary>
        public LinkTree Tree { get { return tree; } set { tree = value; } }

        /// <summary>
        /// 親ノード
        /// </summary>
        public INode Parent { get { return parent; } set { parent = value; } }

        /// <summary>
        /// 子ノード一覧
        /// </summary>
        public List<INode> Children { get { return null; } set { throw new NotImplementedException("End node"); } }

        /// <summary>
        /// 関係性
        /// </summary>
        public RelationshipType Relationship { get { return RelationshipType.OneToMany; } }

        /// <summary>
        /// 経路に従って下層ノードを再帰的に呼び出しノードを取得
        /// </summary>
        /// <param name="path">経路</param>
        /// <param name="index">経路のインデックス</param>
        /// <returns>経路のノード</returns>
        public INode GetNode(List<int> path, int index = 0)
        {
            if (index == path.Count)
            {
                return this;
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
            // Only InfoKey and the new tree are copied: the lists start empty, and Parent is left
            // for the caller to set.
            return new ManyNode()
            {
                InfoKey = infoKey,
                tree = tree,
            };
        }

        /// <summary>
        /// ノードパスを設定
        /// </summary>
        /// <param name="nodePath">ノードパス</param>
        public void SetNodePath(ref Dictionary<int, List<int>> nodePath)
        {
            // Without a parent, the node is recorded with an empty path, like a root.
            if (parent == null)
            {
                nodePath.Add(infoKey, new List<int>());
            }
            else
            {
                // The parent's path must already be in the dictionary; RootNode.SetNodePath
                // records itself before it recurses. Example: a parent with path [0] and this node
                // as its child at index 2 give [0, 2].
                var childPath = new List<int>(nodePath[parent.InfoKey]);
                childPath.Add(parent.Children.IndexOf(this));
                nodePath.Add(infoKey, childPath);
            }
        }
        /// <summary>
        /// 文字列に変換
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Key:" + InfoKey);
            sb.Append(", Count:" + objectIndices.Count);
            // uniqueIndices and featureDataIndices must be at least as long as objectIndices,
            // because they are read at the same index.
            for (int i = 0; i < objectIndices.Count; i++)
            {
                sb.Append(", ID:" + objectIndices[i] + ", UID:" + uniqueIndices[i] + ", F:" + featureDataIndices[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// ストリームからインスタンスを取得
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="encoding">エンコード</param>
        /// <param name="tree">リンク木</param>
        /// <param name="parent">親ノード</param>
        /// <returns>インスタンス</returns>
        internal static ManyNode GetInstanceFromBinary(Stream stream, Encoding encoding, LinkTree tree, INode parent)
        {
            ManyNode node = new ManyNode() { Tree = tree, Parent = parent };
            BinaryReader br = new BinaryReader(stream, encoding, true);

            // The read order matches SetStream: the key, then three lists that each start with an
            // Int32 count (Int64, Int32 and Int64 items), then a child count.
            node.infoKey = br.ReadInt32();
            var length2 = br.ReadInt32();
            for (int i = 0; i < length2; i++)
            {
                node.featureDataIndices.Add(br.ReadInt64());
            }
            var length3 = br.ReadInt32();
            for (int i = 0; i < length3; i++)
            {
                node.objectIndices.Add(br.ReadInt32());
            }
            var length4 = br.ReadInt32();
            for (int i = 0; i < length4; i++)
            {
                node.uniqueIndices.Add(br.ReadInt64());
            }
            var length5 = br.ReadInt32();
            for (int i = 0; i < length5; i++)
            {
                var nodeKey = br.ReadInt32();
                INode child = RootNode.GetNodeInstance(nodeKey, stream, encoding, tree, node);
                node.Children.Add(child);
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
            bw.Write(BitConverter.GetBytes(featureDataIndices.Count));
            foreach (var item in featureDataIndices)
            {
                bw.Write(BitConverter.GetBytes(item));
            }
            bw.Write(BitConverter.GetBytes(objectIndices.Count));
            foreach (var item in objectIndices)
            {
                bw.Write(BitConverter.GetBytes(item));
            }
            bw.Write(BitConverter.GetBytes(uniqueIndices.Count));
            foreach (var item in uniqueIndices)
            {
                bw.Write(BitConverter.GetBytes(item));
            }
            // Children is always null here, so the count written is 0 and no child bodies follow.
            bw.Write(BitConverter.GetBytes(Children != null ? Children.Count : 0));
            if (Children != null)
            {
                foreach (INode node in Children)
                {
                    bw.Write(BitConverter.GetBytes(node.NodeTypeKey));
                    node.SetStream(stream, encoding);
                }
            }
            bw.Flush();
            bw.Dispose();
        }
    }
}
