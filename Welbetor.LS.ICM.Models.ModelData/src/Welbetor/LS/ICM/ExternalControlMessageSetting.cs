/*
 * Holds two settings for external-control messages: a list of window alarm type strings and a
 * dictionary of ExplicitCode entries keyed by their Code. Both are saved as one XML element with a
 * child list element for each. GetInstance fills both collections from XML and falls back to an
 * empty collection when a child element is missing. GetElement writes both back through private
 * helpers and hands each dialog code to ExplicitCode. GetElement needs both collections to be
 * non-null, and the loader and both factories set them. GenDefault presets thirteen dialog codes,
 * and GenDefaultCQV adds two more and rebuilds the dictionary in code order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models.ModelData.Schema.Robot
{
		/// <summary>
		/// 外部制御メッセージ設定
		/// </summary>
		[Serializable]
		public class ExternalControlMessageSetting
		{
				/// <summary>タグ名</summary>
				public const string Element_Name = "ExternalControlMessageSetting";
				/// <summary>抑止対象ウィンドウアラームの種別リスト要素</summary>
				public const string Suppress_Window_Alarm_Type_List_Element_Name = "SuppressWindowAlarmTypeList";
				/// <summary>抑止対象ウィンドウアラームの種別リストのアイテム要素</summary>
				public const string Suppress_Window_Alarm_Type_List_Item_Element_Name = "Value";
				/// <summary>明示的ダイアログコードリスト要素</summary>
				public const string Explicit_Code_List_Element_Name = "ExplicitCodeList";


				/// <summary>抑止対象ウィンドウアラームの種別リスト</summary>
				private List<string> suppressWindowAlarmTypeList;
				public List<string> SuppressWindowAlarmTypeList
				{
						get { return suppressWindowAlarmTypeList; }
						set { suppressWindowAlarmTypeList = value; }
				}

				/// <summary>外部制御時に処理を継続するかどうかの辞書</summary>
				private Dictionary<int, ExplicitCode> explicitCodeDic;
				public Dictionary<int, ExplicitCode> ExplicitCodeDic
				{
						get { return explicitCodeDic; }
						set { explicitCodeDic = value; }
				}

				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static ExternalControlMessageSetting GetInstance(XElement element)
				{
						ExternalControlMessageSetting instance = new ExternalControlMessageSetting();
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
						XElement id = element.Element(ns + Suppress_Window_Alarm_Type_List_Element_Name);
						// A missing list element gives an empty list rather than null, so the save
						// helpers can enumerate it without a check. The next step does the same
						// for the dialog codes.
						SuppressWindowAlarmTypeList = (id != null) ? GetSuppressWindowAlarmTypeList(id) : new List<string>();

						XElement ecdl = element.Element(ns + Explicit_Code_List_Element_Name);
						ExplicitCodeDic = (ecdl != null) ? GetExplicitCodeDic(ecdl, ns) : new Dictionary<int, ExplicitCode>();
				}
				#region 「SuppressWindowAlarmTypeList」

				/// <summary>
				/// 抑止対象ウィンドウアラームの種別リストを返す
				/// </summary>
				/// <returns></returns>
				private System.Xml.Linq.XElement GetElementSuppressWindowAlarmTypeList()
				{
						// Uses ICMSchemaUtil.NS directly; this is the same namespace that
						// GetElement passes to the dialog code helper. Each string becomes a Value
						// child with that text, in list order.
						XElement element = new XElement(ICMSchemaUtil.NS + Suppress_Window_Alarm_Type_List_Element_Name);
						for (int i = 0; i < SuppressWindowAlarmTypeList.Count; i++)
						{
								element.Add(new XElement(ICMSchemaUtil.NS + Suppress_Window_Alarm_Type_List_Item_Element_Name, SuppressWindowAlarmTypeList[i]));
						}
						return element;
				}
				/// <summary>
				/// 抑止対象ウィンドウアラームの種別リストを取得して返す
				/// </summary>
				/// <param name="element"></param>
				/// <returns></returns>
				private static List<string> GetSuppressWindowAlarmTypeList(XElement element)
				{
						List<string> list = new List<string>();
						// Reads every child element, whatever its name, and takes its text as an
						// entry. The save side writes Value children, but other names are accepted
						// too.
						foreach (XElement v in element.Elements())
						{
								list.Add(v.Value);
						}
						return list;
				}
				#endregion
				#region 「ExplicitCodeDic」

				/// <summary>
				/// 明示的ダイアログコード辞書を返す
				/// </summary>
				/// <returns></returns>
				private XElement GetElementExplicitCodeDic(XNamespace ns)
				{
						XElement element = new XElement(ns + Explicit_Code_List_Element_Name);
						// Writes only the values; the keys themselves are not stored. On reload
						// each entry is keyed by its own Code attribute, so a key that differed
						// from its entry's Code comes back under the entry's Code.
						foreach (var v in ExplicitCodeDic)
						{
								element.Add(v.Value.GetElement());
						}
						return element;
				}
				/// <summary>
				/// 明示的ダイアログコード辞書を取得して返す
				/// </summary>
				/// <param name="element"></param>
				/// <returns></returns>
				private static Dictionary<int, ExplicitCode> GetExplicitCodeDic(XElement element, XNamespace ns)
				{
						Dictionary<int, ExplicitCode> dic = new Dictionary<int, ExplicitCode>();
						// Parses each child as an ExplicitCode, whatever its name, and keys it by
						// its Code. Two children with the same Code make Dictionary.Add throw
						// ArgumentException, and the whole load fails.
						foreach (XElement v in element.Elements())
						{
								ExplicitCode explicitCode = ExplicitCode.GetInstance(v);
								dic.Add(explicitCode.Code, explicitCode);
						}
						return dic;
				}
				#endregion
				#endregion

				#region 「保存」

				/// <summary>
				/// Xmlファイルとして保存するときの要素を返す
				/// </summary>
				/// <returns></returns>
				public XElement GetElement()
				{
						XNamespace ns = ICMSchemaUtil.NS;
						XElement element = new XElement(ns + Element_Name);


						// Both list elements are written even when their collections are empty, so
						// the saved element always has the same two children. Empty ones reload as
						// empty collections.
						element.Add(GetElementSuppressWindowAlarmTypeList());
						element.Add(GetElementExplicitCodeDic(ns));

						return element;
				}

				#endregion

				/// <summary>
				/// 既定値でインスタンスを生成する
				/// </summary>
				public static ExternalControlMessageSetting GenDefault()
				{
						// Presets thirteen codes, all with IsShowMessage false. Most have Action
						// "Close"; 1205 has "Cancel", 2004 has "OK" and 30108 has "Retry". Each
						// key equals its entry's Code, which matches what GetExplicitCodeDic
						// produces on load. The alarm type list starts empty.
						return new ExternalControlMessageSetting()
						{
								SuppressWindowAlarmTypeList = new List<string>(),
								ExplicitCodeDic = new Dictionary<int, ExplicitCode>()
                {
                    {
                        1002, new ExplicitCode(){
                                                                Code = 1002,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1003, new ExplicitCode(){
                                                                Code = 1003,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1005, new ExplicitCode(){
                                                                Code = 1005,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1104, new ExplicitCode(){
                                                                Code = 1104,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1105, new ExplicitCode(){
                                                                Code = 1105,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1106, new ExplicitCode(){
                                                                Code = 1106,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1107, new ExplicitCode(){
                                                                Code = 1107,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        1205, new ExplicitCode(){
                                                                Code = 1205,
                                                                IsShowMessage = false,
                                                                Action = "Cancel"
                                                        }
                    },
                    {
                        2004, new ExplicitCode(){
                                                                Code = 2004,
                                                                IsShowMessage = false,
                                                                Action = "OK"
                                                        }
                    },
                    {
                        30108, new ExplicitCode(){
                                                                Code = 30108,
                                                                IsShowMessage = false,
                                                                Action = "Retry"
                                                        }
                    },
                    {
                        30201, new ExplicitCode(){
                                                                Code = 30201,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        30202, new ExplicitCode(){
                                                                Code = 30202,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    },
                    {
                        30302, new ExplicitCode(){
                                                                Code = 30302,
                                                                IsShowMessage = false,
                                                                Action = "Close"
                                                        }
                    }
                }
        };
		}

		/// <summary>
		/// 既定値(CQV用)でインスタンスを生成する
		/// </summary>
		public static ExternalControlMessageSetting GenDefaultCQV()
		{
				// Starts from the thirteen GenDefault codes and adds 1500 and 1501 through a list,
				// giving fifteen entries. The two new codes are not among the preset ones, so
				// nothing collides.
				ExternalControlMessageSetting setting = GenDefault();
				List<ExplicitCode> list = setting.ExplicitCodeDic.Values.ToList();
				list.Add(new ExplicitCode() { Code = 1500, IsShowMessage = false, Action = "Close" });
				list.Add(new ExplicitCode() { Code = 1501, IsShowMessage = false, Action = "Close" });

				// Clears the dictionary and refills it from the list sorted by Code, so entries
				// are inserted in ascending order. For example, 1205 is followed by 1500, 1501 and
				// 2004, instead of the new codes coming after 30302.
				setting.ExplicitCodeDic.Clear();
				foreach (ExplicitCode code in list.OrderBy(code => code.Code))
				{
						setting.ExplicitCodeDic.Add(code.Code, code);
				}
				return setting;
		}
}
}
