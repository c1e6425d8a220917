/*
 * Holds one link tree: a name, three integer IDs and a RootNode whose descendants form the tree.
 * Path lookup, structure cloning and node-path building are handed to the root, which recurses
 * into its children. GetInstance and GetElement read and write the tree as XML, with the root
 * nested as a RootNode child element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class LinkTree
    {
        public const string Element_Name = "LinkTree";

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private int indexID;
        public int IndexID
        {
            get { return indexID; }
            set { indexID = value; }
        }

        private int objectID;
        public int ObjectID
        {
            get { return objectID; }
            set { objectID = value; }
        }

        private int uniqueID;
        public int UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }

        private RootNode root;
        public RootNode Root
        {
            get { return root; }
            set { root = value; }
        }

        public INode GetNode(List<int> path)
        {
            // Starts at path position 0. An empty path returns the root, and a negative or
            // out-of-range index at any step gives null.
            return Root.GetNode(path);
        }

        public LinkTree CloneStructure()
        {
            // Only the name is copied, so the cloned tree's IDs stay 0 and its nodes carry no IDs.
            // The clone is created first so the cloned nodes can refer to it.
            var cloned = new LinkTree { Name = name };
            cloned.Root = root.CloneStructure(cloned) as RootNode;
            return cloned;
        }

        public Dictionary<string, List<int>> CreateNodePath()
        {
            var result = new Dictionary<string, List<int>>();

            // The root adds itself with an empty path, then each descendant adds its parent's path
            // plus its own child index. Node names must therefore be unique within the tree, or
            // Add throws.
            Root.SetNodePath(ref result);

            return result;
        }

        public override string ToString()
        {
            return Name + ", ID:" + this.indexID.ToString() + ", UID:" + this.uniqueID.ToString() + ", OID:" + this.objectID.ToString();
        }

        #region Xml

        public static LinkTree GetInstance(XElement element)
        {
            var instance = new LinkTree();
            instance.SetValuesFromXElement(element);
            return instance;
        }

        public XElement GetElement()
        {
            XElement element = new XElement(Element_Name);
            element.SetAttributeValue("Name", name);
            element.SetAttributeValue("UID", uniqueID);
            element.SetAttributeValue("OID", objectID);
            element.SetAttributeValue("IID", indexID);
            element.Add(Root.GetElement());

            return element;
        }

        private void SetValuesFromXElement(XElement element)
        {
            // Name may be absent and then reads as null. UID, OID and IID use explicit int casts,
            // which throw when the attribute is missing.
            name = (string)element.Attribute("Name");
            uniqueID = (int)element.Attribute("UID");
            objectID = (int)element.Attribute("OID");
            indexID = (int)element.Attribute("IID");
            // This instance is passed in so every loaded node refers back to it as its tree.
            root = RootNode.GetInstance(element.Element("RootNode"), this);
        }

        #endregion
    }
}
