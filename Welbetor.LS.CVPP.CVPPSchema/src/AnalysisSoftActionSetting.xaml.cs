/*
 * Holds the action type and protocol list for an analysis request and converts them to and from
 * one XML element. The ActionType attribute carries the enum member name, and each child element
 * carries one protocol. GetDefaultValue gives a Notify setting with an empty list.
 * SetValuesFromXElement replaces both values from stored XML, and Validate checks protocol names
 * only when the type is Analysis.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPModel;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	/// <summary>
	/// アナリシスへの解析依頼の設定を格納します。
	/// </summary>
	[Serializable]
	public class AnalysisSoftActionSetting
	{
		/// <summary>
		/// Starts empty, so a fresh object serialises with no protocol children;
		/// SetValuesFromXElement swaps in a new list rather than clearing this one.
		/// </summary>
		private List<AnalysisProtocol> protocolList = new List<AnalysisProtocol>();
		private AnalysisActionTypeEnum actionType;

		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "AnalysisSoftActionSetting";

		/// <summary>
		/// アナリシス解析アクションの種別を取得または設定します。
		/// </summary>
		public AnalysisActionTypeEnum ActionType
		{
			get
			{
				return actionType;
			}
			set
			{
				actionType = value;
			}
		}

		/// <summary>
		/// プロトコルリストを取得または設定します。
		/// </summary>
		public List<AnalysisProtocol> ProtocolList
		{
			get
			{
				return protocolList;
			}
			set
			{
				protocolList = value;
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
			XElement analysisSoftActionSettingElement = new XElement(ns + Schema_Name);
			analysisSoftActionSettingElement.SetAttributeValue(ns + "ActionType", ActionType);
			for (var i = 0; i < ProtocolList.Count; i++)
			{
				analysisSoftActionSettingElement.Add(ProtocolList[i].GetElement(ns));
			}
			return analysisSoftActionSettingElement;
		}

		/// <summary>
		/// Xml要素オブジェクトからオブジェクトのプロパティを設定する
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			List<AnalysisProtocol> protocols = new List<AnalysisProtocol>();
			// The attribute must exist and hold an enum member name, as written by GetElement;
			// otherwise reading fails.
			ActionType = (AnalysisActionTypeEnum)Enum.Parse(typeof(AnalysisActionTypeEnum), element.Attribute(ns + "ActionType").Value);
			// Every child element is read as a protocol whatever its name, so two children yield a
			// two-item list in document order.
			foreach (XElement item in element.Elements())
			{
				AnalysisProtocol protocol = new AnalysisProtocol();
				protocol.SetValuesFromXElement(item, ns);
				protocols.Add(protocol);
			}
			ProtocolList = protocols;
		}
		#endregion

		/// <summary>
		/// 初期値を取得します。
		/// </summary>
		/// <returns>初期値のオブジェクト</returns>
		public static AnalysisSoftActionSetting GetDefaultValue()
		{
			AnalysisSoftActionSetting setting = new AnalysisSoftActionSetting();
			setting.ActionType = AnalysisActionTypeEnum.Notify;
			return setting;
		}

		/// <summary>
		/// 各プロパティの値をチェックします。
		/// </summary>
		/// <exception cref="System.Exception">Protocol name is not specified.</exception>
		public void Validate()
		{
			// For any other type the protocol list is not checked; an empty list also passes,
			// because the loop only rejects entries whose name is null or empty.
			if (ActionType == AnalysisActionTypeEnum.Analysis)
			{
				//プロトコル
				foreach (AnalysisProtocol protocol in ProtocolList)
				{
					if (string.IsNullOrEmpty(protocol.Name))
					{
						throw new Exception(MessageResource.Protocol_Error);
					}
				}
			}
		}
	}
}
