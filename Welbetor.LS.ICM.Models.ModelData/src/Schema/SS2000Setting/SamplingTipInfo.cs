/*
 * Describes one sampling tip by an MS code, a sub code, a tip type and a wick flag, and converts
 * it to and from an XML element in the ICMSchemaUtil.NS namespace. GetInstance reads the same four
 * attributes that GetElement writes. Inner and outer diameters are not stored: each read looks
 * them up in Tip_Diameter_Dic by the current tip type, and ParamCaption and ToString format them.
 * The GenDefault_ factories pair each FT or MT code with one of four tip types. Equality and
 * hashing use only Code and SubCode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Welbetor.LS.ICM.Util;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema.SS2000Setting
{
		/// <summary>
		/// 採取チップ情報
		/// </summary>
		[Serializable]
		public class SamplingTipInfo : IEquatable<SamplingTipInfo>
		{
				/// <summary>Element_Name</summary>
				public const string Element_Name = "SamplingTipInfo";

				#region 「MSCode数値群」
				/// <summary>
				/// FT01 to FT04 and MT01 to MT04 use tip types Type01 to Type04 in the same order.
				/// The GenDefault_ factories give the FT codes a wick and the MT codes none.
				/// </summary>
				public const string MSCODE_FT01 = "FT01";
				public const string MSCODE_FT02 = "FT02";
				public const string MSCODE_FT03 = "FT03";
				public const string MSCODE_FT04 = "FT04";
				public const string MSCODE_MT01 = "MT01";
				public const string MSCODE_MT02 = "MT02";
				public const string MSCODE_MT03 = "MT03";
				public const string MSCODE_MT04 = "MT04";
				#endregion

				/// <summary>Code</summary>
				private string code;
				/// <summary>Code</summary>
				public string Code
				{
						get { return code; }
						set { code = value; }
				}

				/// <summary>SubCode</summary>
				private string subCode = "00";
				/// <summary>SubCode</summary>
				public string SubCode
				{
						// Starts as "00", which every GenDefault_ factory keeps. Loading from XML
						// overwrites it, with null when the SubCode attribute is absent.
						get { return subCode; }
						set { subCode = value; }
				}

				/// <summary>チップタイプ</summary>
				private SamplingTipType samplingTipType;
				/// <summary>チップタイプ</summary>
				public SamplingTipType SamplingTipType
				{
						get { return samplingTipType; }
						set { samplingTipType = value; }
				}

				/// <summary>ウィックの有無</summary>
				private bool hasWick;
				/// <summary>ウィックの有無</summary>
				public bool HasWick
				{
						get { return hasWick; }
						set { hasWick = value; }
				}

				/// <summary>ID(μm)</summary>
				public decimal InnerDiameter { get { return Tip_Diameter_Dic[this.SamplingTipType].Item1; } }
				/// <summary>OD(μm)</summary>
				public decimal OuterDiameter { get { return Tip_Diameter_Dic[this.SamplingTipType].Item2; } }
				/// <summary>JST通信でチップ情報を送信する時の内容を作成する</summary>
				public string ParamCaption { get { return "ID/OD = " + InnerDiameter.ToString().PadLeft(2) + " / " + OuterDiameter.ToString().PadLeft(2) + " [μm]"; } }
				/// <summary>ToString override</summary>
				/// <returns></returns>
				public override string ToString()
				{
						// Example: an FT02 default has Type02, which maps to 5 and 8 in
						// Tip_Diameter_Dic. PadLeft(2) widens each single digit, so the result is
						// "FT02 : ID/OD =  5 /  8 [μm]". A tip type with no entry in
						// Tip_Diameter_Dic makes the diameter lookups behind ParamCaption throw
						// KeyNotFoundException.
						return code + " : " + ParamCaption;
				}

				#region 「取得・復元」

				/// <summary>
				/// XMLの内容からオブジェクトを生成して返す
				/// </summary>
				/// <param name="element">XMLの要素</param>
				/// <returns>生成されたオブジェクト</returns>
				public static SamplingTipInfo GetInstance(XElement element)
				{
						SamplingTipInfo instance = new SamplingTipInfo();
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
						// An absent Code or SubCode attribute casts to null. SubCode then loses
						// its "00" default.
						Code = (string)element.Attribute(ns + "Code");
						SubCode = (string)element.Attribute(ns + "SubCode");
						// SamplingTipType and HasWick are required: a missing attribute makes
						// Enum.Parse or the bool cast throw. Enum.Parse takes the enum name that
						// GetElement writes, for example "Type03".
						SamplingTipType = (SamplingTipType)Enum.Parse(typeof(SamplingTipType), (string)element.Attribute(ns + "SamplingTipType"));
						HasWick = (bool)element.Attribute(ns + "HasWick");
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

						// SetAttributeValue adds no attribute for a null value. A null Code or
						// SubCode is therefore left out of the output and reads back as null.
						element.SetAttributeValue(ns + "Code", this.Code);
						element.SetAttributeValue(ns + "SubCode", this.SubCode);
						// The tip type is written by its enum name and HasWick as "true" or
						// "false". Both forms are what SetValuesFromXElement parses back.
						element.SetAttributeValue(ns + "SamplingTipType", this.SamplingTipType);
						element.SetAttributeValue(ns + "HasWick", this.HasWick);

						return element;
				}
				#endregion

				#region 「既定情報生成」

				/// <summary>
				/// FT01の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_FT01()
				{
						return GenDefault(MSCODE_FT01, SamplingTipType.Type01, true);
				}

				/// <summary>
				/// FT02の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_FT02()
				{
						return GenDefault(MSCODE_FT02, SamplingTipType.Type02, true);
				}

				/// <summary>
				/// FT03の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_FT03()
				{
						return GenDefault(MSCODE_FT03, SamplingTipType.Type03, true);
				}

				/// <summary>
				/// FT04の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_FT04()
				{
						return GenDefault(MSCODE_FT04, SamplingTipType.Type04, true);
				}

				/// <summary>
				/// MT01の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_MT01()
				{
						return GenDefault(MSCODE_MT01, SamplingTipType.Type01, false);
				}

				/// <summary>
				/// MT02の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_MT02()
				{
						return GenDefault(MSCODE_MT02, SamplingTipType.Type02, false);
				}

				/// <summary>
				/// MT03の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_MT03()
				{
						return GenDefault(MSCODE_MT03, SamplingTipType.Type03, false);
				}

				/// <summary>
				/// MT04の既定情報を生成する
				/// </summary>
				/// <returns></returns>
				public static SamplingTipInfo GenDefault_MT04()
				{
						return GenDefault(MSCODE_MT04, SamplingTipType.Type04, false);
				}

				/// <summary>
				/// 既定情報を生成する
				/// </summary>
				/// <param name="code"></param>
				/// <param name="type"></param>
				/// <param name="hasWick"></param>
				/// <returns></returns>
				private static SamplingTipInfo GenDefault(string code, SamplingTipType type, bool hasWick)
				{
						// Sets only Code, type and wick. SubCode keeps "00", so GetTipInfo finds
						// every default tip as its code with sub code "00".
						return new SamplingTipInfo()
						{
								Code = code,
								SamplingTipType = type,
								HasWick = hasWick
						};
				}
				#endregion

				/// <summary>ハッシュ</summary>
				/// <returns></returns>
				public override int GetHashCode()
				{
						// Hashes the same two fields that Equals compares, so equal items always
						// produce equal hashes.
						return Code.GetHashCode() ^ SubCode.GetHashCode();
				}

				/// <summary>等価判定</summary>
				/// <param name="obj"></param>
				/// <returns></returns>
				public override bool Equals(object obj)
				{
						return (obj is SamplingTipInfo) && Equals((SamplingTipInfo)obj);
				}

				/// <summary>等価判定</summary>
				/// <param name="other"></param>
				/// <returns></returns>
				public bool Equals(SamplingTipInfo other)
				{
						// Tip type and wick are ignored. Two entries with the same Code and
						// SubCode count as the same tip in List.Contains, in dictionary keys and
						// in any other equality check, even if their diameters differ.
						return (this.Code == other.Code) && (this.SubCode == other.SubCode);
				}

				#region 「チップID/OD定義」(System.Collections.ObjectModel.ReadOnlyDictionaryを使用)
				/// <summary>チップID/ODの辞書</summary>
				public static readonly ReadOnlyDictionary<SamplingTipType, Tuple<decimal, decimal>> Tip_Diameter_Dic
						= new ReadOnlyDictionary<SamplingTipType, Tuple<decimal, decimal>>(
								new Dictionary<SamplingTipType, Tuple<decimal, decimal>>()
								{
										// {SamplingTipType, Tuple< ID, OD > } [μm]
										{ SamplingTipType.Type01, new Tuple<decimal, decimal>(3M, 5M) },
										{ SamplingTipType.Type02, new Tuple<decimal, decimal>(5M, 8M) },
										{ SamplingTipType.Type03, new Tuple<decimal, decimal>(8M, 13M) },
										{ SamplingTipType.Type04, new Tuple<decimal, decimal>(10M, 18M) },
								});
				#endregion

				#region 「チップタイプ値とキャプション定義」(System.Collections.ObjectModel.ReadOnlyDictionaryを使用)

				/// <summary>JST通信でチップ情報を送信する時のタイプ辞書</summary> //AUTOVAL仕様Ver4.0 p.99
				public static readonly ReadOnlyDictionary<SamplingTipType, string> JST_Tip_Type_Dic
						= new ReadOnlyDictionary<SamplingTipType, string>(
								new Dictionary<SamplingTipType, string>()
								{
										{ SamplingTipType.Type01, "CT-1: i/o = 3/5" },
										{ SamplingTipType.Type02, "CT-2: i/o = 5/8" },
										{ SamplingTipType.Type03, "CT-8: i/o = 8/12" },
										{ SamplingTipType.Type04, "CT-10: i/o = 10/15" },
								});
				#endregion
		}		// Class : 採取チップ情報
}
