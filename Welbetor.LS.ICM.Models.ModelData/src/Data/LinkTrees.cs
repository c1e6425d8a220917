/*
 * Holds a set of link trees that share one node layout, keeps lookup tables from link and node IDs
 * back to their tree, and reads and writes the whole set as XML. NodePath maps each node name to
 * its child-index path, and LinkNameToDetectNameDic maps link names to detection names. The trees
 * are kept in three dictionaries keyed by each tree's UID, OID and IID. Loading fills these from
 * XML, then builds per-node-name reverse lookups by walking every tree along each stored path.
 * Those lookups are not rebuilt when the dictionaries are changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class LinkTrees
    {
        public const string Struct_Version = "1.0";

        public const string Element_Name = "LinkTrees";
        public const string Node_Paths_Element_Name = "NodePaths";
        public const string Node_Path_Element_Name = "NodePath";

        public const string Link_Name_To_Detect_Name_List_Element_Name = "LinkNameToDetectNameList";
        public const string Name_Set_Element_Name = "NameSet";

        public const string Trees_Element_Name = "Trees";

        private string structVersion = Struct_Version;
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        // リンク名をキーとしたパスの辞書
        // 空のリストは一番上のノードを表し、順次下位のノードへのアドレスが入っている
        private Dictionary<string, List<int>> nodePath = new Dictionary<string, List<int>>();
        public Dictionary<string, List<int>> NodePath
        {
            get { return nodePath; }
            set { nodePath = value; }
        }

        // リンク名を検出項目名に対応付ける辞書
        private Dictionary<string, string> linkNameToDetectNameDic = new Dictionary<string,string>();
        public Dictionary<string, string> LinkNameToDetectNameDic
        {
            get { return linkNameToDetectNameDic; }
            set { linkNameToDetectNameDic = value; }
        }

        /// <summary>
        /// Tree by its IndexID, filled alongside the UID and OID dictionaries when trees are
        /// loaded.
        /// </summary>
        private Dictionary<int, LinkTree> treeFromLinkIIDDic = new Dictionary<int, LinkTree>();
        public Dictionary<int, LinkTree> TreeFromLinkIIDDic
        {
            get { return treeFromLinkIIDDic; }
            set { treeFromLinkIIDDic = value; }
        }

        /// <summary>
        /// For each node name, the tree that owns any given IID held in that node; built by
        /// ReCreateReverseLookupDic.
        /// </summary>
        private Dictionary<string, Dictionary<int, LinkTree>> treeFromNodeIIDDic = new Dictionary<string, Dictionary<int, LinkTree>>();
        public Dictionary<string, Dictionary<int, LinkTree>> TreeFromNodeIIDDic
        {
            get { return treeFromNodeIIDDic; }
            set { treeFromNodeIIDDic = value; }
        }

        // linkのOIDからツリーを取得する辞書
        private Dictionary<int, LinkTree> treeFromLinkOIDDic = new Dictionary<int, LinkTree>();
        public Dictionary<int, LinkTree> TreeFromLinkOIDDic
        {
            get { return treeFromLinkOIDDic; }
            set { treeFromLinkOIDDic = value; }
        }
        private Dictionary<string, Dictionary<int, LinkTree>> treeFromNodeOIDDic = new Dictionary<string, Dictionary<int, LinkTree>>();
        public Dictionary<string, Dictionary<int, LinkTree>> TreeFromNodeOIDDic
        {
            get { return treeFromNodeOIDDic; }
            set { treeFromNodeOIDDic = value; }
        }

        // linkのUIDからツリーを取得する辞書
        private Dictionary<int, LinkTree> treeFromLinkUIDDic = new Dictionary<int, LinkTree>();
        public Dictionary<int, LinkTree> TreeFromLinkUIDDic
        {
            get { return treeFromLinkUIDDic; }
            set { treeFromLinkUIDDic = value; }
        }
        // ノード名ごとに、nodeのUIDからツリーを取得する辞書
        private Dictionary<string, Dictionary<int, LinkTree>> treeFromNodeUIDDic = new Dictionary<string, Dictionary<int, LinkTree>>();
        public Dictionary<string, Dictionary<int, LinkTree>> TreeFromNodeUIDDic
        {
            get { return treeFromNodeUIDDic; }
            set { treeFromNodeUIDDic = value; }
        }

        /// <summary>
        /// Builds the three per-node-name reverse dictionaries. For each stored path it finds the
        /// node at that path in every tree and maps each of that node's IDs to the tree. Example:
        /// if path [1] leads, in tree A, to a ManyNode with OIDs 5 and 6, TreeFromNodeOIDDic[name]
        /// gets 5→A and 6→A.
        /// </summary>
        private void ReCreateReverseLookupDic()
        {
            foreach (var keyPathPair in nodePath)
            {
                var treeFromNodeUID = new Dictionary<int, LinkTree>();
                var treeFromNodeOID = new Dictionary<int, LinkTree>();
                var treeFromNodeIID = new Dictionary<int, LinkTree>();
                var path = keyPathPair.Value;

                // Trees are taken from the UID dictionary. If a path resolves to null in some
                // tree, reading node.ObjectIndices throws.
                foreach (var tree in treeFromLinkUIDDic.Values)
                {
                    var node = tree.GetNode(path);

                    // The three ID lists are walked with one index, so they must be the same
                    // length. A SubNode with no IDs adds nothing. The same ID under one node name
                    // in two trees makes Add throw.
                    for (var i = 0; i < node.ObjectIndices.Count; i++)
                    {
                        treeFromNodeUID.Add(node.UniqueIndices[i], tree);
                        treeFromNodeOID.Add(node.ObjectIndices[i], tree);
                        treeFromNodeIID.Add(node.IndexIndices[i], tree);
                    }
                }

                // Add throws if the name already has an entry, so this must run once, on empty
                // dictionaries, right after loading.
                treeFromNodeUIDDic.Add(keyPathPair.Key, treeFromNodeUID);
                treeFromNodeOIDDic.Add(keyPathPair.Key, treeFromNodeOID);
                treeFromNodeIIDDic.Add(keyPathPair.Key, treeFromNodeIID);
            }
        }

        /// <summary>
        /// Returns the first name found whose path is empty, or null when there is none.
        /// </summary>
        public string GetRootNodeName()
        {
            string retVal = null;

            if (nodePath != null)
            {
                foreach (var kvpair in NodePath)
                {
                    if (kvpair.Value.Count == 0)
                    {
                        retVal = kvpair.Key;
                        break;
                    }
                }
            }

            return retVal;
        }

        public static LinkTrees Load(string path)
        {
            return GetInstance(XMLUtil.Load(path));
        }

        public void Save(string path)
        {
            XMLUtil.SerializeXML(path, GetElement());
        }

        public static LinkTrees FromXML(string xml)
        {
            return GetInstance(XMLUtil.StringToXElement(xml));
        }

        public string ToXML()
        {
            return XMLUtil.SerializeXML(GetElement());
        }

        /// <summary>
        /// Order matters: the reverse lookups need the NodePath and tree dictionaries that
        /// SetValuesFromXElement fills.
        /// </summary>
        public static LinkTrees GetInstance(XElement element)
        {
            var instance = new LinkTrees();
            instance.SetValuesFromXElement(element);
            instance.ReCreateReverseLookupDic();
            return instance;
        }

        public XElement GetElement()
        {
            XElement element = new XElement(Element_Name);
            element.SetAttributeValue("StructVersion", StructVersion);
            element.Add(GetElementNodePath());
            element.Add(GetElementLinkNameToDetectNameList());
            element.Add(GetElementTrees());
            return element;
        }

        /// <summary>
        /// The NodePaths, LinkNameToDetectNameList and Trees child elements must all be present. A
        /// missing one passes null to its reader, which then throws.
        /// </summary>
        private void SetValuesFromXElement(XElement element)
        {
            StructVersion = (string)element.Attribute("StructVersion");
            SetInstanceNodePath(element.Element(Node_Paths_Element_Name));
            SetInstanceLinkNameToDetectNameList(element.Element(Link_Name_To_Detect_Name_List_Element_Name));
            SetInstanceTrees(element.Element(Trees_Element_Name));
        }

        private XElement GetElementNodePath()
        {
            XElement element = new XElement(Node_Paths_Element_Name);

            foreach (var pair in NodePath)
            {
                XElement pathElement = new XElement(Node_Path_Element_Name);
                pathElement.SetAttributeValue("Name", pair.Key);

                // A path [0, 2] is written as "0-2", and an empty path is written as an empty
                // string.
                var pathString = (pair.Value.Count == 0) ? "" : string.Join("-", pair.Value);
                pathElement.SetAttributeValue("Path", pathString);

                element.Add(pathElement);
            }

            return element;
        }

        private void SetInstanceNodePath(XElement element)
        {
            foreach (var pathElement in element.Elements())
            {
                string path = (string)pathElement.Attribute("Name");
                var pathList = new List<int>();
                // An empty Path splits into one empty segment that fails TryParse, which gives an
                // empty list again. Any other non-numeric segment is dropped, so "0-x-2" reads as
                // [0, 2].
                foreach (var childIndexString in ((string)pathElement.Attribute("Path")).Split('-'))
                {
                    int childIndex;
                    if (int.TryParse(childIndexString, out childIndex))
                    {
                        pathList.Add(childIndex);
                    }
                }

                // A duplicate node name throws here because Add is used.
                NodePath.Add(path, pathList);
            }
        }

        private XElement GetElementLinkNameToDetectNameList()
        {
            XElement element = new XElement(Link_Name_To_Detect_Name_List_Element_Name);

            foreach (var pair in LinkNameToDetectNameDic)
            {
                XElement linkNameElement = new XElement(Name_Set_Element_Name);
                linkNameElement.SetAttributeValue("Link", pair.Key);
                linkNameElement.SetAttributeValue("Detect", pair.Value);

                element.Add(linkNameElement);
            }

            return element;
        }

        private void SetInstanceLinkNameToDetectNameList(XElement element)
        {
            foreach (XElement linkNameElement in element.Elements())
            {
                string linkName = (string)linkNameElement.Attribute("Link");
                string detectName = (string)linkNameElement.Attribute("Detect");
                // A duplicate link name throws here because Add is used.
                LinkNameToDetectNameDic.Add(linkName, detectName);
            }
        }

        private XElement GetElementTrees()
        {
            XElement element = new XElement(Trees_Element_Name);

            // Only the trees held in the OID dictionary are written.
            foreach (var tree in TreeFromLinkOIDDic.Values)
            {
                element.Add(tree.GetElement());
            }

            return element;
        }

        private void SetInstanceTrees(XElement element)
        {
            foreach (var treeElement in element.Elements())
            {
                // Each tree is registered under its UID, OID and IID. A repeated value for any of
                // them throws.
                LinkTree tree = LinkTree.GetInstance(treeElement);
                TreeFromLinkUIDDic.Add(tree.UniqueID, tree);
                TreeFromLinkOIDDic.Add(tree.ObjectID, tree);
                TreeFromLinkIIDDic.Add(tree.IndexID, tree);
            }
        }
    }
}
