/*
 * Holds the external-control settings: an enabled flag, a service URI, the CRL serial number of
 * the permitted event receiver, an alarm suppression flag and a nested
 * ExternalControlMessageSetting. It converts them to and from an XML element. The loader fills in
 * missing attributes by deriving or defaulting values, and uses the message setting default when
 * that child is absent. Three XmlIgnore properties hold in-memory values that GetElement never
 * writes. GenDefaultICM is the base default, and the SS2000 and CQV variants each adjust its
 * result.
 */
using System;

using System.Xml.Linq;
using System.Xml.Serialization;

using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models.ModelData.Schema.Robot
{
		/// <summary>
		/// 外部制御設定
		/// </summary>
		[Serializable]
		public class ExternalControlSetting
		{
				/// <summary>タグ名</summary>
				public const string Element_Name = "ExternalControlSetting";

				/// <summary>有効・無効</summary>
				private bool isEnabled;
				public bool IsEnabled
				{
						get { return isEnabled; }
						set { isEnabled = value; }
				}

				/// <summary>外部制御サービスのURI</summary>
				private string serviceURI;
				public string ServiceURI
				{
						get { return serviceURI; }
						set { serviceURI = value; }
				}

				/// <summary>外部制御を許可する相手先(ClientApplication)のCRLシリアルナンバー</summary>
				private string crlSerialNumberOfEventReceiver;
				public string CrlSerialNumberOfEventReceiver
				{
						get { return crlSerialNumberOfEventReceiver; }
						set { crlSerialNumberOfEventReceiver = value; }
				}

				/// <summary>アラーム発生時に自動でアラームの表示を抑止する</summary>
				private bool autoSuppressAlarmMode;
				public bool AutoSuppressAlarmMode
				{
						get { return autoSuppressAlarmMode; }
						set { autoSuppressAlarmMode = value; }
				}

				/// <summary>外部制御メッセージ設定</summary>
				public ExternalControlMessageSetting ExternalControlMessageSetting { get; set; }

				/// <summary>外部制御のサービスのURI(一時的)</summary>
				private string tempServiceURI;
				/// <summary>
				/// Like ProcessID and PipeAddress, this is not written by GetElement and not read
				/// by SetValuesFromXElement. These three values exist only on the in-memory object.
				/// </summary>
				[XmlIgnore]
				public string TempServiceURI
				{
						get { return tempServiceURI; }
						set { tempServiceURI = value; }
				}

				/// <summary>外部制御時に起動したプロセスのID</summary>
				private int? processID;
				[XmlIgnore]
				public int? ProcessID
				{
						get { return processID; }
						set { processID = value; }
				}

				/// <summary>外部制御のpipeアドレス</summary>
				private string pipeAddress;
				[XmlIgnore]
				public string PipeAddress
				{
						get { return pipeAddress; }
						set { pipeAddress = value; }
				}

				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static ExternalControlSetting GetInstance(XElement element)
				{
						ExternalControlSetting instance = new ExternalControlSetting();
						instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
						return instance;
				}
				/// <summary>
				/// XMLの内容からオブジェクトにデータを設定する
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <param name="ns">名前空間</param>
				private void SetValuesFromXElement(XElement element, XNamespace ns)
				{
						// Missing ServiceURI or CrlSerialNumberOfEventReceiver attributes read as
						// null.
						ServiceURI = (string)element.Attribute(ns + "ServiceURI");
						CrlSerialNumberOfEventReceiver = (string)element.Attribute(ns + "CrlSerialNumberOfEventReceiver");

						// 有効はnullなら自動設定
						XAttribute attr = element.Attribute(ns + "IsEnabled");
						// Without an IsEnabled attribute, the flag comes from the URI: true only
						// when ServiceURI is present and non-empty. For example, ServiceURI="" or
						// no ServiceURI gives false, and any non-empty text gives true.
						this.IsEnabled = (attr != null) ? (bool)attr : (this.IsEnabled = (this.ServiceURI != null) && (this.ServiceURI != ""));

						// アラーム警告の抑制		（nullの場合は、falseを設定する）
						attr = element.Attribute(ns + "AutoSuppressAlarmMode");
						this.AutoSuppressAlarmMode = (attr != null) ? (bool)attr : false;

						// 外部制御メッセージ設定
						XElement setting = element.Element(ns + "ExternalControlMessageSetting");
						// A missing message setting child is replaced by the thirteen-code
						// GenDefault message setting. The property is therefore non-null after
						// loading, which GetElement relies on.
						this.ExternalControlMessageSetting = (setting != null) ? ExternalControlMessageSetting.GetInstance(setting) : ExternalControlMessageSetting.GenDefault();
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

						// Writes IsEnabled explicitly, so a saved element is not subject to the
						// URI-based derivation used when the attribute is absent.
						element.SetAttributeValue(ns + "IsEnabled", this.IsEnabled);
						element.SetAttributeValue(ns + "ServiceURI", this.ServiceURI);
						element.SetAttributeValue(ns + "CrlSerialNumberOfEventReceiver", this.CrlSerialNumberOfEventReceiver);
						element.SetAttributeValue(ns + "AutoSuppressAlarmMode", this.AutoSuppressAlarmMode);
						element.Add(this.ExternalControlMessageSetting.GetElement());

						return element;
				}
				#endregion

				/// <summary>
				/// 既定値(ICM用)でインスタンスを生成する
				/// </summary>
				/// <summary>The plain default (005 TargetEquipmentInfo falls back to it): the ICM one.</summary>
				public static ExternalControlSetting GenDefault()
				{
					// Delegates to the ICM variant, so both methods return equal settings.
					return GenDefaultICM();
				}

				/// <summary>
				/// Enabled, with empty (not null) URI and serial strings, no alarm suppression and
				/// the default thirteen-code message setting.
				/// </summary>
				public static ExternalControlSetting GenDefaultICM()
				{
						ExternalControlSetting instance = new ExternalControlSetting()
						{
								IsEnabled = true,

								ServiceURI = String.Empty,
								CrlSerialNumberOfEventReceiver = String.Empty,
								AutoSuppressAlarmMode = false,

								ExternalControlMessageSetting = ExternalControlMessageSetting.GenDefault()
						};

						return instance;
				}

				/// <summary>
				/// 既定値(SS2000用)でインスタンスを生成する
				/// </summary>
				public static ExternalControlSetting GenDefaultSS2000()
				{
						ExternalControlSetting instance = GenDefaultICM();
						// This is the only difference from the ICM default: external control
						// starts disabled. The field is set directly, with the same effect as the
						// property.
						instance.isEnabled = false;
						return instance;
				}

				/// <summary>
				/// 既定値(CQV用)でインスタンスを生成する
				/// </summary>
				public static ExternalControlSetting GenDefaultCQV()
				{
						// Differs from the ICM default by turning on alarm suppression and
						// swapping in the fifteen-code CQV message setting.
						ExternalControlSetting instance = GenDefaultICM();
						instance.AutoSuppressAlarmMode = true;
						instance.ExternalControlMessageSetting = ExternalControlMessageSetting.GenDefaultCQV();
						return instance;
				}
		}		//Class : ExternalControlSetting
}
