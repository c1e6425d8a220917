/*
 * Maps a DMS login setting, which carries no fields, to and from an XML element named
 * DMSLoginSetting in the PFSchemaUtil.NS namespace.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class DMSLoginSetting
    {
        public const string Element_Name = "DMSLoginSetting";

        public static DMSLoginSetting GetInstance(XElement element)
        {
            DMSLoginSetting setting = new DMSLoginSetting();
            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return setting;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            // With no fields to write, the element has no attributes or children, and GetInstance
            // returns a fresh instance whatever the element holds.
            XElement element = new XElement(ns + Element_Name
                                                                                                        );
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
        }
    }
}
