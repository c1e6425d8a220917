/*
 * Runs a per-field image analysis pipeline and stores its results: object detection, object
 * linking, feature calculation, index updates, region files and feature database rows. Initialize
 * converts the protocol, and a protocol compiler turns it into ordered action lists. For each
 * field those actions share one string-keyed object dictionary. In simple analysis only detection
 * runs, and preview image pairs are returned instead of database writes. Callers queue channel
 * image stacks with DoAnalysisWork onto a lazily created worker, which runs AnalysisImageObject
 * for each stack in turn. Abort sets a flag that every action loop checks after each step, and
 * Dispose queues CompletedJob behind pending work before waiting for the worker and releasing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Analysis.ImageProcessing;

using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Data;

using Arr = Welbetor.LS.ICM.Analysis.ImageAnalyzing.ImageAnalyzerProtocolCompiler;
using ArrInfo = Welbetor.LS.ICM.Analysis.ImageAnalyzing.ImageAnalyzingInformation;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// Holds state shared across all fields of a run: the compiled action lists, per-well
    /// object-number generators, each well's first timestamp and elapsed time, and the field count
    /// per well that decides when well statistics are calculated.
    /// </summary>
    public class ImageAnalyzer
    {
        /// <summary>
        /// Delegates all setup to the other constructor with doCalcWellsDataWithAll false. It then
        /// marks the analyzer running and replaces the region writer with the given action, so
        /// region data goes to the caller instead of being saved directly. Initialize has already
        /// run by then and does not use the writer.
        /// </summary>
        public ImageAnalyzer(MeasurementProtocol protocol, FeatureDB feaDB, IAnalysisPreviewData predata,
            Action<RegionData> setBinaryWriter, RegionPathCreator pathCreator, Dictionary<int, UnitConverter> channelUnitConverter,
            Dictionary<int, SourceImageInfo> sourceImageInfoDic, int processorCount) : this(protocol, feaDB, predata,
            pathCreator, channelUnitConverter, sourceImageInfoDic, false, processorCount)
        {
            isRunning = true;
            isStopping = false;
            SetRegionWriter = setBinaryWriter;
        }

        /// <summary>
        /// Subscribes the four logging handlers to its own events before Initialize runs, so the
        /// start and step messages Initialize raises reach the trace log. A processor count below 1
        /// is clamped; for example 0 or -3 become 1. The default region writer saves each region
        /// straight to its path.
        /// </summary>
        public ImageAnalyzer(MeasurementProtocol protocol, FeatureDB feaDB, IAnalysisPreviewData predata,
            RegionPathCreator pathCreator, Dictionary<int, UnitConverter> channelUnitConverter,
            Dictionary<int, SourceImageInfo> sourceImageInfoDic, bool doCalcWellsDataWithAll, 
            int processorCount = 1, bool simpleAnalysis = false)
        {
            isAnalyzing = false;
            isAborting = false;

            this.InformationMessageEvent += ImageAnalyzer_InformtionMessageEvent;
            this.DetailsInformationMessageEvent += ImageAnalyzer_DetailsInformtionMessageEvent;
            this.ExceptionMessageEvent += ImageAnalyzer_ExceptionMessageEvent;
            this.AbortedAnalysisEvent += ImageAnalyzer_AbortedAnalysisEvent;

            this.DoCalcWellsDataWithAll = doCalcWellsDataWithAll;

            this.processorCount = processorCount < 1 ? 1 : processorCount;
            this.simpleAnalysis = simpleAnalysis;
            this.analysisPreData = predata;
            this.SetRegionWriter = WriteRegion;
            Initialize(protocol, feaDB, pathCreator, channelUnitConverter, sourceImageInfoDic);

        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when no
        /// caller has subscribed.
        /// </summary>
        public event Action<ImageAnalyzer> CompletedJob = obj => { };
        public event Action<object, string, string> InformationMessageEvent = (obj, method, message) => { };
        public event Action<object, string, string, int> DetailsInformationMessageEvent = (obj, method, message, progress) => { };
        public event Action<object, string, string, Exception> ExceptionMessageEvent = (obj, method, message, exception) => { };
        public event Action<object, string, string> AbortedAnalysisEvent = (obj, method, message) => { };
        public event Action<object, OneFieldCompleted> OneFieldCompletedEvent =
            (obj, info) => { };

        /// <summary>
        /// Here it is used to release image data held in the object dictionary after each field,
        /// and Abort and ResetAbortFlag toggle its stop flag.
        /// </summary>
        private ImageProcessor imageProcessorPixel = new ImageProcessor();

        /// <summary>
        /// Filled when feature settings are compiled: for each object table, the feature columns
        /// whose arrays CreateFeatureDBWritingList reads from the object dictionary.
        /// </summary>
        Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic = new Dictionary<TableInfo, List<ColumnInfo>>();
        /// <summary>
        /// Maps link node names to detection names; it is also placed in each field's object
        /// dictionary under LinkNameToDetectNameDic for the compiled actions.
        /// </summary>
        Dictionary<string, string> linkNameToObjectName = new Dictionary<string, string>();
        /// <summary>
        /// Maps detection names to their link tree name; WriteRegion uses it to choose which
        /// detections to save and to find their LinkTrees entry.
        /// </summary>
        Dictionary<string, string> objectNameToTreeName = new Dictionary<string, string>();

        /// <summary>
        /// When true, every executed action reports its name through
        /// DetailsInformationMessageEvent.
        /// </summary>
        private bool doDetailsInformtionMessageEvent = true;

        /// <summary>
        /// Action lists built by the protocol compiler and run in list order against the shared
        /// object dictionary. Detection is filled in both modes; the other lists only when simple
        /// analysis is off.
        /// </summary>
        List<IUpdateObjectDicAction> objectDetectionList = new List<IUpdateObjectDicAction>();
        List<IImageProcessorAction> objectLinkList = new List<IImageProcessorAction>();
        List<IUpdateObjectDicAction> featureCalculationList = new List<IUpdateObjectDicAction>();

        List<FeatureDBWriteLinkDataAction> writeLinkDataList = new List<FeatureDBWriteLinkDataAction>();

        List<IUpdateObjectDicAction> updateIndicesList = new List<IUpdateObjectDicAction>();

        Dictionary<string, TableInfo> objectNameToTable = new Dictionary<string, TableInfo>();
        /// <summary>
        /// Object-number generators keyed by well ID and object name, so each well counts its
        /// objects separately. Entries are created in InitializeWellInfo and reset once a well's
        /// statistics are queued.
        /// </summary>
        Dictionary<Tuple<int, string>, IDGenerator> objectNameToOIDGenerator =
            new Dictionary<Tuple<int, string>, IDGenerator>();
        /// <summary>
        /// The first timestamp seen for each well and the milliseconds elapsed since it; both are
        /// passed to the well statistics action.
        /// </summary>
        Dictionary<int, DateTimeOffset> dateTimeWithWellID = new Dictionary<int, DateTimeOffset>();
        Dictionary<int, int> elapsedTimeWithWellID = new Dictionary<int, int>();

        public MeasurementProtocol MeasurementProtocol { get { return this.measurementProtocol; } }
        public FeatureDB FeatureDB { get { return this.featureDB; } }
        public RegionPathCreator RegionPathCreator { get { return this.regionPathCreator; } }
        public Dictionary<int, UnitConverter> ChannelUnitConverter { get { return this.channelUnitConverter; } }
        public Dictionary<int, SourceImageInfo> SourceImageInfoDic { get { return this.sourceImageInfoDic; } }

        public bool DoDetailsInformtionMessageEvent
        {
            get { return doDetailsInformtionMessageEvent; }
            set { this.doDetailsInformtionMessageEvent = value; }
        }

        public bool DoCalcWellsDataWithAll
        {
            get { return this.doCalcWellsDataWithAll; }
            set { this.doCalcWellsDataWithAll = value; }
        }

        public bool SimpleAnalysis
        {
            get { return this.simpleAnalysis; }
        }
        
        // マルチコアによる並列処理を行うための処理数、コア数
        public int ProcessorCount
        {
            get { return this.processorCount; }
        }

        /// <summary>
        /// Used as the log name for the worker's wait timings.
        /// </summary>
        private string Name { get { return typeof(ImageAnalyzer).Name; } }

        #region Method

        /// <summary>
        /// Sets the flag that every Execute loop checks after each action, and tells the pixel
        /// processor and each channel's processor to stop. The running action is not interrupted
        /// here; the loop throws AbortedException once that action returns.
        /// </summary>
        public void Abort()
        {
            this.isAborting = true;

            if (imageProcessorPixel != null)
            {
                this.imageProcessorPixel.IsStoping = true;
            }

            if (this.imageAnalyzingMethodsDic != null)
            {
                foreach (ImageAnalyzingMethods method in this.imageAnalyzingMethodsDic.Values)
                {
                    method.ImageProcessor.IsStoping = true;
                }
            }
        }

        /// <summary>
        /// Clears the abort flag and the processors' stop flags so later fields can run. Without
        /// it, every field after an Abort ends after its first action.
        /// </summary>
        public void ResetAbortFlag()
        {
            this.isAborting = false;

            if (imageProcessorPixel != null)
            {
                this.imageProcessorPixel.IsStoping = false;
            }

            if (this.imageAnalyzingMethodsDic != null)
            {
                foreach (ImageAnalyzingMethods method in this.imageAnalyzingMethodsDic.Values)
                {
                    method.ImageProcessor.IsStoping = false;
                }
            }
        }

        /// <summary>
        /// Converts a one-based number to spreadsheet-style letters by repeatedly taking (num - 1)
        /// mod 26 as the next letter from the right. Example: 28 gives n 27, letter B, num 1; then
        /// n 0, letter A; result AB. 26 gives Z and 27 gives AA. Zero or a negative number throws.
        /// </summary>
        private string NumberToAlphabet(int number)
        {
            if (number < 1)
            {
                throw new ArgumentOutOfRangeException("number", "More than 1 is necessary.");
            }

            StringBuilder sb = new StringBuilder();
            char d = 'A';
            int alphabetCount = 26;
            int num = number;
            while (num > 0)
            {
                int n = num - 1;
                char c = (char)(d + n % alphabetCount);
                sb.Insert(0, c);
                num = n / alphabetCount;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Picks the image whose description identifies the field, using the first channel listed
        /// in channelOfImagesCheck. It also reports zCount: that channel's check count for all Z
        /// slices, or 0 for MIP or Sum. Any other Z target leaves the image null and throws
        /// ArgumentException; an empty check dictionary makes First throw.
        /// </summary>
        private ImageDescription GetImageDescription(ChannelImageStack<YCVImage> chYCVImg, out int zCount)
        {
            YCVImage yCVImage = null;
            zCount = 0;
            int measuredChannel = this.channelOfImagesCheck.Keys.First();
            // For MIP and Sum the projected image of the stack is used instead of any single
            // slice.
            ZTargetType zTarget = this.measurementProtocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;
            switch (zTarget)
            {
                case ZTargetType.AllData:
                    // For all Z slices the description comes from Z index 1. If that slice is
                    // missing, yCVImage stays null and the method throws below.
                    chYCVImg[measuredChannel].TryGetValue(1, out yCVImage);
                    zCount = channelOfImagesCheck[measuredChannel].Item2;
                    break;
                case ZTargetType.MIP:
                    yCVImage = chYCVImg[measuredChannel].MIPImage;
                    zCount = 0;
                    break;
                case ZTargetType.Sum:
                    yCVImage = chYCVImg[measuredChannel].SumImage;
                    zCount = 0;
                    break;
                default:
                    break;
            }
            if (yCVImage == null)
            {
                throw new ArgumentException("No Image", "chYCVImg");
            }

            return yCVImage.Description;
        }

        // 初期化とコンパイル関係
        public void Initialize(MeasurementProtocol protocol, FeatureDB feaDB, RegionPathCreator pathCreator, Dictionary<int, UnitConverter> unitConverter,
            Dictionary<int, SourceImageInfo> sourceImageInfoDic)
        {
            // The order of steps matters. The protocol is converted first. The per-channel methods
            // and their delegate table must exist before the compiler is built. The FeatureDB
            // tables must exist before feature settings are compiled against them. Any failure is
            // logged through ExceptionMessageEvent and rethrown, so a constructor call fails as
            // well.
            var currMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;

            try
            {
                this.InformationMessageEvent(this, currMethod, "Start");
                // 計測プロトコルを変換する
                this.measurementProtocol = ProtocolConverter.ConvertMeasurementProtocol(protocol, this.simpleAnalysis);

                this.featureDB = feaDB;
                this.regionPathCreator = pathCreator;
                this.channelUnitConverter = unitConverter;
                this.sourceImageInfoDic = sourceImageInfoDic;

                this.objectNameToTable.Clear();
                // 解析に必要となるパラメータセットを容易するセットアップ
                this.imageAnalyzingMethodsDic = new Dictionary<int, ImageAnalyzingMethods>();
                // One ImageAnalyzingMethods is created per channel key of the unit converter. A
                // channel missing from sourceImageInfoDic, or a null dictionary, gets null source
                // info.
                foreach (var item in unitConverter)
                {
                    SourceImageInfo info = (sourceImageInfoDic != null && sourceImageInfoDic.ContainsKey(item.Key)) ?
                        sourceImageInfoDic[item.Key] : null;
                    this.imageAnalyzingMethodsDic[item.Key] = new ImageAnalyzingMethods(item.Value, info, this.ProcessorCount);
                }
                this.InformationMessageEvent(this, currMethod, "Create ImageAnalizing Methods");
                var imageAnalyzingMethodsDelDic = InitializeImageAnalizingMethodsDelDic(this.imageAnalyzingMethodsDic);
                this.InformationMessageEvent(this, currMethod, "Initialize Protocol Compiler");
                protocolCompiler = new ImageAnalyzerProtocolCompiler(this.imageAnalyzingMethodsDic, this.sourceImageInfoDic);

                this.objectDetectionList = new List<IUpdateObjectDicAction>();
                this.featureCalculationList = new List<IUpdateObjectDicAction>();
                if (!this.simpleAnalysis)
                {
                    this.InformationMessageEvent(this, currMethod, "Initialize FeatureDB");
                    // 特徴量収集を実行する際は、解析で必要となるColumnやTableを事前にDBに用意しておく。
                    ResultObj result_FeatureDB_Initialize = this.featureDB.Initialize(this.measurementProtocol.AnalysisProtocol);
                    // A failed result without an exception is not treated as an error, and
                    // initialization continues.
                    if (!result_FeatureDB_Initialize.Result && result_FeatureDB_Initialize.Exception != null)
                    {
                        throw result_FeatureDB_Initialize.Exception;
                    }
                    // Begin and end times are both set to the current time, and the DB version
                    // string is fixed here.
                    DBInfo info = new DBInfo()
                    {
                        DBVersion = "2",
                        SoftwareVersion = VersionInfoCollecter.AssemblyVersion,
                        AnalysisUser = Environment.UserName,
                        BeginAnalysisTime = DateTimeOffset.Now,
                        EndAnalysisTime = DateTimeOffset.Now,
                        ProtocolName = this.measurementProtocol.ProtocolInformation.Name
                    };

                    ResultObj result_FeatureDB_SetFeatureDBInfo = this.featureDB.SetFeatureDBInfo(info);
                    if (!result_FeatureDB_SetFeatureDBInfo.Result && result_FeatureDB_SetFeatureDBInfo.Exception != null)
                    {
                        throw result_FeatureDB_SetFeatureDBInfo.Exception;
                    }
                }

                // 免除処理に利用するチャネル存在確認用のTupleを作っておく
                this.channelOfImagesCheck = AnalysisProtocolValidator.GetChannelCheckFunctionDic(this.measurementProtocol);

                #region Compile

                // Initにある必要なYCVImageをIImageDataに変換する
                this.InformationMessageEvent(this, currMethod, "Interpret Preprocess");
                // Preprocessing and detection actions are appended to the same
                // objectDetectionList, so the conversion of images into image data runs before any
                // detection in each field.
                this.protocolCompiler.InterpretYCVImageToIImageDataConvertor(this.measurementProtocol, imageAnalyzingMethodsDelDic,
                    AnalysisProtocolValidator.GetAnalysisUsedChannel(this.measurementProtocol.AnalysisProtocol), ref this.objectDetectionList);

                // DetectionListの解釈
                this.InformationMessageEvent(this, currMethod, "Interpret Object Detect Setting List");
                this.protocolCompiler.InterpretObjectDetectSettingList(this.measurementProtocol.AnalysisProtocol.ObjectDetectSettingList,
                    imageAnalyzingMethodsDelDic, AnalysisProtocolValidator.GetAnalysisUsedChannel(this.measurementProtocol.AnalysisProtocol),
                    ref this.objectDetectionList);

                if (!this.simpleAnalysis)
                {
                    // ObjectLinkSettingの解釈
                    this.InformationMessageEvent(this, currMethod, "Interpret Object Link Setting");
                    // Returns the template link tree and fills the link action list and both name
                    // maps. The node path is derived from the tree only when a tree exists.
                    this.templateLinkTree = this.protocolCompiler.InterpretObjectLinkSetting(this.measurementProtocol.AnalysisProtocol.ObjectLinkSetting,
                        imageAnalyzingMethodsDelDic, ref this.objectLinkList, ref this.linkNameToObjectName, ref this.objectNameToTreeName);

                    this.templateNodePath = this.templateLinkTree != null ? this.templateLinkTree.CreateNodePath() : null;
                    this.InformationMessageEvent(this, currMethod, "Interpret Feature Setting");
                    // FeatureCalculationSettingの解釈
                    this.objectTableColumnDic = this.protocolCompiler.InterpretFeatureSetting(this.featureDB, imageAnalyzingMethodsDelDic,
                        this.measurementProtocol.AnalysisProtocol.ObjectLinkSetting, this.measurementProtocol.AnalysisProtocol.FeatureSetting.TargetNodeType,
                        ref this.featureCalculationList);

                    // あらかじめDBに登録されているLink情報を参照する場合はList<int>を登録。
                    this.InformationMessageEvent(this, currMethod, "Interpret Object Link Setting From DB");
                    // Appends the actions that write link data for each field to
                    // writeLinkDataList.
                    this.protocolCompiler.InterpretObjectLinkSettingFromDB(this.featureDB, ref writeLinkDataList);
                    this.InformationMessageEvent(this, currMethod, "Create ID Generator");
                    // The keys of the returned UID generator map are the object names used for the
                    // per-well object-number generators and for the OIDGENERATOR entries of each
                    // field.
                    this.objectNameToUIDGenerator = this.protocolCompiler.CreateUIDGeneratorAndAction(this.measurementProtocol.AnalysisProtocol,
                        imageAnalyzingMethodsDelDic, this.linkNameToObjectName, ref this.updateIndicesList);
                    this.objectNameToTable = this.protocolCompiler.GetObjectNameToTablePrefix(this.measurementProtocol.AnalysisProtocol,
                        this.objectTableColumnDic, this.linkNameToObjectName);

                    this.InformationMessageEvent(this, currMethod, "Initialize Well Info");
                    // Comes after CreateUIDGeneratorAndAction, because each well's generators are
                    // created from the UID generator keys.
                    this.InitializeWellInfo();
                }
                #endregion
            }
            catch (Exception exp)
            {
                this.ExceptionMessageEvent(this, currMethod, "Initialize Error", exp);
                throw exp;
            }
        }

        /// <summary>
        /// Builds, for each channel, a map from information key to that channel's delegate, using
        /// the key set returned by ImageAnalyzingInformation.Get. Every key needs a delegate for
        /// every channel, or the DelegateDic lookup throws.
        /// </summary>
        private Dictionary<int, Dictionary<string, Delegate>> InitializeImageAnalizingMethodsDelDic(Dictionary<int, ImageAnalyzingMethods> anaDic)
        {
            Dictionary<int, Dictionary<string, Delegate>> ret = new Dictionary<int, Dictionary<string, Delegate>>();
            if (anaDic == null)
            {
                throw new ArgumentException("Invalid Parameter", "anaDic");
            }

            Dictionary<string, InformationType> infoTypeDic = ArrInfo.Get(anaDic);
            foreach (int ch in anaDic.Keys)
            {
                // Dictionary<'対象画像・結果データ情報', メソッド>
                ret[ch] = new Dictionary<string, Delegate>();
                foreach (var infoPair in infoTypeDic)
                {
                    ret[ch][infoPair.Key] = infoPair.Value.DelegateDic[ch];
                }
            }

            return ret;
        }

        /// <summary>
        /// Inserts one well row per protocol well inside a single transaction and records the field
        /// count for the well ID the database assigns. The measurement ID and the row argument are
        /// fixed at 1, and the well type at Cell. Example: row 2, column 5 is stored as B05.
        /// </summary>
        private void InitializeWellInfo()
        {
            int measurementID = 1;
            int row = 1;
            this.numFieldsOnWell = new Dictionary<int, int>();
            this.featureDB.BeginTransactionFeatureDB();

            Wells wells = this.measurementProtocol.ImagingProtocol.Wells;
            foreach (Well well in wells)
            {
                int col = well.Column;
                int rowIndex = well.Row;
                string plateWellNumber = NumberToAlphabet(rowIndex) + col.ToString("00");
                string wellType = "Cell";
                var wellResult = this.featureDB.InsertWellInfo(measurementID, col, rowIndex, plateWellNumber, row, wellType, null);
                int autoID = (int)wellResult.AutoSetID.Value;
                // The field count is looked up at the auto ID less one, so auto ID 1 maps to
                // position 0 of Wells.
                this.numFieldsOnWell[autoID] = wells.GetFieldCount(autoID - 1);
                this.InitializeObjectNameToOIDGenerator(autoID);
            }

            this.featureDB.EndTransactionFeatureDB();
        }

        /// <summary>
        /// あるWellのFeatureテーブルのID-objectTable間コネクタのID
        /// </summary>
        /// <param name="wellID"></param>
        private void InitializeObjectNameToOIDGenerator(int wellID)
        {
            // Dictionary.Add throws if the same well and object name pair is already present, so
            // each well can be initialized only once per analyzer.
            foreach (var objName in this.objectNameToUIDGenerator.Keys)
            {
                Tuple<int, string> key = new Tuple<int, string>(wellID, objName);
                this.objectNameToOIDGenerator.Add(key, new IDGenerator());
            }
        }
        #endregion

        #region 画像データの取得と特徴量収集処理の実行、保存

        /// <summary>
        /// Only values implementing IImageData, found by interface name, are released through the
        /// pixel processor; other values are left to the garbage collector. The caller's reference
        /// is then replaced by a new empty dictionary.
        /// </summary>
        private void ReleaseObjectDic(ref Dictionary<string, object> objectDic)
        {
            foreach (var obj in objectDic.Values)
            {
                if (obj != null && obj.GetType().GetInterface("IImageData") == typeof(IImageData))
                {
                    this.imageProcessorPixel.ReleaseIImageData((IImageData)obj);
                }
            }

            objectDic = new Dictionary<string, object>();
        }

        /// <summary>
        /// Runs the detection actions in order, each reading and writing the shared dictionary.
        /// Progress is i * 100 / count, so with 4 actions it reports 0, 25, 50 and 75 and never
        /// 100.
        /// </summary>
        private void ExecuteObjectDetection(ref Dictionary<string, object> objectDic)
        {
            for (int i = 0; i < this.objectDetectionList.Count; i++)
            {
                if (this.doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, MethodInfo.GetCurrentMethod().Name, this.objectDetectionList[i].ToString(),
                        i * 100 / this.objectDetectionList.Count);
                }

                this.objectDetectionList[i].Execution(ref objectDic);
                // The abort flag is checked only after an action finishes, and the
                // AbortedException names that last finished action.
                if (this.isAborting)
                {
                    throw new AbortedException("Finished " + this.objectDetectionList[i].ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Runs the link actions in order; the detail event always reports progress 0 here, as it
        /// does in the loops that follow.
        /// </summary>
        private void ExecuteObjectLink(ref Dictionary<string, object> objectDic)
        {
            for (int i = 0; i < this.objectLinkList.Count; i++)
            {
                if (this.doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, MethodInfo.GetCurrentMethod().Name, this.objectLinkList[i].ToString(), 0);
                }

                this.objectLinkList[i].Execution(ref objectDic);
                if (this.isAborting)
                {
                    throw new AbortedException("Finished " + this.objectLinkList[i].ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Runs the index update actions compiled together with the UID generators;
        /// AnalysisImageObject calls this after feature calculation.
        /// </summary>
        private void ExecuteUpdateIndices(ref Dictionary<string, object> objectDic)
        {
            for (int i = 0; i < this.updateIndicesList.Count; i++)
            {
                if (this.doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, MethodInfo.GetCurrentMethod().Name, this.updateIndicesList[i].ToString(), 0);
                }

                this.updateIndicesList[i].Execution(ref objectDic);
                if (this.isAborting)
                {
                    throw new AbortedException("Finished " + this.updateIndicesList[i].ToString() + ".");
                }
            }
        }

        private void ExecuteFeatureCalculation(ref Dictionary<string, object> objectDic)
        {
            for (int i = 0; i < this.featureCalculationList.Count; i++)
            {
                if (this.doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, MethodInfo.GetCurrentMethod().Name, this.featureCalculationList[i].ToString(), 0);
                }

                this.featureCalculationList[i].Execution(ref objectDic);
                if (this.isAborting)
                {
                    throw new AbortedException("Finished " + this.featureCalculationList[i].ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Executes the prepared database actions in the order CreateFeatureDBWritingList built
        /// them: table inserts first, then the delete action, then well statistics when present.
        /// </summary>
        private void ExecuteFeatureDBWriting(List<IFeatureDBAction> featureDBWritingList)
        {
            for (int i = 0; i < featureDBWritingList.Count; i++)
            {
                if (this.doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, MethodInfo.GetCurrentMethod().Name, featureDBWritingList[i].ToString(), 0);
                }

                featureDBWritingList[i].Execution();
                if (this.isAborting)
                {
                    throw new AbortedException("Finished " + featureDBWritingList[i].ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Each link data action receives the dictionary by value rather than by ref, so it can
        /// read the dictionary but cannot replace it.
        /// </summary>
        private void ExecuteLinkDataWriting(Dictionary<string, object> objectDic)
        {
            for (int i = 0; i < this.writeLinkDataList.Count; i++)
            {
                if (doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, System.Reflection.MethodInfo.GetCurrentMethod().Name, this.writeLinkDataList[i].ToString(), 0);
                }

                this.writeLinkDataList[i].Execution(objectDic);
                if (this.isAborting)
                {
                    throw new AbortedException("Finished " + this.writeLinkDataList[i].ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Builds preview input and output pairs for simple analysis; AFTERIMAGE must be in the
        /// dictionary or the indexer throws. Without FLOATIMAGE there is one pair, before to after.
        /// With FLOATIMAGE the list holds float to float, then binary to binary if present, then a
        /// final pair ending at after. The input of that final pair is the before image if present,
        /// else binary, else float.
        /// </summary>
        private void GenerateMethodPreviewCallbackInfo(Dictionary<string, object> objectDic, ref OneFieldCompleted oneFieldComp)
        {
            oneFieldComp.MethodPreviewCallbackInfoList = new List<MethodPreviewCallbackInfo>();
            List<FilteredImage> floatImage = null;
            List<FilteredImage> binaryImage = null;
            List<FilteredImage> beforeImage = null;
            List<FilteredImage> afterImage = (List<FilteredImage>)objectDic[ImageAnalyzingInformation.AFTERIMAGE];

            object tempObj = null;
            if (objectDic.TryGetValue(ImageAnalyzingInformation.FLOATIMAGE, out tempObj))
            {
                floatImage = (List<FilteredImage>)tempObj;
                oneFieldComp.MethodPreviewCallbackInfoList.Add(new MethodPreviewCallbackInfo
                {
                    InputImage = floatImage, OutputImage = floatImage
                });
            }
            else
            {
                // In this branch BEFOREIMAGE must be present as well.
                beforeImage = (List<FilteredImage>)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                oneFieldComp.MethodPreviewCallbackInfoList.Add(new MethodPreviewCallbackInfo
                {
                    InputImage = beforeImage, OutputImage = afterImage
                });
                return;
            }

            if (objectDic.TryGetValue(ImageAnalyzingInformation.BINARYIMAGE, out tempObj))
            {
                binaryImage = (List<FilteredImage>)tempObj;
                oneFieldComp.MethodPreviewCallbackInfoList.Add(new MethodPreviewCallbackInfo
                {
                    InputImage = binaryImage, OutputImage = binaryImage
                });
            }

            if (!objectDic.TryGetValue(ImageAnalyzingInformation.BEFOREIMAGE, out tempObj))
            {
                // 二値化を使用しない
                if (binaryImage == null)
                {
                    oneFieldComp.MethodPreviewCallbackInfoList.Add(new MethodPreviewCallbackInfo
                    {
                        InputImage = floatImage, OutputImage = afterImage
                    });
                    return;
                }
                else
                {
                    oneFieldComp.MethodPreviewCallbackInfoList.Add(new MethodPreviewCallbackInfo
                    {
                        InputImage = binaryImage, OutputImage = afterImage
                    });
                    return;
                }

            }
            else
            {
                beforeImage = (List<FilteredImage>)tempObj;
                oneFieldComp.MethodPreviewCallbackInfoList.Add(new MethodPreviewCallbackInfo
                {
                    InputImage = beforeImage, OutputImage = afterImage
                });
            }
        }

        // 特徴量収集DB書き込み用の関数を取得する
        private List<IFeatureDBAction> CreateFeatureDBWritingList(int measurementID, ImageDescription description, int wellID, int zCount, Dictionary<string, object> objectDic)
        {
            // Builds the database actions for one field. Each object table gets one insert whose
            // columns are ID from the UID array, ObjectNumber from the OID array and every feature
            // column keyed by ColumnInfoToKey. All inserts carry the same well, area, field, Z and
            // time values. A delete action follows, and a well statistics action is added when the
            // field completes the well.
            List<IFeatureDBAction> ret = new List<IFeatureDBAction>();
            int row = description.RowIndex;
            int col = description.ColumnIndex;
            int areaID = description.A;
            int fieldID = description.F;
            // The Z index is stored only when zCount is 1, which happens with all-Z analysis and a
            // check count of 1; MIP and Sum give 0 and so null.
            int? zID = (zCount == 1) ? (int?)description.Z : null;
            int timePoint = description.T;
            Dictionary<string, object> identKey = new Dictionary<string, object>()
            {
                {"WellID", wellID},
                {"AreaIndex", areaID}, 
                {"FieldIndex", fieldID}, 
                {"ZIndex", zID}, 
                {"TimePoint", timePoint}, 
                {"TrackNumber", -1},
            };

            foreach (var pair in this.objectTableColumnDic)
            {
                Dictionary<string, Array> columnDic = new Dictionary<string, Array>();
                // The UID and OID arrays are looked up by the table's source name; an entry of
                // another type becomes null through as.
                int[] uids = objectDic["UID" + pair.Key.SourceName] as int[];
                int[] oids = objectDic["OID" + pair.Key.SourceName] as int[];
                columnDic.Add("ID", uids);
                columnDic.Add("ObjectNumber", oids);

                List<ColumnInfo> columns = pair.Value;
                for (int i = 0; i < columns.Count; i++)
                {
                    string key = Arr.ColumnInfoToKey(columns[i]);
                    Array columnData = (Array)objectDic[key];
                    columnDic.Add(columns[i].Name, columnData);
                }

                FeatureDBInsertAction action = new FeatureDBInsertAction()
                {
                    DB = this.featureDB,
                    InputParameter = new object[] { pair.Key.Name, identKey, columnDic }
                };
                ret.Add(action);
            }

            // Placed after all inserts for this field, with the well, field and time point.
            FeatureDBDeleteNoLinkDataAction deleteAction = new FeatureDBDeleteNoLinkDataAction()
            {
                DB = this.featureDB,
                InputParameter = new object[] { wellID, fieldID, timePoint },
            };
            ret.Add(deleteAction);

            // The well's first field, or every field when DoCalcWellsDataWithAll is set, fixes the
            // well's first timestamp once and updates the elapsed milliseconds from it. Example: a
            // time point 5 minutes after the first gives 300000.
            if (fieldID == 1 || this.DoCalcWellsDataWithAll)
            {
                if (!dateTimeWithWellID.ContainsKey(wellID))
                {
                    dateTimeWithWellID[wellID] = new DateTimeOffset(description.TimeStamp);
                }
                var elapsed = new DateTimeOffset(description.TimeStamp).Subtract(dateTimeWithWellID[wellID]);
                elapsedTimeWithWellID[wellID] = (int)elapsed.TotalMilliseconds;
            }

            // Statistics are queued when the field number equals the well's field count, or for
            // every field when DoCalcWellsDataWithAll is set. Without that flag, field 1 of the
            // well must have been handled earlier, because both time dictionaries are read by well
            // ID here.
            if (fieldID == this.numFieldsOnWell[wellID] || this.DoCalcWellsDataWithAll)
            {
                FeatureDBCalcSTAAction calcAction = new FeatureDBCalcSTAAction()
                {
                    DB = this.featureDB,
                    InputParameter = new object[] { measurementID, col, row, timePoint,
                        dateTimeWithWellID[wellID], elapsedTimeWithWellID[wellID] },
                    WellNumber = description.WellNumber,
                    Row = description.RowIndex,
                    Col = description.ColumnIndex,
                    TimePoint = description.T,
                    CallBackUpdateWellTable = UpdateWellTable
                };
                ret.Add(calcAction);

                // The well's object-number generators are reset after its last field, so the next
                // time point starts from reset generators.
                this.ResetObjectNameToOIDGenerator(wellID);
            }

            return ret;
        }

        /// <summary>
        /// あるWellのFeatureテーブルのID-objectTable間コネクタのID
        /// </summary>
        /// <param name="wellID"></param>
        private void ResetObjectNameToOIDGenerator(int wellID)
        {
            // Expects InitializeWellInfo to have created the generators for this well; a missing
            // pair throws KeyNotFoundException.
            foreach (var objName in this.objectNameToUIDGenerator.Keys)
            {
                Tuple<int, string> key = new Tuple<int, string>(wellID, objName);
                this.objectNameToOIDGenerator[key].Reset();
            }
        }

        /// <summary>
        /// Passed as the callback of the statistics action, which calls it to forward the finished
        /// well to the preview data.
        /// </summary>
        private void UpdateWellTable(int wellNumber, int row, int col, int timePoint)
        {
            // Well配下のField画像全てを取り込んだ時、再描画のためのイベントを実行
            this.analysisPreData.OneWellAnalysisComplete(wellNumber, row, col, timePoint);
        }

        // Regionを保存する
        private void WriteRegion(Dictionary<string, object> objectDic, ImageDescription description)
        {
            // Handles every detection whose object is not null and, when linking is configured,
            // only detections that belong to a link tree. For each it builds a RegionData whose
            // path comes from well, field, time and detection name, and hands it to
            // SetRegionWriter. Each detection name must be a key of the dictionary, since the
            // filter indexes it directly, and also a key of objectNameToTable.
            var currMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
            int dcRow = description.RowIndex;
            int dcCol = description.ColumnIndex;
            int wellID = this.featureDB.GetWellID(1, dcCol, dcRow);
            ObjectLinkSetting linkSetting = this.MeasurementProtocol.AnalysisProtocol.ObjectLinkSetting;
            ZTargetType zTarget = this.MeasurementProtocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;

            // 登録されているobjectをIImageData型にして保存
            foreach (var pair in this.measurementProtocol.AnalysisProtocol.ObjectDetectSettingList.Where(
                detection => objectDic[detection.Name] != null && (linkSetting == null || this.objectNameToTreeName.ContainsKey(detection.Name)))
                .Select(detection => new
                {
                    setting = detection,
                    region = objectDic[detection.Name] as IImageData
                }))
            {
                if (this.doDetailsInformtionMessageEvent)
                {
                    this.DetailsInformationMessageEvent(this, currMethod, pair.setting.Name, 0);
                }

                TableInfo tableInfo = this.objectNameToTable[pair.setting.Name];
                string objectName = tableInfo.Name;
                string treeName;
                // A detection outside every tree passes a null LinkTrees, which makes
                // GetObjectDataIndices copy the UIDs unchanged.
                LinkTrees linkTrees = this.objectNameToTreeName.TryGetValue(pair.setting.Name, out treeName) ?
                    objectDic["LinkTrees" + treeName] as LinkTrees : null;
                int[] objectUniquIndices;

                // The unique indices come from the detection's OID array, and the data indices
                // from GetObjectDataIndices below.
                objectUniquIndices = objectDic["OID" + pair.setting.Name] as int[];
                int[] objectDataIndices = this.GetObjectDataIndices(tableInfo, pair.setting.Name, objectDic, linkTrees, linkSetting);
                var resultData = new RegionData()
                {
                    Path = this.regionPathCreator.CreateFilePath(description.WellNumber, description.F, description.T, pair.setting.Name),
                    Region = ImageDataIO.ConvertYRegions(pair.region, pair.setting.Name, tableInfo.SourceName, objectName,
                            objectUniquIndices, objectDataIndices, linkTrees, pair.setting.ReferenceChannel, zTarget),
                };

                this.SetRegionWriter(resultData);
            }
        }

        #region WriteRegion子関数

        /// <summary>
        /// 指定したオブジェクトのLinkTreeを判定し、必要に応じ、ツリーを辿リ、ターゲットのオブジェクトの番号リストを生成する。
        /// </summary>
        /// <param name="tableInfo">対象のテーブル情報。トップのLink情報を参照する場合に利用する</param>
        /// <param name="objectName">ターゲットとするオブジェクトの名称</param>
        /// <param name="objectDic">各オブジェクトの格納先</param>
        /// <param name="linkTrees"></param>
        /// <param name="linkSetting"></param>
        /// <returns></returns>
        private int[] GetObjectDataIndices(TableInfo tableInfo, string objectName, Dictionary<string, object> objectDic, LinkTrees linkTrees, ObjectLinkSetting linkSetting)
        {
            // Returns one data index per object UID. The link root reads UIDs under its table's
            // source name, and other objects under their own name. With a link setting and trees
            // for a non-root object, UIDs are mapped through the link nodes whose detection is
            // this object. The mapping is one-to-one when the link setting's name equals the table
            // source, otherwise one-to-many. In every other case the UIDs are copied.
            int[] objectDataIndices;
            int[] uids = null;
            if (linkSetting != null && linkSetting.Root.Name == objectName)
            {
                uids = objectDic["UID" + tableInfo.SourceName] as int[];
            }
            else
            {
                uids = objectDic["UID" + objectName] as int[];
            }

            if (linkSetting != null && linkTrees != null && linkSetting.Root.Name != objectName)
            {
                // Several link nodes can refer to the same detection, so the names of all of them
                // are searched.
                List<string> nodeNameList = linkTrees.LinkNameToDetectNameDic.Where(
                    nodePair => nodePair.Value == objectName).Select(nodePair => nodePair.Key).ToList();

                if (linkSetting.Name == tableInfo.SourceName)
                {
                    objectDataIndices = this.GetObjectDataIndicesSubLinkOneToOneItem(uids, linkTrees, nodeNameList);
                }
                else
                {
                    objectDataIndices = this.GetObjectDataIndicesSubLinkOneToManyItem(uids, linkTrees, nodeNameList);
                }
            }
            else
            {
                objectDataIndices = new int[uids.Length];
                uids.CopyTo(objectDataIndices, 0);
            }

            return objectDataIndices;
        }
        /// <summary>
        /// ツリーのイテレーション
        /// </summary>
        /// <param name="objectUniquIndices"></param>
        /// <param name="linkTrees"></param>
        /// <param name="nodeNameList"></param>
        /// <returns></returns>
        private int[] GetObjectDataIndicesSubLinkOneToOneItem(int[] objectUniquIndices, LinkTrees linkTrees, List<string> nodeNameList)
        {
            // For each UID, the first listed node whose tree map contains it supplies the tree's
            // UniqueID, and a UID found in no node gives -1. Example: UIDs [5, 7], where 5 is
            // under a tree with UniqueID 2 and 7 is in none, give [2, -1].
            int[] objectDataIndices = new int[objectUniquIndices.Length];
            for (int i = 0; i < objectUniquIndices.Length; i++)
            {
                objectDataIndices[i] = -1;
                int uniqueIndex = objectUniquIndices[i];
                foreach (var nodeName in nodeNameList)
                {
                    if (linkTrees.TreeFromNodeUIDDic[nodeName].ContainsKey(uniqueIndex))
                    {
                        var tree = linkTrees.TreeFromNodeUIDDic[nodeName][uniqueIndex];
                        objectDataIndices[i] = tree.UniqueID;
                        break;
                    }
                }
            }

            return objectDataIndices;
        }

        /// <summary>
        /// ツリーのイテレーションの際に、親が複数いる子供をどうするか。
        /// 今は親がいれば無条件OK。
        /// </summary>
        /// <param name="objectUniquIndices"></param>
        /// <param name="linkTrees"></param>
        /// <param name="nodeNameList"></param>
        /// <returns></returns>
        private int[] GetObjectDataIndicesSubLinkOneToManyItem(int[] objectUniquIndices, LinkTrees linkTrees, List<string> nodeNameList)
        {
            // Keeps each UID that appears in at least one listed node and replaces the rest with
            // -1, accepting any number of parents. Example: [5, 7] with only 5 linked give [5,
            // -1].
            int[] objectDataIndices = new int[objectUniquIndices.Length];
            objectUniquIndices.CopyTo(objectDataIndices, 0);

            for (int i = 0; i < objectUniquIndices.Length; i++)
            {
                int uniqueIndex = objectUniquIndices[i];
                bool exists = false;
                foreach (var nodeName in nodeNameList)
                {
                    if (linkTrees.TreeFromNodeUIDDic[nodeName].ContainsKey(uniqueIndex))
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    objectDataIndices[i] = -1;
                }
            }

            return objectDataIndices;
        }

        #endregion

        /// <summary>
        /// The default region writer saves the region synchronously on the analysis thread.
        /// </summary>
        private void WriteRegion(RegionData data)
        {
            data.Region.Save(data.Path);
        }
        #endregion

        // ImageAnalyzer配下フィールド

        private int processorCount = 1;

        /// <summary>
        /// 内部で利用する用の計測プロトコル
        /// </summary>
        MeasurementProtocol measurementProtocol;
        FeatureDB featureDB;
        RegionPathCreator regionPathCreator;
        Dictionary<int, UnitConverter> channelUnitConverter;
        Dictionary<int, SourceImageInfo> sourceImageInfoDic;
        bool doCalcWellsDataWithAll;
        bool simpleAnalysis;
        IAnalysisPreviewData analysisPreData;

        Dictionary<int, ImageAnalyzingMethods> imageAnalyzingMethodsDic;
        ImageAnalyzerProtocolCompiler protocolCompiler;
        Dictionary<string, IDGenerator> objectNameToUIDGenerator;
        /// <summary>
        /// For each channel, a check function and a count. CanAnalysisImageData calls the function
        /// with the channel's stack and the count, and GetImageDescription reuses the count as
        /// zCount.
        /// </summary>
        Dictionary<int, Tuple<Func<ImageStack<YCVImage>, int, bool>, int>> channelOfImagesCheck;
        LinkTree templateLinkTree;
        Dictionary<string, List<int>> templateNodePath;
        /// <summary>
        /// The field count per database well ID; reaching the last field number triggers well
        /// statistics.
        /// </summary>
        Dictionary<int, int> numFieldsOnWell;

        /// <summary>
        /// Receives each RegionData from WriteRegion; it is either the direct save or the action
        /// given to the constructor.
        /// </summary>
        Action<RegionData> SetRegionWriter;
        bool isAborting = false; // 解析をストップさせるか否か
        bool isAnalyzing = false; // 解析実行中か否か
        /// <summary>
        /// Set to true only by the region-writer constructor, and cleared after each queued stack
        /// finishes.
        /// </summary>
        bool isRunning = false; // 解析が始まっているかどうか
        bool isStopping = false; // ストップ動作が始まっているかどうか
        BlockingTaskWorker analysisWorker; // 解析キュー

        #region IDisposable Members

        public void Dispose()
        {
            // Repeated calls do nothing. The completion job is queued behind any pending stacks,
            // so CompletedJob is raised after they finish, and the worker is disposed only after
            // waiting for it.
            if (!this.isDisposed)
            {
                this.PostProcess();
                this.AnalysisWorker.WaitTaskCompletion();
                this.AnalysisWorker.Dispose();

                this.isDisposed = true;
            }
        }
        bool isDisposed;
        #endregion
        // ImageAnalyzingプロパティ

        public bool IsAnalyzing { get { return this.isAnalyzing; } }
        public bool IsRunning { get { return this.isRunning; } }
        public bool IsStopping { get { return this.isStopping; } }
        #region ImageAnalyzer
        /// <summary>
        /// Created on first use, so Dispose or any wait also creates the worker if no stack was
        /// ever queued. Wait times over 1 ms are written to the trace log.
        /// </summary>
        private BlockingTaskWorker AnalysisWorker
        {
            get
            {
                if (this.analysisWorker == null)
                {
                    this.analysisWorker = new BlockingTaskWorker(1)
                    {
                        Name = "ImageAnalyzer",
                        WaitCompleted = (span) =>
                        {
                            if (span > TimeSpan.FromMilliseconds(1))
                            {
                                LogHelper.WriteTotalMillisecondsToTraceLog(this.Name, "Wait Completion Elapsed", span);
                            }
                        },
                        EnqueueCompleted = (span) =>
                        {
                            if (span > TimeSpan.FromMilliseconds(1))
                            {
                                LogHelper.WriteTotalMillisecondsToTraceLog(this.Name, "Wait Enqueue Elapsed", span);
                            }
                        }
                    };
                }
                return this.analysisWorker;
            }
        }

        /// <summary>
        /// バッチ解析が終わったときに実施する処理。キューに入れる事で順序をEnsure。
        /// </summary>
        private void PostProcess()
        {
            // Queued rather than raised directly, so CompletedJob follows every stack queued
            // before it.
            this.AnalysisWorker.EnqueueTask(() =>
            {
                this.CompletedJob(this);
            });
        }

        private void ImageAnalyzer_InformtionMessageEvent(object sender, string method, string message)
        {
            Provider.Current.WriteLog(new TraceLog()
            {
                ClassName = this.GetType().Name,
                MethodName = method,
                Information = message
            }
            );
        }

        private void ImageAnalyzer_DetailsInformtionMessageEvent(object sender, string method, string message, int progress = 0)
        {
            // Only the message is logged; the progress value is dropped.
            Provider.Current.WriteLog(new TraceLog()
            {
                ClassName = this.GetType().Name,
                MethodName = method,
                Information = message
            }
            );
        }

        private void ImageAnalyzer_ExceptionMessageEvent(object sender, string method, string message, Exception exception)
        {
            // Logged without class or method name, with the exception attached as the inner
            // exception.
            Provider.Current.WriteLog(new HandledException()
            {
                Information = message,
                InnerException = exception
            }
            );
        }

        private void ImageAnalyzer_AbortedAnalysisEvent(object sender, string method, string message)
        {
            Provider.Current.WriteLog(new TraceLog()
            {
                ClassName = this.GetType().Name,
                MethodName = method,
                Information = message
            }
            );
        }

        /// <summary>
        /// WorkerチャネリングのConsumerに今後利用する事を想定。現時点は未使用。
        /// </summary>
        public void RecoverAnalysisWorker()
        {
            // Calls Reset on the worker, creating the worker first if needed.
            this.AnalysisWorker.Reset();
        }
        #endregion //ImageAnalyzer

        // 解析対象を渡し、Producerとして働く
        public void DoAnalysisWork(ChannelImageStack<YCVImage> stack)
        {
            // Returns at once; the stack is analysed later on the worker, in the order it was
            // queued.
            this.AnalysisWorker.EnqueueTask(() =>
            {
                this.AnalysisNewChannelImageStack(stack);
            });
        }

        // すべての画像データの処理が終わるまで待つ
        public void WaitTaskCompletion()
        {
            this.AnalysisWorker.WaitTaskCompletion();
        }

        // ファイルパスやストリームチャンクから、YCVImageを生成する
        private void AnalysisNewChannelImageStack(ChannelImageStack<YCVImage> stack)
        {
            // Catches every exception so that one failing stack does not stop the worker.
            // AnalysisImageObject already handles its own errors, so this covers errors that
            // escape it. Both state flags end as false.
            var currMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                this.AnalysisImageObject(stack);
                this.isStopping = true;
            }
            catch (Exception exp)
            {
                this.ExceptionMessageEvent(this, currMethod, "Analysis Error", exp);
            }
            finally
            {
                this.isStopping = false;
                this.isRunning = false;
            }
        }

        /// <summary>
        /// 画像データが特徴量収集に必要になるチャネル、ZインデックスからなるChannelImageStack<YCVImage>であることを確認する
        /// 解析の特徴量収集に必要となるImageAnalyzer完成後に、チェック用データを準備する
        /// </summary>
        /// <param name="imageObject"></param>
        /// <returns></returns>
        private bool CanAnalysisImageData(ChannelImageStack<YCVImage> imageObject)
        {
            // Every channel in the check dictionary must be in the stack and pass its check with
            // its count, while extra channels in the stack are ignored. An empty check dictionary
            // accepts any stack.
            foreach (var pair in this.channelOfImagesCheck)
            {
                if (imageObject.ContainsKey(pair.Key))
                {
                    if (!pair.Value.Item1(imageObject[pair.Key], pair.Value.Item2))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 分割並列処理専用
        /// </summary>
        public void WaitForNextFieldAnalysisPossible()
        {
            // Keeps waiting while WaitExecutingTask returns true, using a condition that holds
            // once at least one task is ready in the queue.
            bool continueToWait;
            Func<bool> renewField = () =>
            {
                return this.AnalysisWorker.ReadyQueueCount >= 1;
            };

            do
            {
                continueToWait = this.AnalysisWorker.WaitExecutingTask(renewField, "", true);
            } while (continueToWait);
        }

        /// <summary>
        /// Runs one field. InitializeOneAnalysis either fills the dictionary or skips the stack,
        /// and detection always runs. In full analysis, linking, features, indices, region saving,
        /// link data and database writes follow in that order, each stage reading what earlier
        /// stages stored. In simple analysis preview pairs are built instead.
        /// OneFieldCompletedEvent is raised only on success, and a skipped stack returns before it.
        /// </summary>
        public void AnalysisImageObject(ChannelImageStack<YCVImage> imageObject)
        {
            this.isAnalyzing = true;
            Dictionary<string, object> objectDic = new Dictionary<string, object>();

            var currMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string descriptionMessage = "";
            OneFieldCompleted oneFieldComp = new OneFieldCompleted();
            // The measurement ID is fixed at 1, matching the well rows inserted in
            // InitializeWellInfo.
            int measurementID = 1;
            try
            {
                this.InformationMessageEvent(this, currMethod, "Start Analysis" + descriptionMessage);
                // 特徴量収集DBを用意。チャンネル数に応じて配布する。
                int zCount;
                ImageDescription description; int wellID;
                if (!this.InitializeOneAnalysis(measurementID, this.featureDB, imageObject, out description, out descriptionMessage,
                    out zCount, out wellID, ref objectDic))
                {
                    return;
                }

                this.InformationMessageEvent(this, currMethod, "Start Object Detection" + descriptionMessage);
                // 取得画像データから各オブジェクトの切り出し 「Object Detection」
                this.ExecuteObjectDetection(ref objectDic);

                if (!this.simpleAnalysis)
                {
                    this.InformationMessageEvent(this, currMethod, "Start Object Link" + descriptionMessage);
                    // 切り出したオブジェクトの紐つけ 「Link Object」
                    this.ExecuteObjectLink(ref objectDic);

                    this.InformationMessageEvent(this, currMethod, "Start Feature Calculation" + descriptionMessage);
                    // 特徴量収集 「Calc Feature」
                    this.ExecuteFeatureCalculation(ref objectDic);

                    this.InformationMessageEvent(this, currMethod, "Start Update Indices" + descriptionMessage);
                    // オブジェクトデータIndex抽出 「Calc UpdateIndices」
                    this.ExecuteUpdateIndices(ref objectDic);

                    this.InformationMessageEvent(this, currMethod, "Set Write Region Job" + descriptionMessage);
                    // 切り出したオブジェクトがデータ番号を書き込みセット
                    this.WriteRegion(objectDic, description);

                    this.InformationMessageEvent(this, currMethod, "Write Link Data" + descriptionMessage);
                    // 切り出したオブジェクトがLink情報を書き込みセット
                    this.ExecuteLinkDataWriting(objectDic);

                    // PDAへの送信に先立ち、必要になるCallBackの情報を計算しておくパートをここに置く。 20150321
                    List<IFeatureDBAction> featureDBWritingList = this.CreateFeatureDBWritingList(measurementID, description, wellID, zCount, objectDic);
                    this.InformationMessageEvent(this, currMethod, "Write Feature" + descriptionMessage);
                    // 特徴量を収集とともに、これまでの解析結果をDBに書き込む。
                    this.ExecuteFeatureDBWriting(featureDBWritingList);
                }
                else
                {
                    this.InformationMessageEvent(this, currMethod, "Generate MethodPreviewCallbackInfo" + descriptionMessage);
                    this.GenerateMethodPreviewCallbackInfo(objectDic, ref oneFieldComp);
                }

                this.OneFieldCompletedEvent(this, oneFieldComp);
            }
            catch (Exception exp)
            {
                // An abort is recognised when the exception or its inner exception is exactly
                // AbortedException. Derived types and all other errors go to
                // ExceptionMessageEvent. Neither case rethrows.
                if (exp.GetType() == typeof(AbortedException) || 
                    (exp.InnerException != null && exp.InnerException.GetType() == typeof(AbortedException)))
                {
                    string message = exp.GetType() == typeof(AbortedException) ? exp.Message : exp.InnerException.Message;
                    this.AbortedAnalysisEvent(this, currMethod, "Aborted" + descriptionMessage +" "+ message);
                }
                else
                {
                    this.ExceptionMessageEvent(this, currMethod, "Analysis Error" + descriptionMessage, exp);
                }
            }
            finally
            {
                // Image data is released even after an error or an abort.
                if (objectDic != null)
                {
                    this.ReleaseObjectDic(ref objectDic);
                }

                this.isAnalyzing = false;
            }
        }

        /// <summary>
        /// Returns false and leaves the out values at their defaults when the stack fails the
        /// channel check. Otherwise it reads the description and looks up the well ID, which is -1
        /// without a database. It then seeds the dictionary with what the compiled actions read:
        /// each channel stack, the description, the well's object-number generators and the link
        /// templates. Example message: _W3, R1, C3, T1, F2.
        /// </summary>
        private bool InitializeOneAnalysis(int measurementID, FeatureDB db, ChannelImageStack<YCVImage> imageObject, out ImageDescription description, out string descriptionMessage,
            out int zCount, out int wellID, ref Dictionary<string, object> objectDic)
        {
            string currMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
            description = null; descriptionMessage = ""; zCount = -1; wellID = -1;
            // 画像データが解析に必要となるチャネル、ZインデックスからなるChannelImageStack<YCVImage>であることを確認
            if (!CanAnalysisImageData(imageObject))
            {
                this.InformationMessageEvent(this, currMethod, "Skip analysis");
                return false;
            }

            // 画像データからオブジネクトのデータインデックス情報を引き抜く
            this.InformationMessageEvent(this, currMethod, "Get Image Description");
            description = GetImageDescription(imageObject, out zCount);
            descriptionMessage = "_W" + description.WellNumber.ToString() +
                ", R" + description.RowIndex.ToString() + ", C" + description.ColumnIndex.ToString() +
                ", T" + description.T.ToString() + ", F" + description.F.ToString();

            int row = description.RowIndex;
            int col = description.ColumnIndex;
            wellID = (db == null) ? -1 : (int)db.GetWellID(measurementID, col, row);

            // パイプラインリストに渡すために、オブジェクトを整理
            foreach (var pair in (Dictionary<int, ImageStack<YCVImage>>)imageObject)
            {
                // Channel 2, for example, is stored under YCVImageCh2.
                string key = "YCVImageCh" + pair.Key.ToString();
                objectDic[key] = pair.Value; // ヒープ画像
            }
            objectDic["YCVImageDc"] = description; // 何回目の撮影、何行何列目のWellの画像か

            if (this.objectNameToUIDGenerator != null)
            {
                // Generators are chosen by this field's well ID, so fields of the same well
                // continue one numbering until it is reset.
                foreach (var objName in this.objectNameToUIDGenerator.Keys)
                {
                    Tuple<int, string> key = new Tuple<int, string>(wellID, objName);
                    objectDic["OIDGENERATOR" + objName] = this.objectNameToOIDGenerator[key];
                }
            }

            if (this.templateLinkTree != null)
            {
                objectDic["TemplateTree"] = this.templateLinkTree;
            }
            if (this.templateNodePath != null)
            {
                objectDic["TemplatePath"] = this.templateNodePath;
            }

            if (this.linkNameToObjectName != null)
            {
                objectDic["LinkNameToDetectNameDic"] = this.linkNameToObjectName;
            }

            if (this.simpleAnalysis)
            {
                // Only simple analysis passes the Z target to its actions.
                objectDic[ArrInfo.ZTARGETTYPE] = this.measurementProtocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;
            }

            return true;
        }
    }
}
