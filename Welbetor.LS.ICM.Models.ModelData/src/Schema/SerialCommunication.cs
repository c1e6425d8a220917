using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// This class is a schema class of "Hardware.xml".<br/>
    /// Serial port name.
    /// </summary>
    [Serializable]
    public class SerialCommunication
    {
        /// <summary>
        /// XML Element Name
        /// </summary>
        public const string Element_Name = "SerialCommunication";

        #region Default Value
        /// <summary>
        /// ICM Standard BAUD Rate
        /// </summary>
        public const int BaudRateICM = 115200;
        /// <summary>
        /// CV1000 BAUD Rate
        /// </summary>
        public const int BaudRateCV1000 = 57600;

        #endregion


        #region member


        /// <summary>
        /// name of communication
        /// </summary>
        private string name;

        /// <summary>
        /// Port that communicates with the Device
        /// </summary>
        private string serialPort;

        /// <summary>
        /// ComPortの通信速度
        /// </summary>
        private int baudRate;


        #endregion

        /// <summary>
        /// This property is "Name" accessor.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// This property is "SerialPort" accessor.
        /// </summary>
        public string SerialPort
        {
            get { return this.serialPort; }
            set { this.serialPort = value; }
        }

        /// <summary>
        /// This property is "BaudRate" accessor.
        /// </summary>
        public int BaudRate
        {
            get { return this.baudRate; }
            set { this.baudRate = value; }
        }

        /// <summary>
        /// Use Dummy Device
        /// </summary>
        public bool? DummyDevice { get; set; } = default;
        /// <summary>
        /// Returns the caller's default when DummyDevice was never set in the file, so the same
        /// file can behave differently depending on what the caller passes.
        /// </summary>
        public bool GetIsDummyDevice(bool isDefaultDummyDevice)
        {
            if (DummyDevice == null)
            {
                return isDefaultDummyDevice;
            }
            return DummyDevice.Value;
        }

        #region Method

        /// <summary>
        /// XMLElement →　設定値
        /// </summary>
        public static SerialCommunication GetInstance(XElement element)
        {
            SerialCommunication instance = new SerialCommunication();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 設定値 →　XMLElement
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            if (this.Name != null)
            {
                element.SetAttributeValue(ns + "Name", this.Name);
            }
            // SerialPort and BaudRate are always written; Name and DummyDevice only when set, so a
            // null DummyDevice stays absent and keeps falling back to the caller's default.
            element.SetAttributeValue(ns + "SerialPort", this.SerialPort);
            element.SetAttributeValue(ns + "BaudRate", this.BaudRate);
            if (this.DummyDevice != null)
            {
                element.SetAttributeValue(ns + "DummyDevice", this.DummyDevice);
            }

            return element;

        }

        /// <summary>
        /// XElement →　パラメータ
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute nameElement = element.Attribute(ns + "Name");
            if (nameElement != null)
            {
                this.Name = (string)nameElement;
            }
            // A missing SerialPort gives null, but a missing BaudRate throws, because the explicit
            // cast to int does not accept a null attribute.
            this.SerialPort = (string)element.Attribute(ns + "SerialPort");
            this.BaudRate = (int)element.Attribute(ns + "BaudRate");
            XAttribute dummyDevice = element.Attribute(ns + "DummyDevice");
            if (dummyDevice != null)
            {
                // Throws FormatException if the attribute text is not a valid XML boolean.
                this.DummyDevice = (bool)dummyDevice;
            }
        }
        #endregion

        /// <summary>
        /// default values
        /// </summary>
        /// <summary>The plain default (005 TargetEquipmentInfo falls back to it): the ICM one.</summary>
        public static SerialCommunication GenDefault()
        {
            return GenDefaultICM();
        }

        public static SerialCommunication GenDefaultICM()
        {
            return new SerialCommunication()
            {
                SerialPort = "COM1",
                Name = "Default COM Port",
                BaudRate = BaudRateICM,
                DummyDevice = default
            };
        }

        /// <summary>
        /// default values
        /// </summary>
        public static SerialCommunication GenDefaultCQ()
        {
            // CQ and SS2000 both use COM3 at 115200; they differ only in that CQ sets DummyDevice
            // explicitly to null.
            return new SerialCommunication()
            {
                SerialPort = "COM3",
                Name = "Default COM Port",
                BaudRate = BaudRateICM,
                DummyDevice = default
            };
        }

        /// <summary>
        /// default values 
        /// </summary>
        public static SerialCommunication GenDefaultSS2000()
        {
            return new SerialCommunication()
            {
                SerialPort = "COM3",
                Name = "Default COM Port",
                BaudRate = BaudRateICM,
            };
        }

        /// <summary>
        /// default values
        /// </summary>
        public static SerialCommunication GenDefaultCV1000()
        {
            return new SerialCommunication()
            {
                SerialPort = "COM1",
                Name = "Default COM Port",
                BaudRate = BaudRateCV1000,
            };
        }
    }
}
