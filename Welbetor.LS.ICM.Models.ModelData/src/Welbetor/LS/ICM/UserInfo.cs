/*
 * Holds an experimenter ID and name and converts them to and from an XML element with two
 * attributes in the ICMSchemaUtil.NS namespace. GetInstance reads the attributes that GetElement
 * writes, and GenDefault supplies a fixed ID and the current operating system user name.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models.ModelData.Schema {
		/// <summary>
		/// ユーザー情報
		/// </summary>
		[Serializable]
		public class UserInfo {
				public const string Element_Name = "UserInfo";	//タグ名

				/// <summary>ショット登録者ID</summary>
				private string experimenterID;
				public string ExperimenterID
				{
						get { return experimenterID; }
						set { experimenterID = value; }
				}
				/// <summary>ショット登録者名</summary>
				private string experimenterName;
				public string ExperimenterName
				{
						get { return experimenterName; }
						set { experimenterName = value; }
				}


				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static UserInfo GetInstance(XElement element)
				{
						UserInfo instance = new UserInfo();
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
						// Missing attributes read as null. GetElement then leaves those attributes
						// out, so an absent value round-trips as absent.
						ExperimenterID = (string)element.Attribute(ns + "ExperimenterID");
						ExperimenterName = (string)element.Attribute(ns + "ExperimenterName");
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

						element.SetAttributeValue(ns + "ExperimenterID", this.ExperimenterID);
						element.SetAttributeValue(ns + "ExperimenterName", this.ExperimenterName);

						return element;
				}

				#endregion


				/// <summary>
				/// 既定値でインスタンスを生成する
				/// </summary>
				public static UserInfo GenDefault()
				{
						// The ID is a fixed string, while the name comes from Environment.UserName
						// and so depends on who is logged in when the default is created.
						return new UserInfo()
						{
								ExperimenterID = "Experimenter:0",
								ExperimenterName = System.Environment.UserName,
						};
				}
		}		//Class : UserInfo
}
