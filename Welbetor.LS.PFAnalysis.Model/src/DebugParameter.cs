/*
 * Stores a single debug-mode flag and converts it to and from an XML element whose IsDebugMode
 * attribute sits in the PFSchemaUtil.NS namespace; GenDefault returns the flag switched off.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class DebugParameter
    {
        public const string Element_Name = "DebugParameter";


        private bool isDebugMode;


        public bool IsDebugMode
        {
            get
            {
                return isDebugMode;
            }
            set
            {
                isDebugMode = value;
            }
        }


        public static DebugParameter GetInstance(XElement element)
        {
            DebugParameter setting = new DebugParameter();
            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return setting;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            // The attribute name carries the namespace, so the reader must look it up with the
            // same namespace; the bool is written as "true" or "false".
            XElement element = new XElement(ns + Element_Name,
                                            new XAttribute(ns + "IsDebugMode", IsDebugMode)
                                                                                                        );
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit bool conversion throws ArgumentNullException when the attribute is
            // missing and FormatException when its text is not a valid XML boolean such as true,
            // false, 1 or 0.
            IsDebugMode = (bool)element.Attribute(ns + "IsDebugMode");
        }

        public static DebugParameter GenDefault()
        {
            return new DebugParameter { IsDebugMode = false };
        }
    }
}
