/*
 * Represents an experiment description file: a structure version, a sample container and sample
 * name, a FileInformation block and a WellDataList. Load reads a file through PFSchemaUtil and
 * passes the root element to GetInstance, which reads attributes and then delegates the two child
 * elements to FileInformation.GetInstance and WellDataList.GetInstance. Save stamps creation and
 * update details into FileInformation, then writes the tree built by GetElement, which nests the
 * children's own elements. Both FileInformation and WellDataList must be non-null before
 * GetElement, Save or Clone is called.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PF.ModelCommon
{
    [Serializable]
    public class ExperimentInfo : ICloneable
    {

        /// <summary>
        /// The structure version written by the constructor. A loaded file replaces it with its own
        /// StructVersion attribute.
        /// </summary>
        private const string Struct_Version = "1.0";
        private const string Current_Version = "1.0";

        /// <summary>ExperimentInfoファイルのXMLにおいて、ルートになるノードの要素名</summary>
        public const string Element_Name = "ExperimentInfo";
        /// <summary>
        /// Neither Load nor Save appends this extension, so callers must pass complete paths.
        /// </summary>
        public const string File_Extension = ".exi";

        /// <summary>experimentinfoで定義している要素の構造のバージョン</summary>
        private string structVersion;

        /// <summary>サンプルコンテンツのコンテナ名</summary>
        private string sourceSampleContainer;

        /// <summary>管理用サンプル名</summary>
        private string sampleName;

        /// <summary>ファイルの情報</summary>
        private FileInformation fileInformation;

        /// <summary>Wellデータリスト</summary>
        private WellDataList wellDataList;


        /// <summary>
        /// インスタンス初期化
        /// </summary>
        public ExperimentInfo()
        {
            // New instances start at Struct_Version. SetValuesFromXElement later overwrites it, to
            // null if the attribute is absent.
            StructVersion = Struct_Version;
        }


        /// <summary>
        /// このワークデータの構造のバージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }


        /// <summary>
        /// サンプルコンテンツのコンテナ名
        /// </summary>
        public string SourceSampleContainer
        {
            get { return sourceSampleContainer; }
            set { sourceSampleContainer = value; }
        }


        /// <summary>
        /// 管理用サンプル名
        /// </summary>
        public string SampleName
        {
            get { return sampleName; }
            set { sampleName = value; }
        }


        /// <summary>
        /// ファイルの情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }


        /// <summary>
        /// Wellデータリスト
        /// </summary>
        public WellDataList WellDataList
        {
            get { return wellDataList; }
            set { wellDataList = value; }
        }




        /// <summary>
        /// ExperimentInfoファイルを開く
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ExperimentInfo Load(string path)
        {
            // The returned root element is handed straight to GetInstance. Its name is not checked
            // against Element_Name here.
            var element = PFSchemaUtil.Load(path, true);
            return GetInstance(element);
        }

        /// <summary>
        /// ExperimentInfoファイルを保存する
        /// </summary>
        /// <param name="path"></param>
        /// <param name="user"></param>
        public void Save(string path, string user)
        {
            //作成日時, 作成者が保存されていない場合は現在の情報を保存
            if (File.Exists(path) == false)
            {
                // The creation time and user are set only when the target file does not exist yet.
                // Overwriting an existing file keeps the creation values already held in
                // FileInformation, and only the last-update pair changes.
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;
            
            // GetElement runs after the timestamps are updated, so the saved XML contains the new
            // values.
            PFSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// XElementからのインスタンス生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ExperimentInfo GetInstance(XElement element)
        {
            var instance = new ExperimentInfo();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }


        /// <summary>
        /// XML要素生成
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);

            element.SetAttributeValue(ns + "SourceSampleContainer", SourceSampleContainer);
            element.SetAttributeValue(ns + "SampleName", SampleName);
            // FileInformation is written under the fixed name "FileInformation", which is the name
            // SetValuesFromXElement looks for when reading back.
            element.Add(FileInformation.GetElement("FileInformation"));
            element.Add(WellDataList.GetElement());

            return element;
        }



        /// <summary>
        /// XMLデータから値の取得
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            StructVersion = (string)element.Attribute(ns + "StructVersion");

            SourceSampleContainer = (string)element.Attribute(ns + "SourceSampleContainer");
            // SampleName is optional. When the attribute is absent, the property keeps its current
            // value, which is null on a fresh instance.
            var sampleName = element.Attribute(ns + "SampleName");
            if (sampleName != null) { SampleName = (string)sampleName; }
            // A missing FileInformation or WellDataList child gives a null element to the nested
            // reader. That reader's first Attribute call then throws.
            FileInformation = ModelCommon.FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            WellDataList = ModelCommon.WellDataList.GetInstance(element.Element(ns + "WellDataList"));
        }

        public object Clone()
        {
            // This is a deep copy: the nested FileInformation and WellDataList are cloned, so
            // edits to the copy do not reach the original.
            ExperimentInfo r = new ExperimentInfo();
            r.StructVersion = StructVersion;
            r.SourceSampleContainer = SourceSampleContainer;
            r.SampleName = SampleName;
            r.FileInformation = (FileInformation) FileInformation.Clone();
            r.WellDataList = (WellDataList)WellDataList.Clone();
            return r;
        }




    }
}
