/*
 * Holds whether a second-pass measurement protocol is saved and the suffix for its name, and
 * converts both to and from one XML element. GetInstance reads the attributes through
 * SetValuesFromXElement, and GetElement writes them back. GenDefault returns saving off with the
 * "-2ndPass" suffix.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class TargetSearchAutoSaveSetting 
    {
        public const string Element_Name = "TargetSearchAutoSaveSetting";

        private const string SaveSecondPassMeasurementProtocolDefault = "-2ndPass";

        #region properties
        public bool SaveSecondPassMeasurementProtocol { get; set; }
        public string SaveProtocolNameSuffix { get; set; } = SaveSecondPassMeasurementProtocolDefault;
        #endregion

        public static TargetSearchAutoSaveSetting GetInstance(XElement element)
        {
            TargetSearchAutoSaveSetting newInstance = new TargetSearchAutoSaveSetting();
            newInstance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newInstance;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + Element_Name);

            result.SetAttributeValue(ns + nameof(SaveSecondPassMeasurementProtocol), SaveSecondPassMeasurementProtocol);
            result.SetAttributeValue(ns + nameof(SaveProtocolNameSuffix), SaveProtocolNameSuffix);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Unlike the suffix, this attribute is required. The explicit bool conversion throws
            // when the attribute is missing, and also when its text is not a valid XML boolean.
            SaveSecondPassMeasurementProtocol = (bool)element.Attribute(ns + nameof(SaveSecondPassMeasurementProtocol));
            // A missing suffix attribute makes the string cast return null, and that null replaces
            // the initialiser's default.
            SaveProtocolNameSuffix = (string)element.Attribute(ns + nameof(SaveProtocolNameSuffix));
        }

        public static TargetSearchAutoSaveSetting GenDefault()
        {
            return new TargetSearchAutoSaveSetting 
            {
                SaveSecondPassMeasurementProtocol = false,
                SaveProtocolNameSuffix = SaveSecondPassMeasurementProtocolDefault
            };           
        }
    }

}
