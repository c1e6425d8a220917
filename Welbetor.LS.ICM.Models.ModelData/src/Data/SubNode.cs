/*
 * Inner node of a LinkTree that may have children and normally holds zero or one linked object as
 * entries in its index, object and unique ID lists. The nullable IndexID, ObjectID and UniqueID
 * properties map an empty list to null and a value to slot 0. The XML form writes and reads each
 * ID attribute only when it is present. Path lookup, cloning, node-path building and XML output
 * recurse through the children in the same way as RootNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class SubNode : INode
    {
        public const string Element_Name = "SubNode";

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private LinkTree tree;
        public LinkTree Tree
        {
            get { return tree; }
            set { tree = value; }
        }

        private INode parent;
        public INode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Empty with capacity 1: a SubNode starts with no IDs, which the nullable properties below
        /// report as null.
        /// </summary>
        private List<int> indexIndices = new List<int>(1);
        public List<int> IndexIndices
        {
            get { return indexIndices; }
            set { indexIndices = value; }
        }

        private List<int> objectIndices = new List<int>(1);
        public List<int> ObjectIndices
        {
            get { return objectIndices; }
            set { objectIndices = value; }
        }

        private List<int> uniqueIndices = new List<int>(1);
        public List<int> UniqueIndices
        {
            get { return uniqueIndices; }
            set { uniqueIndices = value; }
        }

        private List<INode> children = new List<INode>();
        public List<INode> Children
        {
            get { return children; }
            set { children = value; }
        }

        public RelationshipType Relationship
        {
            get { return RelationshipType.OneToOne; }
        }

        public SubNode(string name, LinkTree tree)
        {
            this.name = name;
            this.tree = tree;
        }

        internal SubNode() { }

        public int? IndexID
        {
            // Returns null for an empty list, otherwise slot 0.
            get { return (IndexIndices.Count == 0) ? null : (int?)this.IndexIndices[0]; }
            set
            {
                // Setting null empties the list. A value is added to an empty list or overwrites
                // slot 0, so this setter never grows the list past one entry.
                if (value == null)
                {
                    IndexIndices.Clear();
                }
                else
                {
                    if (IndexIndices.Count == 0)
                        IndexIndices.Add((int)value);
                    else
                        IndexIndices[0] = (int)value;
                }
            }
        }

        public int? ObjectID
        {
            get { return (ObjectIndices.Count == 0) ? null : (int?)this.ObjectIndices[0]; }
            set
            {
                // Same rule as IndexID: null clears the list, and a value fills or overwrites slot
                // 0.
                if (value == null)
                {
                    ObjectIndices.Clear();
                }
                else
                {
                    if (ObjectIndices.Count == 0)
                        ObjectIndices.Add((int)value);
                    else
                        ObjectIndices[0] = (int)value;
                }
            }
        }

        public int? UniqueID
        {
            get { return (UniqueIndices.Count == 0) ? null : (int?)this.UniqueIndices[0]; }
            set
            {
                // Same rule as IndexID: null clears the list, and a value fills or overwrites slot
                // 0.
                if (value == null)
                {
                    UniqueIndices.Clear();
                }
                else
                {
                    if (UniqueIndices.Count == 0)
                        UniqueIndices.Add((int)value);
                    else
                        UniqueIndices[0] = (int)value;
                }
            }
        }

        public INode GetNode(List<int> path, int index = 0)
        {
            if (index == path.Count)
            {
                return this;
            }

            // Same descent rule as RootNode.GetNode: only an index from 0 to Children.Count - 1
            // continues, and anything else gives null.
            if (path[index] > -1 && Children.Count > path[index])
            {
                return Children[path[index]].GetNode(path, index + 1);
            }

            return null;
        }

        public INode CloneStructure(LinkTree tree)
        {
            // Copies the name, the tree and the child structure only, so the clone has no IDs.
            var cloned = new SubNode { Name = name, tree = tree };

            foreach (var child in children)
            {
                var clonedChild = child.CloneStructure(tree);
                clonedChild.Parent = cloned;
                cloned.children.Add(clonedChild);
            }

            return cloned;
        }

        public void SetNodePath(ref Dictionary<string, List<int>> nodePath)
        {
            // A SubNode without a parent counts as a root and gets an empty path. Unlike ManyNode,
            // it still goes on to its children.
            if (parent == null)
            {
                nodePath.Add(Name, new List<int>());
            }
            else
            {
                // Copies the parent's path rather than sharing the list, then appends this node's
                // position. Example: a parent at [1] with this node as its first child gives [1,
                // 0]. A duplicate name makes Add throw.
                var list = new List<int>(nodePath[parent.Name]);
                list.Add(parent.Children.IndexOf(this));
                nodePath.Add(Name, list);
            }

            // Runs after this node's own entry exists, because each child looks that entry up by
            // name.
            foreach (var child in Children)
            {
                child.SetNodePath(ref nodePath);
            }
        }

        public override string ToString()
        {
            // A missing ID prints as an empty string, as in "Nucleus, ID:, UID:, OID:".
            return Name + ", ID:" + this.IndexID.ToString() + ", UID:" + this.UniqueID.ToString() + ", OID:" + this.ObjectID.ToString();
        }

        #region Xml

        public static SubNode GetInstance(XElement element, LinkTree tree, INode parent)
        {
            var instance = new SubNode { Tree = tree, Parent = parent };
            instance.SetValuesFromXElement(element);
            return instance;
        }

        public XElement GetElement()
        {
            XElement element = new XElement(Element_Name);
            element.SetAttributeValue("Name", name);

            // IDs are written only when present, so a node without IDs round-trips with no ID
            // attributes.
            if (UniqueID != null)
                element.SetAttributeValue("UID", UniqueID);

            if (ObjectID != null)
                element.SetAttributeValue("OID", ObjectID);

            if (IndexID != null)
                element.SetAttributeValue("IID", IndexID);

            foreach (var child in Children)
            {
                element.Add(child.GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element)
        {
            name = (string)element.Attribute("Name");

            // Each ID attribute is optional. An absent one leaves its list empty and the property
            // null.
            var uniqueIDAttributes = element.Attribute("UID");
            if (uniqueIDAttributes != null)
                UniqueID = (int)uniqueIDAttributes;

            var objectIDAttributes = element.Attribute("OID");
            if (objectIDAttributes != null)
                ObjectID = (int)objectIDAttributes;

            var indexIDAttributes = element.Attribute("IID");
            if (indexIDAttributes != null)
                IndexID = (int)indexIDAttributes;

            foreach (var childElement in element.Elements())
            {
                // Child elements go through RootNode.GetNodeInstance with this node as the parent.
                Children.Add(RootNode.GetNodeInstance(childElement, tree, this));
            }
        }

        #endregion
    }
}
