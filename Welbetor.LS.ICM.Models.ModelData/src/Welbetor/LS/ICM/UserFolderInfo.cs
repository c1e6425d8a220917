/*
 * Keeps a user's root folder path and a newest-first history of root paths, and saves both to one
 * XML element with the history as Value children. AddRootPathHistory and RemoveRootPathHistory
 * edit the history in place and raise ChangeRootPathHistory; replacing the whole list through the
 * RootPathHistory setter raises it too. GetDefaultExperimentFolder builds the default root path
 * from a drive prefix and the current user name, and GenDefault uses it with an empty history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models.ModelData.Schema
{
		/// <summary>
		/// ユーザーフォルダ情報
		/// </summary>
		[Serializable]
		public class UserFolderInfo
		{
				public const string Element_Name = "UserFolderInfo";	//タグ名

				public const string RootPathHistory_Element_Name = "RootPathHistory";
				public const string RootPathHistoryItem_Element_Name = "Value";

				/// <summary>ルートフォルダのパス</summary>
				private string rootPath;
				public string RootPath
				{
						get { return rootPath; }
						set { rootPath = value; }
				}

				/// <summary>ルートフォルダのパス履歴</summary>
				private List<string> rootPathHistory = new List<string>();
				public List<string> RootPathHistory
				{
						get { return rootPathHistory; }
						set
						{
								// Takes the new list as is. It is not trimmed to the twenty-entry
								// limit, which only AddRootPathHistory applies.
								rootPathHistory = value;
								// Fires on every assignment. The event starts with an empty
								// handler, so it can be invoked without a null check.
								ChangeRootPathHistory();
						}
				}

				/// <summary>ルートフォルダのパスの履歴の最大要素数</summary>
				private int maxHistoryCount = 20;


				/// <summary>
				/// 既定のExprimentフォルダを取得する
				/// </summary>
				/// <returns>Exprimentフォルダのフルパス</returns>
				public static string GetDefaultExperimentFolder()
				{
						return GetDefaultExperimentFolder(@"D:\");
				}

				/// <summary>
				/// 既定のExprimentフォルダを取得する
				/// </summary>
				/// <param name="prefixPath">フォルダのパス</param>
				/// <returns>パスを連結したExprimentフォルダのフルパス</returns>
				public static string GetDefaultExperimentFolder(string prefixPath)
				{
						// Example: with the prefix D:\ the result is D:\YRoot\ followed by the
						// current user name and \Experiment1.
						return System.IO.Path.Combine(prefixPath, "YRoot", Environment.UserName, "Experiment1");
				}

				/// <summary>
				/// ルートフォルダのパスに履歴を追加する
				/// </summary>
				/// <param name="path"></param>
				public void AddRootPathHistory(string path)
				{
						if (path == null || path == "") return;			// 空文字の場合は履歴に保存しない

						// A path already present stays where it is and is not moved to the front.
						// Matching is case-sensitive, so paths that differ only in letter case are
						// kept as separate entries.
						if (!RootPathHistory.Contains(path))
						{
								// New paths go to index 0, so the list runs from newest to oldest.
								// The trim below drops the oldest entries beyond twenty. The event
								// fires even when the path was already present and nothing
								// changed.
								RootPathHistory.Insert(0, path);
						}
						// 履歴が最大件数を超えた場合
						while (RootPathHistory.Count > maxHistoryCount)
						{
								// 末尾の要素を削除する
								RootPathHistory.RemoveAt(RootPathHistory.Count - 1);
						}
						// パス履歴変更イベント
						ChangeRootPathHistory();
				}

				/// <summary>
				/// ルートフォルダのパスの履歴を削除する
				/// </summary>
				/// <param name="path"></param>
				public void RemoveRootPathHistory(string path)
				{
						if (path == null || path == "") return;			// 空文字の場合は何もしない

						if (RootPathHistory.Contains(path))
						{
								// Remove deletes only the first occurrence. The event fires only
								// when a path was actually present.
								RootPathHistory.Remove(path);
								// パス履歴変更イベント
								ChangeRootPathHistory();
						}
				}


				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static UserFolderInfo GetInstance(XElement element)
				{
						UserFolderInfo instance = new UserFolderInfo();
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
						RootPath = (string)element.Attribute(ns + "RootPath");
						// Assigning through the property raises the change event once; a missing
						// RootPathHistory element yields an empty history.
						RootPathHistory = GetInstancePathHistory(element.Element(ns + RootPathHistory_Element_Name));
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

						element.SetAttributeValue(ns + "RootPath", this.RootPath);
						element.Add(GetElementPathHistory(ns));

						return element;
				}
				/// <summary>
				/// 履歴に格納しているデータを返す
				/// </summary>
				/// <param name="ns">キーに設定する値</param>
				/// <returns>XML化したデータ</returns>
				private XElement GetElementPathHistory(XNamespace ns)
				{
						XElement element = new XElement(ns + RootPathHistory_Element_Name);
						for (int i = 0; i < RootPathHistory.Count; i++)
						{
								// Writes entries in list order, newest first, so a reload keeps
								// the order.
								element.Add(new XElement(ns + RootPathHistoryItem_Element_Name, RootPathHistory[i]));
						}

						return element;
				}
				/// <summary>
				/// XMLの内容からパス履歴を生成して返す
				/// </summary>
				/// <param name="element">XNMLの要素</param>
				private static List<string> GetInstancePathHistory(System.Xml.Linq.XElement element)
				{
						List<string> list = new List<string>();
						// A missing history element gives an empty list. Otherwise each child's
						// text is taken, whatever the element name.
						if (element == null) return list;
						IEnumerable<XElement> elements = element.Elements();
						foreach (XElement v in elements)
						{
								list.Add((string)v);
						}
						return list;
				}
				#endregion



				/// <summary>
				/// 既定値でインスタンスを生成する
				/// </summary>
				public static UserFolderInfo GenDefault()
				{
						// Sets only RootPath; RootPathHistory keeps the empty list from its field
						// initializer, and the event is not raised.
						return new UserFolderInfo()
						{
								RootPath = GetDefaultExperimentFolder(),
						};
				}



				/// <summary>ルートフォルダのパス履歴変更イベント</summary>
				public event Action ChangeRootPathHistory = () => { };
		}
}
