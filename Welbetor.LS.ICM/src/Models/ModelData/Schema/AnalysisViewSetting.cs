/*
 * Holds the analysis-view display settings for regions: one common setting shared by all regions
 * and a list of per-region settings, together with a structure version and file-management info.
 * Load reads a file through ICMSchemaUtil.Load and passes the root element to GetInstance, which
 * builds a fresh instance and fills it through SetValuesFromXElement. Save stamps the update time
 * and user on FileInformation and writes the output of GetElement. GetElement nests an optional
 * FileInformation, the common setting and a RegionViewSettingList wrapper with one child per
 * region, and reading walks the same structure back.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Welbetor.LS.ICM.Util;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 解析ビュー上表示設定
    /// </summary>
    [Serializable()]
    public class AnalysisViewSetting
    {
        /// <summary>
        /// このライブラリが使用するSchema Version
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 最新のSchema Version
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "AnalysisViewSetting";

        /// <summary>
        /// Wrapper element for the per-region entries, used by both writing and reading. Reading
        /// expects this element to be present, because its children are enumerated directly.
        /// </summary>
        public const string RegionViewSettingList_Element_Name = "RegionViewSettingList";

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public const string File_Name = "AnalysisViewSetting.xml";

        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル管理情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// Starts with the common defaults (ShowText false, MaxShowTextCount 300), so a new
        /// instance, or one read from XML that has no RegionViewCommonSetting element, still writes
        /// a usable common setting.
        /// </summary>
        private RegionViewCommonSetting commonSetting = new RegionViewCommonSetting();

        /// <summary>
        /// Starts empty, so GetElement on a new instance writes an empty wrapper element. Reading
        /// replaces the whole list rather than appending to it.
        /// </summary>
        private List<RegionViewSetting> regionViewSettingList = new List<RegionViewSetting>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalysisViewSetting()
        {
            // Stamps the library's structure version on objects built in code. Reading overwrites
            // it with the file's attribute, which is null when the attribute is absent.
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// 構造バージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// ファイル管理情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        public RegionViewCommonSetting CommonSetting
        {
            get { return this.commonSetting; }
            set { this.commonSetting = value; }
        }

        public List<RegionViewSetting> RegionViewSettingList
        {
            get { return this.regionViewSettingList; }
            set { this.regionViewSettingList = value; }
        }

        #region Load/Save

        /// <summary>
        /// XMLファイルを読み込んでAnalysisViewSettingモデルオブジェクトに変換
        /// </summary>
        /// <param name="path">XMLファイルのパス</param>
        /// <returns></returns>
        public static AnalysisViewSetting Load(string path)
        {
            // Expects ICMSchemaUtil.Load to return the AnalysisViewSetting root element. Child
            // lookups are made relative to that element.
            return AnalysisViewSetting.GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// AnalysisViewSettingモデルオブジェクトをXMLに変換してファイルを書き込み
        /// </summary>
        /// <param name="path">XMLファイルのパス</param>
        /// <returns></returns>
        public void Save(string path)
        {
            // FileInformation must already be set, because only the update fields are stamped
            // here. Unlike OutputImageInfo.Save, the creation time and user are never filled in.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = System.Environment.UserName;
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }

        #endregion

        /// <summary>
        /// XMLを解析してAnalysisViewSettingのオブジェクトに変換
        /// </summary>
        /// <param name="element">XMLの要素</param>
        /// <returns></returns>
        public static AnalysisViewSetting GetInstance(XElement element)
        {
            AnalysisViewSetting imageSetting = new AnalysisViewSetting();
            // Lookups use ICMSchemaUtil.NS, so elements and attributes are found only when they
            // are qualified with that namespace.
            imageSetting.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return imageSetting;
        }

        /// <summary>
        /// AnalysisViewSettingのオブジェクトをXMLに変換
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(bool writeFileInfo = true)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement xElement = new XElement(ns + Element_Name);
            // A null StructVersion leaves the attribute out of the element, and it then reads back
            // as null.
            xElement.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            // Passing false leaves out the FileInformation element. When such an element is read
            // back, FileInformation stays null.
            if (writeFileInfo)
                xElement.Add(this.FileInformation.GetElement("FileInformation"));

            xElement.Add(this.CommonSetting.GetElement());

            // Reading finds children by name, not by position, so the order in which they are
            // added here does not matter for reading.
            xElement.Add(this.GetElementRegionViewSettingList());
            return xElement;
        }

        /// <summary>
        /// XMLの要素値をオブジェクトに設定
        /// </summary>
        /// <param name="element">XMLの要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // StructVersion
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            // FileInfomation
            XElement fileInformationElement = element.Element(ns + "FileInformation");
            // FileInformation is optional on read, which matches output written by
            // GetElement(false). When the element is absent, the property keeps its previous
            // value, which is null for an instance created by GetInstance.
            if (fileInformationElement != null)
            {
                this.FileInformation = ICM.Models.ModelData.Schema.FileInformation.GetInstance(fileInformationElement);
            }

            XElement xElement = element.Element(ns + "RegionViewCommonSetting");
            // The default common setting is replaced only when the element exists. Otherwise the
            // initializer's values remain.
            if(xElement != null)
                this.CommonSetting = RegionViewCommonSetting.GetInstance(xElement);

            this.RegionViewSettingList = GetInstanceRegionViewSettingList(element.Element(ns + AnalysisViewSetting.RegionViewSettingList_Element_Name));
        }

        /// <summary>
        /// Adds one child per entry, in list order. An empty list produces an empty wrapper
        /// element, which reads back as an empty list.
        /// </summary>
        private XElement GetElementRegionViewSettingList()
        {
            XElement xElementRegionList = new XElement(ICMSchemaUtil.NS + AnalysisViewSetting.RegionViewSettingList_Element_Name);
            for(int i = 0; i < this.RegionViewSettingList.Count; i++)
            {
                xElementRegionList.Add(this.RegionViewSettingList[i].GetElement());
            }
            return xElementRegionList;
        }

        private static List<RegionViewSetting> GetInstanceRegionViewSettingList(XElement element)
        {
            List<RegionViewSetting> list = new List<RegionViewSetting>(); ;
            // Every child element is read as a RegionViewSetting, whatever its name.
            foreach (XElement los in element.Elements()) 
            {
                list.Add(RegionViewSetting.GetInstance(los));
            }
            return list;
        }
    }
}
