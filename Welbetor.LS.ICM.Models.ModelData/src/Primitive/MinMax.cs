/*
 * A minimum and maximum pair that can report its span, clamp a value into itself, and convert to
 * and from an XML element with Min and Max attributes. The XmlAttribute markers let XmlSerializer
 * write both values as attributes.
 */
using System;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class MinMax<T> : IValueObject, System.ICloneable where T : IComparable<T>
    {
        [System.Xml.Serialization.XmlAttribute()]
        public T Min { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public T Max { get; set; }

        public T Range
        {
            get
            {
                // Max minus Min through GenericOperator; for example, Min 10 and Max 25 give 15.
                return GenericOperator.Operator<T>.Subtract(this.Max, this.Min);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}", this.Min, this.Max);
        }
        /// <summary>
        /// Clamps the value: with Min 10 and Max 20, 25 gives 20, 5 gives 10, and 15 stays 15.
        /// </summary>
        public T WithinTheRange(T value)
        {
            T ret = value;
            if(value.CompareTo(this.Max) > 0)
            {
                ret = this.Max;
            }
            // Checked after Max, so if Min exceeds Max the Min bound wins: with Min 20, Max 10 and
            // a value of 15, the result is 20.
            if (value.CompareTo(this.Min) < 0)
            {
                ret = this.Min;
            }
            return ret;
        }
        public static MinMax<T> GetInstance(System.Xml.Linq.XElement element)
        {
            MinMax<T> instance = new MinMax<T>();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        public System.Xml.Linq.XElement GetElement(string elementName)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new System.Xml.Linq.XElement(ns + elementName);
            element.SetAttributeValue(ns + "Min", this.Min);
            element.SetAttributeValue(ns + "Max", this.Max);
            return element;
        }

        private void SetValuesFromXElement(System.Xml.Linq.XElement element, System.Xml.Linq.XNamespace ns)
        {
            // Both attributes must be present, or the Value read throws.
            string minValue = element.Attribute(ns + "Min").Value;
            this.Min = ICMSchemaUtil.FromStringUseParseMethod<T>(minValue);
            string maxValue = element.Attribute(ns + "Max").Value;
            this.Max = ICMSchemaUtil.FromStringUseParseMethod<T>(maxValue);
        }

        #region ICloneable メンバ

        public object Clone()
        {
            // Shallow copy of Min and Max.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
