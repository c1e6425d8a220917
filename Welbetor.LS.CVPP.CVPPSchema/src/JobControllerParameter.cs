/*
 * Holds the default post-process path and the suspend mode and maps them to XML attributes. Its
 * defaults pick the suspend mode by the operating system's major version.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPUtil;
using Welbetor.LS.CVPP.CVPPModel;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class JobControllerParameter
    {
        public static readonly string Schema_Name = "JobControllerParameter";

        public string DefaultPostProcessPath { get; set; }

        public SuspendModeEnum SuspendMode { get; set; }

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            element.SetAttributeValue(ns + "DefaultPostProcessPath", DefaultPostProcessPath);
            // The enum is written by its name, which Enum.Parse reads back; Enum.Parse also
            // accepts a numeric string.
            element.SetAttributeValue(ns + "SuspendMode", SuspendMode);

            return element;
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // DefaultPostProcessPath is optional: a null path is not written and reads back as
            // null. A missing SuspendMode attribute, or a null element, throws
            // NullReferenceException.
            DefaultPostProcessPath = (string)element.Attribute(ns + "DefaultPostProcessPath");
            SuspendMode = (SuspendModeEnum)Enum.Parse(typeof(SuspendModeEnum), element.Attribute(ns + "SuspendMode").Value);
        }

        public static JobControllerParameter GetDefaultValue()
        {
            OperatingSystem os = Environment.OSVersion;
            JobControllerParameter value = new JobControllerParameter();
            value.DefaultPostProcessPath = "";
            // A major version of 6 or higher selects Schedule, and anything lower selects Auto.
            // UsingBackgroundPriority applies the same test without needing an instance.
            value.SuspendMode = os.Version.Major >= 6 ? SuspendModeEnum.Schedule : SuspendModeEnum.Auto;
            return value;
        }

        public static bool UsingBackgroundPriority()
        {
            return Environment.OSVersion.Version.Major >= 6;
        }
    }
}
