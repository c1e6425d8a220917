/*
 * Holds the settings for one chart axis: column name, caption, range, log scale flag and an
 * optional interval. It maps them to and from an XML element whose name is a caller-given prefix
 * followed by "AxisParameter", such as "XAxisParameter". The interval is written only when it has
 * a value, and it stays null when the attribute is absent.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using  System.ComponentModel.DataAnnotations;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable()]
   public class AxisParameter : ICloneable
   {
        public string ColumnName { get; set; }
        public string ColumnCaption { get; set; }
        public double Min { get; set; }

        public double Max { get; set; }

        public bool IsLogScale { get; set; }

        /// <summary>
        /// Null means no interval is set, and the attribute is then left out of the XML.
        /// </summary>
        public double? Interval { get; set; }

        public const string Suffix_Element_Name = "AxisParameter";


       /// <summary>
       /// The element is not checked for null. A null element fails on the first Attribute call in
       /// SetValuesFromXElement.
       /// </summary>
       public static AxisParameter GetInstance(XElement element)
       {
           AxisParameter instance = new AxisParameter();
           instance.SetValuesFromXElement(element,ICMSchemaUtil.NS);
           return instance;
       }

       public XElement GetElement(string prefixName)
       {
           XNamespace ns = ICMSchemaUtil.NS;
           // For example, the prefix "X" gives the element name "XAxisParameter" in the schema
           // namespace.
           XElement element = new XElement(ns + prefixName.ToString() + Suffix_Element_Name);

            element.SetAttributeValue(ns + "ColumnName", this.ColumnName);
            element.SetAttributeValue(ns + "ColumnCaption", this.ColumnCaption);
            element.SetAttributeValue(ns + "Min", this.Min);
            element.SetAttributeValue(ns + "Max", this.Max);
            element.SetAttributeValue(ns + "IsLogScale", this.IsLogScale);
           if (this.Interval.HasValue)
            {
               element.SetAttributeValue(ns + "Interval", this.Interval.Value);
           }

           return element;
       }


       private void SetValuesFromXElement(XElement element, XNamespace ns)
       {
           // The string casts give null when an attribute is missing. The double and bool casts of
           // a missing attribute throw ArgumentNullException, so Min, Max and IsLogScale are
           // required.
           this.ColumnName = (string)element.Attribute(ns + "ColumnName");
            this.ColumnCaption = (string)element.Attribute(ns + "ColumnCaption");
            this.Min = (double)element.Attribute(ns + "Min");
            this.Max = (double)element.Attribute(ns + "Max");
            this.IsLogScale = (bool)element.Attribute(ns + "IsLogScale");
           XAttribute attribute = element.Attribute(ns + "Interval");
           if (attribute != null)
           {
               this.Interval = (double)attribute;
           }

       }

       public object Clone()
       {
           // A shallow copy is enough here, because every member is a string or a value type.
           AxisParameter instance = MemberwiseClone() as AxisParameter;
           return instance;
       }
   }
}
