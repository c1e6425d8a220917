/*
 * Holds a small result record (structure version, a same-protocol flag, the folder dividing
 * method, file information and result information) and maps it to and from one XML element in the
 * ICM schema namespace. Load reads a file through ICMSchemaUtil.Load and passes the element to
 * GetInstance, which builds a new object and fills it in SetValuesFromXElement. Save goes the
 * other way: GetElement builds the element and ICMSchemaUtil.Save writes it. Scalar values become
 * namespaced attributes named after their properties, while FileInformation and ResultInfo become
 * child elements built and parsed by their own classes.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// CellAnalyzerのOFF-LINE解析格納クラス
    /// </summary>
    [Serializable]
    public class AnalysisResult
    {
        /// <summary>
        /// AnalysisResult構造体バージョン
        /// </summary>
        public const string Struct_Version = "1.0";
        /// <summary>
        /// AnalysisResultクラスの現在のバージョン
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "AnalysisResult";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "AnalysisResult.xml";

        /// <summary>
        /// ファイル構成バージョン
        /// </summary>
        private string structVersion;
        /// <summary>
        /// 解析条件ファイルと画像の測定プロトコルが同一かどうか。
        /// （２以上のプロトコルの画像を一括で解析させようとした場合false）
        /// </summary>
        private bool isSameAnalysis;
        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        private EFolderDividingMethod folderDividingMethod;
        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;
        /// <summary>
        /// 結果情報
        /// </summary>
        private ResultInfo resultInfo;

        /// <summary>
        /// ファイル構成バージョン
        /// </summary>
        public string StructVersion { get => this.structVersion; set => this.structVersion = value; }
        /// <summary>
        /// 解析条件ファイルと画像の測定プロトコルが同一かどうか
        /// </summary>
        public bool IsSameAnalysis { get => this.isSameAnalysis; set => this.isSameAnalysis = value; }
        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        public EFolderDividingMethod FolderDividingMethod { get => this.folderDividingMethod; set => this.folderDividingMethod = value; }
        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation { get => this.fileInformation; set => this.fileInformation = value; }
        /// <summary>
        /// 結果情報
        /// </summary>
        public ResultInfo ResultInfo { get => this.resultInfo; set => this.resultInfo = value; }

        /// <summary>
        /// 構成バージョンを設定
        /// </summary>
        public AnalysisResult()
        {
            // A newly built object is stamped with the structure version "1.0"; when the object
            // comes from XML, SetValuesFromXElement overwrites this with whatever the file holds.
            this.StructVersion = AnalysisResult.Struct_Version;
        }

        /// <summary>
        /// AnalysisResult構造体をXMLファイルから読み込んで、型付けを行った上で
        /// インスタンス化し返す。
        /// </summary>
        /// <param name="path">AnalysisResult.xmlへの絶対パス</param>
        /// <returns>設定ファイル情報を持った、AnalysisResult構造体。</returns>
        public static AnalysisResult Load(string path)
        {
            // GetInstance reads the attributes directly from this element, so ICMSchemaUtil.Load
            // must return the AnalysisResult element itself rather than a wrapper around it.
            XElement element = ICMSchemaUtil.Load(path);
            AnalysisResult config = AnalysisResult.GetInstance(element);
            return config;
        }

        /// <summary>
        /// AnalysisResult構造体をXML形式にしてファイルに出力する
        /// </summary>
        /// <param name="path">出力パス</param>
        public void Save(string path)
        {
            XElement element = this.GetElement();
            // No FileInformation timestamps are updated before writing here, unlike
            // ImagingResult.Save; the element is written exactly as GetElement builds it.
            ICMSchemaUtil.Save(path, element, null);
        }

        /// <summary>
        /// AnalysisResult要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>AnalysisResult要素クラス</returns>
        public static AnalysisResult GetInstance(XElement element)
        {
            AnalysisResult analysisResult = new AnalysisResult();
            analysisResult.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return analysisResult;
        }

        /// <summary>
        /// AnalysisResult要素クラスをXElementにする
        /// </summary>
        /// <returns>AnalysisResult要素クラスのXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + AnalysisResult.Element_Name);
            // Attribute names come from nameof, so renaming a property also renames its attribute
            // and leaves existing files unreadable by SetValuesFromXElement.
            element.SetAttributeValue(ns + nameof(this.StructVersion), this.StructVersion);
            element.SetAttributeValue(ns + nameof(this.IsSameAnalysis), this.IsSameAnalysis);
            element.SetAttributeValue(ns + nameof(this.FolderDividingMethod), this.FolderDividingMethod);
            // FileInformation and ResultInfo are dereferenced without a null check, so both must
            // be set before GetElement or Save is called.
            element.Add(this.FileInformation.GetElement(nameof(this.FileInformation)));
            element.Add(this.ResultInfo.GetElement());
            return element;
        }

        /// <summary>
        /// AnalysisResult要素クラスのXElementから値を取得し、各プロパティに値をセットする
        /// </summary>
        /// <param name="element">AnalysisResult要素クラスのXElement</param>
        /// <param name="ns">ICMスキーマの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string cast yields null when the attribute is missing, so an old file without
            // StructVersion leaves the property null instead of "1.0".
            this.StructVersion = (string)element.Attribute(ns + nameof(this.StructVersion));
            // The explicit bool cast throws when the attribute is missing, so IsSameAnalysis is
            // required in every file.
            this.IsSameAnalysis = (bool)element.Attribute(ns + nameof(this.IsSameAnalysis));
            // Enum.Parse matches the enum member name written by GetElement; a missing attribute
            // fails on .Value, and an unknown name makes Enum.Parse throw.
            this.FolderDividingMethod = (EFolderDividingMethod)Enum.Parse(typeof(EFolderDividingMethod), element.Attribute(ns + nameof(this.FolderDividingMethod)).Value);
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + nameof(this.FileInformation)));
            this.ResultInfo = ResultInfo.GetInstance(element.Element(ns + nameof(this.ResultInfo)));
        }
    }
}
