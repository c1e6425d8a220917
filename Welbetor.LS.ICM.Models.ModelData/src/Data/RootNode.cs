/*
 * Top node of a LinkTree, starting with one index, object and unique ID each (-1 until set).
 * IndexID, ObjectID and UniqueID read and write slot 0 of those lists. It owns the child list and
 * starts the recursive operations: path lookup, structure cloning, node-path building and XML
 * writing all descend from here into SubNode and ManyNode children. GetNodeInstance picks the node
 * class for each XML child element by its element name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class RootNode : INode
    {
        public const string Element_Name = "RootNode";

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private LinkTree tree;

        /// <summary>
        /// Each list starts with a single -1 so IndexID, ObjectID and UniqueID have a slot 0 before
        /// any value is loaded. Replacing a list with an empty one makes those properties throw.
        /// </summary>
        private List<int> indexIndices = new List<int> { -1 };

        public List<int> IndexIndices
        {
            get { return indexIndices; }
            set { indexIndices = value; }
        }

        private List<int> objectIndices = new List<int> { -1 };

        public List<int> ObjectIndices
        {
            get { return objectIndices; }
            set { objectIndices = value; }
        }

        private List<int> uniqueIndices = new List<int> { -1 };

        public List<int> UniqueIndices
        {
            get { return uniqueIndices; }
            set { uniqueIndices = value; }
        }

        public RootNode(string name, LinkTree tree)
        {
            this.name = name;
            this.tree = tree;
        }

        internal RootNode() { }

        public LinkTree Tree
        {
            get { return tree; }
            set { tree = value; }
        }

        public INode Parent
        {
            // Always null, and assigning a parent throws.
            get { return null; }
            set { throw new NotImplementedException("Root node"); }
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

        public int IndexID
        {
            get { return this.IndexIndices[0]; }
            set { this.IndexIndices[0] = value; }
        }

        public int ObjectID
        {
            get { return this.ObjectIndices[0]; }
            set { this.ObjectIndices[0] = value; }
        }

        public int UniqueID
        {
            get { return this.UniqueIndices[0]; }
            set { this.UniqueIndices[0] = value; }
        }

        public INode GetNode(List<int> path, int index = 0)
        {
            if (index == path.Count)
            {
                return this;
            }

            // Descends only for an index from 0 to Children.Count - 1, and anything else returns
            // null. Example: path [1, 0] goes to Children[1], then to its Children[0], which
            // returns itself at index 2.
            if (path[index] > -1 && Children.Count > path[index])
            {
                return Children[path[index]].GetNode(path, index + 1);
            }

            return null;
        }

        public INode CloneStructure(LinkTree tree)
        {
            // IDs are not copied, so the clone's lists start at -1. Each cloned child is pointed
            // back at the cloned parent.
            var cloned = new RootNode { Name = name, tree = tree };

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
            // The root's own entry goes in first, because each child builds its path from
            // nodePath[parent.Name].
            nodePath.Add(name, new List<int>());

            foreach (var child in children)
            {
                child.SetNodePath(ref nodePath);
            }
        }

        public override string ToString()
        {
            return Name + ", ID:" + this.IndexID.ToString() + ", UID:" + this.UniqueID.ToString() + ", OID:" + this.ObjectID.ToString();
        }

        #region Xml

        internal static INode GetNodeInstance(XElement element, LinkTree tree, INode parent = null)
        {
            // Chooses the node kind by element name. An unknown name is traced and null is
            // returned, and the loaders add that null to Children unchanged.
            if (element.Name == Element_Name)
                return GetInstance(element, tree);
            else if (element.Name == SubNode.Element_Name)
                return SubNode.GetInstance(element, tree, parent);
            else if (element.Name == ManyNode.Element_Name)
                return ManyNode.GetInstance(element, tree, parent);
            else
                Trace.WriteLine("Link Node load error");

            return null;
        }

        public static RootNode GetInstance(XElement element, LinkTree tree)
        {
            // Tree is set before reading so that each child created during the read receives it.
            var instance = new RootNode { Tree = tree };
            instance.SetValuesFromXElement(element);
            return instance;
        }

        public XElement GetElement()
        {
            XElement element = new XElement(Element_Name);
            element.SetAttributeValue("Name", name);
            element.SetAttributeValue("UID", UniqueID);
            element.SetAttributeValue("OID", ObjectID);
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
            // All three ID attributes are required here, because the explicit int casts throw when
            // one is absent.
            UniqueID = (int)element.Attribute("UID");
            ObjectID = (int)element.Attribute("OID");
            IndexID = (int)element.Attribute("IID");

            // Every child element is treated as a node in document order, so the child indices
            // used in paths follow that order.
            foreach (var childElement in element.Elements())
            {
                this.Children.Add(RootNode.GetNodeInstance(childElement, tree, this));
            }
        }

        #endregion
    }
}
