/*
 * Holds a single flag, AlwaysWaitAnalysis, and converts it to and from one XML element in the
 * ICMSchemaUtil.NS namespace. It defaults to true both from the initialiser and from GenDefault.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class TargetSearchSequenceSetting 
    {
        public const string Element_Name = "TargetSearchSequenceSetting";

        #region properties
        public bool AlwaysWaitAnalysis { get; set; } = true;
        #endregion

        public static TargetSearchSequenceSetting GetInstance(XElement element)
        {
            TargetSearchSequenceSetting newInstance = new TargetSearchSequenceSetting();
            newInstance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newInstance;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + Element_Name);

            result.SetAttributeValue(ns + nameof(AlwaysWaitAnalysis), AlwaysWaitAnalysis);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute must be present. Casting a missing XAttribute to bool throws rather
            // than keeping the default of true, so GetInstance fails on an element without it.
            AlwaysWaitAnalysis = (bool)element.Attribute(ns + nameof(AlwaysWaitAnalysis));
        }

        public static TargetSearchSequenceSetting GenDefault()
        {
            return new TargetSearchSequenceSetting
            {
                AlwaysWaitAnalysis = true
            };
        }
    }

}
