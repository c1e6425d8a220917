/*
 * Holds the camera configuration: a versioned list of CameraParameter entries, each combining
 * camera identity, grabber and interface settings, image rotation and camera position. Every
 * nested type follows one pattern: a static GetInstance creates a default instance and fills it
 * from an XElement, GetElement writes it back under the given namespace, and a private
 * SetValuesFromXElement does the parsing. CameraParameter drives its four parts this way, and the
 * grabber in turn handles its optional CameraLink, Dcam and AndorSDK3 children. Fields marked
 * XmlIgnore are left out when XmlSerializer is used, and absolute paths are rebuilt from a
 * configuration folder plus stored relative paths.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Camera parameter list.
    /// </summary>
    [Serializable]
    public class CameraParameterList
    {
        /// <summary>
        /// Current version name of camera parameter.
        /// </summary>
        public static readonly string CurrentFileVersion = "2010-08-01";

        /// <summary>
        /// Gets or sets the version name of the file.
        /// </summary>
        public string FileVersion { get; set; }

        /// <summary>
        /// Gets or sets camera parameter list.
        /// </summary>
        public List<CameraParameter> Item { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraParameterList"/> class.
        /// </summary>
        public CameraParameterList()
        {
            // Starts with an empty list so callers can add entries without a null check;
            // FileVersion stays null until set.
            Item = new List<CameraParameter>();
        }
    }

    /// <summary>
    /// Camera parameter.
    /// </summary>
    [Serializable]
    public class CameraParameter
    {
        /// <summary>
        /// Local name of the element written by GetElement and looked up by the reader; each nested
        /// type declares its own.
        /// </summary>
        public const string Element_Name = "CameraParameter";
        public CameraInfo Camera;
        public GrabberInfo Grabber;
        public ImageRotation ImageRotation;
        public CameraPosition CameraPosition;

        /// <summary>
        /// Stays -1 until assigned; not written by GetElement and ignored by XmlSerializer.
        /// </summary>
        private int mainKey = -1;

        /// <summary>
        /// Main key.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int MainKey
        {
            get { return mainKey; }
            set { mainKey = value; }
        }

        /// <summary>
        /// Builds a complete default in which every grabber sub-setting exists and there is no
        /// rotation. Loading from XML replaces these parts, and GrabberInfo then sets absent
        /// sub-settings to null.
        /// </summary>
        public CameraParameter()
        {
            Camera = new CameraInfo();
            Grabber = new GrabberInfo();
            Grabber.CameraLink = new CameraLink();
            Grabber.Dcam = new Dcam();
            Grabber.AndorSDK3 = new AndorSDK3();
            ImageRotation = ImageRotation.NoRotation;
            CameraPosition = new CameraPosition();
        }

        /// <summary>
        /// Returns a hash value created from camera and grabber info.
        /// </summary>
        public int GetHashCodes(CameraParameter obj)
        {
            // Weighted sum of enum numeric values and CameraLink numbers plus the serial port
            // name's hash, using only the argument. Example before the port hash: C10600_10B (1),
            // Sapera (2), DALSA (2), DCAM (1), DeviceID 0 and Channel 1 give 1 + 20 + 200 + 1000 +
            // 0 + 100000 = 101221. The weights overlap once a value reaches 10: ORCA_Flash_40 (10)
            // with AcapLib2 (0) gives 10, the same as C9100_13 (0) with IPM_Win55 (1 × 10).
            return (int)obj.Camera.Name
                + (int)obj.Grabber.Name * 10
                + (int)obj.Grabber.DeviceInterfaceName * 100
                + (int)obj.Grabber.DeviceInterfaceType * 1000
                + (obj.Grabber.CameraLink.DeviceID * 10000)
                + (obj.Grabber.CameraLink.Channel * 100000)
                + obj.Grabber.CameraLink.SerialPortName.GetHashCode();
        }

        public static CameraParameter GetInstance(XElement element, XNamespace ns)
        {
            CameraParameter ret = new CameraParameter();
            ret.SetValuesFromXElement(element, ns);
            return ret;
        }
        public XElement GetElement(XNamespace ns)
        {
            // Children are written in the order camera, grabber, rotation, position; the reader
            // finds them by name, so loading does not depend on that order.
            XElement ret = new XElement(ns + Element_Name);
            ret.Add(Camera.GetElement(ns));
            ret.Add(Grabber.GetElement(ns));
            ret.Add(ImageRotation.GetElement(ns));
            ret.Add(CameraPosition.GetElement(ns));
            return ret;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The CameraInfo, GrabberInfo and ImageRotation elements must be present: a missing
            // one reaches SetValuesFromXElement as null and throws. Only CameraPosition has a
            // fallback.
            Camera = CameraInfo.GetInstance(element.Element(ns + CameraInfo.Element_Name), ns);
            Grabber = GrabberInfo.GetInstance(element.Element(ns + GrabberInfo.Element_Name), ns);
            ImageRotation = ImageRotation.GetInstance(element.Element(ns + ImageRotation.Element_Name), ns);
            var elementCameraPosition = element.Element(ns + CameraPosition.Element_Name);
            // A parameter without a CameraPosition element gets position 1.
            CameraPosition = (elementCameraPosition != null) ? CameraPosition.GetInstance(elementCameraPosition, ns) : CameraPosition.GenDefault();
        }

        /// <summary>
        /// Camera information.
        /// </summary>
        [Serializable]
        public class CameraInfo
        {
            public const string Element_Name = "CameraInfo";
            /// <summary>
            /// Camera name.
            /// </summary>
            public CameraProviderItems.CameraName Name;
            
            /// <summary>
            /// Camera gain type.
            /// </summary>
            public ECameraGainType GainType;

            /// <summary>
            /// Serial number.
            /// </summary>
            public string SerialNumber;

            /// <summary>
            /// Filled with the system configuration folder, as an absolute path, when each instance
            /// is created; it is never read from or written to a file.
            /// </summary>
            [XmlIgnore]
            public string DataForlder = FolderUtil.GetSystemConfiguration(isAbsolutePath: true);

            public string CamIniFileRelativePath = "";

            [XmlIgnore]
            public string CamIniFile
            {
                // Path.Combine returns the relative part unchanged when it is rooted, and returns
                // the folder itself when the relative path is empty, as it is by default.
                get { return System.IO.Path.Combine(DataForlder, CamIniFileRelativePath); }
            }
            /// <summary>
            /// Runtime-only objects, never read or written by the XML methods here.
            /// </summary>
            [XmlIgnore]
            public CameraBaseSpecification Spec;
            [XmlIgnore]
            public CameraBaseProperty Property;
            [XmlIgnore]
            public CameraBaseSpecification SpecDefault;
            [XmlIgnore]
            public CameraBaseProperty PropertyDefault;

            public static CameraInfo GetInstance(XElement element, XNamespace ns)
            {
                CameraInfo ret = new CameraInfo();
                ret.SetValuesFromXElement(element, ns);
                return ret;
            }
            public XElement GetElement(XNamespace ns)
            {
                XElement ret = new XElement(ns + Element_Name);
                // Enums are written by member name and read back with Enum.Parse, so renaming a
                // member stops stored files from loading, while adding one does not.
                ret.SetAttributeValue(ns + "Name", Name);
                ret.SetAttributeValue(ns + "GainType", GainType);
                // The attribute is omitted when null, and the reader maps a missing attribute back
                // to null, so null survives a round trip.
                if (SerialNumber != null)
                {
                    ret.SetAttributeValue(ns + "SerialNumber", SerialNumber);
                }
                // The relative ini path is stored as the element text rather than as an attribute.
                ret.Value = this.CamIniFileRelativePath;
                return ret;
            }
            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                // Name and GainType are required: a missing attribute throws at .Value, and a name
                // that is not in the enum makes Enum.Parse throw ArgumentException. Enum.Parse
                // also accepts a numeric string.
                Name = (CameraProviderItems.CameraName)Enum.Parse(typeof(CameraProviderItems.CameraName), element.Attribute(ns + "Name").Value);
                GainType = (ECameraGainType)Enum.Parse(typeof(ECameraGainType), element.Attribute(ns + "GainType").Value);
                {
                    var attr = element.Attribute(ns + "SerialNumber");
                    if (attr != null)
                    {
                        SerialNumber = (string)attr;
                    }
                    else
                    {
                        SerialNumber = null;
                    }
                }
                // Value concatenates all descendant text; with no child elements it is just the
                // stored relative path, or empty.
                CamIniFileRelativePath = element.Value;
            }
        }
        /// <summary>
        /// Grabber information.
        /// </summary>
        [Serializable]
        public class GrabberInfo
        {
            public const string Element_Name = "GrabberInfo";
            /// <summary>
            /// Grabber name.
            /// </summary>
            public CameraProviderItems.GrabberName Name;

            /// <summary>
            /// Interface type.
            /// </summary>
            public CameraProviderItems.DeviceInterfaceType DeviceInterfaceType;

            /// <summary>
            /// Interface name.
            /// </summary>
            public CameraProviderItems.DeviceInterfaceName DeviceInterfaceName;

            /// <summary>
            /// CameraLink settings.
            /// </summary>
            public CameraLink CameraLink;

            public Dcam Dcam;
            public AndorSDK3 AndorSDK3;

            public static GrabberInfo GetInstance(XElement element, XNamespace ns)
            {
                GrabberInfo ret = new GrabberInfo();
                ret.SetValuesFromXElement(element, ns);
                return ret;
            }
            public XElement GetElement(XNamespace ns)
            {
                XElement ret = new XElement(ns + Element_Name);
                ret.SetAttributeValue(ns + "Name", Name);
                ret.SetAttributeValue(ns + "DeviceInterfaceType", DeviceInterfaceType);
                ret.SetAttributeValue(ns + "DeviceInterfaceName", DeviceInterfaceName);
                // Each sub-setting is written only when it exists, which matches the reader: it
                // sets a sub-setting to null when its element is absent.
                if (CameraLink != null)
                {
                    ret.Add(CameraLink.GetElement(ns));
                }
                if (Dcam != null)
                {
                    ret.Add(Dcam.GetElement(ns));
                }
                if (AndorSDK3 != null)
                {
                    ret.Add(AndorSDK3.GetElement(ns));
                }
                return ret;
            }
            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                // Same rules as CameraInfo: the attributes are required and must match enum member
                // names.
                Name = (CameraProviderItems.GrabberName)Enum.Parse(typeof(CameraProviderItems.GrabberName), element.Attribute(ns + "Name").Value);
                DeviceInterfaceType = (CameraProviderItems.DeviceInterfaceType)Enum.Parse(typeof(CameraProviderItems.DeviceInterfaceType), element.Attribute(ns + "DeviceInterfaceType").Value);
                DeviceInterfaceName = (CameraProviderItems.DeviceInterfaceName)Enum.Parse(typeof(CameraProviderItems.DeviceInterfaceName), element.Attribute(ns + "DeviceInterfaceName").Value);
                var elementCameraLink = element.Element(ns + CameraLink.Element_Name);
                // An absent element yields null here, even though a new CameraParameter starts
                // with all three objects, so code using a loaded parameter must allow for null.
                CameraLink = (elementCameraLink != null) ? CameraLink.GetInstance(elementCameraLink, ns) : null;
                var elementDcam = element.Element(ns + Dcam.Element_Name);
                Dcam = (elementDcam != null) ? Dcam.GetInstance(elementDcam, ns) : null;
                var elementAndorSDK = element.Element(ns + AndorSDK3.Element_Name);
                AndorSDK3 = (elementAndorSDK != null) ? AndorSDK3.GetInstance(elementAndorSDK, ns) : null;
            }
        }

        /// <summary>
        /// Settings related to camera link
        /// </summary>
        [Serializable]
        public class CameraLink
        {
            public const string Element_Name = "CameraLink";
            public const string IniFileList_Element_Name = "IniFileList";
            public const string IniFileListItem_Element_Name = "Value";
            /// <summary>
            /// CameraLink device ID.
            /// </summary>
            public Int32 DeviceID = -1;

            /// <summary>
            /// Number of CameraLink channels.
            /// </summary>
            public Int32 Channel = -1;

            /// <summary>
            /// Camera Serial Port name.
            /// </summary>
            public string SerialPortName = "";

            [XmlIgnore]
            public string DataForlder = FolderUtil.GetSystemConfiguration(isAbsolutePath: true);

            /// <summary>
            /// The paths are stored relative to DataForlder, and IniFileList turns them into
            /// absolute paths.
            /// </summary>
            public List<string> IniFileRelativePathList = new List<string>();
            
            [XmlIgnore]
            public List<string> IniFileList
            {
                get
                {
                    // A new list is built on every read, so adding to or removing from the
                    // returned list leaves IniFileRelativePathList unchanged; an empty relative
                    // list gives an empty result.
                    List<string> list = new List<string>();

                    foreach (var relativePath in IniFileRelativePathList)
                    {
                        list.Add(System.IO.Path.Combine(DataForlder, relativePath));
                    }
                    return list;
                }
            }

            public static CameraLink GetInstance(XElement element, XNamespace ns)
            {
                CameraLink ret = new CameraLink();
                ret.SetValuesFromXElement(element, ns);
                return ret;
            }
            public XElement GetElement(XNamespace ns)
            {
                XElement ret = new XElement(ns + Element_Name);
                ret.SetAttributeValue(ns + "DeviceID", DeviceID);
                ret.SetAttributeValue(ns + "Channel", Channel);
                ret.SetAttributeValue(ns + "SerialPortName", SerialPortName);
                // The IniFileList element is always written, even when empty, because the reader
                // requires it.
                ret.Add(GetElementIniFileList(ns));
                return ret;
            }

            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                // The int casts throw if DeviceID or Channel is missing or not an integer; the
                // string cast yields null when SerialPortName is missing.
                DeviceID = (int)element.Attribute(ns + "DeviceID");
                Channel = (int)element.Attribute(ns + "Channel");
                SerialPortName = (string)element.Attribute(ns + "SerialPortName");
                // A missing IniFileList element is passed on as null and fails inside
                // GetInstanceIniFileList.
                IniFileRelativePathList = GetInstanceIniFileList(element.Element(ns + IniFileList_Element_Name));
            }

            private XElement GetElementIniFileList(XNamespace ns)
            {
                XElement ret = new XElement(ns + IniFileList_Element_Name);
                for (int i = 0; i < this.IniFileRelativePathList.Count; i++)
                {
                    ret.Add(new XElement(ns + IniFileListItem_Element_Name, IniFileRelativePathList[i]));
                }
                return ret;
            }
            private static List<string> GetInstanceIniFileList(XElement element)
            {
                List<string> list = new List<string>();
                // Takes the text of every child element whatever its name, not only the "Value"
                // elements the writer produces.
                foreach (var fileListElement in element.Elements())
                {
                    list.Add((string)fileListElement);
                }
                return list;
            }
        }
        [Serializable]
        public class Dcam
        {
            public const string Element_Name = "Dcam";
            /// <summary>
            /// Free-form text. SetAttributeValue drops an attribute whose value is null, so a null
            /// here is not written.
            /// </summary>
            public string information = System.String.Empty;


            public static Dcam GetInstance(XElement element, XNamespace ns)
            {
                Dcam ret = new Dcam();
                ret.SetValuesFromXElement(element, ns);
                return ret;
            }
            public XElement GetElement(XNamespace ns)
            {
                XElement ret = new XElement(ns + Element_Name);
                ret.SetAttributeValue(ns + "information", information);
                return ret;
            }
            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                // A missing attribute reads back as null, not as the empty string a new instance
                // starts with.
                information = (string)element.Attribute(ns + "information");
            }
        }

        [Serializable]
        public class AndorSDK3
        {
            public const string Element_Name = "AndorSDK3";
            /// <summary>
            /// Same shape and rules as Dcam, under its own element name.
            /// </summary>
            public string information = System.String.Empty;


            public static AndorSDK3 GetInstance(XElement element, XNamespace ns)
            {
                AndorSDK3 ret = new AndorSDK3();
                ret.SetValuesFromXElement(element, ns);
                return ret;
            }
            public XElement GetElement(XNamespace ns)
            {
                XElement ret = new XElement(ns + Element_Name);
                ret.SetAttributeValue(ns + "information", information);
                return ret;
            }
            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                information = (string)element.Attribute(ns + "information");
            }
        }
        /// <summary>
        /// Used for CameraInfo.GainType and written to XML by member name.
        /// </summary>
        public enum ECameraGainType
        {
            Percent = 0,
            Index,
            // Appended for the Zyla's specification (AndorSDK3); appending keeps the numeric
            // values of the others.
            Select,
            Low,
            Standard,
            LowLight,
        }
    }
}
