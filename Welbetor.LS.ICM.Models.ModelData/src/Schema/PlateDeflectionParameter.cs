/*
 * Stores three plate deflection settings and converts them to and from one XML element in the
 * ICMSchemaUtil.NS namespace. GetInstance builds an object and fills it through
 * SetValuesFromXElement, and GetElement writes the same three values back as attributes named
 * after the properties. The field initialisers, the read fallbacks and GenDefault all use the same
 * values: 0.0128, 100 and 358.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class PlateDeflectionParameter
    {
        public const string Element_Name = "PlateDeflectionParameter";

        /// <summary>
        /// The decimal constructor gives 128 scaled by 10^-4, that is 0.0128, which is the same
        /// value GenDefault and the read fallback use.
        /// </summary>
        private decimal plateDeflectionCoefficient = new decimal(128, 0, 0, false, 4);
           
        private int plateDeflectionAddition = 100;

        private int motorAccelerationDistance = 358;

        #region properties
        public decimal PlateDeflectionCoefficient { get { return plateDeflectionCoefficient; } set { plateDeflectionCoefficient = value; } }
        public int PlateDeflectionAddition {  get { return plateDeflectionAddition; }  set { plateDeflectionAddition = value; } }
        public int MotorAccelerationDistance { get { return motorAccelerationDistance; } set { motorAccelerationDistance = value; } }
        #endregion

        public static PlateDeflectionParameter GetInstance(XElement element)
        {
            PlateDeflectionParameter newInstance = new PlateDeflectionParameter();
            newInstance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newInstance;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + Element_Name);

            // Attribute names come from nameof, so renaming a property changes the XML name, and
            // files written before the rename would no longer match on read.
            result.SetAttributeValue(ns + nameof(PlateDeflectionCoefficient), PlateDeflectionCoefficient);
            result.SetAttributeValue(ns + nameof(PlateDeflectionAddition), PlateDeflectionAddition);
            result.SetAttributeValue(ns + nameof(MotorAccelerationDistance), MotorAccelerationDistance);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute attr_plateDeflectionCoefficient = element.Attribute(ns + nameof(PlateDeflectionCoefficient));
            // Each attribute is optional. When one is absent its default is used, so an empty
            // element yields the same values as GenDefault.
            PlateDeflectionCoefficient = attr_plateDeflectionCoefficient != null ? (decimal)attr_plateDeflectionCoefficient : 0.0128M;

            XAttribute attr_plateDeflectionAddition = element.Attribute(ns + nameof(PlateDeflectionAddition));
            PlateDeflectionAddition = attr_plateDeflectionAddition != null ? (int)attr_plateDeflectionAddition : 100;

            XAttribute attr_motorAccelerationDistance = element.Attribute(ns + nameof(MotorAccelerationDistance));
            MotorAccelerationDistance = attr_motorAccelerationDistance != null ? (int)attr_motorAccelerationDistance : 358;
        }

        public static PlateDeflectionParameter GenDefault()
        {
            return new PlateDeflectionParameter
            {
                PlateDeflectionCoefficient = 0.0128M, 
                PlateDeflectionAddition = 100, 
                MotorAccelerationDistance = 358
            };
        }
    }
}
