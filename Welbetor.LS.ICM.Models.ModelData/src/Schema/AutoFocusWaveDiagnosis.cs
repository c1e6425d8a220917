/*
 * Holds one autofocus wave diagnosis record and converts it to and from an XML element.
 * GetInstance builds an empty object and fills it through SetValuesFromXElement, while GetElement
 * writes the same names back, so the two methods must change together when a field is added.
 * Scalar values travel as attributes and the four list strings as child elements, all qualified by
 * RSSSchemaUtil.NS. AFResultValue is optional on both sides and is the only nullable value, and
 * Clone gives a shallow copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> AutoFocusWaveDiagnosis スキーマです。 </summary>
	[Serializable]
	public class AutoFocusWaveDiagnosis : ICloneable
  {
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "AutoFocusWaveDiagnosis";
		/// <summary> 番号です。 </summary>
		private int number;
		/// <summary> 自己診断名です。 </summary>
		private string name;
		/// <summary> キャプションです。 </summary>
		private string caption;
		/// <summary> 説明です。 </summary>
		private string description;

		/// <summary> X方向のリストです。 </summary>
		private string xList;
		/// <summary> Y方向のリストです。 </summary>
		private string yList;

		/// <summary> X方向のピーク点のリストです。 </summary>
		private string xPeakList;
		/// <summary> Y方向のピーク点のリストです。 </summary>
		private string yPeakList;

		/// <summary> AF結果状態値です。 </summary>
		private int? afResultValue;

		/// <summary> コンストラクタ。 </summary>
		public AutoFocusWaveDiagnosis()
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
		/// <summary> 説明をアクセスするプロパティです。 </summary>
		public string Description
		{
			get
			{
				return this.description;
			}

			set
			{
				this.description = value;
			}
		}

		/// <summary> X方向のリストをアクセスするプロパティです。 </summary>
		public string XList
		{
			get
			{
				return this.xList;
			}

			set
			{
				this.xList = value;
			}
		}

		/// <summary> Y方向のリストをアクセスするプロパティです。 </summary>
		public string YList
		{
			get
			{
				return this.yList;
			}

			set
			{
				this.yList = value;
			}
		}

		/// <summary> X方向のピーク点のリストをアクセスするプロパティです。 </summary>
		public string XPeakList
		{
			get
			{
				return this.xPeakList;
			}

			set
			{
				this.xPeakList = value;
			}
		}

		/// <summary> Y方向のピーク点のリストをアクセスするプロパティです。 </summary>
		public string YPeakList
		{
			get
			{
				return this.yPeakList;
			}

			set
			{
				this.yPeakList = value;
			}
		}

		/// <summary> AF結果状態値をアクセスするプロパティです。 </summary>
		public int? AFResultValue
		{
			get
			{
				return this.afResultValue;
			}

			set
			{
				this.afResultValue = value;
			}
		}

		/// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
		public static AutoFocusWaveDiagnosis GetInstance(XElement element)
		{
			// The constructor leaves every field at its default, so AFResultValue stays null
			// unless the XML holds it.
			AutoFocusWaveDiagnosis autoFocusWaveDiagnosis = new AutoFocusWaveDiagnosis();
			autoFocusWaveDiagnosis.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return autoFocusWaveDiagnosis;
		}
		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// A null Name, Caption or Description is not written, because SetAttributeValue with a
			// null value removes the attribute instead of adding an empty one; reading it back
			// then gives null again.
			element.SetAttributeValue(ns + "Number", this.Number);
			element.SetAttributeValue(ns + "Name", this.Name);
			element.SetAttributeValue(ns + "Caption", this.Caption);
			element.SetAttributeValue(ns + "Description", this.Description);
			// Writing the attribute only when a value is present lets a reader tell an unset
			// result from 0.
			if (this.AFResultValue != null)
			{
				element.SetAttributeValue(ns + "AFResultValue", this.AFResultValue);
			}

			// A null list string produces no child element, while "" produces an empty element
			// that reads back as "", so the two cases stay distinct.
			element.SetElementValue(ns + "XList", this.XList);
			element.SetElementValue(ns + "YList", this.YList);
			element.SetElementValue(ns + "XPeakList", this.XPeakList);
			element.SetElementValue(ns + "YPeakList", this.YPeakList);

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Number is required: casting a missing attribute to int throws, and non-integer text
			// throws a FormatException, whereas the string casts below just yield null.
			this.Number = (int)element.Attribute(ns + "Number");
			this.Name = (string)element.Attribute(ns + "Name");
			this.Caption = (string)element.Attribute(ns + "Caption");
			this.Description = (string)element.Attribute(ns + "Description");
			// When the attribute is absent, AFResultValue keeps its default of null.
			if (element.Attribute(ns + "AFResultValue") != null)
			{
				this.AFResultValue = (int)element.Attribute(ns + "AFResultValue");
			}

			this.XList = (string)element.Element(ns + "XList");
			this.YList = (string)element.Element(ns + "YList");
			this.XPeakList = (string)element.Element(ns + "XPeakList");
			this.YPeakList = (string)element.Element(ns + "YPeakList");
		}

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // The fields are ints, a nullable int and immutable strings, so the shallow copy shares
      // nothing that can change under the original.
      return this.MemberwiseClone() as AutoFocusWaveDiagnosis;
    }
  }
}
