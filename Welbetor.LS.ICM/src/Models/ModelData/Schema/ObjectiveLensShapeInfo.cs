/*
 * Carries an objective lens's height and diameter, and maps them to and from an
 * ObjectiveLensShapeInfo element that holds both as namespace-qualified attributes. Clone makes an
 * independent copy.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Class for ObjectiveLensShapeInfo Element.
    /// </summary>
    [Serializable]
    public class ObjectiveLensShapeInfo : ICloneable
    {
        /// <summary>
        /// A name of the XML element.
        /// </summary>
        public const string Element_Name = "ObjectiveLensShapeInfo";

        private decimal height;

        private decimal diameter;

        public decimal Height
        {
            get { return height; }
            set { height = value; }
        }

        public decimal Diameter
        {
            get { return diameter; }
            set { diameter = value; }
        }

        /// <summary>
        /// Create instance from XElement.
        /// </summary>
        /// <param name="element">XElement.</param>
        /// <returns>ObjectiveLensShapeInfo.</returns>
        public static ObjectiveLensShapeInfo GetInstance(XElement element)
        {
            var ret = new ObjectiveLensShapeInfo();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Get XElement of this instance.
        /// </summary>
        /// <returns>XElement.</returns>
        public XElement GetElement()
        {
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + ObjectiveLensShapeInfo.Element_Name);
            // Both values are written as attributes, and SetValuesFromXElement reads them back
            // from the same qualified names. Renaming one side without the other breaks loading.
            ret.SetAttributeValue(ns + "Height", this.Height);
            ret.SetAttributeValue(ns + "Diameter", this.Diameter);
            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit decimal conversion throws when the attribute is absent or not a valid
            // decimal, so both attributes are required.
            this.Height = (decimal)element.Attribute(ns + "Height");
            this.Diameter = (decimal)element.Attribute(ns + "Diameter");
        }

        #region ICloneable メンバ

        /// <summary>
        /// コピーします。
        /// </summary>
        /// <returns>コピーしたオブジェクト。</returns>
        public object Clone()
        {
            // A memberwise copy is enough because both fields are decimals, which are copied by
            // value. Changes to the copy therefore never reach the original.
            return (ObjectiveLensShapeInfo)this.MemberwiseClone();
        }
        #endregion
    }
}
