/*
 * Holds the display attributes of a setting item, namely its name, caption, unit and description
 * text, and maps them to an ItemAttr XML element. The setting-item classes embed this element as a
 * child through GetElement and rebuild it through GetInstance. Name, Caption and Unit are optional
 * attributes, while the description is held as the element's text content.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// UIに表示される要素の属性
    /// </summary>
    [Serializable]
    public class ItemAttr : ICloneable
    {
        /// <summary>
        /// この型のElement名
        /// </summary>
        public const string Element_Name = "ItemAttr";

        /// <summary>
        /// ネットワーク上のこの項目名
        /// </summary>
        private string name;

        /// <summary>
        /// GUIでこの項目に表示される文字
        /// </summary>
        private string caption;

        /// <summary>
        /// GUIでこの項目に表示される値の単位
        /// </summary>
        private string unit;

        /// <summary>
        /// 説明文
        /// </summary>
        private string description = "";

        /// <summary>
        /// ネットワーク上のこの項目名
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// GUIでこの項目に表示される文字
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// GUIでこの項目に表示される値の単位
        /// </summary>
        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        /// <summary>
        /// この項目の説明文
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        #region Clone
        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is a string, and strings are immutable, so the member-wise copy can be
            // changed independently of the original.
            var retVal = (ItemAttr)this.MemberwiseClone();
            return retVal;
        }
        #endregion

        #region IDataAccess

        #region From XElement

        /// <summary>
        /// インスタンスを生成し、必要な値を設定する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns></returns>
        public static ItemAttr GetInstance(XElement element)
        {
            ItemAttr @this = new ItemAttr();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        #endregion From XElement

        #region To XElement

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // The element name is fixed whatever the parent is, so readers find it by
            // ItemAttr.Element_Name.
            XElement retVal = new XElement(ns + ItemAttr.Element_Name);

            // A null string is left out rather than written as an empty attribute, and
            // SetValuesFromXElement turns a missing attribute back into null.
            if (this.Name != null)
            {
                retVal.SetAttributeValue(ns + "Name", this.Name);
            }
            if (this.Caption != null)
            {
                retVal.SetAttributeValue(ns + "Caption", this.Caption);
            }
            if (this.Unit != null)
            {
                retVal.SetAttributeValue(ns + "Unit", this.Unit);
            }
            if (this.Description != null)
            {
                // Description goes into the element's text, and because the field starts as an
                // empty string, a new item writes empty text.
                retVal.Value = this.Description;
            }

            return retVal;
        }

        /// <summary>
        /// XElementから値を設定
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute nameAttrib = element.Attribute(ns + "Name");
            this.Name = nameAttrib != null ? (string)nameAttrib : null;

            XAttribute captionAttrib = element.Attribute(ns + "Caption");
            this.Caption = captionAttrib != null ? (string)captionAttrib : null;

            XAttribute unitAttrib = element.Attribute(ns + "Unit");
            this.Unit = unitAttrib != null ? (string)unitAttrib : null;

            // element.Value is never null: an element without text yields an empty string, and
            // text inside any child elements is joined into it. Description is therefore never
            // null after reading.
            this.Description = element.Value;
        }
        #endregion To XElement

        #endregion IDataAccess
    }
}
