/*
 * Stores a correction collar rotation and a cover glass thickness as decimals. GetInstance reads
 * back the namespaced attributes that GetElement writes on a CorrectionCollarPosition element.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class CorrectionCollarPosition : ICloneable
    {
        public const string Element_Name = "CorrectionCollarPosition";

        private decimal rotation;
        public decimal Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        private decimal coverGlassThickness;
        public decimal CoverGlassThickness
        {
            get { return coverGlassThickness; }
            set { coverGlassThickness = value; }
        }

        public static CorrectionCollarPosition GetInstance(XElement element)
        {
            CorrectionCollarPosition ins = new CorrectionCollarPosition();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Rotation", Rotation);
            element.SetAttributeValue(ns + "CoverGlassThickness", CoverGlassThickness);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required. Converting an absent attribute to decimal throws
            // ArgumentNullException, and text that is not a valid XML decimal throws
            // FormatException.
            Rotation = (decimal)element.Attribute(ns + "Rotation");
            CoverGlassThickness = (decimal)element.Attribute(ns + "CoverGlassThickness");
        }

        public object Clone()
        {
            // Both fields are decimals, so the shallow MemberwiseClone yields a fully independent
            // copy.
            return (CorrectionCollarPosition)this.MemberwiseClone();
        }

    }
}
