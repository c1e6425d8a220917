/*
 * Holds the analysis-screen settings and moves them between objects and an XML file. Load reads
 * the file through ICMSchemaUtil, then GetInstance builds a default instance and
 * SetValuesFromXElement overwrites it from the root element, passing child elements to
 * FileInformation, RegionViewCommonSetting and RegionViewSetting. Save stamps the last-update
 * fields and writes the tree from GetElement, which asks each child for its own element in a fixed
 * order. Reading and writing both use the namespace ICMSchemaUtil.NS, so an element in any other
 * namespace is not found.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// 解析画面設定ファイルのスキーマ定義
	/// </summary>
	[Serializable]
	public class AnalysisViewSetting
	{
		public const string Struct_Version = "1.0";
		public const string Current_Version = "1.0";

		public const string Element_Name = "AnalysisViewSetting";
		public const string RegionViewSettingList_Element_Name = "RegionViewSettingList";

		public const string File_Name = "AnalysisViewSetting.xml";

		/// <summary>
		/// 構造定義バージョン
		/// </summary>
		private string structVersion;

		/// <summary>
		/// ファイル情報
		/// </summary>
		private FileInformation fileInformation;

		/// <summary>
		///  領域表示共通設定情報
		/// </summary>
		private RegionViewCommonSetting commonSetting = new RegionViewCommonSetting();

		/// <summary>
		/// 抽出領域設定リスト
		/// </summary>
		private List<RegionViewSetting> regionViewSettingList = new List<RegionViewSetting>();

		/// <summary>
		/// 解析画面設定情報
		/// </summary>
		public AnalysisViewSetting()
		{
			// Every new instance carries Struct_Version. A load replaces it with the file's
			// attribute, or with null when that attribute is missing.
			this.StructVersion = Struct_Version;
		}

		/// <summary>
		///構造定義バージョン
		/// </summary>
		public string StructVersion
		{
			get { return this.structVersion; }
			set { this.structVersion = value; }
		}

		/// <summary>
		///ファイル情報
		/// </summary>
		public FileInformation FileInformation
		{
			get { return this.fileInformation; }
			set { this.fileInformation = value; }
		}

		/// <summary>
		///領域表示共通設定情報
		/// </summary>
		public RegionViewCommonSetting CommonSetting
		{
			get { return this.commonSetting; }
			set { this.commonSetting = value; }
		}

		/// <summary>
		/// 抽出領域設定リスト
		/// </summary>
		public List<RegionViewSetting> RegionViewSettingList
		{
			get { return this.regionViewSettingList; }
			set { this.regionViewSettingList = value; }
		}

		/// <summary>
		/// ファイルから解析画面設定情報を作成する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>解析画面設定情報</returns>
		public static AnalysisViewSetting Load(string path)
		{
			return GetInstance(ICMSchemaUtil.Load(path));
		}

		/// <summary>
		/// ファイルへ解析画面設定情報情報を保存する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		public void Save(string path)
		{
			// FileInformation must be set before Save, because a new instance leaves it null and
			// this line would then throw. Only the last-update fields change here, and the
			// creation fields keep whatever was loaded.
			FileInformation.LastUpdateTime = DateTimeOffset.Now;
			FileInformation.LastUpdateUser = Environment.UserName;

			ICMSchemaUtil.Save(path, GetElement(true));
		}

		/// <summary>
		/// XMLのXElement型にシリアライズされた解析画面設定から解析画面設定情報を取得する
		/// </summary>
		/// <param name="element">XMLのXElement型にシリアライズされた解析画面設定情報</param>
		/// <returns>解析画面設定情報</returns>
		public static AnalysisViewSetting GetInstance(XElement element)
		{
			AnalysisViewSetting output = new AnalysisViewSetting();

			output.SetValuesFromXElement(element, ICMSchemaUtil.NS);

			return output;
		}

		/// <summary>
		/// 解析画面設定情報のXMLのXElement型の入れ物を取得する
		/// </summary>
		/// <param name="writeFileInfo">ファイル情報を出力するかどうか</param>
		/// <returns>解析画面設定情報のXMLのXElement型の入れ物</returns>
		public XElement GetElement(bool writeFileInfo = true)
		{
			XNamespace ns = ICMSchemaUtil.NS;

			XElement element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

			// With false, the FileInformation child is left out. Reading such an element back
			// leaves FileInformation null, because SetValuesFromXElement skips a missing child.
			if (writeFileInfo)
			{
				element.Add(this.FileInformation.GetElement("FileInformation"));
			}

			element.Add(this.CommonSetting.GetElement());

			element.Add(this.GetElementRegionViewSettingList());

			return element;
		}

		/// <summary>
		/// XMLのXElement型から解析画面設定オブジェクトへの変換処理
		/// </summary>
		/// <param name="element">解析画面設定情報</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.StructVersion = (string)element.Attribute(ns + "StructVersion");

			XElement fileInfoElement = element.Element(ns + "FileInformation");

			if (fileInfoElement != null)
			{
				this.FileInformation = FileInformation.GetInstance(fileInfoElement);
			}

			XElement commonSettingElement = element.Element(ns + "RegionViewCommonSetting");

			// When this child is absent, the field-initialiser default stays in place, with
			// ShowText false and MaxShowTextCount 300.
			if (commonSettingElement != null)
			{
				this.CommonSetting = RegionViewCommonSetting.GetInstance(commonSettingElement);
			}

			//抽出領域設定リストを変換
			this.RegionViewSettingList = GetInstanceRegionViewSettingList(element.Element(ns + RegionViewSettingList_Element_Name));
		}

		/// <summary>
		/// 抽出領域設定リストのXElement型の入れ物を取得する
		/// </summary>
		/// <returns>抽出領域設定リストのXElement型の入れ物</returns>
		private XElement GetElementRegionViewSettingList()
		{
			XElement rootElement = new XElement(ICMSchemaUtil.NS + RegionViewSettingList_Element_Name);

			// Entries are written in list order and read back in document order, so order survives
			// a round trip. An empty list still writes an empty container element, which reads
			// back as an empty list.
			for (int index = 0; index < this.RegionViewSettingList.Count; index++)
			{
				rootElement.Add(this.RegionViewSettingList[index].GetElement());
			}

			return rootElement;
		}

		/// <summary>
		/// XMLのXElement型にシリアライズされた抽出領域設定リストから設定リストオブジェクトを取得する
		/// </summary>
		/// <param name="element">抽出領域設定リストオブジェクト</param>
		/// <returns>抽出領域設定リストオブジェクト</returns>
		private static List<RegionViewSetting> GetInstanceRegionViewSettingList(XElement element)
		{
			List<RegionViewSetting> list = new List<RegionViewSetting>();

			// Every child is parsed as a RegionViewSetting whatever its element name. The list
			// element itself must exist: if it is missing, element is null here and this call
			// throws.
			foreach (XElement item in element.Elements())
			{
				list.Add(RegionViewSetting.GetInstance(item));
			}

			return list;
		}
	}
}
