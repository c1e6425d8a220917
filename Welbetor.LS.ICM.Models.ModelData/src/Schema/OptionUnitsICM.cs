/*
 * Holds on/off flags for optional units and converts them to and from a namespaced OptionUnitsICM
 * element. Three flags are nullable. GetElement writes those three only when they have a value,
 * and SetValuesFromXElement turns a missing attribute into false, not null. The temperature
 * control, autofocus and phase lamp flags are required on read, while the others have fallbacks.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class OptionUnitsICM
    {
        public const string Element_Name = "OptionUnitsICM";

        private bool isTemperatureControlUnit;
        private bool? isUniformizer;
        private bool? isGasMixer;
        /// <summary>
        /// Field defaults differ from GenDefault. A plain new instance has humidity control false
        /// and bright field false, while GenDefault sets humidity control to null and bright field
        /// to true.
        /// </summary>
        private bool? isHumidityControlUnit=false;
        private bool isAutoFocusUnit = true;
        private bool isPhaseLampUnit = true;
        private bool isBrightFieldLampUnit;

        public bool IsTemperatureControlUnit
        {
            get { return isTemperatureControlUnit; }
            set { isTemperatureControlUnit = value; }
        }
        public bool? IsUniformizer
        {
            get { return isUniformizer; }
            set { isUniformizer = value; }
        }
        public bool? IsGasMixer
        {
            get { return isGasMixer; }
            set { isGasMixer = value; }
        }
        public bool? IsHumidityControlUnit
        {
            get { return isHumidityControlUnit; }
            set { isHumidityControlUnit = value; }
        }
        public bool IsAutoFocusUnit
        {
            get { return isAutoFocusUnit; }
            set { isAutoFocusUnit = value; }
        }
        public bool IsPhaseLampUnit
        {
            get { return isPhaseLampUnit; }
            set { isPhaseLampUnit = value; }
        }
        public bool IsBrightFieldLampUnit
        {
            get { return isBrightFieldLampUnit; }
            set { isBrightFieldLampUnit = value; }
        }

        public static OptionUnitsICM GetInstance(XElement element)
        {
            OptionUnitsICM ins = new OptionUnitsICM();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "IsTemperatureControlUnit", IsTemperatureControlUnit);
            // Null values produce no attribute. With GenDefault's nulls, only the four
            // non-nullable flags appear in the element.
            if (IsUniformizer.HasValue) element.SetAttributeValue(ns + "IsUniformizer", IsUniformizer);
            if (IsGasMixer.HasValue) element.SetAttributeValue(ns + "IsGasMixer", IsGasMixer);
            if (IsHumidityControlUnit.HasValue) element.SetAttributeValue(ns + "IsHumidityControlUnit", IsHumidityControlUnit);
            element.SetAttributeValue(ns + "IsAutoFocusUnit", IsAutoFocusUnit);
            element.SetAttributeValue(ns + "IsPhaseLampUnit", IsPhaseLampUnit);
            // The bright field flag is stored under IsBrightFieldUnit, not under the property
            // name, and SetValuesFromXElement reads the same name.
            element.SetAttributeValue(ns + "IsBrightFieldUnit", IsBrightFieldLampUnit);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing IsTemperatureControlUnit, IsAutoFocusUnit or IsPhaseLampUnit attribute
            // makes the bool conversion throw.
            IsTemperatureControlUnit = (bool)element.Attribute(ns + "IsTemperatureControlUnit");
            XAttribute aIsUniformizer = element.Attribute(ns + "IsUniformizer");
            // An absent attribute becomes false, so a null written out by GetElement reads back as
            // false. For example, GenDefault's null IsUniformizer returns as false after a round
            // trip.
            if (aIsUniformizer != null) IsUniformizer = (bool)aIsUniformizer;
            else IsUniformizer = false;
            XAttribute aIsUniformzierUnit = element.Attribute(ns + "IsGasMixer");
            if (aIsUniformzierUnit != null)
            {
                IsGasMixer = (bool)aIsUniformzierUnit;
            }
            else
            {
                // When IsGasMixer is absent, an attribute named IsGasMixerUnit is accepted
                // instead. GetElement only ever writes IsGasMixer, so a value read this way is
                // saved under IsGasMixer on the next write. For example, IsGasMixerUnit="true" on
                // its own gives IsGasMixer true.
                XAttribute aIsUniformzierUnitOld = element.Attribute(ns + "IsGasMixerUnit");
                IsGasMixer = aIsUniformzierUnitOld != null ? (bool)aIsUniformzierUnitOld : false;
            }
            XAttribute aIsHumidityControlUnit = element.Attribute(ns + "IsHumidityControlUnit");
            if (aIsHumidityControlUnit != null) IsHumidityControlUnit = (bool)aIsHumidityControlUnit;
            else IsHumidityControlUnit = false;
            IsAutoFocusUnit = (bool)element.Attribute(ns + "IsAutoFocusUnit");
            IsPhaseLampUnit = (bool)element.Attribute(ns + "IsPhaseLampUnit");
            XAttribute aIsBrightFieldUnit = element.Attribute(ns + "IsBrightFieldUnit");
            // Unlike IsAutoFocusUnit and IsPhaseLampUnit, this flag is optional and defaults to
            // false when absent.
            if (aIsBrightFieldUnit != null) IsBrightFieldLampUnit = (bool)aIsBrightFieldUnit;
            else IsBrightFieldLampUnit = false;
        }


        #region Default
        public static OptionUnitsICM GenDefault()
        {
            return new OptionUnitsICM
            {
                IsTemperatureControlUnit = false,
                IsUniformizer = null,
                IsGasMixer = null,
                IsHumidityControlUnit = null,
                IsAutoFocusUnit = true,
                IsPhaseLampUnit = true,
                IsBrightFieldLampUnit = true
            };
        }
        #endregion
    }
}
