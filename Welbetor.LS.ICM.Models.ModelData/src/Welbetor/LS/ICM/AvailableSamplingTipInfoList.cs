/*
 * Holds the sampling tips a setting offers, together with a manual-mode flag and a jig ID. These
 * are stored as one XML element: the flag and ID are attributes and each tip is a SamplingTipInfo
 * child. GetInstance reads what GetElement writes and hands each child to SamplingTipInfo.
 * GetTipInfo looks an entry up by code and sub code. GenDefault fills the list with the eight
 * default FT and MT tips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models.ModelData.Schema.SS2000Setting {
		/// <summary>
		/// Available採取チップ情報のリスト
		/// </summary>
		[Serializable]
		public class AvailableSamplingTipInfoList : List<SamplingTipInfo> {
				/// <summary>タグ名</summary>
				public const string Element_Name = "AvailableSamplingTipInfoList";

				/// <summary>手動モード</summary>
				private bool isManualMode;
				/// <summary>手動モード</summary>
				public bool IsManualMode
				{
						get { return isManualMode; }
						set { isManualMode = value; }
				}

				/// <summary>JigID</summary>
				private string jigID = "FT99-00-999999";
				/// <summary>JigID</summary>
				public string JigID
				{
						get { return jigID; }
						set { jigID = value; }
				}

				/// <summary>
				/// MSCode， SubCodeを元に採取チップ情報を取得する
				/// </summary>
				/// <param name="code">MSCode</param>
				/// <param name="subCode">SubCode</param>
				/// <returns>採取チップ情報</returns>
				public SamplingTipInfo GetTipInfo(string code, string subCode) {
						// Matches Code and SubCode by ordinal string equality. If several entries
						// match, the first in list order wins. No match throws a plain Exception
						// whose message joins the two values, for example "FT02-00".
						var matchInfo = this.Where(item => (item.Code == code) && (item.SubCode == subCode));
						if(matchInfo.Count() == 0) {
								throw new Exception(@"No tip information matching " + code + "-" + subCode + " found.");
						}
						return matchInfo.First();
				}

				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static AvailableSamplingTipInfoList GetInstance(XElement element) {
						AvailableSamplingTipInfoList instance = new AvailableSamplingTipInfoList();
						instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
						return instance;
				}

				/// <summary>
				/// XMLの内容からオブジェクトにデータを設定する
				/// </summary>
				/// <param name="element">XNMLの要素</param>
				/// <param name="ns">名前空間</param>
				private void SetValuesFromXElement(XElement element, XNamespace ns) {
						// IsManualMode is required: a missing attribute makes the bool cast throw.
						// A missing JigID attribute sets JigID to null, replacing the initial ID.
						IsManualMode = (bool)element.Attribute(ns + "IsManualMode");
						JigID = (string)element.Attribute(ns + "JigID");

						// Reads only children named SamplingTipInfo in the schema namespace and
						// appends them in document order. That order decides which duplicate
						// GetTipInfo returns.
						foreach(XElement v in element.Elements(ns + "SamplingTipInfo")) {
								SamplingTipInfo tempInfo = SamplingTipInfo.GetInstance(v);
								this.Add(tempInfo);
						}
				}
				#endregion

				#region 「保存」

				/// <summary>
				/// Xmlファイルとして保存するときの要素を返す
				/// </summary>
				/// <returns>XElement</returns>
				public XElement GetElement() {
						XNamespace ns = ICMSchemaUtil.NS;
						XElement element = new XElement(ns + Element_Name);

						element.SetAttributeValue(ns + "IsManualMode", this.IsManualMode);
						element.SetAttributeValue(ns + "JigID", this.JigID);
						foreach(SamplingTipInfo item in this) {
								element.Add(item.GetElement());
						}

						return element;
				}
				#endregion


				/// <summary>
				/// 既定値でインスタンスを生成する
				/// </summary>
				public static AvailableSamplingTipInfoList GenDefault() {
						// Every entry has SubCode "00". For example, GetTipInfo("MT03", "00")
						// returns the seventh of the eight entries.
						return new AvailableSamplingTipInfoList {
								SamplingTipInfo.GenDefault_FT01(),
								SamplingTipInfo.GenDefault_FT02(),
								SamplingTipInfo.GenDefault_FT03(),
								SamplingTipInfo.GenDefault_FT04(),
								SamplingTipInfo.GenDefault_MT01(),
								SamplingTipInfo.GenDefault_MT02(),
								SamplingTipInfo.GenDefault_MT03(),
								SamplingTipInfo.GenDefault_MT04(),
						};
				}
		}
}
