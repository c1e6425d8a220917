/*
 * Holds the analysis result document and converts it to and from XML. Load reads a file through
 * ICMSchemaUtil and GetInstance fills a new object from the root element, while Save builds the
 * tree with GetElement and writes it back. The root element carries StructVersion, IsSameAnalysis
 * and FolderDividingMethod as attributes and nests FileInformation and ResultInfo as child
 * elements, each of which serializes itself. Reading and writing both put ICMSchemaUtil.NS on
 * every element and attribute name, so the two sides must agree on that namespace.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
    public class AnalysisResult
	{
        public const string Struct_Version = "1.0";		//ドキュメント構造バージョン
        public const string Current_Version = "1.0";	//最新バージョン
        public const string Element_Name = "AnalysisResult";
        public const string File_Name = "AnalysisResult.xml";
        /// <summary>The name the instrument model (044) uses for File_Name.</summary>
        public const string XMLFILENAME = File_Name;
        
		private string structVersion;
		private bool isSameAnalysis;
        private EFolderDividingMethod folderDividingMethod;
        private FileInformation fileInformation;
        private ResultInfo resultInfo;

		//================================================================================
		//コンストラクタ
        public AnalysisResult()
        {
            // A fresh instance starts at the current structure version; loading then overwrites it
            // with whatever the file holds, so a loaded document keeps its own version.
            this.StructVersion = Struct_Version;
        }

        //================================================================================
        //ドキュメント構造バージョン
        public string StructVersion
		{
			get { return this.structVersion; }
			set { this.structVersion = value; }
		}

		/// <summary>
		/// 前回の計測時と同じ解析かどうか(resultsフォルダが存在しない場合が前回解析)
		/// </summary>
		public bool IsSameAnalysis
		{
			get { return this.isSameAnalysis; }
			set { this.isSameAnalysis = value; }
		}

		/// <summary>
		/// 前回の計測における画像フォルダ分割方式
		/// </summary>
		public EFolderDividingMethod FolderDividingMethod
		{
			get { return this.folderDividingMethod; }
			set { this.folderDividingMethod = value; }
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
		/// 結果情報
		/// </summary>
		public ResultInfo ResultInfo
		{
			get { return this.resultInfo; }
			set { this.resultInfo = value; }
		}

        //--------------------------------------------------------------------------------
        //ファイルから読み込み
        public static AnalysisResult Load(string path)
        {
            return AnalysisResult.GetInstance(ICMSchemaUtil.Load(path));
        }

        //ファイルに保存
        public void Save(string path)
        {
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// インスタンスを取得
        /// </summary>
        public static AnalysisResult GetInstance(XElement element)
        {
            var instance = new AnalysisResult();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        
        /// <summary>
        /// XElementを取得
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "StructVersion"		, this.StructVersion);
			element.SetAttributeValue(ns + "IsSameAnalysis"		, this.IsSameAnalysis);
			// The enum is written in its ToString form, which is the member name that Enum.Parse
			// reads back in SetValuesFromXElement.
			element.SetAttributeValue(ns + "FolderDividingMethod", this.FolderDividingMethod);
			// FileInformation and ResultInfo are dereferenced without a null check, so both must
			// be set before GetElement or Save is called, or a NullReferenceException is thrown.
			element.Add(this.FileInformation.GetElement("FileInformation"));
			element.Add(this.ResultInfo.GetElement());

			return element;
        }

        /// <summary>
        /// XElementからメンバを設定
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
			// The string cast gives null when StructVersion is missing, but the bool cast and
			// Enum.Parse throw when their attribute is absent, so IsSameAnalysis and
			// FolderDividingMethod are required on load.
			this.StructVersion		= (string)element.Attribute(ns + "StructVersion");
			this.IsSameAnalysis		= (bool  )element.Attribute(ns + "IsSameAnalysis");
			this.FolderDividingMethod = (EFolderDividingMethod)Enum.Parse(typeof(EFolderDividingMethod), element.Attribute(ns + "FolderDividingMethod").Value);

			this.FileInformation	= FileInformation.GetInstance(element.Element(ns + "FileInformation"));
			// Passing null as the default plate ID means a ResultInfo element without a PlateID
			// attribute leaves PlateID null here.
			this.ResultInfo			= ResultInfo.GetInstance(element.Element(ns + "ResultInfo"), null);
		}
    }
}
