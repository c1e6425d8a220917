/*
 * Converts a simple diagnosis result and its laser module entries to and from LINQ to XML elements
 * whose element and attribute names all sit in RSSSchemaUtil.NS. Reading goes top down:
 * SimpleDiagnosisResult.Load or GetInstance builds an empty object and fills it from attributes.
 * It then hands the LaserSimpleDiagnosisList child element to the list, which builds one
 * LaserSimpleDiagnosis per matching child. Writing runs the same chain in reverse through each
 * GetElement, nesting entries in list order. Clone copies the whole tree, while ReferClone leaves
 * the list instance shared between original and copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// レーザモジュール詳細診断データクラス
	/// </summary>
	[Serializable()]
	public class LaserSimpleDiagnosis : System.ICloneable
	{
		/// <summary>
		/// Must match the literal "LaserSimpleDiagnosis" that
		/// LaserSimpleDiagnosisList.SetValuesFromXElement searches for; renaming one without the
		/// other leaves saved entries unread on load.
		/// </summary>
		public const string Element_Name = "LaserSimpleDiagnosis";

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

        private double enhancedPower;
        /// <summary>
        /// 強化後のパワー値
        /// </summary>
        public double EnhancedPower
        {
            get { return this.enhancedPower; }
            set { this.enhancedPower = value; }
        }

        private double power;
		/// <summary>
		/// パワー値
		/// </summary>
        public double Power
        {
            get { return this.power; }
            set { this.power = value; }
        }

        private double thresholdLow;
		/// <summary>
		/// パワーしきい値（小）(Pmin)
		/// </summary>
        public double ThresholdLow
        {
            get { return this.thresholdLow; }
            set { this.thresholdLow = value; }
        }

        private double thresholdHigh;
		/// <summary>
		/// パワーしきい値（大）(Pmax)
		/// </summary>
        public double ThresholdHigh
        {
            get { return this.thresholdHigh; }
            set { this.thresholdHigh = value; }
        }

		/// <summary>
		/// レーザモジュール詳細診断データクラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">レーザモジュール詳細診断データのXElement</param>
		/// <returns>レーザモジュール詳細診断データクラス</returns>
		public static LaserSimpleDiagnosis GetInstance(XElement element)
		{
            // The object is created empty and then filled; if a required attribute is missing,
            // SetValuesFromXElement throws, so no partly filled instance is returned.
            LaserSimpleDiagnosis laserSimpleDiagnosis = new LaserSimpleDiagnosis();
            laserSimpleDiagnosis.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return laserSimpleDiagnosis;
		}

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
            XElement element = new XElement(ns + LaserSimpleDiagnosis.Element_Name);
			// Attributes are namespace-qualified, so a file must carry them in RSSSchemaUtil.NS to
			// be read back; SetAttributeValue with a null Name or Caption adds no attribute at
			// all.
			element.SetAttributeValue(ns + "Number", this.Number);
			element.SetAttributeValue(ns + "Name", this.Name);
			element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "EnhancedPower", this.EnhancedPower);
            element.SetAttributeValue(ns + "Power", this.Power);
			element.SetAttributeValue(ns + "ThresholdLow", this.ThresholdLow);
			element.SetAttributeValue(ns + "ThresholdHigh", this.ThresholdHigh);
			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The explicit XAttribute casts set the rules here: the int and double casts throw
			// when the attribute is absent, so Number, EnhancedPower, Power, ThresholdLow and
			// ThresholdHigh are required, while the string casts give null for a missing Name or
			// Caption.
			this.Number = (int)element.Attribute(ns + "Number");
			this.Name = (string)element.Attribute(ns + "Name");
			this.Caption = (string)element.Attribute(ns + "Caption");
            this.EnhancedPower = (double)element.Attribute(ns + "EnhancedPower");
            this.Power = (double)element.Attribute(ns + "Power");
			this.ThresholdLow = (double)element.Attribute(ns + "ThresholdLow");
			this.ThresholdHigh = (double)element.Attribute(ns + "ThresholdHigh");
		}

		public object Clone()
		{
			// Every field is a value type or a string, so this shallow copy already behaves as an
			// independent one; changing a property on the copy does not touch the original.
			return MemberwiseClone() as LaserSimpleDiagnosis;
		}
	}

	/// <summary>
	/// レーザー詳細診断データリストクラス
	/// </summary>
    [Serializable()]
    public class LaserSimpleDiagnosisList : List<LaserSimpleDiagnosis>, System.ICloneable
	{
		/// <summary>
		/// GetElement writes this name, and SimpleDiagnosisResult looks the list up by the literal
		/// "LaserSimpleDiagnosisList", so both must change together.
		/// </summary>
		public const string Element_Name = "LaserSimpleDiagnosisList";

        private string apertureType;
		/// <summary>
		/// 開口状態
		/// </summary>
        public string ApertureType
        {
            get { return this.apertureType; }
            set { this.apertureType = value; }
        }

		/// <summary>
		/// レーザー詳細診断データリストクラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">レーザー詳細診断データリストのXElement</param>
		/// <returns>レーザー詳細診断データリストクラス</returns>
		public static LaserSimpleDiagnosisList GetInstance(XElement element)
		{
			LaserSimpleDiagnosisList laserSimpleDiagnosisList = new LaserSimpleDiagnosisList();
			laserSimpleDiagnosisList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return laserSimpleDiagnosisList;
		}

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + LaserSimpleDiagnosisList.Element_Name);
			// ApertureType sits on the list element itself; a null value leaves the attribute out
			// and reads back as null.
			element.SetAttributeValue(ns + "ApertureType", this.ApertureType);
            // Entries are appended in index order and read back in document order, so each entry
            // keeps its position across a save and load.
            for (int i = 0; i < this.Count; ++i)
            {
                element.Add(this[i].GetElement());
            }
			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.ApertureType = (string)element.Attribute(ns + "ApertureType");
            // Only children named LaserSimpleDiagnosis in the schema namespace are taken, and
            // other child elements are ignored; entries are appended to whatever the list holds,
            // which is nothing when called from GetInstance.
            foreach (XElement item in element.Elements(ns + "LaserSimpleDiagnosis"))
			{
                this.Add(LaserSimpleDiagnosis.GetInstance(item));
			}
		}

		public object Clone()
		{
			// Builds a new list and clones each entry into it, so neither the list nor its entries
			// are shared with the original.
			LaserSimpleDiagnosisList laserSimpleDiagnosisList = new LaserSimpleDiagnosisList();
			laserSimpleDiagnosisList.ApertureType = this.ApertureType;
			foreach (LaserSimpleDiagnosis laserSimpleDiagnosis in this)
			{
                laserSimpleDiagnosisList.Add(laserSimpleDiagnosis.Clone() as LaserSimpleDiagnosis);
			}
			return laserSimpleDiagnosisList;
		}
    }
    /// <summary>
    /// 簡易診断結果
    /// </summary>
	[Serializable()]
    public class SimpleDiagnosisResult : System.ICloneable
    {
        public const string Element_Name = "SimpleDiagnosisResult";
		public const string File_Name = "SimpleDiagnosisResult.xml";

		public const string Struct_Version = "1.0";
		public const string Struct_Version1 = "1.0";
		public const string Current_Version = "1.0";


		private string structVersion;
		/// <summary>
		/// 現在のバージョン
		/// </summary>
        public string StructVersion
		{
            get { return this.structVersion; }
            set { this.structVersion = value; }
		}

        private DateTimeOffset createTime;
        /// <summary>
        /// 作成日時
        /// </summary>
        public DateTimeOffset CreateTime
        {
            get { return this.createTime; }
            set { this.createTime = value; }
        }

        private DateTimeOffset? endTime;
        /// <summary>
        /// 診断終了時間
        /// </summary>
        public DateTimeOffset? EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        private string machineType;
        /// <summary>
        /// 機種（拡張仕様の情報）
        /// </summary>
        public string MachineType
        {
            get { return this.machineType; }
            set { this.machineType = value; }
        }

        private string serialNumber;
        /// <summary>
        /// SNの内容をtext属性で持つ。
        /// </summary>
        public string SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }

        private string softwareVersion;
        /// <summary>
        /// ソフトウェアバージョン
        /// </summary>
        public string SoftwareVersion
        {
            get { return this.softwareVersion; }
            set { this.softwareVersion = value; }
        }

        private string firmwareVersion;
        /// <summary>
        /// ファームウェアバージョン
        /// </summary>
        public string FirmwareVersion
        {
            get { return this.firmwareVersion; }
            set { this.firmwareVersion = value; }
        }

        private string windowsVersion;
		/// <summary>
		/// OSバージョン
		/// </summary>
        public string WindowsVersion
        {
            get { return this.windowsVersion; }
            set { this.windowsVersion = value; }
        }

        private LaserSimpleDiagnosisList laserSimpleDiagnosisList;
        /// <summary>
        /// レーザモジュール詳細診断データ
        /// </summary>
        public LaserSimpleDiagnosisList LaserSimpleDiagnosisList
        {
            get { return this.laserSimpleDiagnosisList; }
            set { this.laserSimpleDiagnosisList = value; }
        }

        public SimpleDiagnosisResult()
        {
            // A new object starts with StructVersion at Struct_Version; loading replaces that with
            // the file's attribute, which becomes null if absent. LaserSimpleDiagnosisList stays
            // null here until it is assigned or loaded.
            this.structVersion = Struct_Version;
        }

        public static SimpleDiagnosisResult Load(string path)
        {
            // The element from RSSSchemaUtil.Load is parsed as a SimpleDiagnosisResult element, so
            // it must contain the LaserSimpleDiagnosisList child that SetValuesFromXElement
            // requires.
            return SimpleDiagnosisResult.GetInstance(RSSSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            // StructVersion is stamped with Struct_Version before writing. This changes the object
            // itself, so a result loaded with a different or missing version is saved, and
            // afterwards holds, the current value.
            this.StructVersion = Struct_Version;
            RSSSchemaUtil.Save(path, GetElement(), typeof(SimpleDiagnosisResult).Name);
        }

		/// <summary>
		/// 簡易診断結果クラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">簡易診断結果のXElement</param>
		/// <returns>簡易診断結果クラス</returns>
        public static SimpleDiagnosisResult GetInstance(XElement element)
        {
            SimpleDiagnosisResult simpleDiagnosisResult = new SimpleDiagnosisResult();
            simpleDiagnosisResult.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return simpleDiagnosisResult;
        }

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement element = new XElement(ns + SimpleDiagnosisResult.Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // CreateTime is always written, but EndTime only when it has a value; a result without
            // EndTime gets no attribute and loads back with EndTime still null.
            element.SetAttributeValue(ns + "CreateTime", this.CreateTime);
            if (this.EndTime != null)
            {
                element.SetAttributeValue(ns + "EndTime", this.EndTime);
            }
            element.SetAttributeValue(ns + "MachineType", this.MachineType);
            element.SetAttributeValue(ns + "SerialNumber", this.SerialNumber);
            element.SetAttributeValue(ns + "SoftwareVersion", this.SoftwareVersion);
            element.SetAttributeValue(ns + "FirmwareVersion", this.FirmwareVersion);
            element.SetAttributeValue(ns + "WindowsVersion", this.WindowsVersion);
            // The laser list is nested as the only child element; LaserSimpleDiagnosisList must be
            // assigned beforehand, because calling GetElement on a null list throws a
            // NullReferenceException.
            element.Add(this.LaserSimpleDiagnosisList.GetElement());
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // CreateTime is required, since the DateTimeOffset cast throws when the attribute is
            // missing; EndTime is read only when its attribute exists, otherwise the property
            // keeps its null default.
            this.CreateTime = (DateTimeOffset)element.Attribute(ns + "CreateTime");
            XAttribute attr = element.Attribute(ns + "EndTime");
            if (attr != null)
            {
                this.EndTime = (DateTimeOffset)attr;
            }
            this.MachineType = (string)element.Attribute(ns + "MachineType");
            this.SerialNumber = (string)element.Attribute(ns + "SerialNumber");
            this.SoftwareVersion = (string)element.Attribute(ns + "SoftwareVersion");
            this.FirmwareVersion = (string)element.Attribute(ns + "FirmwareVersion");
            this.WindowsVersion = (string)element.Attribute(ns + "WindowsVersion");
            // Element returns null when the LaserSimpleDiagnosisList child is absent, and
            // GetInstance then fails on the null element, so that child is required; the string
            // attributes above simply read as null when absent.
            this.LaserSimpleDiagnosisList = LaserSimpleDiagnosisList.GetInstance(element.Element(ns + "LaserSimpleDiagnosisList"));
        }

        public object Clone()
        {
            // MemberwiseClone copies the value and string fields, then the list is replaced by its
            // own deep clone so edits to the copy's entries leave this object untouched; a null
            // list makes this throw.
            SimpleDiagnosisResult result = this.MemberwiseClone() as SimpleDiagnosisResult;            
            result.LaserSimpleDiagnosisList = this.LaserSimpleDiagnosisList.Clone() as LaserSimpleDiagnosisList;
            return result;
        }

        /// <summary>
        /// 参照渡しのCloneを行う
        /// </summary>
        /// <returns>自分</returns>
        public object ReferClone()
        {
            // Unlike Clone, the result holds the same LaserSimpleDiagnosisList instance, so
            // adding, removing or editing entries through either object shows in both; only the
            // top-level fields are independent.
            return this.MemberwiseClone() as SimpleDiagnosisResult;
        }
    }
}
