/*
 * Wraps a single IsSCUnit flag and round-trips it through the IsSCUnit attribute of a namespaced
 * OptionUnitsSC element.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class OptionUnitsSC
    {
        public const string Element_Name = "OptionUnitsSC";

        private bool isSCUnit;

        public bool IsSCUnit
        {
            get { return isSCUnit; }
            set { isSCUnit = value; }
        }

        public static OptionUnitsSC GetInstance(XElement element)
        {
            OptionUnitsSC ins = new OptionUnitsSC();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // This namespaced attribute name must match the one SetValuesFromXElement looks up.
            element.SetAttributeValue(ns + "IsSCUnit", IsSCUnit);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is required; without it the bool conversion throws.
            IsSCUnit = (bool)element.Attribute(ns + "IsSCUnit");
        }


        #region Default
        /// <summary>
        /// GenDefault turns the flag on, whereas a plain new instance leaves it false.
        /// </summary>
        public static OptionUnitsSC GenDefault()
        {
            return new OptionUnitsSC
            {
                IsSCUnit = true
            };
        }
        #endregion
    }
}
