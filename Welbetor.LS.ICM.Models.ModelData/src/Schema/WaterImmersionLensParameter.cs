/*
 * Holds one flag, IsSpeedOnPriority, and converts it to and from one XML element in the
 * ICMSchemaUtil.NS namespace. GetInstance reads it through SetValuesFromXElement, and GetElement
 * writes it back under the same attribute name. The three factory methods, GenDefault,
 * GenDefaultSS2000 and GenDefaultCV1000, each return an instance with the flag false.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [System.Serializable]
    public class WaterImmersionLensParameter
    {
        public const string Element_Name = "WaterImmersionLensParameter";

        /// <summary>
        /// Backing field for IsSpeedOnPriority. It starts false, so a new instance matches the
        /// factory defaults.
        /// </summary>
        private bool isSepedOnPriority;
        public bool IsSpeedOnPriority { get { return isSepedOnPriority; } set { isSepedOnPriority = value; } }


        public static WaterImmersionLensParameter GetInstance(XElement element)
        {
            WaterImmersionLensParameter newInstance = new WaterImmersionLensParameter();
            newInstance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newInstance;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + Element_Name);

            result.SetAttributeValue(ns + nameof(IsSpeedOnPriority), IsSpeedOnPriority);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing attribute makes the bool cast throw instead of falling back to false.
            IsSpeedOnPriority = (bool)element.Attribute(ns + nameof(IsSpeedOnPriority));
        }

        public static WaterImmersionLensParameter GenDefault()
        {
            return new WaterImmersionLensParameter
            {
                IsSpeedOnPriority = false
            };
        }

        public static WaterImmersionLensParameter GenDefaultSS2000()
        {
            return new WaterImmersionLensParameter
            {
                IsSpeedOnPriority = false
            };
        }


        public static WaterImmersionLensParameter GenDefaultCV1000()
        {
            return new WaterImmersionLensParameter
            {
                IsSpeedOnPriority = false
            };
        }
        
    }
}
