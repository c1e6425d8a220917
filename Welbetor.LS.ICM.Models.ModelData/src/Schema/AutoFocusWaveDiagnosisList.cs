/*
 * Collects autofocus wave diagnosis records in a list together with a serial number, a board
 * revision and a display message, and converts the whole set to and from XML. GetElement writes
 * the header values as attributes and one child element per record in list order, and GetInstance
 * reads them back the same way. Clone round-trips through XML, so each copied record is a new
 * object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> AutoFocusWaveDiagnosisList スキーマです。 </summary>
	[Serializable]
	public class AutoFocusWaveDiagnosisList : List<AutoFocusWaveDiagnosis>, ICloneable, ISelfDiagnosisItem
	{
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "AutoFocusWaveDiagnosisList";
		/// <summary> 製品番号。 </summary>
		private string serialNumber = "XXX";
		/// <summary> 製品バージョン。 </summary>
		private string boardRevision = "";
		/// <summary> 表示情報です。。 </summary>
		private string message = "";

		/// <summary> コンストラクタ。 </summary>
		public AutoFocusWaveDiagnosisList()
		{
		}

		/// <summary> 製品番号をアクセスするプロパティです。 </summary>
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

		/// <summary> 製品バージョンをアクセスするプロパティです。 </summary>
		public string BoardRevision
		{
			get
			{
				return this.boardRevision;
			}

			set
			{
				this.boardRevision = value;
			}
		}

		/// <summary> 表示情報をアクセスするプロパティです。 </summary>
		public string Message
		{
			get
			{
				return this.message;
			}

			set
			{
				this.message = value;
			}
		}

		/// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
		public static AutoFocusWaveDiagnosisList GetInstance(XElement element)
		{
			AutoFocusWaveDiagnosisList autoFocusWaveDiagnosisList = new AutoFocusWaveDiagnosisList();
			autoFocusWaveDiagnosisList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return autoFocusWaveDiagnosisList;
		}

		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// A null SerialNumber or BoardRevision drops its attribute, and reading it back gives
			// null.
			element.SetAttributeValue(ns + "SerialNumber", this.SerialNumber);
			element.SetAttributeValue(ns + "BoardRevision", this.BoardRevision);
			for (int i = 0; i < this.Count; i++)
			{
				element.Add(this[i].GetElement());
			}

			element.SetAttributeValue(ns + "Message", this.Message);

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Reading replaces the defaults "XXX" and "" with null when the attributes are
			// missing, so a parsed list keeps those defaults only if the XML itself holds them.
			this.SerialNumber = (string)element.Attribute(ns + "SerialNumber");
			this.BoardRevision = (string)element.Attribute(ns + "BoardRevision");
			// Only direct children named AutoFocusWaveDiagnosis in the schema namespace become
			// records, and any other child is skipped; an element with no such children yields an
			// empty list.
			foreach (XElement item in element.Elements(ns + AutoFocusWaveDiagnosis.Element_Name))
			{
				this.Add(AutoFocusWaveDiagnosis.GetInstance(item));
			}

			this.Message = (string)element.Attribute(ns + "Message");
		}

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // Because the copy is rebuilt from XML, it and the original share no record objects, at the
      // cost of a full write and parse.
      return GetInstance(this.GetElement());
    }
  }
}
