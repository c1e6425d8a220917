/*
 * Represents a free-text setting with a current value, an optional default and an optional
 * ItemAttr. It converts to and from an XML element whose Value and Default attributes and nested
 * ItemAttr element sit in ICMSchemaUtil.NS. GetInstance reads through SetValuesFromXElement, and
 * GetElement writes the same shape back.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 一般テキスト型設定項目基底クラス
    /// </summary>
    [Serializable]
    public class TextSettingItemBase : ICloneable
    {
        /// <summary>
        /// Value and Default stay null until they are set or read, and either may remain null
        /// through a save and load.
        /// </summary>
        private string value;
        private string defaultVal;
        private ItemAttr attribute;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        public string Default
        {
            get { return this.defaultVal; }
            set { this.defaultVal = value; }
        }

        /// <summary>
        /// Gets or sets the attribute.
        /// </summary>
        /// <value>
        /// The attribute.
        /// </value>
        public ItemAttr Attribute
        {
            get { return this.attribute; }
            set { this.attribute = value; }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // Clone is virtual so that derived info classes can override it. Both strings are
            // immutable, so only the ItemAttr needs a separate copy for the clone to be
            // independent of the original.
            TextSettingItemBase cloned = (TextSettingItemBase)this.MemberwiseClone();
            cloned.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return cloned;
        }

        /// <summary>
        /// XMLElementを指定して一般テキスト型設定項目のインスタンスを作成
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <returns>XMLElementを指定して一般テキスト型設定項目</returns>
        public static TextSettingItemBase GetInstance(XElement element)
        {
            TextSettingItemBase instance = new TextSettingItemBase();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 一般テキスト型設定項目用XMLElementを取得
        /// </summary>
        /// <param name="elementName">要素の名前</param>
        /// <returns>一般テキスト型設定項目用XMLElement</returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);

            // A null Default is left out of the element.
            if (this.Default != null)
            {
                element.SetAttributeValue(ns + "Default", this.Default);
            }

            // When Value is null, SetAttributeValue adds no attribute, and reading such an element
            // gives null again, so a null value is preserved.
            element.SetAttributeValue(ns + "Value", this.Value);
            if (this.Attribute != null)
            {
                element.Add(this.Attribute.GetElement());
            }
            return element;
        }

        /// <summary>
        /// XMLElement、名前空間から一般テキスト型設定項目に値を設定
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute defaultAttr = element.Attribute(ns + "Default");
            // The explicit string conversion of XAttribute yields null for a missing attribute.
            // Unlike the numeric item, a missing Value attribute therefore does not throw here.
            this.Default = defaultAttr != null ? (string)defaultAttr : null;

            this.Value = (string)element.Attribute(ns + "Value");

            XElement attribute = element.Element(ns + ItemAttr.Element_Name);
            // A missing nested ItemAttr element leaves Attribute null.
            this.Attribute = attribute != null ? ItemAttr.GetInstance(attribute) : null;
        }

    }
}
