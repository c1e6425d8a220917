/*
 * Records the list of saved result images in an XML file, together with a structure version and
 * file metadata. Load reads the file, and GetInstance fills a new object from its FileInformation
 * and SaveImageFileInfo children. Save stamps the metadata and writes the tree built by
 * GetElement. GetElement and Save both call into FileInformation without a null check, so it must
 * be set before either is used.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// 解析結果画像出力ファイルのスキーマ定義
	/// </summary>
	[Serializable]
	public class OutputImageInfo
	{
		public const string Struct_Version = "1.0";
		public const string Current_Version = "1.0";
		public const string Element_Name = "OutputImageInfo";
		public const string File_Name = "OutputImageInfo.xml";

		/// <summary>
		/// 構造定義バージョン
		/// </summary>
		private string structVersion;

		/// <summary>
		/// ファイル情報
		/// </summary>
		private FileInformation fileInformation;

		/// <summary>
		/// 結果画像ファイル一覧情報
		/// </summary>
		private SaveImageFileInfo imageFileInfo = new SaveImageFileInfo();

		/// <summary>
		/// 結果画像ファイル一覧情報
		/// </summary>
		public OutputImageInfo()
		{
			// New instances carry Struct_Version. Loading replaces it with the file's attribute,
			// or with null when that attribute is missing.
			this.StructVersion = Struct_Version;
		}

		/// <summary>
		/// 構造定義バージョン
		/// </summary>
		public string StructVersion
		{
			get { return this.structVersion; }
			set { this.structVersion = value; }
		}

		/// <summary>
		/// ファイル情報
		/// </summary>
		public FileInformation FileInformation
		{
			get { return this.fileInformation; }
			set { this.fileInformation = value; }
		}

		/// <summary>
		///  結果画像ファイル一覧情報
		/// </summary>
		public SaveImageFileInfo ImageFileInfo
		{
			get { return this.imageFileInfo; }
			set { this.imageFileInfo = value; }
		}

		/// <summary>
		/// ファイルから結果画像ファイル情報を作成する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>結果画像ファイル情報</returns>
		public static OutputImageInfo Load(string path)
		{
			return GetInstance(ICMSchemaUtil.Load(path));
		}

		/// <summary>
		///  ファイルへ結果画像ファイル情報を保存する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		public void Save(string path)
		{
			// Creation fields are stamped only when no file exists at path yet. Overwriting an
			// existing file keeps whatever creation data FileInformation already holds in memory.
			if (!File.Exists(path))
			{
				FileInformation.CreateTime = DateTimeOffset.Now;
				FileInformation.CreateUser = Environment.UserName;
			}

			// Last-update fields are stamped on every save, whether the file is new or not.
			FileInformation.LastUpdateTime = DateTimeOffset.Now;
			FileInformation.LastUpdateUser = Environment.UserName;

			ICMSchemaUtil.Save(path, GetElement());
		}

		/// <summary>
		/// XMLのXElement型にシリアライズされた結果画像ファイル情報から結果画像ファイル情報を取得する
		/// </summary>
		/// <param name="element">XMLのXElement型にシリアライズされた結果画像ファイル情報</param>
		/// <returns>結果画像ファイル情報を</returns>
		public static OutputImageInfo GetInstance(XElement element)
		{
			OutputImageInfo output = new OutputImageInfo();

			output.SetValuesFromXElement(element, ICMSchemaUtil.NS);

			return output;
		}

		/// <summary>
		/// 結果画像ファイル情報のXMLのXElement型の入れ物を取得する
		/// </summary>
		/// <returns>結果画像ファイル情報のXMLのXElement型の入れ物</returns>
		public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;

			XElement element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

			// FileInformation is always written here, so a null FileInformation makes this call
			// throw.
			element.Add(this.FileInformation.GetElement("FileInformation"));

			element.Add(this.ImageFileInfo.GetElement());

			return element;
		}

		/// <summary>
		/// XMLのXElement型から結果画像ファイル情報オブジェクトへの変換処理
		/// </summary>
		/// <param name="element">メタデータ</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.StructVersion = (string)element.Attribute(ns + "StructVersion");

			// Both children are looked up by name in ICMSchemaUtil.NS and passed on as found, so a
			// missing child reaches GetInstance as null.
			this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

			this.ImageFileInfo = SaveImageFileInfo.GetInstance(element.Element(ns + "SaveImageFileInfo"));
		}
	}
}
