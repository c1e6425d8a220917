/*
 * Holds a link-tree template and moves its parts to and from binary streams. LinkTreesTemplate
 * indexes LinkNodeInfo records three ways: by Key, by LinkName, and grouped by SourceObject. It
 * then fills each node's NodePath from the key-to-path map that TemplateTree builds, and the root
 * is the node whose path is empty. TreeInfo, LinkNodeInfo and LinkTree each read and write
 * themselves on a shared stream as a fixed sequence of fields, so each reader must consume exactly
 * the bytes its writer produced for the next record to line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Region
{
    public class LinkTreesTemplate
    {
        private TreeInfo treeInfo;
        public TreeInfo TreeInfo { get { return treeInfo; } set { treeInfo = value; } }

        public Dictionary<int, LinkNodeInfo> LinkNodeInfoOfInfoKey { get { return linkNodeInfoOfInfoKey; } }
        public Dictionary<string, List<LinkNodeInfo>> LinkNodeInfoOfObject { get { return linkNodeInfoOfObject; } }
        public Dictionary<string, LinkNodeInfo> LinkNodeInfoOfLink { get { return linkNodeInfoOfLink; } }
        public LinkTree TemplateTree { get { return templateTree; } set { templateTree = value; } }

        /// <summary>
        /// The three indexes hold the same LinkNodeInfo objects; they stay consistent when nodes
        /// are added through SetLinkNodeInfo rather than through the exposed dictionaries.
        /// </summary>
        private Dictionary<int, LinkNodeInfo> linkNodeInfoOfInfoKey = new Dictionary<int, LinkNodeInfo>();
        private Dictionary<string, List<LinkNodeInfo>> linkNodeInfoOfObject = new Dictionary<string, List<LinkNodeInfo>>();
        private Dictionary<string, LinkNodeInfo> linkNodeInfoOfLink = new Dictionary<string, LinkNodeInfo>();
        private LinkTree templateTree = new LinkTree();

        /// <summary>
        /// Gives the new LinkTrees this template's TreeInfo and the three dictionary instances
        /// themselves, not newly built dictionaries; TemplateTree is not passed on.
        /// </summary>
        public LinkTrees CloneStructure()
        {
            LinkTrees obj = new LinkTrees();

            /* set object property */
            obj.TreeInfo = treeInfo;
            obj.LinkNodeInfoOfInfoKey = linkNodeInfoOfInfoKey;
            obj.LinkNodeInfoOfObject = linkNodeInfoOfObject;
            obj.LinkNodeInfoOfLink = linkNodeInfoOfLink;

            return obj;
        }

        /// <summary>
        /// Dictionary.Add throws on a Key or LinkName already present and on a null LinkName or
        /// SourceObject; the key index is written first, so a duplicate LinkName leaves the node
        /// registered by Key only. Nodes sharing a SourceObject collect into one list in the order
        /// they are added.
        /// </summary>
        public void SetLinkNodeInfo(LinkNodeInfo node)
        {
            LinkNodeInfoOfInfoKey.Add(node.Key, node);
            LinkNodeInfoOfLink.Add(node.LinkName, node);

            // Creates the per-object list on first use so the Add below always finds an entry.
            if (!LinkNodeInfoOfObject.ContainsKey(node.SourceObject))
            { LinkNodeInfoOfObject.Add(node.SourceObject, new List<LinkNodeInfo>()); }
            LinkNodeInfoOfObject[node.SourceObject].Add(node);
        }

        /// <summary>
        /// Returns the first node, in dictionary enumeration order, whose NodePath is empty, or
        /// null if none; every LinkNodeInfo starts with an empty NodePath, so before SetNodePath
        /// has run any registered node can be returned.
        /// </summary>
        public LinkNodeInfo GetRootNodeInfo()
        {
            LinkNodeInfo rtn = null;
            if (linkNodeInfoOfInfoKey != null)
                foreach (var obj in linkNodeInfoOfInfoKey)
                {
                    if (obj.Value.NodePath.Count == 0)
                    {
                        rtn = obj.Value;
                        break;
                    }
                }

            return rtn;
        }

        /// <summary>
        /// Null when no node has an empty path, which includes a template with no nodes.
        /// </summary>
        public string GetRootNodeName()
        {
            var node = GetRootNodeInfo();

            if(node == null)
            { return null; }

            return node.LinkName;
        }


        /// <summary>
        /// Copies each path computed by TemplateTree into the node registered under the same key,
        /// so call it after the tree and every node are in place. A key in the tree with no
        /// registered node throws KeyNotFoundException, and registered nodes absent from the tree
        /// keep their previous NodePath.
        /// </summary>
        public void SetNodePath()
        {
            foreach (var p in templateTree.CreateNodePath())
            { LinkNodeInfoOfInfoKey[p.Key].NodePath = p.Value; }
        }


    }

    public class TreeInfo
    {
        private string name;
        private string caption;
        private string featureTargetTable;

        public string Name { get { return name; } set { name = value; } }
        public string Caption { get { return caption; } set { caption = value; } }
        public string FeatureTargetTable { get { return featureTargetTable; } set { featureTargetTable = value; } }

        public override string ToString()
        {
            return "Name:" + Name + ", Caption:" + Caption + ", Feature:" + FeatureTargetTable;
        }

        /// <summary>
        /// Reads three Int32-length-prefixed strings in the order Name, Caption,
        /// FeatureTargetTable, matching SetStream; a length of 0 yields null, so an empty string
        /// written by SetStream comes back as null.
        /// </summary>
        internal static TreeInfo GetInstanceFromBinary(System.IO.Stream stream, Encoding encoding)
        {
            TreeInfo obj = new TreeInfo();

            // leaveOpen keeps the caller's stream open when the reader is disposed, so later
            // records can still be read from it.
            System.IO.BinaryReader brRead = new System.IO.BinaryReader(stream, encoding, leaveOpen: true);

            int lenName = brRead.ReadInt32();
            obj.name = lenName == 0 ? null : encoding.GetString(brRead.ReadBytes(lenName));
            int lenCaption = brRead.ReadInt32();
            obj.caption = lenCaption == 0 ? null : encoding.GetString(brRead.ReadBytes(lenCaption));
            int lenFeature = brRead.ReadInt32();
            obj.featureTargetTable = lenFeature == 0 ? null : encoding.GetString(brRead.ReadBytes(lenFeature));

            /* dispose */
            brRead.Dispose();
            return obj;
        }
        /// <summary>
        /// Each string goes out as its byte count from BitConverter.GetBytes followed by the raw
        /// bytes; Write(byte[]) adds no length of its own, which is why the prefix is written
        /// explicitly. Example: Name "AB" in a one-byte-per-character encoding writes length 2 and
        /// then two bytes.
        /// </summary>
        internal void SetStream(Stream stream, Encoding encoding)
        {
            BinaryWriter brWrite = new BinaryWriter(stream, encoding, leaveOpen: true);

            var name = this.name == null ? new byte[0] : encoding.GetBytes(this.name);
            brWrite.Write(BitConverter.GetBytes(name.Length));
            brWrite.Write(name);

            var caption = this.caption == null ? new byte[0] : encoding.GetBytes(this.caption);
            brWrite.Write(BitConverter.GetBytes(caption.Length));
            brWrite.Write(caption);

            var featureTargetTable = this.featureTargetTable == null ? new byte[0] : encoding.GetBytes(this.featureTargetTable);
            brWrite.Write(BitConverter.GetBytes(featureTargetTable.Length));
            brWrite.Write(featureTargetTable);

            /* dispose */
            brWrite.Flush();
            brWrite.Dispose();
        }
    }


    public class LinkNodeInfo
    {
        private int key;
        private string linkName;
        private string linkCaption;
        private List<int> nodePath = new List<int>();
        private string featureTargetTable;
        private string sourceObject;

        public int Key { get { return key; } set { key = value; } }
        public string LinkName { get { return linkName; } set { linkName = value; } }
        public string LinkCaption { get { return linkCaption; } set { linkCaption = value; } }
        public List<int> NodePath { get { return nodePath; }set { nodePath = value; } }
        public string FeatureTargetTable { get { return featureTargetTable; } set { featureTargetTable = value; } }
        public string SourceObject { get { return sourceObject; } set { sourceObject = value; } }

        public override string ToString()
        {
            return "Key:" + Key + ", Name:" + LinkName + ", Caption:" + LinkCaption + ", Feature:" + FeatureTargetTable + ", Object:" + SourceObject;
        }

        /// <summary>
        /// Field order is Key, LinkName, LinkCaption, FeatureTargetTable, SourceObject, then an
        /// Int32 count and that many Int32 path entries; a string length of 0 reads as null.
        /// </summary>
        internal static LinkNodeInfo GetInstanceFromBinary(System.IO.Stream stream, Encoding encoding)
        {
            LinkNodeInfo rtn = new LinkNodeInfo();

            System.IO.BinaryReader brRead = new System.IO.BinaryReader(stream, encoding, leaveOpen: true);
            rtn.Key = brRead.ReadInt32();
            int lenName = brRead.ReadInt32();
            rtn.linkName = lenName == 0 ? null : encoding.GetString(brRead.ReadBytes(lenName));
            int lenCaption = brRead.ReadInt32();
            rtn.linkCaption = lenCaption == 0 ? null : encoding.GetString(brRead.ReadBytes(lenCaption));
            int lenFeature = brRead.ReadInt32();
            rtn.featureTargetTable = lenFeature == 0 ? null : encoding.GetString(brRead.ReadBytes(lenFeature));
            int lenSource = brRead.ReadInt32();
            rtn.sourceObject = lenSource == 0 ? null : encoding.GetString(brRead.ReadBytes(lenSource));
            // Entries are appended to the new instance's empty nodePath in the order written.
            // Example: count 2 followed by 0 and 3 gives NodePath [0, 3].
            int count_key_nodepath = brRead.ReadInt32();
            for(int i = 0; i < count_key_nodepath; i++)
            {
                rtn.nodePath.Add(brRead.ReadInt32());
            }

            /* dispose */
            brRead.Dispose();
            return rtn;
        }

        /// <summary>
        /// Writes fields in the order GetInstanceFromBinary reads them; a null or empty string
        /// writes only a zero length, and NodePath writes its count before its entries, so an empty
        /// path takes four bytes.
        /// </summary>
        internal void SetStream(Stream stream, Encoding encoding)
        {
            BinaryWriter brWrite = new BinaryWriter(stream, encoding, leaveOpen: true);

            brWrite.Write(BitConverter.GetBytes(key));

            var name = linkName == null ? new byte[0] : encoding.GetBytes(linkName);
            brWrite.Write(BitConverter.GetBytes(name.Length));
            brWrite.Write(name);

            var caption = linkCaption == null ? new byte[0] : encoding.GetBytes(linkCaption);
            brWrite.Write(BitConverter.GetBytes(caption.Length));
            brWrite.Write(caption);

            var featureTargetTable = this.featureTargetTable == null ? new byte[0] : encoding.GetBytes(this.featureTargetTable);
            brWrite.Write(BitConverter.GetBytes(featureTargetTable.Length));
            brWrite.Write(featureTargetTable);

            var src = sourceObject == null ? new byte[0] : encoding.GetBytes(sourceObject);
            brWrite.Write(BitConverter.GetBytes(src.Length));
            brWrite.Write(src);

            brWrite.Write(BitConverter.GetBytes(nodePath.Count));
            foreach (var obj in nodePath)
            { brWrite.Write(BitConverter.GetBytes(obj)); }

            /* dispose */
            brWrite.Flush();
            brWrite.Dispose();
        }

    }

    public class LinkTree
    {
        public const int Lost_TrackID_Key = -2;

        public int LostTrackIDKey { get { return Lost_TrackID_Key; } }

        public int ObjectID { get { return objectID; }set { objectID = value; } }
        public long UniqueID { get { return uniqueID; }set { uniqueID = value; } }
        public long TrackID { get { return trackID; }set { trackID = value; } }
        public long FeatureDataID { get { return featureDataID; }set { featureDataID = value; } }

        /// <summary>
        /// All four identifiers start at -1 until the reader or a caller sets them; CloneStructure
        /// does not copy them, so a clone keeps -1.
        /// </summary>
        private int objectID = -1;
        private long uniqueID = -1;
        private long trackID = -1;
        private long featureDataID = -1;

        private RootNode root;
        public RootNode Root { get { return root; } set { root = value; } }

        /// <summary>
        /// Starts the walk at index 0 of the path, leaving Root to follow it downward; an unset
        /// Root throws NullReferenceException.
        /// </summary>
        public INode GetNode(List<int> path)
        {
            return Root.GetNode(path, 0);
        }

        /// <summary>
        /// Copies only the node structure, handing the new tree to the root's clone as its owner.
        /// </summary>
        public LinkTree CloneStructure()
        {
            LinkTree obj = new LinkTree();
            obj.Root = root.CloneStructure(obj) as RootNode;
            return obj;
        }

        /// <summary>
        /// The root fills the map passed by ref; LinkTreesTemplate.SetNodePath applies the result
        /// by key.
        /// </summary>
        public Dictionary<int, List<int>> CreateNodePath()
        {
            Dictionary<int, List<int>> rtn = new Dictionary<int, List<int>>();
            root.SetNodePath(ref rtn);
            return rtn;
        }


        public override string ToString()
        {
            return "ID:" + ObjectID + ", UID:" + UniqueID + ", Track:" + TrackID + ", F:" + FeatureDataID;
        }


        //--- serialize ---
        internal static LinkTree GetInstanceFromBinary(System.IO.Stream stream, Encoding encoding, int version)
        {
            // Layout is FeatureDataID as Int64 and ObjectID as Int32. When version is above 1,
            // UniqueID and TrackID follow as Int64 each; otherwise a single Int32 is copied into
            // both. Example: version 1 reads 8+4+4 bytes before the skipped Int32, version 2 reads
            // 8+4+8+8.
            LinkTree tree = new LinkTree();

            System.IO.BinaryReader brRead = new System.IO.BinaryReader(stream, encoding, leaveOpen: true);
            tree.FeatureDataID = brRead.ReadInt64();
            tree.ObjectID = brRead.ReadInt32();

            if (version > 1)
            {
                tree.UniqueID = brRead.ReadInt64();
                tree.TrackID = brRead.ReadInt64();
            }
            else
            {
                tree.UniqueID = brRead.ReadInt32();
                tree.TrackID = tree.UniqueID;
            }

            // to read for compatiblity, not use :
            brRead.ReadInt32();

            // The Int32 skipped just before is the root's NodeTypeKey that SetStream writes;
            // consuming it puts the stream at the start of the root's own data.
            tree.Root = RootNode.GetInstanceFromBinary(stream, encoding, tree);

            /* dispose */
            brRead.Dispose();
            return tree;
        }
        /// <summary>
        /// Always writes UniqueID and TrackID as eight bytes each, the layout GetInstanceFromBinary
        /// expects only when version is greater than 1.
        /// </summary>
        internal void SetStream(Stream stream, Encoding encoding)
        {
            BinaryWriter brWrite = new BinaryWriter(stream, encoding, leaveOpen: true);

            brWrite.Write(BitConverter.GetBytes(featureDataID));
            brWrite.Write(BitConverter.GetBytes(objectID));
            brWrite.Write(BitConverter.GetBytes(uniqueID));
            brWrite.Write(BitConverter.GetBytes(trackID));

            // to write for compatiblity :
            brWrite.Write(BitConverter.GetBytes(root.NodeTypeKey));

            root.SetStream(stream, encoding);

            /* dispose */
            brWrite.Flush();
            brWrite.Dispose();
        }

    }



}
