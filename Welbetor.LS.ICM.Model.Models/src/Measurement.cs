/*
 * Holds the state of one measurement. That state covers its protocol, its context, its description
 * text, its analysis and cell-sample folders, its report images, and which of two recording-item
 * sets (record or preview) is active. Most paths join the folder returned by the
 * GetExperimentFolderPath delegate with the active RecordingItems.FolderName, so that delegate
 * must be assigned before path-based members are read. Analyses and CellSamples are created lazily
 * and pointed at their subfolders on first read. Report images load on first read and reload after
 * OnUpdateReportFolder. MeasurementContext records run and analysis outcomes and can be rebuilt
 * from stored results, while the static classes map snap modes to Z offsets and group device
 * statuses.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models.Analysis;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 測定情報を管理するクラス
    /// </summary>
    public class Measurement
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed. ChangeDescription is raised by the Description and
        /// CurerntDescription setters; UpdateReportFolder is raised by OnUpdateReportFolder.
        /// </summary>
        public event Action ChangeDescription = () => { };
        public event Action UpdateReportFolder = () => { };
        /// <summary>
        /// 生成したインスタンスの順番を示す番号
        /// </summary>
        private static int totalInstanceNewCount = 0;

        public Measurement()
        {
            // Each construction increments the shared static counter and takes its new value, so
            // the first instance gets 1 and the second gets 2; ToString shows this number.
            totalInstanceNewCount++;
            InstanceSerialNo = totalInstanceNewCount;
        }

        /// <summary>
        /// 生成したインスタンスの順番を示す番号
        /// </summary>
        public int InstanceSerialNo { get; private set; }

        /// <summary>
        /// 測定結果画像のMeasurementUUID
        /// </summary>
        /// <remarks>撮影読込部/撮影保存部ごとのMeasurementUUID</remarks>
        private Guid measurementUUID;

        /// <summary>
        /// 測定結果画像のMeasurementUUID
        /// </summary>
        /// <remarks>撮影読込部/撮影保存部ごとのMeasurementUUID</remarks>
        public Guid MeasurementUUID
        {
            get { return measurementUUID; }
            set { measurementUUID = value; }
        }

        /// <summary>
        /// OMESum画像のMeasurementUUID
        /// </summary>
        /// <remarks>結果閲覧部/撮影保存部ごとのMeasurementUUID</remarks>
        public Guid MeasurementUUID_OmeSum { get; set; }

        /// <summary>
        /// OMEMip画像のMeasurementUUID
        /// </summary>
        /// <remarks>結果閲覧部/撮影保存部ごとのMeasurementUUID</remarks>
        public Guid MeasurementUUID_OmeMip { get; set; }

        /// <summary>
        /// MeasurementProtocol情報で保持するPlateID
        /// </summary>
        private string plateID = "NoPlateID";
        /// <summary>
        /// MeasurementProtocol情報で保持するPlateID
        /// </summary>
        public string PlateID
        {
            get { return plateID; }
            set { plateID = value; }
        }
        /// <summary>
        /// プロトコル情報の初期化
        /// </summary>
        private ProtocolProvider protocol = new ProtocolProvider();
        /// <summary>
        /// プロトコル情報を返却します
        /// </summary>
        public ProtocolProvider Protocol
        {
            get
            {
                return protocol;
            }
            set
            {
                protocol = value;
            }
        }
        /// <summary>
        /// 撮影プロトコルを返却します
        /// </summary>
        public ImagingProtocolProvider ImagingProtocol { get { return protocol.Imaging; } }
        /// <summary>
        /// 測定時のコンテキスト情報を返却します
        /// </summary>
        private MeasurementContext measurementContext;
        /// <summary>
        /// 測定時のコンテキスト情報を返却します
        /// </summary>
        public MeasurementContext MeasurementContext
        {
            get
            {
                return measurementContext;
            }
            set
            {
                measurementContext = value;
            }
        }
        /// <summary>
        /// 解析情報
        /// </summary>
        private Analyses analyses;
        /// <summary>
        /// 解析情報
        /// </summary>
        public Analyses Analyses
        {
            get
            {
                // On first read a new Analyses is stored in the field before CheckAnalysisFolder
                // runs. That method reads Analyses again, and because the field is already set it
                // gets the same object instead of recursing. If the experiment path or folder name
                // is not yet known, the check returns early and the new object keeps no directory.
                if (analyses == null)
                {
                    analyses = new Analyses();
                    this.CheckAnalysisFolder();
                }

                return analyses;
            }
            set
            {
                // Assigning directly skips the folder check that the lazy getter runs, so an
                // assigned object keeps whatever Directory it already had.
                analyses = value;
            }
        }

        /// <summary>
        /// 撮影一時停止時情報
        /// </summary>
        private CellSamples cellSamples;

        /// <summary>
        /// 撮影一時停止時情報
        /// </summary>
        public CellSamples CellSamples
        {
            get
            {
                // Same lazy pattern as Analyses: the field is set first so that
                // CheckCellSamplesFolder, which reads CellSamples again, reuses this object.
                if (cellSamples == null)
                {
                    cellSamples = new CellSamples();
                    this.CheckCellSamplesFolder();
                }

                return cellSamples;
            }
            set
            {
                cellSamples = value;
            }
        }
        /// <summary>
        /// 測定情報を利用する際の実験フォルダパス取得メソッド
        /// </summary>
        private Func<string> getExperimentFolderPath;
        /// <summary>
        /// 測定情報を利用する際の実験フォルダパス取得メソッド
        /// </summary>
        public Func<string> GetExperimentFolderPath { get => getExperimentFolderPath; set => getExperimentFolderPath = value; }
        /// <summary>
        /// 測定情報を利用する際の実験フォルダパス
        /// </summary>
        public string ExperimentFolderPath { get => GetExperimentFolderPath(); }
        /// <summary>
        /// 測定情報を利用する際の測定情報フォルダ名
        /// </summary>
        private RecordingItems recordingItems = new RecordingItems();
        /// <summary>
        /// 測定情報を利用する際の測定情報フォルダ名
        /// </summary>
        public RecordingItems RecordingItems
        {
            get { return recordingItems; }
            // Assigning here bypasses ChangeRecordingItems, so no analysis exchange takes place,
            // and IsRecordingData is true only if the assigned object is the private record set.
            set { recordingItems = value; }
        }
        /// <summary>
        /// 測定記録登録文字
        /// </summary>
        private MeasurementDescription description;

        /// <summary>
        /// 測定記録登録文字
        /// </summary>
        public MeasurementDescription Description { get =>description; set { description = value; ChangeDescription(); } }
        /// <summary>
        /// 最新の測定記録文字列
        /// </summary>
        public string CurerntDescription { 
            get 
            {
                // Returns the Text of the last entry, which is the entry EditDescription
                // overwrites; with no description or an empty list it returns an empty string.
                if (description == null || description.DescriptionList.Count == 0)
                {
                    return "";
                }
                return description.DescriptionList[description.DescriptionList.Count - 1].Text;
            }
            set 
            {
                // EditDescription already raises ChangeDescription through the Description setter
                // when it has to create a new description, so in that case this setter raises the
                // event twice. When an existing description is edited in place, only the call
                // below raises it.
                EditDescription(value);
                ChangeDescription();
            } 
        }

        /// <summary>
        /// タグリスト
        /// </summary>
        public List<string> Tags { get; set; }
        /// <summary>
        /// Starts null and is filled by either SetSourceImageInfoDic overload, so readers must
        /// expect null until one of them has run.
        /// </summary>
        private Dictionary<int, SourceImageInfo> sourceImageInfoDic;
        /// <summary>
        /// 画像取得時の情報ディクショナリ
        /// </summary>
        public Dictionary<int, SourceImageInfo> SourceImageInfoDic
        {
            get => sourceImageInfoDic; set => sourceImageInfoDic = value;
        }
        /// <summary>
        /// このクラスで文字列のエンコードを読み込み時に利用します
        /// </summary>
        private readonly Encoding encording = Encoding.UTF8;
        /// <summary>
        /// フラットフィルド補正のインスタンス
        /// </summary>
        private FlatFieldCorrection flatFieldCorrector = new FlatFieldCorrection();
        /// <summary>
        /// フラットフィルド補正のインスタンス
        /// </summary>
        public FlatFieldCorrection FlatFieldCorrector
        {
            get
            {
                return flatFieldCorrector;
            }
            set
            {
                flatFieldCorrector = value;
            }
        }
        /// <summary>
        /// CV8kMetadataCreatorのインスタンスのリスト
        /// </summary>
        private List<CV8kMetadataManager> cv8kMetaDataManagerList = new List<CV8kMetadataManager>();
        /// <summary>
        /// CV8kMetadataCreatorのインスタンスのリスト
        /// </summary>
        public List<CV8kMetadataManager> CV8kMetaDataManagerList
        {
            get { return cv8kMetaDataManagerList; }
            set { cv8kMetaDataManagerList = value; }
        }
        /// <summary>
        /// データを記録するかどうか？記録しないなら、プレビュー目的
        /// </summary>
        public bool IsRecordingData
        {
            // Compares references, not contents: it is true only while the active set is the exact
            // RecordingItemsRec instance. The initial recordingItems is a third, separate object,
            // so this stays false until ChangeRecordingItems(ERecordingMode.Rec) runs.
            get { return RecordingItems == RecordingItemsRec; }
        }
        /// <summary>
        /// 記録用の撮影記録情報
        /// </summary>
        private RecordingItems RecordingItemsRec = new RecordingItems();
        /// <summary>
        /// プレビュー用の撮影記録情報
        /// </summary>
        private RecordingItems RecordingItemsPreview = new RecordingItems();

        /// <summary>
        /// Switches the active RecordingItems between the two private sets; any mode other than Rec
        /// selects the preview set.
        /// </summary>
        public void ChangeRecordingItems(ERecordingMode recordingMode)
        {
            var oldRecordingItems = RecordingItems;

            if (recordingMode == ERecordingMode.Rec)
                RecordingItems = RecordingItemsRec;
            else
                RecordingItems = RecordingItemsPreview;

            // The exchange runs only on a real switch between two different non-null sets, and
            // only if the set being left has IsNoResetAnalysisData set. The old set is then passed
            // to ExchangeAnalysisItem on the new one. The first call also counts as a switch,
            // because the starting set is neither of the two private ones.
            if (oldRecordingItems != null && RecordingItems != null && oldRecordingItems != RecordingItems)
            {
                if (oldRecordingItems.IsNoResetAnalysisData)
                {
                    RecordingItems.ExchangeAnalysisItem(oldRecordingItems);
                }
            }
        }

        /// <summary>
        /// 記録用の細胞サンプルフォルダパス
        /// </summary>
        public string CellSampleFolderRec { get =>(RecordingItemsRec == null || RecordingItemsRec.FolderName == null) ? null : System.IO.Path.Combine(ExperimentFolderPath, RecordingItemsRec.FolderName, "CellSamples"); }

        /// <summary>
        /// 細胞サンプル用ディレクトリかどうか?
        /// </summary>
        public bool IsCellSamplesDirectory { get => RecordingItems?.FolderName == "CellSamples"; }

        /// <summary>
        /// 測定記録情報をリセットします
        /// </summary>
        public void ResetDescription()
        {
            // Goes through the Description setter, so ChangeDescription is raised and
            // CurerntDescription then reads as an empty string.
            Description = null;
        }

        /// <summary>
        /// Shares its backing field with RecordingItemsFolderName, which overwrites it whenever it
        /// resolves a folder from the image database.
        /// </summary>
        public string LastMeasurementFolderPath
        {
            get
            {
                return lastMeasurementFolderPath;
            }
            set
            {
                lastMeasurementFolderPath = value;
            }
        }

        /// <summary>
        /// Overwrites the newest entry rather than appending. If the list is empty, one entry is
        /// added first; then its date, user name (from Environment.UserName) and text are replaced.
        /// For example, with entries A and B, calling this with C leaves A and C.
        /// </summary>
        public void EditDescription(string description)
        {
            MeasurementDescription measurementDescription = Description == null ? new MeasurementDescription() : Description;
            if (measurementDescription.DescriptionList.Count == 0)
            {
                measurementDescription.DescriptionList.Add(new Description());
            }
            Description des = measurementDescription.DescriptionList[measurementDescription.DescriptionList.Count - 1];
            des.Date = DateTimeOffset.Now;
            des.User = Environment.UserName;
            des.Text = description;

            // A new object is assigned only when none existed, which raises ChangeDescription.
            // Edits to an existing description change it in place without raising the event.
            if (Description == null)
            { 
                Description = measurementDescription;
            }
        }

        public void LoadDescription()
        {
            // Reads MeasurementDescription.xml from the active recording folder; a missing file
            // returns at once and keeps the current description.
            string path = System.IO.Path.Combine(System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName), "MeasurementDescription.xml");

            if (!System.IO.File.Exists(path))
            {
                return;
            }
            try
            {
                MeasurementDescription description = MeasurementDescription.Load(path);
                this.Description = description;
            }
            catch (Exception)
            {
                // Any load error is logged with the path and then swallowed, so Description keeps
                // its previous value.
                Provider.Current.WriteLog(new TraceLog() { Information = "Measurement description read error." + path});
            }
        }

        public void SaveDescription()
        {
            // A missing description is first created as one empty-text entry stamped with the
            // current time and user. This happens even when the folder check below then skips the
            // save.
            if (Description == null)
            {
                EditDescription("");
            }
            string path = System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName);
            // The file is written only into a recording folder that already exists; no directory
            // is created here.
            if (!System.IO.Directory.Exists(path))
            {
                return;
            }
            try
            {
                string measurementDescriptionPath = System.IO.Path.Combine(path, "MeasurementDescription.xml");
                this.Description.Save(measurementDescriptionPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access-denied errors are caught, and they are shown in a message box over
                // the main window; any other save error propagates to the caller.
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Welbetor.LS.ICM.LocalizeResource.Properties.Resources.MSG_MMT_ExperimentFolder, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Builds the source image info from the flat-field corrector and the protocol. On any
        /// failure it falls back to a default built from the protocol and the corrector's
        /// IsAddingDarkValue, logs the error, and hands a wrapping exception back through ex; ex is
        /// null on success. An error thrown by the fallback itself is not caught.
        /// </summary>
        public void SetSourceImageInfoDic(out Exception ex)
        {
            SourceImageInfoCreator sourceImageInfoCreator = new SourceImageInfoCreator();
            ex = null;
            try
            {
                SourceImageInfoDic = sourceImageInfoCreator.Create(FlatFieldCorrector, Protocol);
            }
            catch (Exception e)
            {
                SourceImageInfoDic = sourceImageInfoCreator.Create(Protocol, FlatFieldCorrector.IsAddingDarkValue);
                Provider.Current.WriteLog(new HandledException { Information = "Set imageInfomation error. Setted default value.", InnerException = e });
                ex = new Exception("Set imageInfomation error. Setted default value.", e);
            }
        }

        /// <summary>
        /// Uses the same fallback scheme as the other overload, but the first attempt builds from
        /// the active recording folder and the given imaging result. The path is built inside the
        /// try, so an unassigned path delegate or a null folder name also ends in the fallback.
        /// </summary>
        public void SetSourceImageInfoDic(ImagingResult imagingResult, out Exception ex)
        {
            SourceImageInfoCreator sourceImageInfoCreator = new SourceImageInfoCreator();
            ex = null;
            try
            {
                string experimentPath = System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName);
                SourceImageInfoDic = sourceImageInfoCreator.Create(experimentPath, imagingResult, Protocol);
            }
            catch (Exception e)
            {
                SourceImageInfoDic = sourceImageInfoCreator.Create(Protocol, FlatFieldCorrector.IsAddingDarkValue);
                Provider.Current.WriteLog(new HandledException { Information = "Set imageInfomation error. Setted default value.", InnerException = e });
                ex = new Exception("Set imageInfomation error. Setted default value.", e);
            }
        }

        public void CheckAnalysisFolder()
        {
            // Returns early when the path or folder name is missing. ExperimentFolderPath invokes
            // the GetExperimentFolderPath delegate, so an unassigned delegate throws here instead
            // of returning.
            if (ExperimentFolderPath == null || RecordingItems == null || RecordingItems.FolderName == null)
            {
                return;
            }
            // On machines whose type reports IsCQV, the subfolder name comes from the
            // CellPathfinder system setting. Otherwise it is the fixed name Analyses, giving
            // <experiment>\<FolderName>\Analyses.
            string folderName = AppModel.CurrentInstance.EquipmentProvider.MachineType.IsCQV() ? AppModel.CurrentInstance.SettingProvider.System.CellPathfinderSetting.ParentFolder : "Analyses";
            System.IO.DirectoryInfo measurementFolderPath = new System.IO.DirectoryInfo(System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName, folderName));
            // DirectoryInfo.FullName makes the combined path absolute before it is stored on
            // Analyses and CheckAnalysisFolder is asked to inspect it.
            Analyses.Directory = measurementFolderPath.FullName;
            this.Analyses.CheckAnalysisFolder();
        }

        public void AddAnalysisData(string path)
        {
            // Paths that do not exist are ignored without error; an existing one is inserted at
            // index 0, so the most recently added analysis comes first.
            if (System.IO.Directory.Exists(path))
            {
                this.Analyses.Insert(0, new AnalysisData { Directory = new System.IO.DirectoryInfo(path) });
            }
        }

        public void CheckCellSamplesFolder()
        {
            if (ExperimentFolderPath == null || RecordingItems == null || RecordingItems.FolderName == null)
            {
                return;
            }
            // If the active recording folder is itself named CellSamples, it is used directly;
            // otherwise its CellSamples subfolder is used, so the path never ends in
            // CellSamples\CellSamples.
            var folderPath = IsCellSamplesDirectory ? System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName) : System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName, "CellSamples");
            System.IO.DirectoryInfo cellSamplesFolderPath = new System.IO.DirectoryInfo(folderPath);
            CellSamples.Directory = cellSamplesFolderPath.FullName;
            this.CellSamples.CheckCellSamplesFolder();
        }

        /// <summary>
        /// Date and DateT each reparse the folder name on every read, which checks the file system
        /// each time.
        /// </summary>
        public string Date
        {
            get
            {
                return ParseDate().Item1;
            }
        }

        public DateTime? DateT
        {
            get
            {
                return ParseDate().Item2;
            }
        }

        /// <summary>
        /// Parses the recording folder name, laid out as YYYYMMDD, one separator, then hhmmss, into
        /// the text YYYY/MM/DD hh:mm:ss and a DateTime. The character at index 8 and everything
        /// from index 15 on are skipped. A missing folder, a name shorter than 15 characters, or
        /// text that DateTime.TryParse rejects under the current culture all give an empty string
        /// and null.
        /// </summary>
        Tuple<string, DateTime?> ParseDate()
        {
            var result = new Tuple<string, DateTime?>("", null);
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName));
            if (!directory.Exists)
            { 
                return result;
            }

            // Fifteen characters are the minimum because the last substring reads indexes 13 and
            // 14.
            if (directory.Name.Length < 15)
            {
                return result;     
            }
            string date =directory.Name.Substring(0, 4) + "/" + directory.Name.Substring(4, 2) + "/" + directory.Name.Substring(6, 2) + " "
                + directory.Name.Substring(9, 2) + ":" + directory.Name.Substring(11, 2) + ":" + directory.Name.Substring(13, 2);
            if (DateTime.TryParse(date, out DateTime dateTime))
            {
                return new Tuple<string, DateTime?>(date, dateTime);
            }

            return result;
        }

        public string UserDefineName
        {
            get
            {
                
                return ParseUserDefine();
            }
        }

        /// <summary>
        /// Returns the part of the folder name after the date-time prefix and one more separator,
        /// starting at index 16. Names of 16 characters or fewer give an empty string. Unlike
        /// ParseDate, this does not require the folder to exist.
        /// </summary>
        string ParseUserDefine()
        {
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName));
            string userDefine = "";
            if (directory.Name.Length > 15)
            {
                userDefine = directory.Name.Substring(16);
            }

            return userDefine;
        }
        
        public string RecordingItemsFolderName
        {
            get
            {
                string recordingFolder;
                // Without an image database, the folder is built from the experiment path. With
                // one, the database's SourceFolder is returned and also stored as
                // LastMeasurementFolderPath, so this getter has a side effect.
                if (RecordingItems.ImageDatabase == null)
                {
                    recordingFolder = System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName);
                }
                else
                {
                    recordingFolder = RecordingItems.ImageDatabase.SourceFolder;
                    lastMeasurementFolderPath = recordingFolder;
                }

                return recordingFolder;
            }
        }

        public override string ToString()
        {
            // Yields "#", InstanceSerialNo, a comma and the namespace-qualified type name that
            // object.ToString returns, so the third instance starts with "#3, ".
            return "#" + InstanceSerialNo.ToString() + ", " + base.ToString();
        }

        /// <summary>
        /// Starts true, so the first read of MeasurementReportImages loads the report folder.
        /// lastMeasurementFolderPath stays empty until it is assigned or RecordingItemsFolderName
        /// resolves a database folder.
        /// </summary>
        bool doLoadingReportFolder = true;
        string lastMeasurementFolderPath = "";

        /// <summary>
        /// そのMeasurement画像をロードする必要があるかどうか
        /// </summary>
        /// <remarks>
        /// このMeasurementがアクティブ(撮影状態)になるたびにtrueにしないといけない。
        /// </remarks>
        public bool DoLoadingReportFolder
        {
            get
            {
                return doLoadingReportFolder;
            }
            // Setting true here, unlike OnUpdateReportFolder, raises no event; the reload happens
            // only on the next read of MeasurementReportImages.
            set
            {
                doLoadingReportFolder = value;
            }
        }
        public string MeasurementReportFolder
        {
            get
            {
                // The report subfolder of the active recording folder, named by
                // ReportMaker.REPORT_DIRECTORY_NAME.
                return System.IO.Path.Combine(ExperimentFolderPath, RecordingItems.FolderName, ReportMaker.REPORT_DIRECTORY_NAME);
            }
        }
        ObservableCollection<ReportImgInfo> measurementReportImages = new ObservableCollection<ReportImgInfo>();

        public ObservableCollection<ReportImgInfo> MeasurementReportImages
        {
            get
            {
                // The flag is cleared before loading, so the folder is read once per activation.
                // Even if the load throws, later reads return the current collection until the
                // flag is raised again. Six is the limit passed for the filtered list.
                if (doLoadingReportFolder)
                {
                    doLoadingReportFolder = false;
                    LoadReportImages(MeasurementReportFolder, 6);
                }

                return measurementReportImages;
            }
            set
            {
                // Replacing the collection leaves the load flag as it is; if the flag is still
                // true, the next read loads into the new instance.
                measurementReportImages = value;
            }
        }

        //フィルタされた画像のみがつまっているリスト（毎回LINQ走らせない）
        protected ObservableCollection<ReportImgInfo> measurementFilterdReportImage = new ObservableCollection<ReportImgInfo>();

        /// <summary>
        /// Virtual so a subclass can supply its own filtered list; here it exposes the field that
        /// LoadReportImages refreshes from the full list.
        /// </summary>
        public virtual ObservableCollection<ReportImgInfo> MeasurementFilterdReportImage
        {
            get
            {
                return measurementFilterdReportImage;
            }
        }

        public void LoadReportImages(string reportFolder, int maxItemCount)
        {
            // Both collections are passed by ref, so the loader and the filter update may replace
            // the objects held in the fields, not only their contents. Callers holding an earlier
            // reference may then keep the old collection.
            ReportLoader.LoadReportImages(reportFolder, null, ref measurementReportImages);
            ProcessingData.UpdateFilterList(measurementReportImages, ref measurementFilterdReportImage, maxItemCount);
        }

        public void OnUpdateReportFolder()
        {
            // The flag is set before the event is raised, so a handler that reads
            // MeasurementReportImages gets a fresh load of the folder.
            doLoadingReportFolder = true;
            UpdateReportFolder();
        }

        /// <summary>
        /// Returns null for both outputs when the active recording items have no ReportFolder.
        /// Without an AnalysisRelativePath it returns the measurement-level images and folder.
        /// Otherwise it looks for the analysis whose directory matches the combined analysis path.
        /// </summary>
        public ObservableCollection<ReportImgInfo> GetReportImages(out string reportFolder)
        {
            if (recordingItems.ReportFolder == null || recordingItems.ReportFolder == "")
            {
                reportFolder = null;
                return null;
            }
            ObservableCollection<ReportImgInfo> reportImages=null;
            if (recordingItems.AnalysisRelativePath == null || recordingItems.AnalysisRelativePath == "")
            {
                reportImages = MeasurementReportImages;
                reportFolder = MeasurementReportFolder;
            }
            else
            {
                string path = System.IO.Path.Combine(ExperimentFolderPath, recordingItems.FolderName);
                string analysisFolderPath = System.IO.Path.Combine(path, recordingItems.AnalysisRelativePath);
                Welbetor.LS.ICM.Model.Models.AnalysisData analysisData;
                if (Analyses != null)
                {
                    // Full paths are compared as exact strings, so a difference in case or a
                    // trailing separator finds nothing, and SingleOrDefault throws if two analyses
                    // share the path. Reading Analyses may also create it lazily and run
                    // CheckAnalysisFolder.
                    analysisData = Analyses.SingleOrDefault(item => item.Directory.FullName == analysisFolderPath);
                }
                else
                {
                    analysisData = null;
                }
                // When no analysis matches, the images are null but reportFolder is still set to
                // the analysis path.
                reportImages = analysisData != null ?  analysisData.ReportImages : null;
                reportFolder = analysisFolderPath;
            }
            return reportImages;
        }

    }

    /// <summary>
    /// 測定フラグの識別を表す
    /// </summary>
    [Serializable]
    public class MesurementFlag : ViewModelBase, IEquatable<MesurementFlag>
    {
        /// <summary>
        /// フラグの見出し
        /// </summary>
        private string caption;

        /// <summary>
        /// フラグの見出し
        /// </summary>
        public string Caption
        {
            get { return caption; }
            // RaisePropertyChanged from the MvvmLight base class notifies bindings on every
            // assignment, even when the value is unchanged.
            set { caption = value; RaisePropertyChanged("Caption"); }
        }

        /// <summary>
        /// フラグの種別
        /// </summary>
        private EFlagKind kind = EFlagKind.R;

        /// <summary>
        /// フラグの種別
        /// </summary>
        public EFlagKind Kind
        {
            get { return kind; }
            set { kind = value; RaisePropertyChanged("Kind"); }
        }

        /// <summary>
        /// Two flags are equal when their Kind matches; Caption is not compared, so flags of the
        /// same kind with different captions count as equal.
        /// </summary>
        public bool Equals(MesurementFlag other)
        {
            return this.Kind == other.Kind;
        }
    }
    /// <summary>
    /// 測定時のコンテキスト情報
    /// </summary>
    [Serializable]
    public class MeasurementContext
    {
        /// <summary>
        /// MTPのバージョン
        /// </summary>
        public int Revision { get { return revision; } set { revision = value; } }
        /// <summary>
        /// MTPのバージョン
        /// </summary>
        private int revision = CurrentRevision;
        /// <summary>
        /// 測定時の装着されたサンプル容器
        /// </summary>
        private SampleContainer selectedSampleContainer;
        /// <summary>
        /// 測定時の装着されたサンプル容器
        /// </summary>
        public SampleContainer SelectedSampleContainer
        {
            get { return selectedSampleContainer; }
            set { selectedSampleContainer = value; }
        }
        /// <summary>
        /// 非接触試料交換部に移動した際の装着されたサンプル容器
        /// </summary>
        private HandlingSampleContainer selectedCollectionSampleContainer;
        /// <summary>
        /// 非接触試料交換部に移動した際の装着されたサンプル容器
        /// </summary>
        public HandlingSampleContainer SelectedCollectionSampleContainer
        {
            get { return selectedCollectionSampleContainer; }
            set { selectedCollectionSampleContainer = value; }
        }
        /// <summary>
        /// 撮影時に読み込んだ付属情報
        /// </summary>
        private AttachmentProvider loadedAttachment = new AttachmentProvider();
        /// <summary>
        /// 撮影時に読み込んだ付属情報
        /// </summary>
        public AttachmentProvider LoadedAttachment
        {
            get { return loadedAttachment; }
            set { loadedAttachment = value; }
        }
        /// <summary>
        /// 非接触試料交換部に移動した際に読み込んだ付属情報
        /// </summary>
        private CollectionAttachmentProvider loadedCollectionAttachment = new CollectionAttachmentProvider();
        /// <summary>
        /// 非接触試料交換部に移動した際に読み込んだ付属情報
        /// </summary>
        public CollectionAttachmentProvider LoadedCollectionAttachment
        {
            get { return loadedCollectionAttachment; }
            set { loadedCollectionAttachment = value; }
        }
        /// <summary>
        /// 現状のレンズ倍率
        /// </summary>
        private LensMagnificationCoefficient currentMagnificationRatio;
        /// <summary>
        /// 現状のレンズ倍率
        /// </summary>
        public LensMagnificationCoefficient CurrentMagnificationRatio
        {
            get { return currentMagnificationRatio; }
            set { currentMagnificationRatio = value; }
        }
        /// <summary>
        /// マップ設定のでマップ画像を表示したいサイズを画像ピクセルサイズで指定
        /// </summary>
        public double MapViewUISize_Pixel { get; set; }
        /// <summary>
        /// マップ画像上に最低限表示する画像ピクセルサイズを指定
        /// </summary>
        public double MapViewUIMinShowSize_Pixel { get; set; }
        /// <summary>
        /// MapMarginで指定したマージンの範囲のmmサイズ数値
        /// </summary>
        public double MapMarginRange_mm { get; set; }
        /// <summary>
        /// 計測開始時刻
        /// </summary>
        public DateTime MeasurementStartedTime { get; set; }
        /// <summary>
        /// 計測終了時刻
        /// </summary>
        public DateTime MeasurementEndTime { get; set; }
        /// <summary>
        /// 正常に計測を完了した経由を表すフラグ
        /// </summary>
        public bool? HasCompleted { get; set; }
        /// <summary>
        /// 強制的な計測中止を行った経由を表すフラグ
        /// </summary>
        public bool? HasForcedRecordingExit { get; set; }
        /// <summary>
        /// 意図した計測中止を行った経由を表すフラグ
        /// </summary>
        public bool? HasStopedRecording { get; set; }
        /// <summary>
        /// 試料交換ユニットの移動エラーで中断した経由を表すフラグ
        /// </summary>
        public bool? HasExceptionExit { get; set; }
        /// <summary>
        /// 解析の開始時刻
        /// </summary>
        public DateTime? AnalysisStartedTime { get; set; }
        /// <summary>
        /// 解析の終了時刻
        /// </summary>
        public DateTime? AnalysisEndTime { get; set; }
        /// <summary>
        /// 解析がエラー無く完了した場合に trueを表す
        /// </summary>
        public bool? HasAnalysisCompleted { get; set; }
        /// <summary>
        /// 解析結果
        /// </summary>
        public EMeasurementResult? AnalysisResult { get; set; }
        /// <summary>
        /// 最終タイムポイント
        /// </summary>
        public int? LastTimePoint { get; set; }
        /// <summary>
        /// 各ウェルの総タイムポイント
        /// </summary>
        public int? TotalTimePoint { get; set; }
        ///<summary>
        /// 製品形名
        /// </summary>
        public string ProductID { get; set; }
        ///<summary>
        /// シリアルNo.
        /// </summary>
        public string SerialNumber { get; set; }
        ///<summary>
        /// システムソフトウェア(ファームウェア)バージョン
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Filled from the machine info by RestoreMeasurementContext, alongside ProductID,
        /// SerialNumber and FirmwareVersion.
        /// </summary>
        public int AutoFocusRevision { get; set; }

        /// <summary>
        /// ダイクロイックミラー
        /// </summary>
        private string dichroic = "-";
        /// <summary>
        /// ダイクロイックミラー
        /// </summary>
        public string Dichroic
        {
            get { return dichroic; }
            set { dichroic = value; }
        }
        /// <summary>
        /// フラットフィールド補正を行ったかどうか
        /// </summary>
        private bool isFlatFieldCalibration = false;
        /// <summary>
        /// フラットフィールド補正を行ったかどうか
        /// </summary>
        public bool IsFlatFieldCalibration
        {
            get { return isFlatFieldCalibration; }
            set { isFlatFieldCalibration = value; }
        }
        /// <summary>
        /// 測定時のインスタンスのタイムポイント
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int TotalImageCount { get; set; }

        /// <summary>
        ///最後に撮影した撮影モードを識別子。オートフォーカスステーションが動作しているかいなかを判定するために使用
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public EProtocolOperationMode LastRecordingOperation { get; set; }

        /// <summary>
        /// 撮影に使用したレンズ最上位点
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Func<Position> GetLensTopLimitMOrg { get; set; }
        /// <summary>
        /// 測定に使用したオートフォーカス最上位点
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Func<Position> GetAfSerchTopLimitMOrg { get; set; }
        /// <summary>
        /// 測定に使用したサンプルステージ原点
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Func<Position> GetZ0PosMOrg{ get; set; }

        /// <summary>
        /// 保存画像情報返却します
        /// </summary>
        private SaveImageFileInfo outputImageInfo;
        /// <summary>
        /// 測定情報から生成された画像情報クラスを返却します
        /// </summary>
        public SaveImageFileInfo OutputImageInfo
        {
            get { return outputImageInfo; }
            set { outputImageInfo = value; }
        }
        /// <summary>
        /// ImagingResultから、該当する測定時のオブジェクトを復元する
        /// </summary>
        /// <param name="imagingResult">ImagingResult</param>
        /// <param name="analysisResult">AnalysisResult</param>
        /// <param name="attachmentProvider">サンプル容器のコード値から取得したAttachmentData</param>
        /// <param name="container">サンプル容器情報</param>
        /// <param name="magnificationRatio">レンズ倍率情報</param>
        /// <param name="templateMapParameter">機器のマップ設定</param>
        /// <param name="outputImageInfo">保存画像情報</param>
        /// <param name="timelapsetype">タイムラプス設定で表現される設定を保持する列挙型</param>
        /// <returns>復元されたMeasurementContext</returns>
        public static MeasurementContext RestoreMeasurementContext(ImagingResult imagingResult, AnalysisResult analysisResult,
            AttachmentProvider attachmentProvider, SampleContainer container,
            LensMagnificationCoefficient magnificationRatio, MapParameter templateMapParameter, OutputImageInfo outputImageInfo, ETimelapseSelectType timelapsetype)
        {
            // HasCompleted and HasStopedRecording are set as exact opposites from the same Result,
            // so any result other than Completed counts as stopped.
            MeasurementContext measurementContext = new MeasurementContext()
            {
                LoadedAttachment = attachmentProvider,
                SelectedSampleContainer = container,
                IsFlatFieldCalibration = imagingResult.ImageDataInfo.IsFlatFieldCalibration,
                ProductID = imagingResult.MachineInfo.ProductID,
                SerialNumber = imagingResult.MachineInfo.SerialNumber,
                FirmwareVersion = imagingResult.MachineInfo.FirmwareVersion,
                AutoFocusRevision = imagingResult.MachineInfo.AutoFocusRevision,
                CurrentMagnificationRatio = magnificationRatio,
                TotalTimePoint = imagingResult.ImageDataInfo.TotalTimePoint,
                LastTimePoint = imagingResult.ImageDataInfo.LastTimePoint,
                MeasurementStartedTime = imagingResult.ResultInfo.BeginTime.LocalDateTime,
                MeasurementEndTime = imagingResult.ResultInfo.EndTime.LocalDateTime,
                HasCompleted = imagingResult.ResultInfo.Result == EMeasurementResult.Completed,//正常に計測を完了した
                HasStopedRecording = imagingResult.ResultInfo.Result != EMeasurementResult.Completed//Result列挙体が0以外なら何らかの不正な終了方法で測定が終わっている
            };
            //強制終了のフラグ
            measurementContext.HasForcedRecordingExit = imagingResult.ResultInfo.Result == EMeasurementResult.Stopped ||
                imagingResult.ResultInfo.Result == EMeasurementResult.UnexpectedAbort;
            // HasForcedRecordingExit, set just above, covers both Stopped and UnexpectedAbort,
            // while HasExceptionExit is true only for UnexpectedAbort.
            measurementContext.HasExceptionExit = imagingResult.ResultInfo.Result == EMeasurementResult.UnexpectedAbort;
            // Map view sizes come from the result's own MapParameter when it exists and from the
            // equipment template otherwise.
            measurementContext.MapViewUISize_Pixel = imagingResult.MapParameter != null ? imagingResult.MapParameter.MapViewUISize : templateMapParameter.MapViewUISize;
            measurementContext.MapViewUIMinShowSize_Pixel = imagingResult.MapParameter != null ? imagingResult.MapParameter.MapViewUIMinShowSize : templateMapParameter.MapViewUIMinShowSize;
            // The margin has no template fallback: it is 0 when the result has no MapParameter or
            // its MapMargin is null.
            measurementContext.MapMarginRange_mm = imagingResult.MapParameter != null ? (imagingResult.MapParameter.MapMargin ?? 0) : 0;
            // A supplied OutputImageInfo takes precedence over the image file info stored in the
            // imaging result.
            measurementContext.outputImageInfo = outputImageInfo != null ? outputImageInfo.ImageFileInfo : imagingResult.ImageFileInfo;
            if (timelapsetype == ETimelapseSelectType.Normal)
            {
                // For a normal timelapse, a run that ended Stopped or UnexpectedAbort has its last
                // time point reduced by one, and the value is then clamped to at least 1. For
                // example, 5 with Stopped gives 4, and 1 with Stopped gives 0 and then 1. A null
                // LastTimePoint makes tp null, which fails the test above zero and also yields 1.
                int offset = imagingResult.ResultInfo.Result == EMeasurementResult.Stopped || imagingResult.ResultInfo.Result == EMeasurementResult.UnexpectedAbort ? -1 : 0;
                int? tp = measurementContext.LastTimePoint + offset;
                measurementContext.LastTimePoint = tp > 0 ? tp : 1;
            }

            //解析情報
            if (analysisResult != null)
            {
                // Without an analysis result the four analysis fields stay null, the same state
                // ResetAnalysisInfo produces.
                measurementContext.AnalysisStartedTime = analysisResult.ResultInfo.BeginTime.LocalDateTime;
                measurementContext.AnalysisEndTime = analysisResult.ResultInfo.EndTime.LocalDateTime;
                measurementContext.HasAnalysisCompleted = analysisResult.ResultInfo.Result == EMeasurementResult.Completed;
                measurementContext.AnalysisResult = analysisResult.ResultInfo.Result;
            }

            return measurementContext;
        }

        /// <summary>
        /// このクラスを指定したファイルパスにシリアライズして保存をします
        /// </summary>
        /// <param name="folderPath">保存フォルダパス</param>
        public void Save(string folderPath)
        {
            // DefaultPath is static, so it sets the location shared by every
            // Serializer<MeasurementContext>. It is assigned before the serializer is created and
            // saved, and it stays set after this call returns.
            Serializer<MeasurementContext>.DefaultPath = folderPath;
            Serializer<MeasurementContext> serializer = new Serializer<MeasurementContext>(this);
            serializer.Save();
        }

        /// <summary>
        ///　測定・解析情報の一部を初期化
        /// </summary>
        public void ResetAnalysisInfo()
        {
            // Clears only the fields filled from an AnalysisResult; measurement times, outcome
            // flags and time points are kept.
            HasAnalysisCompleted = null;
            AnalysisStartedTime = null;
            AnalysisEndTime = null;
            AnalysisResult = null;
        }
        /// <summary>
        /// 現在のリビジョン数です
        /// </summary>
        public static readonly int CurrentRevision = 1;
    }

    /// <summary>
    /// スナップ位置を指定するネーミングの対称範囲
    /// </summary>
    public static class SnapModeEnumExtendMethod
    {
        /// <summary>
        /// Maps each supported SnapMode to the ZSetting property that gives its relative Z offset;
        /// only Top, Center and Bottom have entries.
        /// </summary>
        private static Dictionary<SnapMode, Func<ZSetting, decimal>> zSnapPosDic = new Dictionary<SnapMode, Func<ZSetting, decimal>>
        {
            { SnapMode.Top, zRange => zRange.TopRel_um },
            { SnapMode.Center, zRange => zRange.CenterRel_um },
            { SnapMode.Bottom, zRange => zRange.BottomRel_um }
        };
        /// <summary>
        /// スナップ位置を指定するSnapModeを元に、被写界深度の上部、中部、下部の何れかの範囲を返却します
        /// </summary>
        /// <param name="snapMode">スナップ位置を指定する、機器上の対称範囲</param>
        /// <param name="setting">Z設定</param>
        /// <returns>被写界深度の上部、中部、下部の何れかの範囲</returns>
        public static decimal GetZRelFromSnapMode(this SnapMode snapMode, ZSetting setting)
        {
            // A SnapMode without an entry makes the dictionary indexer throw KeyNotFoundException.
            return zSnapPosDic[snapMode](setting);
        }
    }
    /// <summary>
    /// 機器測定動作状態の拡張メソッド
    /// </summary>
    public static class EMeasurementStatusExtensions
    {
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdelOrInitial(this EMeasurementStatus status)
        {
            // Each "is" check is a constant pattern and works as an equality test on the enum
            // value.
            return status is EMeasurementStatus.Idle || status is EMeasurementStatus.Initial;
        }
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdleOrPaused(this EMeasurementStatus status)
        {
            return status is EMeasurementStatus.Idle || status is EMeasurementStatus.Paused;
        }
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdleOrPausedOrInitial(this EMeasurementStatus status)
        {
            // Built on IsIdleOrPaused, so it is true for Idle, Paused or Initial.
            return status.IsIdleOrPaused() || status is EMeasurementStatus.Initial;
        }
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdleOrPausedOrRecordingIdle(this EMeasurementStatus status)
        {
            // True for Idle, Paused or RecordingIdle.
            return status.IsIdleOrPaused() || status is EMeasurementStatus.RecordingIdle;
        }
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdleOrPausedOrSampling(this EMeasurementStatus status)
        {
            // True for Idle, Paused or Sampling.
            return status.IsIdleOrPaused() || status is EMeasurementStatus.Sampling;
        }
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdleOrPausedOrRecordingIdleOrSampling(this EMeasurementStatus status)
        {
            // Combines the two helpers, so it is true for Idle, Paused, RecordingIdle or Sampling.
            return status.IsIdleOrPausedOrRecordingIdle() || status is EMeasurementStatus.Sampling;
        }
        /// <summary>
        /// 機器のステータスが該当する場合に trueを返却する。
        /// </summary>
        /// <param name="status">機器のステータス</param>
        /// <returns>機器のステータスが該当する場合に trueを返却する。</returns>
        public static bool IsIdle(this EMeasurementStatus status)
        {
            return status is EMeasurementStatus.Idle;
        }

        /// <summary>
        /// 機器の接続ステータスを判断する
        /// </summary>
        /// <param name="status">機器の接続ステータス</param>
        /// <returns>機器の接続ステータスが該当する場合に trueを返却する</returns>
        public static bool IsConnected(this EEcquipmentStatus status)
        {
            // Only Connected returns true; every other equipment status returns false.
            return status is EEcquipmentStatus.Connected;
        }
    }
}
