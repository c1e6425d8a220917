/*
 * ItemAttr holds the display attributes of one item and converts them to and from an XML element
 * in the PFSchemaUtil.NS namespace. GetInstance creates an empty instance and fills Name, Caption,
 * Unit and Description from an element through SetValuesFromXElement. GetElement writes those same
 * four values back. ExpanderInfo, FinderDescriptionInfoDic, TrainVisibility and
 * ControlVisibilityList are neither written nor read, so they are lost in an XML round trip. Clone
 * gives a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class ItemAttr : ICloneable
    {
        /// <summary>XElement名</summary>
        public const string Element_Name = "ItemAttr";

        #region プロパティ

        /// <summary>名称</summary>
        private string name;
        public string Name
        {
            get
            { return name; }
            set { name = value; }
        }

        /// <summary>表示名称</summary>
        private string caption;
        public string Caption
        {
            get
            { return caption; }
            set { caption = value; }
        }

        /// <summary>単位</summary>
        private string unit;
        public string Unit
        {
            get
            { return unit; }
            set { unit = value; }
        }

        /// <summary>説明書き</summary>
        private string description = "";
        /// <summary>
        /// Description starts as an empty string rather than null, so GetElement writes its text
        /// unless a caller sets it to null.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set { description = value; }
        }

        /// <summary>
        /// 展開部の情報
        /// </summary>
        public ParamValueAndInfo.ExpanderInfoType ExpanderInfo { get; set; }

        /// <summary>
        /// ファインダーに貼り付けるdescription情報
        /// </summary>
        public Dictionary<string, string> FinderDescriptionInfoDic { get; set; } 

        /// <summary>表示可能有無</summary>
        private bool trainVisibility;
        public bool TrainVisibility
        {
            get { return trainVisibility; }
            set { trainVisibility = value; }
        }

        /// <summary>コントロールの表示有無のリスト</summary>
        private List<string[]> controlVisibilityList;
        /// <summary>
        /// The list is null until assigned, so callers must create it before adding entries. Each
        /// entry is a string array whose layout is not checked here.
        /// </summary>
        public List<string[]> ControlVisibilityList
        {
            get { return controlVisibilityList; }
            set { controlVisibilityList = value; }
        }
        #endregion

        /// <summary>
        /// コピーを作成します
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The shallow copy shares ControlVisibilityList, FinderDescriptionInfoDic and
            // ExpanderInfo with the source.
            return (ItemAttr)this.MemberwiseClone();
        }

        #region インスタンス生成及びXElement生成

        /// <summary>
        /// XElementからItemAttrを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ItemAttr GetInstance(XElement element)
        {
            // Properties the element does not carry keep the defaults of a new instance:
            // ExpanderInfo, the dictionary and the list stay null, and TrainVisibility stays
            // false.
            ItemAttr ret = new ItemAttr();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// ItemAttrのXElementを返します
        /// </summary>
        public XElement GetElement()
        {
            // Using one namespace for the element and its attributes lets SetValuesFromXElement
            // read back, via GetInstance, what this method writes.
            XNamespace defaultNS = PFSchemaUtil.NS;
            XElement ret = new XElement(defaultNS + Element_Name);
            // Null properties are omitted, and the reader turns a missing attribute back into
            // null.
            if (Name != null)
            {
                ret.SetAttributeValue(defaultNS + "Name", Name);
            }
            if (Caption != null)
            {
                ret.SetAttributeValue(defaultNS + "Caption", Caption);
            }
            if (Unit != null)
            {
                ret.SetAttributeValue(defaultNS + "Unit", Unit);
            }
            if (Description != null)
            {
                // Description goes in the element text; an empty description writes no text.
                ret.Value = Description;
            }
            return ret;
        }

        /// <summary>
        /// XMLの設定値から表示項目パラメータクラスを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Attributes are matched by namespace plus local name. An unprefixed Name attribute
            // has no namespace in XML, so it does not match and the property stays null.
            XAttribute nameElement = element.Attribute(ns + "Name");
            Name = nameElement != null ? (string)nameElement : null;
            XAttribute captionElement = element.Attribute(ns + "Caption");
            Caption = captionElement != null ? (string)captionElement : null;
            XAttribute unitElement = element.Attribute(ns + "Unit");
            Unit = unitElement != null ? (string)unitElement : null;
            // A missing description reads back as an empty string, never null.
            Description = element.Value;
        }

        #endregion
    }
}
