using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 真偽値設定項目基底クラス
    /// </summary>
    [Serializable]
    public class BoolSettingItemBase : ICloneable
    {
        private bool value;
        private bool? defaultVal;
        private ItemAttr attribute;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public bool Value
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
        public bool? Default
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
        public object Clone()
        {
            BoolSettingItemBase cloned = (BoolSettingItemBase)this.MemberwiseClone();
            cloned.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return cloned;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static BoolSettingItemBase GetInstance(XElement element)
        {
            BoolSettingItemBase instance =
                new BoolSettingItemBase();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// Gets the element.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        /// <returns></returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);
            if (this.Default.HasValue)
            {
                // Default is written only when it has a value, so null survives the round trip.
                element.SetAttributeValue(ns + "Default", this.Default.Value);
            }

            element.SetAttributeValue(ns + "Value", this.Value);
            if (this.Attribute != null)
            {
                element.Add(this.Attribute.GetElement());
            }
            return element;
        }

        /// <summary>
        /// Sets the values from x element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="ns">The ns.</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute defaultAttr = element.Attribute(ns + "Default");
            if (defaultAttr != null)
            {
                // The bool cast accepts XML boolean text such as "true", "false", "1" or "0";
                // other text throws.
                this.Default = (bool)defaultAttr;
            }
            else
            {
                this.Default = null;
            }

            // Value is required; the bool cast throws when the attribute is missing.
            this.Value = (bool)element.Attribute(ns + "Value");
            XElement attribute = element.Element(ns + ItemAttr.Element_Name);
            this.Attribute = attribute != null ? ItemAttr.GetInstance(attribute) : null;
        }
    }
}
