/*
 * Holds one objective lens name with its neighbor focus difference. It is read from and written to
 * two attributes of a single element in the ICMSchemaUtil namespace, and GetInstance and
 * GetElement are inverse operations.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class AutoFocusNeighborDifference : ICloneable
    {
        public const string Element_Name = "AutoFocusNeighborDifference";

        private decimal difference;
        private string name;

        /// <summary>
        /// 隣接先合焦差分
        /// </summary>
        public decimal Difference
        {
            get { return difference; }
            set { difference = value; }
        }

        /// <summary>
        /// 対物レンズ名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public static AutoFocusNeighborDifference GetInstance(XElement element)
        {
            AutoFocusNeighborDifference autoFocusNeighborDifference = new AutoFocusNeighborDifference();
            autoFocusNeighborDifference.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return autoFocusNeighborDifference;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement owner = new XElement(ns + Element_Name);
            // SetAttributeValue with a null value writes no attribute, so a null Name is written
            // as a missing attribute and reads back as null.
            owner.SetAttributeValue(ns + "Name", this.Name);
            owner.SetAttributeValue(ns + "Difference", this.Difference);
            return owner;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name"); //対物レンズ名
            // Difference is required: the explicit decimal conversion throws when the attribute is
            // missing, while a missing Name only yields null.
            this.Difference = (decimal)element.Attribute(ns + "Difference"); //隣接先合焦差分
        }

        public object Clone()
        {
            // A shallow copy is enough here, because both fields are immutable values.
            return (AutoFocusNeighborDifference)this.MemberwiseClone();
        }
    }
}
