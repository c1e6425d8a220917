/*
 * Holds two integer min/max ranges and converts them to and from XML in the ICMSchemaUtil.NS
 * namespace. GetInstance reads the GAINLimit and RECLENLimit child elements through
 * MinMax<int>.GetInstance. GetElement writes them back under the same names, so a round trip keeps
 * both ranges, and GenDefault supplies fixed starting ranges.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class AutoFocusParameterLimit
    {
        public const string Element_Name = "AutoFocusParameterLimit";

        private MinMax<int> gainLimit;

        public MinMax<int> GAINLimit
        {
            get { return gainLimit; }
            set { gainLimit = value; }
        }

        private MinMax<int> reclenLimit;

        public MinMax<int> RECLENLimit
        {
            get { return reclenLimit; }
            set { reclenLimit = value; }
        }

        public static AutoFocusParameterLimit GetInstance(XElement element)
        {
            var ret = new AutoFocusParameterLimit();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Both ranges must be assigned before this is called, because each is dereferenced here;
        /// the parameterless constructor leaves them null, while GetInstance and GenDefault assign
        /// them.
        /// </summary>
        public XElement GetElement()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Element_Name);
            element.Add(GAINLimit.GetElement("GAINLimit"));
            element.Add(RECLENLimit.GetElement("RECLENLimit"));
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.GAINLimit = MinMax<int>.GetInstance(element.Element(ns + "GAINLimit"));
            this.RECLENLimit = MinMax<int>.GetInstance(element.Element(ns + "RECLENLimit"));
        }

        /// <summary>
        /// Defaults are GAINLimit 0 to 3 and RECLENLimit 500 to 12000.
        /// </summary>
        public static AutoFocusParameterLimit GenDefault()
        {
            return new AutoFocusParameterLimit
            {
                GAINLimit = new MinMax<int>
                {
                    Min = 0,
                    Max = 3
                },

                RECLENLimit = new MinMax<int>
                {
                    Min = 500,
                    Max = 12000
                }
            };
        }
    }
}
