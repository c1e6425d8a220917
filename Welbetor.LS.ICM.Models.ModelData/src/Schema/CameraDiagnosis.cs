/*
 * Holds one camera diagnosis record, with the camera serial number and cooling temperature, and
 * maps it to an XML element whose values are all attributes. GetInstance creates an object and
 * fills it through SetValuesFromXElement, and GetElement writes the same attribute names, so a
 * change to one must be made in the other. Clone makes a shallow copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> CameraDiagnosis スキーマです。 </summary>
	[Serializable]
	public class CameraDiagnosis : ICloneable
  {
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "CameraDiagnosis";
		/// <summary> 番号です。 </summary>
		private int number;
		/// <summary> 自己診断名です。 </summary>
		private string name;
		/// <summary> キャプションです。 </summary>
		private string caption;

		/// <summary> カメラのシリアル番号です。 </summary>
		private string serialNumber;

		/// <summary> 冷却温度です。 </summary>
		private double coolingTemperature;

		/// <summary> コンストラクタ。 </summary>
		public CameraDiagnosis()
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

		/// <summary> カメラのシリアル番号をアクセスするプロパティです。 </summary>
		public string SerialNumber
		{
			get
			{
				return this.serialNumber;
			}

			set
			{
				this.serialNumber = value;
			}
		}

		/// <summary> 冷却温度をアクセスするプロパティです。 </summary>
		public double CoolingTemperature
		{
			get
			{
				return this.coolingTemperature;
			}

			set
			{
				this.coolingTemperature = value;
			}
		}

		/// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
		public static CameraDiagnosis GetInstance(XElement element)
		{
			CameraDiagnosis cameraDiagnosis = new CameraDiagnosis();
			cameraDiagnosis.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return cameraDiagnosis;
		}
		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// Null strings are not written because SetAttributeValue removes an attribute for a
			// null value, while the numeric values are always written.
			element.SetAttributeValue(ns + "Number", this.Number);
			element.SetAttributeValue(ns + "Name", this.Name);
			element.SetAttributeValue(ns + "Caption", this.Caption);
			element.SetAttributeValue(ns + "SerialNumber", this.SerialNumber);
			// The double is formatted with XML number syntax rather than the current culture, so a
			// value such as -10.5 reads back the same under any locale.
			element.SetAttributeValue(ns + "CoolingTemperature", this.CoolingTemperature);

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Number and CoolingTemperature are required: a missing attribute makes the numeric
			// cast throw, while missing string attributes just become null.
			this.Number = (int)element.Attribute(ns + "Number");
			this.Name = (string)element.Attribute(ns + "Name");
			this.Caption = (string)element.Attribute(ns + "Caption");
			this.SerialNumber = (string)element.Attribute(ns + "SerialNumber");
			this.CoolingTemperature = (double)element.Attribute(ns + "CoolingTemperature");
		}

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // The fields are an int, a double and immutable strings, so the shallow copy does not share
      // changeable state.
      return this.MemberwiseClone() as CameraDiagnosis;
    }
  }
}
