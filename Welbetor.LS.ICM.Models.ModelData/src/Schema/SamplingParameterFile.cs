/*
 * Wraps a SamplingParameter with a structure version and file metadata and stores the pair as one
 * XML file. GenDefault builds a ready-to-save instance, and Load reads the file and lets
 * GetInstance fill a new object from its FileInformation and SamplingParameter children. Save
 * stamps the creation fields for a new file and the last-update fields every time, then writes the
 * tree from GetElement. A bare constructor leaves FileInformation and SamplingParameter null, and
 * Save and GetElement call into both, so both must be set first.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// サンプリングパラメータのファイル情報定義
	/// </summary>
	[Serializable]
	public class SamplingParameterFile
	{
		public const string Element_Name = "SamplingParameterFile";
		public const string File_Extension = ".xml";
		public const string Default_File_Name_Suffix = "_SamplingParameter";

		private const string Struct_Version = "1.0";
		public const string Current_Version = "1.0";

		/// <summary>
		/// 構造定義バージョン
		/// </summary>
		private string structVersion = "1.0";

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
		private FileInformation fileInformation;

		/// <summary>
		/// ファイル情報
		/// </summary>
		public FileInformation FileInformation
		{
			get { return fileInformation; }
			set { fileInformation = value; }
		}

		/// <summary>
		/// パラメータ情報
		/// </summary>
		private SamplingParameter samplingParameter;

		/// <summary>
		/// パラメータ情報
		/// </summary>
		public SamplingParameter SamplingParameter
		{
			get { return this.samplingParameter; }
			set { this.samplingParameter = value; }
		}

		/// <summary>
		/// ファイルからサンプリングパラメータファイル情報を作成する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>サンプリングパラメータファイル情報</returns>
		public static SamplingParameterFile Load(string path)
		{
			return GetInstance(ICMSchemaUtil.Load(path));
		}

		/// <summary>
		/// ファイルへサンプリングパラメータファイル情報を保存する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		public void Save(string path)
		{
			// Creation fields are stamped only when path does not exist yet, so re-saving keeps
			// the creation data held in memory.
			if (!File.Exists(path))
			{
				FileInformation.CreateTime = DateTimeOffset.Now;
				FileInformation.CreateUser = Environment.UserName;
			}

			// Last-update fields change on every save.
			FileInformation.LastUpdateTime = DateTimeOffset.Now;
			FileInformation.LastUpdateUser = Environment.UserName;

			ICMSchemaUtil.Save(path, GetElement());
		}

		/// <summary>
		/// XMLのXElement型にシリアライズされたサンプリングパラメータファイルからファイル情報を取得する
		/// </summary>
		/// <param name="element">XMLのXElement型にシリアライズされたサンプリングパラメータファイル</param>
		/// <returns>サンプリングパラメータファイル情報</returns>
		public static SamplingParameterFile GetInstance(XElement element)
		{
			SamplingParameterFile obj = new SamplingParameterFile();

			obj.SetValuesFromXElement(element, ICMSchemaUtil.NS);

			return obj;
		}

		/// <summary>
		/// サンプリングパラメータファイル情報のXMLのXElement型の入れ物を取得する
		/// </summary>
		/// <returns>サンプリングパラメータファイル情報のXMLのXElement型の入れ物</returns>
		public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;

			XElement element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

			element.Add(this.FileInformation.GetElement("FileInformation"));

			// A null SamplingParameter makes this call throw, so an instance built with the bare
			// constructor needs one assigned before saving.
			element.Add(this.SamplingParameter.GetXElement());

			return element;
		}

		/// <summary>
		/// XMLのXElement型からサンプリングパラメータファイルオブジェクトへの変換処理
		/// </summary>
		/// <param name="element">サンプリングパラメータの入っているXMLのXElement型</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.StructVersion = (string)element.Attribute(ns + "StructVersion");

			this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

			// A missing SamplingParameter child passes null into SamplingParameter.GetInstance,
			// whose first attribute read then throws.
			this.SamplingParameter = Welbetor.LS.ICM.Models.ModelData.Schema.SamplingParameter.GetInstance(element.Element(ns + "SamplingParameter"));
		}

		/// <summary>
		/// サンプリングパラメータファイルのデフォルトを生成します。
		/// </summary>
		/// <param name="name">ファイル名称</param>
		/// <returns>デフォルトのサンプリングパラメータファイル情報</returns>
		public static SamplingParameterFile GenDefault(string name)
		{
			// Uses the SamplingParameter constructor defaults and stamps the creation time with
			// the current time and a fixed creator name. It does not set the last-update fields;
			// Save fills those when the file is written.
			return new SamplingParameterFile()
			{
				StructVersion = SamplingParameterFile.Struct_Version,

				FileInformation = new FileInformation()
				{
					Name = name,
					Version = SamplingParameterFile.Current_Version,
					CreateTime = DateTimeOffset.Now,
					CreateUser = "Welbetor",
				},

				SamplingParameter = new SamplingParameter()
			};
		}
	}
}
