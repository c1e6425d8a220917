/*
 * Describes how detected objects are linked: one root entry plus any number of sub entries, each
 * naming a link and the detection node it targets. Both entry kinds implement ITargetNode. The
 * root's target is its own Name and its relationship is fixed to OneToOne. A sub entry targets
 * LinkNode and carries its own relationship and imaging method. ObjectLinkSetting owns both kinds,
 * writes them as child elements, and offers lookups that walk the root first and then the subs in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class SubLinkSetting : ITargetNode, ICloneable
    {
        public const string Element_Name = "SubLinkSetting";

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private string parentNode;
        public string ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        private string linkNode;
        public string LinkNode
        {
            get { return linkNode; }
            set { linkNode = value; }
        }

        private RelationshipType relationship;
        public RelationshipType Relationship
        {
            get { return relationship; }
            set { relationship = value; }
        }

        /// <summary>
        /// Starts as a new ImagingMethod so GetElement and Clone can use it without a null check.
        /// </summary>
        private ImagingMethod imagingMethod = new ImagingMethod();
        public ImagingMethod ImagingMethod
        {
            get { return imagingMethod; }
            set { imagingMethod = value; }
        }

        #region ITargetNode メンバ

        /// <summary>
        /// Maps the ITargetNode target onto LinkNode, so setting either property changes the same
        /// field.
        /// </summary>
        public string TrgetNode
        {
            get { return LinkNode; }
            set { LinkNode = value;}
        }

        #endregion

        public static SubLinkSetting GetInstance(XElement element)
        {
            SubLinkSetting instance = new SubLinkSetting();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "ParentNode", this.ParentNode);
            element.SetAttributeValue(ns + "LinkNode", this.LinkNode);
            element.SetAttributeValue(ns + "Relationship", this.Relationship);
            // The imaging method is always written with lightDataMode false, and reading also
            // passes false.
            element.Add(imagingMethod.GetElement(false));
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.ParentNode = (string)element.Attribute(ns + "ParentNode");
            this.LinkNode = (string)element.Attribute(ns + "LinkNode");
            // Relationship is required and its text must name a RelationshipType member.
            this.Relationship = (RelationshipType)Enum.Parse(typeof(RelationshipType), element.Attribute(ns + "Relationship").Value);
            // An ImagingMethod child is expected; it is found by ImagingMethod.Element_Name.
            this.ImagingMethod = ImagingMethod.GetInstance(element.Element(ns + ImagingMethod.Element_Name), false);
        }

        public object Clone()
        {
            var obj = (MemberwiseClone() as SubLinkSetting);
            // The imaging method is cloned so the copy does not share it; the strings and the enum
            // come across with MemberwiseClone.
            obj.ImagingMethod = imagingMethod.Clone() as ImagingMethod;
            return obj;
        }
    }

    [Serializable]
    public class RootLinkSetting : ITargetNode, ICloneable
    {
        public const string Element_Name = "RootLinkSetting";

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value;}
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        #region ITargetNode メンバ

        /// <summary>
        /// The root has no separate link field: its target is its own Name, so setting TrgetNode
        /// renames the root.
        /// </summary>
        public string TrgetNode
        {
            get { return Name; }
            set { Name = value;}
        }

        /// <summary>
        /// Read-only and always OneToOne; it is neither written to nor read from XML.
        /// </summary>
        public RelationshipType Relationship
        {
            get { return RelationshipType.OneToOne; }
        }

        #endregion

        public static RootLinkSetting GetInstance(XElement element)
        {
            RootLinkSetting instance = new RootLinkSetting();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
        }

        public object Clone()
        {
            // Only strings are held, so a shallow copy is enough.
            return MemberwiseClone() as RootLinkSetting;
        }
    }

    [Serializable]
    public class ObjectLinkSetting : ICloneable
    {
        public const string Element_Name = "ObjectLinkSetting";

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private RootLinkSetting rootLinkSetting = new RootLinkSetting();
        public RootLinkSetting RootLinkSetting
        {
            get { return rootLinkSetting; }
            set { rootLinkSetting = value; }
        }

        private List<SubLinkSetting> subLinkSettingList = new List<SubLinkSetting>();
        public List<SubLinkSetting> SubLinkSettingList
        {
            get { return subLinkSettingList; }
            set { subLinkSettingList = value; }
        }

        /// <summary>
        /// Lazy: the root comes first, then the subs in list order, and the list is read only as
        /// the sequence is enumerated.
        /// </summary>
        public IEnumerable<ITargetNode> GetNodeList()
        {
            yield return rootLinkSetting;
            foreach (var sub in subLinkSettingList)
            {
                yield return sub;
            }
        }

        /// <summary>
        /// A HashSet, so a name used twice appears once.
        /// </summary>
        public HashSet<string> GetLinkNameList()
        {
            var ret = new HashSet<string>();
            ret.Add(rootLinkSetting.Name);
            foreach (var sub in subLinkSettingList)
            {
                ret.Add(sub.Name);
            }
            return ret;
        }

        /// <summary>
        /// Collects every target, namely the root's Name and each sub's LinkNode, with repeats
        /// merged.
        /// </summary>
        public HashSet<string> GetLinkDetectNameList()
        {
            var ret = new HashSet<string>();
            ret.Add(rootLinkSetting.TrgetNode);
            foreach (var sub in subLinkSettingList)
            {
                ret.Add(sub.TrgetNode);
            }
            return ret;
        }

        /// <summary>
        /// Maps each link name to its target. Dictionary.Add throws on a repeated key, so every
        /// link name, the root's included, must be distinct and non-null.
        /// </summary>
        public Dictionary<string, string> GetLinkNameToDetectNameDic()
        {
            var ret = new Dictionary<string, string>();
            ret.Add(rootLinkSetting.Name, rootLinkSetting.TrgetNode);
            foreach (var sub in subLinkSettingList)
            {
                ret.Add(sub.Name, sub.TrgetNode);
            }
            return ret;
        }

        /// <summary>
        /// Inverts the mapping by grouping link names under their target. The root's list starts
        /// with its TrgetNode, which equals its Name, and a sub whose target is the root's Name
        /// joins that list. Example: root A and subs B targeting A and C targeting X give A: [A, B]
        /// and X: [C].
        /// </summary>
        public Dictionary<string, List<string>>  GetDetectNameToLinkNameDic()
        {
            var ret = new Dictionary<string, List<string>>();
            ret.Add(rootLinkSetting.TrgetNode, new List<string>() { rootLinkSetting.TrgetNode });
            foreach (var sub in subLinkSettingList)
            {
                if(ret.ContainsKey(sub.TrgetNode) == false)
                {
                    ret.Add(sub.TrgetNode, new List<string>());
                }
                ret[sub.TrgetNode].Add(sub.Name);
            }
            return ret;
        }

        public static ObjectLinkSetting GetInstance(XElement element)
        {
            ObjectLinkSetting instance = new ObjectLinkSetting();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.Add(this.RootLinkSetting.GetElement());
            foreach (var sub in this.SubLinkSettingList)
            {
                element.Add(sub.GetElement());
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            // The RootLinkSetting child is expected; sub entries are then read in document order.
            this.RootLinkSetting = RootLinkSetting.GetInstance(element.Element(ns + RootLinkSetting.Element_Name));
            foreach (var child in element.Elements(ns + SubLinkSetting.Element_Name))
            {
                this.SubLinkSettingList.Add(SubLinkSetting.GetInstance(child));
            } 
        }

        public object Clone()
        {
            // The root is cloned and a new sub list is filled with cloned entries, so the copy
            // shares none of the entry objects.
            var obj = (MemberwiseClone() as ObjectLinkSetting);
            obj.RootLinkSetting = (RootLinkSetting)this.RootLinkSetting.Clone();
            obj.SubLinkSettingList = new List<SubLinkSetting>();
            foreach (SubLinkSetting sub in this.SubLinkSettingList)
            {
                obj.SubLinkSettingList.Add((SubLinkSetting)sub.Clone());
            }
            return obj;
        }
    }
}
