/*
 * Holds a pair of comparable bounds, clamps values into them, and reads and writes them as the Min
 * and Max attributes of an XML element. Range, WithinTheRange and the XML round trip all use the
 * same Min and Max, so changing either bound affects all three.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 最小値と最大値を表す型
    /// </summary>
    /// <typeparam name="T">型</typeparam>
    /// <remarks>0 <= Min <= Max となる型Tを想定している</remarks>
    public class MinMax<T> : IValueObject, ICloneable
        where T : IComparable<T>
    {
        /// <summary>
        /// 最小値
        /// </summary>
        private T min;

        /// <summary>
        /// 最大値
        /// </summary>
        private T max;

        /// <summary>
        /// 最小値
        /// </summary>
        [XmlAttribute]
        public T Min
        {
            get
            {
                return this.min;
            }
            set
            {
                this.min = value;
            }
        }

        /// <summary>
        /// 最大値
        /// </summary>
        [XmlAttribute]
        public T Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
            }
        }

        /// <summary>
        /// 範囲
        /// </summary>
        public T Range
        {
            get
            {
                // The difference of the bounds is taken through GenericOperator; for example, Min
                // 2 and Max 10 give 8.
                return GenericOperator.Operator<T>.Subtract(this.Max, this.Min);
            }
        }


        /// <summary>
        /// 文字列
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
			// For Min 0 and Max 10 the text is "0-10".
			return string.Format("{0}-{1}",this.Min,this.Max);
        }

        /// <summary>
        /// 値の最小値と最大値の間に収める
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public T WithinTheRange(T value)
        {
            T retval = value;
            // With Min 0 and Max 10, an input of 15 gives 10, -3 gives 0 and 7 stays 7. The Min
            // check runs last, so if Min is greater than Max, a value below Min comes back as Min.
            if (value.CompareTo(this.Max) > 0)
            {
                retval = this.Max;
            }
            if (value.CompareTo(this.Min) < 0)
            {
                retval = this.Min;
            }
            return retval;
        }

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MinMax<T> GetInstance(XElement element)
        {
            MinMax<T> @this = new MinMax<T>();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retVal = new XElement(ns + elementName);
            // Both bounds are always written, because SetValuesFromXElement requires both.
            retVal.SetAttributeValue(ns + "Min", this.Min);
            retVal.SetAttributeValue(ns + "Max", this.Max);

            return retVal;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required, and a missing one throws when .Value is read. After
            // parsing, the bounds are not checked against each other.
            string str_nm = element.Attribute(ns + "Min").Value;
            this.Min = ICMSchemaUtil.FromStringUseParseMethod<T>(str_nm);

            string str_nm2 = element.Attribute(ns + "Max").Value;
            this.Max = ICMSchemaUtil.FromStringUseParseMethod<T>(str_nm2);

        }

        #region ICloneable メンバー

        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // This is a shallow copy, and the bounds are copied outright when T is a value type.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
