/*
 * Converts temperature diagnosis entries and their list to and from XML elements whose names sit
 * in RSSSchemaUtil.NS. TemperatureDiagnosisList.GetInstance reads the two system temperatures,
 * builds one TemperatureDiagnosis per matching child element and then reads Message. GetElement
 * writes the same data back with entries in list order. HeaterNumber and SetTemperature are
 * optional both when writing and when reading, and the list clones itself by writing and
 * re-reading its own XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// 温度詳細診断データクラス
	/// </summary>
	[Serializable()]
	public class TemperatureDiagnosis : System.ICloneable
	{
		/// <summary>
		/// Must match the literal "TemperatureDiagnosis" that
		/// TemperatureDiagnosisList.SetValuesFromXElement searches for.
		/// </summary>
		public const string Element_Name = "TemperatureDiagnosis";

        private int number;
		/// <summary>
		/// 番号
		/// </summary>
        public int Number
        {
            get { return this.number; }
            set { this.number = value; }
        }

        private string name;
		/// <summary>
		/// 名称（ID）
		/// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private string caption;
		/// <summary>
		/// キャプション
		/// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        private string heaterNumber;
		/// <summary>
		/// ヒーター番号
		/// 未接続の場合はnull。
		/// </summary>
        public string HeaterNumber
        {
            get { return this.heaterNumber; }
            set { this.heaterNumber = value; }
        }

        private string sensorNumber;
		/// <summary>
		/// センサー番号
		/// </summary>
        public string SensorNumber
        {
            get { return this.sensorNumber; }
            set { this.sensorNumber = value; }
        }

        private double? setTemperature;
		/// <summary>
		/// 温度設定値
		/// 未接続の場合はnull。
		/// </summary>
        public double? SetTemperature
        {
            get { return this.setTemperature; }
            set { this.setTemperature = value; }
        }

        private double actualTemperature;
		/// <summary>
		/// 温度実測値
		/// </summary>
        public double ActualTemperature
        {
            get { return this.actualTemperature; }
            set { this.actualTemperature = value; }
        }

		/// <summary>
		/// 温度詳細診断データクラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">温度詳細診断データのXElement</param>
		/// <returns>温度詳細診断データクラス</returns>
		public static TemperatureDiagnosis GetInstance(XElement element)
		{
			TemperatureDiagnosis temperatureDiagnosis = new TemperatureDiagnosis();
			temperatureDiagnosis.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return temperatureDiagnosis;
		}

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + TemperatureDiagnosis.Element_Name);
			element.SetAttributeValue(ns + "Number", this.Number);
			element.SetAttributeValue(ns + "Name", this.Name);
			element.SetAttributeValue(ns + "Caption", this.Caption);
			// The two nullable values are written only when set, so a null HeaterNumber or
			// SetTemperature produces no attribute and reads back as null.
			if (this.HeaterNumber != null)
			{
				element.SetAttributeValue(ns + "HeaterNumber", this.HeaterNumber);
			}
			element.SetAttributeValue(ns + "SensorNumber", this.SensorNumber);
			if (this.SetTemperature != null)
			{
				element.SetAttributeValue(ns + "SetTemperature", this.SetTemperature);
			}
			element.SetAttributeValue(ns + "ActualTemperature", this.ActualTemperature);
			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Number and ActualTemperature are required, as their int and double casts throw on a
			// missing attribute. Name, Caption and SensorNumber read as null when absent, and the
			// two optional values are assigned only if their attributes exist, so otherwise they
			// stay null.
			this.Number = (int)element.Attribute(ns + "Number");
			this.Name = (string)element.Attribute(ns + "Name");
			this.Caption = (string)element.Attribute(ns + "Caption");
			XAttribute attr_HeaterNumber = element.Attribute(ns + "HeaterNumber");
			if (attr_HeaterNumber != null)
			{
				this.HeaterNumber = (string)attr_HeaterNumber;
			}
			this.SensorNumber = (string)element.Attribute(ns + "SensorNumber");
			XAttribute attr_SetTemperature = element.Attribute(ns + "SetTemperature");
			if (attr_SetTemperature != null)
			{
				this.SetTemperature = (double)attr_SetTemperature;
			}
			this.ActualTemperature = (double)element.Attribute(ns + "ActualTemperature");
		}

		public object Clone()
		{
			// All fields are value types, nullable doubles or strings, so a shallow copy is enough
			// to keep the clone independent.
			return MemberwiseClone() as TemperatureDiagnosis;
		}
	}

	/// <summary>
	/// 温度詳細診断データリストクラス
	/// </summary>
    [Serializable()]
    public class TemperatureDiagnosisList : List<TemperatureDiagnosis>, System.ICloneable, ISelfDiagnosisItem
	{
		public const string Element_Name = "TemperatureDiagnosisList";

        /// <summary>
        /// Both system temperatures start at -999999999 only for a list built in code, and
        /// GetElement writes that value unchanged if it is never assigned; GetInstance replaces it
        /// with the file's value.
        /// </summary>
        private double setSystemTemperature = -999999999;
		/// <summary>
		/// システム温度（Load(System Temperature)）設定値
		/// </summary>
        public double SetSystemTemperature
        {
            get { return this.setSystemTemperature; }
            set { this.setSystemTemperature = value; }
        }

        private double actualSystemTemperature = -999999999;
		/// <summary>
		/// システム温度（Load(System Temperature)）実測値
		/// </summary>
        public double ActualSystemTemperature
        {
            get { return this.actualSystemTemperature; }
            set { this.actualSystemTemperature = value; }
        }

        /// <summary>
        /// Message starts as an empty string, which GetElement writes as an empty attribute; a
        /// loaded file without the attribute sets it to null instead.
        /// </summary>
        private string message = "";
        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

		/// <summary>
		/// 温度詳細診断データリストクラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">温度詳細診断データリストのXElement</param>
		/// <returns>温度詳細診断データリストクラス</returns>
		public static TemperatureDiagnosisList GetInstance(XElement element)
		{
			TemperatureDiagnosisList temperatureDiagnosis = new TemperatureDiagnosisList();
			temperatureDiagnosis.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return temperatureDiagnosis;
		}

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + TemperatureDiagnosisList.Element_Name);
			element.SetAttributeValue(ns + "SetSystemTemperature", this.SetSystemTemperature);
			element.SetAttributeValue(ns + "ActualSystemTemperature", this.ActualSystemTemperature);
            // Entries become child elements in index order; Message is set after them but, being
            // an attribute, still lands on the list element after the two temperature attributes.
            for (int i = 0; i < this.Count; ++i)
            {
                element.Add(this[i].GetElement());
            }
			element.SetAttributeValue(ns + "Message", this.Message);

			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Both system temperatures are required on load, because the double casts throw when
			// either attribute is missing, so a loaded list never keeps the -999999999 starting
			// values.
			this.SetSystemTemperature = (double)element.Attribute(ns + "SetSystemTemperature");
			this.ActualSystemTemperature = (double)element.Attribute(ns + "ActualSystemTemperature");
			foreach (XElement item in element.Elements(ns + "TemperatureDiagnosis"))
			{
				this.Add(TemperatureDiagnosis.GetInstance(item));
			}
			this.Message = (string)element.Attribute(ns + "Message");
		}

		public object Clone()
		{
			// Cloning writes the list to XML and parses it back, giving new entry objects; every
			// property of the list and its entries is written by GetElement, so nothing is dropped
			// on the way.
			return TemperatureDiagnosisList.GetInstance(this.GetElement());
		}
    }
}
