/*
 * Holds the full result record of an imaging run and reads and writes it as ImagingResult.xml.
 * Load passes the file's element to GetInstance. SetValuesFromXElement fills the children in
 * order, and the last step chooses between the current SaveImageFileInfo child and a value rebuilt
 * from version 1.0 data. Save stamps creation and update information into FileInformation and then
 * writes the element built by GetElement, which nests the children's own elements and wraps the
 * two lists in ChannelInfoList and CalibrationInfoList elements. Clone copies every
 * reference-typed child, including each list item, so the copy can be changed on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 撮影結果
    /// </summary>
    [Serializable]
    public class ImagingResult : ICloneable
    {
        /// <summary>
        /// ImagingResult構造体バージョン
        /// </summary>
        public const string Struct_Version = "2.0";
        /// <summary>
        /// ImagingResult構造体1.0バージョン
        /// </summary>
        public const string Struct_Version1_0 = "1.0";
        /// <summary>
        /// ImagingResultクラスの現在のバージョン
        /// </summary>
        public const string Current_Version = "1.0";
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ImagingResult";
        /// <summary>
        /// チャンネル情報リストのエレメント名
        /// </summary>
        public const string ChannelInfoList_Element_Name = "ChannelInfoList";
        /// <summary>
        /// 補正取り込み処理結果のエレメント名
        /// </summary>
        public const string CalibrationInfoList_Element_Name = "CalibrationInfoList";
        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "ImagingResult.xml";

        /// <summary>
        /// ImagingResult構造体のバージョン
        /// </summary>
        private string structVersion;
        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;
        /// <summary>
        /// 結果情報
        /// </summary>
        private ResultInfo resultInfo;
        /// <summary>
        /// 装置情報
        /// </summary>
        private MachineInfo machineInfo;
        /// <summary>
        /// 画像データ情報
        /// </summary>
        private ImageDataInfo imageDataInfo;
        /// <summary>
        /// チャンネル情報リスト
        /// </summary>
        private List<ChannelInfo> channelInfoList;
        /// <summary>
        /// カメラ開口情報
        /// </summary>
        private CameraApertureResults cameraApertureResults;
        /// <summary>
        /// 補正取り込み処理結果リスト
        /// </summary>
        private List<ChannelCalibrationInfo> calibrationInfoList;
        /// <summary>
        /// 解析結果パス
        /// </summary>
        private ValueData<string> analysisPath;
        /// <summary>
        /// Map画像パラメータ
        /// </summary>
        private MapParameter mapParameter;
        /// <summary>
        /// 保存画像ファイル情報
        /// </summary>
        private SaveImageFileInfo imageFileInfo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImagingResult()
        {
            // New objects get version "2.0"; objects read from XML take the file's value instead,
            // and that value decides whether the version 1.0 migration runs.
            this.StructVersion = ImagingResult.Struct_Version;
        }

        /// <summary>
        /// ImagingResult構造体のバージョン
        /// </summary>
        public string StructVersion { get { return this.structVersion; } set { this.structVersion = value; } }
        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation { get { return this.fileInformation; } set { this.fileInformation = value; } }
        /// <summary>
        /// 結果情報
        /// </summary>
        public ResultInfo ResultInfo { get { return this.resultInfo; } set { this.resultInfo = value; } }
        /// <summary>
        /// 装置情報
        /// </summary>
        public MachineInfo MachineInfo { get { return this.machineInfo; } set { this.machineInfo = value; } }
        /// <summary>
        /// 画像データ情報
        /// </summary>
        public ImageDataInfo ImageDataInfo { get { return this.imageDataInfo; } set { this.imageDataInfo = value; } }
        /// <summary>
        /// チャンネル情報リスト
        /// </summary>
        public List<ChannelInfo> ChannelInfoList { get { return this.channelInfoList; } set { this.channelInfoList = value; } }
        /// <summary>
        /// カメラ開口情報
        /// </summary>
        public CameraApertureResults CameraApertureResults { get { return this.cameraApertureResults; } set { this.cameraApertureResults = value; } }
        /// <summary>
        /// 補正取り込み処理結果リスト
        /// </summary>
        public List<ChannelCalibrationInfo> CalibrationInfoList { get { return this.calibrationInfoList; } set { this.calibrationInfoList = value; } }
        /// <summary>
        /// 解析結果パス
        /// </summary>
        public ValueData<string> AnalysisPath { get { return this.analysisPath; } set { this.analysisPath = value; } }
        /// <summary>
        ///　Map画像パラメータ
        /// </summary>
        public MapParameter MapParameter { get { return this.mapParameter; } set { this.mapParameter = value; } }
        /// <summary>
        /// 保存画像のファイル情報
        /// </summary>
        public SaveImageFileInfo ImageFileInfo { get { return this.imageFileInfo; } set { this.imageFileInfo = value; } }

        /// <summary>
        ///　ImagingResult構造体をXMLファイルから読み込んで、型付けを行った上で
        /// インスタンス化し返す。
        /// </summary>
        /// <param name="path">ImagingResult.xmlへの絶対パス</param>
        /// <returns>設定ファイル情報を持った、ImagingResult構造体。</returns>
        public static ImagingResult Load(string path)
        {
            // GetInstance reads attributes and children directly from this element, so
            // ICMSchemaUtil.Load must return the ImagingResult element itself.
            XElement element = ICMSchemaUtil.Load(path);
            ImagingResult config = ImagingResult.GetInstance(element);
            return config;
        }

        /// <summary>
        /// ImagingResult構造体をXML形式にしてファイルに出力する
        /// </summary>
        /// <param name="path">出力パス</param>
        public void Save(string path)
        {
            // 初回登録ならCreateを入れる
            if (!File.Exists(path))
            {
                // The existence check happens before the file is written, so only the first save
                // to a path records CreateTime and CreateUser. Later saves keep whatever creation
                // values the object already holds and refresh only the LastUpdate values.
                // FileInformation must be non-null.
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;

            // The timestamps are set before GetElement, so the written file contains the new
            // values.
            XElement element = this.GetElement();
            ICMSchemaUtil.Save(path, element, null);
        }

        /// <summary>
        /// ImagingResult要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>ImagingResult要素クラス</returns>
        public static ImagingResult GetInstance(XElement element)
        {
            ImagingResult imagingResult = new ImagingResult();
            imagingResult.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return imagingResult;
        }

        /// <summary>
        /// ImagingResult要素クラスをXElementにする
        /// </summary>
        /// <returns>ImagingResult要素クラスのXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + ImagingResult.Element_Name);
            // FileInformation, ResultInfo, MachineInfo, ImageDataInfo, both lists and
            // CameraApertureResults are dereferenced without checks and must all be set. The three
            // items after them are optional.
            element.SetAttributeValue(ns + nameof(this.StructVersion), this.StructVersion);
            element.Add(this.FileInformation.GetElement(nameof(this.FileInformation)));
            element.Add(this.ResultInfo.GetElement());
            element.Add(this.MachineInfo.GetElement());
            element.Add(this.ImageDataInfo.GetElement());
            element.Add(this.GetElementChannelInfoList());
            element.Add(this.CameraApertureResults.GetElement());
            element.Add(this.GetElementCalibrationInfoList());
            // Optional children are written only when set, and the reader leaves them null when
            // they are missing.
            if (this.AnalysisPath != null)
            {
                element.Add(this.AnalysisPath.GetElement(nameof(this.AnalysisPath)));
            }
            if (this.MapParameter != null)
            {
                element.Add(this.MapParameter.GetElement());
            }
            if (this.ImageFileInfo != null)
            {
                element.Add(this.ImageFileInfo.GetElement());
            }
            return element;
        }

        /// <summary>
        /// ImagingResult要素クラスのXElementから値を取得し、各プロパティに値をセットする
        /// </summary>
        /// <param name="element">ImagingResult要素クラスのXElement</param>
        /// <param name="ns">ICMスキーマの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // StructVersion is read first because CreateSaveImageFileInfoFromV1 checks it at the
            // end of this method.
            this.StructVersion = (string)element.Attribute(ns + nameof(this.StructVersion));
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + nameof(this.FileInformation)));
            this.ResultInfo = ResultInfo.GetInstance(element.Element(ns + nameof(this.ResultInfo)));
            this.MachineInfo = MachineInfo.GetInstance(element.Element(ns + nameof(this.MachineInfo)));
            // ImageDataInfo must be read before the migration step below, which reads its
            // DimensionsInfo.Z range.
            this.ImageDataInfo = ImageDataInfo.GetInstance(element.Element(ns + nameof(this.ImageDataInfo)));
            // The two list elements are found by their fixed wrapper names, not by nameof, and
            // must be present, because the list readers enumerate them without a null check.
            this.ChannelInfoList = ImagingResult.GetInstanceChannelInfoList(element.Element(ns + ImagingResult.ChannelInfoList_Element_Name));
            this.CameraApertureResults = CameraApertureResults.GetInstance(element.Element(ns + nameof(this.CameraApertureResults)));
            this.CalibrationInfoList = ImagingResult.GetInstanceCalibrationInfoList(element.Element(ns + ImagingResult.CalibrationInfoList_Element_Name));
            {
                // When the child is missing, AnalysisPath keeps the null it started with.
                XElement analysisPath = element.Element(ns + nameof(this.AnalysisPath));
                if (analysisPath != null)
                {
                    this.AnalysisPath = ValueData<string>.GetInstance(analysisPath);
                }
            }
            {
                XElement mapParameter = element.Element(ns + nameof(this.MapParameter));
                // Missing MapParameter is stored as an explicit null.
                this.MapParameter = mapParameter != null ? MapParameter.GetInstance(mapParameter) : null;
            }
            {
                // The lookup uses the literal name SaveImageFileInfo rather than
                // nameof(ImageFileInfo), so the property name and the element name differ.
                XElement saveImageFileInfo = element.Element(ns + "SaveImageFileInfo");
                if (saveImageFileInfo != null)
                {
                    // 現行の場合
                    this.ImageFileInfo = SaveImageFileInfo.GetInstance(saveImageFileInfo);
                    // The early return skips the version 1.0 migration whenever the current child
                    // is present.
                    return;
                }
                // マイグレーション時点のバージョン１の場合「保存画像ファイル情報」を作成する
                this.ImageFileInfo = this.CreateSaveImageFileInfoFromV1(this);
            }
        }

        #region 子要素クラスのGetElement / GetInstance

        /// <summary>
        /// チャンネル情報リストクラスをXElementにする
        /// </summary>
        /// <returns>チャンネル情報リストクラスのXElement</returns>
        public XElement GetElementChannelInfoList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + ImagingResult.ChannelInfoList_Element_Name);
            // ChannelInfoList must be non-null; an empty list writes an empty wrapper element,
            // which reads back as an empty list.
            for (int i = 0; i < this.ChannelInfoList.Count; i++)
            {
                // チャンネル情報でループする
                element.Add(this.ChannelInfoList[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// チャンネル情報リストクラス要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>チャンネル情報リストクラス要素クラス</returns>
        private static List<ChannelInfo> GetInstanceChannelInfoList(XElement element)
        {
            // Every child element is parsed as a ChannelInfo, whatever its name, and the items
            // keep their document order.
            List<ChannelInfo> list = new List<ChannelInfo>();
            foreach (XElement channelInfo in element.Elements())
            {
                // 記録されているすべてのチャンネル情報でループする
                list.Add(ChannelInfo.GetInstance(channelInfo));
            }

            return list;
        }

        /// <summary>
        /// 補正取り込み処理結果リストクラスをXElementにする
        /// </summary>
        /// <returns>補正取り込み処理結果リストクラスのXElement</returns>
        public XElement GetElementCalibrationInfoList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + ImagingResult.CalibrationInfoList_Element_Name);
            // CalibrationInfoList must be non-null; items are written in list order.
            for (int i = 0; i < this.CalibrationInfoList.Count; i++)
            {
                // 補正取り込み処理結果でループする
                element.Add(this.CalibrationInfoList[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// 補正取り込みリストクラス要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>補正取り込みリストクラス要素クラス</returns>
        private static List<ChannelCalibrationInfo> GetInstanceCalibrationInfoList(XElement element)
        {
            List<ChannelCalibrationInfo> list = new List<ChannelCalibrationInfo>();
            // Every child element is parsed as a ChannelCalibrationInfo, whatever its name, and
            // the items keep their document order.
            foreach (XElement calibrationInfo in element.Elements())
            {
                // 記録されているすべての補正取り込み処理結果情報でループする
                list.Add(ChannelCalibrationInfo.GetInstance(calibrationInfo));
            }

            return list;
        }
        #endregion

        /// <summary>
        /// マイグレーション時点のバージョン１の場合「保存画像ファイル情報」を作成する
        /// </summary>
        /// <param name="result">撮像結果</param>
        /// <returns>保存画像ファイル情報</returns>
        private SaveImageFileInfo CreateSaveImageFileInfoFromV1(ImagingResult result)
        {
            // Only files whose StructVersion is exactly "1.0" are migrated. For example, a file
            // marked "2.0" that has no SaveImageFileInfo child ends up with ImageFileInfo set to
            // null.
            if (result is null || result.StructVersion != Struct_Version1_0)
            {
                return null;
            }

            // Slice images are always marked as present and SUM images as absent. MIP is marked
            // present only when the Z range of ImageDataInfo.DimensionsInfo has a Range greater
            // than zero, so both must have been read.
            return new SaveImageFileInfo()
            {
                // 強制的に全て保存
                ExistsSlice = true,
                ExistsMIP = result.ImageDataInfo.DimensionsInfo.Z.Range > 0,
                ExistsSUM = false
            };
        }

        /// <summary>
        /// ディープコピーを行い、生成したオブジェクトを返す
        /// </summary>
        /// <returns>ディープコピー後のオブジェクト</returns>
        public Object Clone()
        {
            // MemberwiseClone copies StructVersion; every reference-typed child below is replaced
            // by its own Clone result, and null stays null.
            ImagingResult clone = (ImagingResult)this.MemberwiseClone();
            clone.FileInformation = this.FileInformation == null ? null : this.FileInformation.Clone() as FileInformation;
            clone.ResultInfo = this.ResultInfo == null ? null : this.ResultInfo.Clone() as ResultInfo;
            clone.MachineInfo = this.MachineInfo == null ? null : this.MachineInfo.Clone() as MachineInfo;
            clone.ImageDataInfo = this.ImageDataInfo == null ? null : this.ImageDataInfo.Clone() as ImageDataInfo;
            // Lists are rebuilt with a clone of each item rather than copied, so adding to,
            // removing from or editing the copy's list leaves the original unchanged.
            if (this.ChannelInfoList == null)
            {
                clone.ChannelInfoList = null;
            }
            else
            {
                clone.ChannelInfoList = new List<ChannelInfo>();
                foreach (ChannelInfo chInfo in this.ChannelInfoList)
                {
                    clone.ChannelInfoList.Add(chInfo.Clone() as ChannelInfo);
                }
            }
            clone.CameraApertureResults = this.CameraApertureResults == null ? null : this.CameraApertureResults.Clone() as CameraApertureResults;
            if (this.CalibrationInfoList == null)
            {
                clone.CalibrationInfoList = null;
            }
            else
            {
                clone.CalibrationInfoList = new List<ChannelCalibrationInfo>();
                foreach (ChannelCalibrationInfo chCalInfo in this.CalibrationInfoList)
                {
                    clone.CalibrationInfoList.Add(chCalInfo.Clone() as ChannelCalibrationInfo);
                }
            }
            // AnalysisPath, MapParameter and ImageFileInfo are optional and are copied only when
            // set.
            clone.AnalysisPath = this.AnalysisPath == null ? null : this.AnalysisPath.Clone() as ValueData<string>;
            clone.MapParameter = this.MapParameter == null ? null : this.MapParameter.Clone() as MapParameter;
            clone.ImageFileInfo = this.ImageFileInfo == null ? null : this.ImageFileInfo.Clone() as SaveImageFileInfo;
            return clone;
        }
    }
}
