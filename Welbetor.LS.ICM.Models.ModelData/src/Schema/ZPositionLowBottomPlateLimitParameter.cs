/*
 * Holds an enable flag and two decimal values, a threshold and a Z limit, and converts them to and
 * from one XML element in the ICMSchemaUtil.NS namespace. GetInstance fills a new object through
 * SetValuesFromXElement, and GetElement writes the three values back as attributes named after the
 * properties. The field initialisers and GenDefault agree on disabled, 1.4 and 26.9.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ZPositionLowBottomPlateLimitParameter
    {
        public const string Element_Name = "ZPositionLowBottomPlateLimitParameter";

        private bool isEnabled;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }

        /// <summary>
        /// new decimal(14, 0, 0, false, 1) is 14 scaled by 10^-1, that is 1.4. The Z limit below is
        /// 269 scaled the same way, giving 26.9.
        /// </summary>
        private decimal lowBottomPlateThreshold = new decimal(14, 0, 0, false, 1);
        public decimal LowBottomPlateThreshold { get { return lowBottomPlateThreshold; } set { lowBottomPlateThreshold = value; } }

        private decimal lowBottomPlateZLimit = new decimal(269, 0, 0, false, 1);
        public decimal LowBottomPlateZLimit { get { return lowBottomPlateZLimit; } set { lowBottomPlateZLimit = value; } }
        
        public static ZPositionLowBottomPlateLimitParameter GetInstance(XElement element)
        {
            ZPositionLowBottomPlateLimitParameter newInstance = new ZPositionLowBottomPlateLimitParameter();
            newInstance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newInstance;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + Element_Name);

            result.SetAttributeValue(ns + nameof(IsEnabled), IsEnabled);
            result.SetAttributeValue(ns + nameof(LowBottomPlateThreshold), LowBottomPlateThreshold);
            result.SetAttributeValue(ns + nameof(LowBottomPlateZLimit), LowBottomPlateZLimit);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All three attributes are required. Casting a missing XAttribute to bool or decimal
            // throws, so the initialiser defaults are never used on read.
            IsEnabled =(bool) element.Attribute(ns + nameof(IsEnabled));
            LowBottomPlateThreshold = (decimal)element.Attribute(ns + nameof(LowBottomPlateThreshold));
            LowBottomPlateZLimit = (decimal)element.Attribute(ns + nameof(LowBottomPlateZLimit));
        }

        public static ZPositionLowBottomPlateLimitParameter GenDefault()
        {
            return new ZPositionLowBottomPlateLimitParameter
            {
                IsEnabled = false,
                LowBottomPlateThreshold = 1.4M,
                LowBottomPlateZLimit = 26.9M
            };
        }
    }
}
