/*
 * Carries the instrument's product ID, serial number, firmware version and autofocus revision, and
 * maps them to attributes of a single MachineInfo element in both directions.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
    public class MachineInfo : ICloneable
	{
        public const string Element_Name = "MachineInfo";

		private string productID;
		private string serialNumber;
		private string firmwareVersion;
        private int autoFocusRevision;

		//ICM情報
        public string ProductID
        {
            get { return this.productID; }
            set { this.productID = value; }
        }
        public string SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }
        public string FirmwareVersion
        {
            get { return this.firmwareVersion; }
            set { this.firmwareVersion = value; }
        }
        public int AutoFocusRevision
        {
            get { return this.autoFocusRevision; }
            set { this.autoFocusRevision = value; }
        }

        //--------------------------------------------------------------------------------
       /// <summary>
        /// インスタンスを取得
        /// </summary>
        public static MachineInfo GetInstance(XElement element)
        {
            var instance = new MachineInfo();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        
        /// <summary>
        /// XElementを取得
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "ProductID", this.ProductID);
            element.SetAttributeValue(ns + "SerialNumber", this.SerialNumber);
            element.SetAttributeValue(ns + "FirmwareVersion", this.FirmwareVersion);
            // SetAttributeValue removes an attribute when the value is null, so a null string
            // property is left out of the element and reads back as null.
            element.SetAttributeValue(ns + "AutoFocusRevision", this.AutoFocusRevision);
                
            return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The string casts turn missing attributes into null. The int cast for
			// AutoFocusRevision throws when that attribute is absent, which makes it the only
			// required attribute.
			this.ProductID = (string)element.Attribute(ns + "ProductID");
			this.SerialNumber = (string)element.Attribute(ns + "SerialNumber");
			this.FirmwareVersion = (string)element.Attribute(ns + "FirmwareVersion");
			this.AutoFocusRevision = (int)element.Attribute(ns + "AutoFocusRevision");
		}

		/// <summary>
		/// ディープコピーを取得
		/// </summary>
		public object Clone()
		{
			// Every field is a string or an int, so the shallow MemberwiseClone already yields an
			// independent copy: strings are immutable and the int is copied by value.
			return this.MemberwiseClone() as MachineInfo;
		}
    }
}
