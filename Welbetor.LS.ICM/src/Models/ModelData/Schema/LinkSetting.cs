/*
 * Describes how objects are linked: an ObjectLinkSetting holds one RootLinkSetting and a list of
 * SubLinkSetting, and each maps to and from its own XML element in the ICMSchemaUtil.NS namespace.
 * Root and sub links both implement ITargetNode and expose the node they point at through
 * TrgetNode. For the root that node is its own Name; for a sub link it is LinkNode. A sub link
 * names its ParentNode and LinkNode and carries a RelationshipType and an ImagingMethod child,
 * while the root's Relationship is fixed at OneToOne. ObjectLinkSetting writes the root before the
 * sub links, and its Clone clones the root and every sub link.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema.Node;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class SubLinkSetting : ITargetNode, ICloneable
    {
        /// <summary>
        /// サブリンク設定定義XMLのElement名
        /// </summary>
        public const string Element_Name = "SubLinkSetting";

        #region フィールド定義

        private string name;
        private string caption;
        /// <summary>
        /// Both node names start null; a null value writes no attribute, and reading a missing
        /// attribute gives null again.
        /// </summary>
        private string parentNode = null;
        private string linkNode = null;
        private RelationshipType relationship;

        private ImagingMethod imagingMethod = null;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// 親ノード名
        /// </summary>
        public string ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }
        /// <summary>
        /// リンク先ノード名
        /// </summary>
        public string LinkNode
        {
            get { return linkNode; }
            set { linkNode = value; }
        }
        /// <summary>
        /// 関係種別
        /// </summary>
        public RelationshipType Relationship
        {
            get { return relationship; }
            set { relationship = value; }
        }
        public ImagingMethod ImagingMethod
        {
            get { return imagingMethod; }
            set { imagingMethod = value; }
        }

        /// <summary>
        /// Maps onto LinkNode, so setting TrgetNode changes the link destination that is written as
        /// the LinkNode attribute.
        /// </summary>
        public string TrgetNode
        {
            get { return LinkNode; }
            set { LinkNode = value; }
        }
        #endregion

        #region メソッド定義

        public static SubLinkSetting GetInstance(XElement element)
        {
            var newIns = new SubLinkSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "Name", Name);
            outputElement.SetAttributeValue(ns + "Caption", Caption);
            outputElement.SetAttributeValue(ns + "ParentNode", ParentNode);
            outputElement.SetAttributeValue(ns + "LinkNode", LinkNode);
            outputElement.SetAttributeValue(ns + "Relationship", Relationship);
            // ImagingMethod has to be set before GetElement is called, because its element is
            // added without a check.
            outputElement.Add(this.ImagingMethod.GetElement());

            return outputElement;

        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            ParentNode = (string)element.Attribute(ns + "ParentNode");
            LinkNode = (string)element.Attribute(ns + "LinkNode");
            // Relationship is required and must name a RelationshipType member. ImagingMethod is
            // read from the first child with that name, which is expected to be present.
            Relationship = (RelationshipType)Enum.Parse(typeof(RelationshipType), element.Attribute(ns + "Relationship").Value);
            this.ImagingMethod = Schema.ImagingMethod.GetInstance(element.Element(ns + "ImagingMethod"));
        }

        public object Clone()
        {
            SubLinkSetting copied = this.MemberwiseClone() as SubLinkSetting;
            // The ImagingMethod is cloned so the copy's parameters can change on their own; the
            // string and enum fields are already copied by MemberwiseClone.
            copied.ImagingMethod = this.ImagingMethod == null ? null : this.ImagingMethod.Clone() as ImagingMethod;
            return copied;
        }
        #endregion

    }

    [Serializable]
    public class RootLinkSetting : ITargetNode, ICloneable
    {
        /// <summary>
        /// ルートリンク設定定義XMLのElement名
        /// </summary>
        public const string Element_Name = "RootLinkSetting";

        #region フィールド定義

        private string name;
        private string caption;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// For the root, the target node is its own Name, so setting TrgetNode renames the root.
        /// </summary>
        public string TrgetNode
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// The relationship is fixed and is neither written to nor read from XML.
        /// </summary>
        public RelationshipType Relationship { get { return RelationshipType.OneToOne; } }
        #endregion

        #region メソッド定義

        public static RootLinkSetting GetInstance(XElement element)
        {
            var newIns = new RootLinkSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "Name", Name);
            outputElement.SetAttributeValue(ns + "Caption", Caption);
            return outputElement;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
        }

        public object Clone()
        {
            // Both fields are strings, so a memberwise copy shares nothing that can be changed in
            // place.
            return this.MemberwiseClone();
        }
        #endregion
    }

    [Serializable]
    public class ObjectLinkSetting : ICloneable
    {
        /// <summary>
        /// オブジェクトリンク設定定義XMLのElement名
        /// </summary>
        public const string Element_Name = "ObjectLinkSetting";

        private string name;
        private string caption;
        private RootLinkSetting root;
        /// <summary>
        /// Starts empty, so a new instance writes no sub links; SetValuesFromXElement clears and
        /// refills this same list object.
        /// </summary>
        private List<SubLinkSetting> subLinkList = new List<SubLinkSetting>();

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// ルート定義
        /// </summary>
        public RootLinkSetting Root
        {
            get { return root; }
            set { root = value; }
        }
        /// <summary>
        /// サブリンク設定 要素リスト
        /// </summary>
        public List<SubLinkSetting> SubLinkList
        {
            get { return subLinkList; }
            set { subLinkList = value; }
        }

        public static ObjectLinkSetting GetInstance(XElement element)
        {
            var newIns = new ObjectLinkSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "Name", Name);
            outputElement.SetAttributeValue(ns + "Caption", Caption);
            // Root has to be set here, and its element comes before any sub link.
            outputElement.Add(Root.GetElement());
            for (int i = 0; i < SubLinkList.Count; i++)
                outputElement.Add(SubLinkList[i].GetElement());

            return outputElement;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            // Only the first RootLinkSetting child is read. SubLinkSetting children are read in
            // document order, which becomes their order in SubLinkList.
            this.Root = RootLinkSetting.GetInstance(element.Element(ns + RootLinkSetting.Element_Name));
            // Clearing first means the list holds only the sub links parsed from this element.
            this.subLinkList.Clear();
            foreach (var eaT in element.Elements(ns + SubLinkSetting.Element_Name))
            {
                this.subLinkList.Add(SubLinkSetting.GetInstance(eaT));
            }
        }

        public object Clone()
        {
            ObjectLinkSetting copied = this.MemberwiseClone() as ObjectLinkSetting;
            // The root and each sub link are cloned, so the copy shares none of them; a null
            // SubLinkList stays null in the copy.
            copied.Root = this.Root == null ? null : this.Root.Clone() as RootLinkSetting;
            if (this.SubLinkList != null)
            {
                copied.SubLinkList = new List<SubLinkSetting>();

                foreach (SubLinkSetting info in this.SubLinkList)
                {
                    copied.SubLinkList.Add(info.Clone() as SubLinkSetting);
                }
            }
            return copied;
        }
    }
}
