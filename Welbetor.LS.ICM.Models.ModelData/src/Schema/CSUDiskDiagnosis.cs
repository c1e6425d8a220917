/*
 * Holds one CSU disk diagnosis record, with its number, name, caption and the measured and set
 * disk rotation values, and converts it to and from an XML element whose values are all
 * attributes. GetInstance fills a new object through SetValuesFromXElement, and GetElement writes
 * the same attribute names, so both must change together. Clone returns a shallow copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> CSUDiskDiagnosis スキーマです。 </summary>
	[Serializable]
	public class CSUDiskDiagnosis : ICloneable
  {
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "CSUDiskDiagnosis";
		/// <summary> 番号です。 </summary>
		private int number;
		/// <summary> 自己診断名です。 </summary>
		private string name;
		/// <summary> キャプションです。 </summary>
		private string caption;

		/// <summary> 実測値です。 </summary>
		private int actualDiskRotationNumber;

		/// <summary> 設定値です。 </summary>
		private int setDiskRotationNumber;

		/// <summary> コンストラクタ。 </summary>
		public CSUDiskDiagnosis()
		{
		}

		/// <summary> 番号をアクセスするプロパティです。 </summary>
		public int Number
		{
			get
			{
				return this.number;
			}

			set
			{
				this.number = value;
			}
		}

		/// <summary> 自己診断名をアクセスするプロパティです。 </summary>
		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
			}
		}

		/// <summary> キャプションをアクセスするプロパティです。 </summary>
		public string Caption
		{
			get
			{
				return this.caption;
			}

			set
			{
				this.caption = value;
			}
		}

		/// <summary> 実測値をアクセスするプロパティです。 </summary>
		public int ActualDiskRotationNumber
		{
			get
			{
				return this.actualDiskRotationNumber;
			}

			set
			{
				this.actualDiskRotationNumber = value;
			}
		}

		/// <summary> 設定値をアクセスするプロパティです。 </summary>
		public int SetDiskRotationNumber
		{
			get
			{
				return this.setDiskRotationNumber;
			}

			set
			{
				this.setDiskRotationNumber = value;
			}
		}

		/// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
		public static CSUDiskDiagnosis GetInstance(XElement element)
		{
			CSUDiskDiagnosis csuDiskDiagnostics = new CSUDiskDiagnosis();
			csuDiskDiagnostics.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return csuDiskDiagnostics;
		}

		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// Number and both rotation values are always written, even when 0, while Name and
			// Caption are left out when null.
			element.SetAttributeValue(ns + "Number", this.Number);
			element.SetAttributeValue(ns + "Name", this.Name);
			element.SetAttributeValue(ns + "Caption", this.Caption);
			// Rotation values are written as plain integers, and no range or unit is applied here.
			element.SetAttributeValue(ns + "ActualDiskRotationNumber", this.ActualDiskRotationNumber);
			element.SetAttributeValue(ns + "SetDiskRotationNumber", this.SetDiskRotationNumber);

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Number and the two rotation values are required on reading: a missing attribute
			// makes the int cast throw, and non-integer text throws a FormatException.
			this.Number = (int)element.Attribute(ns + "Number");
			// Missing Name or Caption attributes become null.
			this.Name = (string)element.Attribute(ns + "Name");
			this.Caption = (string)element.Attribute(ns + "Caption");
			this.ActualDiskRotationNumber = (int)element.Attribute(ns + "ActualDiskRotationNumber");
			this.SetDiskRotationNumber = (int)element.Attribute(ns + "SetDiskRotationNumber");
		}

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // All fields are ints or immutable strings, so the shallow copy is independent of the
      // original.
      return this.MemberwiseClone() as CSUDiskDiagnosis;
    }
  }
}
