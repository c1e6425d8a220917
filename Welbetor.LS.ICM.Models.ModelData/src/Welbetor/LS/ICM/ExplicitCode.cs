/*
 * Holds one dialog code, whether its message is shown, and an optional action string, and converts
 * them to and from an XML element in the ICMSchemaUtil.NS namespace. ExternalControlMessageSetting
 * builds its entries with GetInstance and GetElement and keys its dictionary by Code.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;

using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models
.ModelData.Schema.Robot
{
		/// <summary>
		/// 明示的ダイアログコード情報
		/// </summary>
		[System.Serializable]
		public class ExplicitCode
		{
				/// <summary>タグ名</summary>
				public const string Element_Name = "ExplicitCode";

				/// <summary>エラーコード</summary>
				private int code;
				/// <summary>
				/// The owning dictionary in ExternalControlMessageSetting is keyed by this same
				/// value when it is loaded from XML.
				/// </summary>
				[Key]
				public int Code
				{
						get { return code; }
						set { code = value; }
				}

				/// <summary>ダイアログを表示するかの設定値</summary>
				private bool isShowMessage;
				public bool IsShowMessage
				{
						get { return isShowMessage; }
						set { isShowMessage = value; }
				}

				/// <summary>ダイアログに対する動作</summary>
				private string action;
				public string Action
				{
						get { return action; }
						set { action = value; }
				}

				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static ExplicitCode GetInstance(XElement element)
				{
						ExplicitCode instance = new ExplicitCode();
						instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
						return instance;
				}

				/// <summary>
				/// XMLの内容からオブジェクトにデータを設定する
				/// </summary>
				/// <param name="element">XNMLの要素</param>
				/// <param name="ns">名前空間</param>
				private void SetValuesFromXElement(XElement element, XNamespace ns)
				{
						// Code and IsShowMessage are required: a missing attribute makes the int
						// or bool cast throw.
						Code = (int)element.Attribute(ns + "Code");
						IsShowMessage = (bool)element.Attribute(ns + "IsShowMessage");
						XAttribute action = element.Attribute(ns + "Action");
						// Action is optional. When the attribute is absent, Action stays null and
						// GetElement then leaves it out, so a missing action round-trips as
						// missing.
						if(action != null) this.Action = (string)action;
				}
				#endregion

				#region 「保存」

				/// <summary>
				/// Xmlファイルとして保存するときの要素を返す
				/// </summary>
				/// <returns>XElement</returns>
				public XElement GetElement()
				{
						XNamespace ns = ICMSchemaUtil.NS;
						XElement element = new XElement(ns + Element_Name);
						element.SetAttributeValue(ns + "Code", this.Code);
						element.SetAttributeValue(ns + "IsShowMessage", this.IsShowMessage);
						if(this.Action != null) element.SetAttributeValue(ns + "Action", this.Action);

						return element;
				}

				#endregion
		}		// Class : ExplicitCode
}
