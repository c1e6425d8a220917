/*
 * Wraps a list of AutoFocusData records as one XML file. The root element has a StructVersion
 * attribute and three children: FileInformation, MeasurementTarget, and an AutoFocusDataList
 * element with one child per record. Load reads the XML through ICMSchemaUtil.Load and passes it
 * to GetInstance. Save stamps creation and update info on FileInformation, then writes
 * GetElement's output through ICMSchemaUtil.Save. GetElement dereferences FileInformation,
 * MeasurementTarget and DataList, so all three must be set before saving. GenDefault returns an
 * instance that has all three set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// EF企画_AF対応 AutoFocusData群のリストクラス
    /// </summary>
    [Serializable()]
    public class AutoFocusDataList
    {
        /// <summary>ファイル形式のバージョン</summary>
        private const string Struct_Version = "1.0";
        /// <summary>現行バージョン</summary>
        public const string Current_Version = "1.0";

        /// <summary>ファイルがオートフォーカスデータ リストのXMLエレメント名</summary>
        public const string Element_Name = "AutoFocusDataListFile";
        /// <summary>オートフォーカスデータ リストのXMLエレメント名</summary>
        public const string Data_List_Element_Name = "AutoFocusDataList";

        /// <summary>ファイルパスで使うAF情報セットの名前の接尾辞</summary>
        public const string File_Name_Suffix = "_AFDataList";
        /// <summary>ファイルパスで使う予測AF情報セットの名前の接尾辞</summary>
        public const string Predict_File_Name_Suffix = "_PredictAFDataList";
        /// <summary>ファイルパスで使うAF情報セットの拡張子</summary>
        public const string File_Extension = ".xml";


        /// <summary>ファイル形式のバージョン</summary>
        private string structVersion = Struct_Version;
        /// <summary>
        /// Starts as Struct_Version ("1.0"). Loading replaces it with the StructVersion attribute,
        /// or null if that attribute is absent.
        /// </summary>
        public string StructVersion
        {
            get => structVersion;
            set => structVersion = value;
        }

        /// <summary>ファイル情報</summary>
        private FileInformation fileInformation;
        public FileInformation FileInformation
        {
            get => fileInformation;
            set => fileInformation = value;
        }

        /// <summary>計測対象の状態</summary>
        private MeasurementTarget measurementTarget;
        public MeasurementTarget MeasurementTarget
        {
            get => measurementTarget;
            set => measurementTarget = value;
        }

        /// <summary>AutoFocusDataのリスト</summary>
        private List<AutoFocusData> dataList;
        public List<AutoFocusData> DataList
        {
            get => dataList;
            set => dataList = value;
        }


	    /// <summary>
	    /// XMLファイルからModelData.Schema.AutoFocusDataListインスタンスを初期化する
	    /// </summary>
	    /// <returns></returns>
	    public static AutoFocusDataList Load(string path)
        {
            // Whatever ICMSchemaUtil.Load returns for the path goes straight to GetInstance.
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// ModelData.Schema.AutoFocusDataListインスタンスをXMLファイルに格納する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public void Save(string path)
        {
            // Creation time and user are stamped only when no file exists yet at the path.
            // Overwriting an existing file keeps the creation info already held in
            // FileInformation. The stamps change the in-memory object before GetElement runs, so
            // they are written in this same save. A null FileInformation throws here.
            if (!System.IO.File.Exists(path))
            {
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = Environment.UserName;
            }
            // Update time and user are refreshed on every save, including the first.
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            FileInformation.LastUpdateUser = Environment.UserName;

            ICMSchemaUtil.Save(path, GetElement());

        }

        /// <summary>
        /// XMLエレメントからModelData.Schema.AutoFocusDataListインスタンスを生成する
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <returns></returns>
        public static AutoFocusDataList GetInstance(XElement element)
        {
            var instance = new AutoFocusDataList();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        /// <summary>
        /// ModelData.Schema.AutoFocusDataListインスタンスからXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // A null StructVersion makes SetAttributeValue leave the attribute out.
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // The child is named "FileInformation", the same name SetValuesFromXElement looks up.
            element.Add(FileInformation.GetElement("FileInformation"));
            element.Add(MeasurementTarget.GetElement());
            element.Add(GetAutoFocusDataListElement(ns));
            return element;
        }

        /// <summary>
        /// XMLエレメントからメンバーに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string cast yields null rather than throwing when the attribute is absent. The
            // backing field is assigned directly.
            structVersion = (string)element.Attribute(ns + "StructVersion");
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            MeasurementTarget = ModelData.Schema.MeasurementTarget.GetInstance(element.Element(ns + "MeasurementTarget"));
            // If there is no AutoFocusDataList child, null is passed on and
            // GetAutoFocusDataListFromXElement throws when it enumerates its children.
            DataList = GetAutoFocusDataListFromXElement(element.Element(ns + Data_List_Element_Name), ns);
        }

        /// <summary>
        /// Items are written in list order, and an empty list yields an empty AutoFocusDataList
        /// element. A null DataList throws.
        /// </summary>
        public XElement GetAutoFocusDataListElement(XNamespace ns)
        {
            var dataElem = new XElement(ns + Data_List_Element_Name);
            foreach (AutoFocusData item in DataList)
            {
                dataElem.Add(item.GetElement());
            }
            return dataElem;
        }
        /// <summary>
        /// Every child element is read as an AutoFocusData regardless of its name, and document
        /// order is kept. This mirrors GetAutoFocusDataListElement.
        /// </summary>
        private List<AutoFocusData> GetAutoFocusDataListFromXElement(XElement element, XNamespace ns)
        {
            var list = new List<AutoFocusData>();
            foreach (XElement item in element.Elements())
            {
                list.Add(AutoFocusData.GetInstance(item));
            }
            return list;
        }

        /// <summary>
        /// 新規インスタンスを生成する
        /// </summary>        
        /// <returns></returns>
        public static AutoFocusDataList GenDefault(bool isPrediction = false)
        {
            // The suffix is chosen by isPrediction. The file name becomes fourteen digits of local
            // time in yyyyMMddHHmmss form followed by "_AFDataList" or "_PredictAFDataList".
            // File_Extension is not appended here.
            string fileNameSuffix = isPrediction ? Predict_File_Name_Suffix : File_Name_Suffix;
            // DateTimeOffset.Now is read twice, once for Name and once for CreateTime. The two
            // values can differ slightly, so the name's second can differ from CreateTime's when
            // the calls straddle a second boundary.
            var dataList = new AutoFocusDataList()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = DateTimeOffset.Now.ToString("yyyyMMddHHmmss") + fileNameSuffix,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                },
                MeasurementTarget = new ModelData.Schema.MeasurementTarget(),
                DataList = new List<AutoFocusData>()
            };
            return dataList;
        }

    }
}
