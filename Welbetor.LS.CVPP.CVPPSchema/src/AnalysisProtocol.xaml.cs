using System;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	/// <summary>
	/// アナリシスに依頼するプロトコルの情報を格納します。
	/// </summary>
	[Serializable]
	public class AnalysisProtocol
	{
		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "AnalysisProtocol";
		private string name;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		#region IWriteAndReadXML メンバ

		/// <summary>
		/// Xml要素オブジェクトを返します。
		/// </summary>
		/// <param name="ns">対象XMLネームスペース</param>
		/// <returns></returns>
		public XElement GetElement(XNamespace ns)
		{
			XElement protocolElement = new XElement(ns + Schema_Name);
			// Name is stored as the element text. Assigning null to XElement.Value throws
			// ArgumentNullException, so Name must be set before saving. An empty element reloads
			// as "", not null.
			protocolElement.Value = Name;
			return protocolElement;
		}

		/// <summary>
		/// Xml要素オブジェクトからオブジェクトのプロパティを設定する
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			Name = element.Value;
		}
		#endregion

		/// <summary>
		/// 初期値を取得します。
		/// </summary>
		/// <returns>常にnull</returns>
		public static AnalysisProtocol GetDefaultValue()
		{
			return null;
		}
	}
}
