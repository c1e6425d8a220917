/*
 * Represents a closed range of a comparable type T, with its width, text formatting, clamping and
 * an XML round trip. GetInstance fills Min and Max from the Min and Max attributes through
 * PFSchemaUtil.FromStringUseParseMethod. GetElement writes them back under an element name chosen
 * by the caller.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using System.Xml.Serialization;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class MinMax<T> : IValueObject,ICloneable,IMinMax where T : IComparable<T>
    {
        /// <summary>
        /// 最小値
        /// </summary>
        private T min;
        [XmlAttribute]
        public T Min
        {
            get { return min; }
            set
            {
                min = value;
            }
        }

        /// <summary>
        /// 最大値
        /// </summary>
        private T max;
        [XmlAttribute]
        public T Max
        {
            get { return max; }
            set
            {
                max = value;
            }
        }

        /// <summary>
        /// 幅
        /// </summary>
        public T Range
        {
            // GenericOperator computes Max minus Min for T. For Min 2.5 and Max 7.5 this gives
            // 5.0.
            get { return GenericOperator.Operator<T>.Subtract(Max, Min); }
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}", Min, Max);
        }

        public string ToString(int decimalPlace)
        {
            // Convert.ChangeType requires T to convert to decimal. It throws for types without
            // that conversion and for values outside decimal's range.
            var min = (Decimal)Convert.ChangeType(Min, typeof(Decimal));
            var max = (Decimal)Convert.ChangeType(Max, typeof(Decimal));
            // The N format uses the current culture and inserts group separators. For example,
            // 1234.5 with decimalPlace 2 becomes "1,234.50" under an English culture.
            return string.Format("{0} - {1}", min.ToString("N" + decimalPlace), max.ToString("N" + decimalPlace));
        }

        public T WithinTheRange(T value)
        {
            T ret = value;
            // Clamps value into [Min, Max]. With Min 0 and Max 10, 15 returns 10, -3 returns 0 and
            // 4 returns 4. The Min test runs last, so when Min is greater than Max, a value below
            // Min returns Min.
            if (value.CompareTo(Max) > 0)
            {
                ret = Max;
            }
            if (value.CompareTo(Min) < 0)
            {
                ret = Min;
            }
            return ret;
        }

        /// <summary>
        /// XElementからMinMaxを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MinMax<T> GetInstance(XElement element)
        {
            MinMax<T> ret = new MinMax<T>();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// MinMaxのXElementを返します
        /// </summary>
        public XElement GetElement(string elementName)
        {
            XNamespace defaultNS = PFSchemaUtil.NS;
            XElement ret = new XElement(defaultNS + elementName);
            ret.SetAttributeValue(defaultNS + "Min", Min);
            ret.SetAttributeValue(defaultNS + "Max", Max);
            return ret;
        }

        /// <summary>
        /// XMLの設定値からMinMaxを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required; a missing one fails on .Value.
            string minStr = element.Attribute(ns + "Min").Value;
            Min = PFSchemaUtil.FromStringUseParseMethod<T>(minStr);
            string maxStr = element.Attribute(ns + "Max").Value;
            Max = PFSchemaUtil.FromStringUseParseMethod<T>(maxStr);
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        public object Clone()
        {
            // Copies Min and Max field by field.
            return this.MemberwiseClone();

        }
    }
}
