/*
 * Holds one camera port's settings and converts them to and from an XElement in the
 * ICMSchemaUtil.NS namespace. The settings are a port number, a CameraParameter and a
 * CameraConnectionInfo. GetInstance starts from an empty instance and fills it from the element's
 * attributes and its CameraParameter child. GetElement writes the same names back, so the two must
 * change together. The connection info is never stored as its own text: it is rebuilt from the
 * CameraParameterKey string and rendered back to it, and that string is what both XML paths carry.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class CameraPortInformation
    {
        public const string Element_Name = "CameraPortInformation";
        public static readonly string PORT_NAME = "Port";
        public static readonly char CAM_PRM_KEY_SPLITTER = ',';

        private int number;
        private CameraParameter cameraParameter;
        /// <summary>
        /// Initialized so that CameraParameterKey and SimpleCameraParameterKey have an object to
        /// read from before any key has been assigned.
        /// </summary>
        private CameraConnectionInfo cameraConnectionInfo = new CameraConnectionInfo();

        #region Properties
        public int Number
        {
            get { return number; }
            set { number = value; }
        }


        public CameraParameter CameraParameter
        {
            get { return cameraParameter; }
            set {  cameraParameter=value; }
        }

        public string CameraParameterKey
        {
            get { return cameraConnectionInfo.GetCameraParameterKey(); }
            // Assigning a key replaces the whole connection info with a newly parsed object rather
            // than updating the existing one.
            set { cameraConnectionInfo = CameraConnectionInfo.Parse(value); }
        }

        /// <summary>
        /// XmlSerializer skips this object and round-trips it through the CameraParameterKey string
        /// instead. SimpleCameraParameterKey has no setter, so XmlSerializer does not write it
        /// either.
        /// </summary>
        [XmlIgnore]
        public CameraConnectionInfo CameraConnectionInfo
        {
            get { return cameraConnectionInfo; }
            set { cameraConnectionInfo = value; }
        }

        public string SimpleCameraParameterKey
        {
            get { return cameraConnectionInfo.GetSimpleCameraParameterKey(); }
        }

        #endregion

        public static CameraPortInformation GetInstance(XElement element)
        {
            CameraPortInformation ins = new CameraPortInformation();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Number", Number);
            element.SetAttributeValue(ns + "CameraParameterKey", CameraParameterKey);

            // CameraParameter must be set before this call, because the child element comes from
            // its own GetElement.
            element.Add(CameraParameter.GetElement(ns));

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every attribute is looked up namespace-qualified. A missing Number attribute makes
            // the int conversion throw, so Number is required.
            Number = (int)element.Attribute(ns + "Number");
            CameraParameterKey = (string)element.Attribute(ns + "CameraParameterKey");
            CameraParameter = CameraParameter.GetInstance(element.Element(ns + "CameraParameter"), ns);
        }


        #region Default
        public static CameraPortInformation GenDefault()
        {
            // CameraParameterKey is assigned last in the initializer. The default's connection
            // info is therefore whatever parsing the text DefaultCameraPortInformation produces.
            return new CameraPortInformation { Number = 1,
                CameraParameter = new CameraParameter { 
                Camera = new CameraParameter.CameraInfo
                { Name = CameraProviderItems.CameraName.MicroscopeCamera, 
                    SerialNumber = "",
                    CamIniFileRelativePath = "" },
                Grabber = new CameraParameter.GrabberInfo
                { Name = CameraProviderItems.GrabberName.Nbit1,
                  DeviceInterfaceType = CameraProviderItems.DeviceInterfaceType.NBitCameraLink,
                  DeviceInterfaceName = CameraProviderItems.DeviceInterfaceName.Base1N1bytes},
                ImageRotation = ImageRotation.NoRotation,
                CameraPosition = CameraPosition.GenDefault()
                },
                CameraParameterKey = "DefaultCameraPortInformation",
                        };
        }
        #endregion
    }
}
