/*
 * Holds one numeric setting of value type T with an optional minimum, maximum and default, plus
 * optional UI attributes, and maps it to an XML element in the ICMSchemaUtil.NS namespace.
 * GetInstance creates an empty item, and SetValuesFromXElement fills it, converting each number
 * through ICMSchemaUtil.FromStringUseParseMethod. GetElement writes the same attribute names back
 * and leaves out the optional ones when they are null. Minimum and Maximum are only stored beside
 * Value, and nothing in this class checks Value against them.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 応答がintなどの設定項目
    /// </summary>
    /// <typeparam name="T">値として保持する型</typeparam>
    [Serializable]
    public class NumericSettingItemBase<T> : ICloneable
        where T : struct, IComparable
    {
        /// <summary>
        /// 設定値
        /// </summary>
        private T value;

        /// <summary>
        /// 最小値
        /// </summary>
        private Nullable<T> minimum;

        /// <summary>
        /// 最大値
        /// </summary>
        private Nullable<T> maximum;

        /// <summary>
        /// デフォルトの設定値
        /// </summary>
        private Nullable<T> defaultVal;

        /// <summary>
        ///  属性
        /// </summary>
        private ItemAttr attribute;

        /// <summary>
        /// 設定値
        /// 表示値ではありません
        /// </summary>
        public T Value
        {
            get { return this.value; }
            // The value is stored as given and is not clamped to Minimum or Maximum here.
            set { this.value = value; }
        }

        /// <summary>
        /// 最小値
        /// </summary>
        public Nullable<T> Minimum
        {
            get { return this.minimum; }
            set { this.minimum = value; }
        }

        /// <summary>
        /// 最大値
        /// </summary>
        public Nullable<T> Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; }
        }

        /// <summary>
        /// デフォルトの設定値
        /// </summary>
        public Nullable<T> Default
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
            var retVal = (NumericSettingItemBase<T>)this.MemberwiseClone();
            // Only Attribute needs its own copy, because the value and the three nullable fields
            // are value types that MemberwiseClone copies.
            retVal.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;

            return retVal;
        }
        #endregion

        /// <summary>
        /// 文字列で返す
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Caption and value are joined by a colon, so Caption "Gain" with Value 3 gives
            // "Gain:3". Without an Attribute the result is just "3", and a null Caption gives
            // ":3".
            string retVal =
                (this.Attribute != null ?
                    this.Attribute.Caption + ":" :
                    "") + this.Value;
            return retVal;
        }

        #region IDataAccess

        #region From XElement

        /// <summary>
        /// インスタンスを生成し、必要な値を設定する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>NumericSettingItemBase</returns>
        public static NumericSettingItemBase<T> GetInstance(XElement element)
        {
            NumericSettingItemBase<T> @this = new NumericSettingItemBase<T>();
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

            // Optional attributes are written only when set, in the order Minimum, Maximum,
            // Default, then Value, so a null bound leaves no attribute rather than an empty one.
            if (this.Minimum.HasValue)
            {
                retVal.SetAttributeValue(ns + "Minimum", this.Minimum);
            }
            if (this.Maximum.HasValue)
            {
                retVal.SetAttributeValue(ns + "Maximum", this.Maximum);
            }
            if (this.Default.HasValue)
            {
                retVal.SetAttributeValue(ns + "Default", this.Default);
            }
            // Value is always written, because reading requires it.
            retVal.SetAttributeValue(ns + "Value", this.Value);

            if (this.Attribute != null)
            {
                // The UI attributes become a child ItemAttr element, which SetValuesFromXElement
                // finds by ItemAttr.Element_Name.
                retVal.Add(this.Attribute.GetElement());
            }
            return retVal;
        }

        /// <summary>
        /// XElementから設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute minimumAttrib = element.Attribute(ns + "Minimum");
            // Each optional value is reset to null when its attribute is absent, so no earlier
            // value survives a reread.
            if (minimumAttrib != null)
            {
                this.Minimum = ICMSchemaUtil.FromStringUseParseMethod<T>(minimumAttrib.Value);
            }
            else
            {
                this.Minimum = null;
            }

            XAttribute maximumAttrib = element.Attribute(ns + "Maximum");
            if (maximumAttrib != null)
            {
                this.Maximum = ICMSchemaUtil.FromStringUseParseMethod<T>(maximumAttrib.Value);
            }
            else
            {
                this.Maximum = null;
            }

            XAttribute defaultAttrib = element.Attribute(ns + "Default");
            if (defaultAttrib != null)
            {
                this.Default = ICMSchemaUtil.FromStringUseParseMethod<T>(defaultAttrib.Value);
            }
            else
            {
                this.Default = null;
            }

            XAttribute valueAttrib = element.Attribute(ns + "Value");
            // Value is required: when the attribute is missing, valueAttrib is null and reading
            // its Value throws.
            this.Value = ICMSchemaUtil.FromStringUseParseMethod<T>(valueAttrib.Value);

            XElement itemAttr = element.Element(ns + ItemAttr.Element_Name);
            if (itemAttr != null)
            {
                this.Attribute = ItemAttr.GetInstance(itemAttr);
            }
            else
            {
                this.Attribute = null;
            }
        }

        #endregion To XElement
        #endregion IDataAccess
    }
}
