/*
 * Holds the saved setup of one camera: the camera entry, the grabber with its per-interface
 * settings, and the image rotation, with each nested type writing and reading its own XML element.
 * GetElement calls GetElement on each part in turn, and GetInstance reads them back through each
 * part's GetInstance, finding children by their Element_Name constants. Fields marked XmlIgnore
 * are not written by these methods, so after loading they hold their defaults. The constructor
 * creates every grabber sub-object, but reading XML sets a sub-object to null when its element is
 * absent.
 */
using System.Xml.Linq;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	[System.Serializable]
	public class CameraParameter
	{
		public const string Element_Name = "CameraParameter";

        [System.Xml.Serialization.XmlIgnore]
		public int MainKey
        {
            get { return mainKey; }
            set { mainKey = value; }

        }
        /// <summary>
        /// Defaults to -1 and is written by neither XmlSerializer nor GetElement, so a loaded
        /// instance holds -1 until it is set.
        /// </summary>
        private int mainKey = -1;

        public CameraInfo Camera;
		public GrabberInfo Grabber;
        public ImageRotation ImageRotation;

        public CameraParameter()
		{
            Camera = new CameraInfo();
            Grabber = new GrabberInfo();
            Grabber.CameraLink = new CameraLink();
            Grabber.Dcam = new Dcam();
            Grabber.AndorSDK3 = new AndorSDK3();
            ImageRotation = ImageRotation.NoRotation;
        }

        #region IgnoreDataForRenewCameraTypeGUI
	    /// <summary>
	    /// Combines the argument's settings into one integer, weighting enum positions and
	    /// CameraLink numbers by powers of ten and adding the serial port name's string hash; this
	    /// instance is not used. For ORCA (8), DCAM grabber (3), DCAM interface name (3) and DCAM
	    /// interface type (1) with DeviceID 0 and Channel 0, the sum is 8 + 30 + 300 + 1000 = 1338
	    /// plus the hash. Needs non-null Grabber.CameraLink and SerialPortName.
	    /// </summary>
	    public int GetHashCodes(CameraParameter obj)
	    {
	        return (int) obj.Camera.Name + (int) obj.Grabber.Name*10 +(int) obj.Grabber.DeviceInterfaceName*100 + (int) obj.Grabber.DeviceInterfaceType*1000+ obj.Grabber.CameraLink.DeviceID*10000 + obj.Grabber.CameraLink.Channel*100000+obj.Grabber.CameraLink.SerialPortName.GetHashCode();
	    }
        #endregion

        #region XML Serialize
        /// <summary>
        /// Written to XML by member name and parsed back by name, so renaming a member breaks
        /// loading of saved files, while the numbers (Percent 0, Index 1) are not stored.
        /// </summary>
        public enum ECameraGainType
        {
            Percent = 0,
            Index
        }

		public static CameraParameter GetInstance(XElement element, XNamespace ns)
		{
			CameraParameter target = new CameraParameter();
			target.SetValuesFromXElement(element, ns);
			return target;
		}
		/// <summary>
		/// The three parts are written as child elements in a fixed order, but the reader finds
		/// each one by name, so order does not matter when loading.
		/// </summary>
		public XElement GetElement(XNamespace ns)
		{
			XElement element = new XElement(ns + Element_Name);
			element.Add(this.Camera.GetElement(ns));
			element.Add(this.Grabber.GetElement(ns));
			element.Add(this.ImageRotation.GetElement(ns));
			return element;
		}
		/// <summary>
		/// Each part's element must exist: a missing one passes null to that part's GetInstance,
		/// which fails on its first attribute read.
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.Camera = CameraInfo.GetInstance(element.Element(ns + CameraInfo.Element_Name), ns);
			this.Grabber = GrabberInfo.GetInstance(element.Element(ns + GrabberInfo.Element_Name), ns);
			this.ImageRotation = ImageRotation.GetInstance(element.Element(ns + ImageRotation.Element_Name), ns);
		}
		#endregion

		[System.Serializable]
		public class CameraInfo
		{
			public const string Element_Name = "CameraInfo";

			public CameraProviderItems.CameraName Name;
			public ECameraGainType GainType;
			[System.Xml.Serialization.XmlIgnore]
			public string DataForlder; // GetInstance,SetInstanceではシリアライズ対象外なので注意
            [System.Xml.Serialization.XmlIgnore]
            public string CamIniFile   // 上記のデータフォルダとRelativePathから導く。書き込みはだめ
			{
				// Path.Combine throws when DataForlder is null, and returns CamIniFileRelativePath
				// alone if that path is rooted.
				get { return System.IO.Path.Combine(DataForlder, CamIniFileRelativePath); }
			}
			public string CamIniFileRelativePath = "";

            public string SerialNumber;

            [System.Xml.Serialization.XmlIgnore]
            public CameraBaseSpecification Spec;          // C++側カメラオブジェクトから毎回取得するようにしたため、Saveファイルには記録しない。GetInstance/SetInstanceでは取込み処理は無し
            [System.Xml.Serialization.XmlIgnore]
            public CameraBaseProperty Property;           // C++側カメラオブジェクトから毎回取得するようにしたため、Saveファイルには記録しない。GetInstance/SetInstanceでは取込み処理は無し

            [System.Xml.Serialization.XmlIgnore]
            public CameraBaseSpecification SpecDefault;   // Iniを読み込んだ初期値
            [System.Xml.Serialization.XmlIgnore]
            public CameraBaseProperty PropertyDefault;    // Iniを読み込んだ初期値

			#region XML I/O
			public static CameraInfo GetInstance(XElement element, XNamespace ns)
			{
				CameraInfo target = new CameraInfo();
				target.SetValuesFromXElement(element, ns);
				return target;
			}
			public XElement GetElement(XNamespace ns)
			{
				XElement element = new XElement(ns + Element_Name);
				// Name and GainType are written by member name; the relative ini path becomes the
				// element's text, and an empty path leaves the element empty.
				element.SetAttributeValue(ns + "Name", this.Name);
				element.SetAttributeValue(ns + "GainType", this.GainType);
			    if (SerialNumber != null)
			    {
			        element.SetAttributeValue(ns + "SerialNumber", this.SerialNumber);
			    }
                element.Value = CamIniFileRelativePath;
				return element;
			}
			private void SetValuesFromXElement(XElement element, XNamespace ns)
			{
				this.Name = (CameraProviderItems.CameraName)System.Enum.Parse(typeof(CameraProviderItems.CameraName), element.Attribute(ns + "Name").Value);
				this.GainType = (ECameraGainType)System.Enum.Parse(typeof(ECameraGainType), element.Attribute(ns + "GainType").Value);
				// A missing SerialNumber attribute reads back as null, matching the writer, which
				// omits it for null; an empty string round-trips as an empty attribute.
				XAttribute sn = element.Attribute(ns + "SerialNumber");
				if (sn != null)
				{
				    this.SerialNumber = (string)sn;
				}
                else
				{
				    this.SerialNumber = null;
				}
				// Value joins all text inside the element; GetElement adds no child elements, so
				// this is exactly the stored relative path.
				this.CamIniFileRelativePath = element.Value;
			}
			#endregion
		}

		[System.Serializable]
		public class GrabberInfo
		{
			public const string Element_Name = "GrabberInfo";

			public CameraProviderItems.GrabberName Name;
			public CameraProviderItems.DeviceInterfaceType DeviceInterfaceType;
			public CameraProviderItems.DeviceInterfaceName DeviceInterfaceName;
			public CameraLink CameraLink;
            public Dcam Dcam;
            public AndorSDK3 AndorSDK3;

            #region XML I/O
            public static GrabberInfo GetInstance(XElement element, XNamespace ns)
			{
				GrabberInfo target = new GrabberInfo();
				target.SetValuesFromXElement(element, ns);
				return target;
			}
			/// <summary>
			/// Only non-null sub-objects get a child element, so a null sub-object leaves no trace
			/// and reads back as null.
			/// </summary>
			public XElement GetElement(XNamespace ns)
			{
				XElement element = new XElement(ns + Element_Name);
				element.SetAttributeValue(ns + "Name", this.Name);
				element.SetAttributeValue(ns + "DeviceInterfaceType", this.DeviceInterfaceType);
				element.SetAttributeValue(ns + "DeviceInterfaceName", this.DeviceInterfaceName);
			    if (CameraLink != null)
				{
                    element.Add(this.CameraLink.GetElement(ns));
				}
			    if (Dcam != null)
			    {
			        element.Add(this.Dcam.GetElement(ns));
			    }
                if (AndorSDK3 != null)
                {
                    element.Add(this.AndorSDK3.GetElement(ns));
                }
				return element;
			}
			/// <summary>
			/// The three enum attributes are required and parsed by name; each of CameraLink, Dcam
			/// and AndorSDK3 becomes null when its child is absent. Code that reaches into these
			/// after loading, such as GetHashCodes with CameraLink, needs that child present.
			/// </summary>
			private void SetValuesFromXElement(XElement element, XNamespace ns)
			{
				this.Name = (CameraProviderItems.GrabberName)System.Enum.Parse(typeof(CameraProviderItems.GrabberName), element.Attribute(ns + "Name").Value);
				this.DeviceInterfaceType = (CameraProviderItems.DeviceInterfaceType)System.Enum.Parse(typeof(CameraProviderItems.DeviceInterfaceType), element.Attribute(ns + "DeviceInterfaceType").Value);
				this.DeviceInterfaceName = (CameraProviderItems.DeviceInterfaceName)System.Enum.Parse(typeof(CameraProviderItems.DeviceInterfaceName), element.Attribute(ns + "DeviceInterfaceName").Value);
                XElement elementCameraLink = element.Element(ns + CameraLink.Element_Name);
                this.CameraLink = elementCameraLink != null ? CameraLink.GetInstance(elementCameraLink, ns) : null;
                XElement elementDcam = element.Element(ns + Dcam.Element_Name);
                this.Dcam = elementDcam != null ? Dcam.GetInstance(elementDcam, ns) : null;
                XElement elementAndorSDK3 = element.Element(ns + AndorSDK3.Element_Name);
                this.AndorSDK3 = elementAndorSDK3 != null ? AndorSDK3.GetInstance(elementAndorSDK3, ns) : null;
            }

            #endregion
        }

        [System.Serializable]
		public class CameraLink
		{
			public const string Element_Name = "CameraLink";

			public int DeviceID = -1;
			public int Channel = -1;
			public string SerialPortName = "";
			public System.Collections.Generic.List<string> IniFileRelativePathList = new System.Collections.Generic.List<string>();
			public CameraLink() { }

			#region XML I/O
			public static CameraLink GetInstance(XElement element, XNamespace ns)
			{
				CameraLink target = new CameraLink();
				target.SetValuesFromXElement(element, ns);
				return target;
			}
			public XElement GetElement(XNamespace ns)
			{
			    XElement element = new XElement(ns + Element_Name);
			    element.SetAttributeValue(ns + "DeviceID", this.DeviceID);
			    element.SetAttributeValue(ns + "Channel", this.Channel);
			    // SetAttributeValue removes the attribute when the value is null, and the string
			    // cast returns null for a missing attribute, so a null SerialPortName round-trips
			    // as null.
			    element.SetAttributeValue(ns + "SerialPortName", this.SerialPortName);
			    element.Add(this.GetElementIniFileList(ns));
			    return element;
			}
			private void SetValuesFromXElement(XElement element, XNamespace ns)
			{
				// DeviceID and Channel must be present as integers, and the IniFileList child must
				// exist, since the list reader calls Elements() on it.
				this.DeviceID = (int)element.Attribute(ns + "DeviceID");
				this.Channel = (int)element.Attribute(ns + "Channel");
				this.SerialPortName = (string)element.Attribute(ns + "SerialPortName");
				this.IniFileRelativePathList = GetInstanceIniFileList(element.Element(ns + IniFileList_Element_Name));				
			}
			public const string IniFileList_Element_Name = "IniFileList";
			public const string IniFileListItem_Element_Name = "Value";
			private XElement GetElementIniFileList(XNamespace ns)
			{
				XElement element = new XElement(ns + IniFileList_Element_Name);
				for (int i = 0; i < this.IniFileRelativePathList.Count; ++i)
				{
					element.Add(new XElement(ns + IniFileListItem_Element_Name, this.IniFileRelativePathList[i]));
				}
				return element;
			}
			/// <summary>
			/// Takes the text of every child element whatever its name, keeping order and
			/// duplicates; an empty IniFileList yields an empty list.
			/// </summary>
			private static System.Collections.Generic.List<string> GetInstanceIniFileList(XElement element)
			{
				System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
				foreach (XElement item in element.Elements())
				{
					values.Add((string)item);
				}
				return values;
			}

			[System.Xml.Serialization.XmlIgnore]
			public string DataForlder; // GetInstance,SetInstanceではシリアライズ対象外なので注意
			[System.Xml.Serialization.XmlIgnore]
			public System.Collections.Generic.List<string> IniFileList
			{
				get
				{
					System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
					if (this.DataForlder != null)
					{
						foreach (string path in this.IniFileRelativePathList)
						{
							list.Add(System.IO.Path.Combine(this.DataForlder, path));
						}
					}
					return list;
				}
			}
			#endregion
		}

        [System.Serializable]
        public class Dcam
        {
            public const string Element_Name = "Dcam";

            public static Dcam GetInstance(XElement element, XNamespace ns)
            {
                Dcam target = new Dcam();
                target.SetValuesFromXElement(element, ns);
                return target;
            }
            /// <summary>
            /// Stores only the information string as one attribute; null writes no attribute and
            /// reads back as null, while the default empty string writes an empty attribute and
            /// reads back empty.
            /// </summary>
            public XElement GetElement(XNamespace ns)
            {
                XElement element = new XElement(ns + Element_Name);
                element.SetAttributeValue(ns + "information", this.information);
                return element;
            }
            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                this.information = (string)element.Attribute(ns + "information");
            }

            public string information = string.Empty;
        }

        [System.Serializable]
        public class AndorSDK3
        {
            public const string Element_Name = "AndorSDK3";

            public static AndorSDK3 GetInstance(XElement element, XNamespace ns)
            {
                AndorSDK3 target = new AndorSDK3();
                target.SetValuesFromXElement(element, ns);
                return target;
            }
            /// <summary>
            /// Same single-attribute layout as Dcam, under its own element name.
            /// </summary>
            public XElement GetElement(XNamespace ns)
            {
                XElement element = new XElement(ns + Element_Name);
                element.SetAttributeValue(ns + "information", this.information);
                return element;
            }
            private void SetValuesFromXElement(XElement element, XNamespace ns)
            {
                this.information = (string)element.Attribute(ns + "information");
            }

            public string information = string.Empty;
        }
    }
}
