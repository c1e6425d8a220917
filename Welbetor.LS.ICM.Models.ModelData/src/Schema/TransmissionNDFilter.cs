/*
 * Holds an integer Transmission setting and round-trips it through the Transmission attribute of a
 * namespaced TransmissionNDFilter element.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class TransmissionNDFilter : ICloneable
    {
        public const string Element_Name = "TransmissionNDFilter";

        private int transmission;

        #region Properties
        public int Transmission
        {
            get { return transmission; }
            set { transmission = value; }
        }

        #endregion

        public static TransmissionNDFilter GetInstance(XElement element)
        {
            TransmissionNDFilter ins = new TransmissionNDFilter();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Transmission", Transmission);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Transmission is required, so a missing attribute makes the int conversion throw. No
            // range check is applied to the value read.
            Transmission = (int)element.Attribute(ns + "Transmission");
        }

        public object Clone()
        {
            // With a single int field, the MemberwiseClone copy shares no state with the original.
            return (TransmissionNDFilter)this.MemberwiseClone();
        }
    }
}
