/*
 * Holds the product ID, serial number, firmware version and a revision number of the device, and
 * maps them to and from attributes of a MachineInfo XML element. GetInstance builds a new object
 * and fills it from the element; GetElement writes the same four attributes back. Clone is a plain
 * memberwise copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 装置情報
    /// </summary>
    [Serializable]
    public class MachineInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "MachineInfo";

        /// <summary>
        /// 装置形名
        /// </summary>
        private string productID;
        /// <summary>
        /// 装置製造番号
        /// </summary>
        private string serialNumber;
        /// <summary>
        /// 装置F/W Version
        /// </summary>
        private string firmwareVersion;
        /// <summary>
        /// 対物レンズ種類情報ファイルRevision
        /// </summary>
        private int autoFocusRevision;

        /// <summary>
        /// 装置形名
        /// </summary>
        public string ProductID { get { return this.productID; } set { this.productID = value; } }
        /// <summary>
        /// 装置製造番号
        /// </summary>
        public string SerialNumber { get { return this.serialNumber; } set { this.serialNumber = value; } }
        /// <summary>
        /// 装置F/W Version
        /// </summary>
        public string FirmwareVersion { get { return this.firmwareVersion; } set { this.firmwareVersion = value; } }
        /// <summary>
        /// 対物レンズ種類情報ファイルRevision
        /// </summary>
        public int AutoFocusRevision { get { return this.autoFocusRevision; } set { this.autoFocusRevision = value; } }

        /// <summary>
        /// MachineInfo要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>MachineInfo要素クラス</returns>
        public static MachineInfo GetInstance(XElement element)
        {
            MachineInfo machineInfo = new MachineInfo();
            machineInfo.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return machineInfo;
        }

        /// <summary>
        /// MachineInfo要素クラスをXElementにする
        /// </summary>
        /// <returns>MachineInfo要素クラスのXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + MachineInfo.Element_Name);
            // When a string property is null, SetAttributeValue adds no attribute, and the
            // reader's string cast turns the missing attribute back into null, so null survives a
            // round trip.
            element.SetAttributeValue(ns + nameof(this.ProductID), this.ProductID);
            element.SetAttributeValue(ns + nameof(this.SerialNumber), this.SerialNumber);
            element.SetAttributeValue(ns + nameof(this.FirmwareVersion), this.FirmwareVersion);
            element.SetAttributeValue(ns + nameof(this.AutoFocusRevision), this.AutoFocusRevision);
            return element;
        }

        /// <summary>
        /// MachineInfo要素クラスのXElementから値を取得し、各プロパティに値をセットする
        /// </summary>
        /// <param name="element">MachineInfo要素クラスのXElement</param>
        /// <param name="ns">ICMスキーマの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string casts accept missing attributes and give null, but the int cast for
            // AutoFocusRevision throws, so that attribute is required.
            this.ProductID = (string)element.Attribute(ns + nameof(this.ProductID));
            this.SerialNumber = (string)element.Attribute(ns + nameof(this.SerialNumber));
            this.FirmwareVersion = (string)element.Attribute(ns + nameof(this.FirmwareVersion));
            this.AutoFocusRevision = (int)element.Attribute(ns + nameof(this.AutoFocusRevision));
        }

        /// <summary>
        /// ディープコピーを行い、生成したオブジェクトを返す
        /// </summary>
        /// <returns>ディープコピー後のオブジェクト</returns>
        public Object Clone()
        {
            // A memberwise copy is enough here because the fields are strings, which are
            // immutable, and an int.
            MachineInfo clone = (MachineInfo)this.MemberwiseClone();
            return clone;
        }
    }
}
