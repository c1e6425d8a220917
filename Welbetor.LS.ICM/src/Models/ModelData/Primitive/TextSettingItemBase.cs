/*
 * Holds one text setting with an optional default and optional UI attributes, and maps it to an
 * XML element in the ICMSchemaUtil.NS namespace. GetInstance reads Default, Value and an ItemAttr
 * child through SetValuesFromXElement, and GetElement writes them back under the element name the
 * caller gives. Unlike the numeric and bool items, every part here may be absent, and a missing
 * attribute simply reads as null.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 文字列などの設定項目
    /// </summary>
    [Serializable]
    public class TextSettingItemBase : ICloneable
    {
        /// <summary>
        /// 設定値
        /// </summary>
        private string value;

        /// <summary>
        /// デフォルト
        /// </summary>
        private string defaultVal;

        /// <summary>
        ///  属性
        /// </summary>
        private ItemAttr attribute;

        /// <summary>
        /// 設定値
        /// </summary>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// デフォルト
        /// </summary>
        public string Default
        {
            get { return this.defaultVal; }
            set { this.defaultVal = value; }
        }

        /// <summary>
        ///  属性
        /// </summary>
        public ItemAttr Attribute
        {
            get { return this.attribute; }
            set { this.attribute = value; }
        }

        #region Clone
        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // Strings are immutable, so the member-wise copy of Value and Default is already
            // independent and only Attribute is cloned separately. Clone is virtual, so a derived
            // item can extend the copy.
            var retVal = (TextSettingItemBase)this.MemberwiseClone();
            retVal.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;

            return retVal;
        }
        #endregion

        #region IDataAccess

        #region From XElement

        /// <summary>
        /// インスタンスを生成し、必要な値を設定する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>TextSettingItemBase</returns>
        public static TextSettingItemBase GetInstance(XElement element)
        {
            TextSettingItemBase @this = new TextSettingItemBase();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }
        #endregion From XElement

        #region To XElement

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns>XElement</returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retVal = new XElement(ns + elementName);

            // A null Default is left out, which matches the null that SetValuesFromXElement gives
            // for a missing attribute.
            if (this.Default != null)
            {
                retVal.SetAttributeValue(ns + "Default", this.Default);
            }
            // SetAttributeValue with a null value writes no attribute, so a null Value also reads
            // back as null.
            retVal.SetAttributeValue(ns + "Value", this.Value);

            if (this.Attribute != null)
            {
                retVal.Add(this.Attribute.GetElement());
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
            XAttribute defaultAttrib = element.Attribute(ns + "Default");
            this.Default = defaultAttrib != null ? (string)defaultAttrib : null;
            // Converting a missing attribute to string returns null instead of throwing, so Value
            // is optional here.
            this.Value = (string)element.Attribute(ns + "Value");

            XElement itemAttr = element.Element(ns + "ItemAttr");
            // Without an ItemAttr child, Attribute becomes null.
            this.Attribute = itemAttr != null ? Primitive.ItemAttr.GetInstance(itemAttr) : null;
        }
        #endregion To XElement

        #endregion IDataAccess
    }
}
