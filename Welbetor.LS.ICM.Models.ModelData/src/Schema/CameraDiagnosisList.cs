/*
 * Holds a list of camera diagnosis records plus a display message and converts it to and from XML,
 * with one child element per record and the message as an attribute. Clone round-trips through
 * XML, so the copied records are new objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> CameraDiagnosisList スキーマです。 </summary>
	[Serializable]
	public class CameraDiagnosisList : List<CameraDiagnosis>, ICloneable, ISelfDiagnosisItem
	{
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "CameraDiagnosisList";
		/// <summary> 表示情報です。。 </summary>
		private string message = "";

		/// <summary> コンストラクタ。 </summary>
		public CameraDiagnosisList()
		{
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
		public static CameraDiagnosisList GetInstance(XElement element)
		{
			CameraDiagnosisList cameraDiagnosisList = new CameraDiagnosisList();
			cameraDiagnosisList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return cameraDiagnosisList;
		}

		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// Records are written in list order, which GetInstance keeps when reading them back.
			for (int i = 0; i < this.Count; i++)
			{
				element.Add(this[i].GetElement());
			}

			// A null Message removes the attribute, so reading it back gives null instead of the
			// "" default.
			element.SetAttributeValue(ns + "Message", this.Message);

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Only CameraDiagnosis children in the schema namespace become records, and any other
			// child is skipped.
			foreach (XElement item in element.Elements(ns + CameraDiagnosis.Element_Name))
			{
				this.Add(CameraDiagnosis.GetInstance(item));
			}

			this.Message = (string)element.Attribute(ns + "Message");
		}

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // The copy is parsed from freshly written XML, so it shares no record objects with the
      // original.
      return GetInstance(this.GetElement());
    }
  }
}
