/*
 * Holds one boolean setting with an optional default and optional UI attributes, and converts it
 * to and from an XML element in the ICMSchemaUtil.NS namespace. GetInstance creates an empty item
 * and fills it through SetValuesFromXElement. GetElement writes the same attribute names back, so
 * an element it produces reads back to the same Value and Default. Clone copies the item and gives
 * the copy its own ItemAttr.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// boolなどの設定項目
    /// </summary>
    [Serializable]
    public class BoolSettingItemBase : ICloneable
    {
        /// <summary>
        /// 設定値
        /// </summary>
        private bool value;

        /// <summary>
        /// デフォルトの設定値
        /// </summary>
        private Nullable<bool> defaultVal;

        /// <summary>
        ///  属性
        /// </summary>
        private ItemAttr attribute;

        /// <summary>
        /// 設定値
        /// </summary>
        public bool Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// デフォルトの設定値
        /// </summary>
        public Nullable<bool> Default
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
        public object Clone()
        {
            // MemberwiseClone already copies Value and Default, which are value types. Attribute
            // is the only reference, so it is replaced by its own clone; edits to the copy's
            // caption or unit then don't reach the original.
            var retVal = (BoolSettingItemBase)this.MemberwiseClone();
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
        /// <returns>同等のインスタンス</returns>
        public static BoolSettingItemBase GetInstance(XElement element)
        {
            BoolSettingItemBase @this = new BoolSettingItemBase();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        #endregion From XElement

        #region To XElement

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns>同等なXElement</returns>
        public XElement GetElement(string elementName)
        {
            var ns = ICMSchemaUtil.NS;

            XElement retVal = new XElement(ns + elementName);

            // Default is written only when it has a value, and SetValuesFromXElement turns a
            // missing Default attribute back into null.
            if (this.Default.HasValue)
            {
                retVal.SetAttributeValue(ns + "Default", this.Default);
            }
            // Value is always written, and LINQ to XML formats a bool as "true" or "false".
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
            // Attributes are looked up with the namespace added, so an unqualified Default or
            // Value attribute in the XML is not found.
            var defaultAttrib = element.Attribute(ns + "Default");
            if (defaultAttrib != null)
            {
                this.Default = (bool)defaultAttrib;
            }
            else
            {
                // Reset explicitly, so an absent attribute leaves no earlier Default behind.
                this.Default = null;
            }

            // Value is required: converting a missing attribute to bool throws, and text that
            // isn't a valid xs:boolean ("true", "false", "1", "0") fails to convert.
            this.Value = (bool)element.Attribute(ns + "Value");

            // The optional child is looked up by the literal name, which is the same string as
            // ItemAttr.Element_Name; without that child, Attribute becomes null.
            XElement itemAttr = element.Element(ns + "ItemAttr");
            this.Attribute = itemAttr != null ? ItemAttr.GetInstance(itemAttr) : null;
        }

        #endregion To XElement

        #endregion IDataAccess
    }
}
