/*
 * Represents the top-level imaging result document and reads or writes it as one namespaced XML
 * element, handing each section to that section type's own GetInstance or GetElement. Load parses
 * a file and passes the root to GetInstance, which fills a fresh object through
 * SetValuesFromXElement. Save stamps FileInformation and writes the tree built by GetElement. The
 * channel and calibration lists sit in their own container elements, while AnalysisPath,
 * MapParameter, ImageFileInfo and CellSearchAnalysisPath are optional in both directions. A "1.0"
 * document without image file information gets one derived from the Z dimension on load, and Clone
 * deep-copies each section object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.IO;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ImagingResult
    /// </summary>
    [Serializable]
    public class ImagingResult : ICloneable
    {
        /// <summary>
        /// 構造バージョン
        /// </summary>
        public const string Struct_Version = "2.0";

        /// <summary>
        /// V3.0以前の構造バージョン
        /// </summary>
        public const string Struct_Version1_0 = "1.0";

        /// <summary>
        /// 現在の構造バージョン
        /// </summary>
        public const string Current_Version = Struct_Version;

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ImagingResult";

        /// <summary>
        /// チャンネル情報リスト エレメント名
        /// </summary>
        public const string ChannelInfoList_Element_Name = "ChannelInfoList";

        /// <summary>
        /// カメラ後方レンズ情報リスト エレメント名
        /// </summary>
        public const string CalibrationInfoList_Element_Name = "CalibrationInfoList";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "ImagingResult.xml";
        /// <summary>The name the instrument model (044) uses for File_Name.</summary>
        public const string XMLFILENAME = File_Name;

        /// <summary>
        /// ベース情報
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// リザルト情報
        /// </summary>
        private ResultInfo resultInfo;

        /// <summary>
        /// 装置情報
        /// </summary>
        private MachineInfo machineInfo;

        /// <summary>
        /// 画像情報
        /// </summary>
        private ImageDataInfo imageDataInfo;

        /// <summary>
        /// チャンネル情報
        /// </summary>
        private List<ChannelInfo> channelInfoList;

        /// <summary>
        /// カメラアパーチャ
        /// </summary>
        private CameraApertureResults cameraApertureResults;

        /// <summary>
        /// カレブレーション情報
        /// </summary>
        private List<ChannelCalibrationInfo> calibrationInfoList;

        /// <summary>
        /// 画像解析結果
        /// </summary>
        private ValueData<string> analysisPath;

        /// <summary>
        /// マップ情報
        /// </summary>
        private MapParameter mapParameter;

        /// <summary>
        /// 画像ファイル保存情報 v3.0.2以前互換用
        /// </summary>
        [Obsolete("互換用")]
        private SaveImageFileInfo imageFileInfo;

        /// <summary>
        /// 細胞探索範囲変更解析結果
        /// </summary>
        private string cellSearchAnalysisPath;


        /// <summary>
        /// インスタンス生成
        /// </summary>
        public ImagingResult()
        {
            // New instances start at "2.0". SetValuesFromXElement overwrites this with the version
            // the file declares, so a loaded object keeps the file's version, or null if the
            // attribute is absent.
            StructVersion = Struct_Version;
        }


        /// <summary>
        /// ベース情報
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        /// <summary>
        /// リザルト情報
        /// </summary>
        public ResultInfo ResultInfo
        {
            get { return resultInfo; }
            set { resultInfo = value; }
        }

        /// <summary>
        /// 装置情報
        /// </summary>
        public MachineInfo MachineInfo
        {
            get { return machineInfo; }
            set { machineInfo = value; }
        }

        /// <summary>
        /// 画像情報
        /// </summary>
        public ImageDataInfo ImageDataInfo
        {
            get { return imageDataInfo; }
            set { imageDataInfo = value; }
        }

        /// <summary>
        /// チャンネル情報
        /// </summary>
        public List<ChannelInfo> ChannelInfoList
        {
            get { return channelInfoList; }
            set { channelInfoList = value; }
        }

        /// <summary>
        /// カメラアパーチャリスト
        /// </summary>
        public CameraApertureResults CameraApertureResults
        {
            get { return cameraApertureResults; }
            set { cameraApertureResults = value; }
        }

        /// <summary>
        /// カメラ後方レンズ情報リスト
        /// </summary>
        public List<ChannelCalibrationInfo> CalibrationInfoList
        {
            get { return calibrationInfoList; }
            set { calibrationInfoList = value; }
        }

        /// <summary>
        /// 画像解析結果
        /// </summary>
        public ValueData<string> AnalysisPath
        {
            get { return analysisPath; }
            set { analysisPath = value; }
        }

        /// <summary>
        /// マップ情報
        /// </summary>
        public MapParameter MapParameter
        {
            get { return mapParameter; }
            set { mapParameter = value; }
        }

        /// <summary>
        /// 画像ファイル保存情報
        /// </summary>
        public SaveImageFileInfo ImageFileInfo
        {
            get { return imageFileInfo; }
            set { imageFileInfo = value; }
        }

        /// <summary>
        /// 細胞探索範囲変更解析結果
        /// </summary>
        public string CellSearchAnalysisPath
        {
            get { return cellSearchAnalysisPath; }
            set { cellSearchAnalysisPath = value; }
        }


        /// <summary>
        /// 指定したパスにあるImagingResult.xmlを読み込みます。
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>インスタンス</returns>
        public static ImagingResult Load(string path)
        {
            // GetInstance enumerates the ChannelInfoList and CalibrationInfoList children of this
            // root directly, so both container elements must be present.
            XElement element = ICMSchemaUtil.Load(path);

            var instance = GetInstance(element);

            return instance;
        }

        /// <summary>
        /// 指定したパスにImagingResult.xmlを保存します。
        /// </summary>
        /// <param name="path">パス</param>
        public void Save(string path)
        {
            // newFlag is true when the file already exists, and the creation time and user are set
            // only when it does not. Overwriting an existing file therefore keeps the CreateTime
            // and CreateUser already held in FileInformation, which must be non-null here.
            bool newFlag = File.Exists(path);

            if (!newFlag)
            {
                // 初期値設定
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = System.Environment.UserName;
            }
            // The update stamp is set on every save. On a first save it comes from a separate
            // DateTimeOffset.Now call from the creation stamp.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = System.Environment.UserName;

            // The stamps are assigned before GetElement runs, so they appear in the written XML.
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="element"><see cref="ImagingResult"/>エレメント</param>
        /// <returns>インスタンス</returns>
        public static ImagingResult GetInstance(XElement element)
        {
            var instance = new ImagingResult();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// エレメント取得
        /// </summary>
        /// <returns>エレメント</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // StructVersion is written as held, so a document loaded as "1.0" is saved as "1.0"
            // unless the caller changes it.
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // FileInformation, ResultInfo, MachineInfo, ImageDataInfo, CameraApertureResults and
            // both lists are written unconditionally and must be non-null; only the four sections
            // checked below may be missing.
            element.Add(FileInformation.GetElement("FileInformation"));
            element.Add(ResultInfo.GetElement());
            element.Add(MachineInfo.GetElement());
            element.Add(ImageDataInfo.GetElement(false));
            // Both lists are wrapped in container elements whose names match what
            // SetValuesFromXElement looks up.
            element.Add(GetElementChannelInfoList());
            element.Add(CameraApertureResults.GetElement());
            element.Add(GetElementCalibrationInfoList());
            if (AnalysisPath != null)
            {
                element.Add(AnalysisPath.GetElement("AnalysisPath"));
            }
            if (MapParameter != null)
            {
                element.Add(MapParameter.GetElement());
            }
            // For a "1.0" document this is normally filled on load by
            // CreateSaveImageFileInfoFromV1, so saving such a document adds a SaveImageFileInfo
            // element the file did not have.
            if (ImageFileInfo != null) // v3.0.2以前互換用
            {
                element.Add(ImageFileInfo.GetElement());
            }
            if (CellSearchAnalysisPath != null)
            {
                // Written as element text: an empty string still produces an element and reads
                // back as empty, while null writes nothing.
                element.Add(new XElement(ns + "CellSearchAnalysisPath", CellSearchAnalysisPath));
            }
            return element;
        }

        /// <summary>
        /// エレメントから値を設定します。
        /// </summary>
        /// <param name="element"><see cref="ImagingResult"/>エレメント</param>
        /// <param name="ns">ネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            //バージョン情報
            StructVersion = (string)element.Attribute(ns + "StructVersion");

            // ファイル情報
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // リザルト情報
            ResultInfo = ResultInfo.GetInstance(element.Element(ns + "ResultInfo"), "NoPlateID");

            // 装置情報
            MachineInfo = MachineInfo.GetInstance(element.Element(ns + "MachineInfo"));

            // 画像情報
            ImageDataInfo = ImageDataInfo.GetInstance(element.Element(ns + "ImageDataInfo"));

            // チャンネル情報
            ChannelInfoList = GetInstanceChannelInfoList( element.Element(ns + ChannelInfoList_Element_Name));

            // カメラアパーチャ情報
            CameraApertureResults = CameraApertureResults.GetInstance(element.Element(ns + "CameraApertureResults"));

            // カメラ後方レンズ情報
            CalibrationInfoList = GetInstanceCalibrationInfoList(element.Element(ns + CalibrationInfoList_Element_Name));

            // 画像解析結果
            var analysisPath = element.Element(ns + "AnalysisPath");
            // When the element is missing, AnalysisPath stays null, because GetInstance always
            // works on a fresh instance.
            if (analysisPath != null)
            {
                AnalysisPath = ValueData<string>.GetInstance(analysisPath);
            }

            // マップ情報（v3.8以降）
            var mapParameter = element.Element(ns + "MapParameter");
            // Set to null explicitly when absent, so GetElement omits it again.
            this.MapParameter = (mapParameter != null) ? MapParameter.GetInstance(mapParameter) : null;

            // 画像ファイル保存情報
            var imageFileInfo = element.Element(ns + "SaveImageFileInfo");
            if (imageFileInfo != null)
            {
                ImageFileInfo = SaveImageFileInfo.GetInstance(imageFileInfo);
            }
            else
            {
                // This must run after StructVersion and ImageDataInfo are read, because the
                // fallback depends on both. For any version other than "1.0" it returns null, so
                // ImageFileInfo stays null.
                ImageFileInfo = this.CreateSaveImageFileInfoFromV1(this);
            }

            // 細胞探索範囲変更解析結果
            var cellSearchAnalysisPath = element.Element(ns + "CellSearchAnalysisPath");
            if (cellSearchAnalysisPath != null)
            {
                // Value returns the element's text, so an empty element gives an empty string
                // rather than null.
                CellSearchAnalysisPath = cellSearchAnalysisPath.Value;
            }
        }

        /// <summary>
        /// チャンネル情報リストのエレメント取得
        /// </summary>
        /// <returns>チャンネル情報リストのエレメント</returns>
        public XElement GetElementChannelInfoList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + ChannelInfoList_Element_Name);

            // Throws if ChannelInfoList is null. An empty list yields an empty container, which
            // reads back as an empty list.
            for (int i = 0; i < ChannelInfoList.Count; i++)
            {
                element.Add(ChannelInfoList[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// チャンネル情報リスト インスタンス取得
        /// </summary>
        /// <param name="element">チャンネル情報リスト エレメント</param>
        /// <returns>チャンネル情報リスト</returns>
        private static List<ChannelInfo> GetInstanceChannelInfoList(XElement element)
        {
            List<ChannelInfo> list = new List<ChannelInfo>();
            // Every child element is parsed as a ChannelInfo whatever its name, in document order,
            // so list order survives a round trip. The container itself must exist or this throws.
            foreach (XElement elem in element.Elements())
            {
                list.Add(ChannelInfo.GetInstance(elem));
            }
            return list;
        }

        /// <summary>
        /// カメラ後方レンズ情報リスト
        /// </summary>
        /// <returns>カメラ後方レンズ情報リスト</returns>
        public XElement GetElementCalibrationInfoList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + CalibrationInfoList_Element_Name);

            // Same rules as the channel list: CalibrationInfoList must be non-null, and each entry
            // becomes one ChannelCalibrationInfo element in list order.
            for (int i = 0; i < CalibrationInfoList.Count; i++)
            {
                element.Add(CalibrationInfoList[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// カメラ後方レンズ情報リスト インスタンス取得
        /// </summary>
        /// <param name="element">カメラ後方レンズ情報リスト エレメント</param>
        /// <returns>カメラ後方レンズ情報リスト</returns>
        private static List<ChannelCalibrationInfo> GetInstanceCalibrationInfoList(XElement element)
        {
            List<ChannelCalibrationInfo> list = new List<ChannelCalibrationInfo>();
            // As with channels, every child is read as a ChannelCalibrationInfo in order, and a
            // missing container element throws.
            foreach (XElement elem in element.Elements())
            {
                list.Add(ChannelCalibrationInfo.GetInstance(elem));
            }
            return list;
        }

        /// <summary>
        ///  画像ファイル保存情報 v3.0.2以前互換用
        /// </summary>
        /// <param name="result">リザルト情報</param>
        /// <returns>インスタンス</returns>
        [Obsolete("互換用")]
        private SaveImageFileInfo CreateSaveImageFileInfoFromV1(ImagingResult result)
        {
            // Only structure version "1.0" gets a derived value; a null result or any other
            // version, including "2.0", gives null.
            if (result == null || result.StructVersion != Struct_Version1_0)
            {
                return null;
            }

            // Slices are set as present and SUM as absent. MIP is present only when the Z range is
            // above 0: Z.Range 0 gives ExistsMIP false, and Z.Range 4 gives true. ImageDataInfo
            // and its DimensionsInfo must be set.
            return new SaveImageFileInfo()
            {
                ExistsSlice = true,
                ExistsMIP = result.ImageDataInfo.DimensionsInfo.Z.Range > 0,
                ExistsSUM = false
            };
        }


        #region ICloneable メンバ

        /// <summary>
        /// コピーを作成します
        /// </summary>
        /// <returns>このインスタンスと同じ型、同じ値を所有するインスタンスを返します。</returns>
        public object Clone()
        {
            // MemberwiseClone already copies StructVersion and CellSearchAnalysisPath, which are
            // immutable strings. Every object-valued section is then replaced below, so the copy
            // shares none of them.
            ImagingResult instance = this.MemberwiseClone() as ImagingResult;

            // Each section is cloned through its own Clone, and null stays null, so a partly
            // filled instance can still be copied.
            instance.FileInformation = (this.FileInformation == null) ? null : this.FileInformation.Clone() as FileInformation;
            instance.ResultInfo = (this.ResultInfo == null) ? null : this.ResultInfo.Clone() as ResultInfo;
            instance.MachineInfo = (this.MachineInfo == null) ? null : this.MachineInfo.Clone() as MachineInfo;
            instance.ImageDataInfo = (this.ImageDataInfo == null) ? null : this.ImageDataInfo.Clone() as ImageDataInfo;

            if (this.ChannelInfoList == null)
            {
                instance.ChannelInfoList = null;
            }
            else
            {
                // A new list is built and each entry is cloned, so adding, removing or editing
                // channels on the copy leaves this instance's list untouched.
                instance.ChannelInfoList = new List<ChannelInfo>();
                foreach (var item in this.ChannelInfoList)
                {
                    instance.ChannelInfoList.Add(item.Clone() as ChannelInfo);
                }
            }

            instance.CameraApertureResults = (this.CameraApertureResults == null) ? null : this.CameraApertureResults.Clone() as CameraApertureResults;

            if (this.CalibrationInfoList == null)
            {
                instance.CalibrationInfoList = null;
            }
            else
            {
                // Same per-entry copy as the channel list.
                instance.CalibrationInfoList = new List<ChannelCalibrationInfo>();
                foreach (var item in this.CalibrationInfoList)
                {
                    instance.CalibrationInfoList.Add(item.Clone() as ChannelCalibrationInfo);
                }
            }

            instance.AnalysisPath = (this.AnalysisPath == null) ? null : AnalysisPath.Clone() as ValueData<string>;
            instance.MapParameter = (this.MapParameter == null) ? null : this.MapParameter.Clone() as MapParameter;
            // Cloned like the other optional sections, so a derived "1.0" fallback value is
            // duplicated rather than shared.
            instance.ImageFileInfo = (this.ImageFileInfo == null) ? null : this.ImageFileInfo.Clone() as SaveImageFileInfo;

            return instance;
        }
        #endregion
    }
}
