/*
 * Leaf node of a LinkTree that holds any number of linked objects. Each object is one entry in
 * three parallel lists of index, object and unique IDs. It has no children, so both path lookup
 * and node-path building end here. Its XML form is a ManyNode element with one ID child per entry,
 * each carrying UID, OID and IID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class ManyNode : INode
    {
        public const string Element_Name = "ManyNode";
        public const string ID_Element_Name = "ID";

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
        /// Entry i of IndexIndices, ObjectIndices and UniqueIndices describes the same object, so
        /// the lists must stay the same length. ToString, GetElement and the reverse lookups all
        /// index the three lists up to ObjectIndices.Count.
        /// </summary>
        private List<int> indexIndices = new List<int>();
        public List<int> IndexIndices
        {
            get { return indexIndices; }
            set { indexIndices = value; }
        }

        private List<int> objectIndices = new List<int>();
        public List<int> ObjectIndices
        {
            get { return objectIndices; }
            set { objectIndices = value; }
        }

        private List<int> uniqueIndices = new List<int>();
        public List<int> UniqueIndices
        {
            get { return uniqueIndices; }
            set { uniqueIndices = value; }
        }

        public List<INode> Children
        {
            // As a leaf, Children is always null and assigning to it throws.
            get { return null; }
            set { throw new NotImplementedException("End node"); }
        }

        public RelationshipType Relationship
        {
            get { return RelationshipType.OneToMany; }
        }

        public ManyNode(string name, LinkTree tree)
        {
            this.name = name;
            this.tree = tree;
        }

        internal ManyNode() { }

        /// <summary>
        /// Matches only when the whole path has been consumed. Any remaining step returns null,
        /// since there are no children to descend into.
        /// </summary>
        public INode GetNode(List<int> path, int index = 0)
        {
            if (index == path.Count)
                return this;

            return null;
        }

        public INode CloneStructure(LinkTree tree)
        {
            // Copies only the name and the new tree. The ID lists start empty, and the caller sets
            // Parent.
            return new ManyNode { Name = name, tree = tree };
        }

        public void SetNodePath(ref Dictionary<string, List<int>> nodePath)
        {
            // With no parent, the node counts as a root of its own and gets an empty path.
            if (parent == null)
            {
                nodePath.Add(Name, new List<int>());
                return;
            }

            // Needs the parent's entry to be present already, which holds because a parent adds
            // itself before its children. Example: a parent path of [0], with this node second
            // among its children, gives [0, 1].
            var list = new List<int>(nodePath[parent.Name]);
            list.Add(parent.Children.IndexOf(this));
            nodePath.Add(Name, list);
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(Name);
            stringBuilder.Append(", Count:" + this.objectIndices.Count.ToString());

            for (var i = 0; i < objectIndices.Count; i++)
            {
                // Example output for one entry: "Spots, Count:1,ID:4, UID:9, OID:2".
                stringBuilder.Append(",ID:" + this.indexIndices[i].ToString() + ", UID:" + this.uniqueIndices[i].ToString() + ", OID:" + this.objectIndices[i].ToString());
            }

            return stringBuilder.ToString();
        }

        #region Xml

        public static ManyNode GetInstance(XElement element, LinkTree tree, INode parent)
        {
            // Tree and Parent are set before reading, because the element carries neither.
            var instance = new ManyNode { Tree = tree, Parent = parent };
            instance.SetValuesFromXElement(element);
            return instance;
        }

        public XElement GetElement()
        {
            XElement element = new XElement(Element_Name);
            element.SetAttributeValue("Name", name);

            for (var i = 0; i < objectIndices.Count; i++)
            {
                var manyElement = new XElement(ID_Element_Name);
                manyElement.SetAttributeValue("UID", uniqueIndices[i]);
                manyElement.SetAttributeValue("OID", objectIndices[i]);
                manyElement.SetAttributeValue("IID", indexIndices[i]);

                element.Add(manyElement);
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element)
        {
            name = (string)element.Attribute("Name");

            // Only ID child elements are read. Each must carry UID, OID and IID, since the
            // explicit int casts throw when one is missing.
            foreach (var idElement in element.Elements(ID_Element_Name))
            {
                var uniqueIndex = (int)idElement.Attribute("UID");
                this.uniqueIndices.Add(uniqueIndex);

                var objectIndex = (int)idElement.Attribute("OID");
                this.objectIndices.Add(objectIndex);

                var indexIndex = (int)idElement.Attribute("IID");
                this.indexIndices.Add(indexIndex);
            }
        }

        #endregion
    }
}
