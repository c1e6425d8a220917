/*
 * Represents a numeric setting for any comparable value type T: a current value with optional
 * minimum, maximum and default, plus an optional ItemAttr. GetInstance and SetValuesFromXElement
 * parse these from attributes of an element in ICMSchemaUtil.NS. GetElement writes them back under
 * the same attribute names and nests the ItemAttr element, so the two directions match. Clamp
 * brings Value into the bounds, and Clone copies the item together with its attribute.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 数値型設定項目基底クラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class NumericSettingItemBase<T> : ICloneable
        where T : struct, IComparable
    {
        private T value;
        /// <summary>
        /// Null minimum, maximum or default means that bound or default is absent. Absent ones are
        /// left out of the XML and come back as null when read.
        /// </summary>
        private T? minimum;
        private T? maximum;
        private T? defaultVal;
        private ItemAttr attribute;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public T? Minimum
        {
            get { return this.minimum; }
            set { this.minimum = value; }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public T? Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; }
        }

        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        public T? Default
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
        /// Clamps the value between the minimum and the maximum.
        /// </summary>
        public void Clamp()
        {
            // Both Minimum and Maximum must have values, or reading .Value on the nullable throws
            // InvalidOperationException. With Minimum 0 and Maximum 10, Value 15 becomes 10, Value
            // -3 becomes 0 and Value 5 stays 5. The first test sends a value above Maximum to
            // Maximum, and the second sends one below Minimum to Minimum.
            T result = this.Value.CompareTo(this.Minimum.Value) >= 0 && 0 < this.Value.CompareTo(this.Maximum.Value) ? this.Maximum.Value : this.Value.CompareTo(this.Minimum.Value) < 0 ? this.Minimum.Value : this.Value;
            this.Value = result;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            NumericSettingItemBase<T> cloned  = (NumericSettingItemBase<T>)this.MemberwiseClone();
            // MemberwiseClone already copies the value and the nullable bounds, which are value
            // types. Only the ItemAttr reference needs its own copy, so that edits to the clone's
            // attribute do not reach the original.
            cloned.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return cloned;
        }

        /// <summary>
        /// 文字列を取得。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // A Caption of Gain with a Value of 5 gives Gain:5, and with no attribute the result
            // is just 5.
            return (this.Attribute != null ? this.Attribute.Caption + ":" : "") + this.Value.ToString();
        }

        /// <summary>
        /// XMLElementを指定して数値型設定項目のインスタンスを作成
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <returns>XMLElementを指定して数値型設定項目</returns>
        public static NumericSettingItemBase<T> GetInstance(XElement element)
        {
            NumericSettingItemBase<T> instance = new NumericSettingItemBase<T>();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 数値型設定項目用XMLElementを取得
        /// </summary>
        /// <param name="elementName">要素の名前</param>
        /// <returns>数値型設定項目用XMLElement</returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);
            if (this.Minimum.HasValue)
            {
                // The bounds and the default are written only when present, while Value below is
                // always written.
                element.SetAttributeValue(ns + "Minimum", this.Minimum);
            }
            if (this.Maximum.HasValue)
            {
                element.SetAttributeValue(ns + "Maximum", this.Maximum);
            }
            if (this.Default.HasValue)
            {
                element.SetAttributeValue(ns + "Default", this.Default);
            }
            element.SetAttributeValue(ns + "Value", this.Value);
            if (this.Attribute != null)
            {
                element.Add(this.Attribute.GetElement());
            }
            return element;
        }

        /// <summary>
        /// XMLElement、名前空間から数値型設定項目に値を設定
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each missing optional attribute resets its property to null, so reading into an
            // instance leaves no earlier bound or default behind.
            XAttribute minimumAttr = element.Attribute(ns + "Minimum");
            if (minimumAttr != null)
            {
                this.Minimum = ICMSchemaUtil.FromStringUseParseMethod<T>(minimumAttr.Value);
            }
            else
            {
                this.Minimum = null;
            }

            XAttribute maximumAttr = element.Attribute(ns + "Maximum");
            if (maximumAttr != null)
            {
                this.Maximum = ICMSchemaUtil.FromStringUseParseMethod<T>(maximumAttr.Value);
            }
            else
            {
                this.Maximum = null;
            }

            XAttribute defaultAttr = element.Attribute(ns + "Default");
            if (defaultAttr != null)
            {
                this.Default = ICMSchemaUtil.FromStringUseParseMethod<T>(defaultAttr.Value);
            }
            else
            {
                this.Default = null;
            }

            // The Value attribute is required. If it is missing, valueAttr is null and reading its
            // Value throws NullReferenceException. Its text is parsed to T by
            // ICMSchemaUtil.FromStringUseParseMethod, the same helper used for the bounds.
            XAttribute valueAttr = element.Attribute(ns + "Value");
            this.Value = ICMSchemaUtil.FromStringUseParseMethod<T>(valueAttr.Value);

            XElement attribute = element.Element(ns + ItemAttr.Element_Name);            
            // A missing nested ItemAttr element leaves Attribute null, which GetElement and
            // ToString both handle.
            this.Attribute = attribute != null ? ItemAttr.GetInstance(attribute) : null;
        }
    }
}
