/*
 * Holds two log retention limits and the log folder, maps them to XML attributes, and supplies
 * defaults under the all-users application folder.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPUtil;
using System.Windows;
using Welbetor.LS.CVPP.CVPPModel;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class SoftwareLogParameter
    {
        public static readonly string Schema_Name = "SoftwareLogParameter";

        public int MaxFileCount { get; set; }

        public string LogFolder { get; set; }

        public int MaxPostProcessLogDateCount { get; set; }

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            // The integers are written as plain decimal strings, which the int conversions on read
            // parse back.
            element.SetAttributeValue(ns + "MaxFileCount", MaxFileCount);
            element.SetAttributeValue(ns + "LogFolder", LogFolder);
            element.SetAttributeValue(ns + "MaxPostProcessLogDateCount", MaxPostProcessLogDateCount);

            return element;
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            LogFolder = (string)element.Attribute(ns + "LogFolder");
            // Both counts are required, so the explicit int conversion throws if either attribute
            // is missing. A missing LogFolder just yields null.
            MaxFileCount = (int)element.Attribute(ns + "MaxFileCount");
            MaxPostProcessLogDateCount = (int)element.Attribute(ns + "MaxPostProcessLogDateCount");
        }

        public static SoftwareLogParameter GetDefaultValue()
        {
            SoftwareLogParameter value = new SoftwareLogParameter();
            // Both limits default to 183, and LogFolder defaults to the "Log" subfolder of
            // EnvironmentModel.AllUsersApplicationFolder.
            value.MaxFileCount = 183;
            value.LogFolder = Path.Combine(EnvironmentModel.AllUsersApplicationFolder, "Log");
            value.MaxPostProcessLogDateCount = 183;
            return value;
        }
    }
}
