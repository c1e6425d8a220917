/*
 * Wraps a list of AnalysisDevice objects and maps it to one XML element whose children are the
 * devices' elements, in list order. Reading appends one device per matching child, and
 * GetDefaultValue gives an empty, non-null list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections;
using Welbetor.LS.CVPP.CVPPUtil;
using System.Windows;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class AnalysisDeviceList
    {
        [NonSerialized]
        public static readonly string Schema_Name = "AnalysisDeviceList";

        public List<AnalysisDevice> DeviceList
        {
            get { return deviceList; }
            set { deviceList = value; }
        }
        private List<AnalysisDevice> deviceList;

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            // A null DeviceList writes an empty element, so after a round trip null and empty look
            // the same. Reading always leaves a non-null list.
            if (DeviceList != null)
            {
                foreach (var device in DeviceList)
                {
                    element.Add(device.GetElement(ns));
                }
            }

            return element;
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            IEnumerable<XElement> deviceElements = element.Elements(ns + AnalysisDevice.Schema_Name);
            // Devices are appended to any existing entries, so reading into an instance that
            // already holds devices keeps those devices as well.
            if (DeviceList == null)
                DeviceList = new List<AnalysisDevice>();

            foreach (XElement deviceElement in deviceElements)
            {
                AnalysisDevice device = new AnalysisDevice();
                device.SetValuesFromXElement(deviceElement, ns);
                DeviceList.Add(device);
            }
        }

        public static AnalysisDeviceList GetDefaultValue()
        {
            AnalysisDeviceList value = new AnalysisDeviceList();
            value.DeviceList = new List<AnalysisDevice>();
            return value;
        }

        public AnalysisDeviceList DeepCopy()
        {
            return Clone.DeepCopy(this);
        }
    }
}
