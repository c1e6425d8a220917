/*
 * Records one measurement run: when it happened, its measurement and analysis folders and the
 * protocol file name, stored as attributes of a MeasurementHistory element. MeasurementHistoryList
 * holds these entries and calls GetInstance and GetElement for each one. The analysis folder is
 * optional on both paths, and the time is mandatory when reading.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class MeasurementHistory
    {
        public const string Element_Name = "MeasurementHistory";

        private DateTimeOffset measurementTime;
        private String measurementFolder;
        private String analysisFolder;
        private String protocolFileName;

        public DateTimeOffset MeasurementTime
        {
            get
            {
                return measurementTime;
            }

            set
            {
                measurementTime = value;
            }
        }

        public string MeasurementFolder
        {
            get
            {
                return measurementFolder;
            }

            set
            {
                measurementFolder = value;
            }
        }

        public string AnalysisFolder
        {
            get
            {
                return analysisFolder;
            }

            set
            {
                analysisFolder = value;
            }
        }

        public string ProtocolFileName
        {
            get
            {
                return protocolFileName;
            }

            set
            {
                protocolFileName = value;
            }
        }

        public static MeasurementHistory GetInstance(XElement element)
        {
            var value = new MeasurementHistory();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // The time is written by XmlConvert in a form that the DateTimeOffset cast reads back,
            // offset included.
            element.SetAttributeValue(ns + "MeasurementTime", MeasurementTime);
            // SetAttributeValue drops an attribute whose value is null, so a null folder or file
            // name leaves no attribute and reads back as null.
            element.SetAttributeValue(ns + "MeasurementFolder", MeasurementFolder);
            if (AnalysisFolder != null) {
                element.SetAttributeValue(ns + "AnalysisFolder", AnalysisFolder);
            }

            element.SetAttributeValue(ns + "ProtocolFileName", ProtocolFileName);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // This cast throws when the attribute is missing, unlike the string casts below, which
            // return null.
            this.MeasurementTime = (DateTimeOffset)element.Attribute(ns + "MeasurementTime");
            this.MeasurementFolder = (string)element.Attribute(ns + "MeasurementFolder");

            {
                var attr = element.Attribute(ns + "AnalysisFolder");
                if (attr != null)
                {
                    this.AnalysisFolder = (string)attr;
                }
            }

            this.ProtocolFileName = (string)element.Attribute(ns + "ProtocolFileName");
        }

        public static MeasurementHistory GenDefault()
        {
            // Every field stays at its default: MeasurementTime is default(DateTimeOffset) and the
            // strings are null, so saving this entry writes only the MeasurementTime attribute.
            var ret = new MeasurementHistory()
            {
            };

            return ret;
        }
    }
}
