/*
 * Holds a list of CSU disk diagnosis records plus a display message and converts it to and from
 * XML, with one child element per record and the message as an attribute. Clone goes through
 * GetElement and GetInstance, so the copy holds new record objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> CSUDiskDiagnosisList スキーマです。 </summary>
	[Serializable]
	public class CSUDiskDiagnosisList : List<CSUDiskDiagnosis>, ICloneable, ISelfDiagnosisItem
	{
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "CSUDiskDiagnosisList";
		/// <summary> 表示情報です。。 </summary>
		private string message = "";

		/// <summary> コンストラクタ。 </summary>
		public CSUDiskDiagnosisList()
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
		public static CSUDiskDiagnosisList GetInstance(XElement element)
		{
			CSUDiskDiagnosisList csuShadingDiskDiagnosticsList = new CSUDiskDiagnosisList();
			csuShadingDiskDiagnosticsList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return csuShadingDiskDiagnosticsList;
		}

		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// Records are written in list order and read back in document order, so their order
			// survives a round trip.
			for (int i = 0; i < this.Count; i++)
			{
				element.Add(this[i].GetElement());
			}

			// A null Message removes the attribute, and the reader then sets Message to null
			// rather than the "" default.
			element.SetAttributeValue(ns + "Message", this.Message);

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Only CSUDiskDiagnosis children in the schema namespace are read, and children with
			// other names are ignored.
			foreach (XElement item in element.Elements(ns + CSUDiskDiagnosis.Element_Name))
			{
				this.Add(CSUDiskDiagnosis.GetInstance(item));
			}

			this.Message = (string)element.Attribute(ns + "Message");
		}

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // Each record in the copy is a new object parsed from the written XML.
      return GetInstance(this.GetElement());
    }
  }
}
