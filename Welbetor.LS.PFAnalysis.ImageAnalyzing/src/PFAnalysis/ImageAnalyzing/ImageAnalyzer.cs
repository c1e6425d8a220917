using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using DBInfo = Welbetor.LS.PFAnalysis.DBManager.DBInfo;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing {
    /// <summary>
    /// Dispose clears every compiled action list and disposes the deep learning engine; the image
    /// processors and databases passed in are not disposed here.
    /// </summary>
    public class ImageAnalyzer : IDisposable {
        /// <summary>
        /// Read at call time by every Execute* loop and by the wrapped details action, so switching
        /// it off mid-run silences per-action progress from the next action on.
        /// </summary>
        protected bool doDetailsInformtionMessageEvent = true;
        #region event
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check. In
        /// parallel timepoint mode the information and exception events fire from several worker
        /// threads at once, so handlers must tolerate concurrent calls.
        /// </summary>
        public event Action<ImageAnalyzer> CompletedJob = delegate (ImageAnalyzer obj) { };
        public event Action<object, string, string> InformationMessageEvent = delegate (object obj, string method, string message) { };
        public event Action<object, string, string, int> DetailsInformationMessageEvent = delegate (object obj, string method, string message, int progress) { };
        public event Action<object, string, string, Exception> ExceptionMessageEvent = delegate (object obj, string method, string message, Exception exception) { };
        public event Action<object, string, string> AbortedAnalysisEvent = delegate (object obj, string method, string message) { };
        /// <summary>
        /// Raised only by the simple analysis, once per field, with the merged preview info passed
        /// as the EventArgs argument.
        /// </summary>
        public event Action<object, EventArgs> OneFieldCompletedEvent = delegate (object sender, EventArgs e) { };
        protected void InformationMessageEventWrapper(object obj, string method, string message) {
            InformationMessageEvent(obj, method, message);
        }
        protected void ExceptionMessageEventWrapper(object obj, string method, string message, Exception exception) {
            ExceptionMessageEvent(obj, method, message, exception);
        }
        #endregion
        #region prop
        protected AnalysisProtocol originalAnalysisProtocol = null;
        public AnalysisProtocol OriginalAnalysisProtocol { get { return originalAnalysisProtocol; } }
        protected AnalysisProtocol analysisProtocol = null;
        public AnalysisProtocol AnalysisProtocol { get { return analysisProtocol; } }
        protected FeatureDB featureDB = null;
        public FeatureDB FeatureDB { get { return featureDB; } }
        /// <summary>
        /// The loader is called as (column, row, field, timepoints, channel setting, Z range, Z)
        /// and returns whether loading succeeded, the per-channel image stacks and the field's
        /// analysis parameters. Column comes before row, unlike most methods here.
        /// </summary>
        protected Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Image.NumericImageStack, OneFieldAnalysisParameter>> imageLoader = null;
        public Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Image.NumericImageStack, OneFieldAnalysisParameter>> ImageLoader {
            get { return imageLoader; }
        }
        protected RegionDB regionDB = null;
        public RegionDB RegionDB { get { return regionDB; } }
        /// <summary>
        /// Its keys decide which channels get an ImageAnalyzingMethods instance in Initialize, and
        /// so which channel numbers the per-channel delegate maps contain.
        /// </summary>
        protected Dictionary<int, UnitConverter> channelUnitConverter = null;
        public Dictionary<int, UnitConverter> ChannelUnitConverter { get { return channelUnitConverter; } }
        protected Dictionary<int, SourceImageInfo> sourceImageInfoDic = null;
        public Dictionary<int, SourceImageInfo> SourceImageInfoDic { get { return sourceImageInfoDic; } }
        protected List<int> timepointList = null;
        public List<int> TimepointList { get { return timepointList; } }
        /// <summary>
        /// Holds (first, last, step) and is handed unchanged to the loader and stored into every
        /// parameter object; the Z loops themselves use analyzerZRange.
        /// </summary>
        protected Tuple<int, int, int> zRange = null;
        public Tuple<int, int, int> ZRange { get { return zRange; } }
        /// <summary>
        /// Keyed by the feature DB well ID; a field whose per-well count reaches this number is the
        /// well's last field and triggers the per-well STA actions.
        /// </summary>
        protected Dictionary<int, int> numFieldsInWell = null;
        public Dictionary<int, int> NumFieldsInWell { get { return numFieldsInWell; } }
        /// <summary>
        /// When the run-wide job counter reaches this value the current field is the last job, and
        /// the group STA actions are added.
        /// </summary>
        protected int numJobs = 0;
        public int NumJobs { get { return numJobs; } }
        public bool DoDetailsInformtionMessageEvent {
            get { return doDetailsInformtionMessageEvent; }
            set { doDetailsInformtionMessageEvent = value; }
        }
        /// <summary>
        /// Clamped to at least 1 in InitializeInstance and used as the maximum parallelism for
        /// timepoints 1 onward.
        /// </summary>
        protected int processorCount = 1;
        /// <summary>
        /// When true, Initialize skips feature DB setup and link, feature, gate, tracking and
        /// DB-write compilation, and fields go through AnalysisImageObjectSimple.
        /// </summary>
        protected bool simpleAnalysis = false;
        public bool SimpleAnalysis { get { return simpleAnalysis; } }
        public int ProcessorCount { get { return processorCount; } }
        #endregion
        #region 関数
        /// <summary>
        /// Sets the flag that every action loop and initializer checks, and also sets the stop flag
        /// on the shared pixel processor and on each channel's processor, so long image operations
        /// can stop early instead of finishing first.
        /// </summary>
        public void Abort() {
            isAborting = true;
            if (imageProcessorPixel != null)
                imageProcessorPixel.IsStoping = true;
            if (imageAnalyzingMethodsDic != null) {
                foreach (ImageAnalyzingMethods im in imageAnalyzingMethodsDic.Values) {
                    im.ImageProcessor.IsStoping = true;
                }
            }
        }
        /// <summary>
        /// Without this call a finished abort leaves isAborting set, and the next analysis throws
        /// AbortedException after its first action.
        /// </summary>
        public void ResetAbortFlag() {
            isAborting = false;
            if (imageProcessorPixel != null)
                imageProcessorPixel.IsStoping = false;
            if (imageAnalyzingMethodsDic != null) {
                foreach (ImageAnalyzingMethods im in imageAnalyzingMethodsDic.Values) {
                    im.ImageProcessor.IsStoping = false;
                }
            }
        }
        /// <summary>
        /// Numberを文字列の表記（1-26で英字に）
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string NumberToAlphabet(int number) {
            if (number < 1) throw new ArgumentOutOfRangeException("number", "More than 1 is necessary.");
            StringBuilder sb = new StringBuilder();
            const char c = 'A';
            const int d = 26; // = 'Z' - 'A' + 1
            int n = number;
            do {
                int m = n - 1; // = number - 1
                char w = (char)(c + m % d);
                sb.Insert(0, w);
                n = m / d; // numberではない
            } while (n > 0);
            return sb.ToString();
        }
        // 1エリアごとに実行する
        public void RunningDeepLearningProcess(int count) {
            // Does nothing when there is no engine or it holds no deep learning parameters.
            // RunProcess reports its errors through the out list, and only the first one is
            // rethrown.
            if (deepLearningEngine == null || deepLearningEngine.DeepLearningParameterCount == 0) return;
            List<Exception> ex;
            deepLearningEngine.RunProcess(out ex, count);
            if (ex.Count > 0) throw ex.First();
        }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// Bundles the constructor arguments; oldFeatureDB is not passed on by the Param
        /// constructor.
        /// </summary>
        public class Param {
            public AnalysisProtocol protocol;
            public PythonSetting pythonSetting;
            public DeepLearningEngineSetting deepLearningEngineSetting;
            public Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet;
            public FeatureDB oldFeatureDB;
            public Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Image.NumericImageStack, OneFieldAnalysisParameter>> imageLoader;
            public RegionDB rdb;
            public Dictionary<int, UnitConverter> channelUnitConverter;
            public Dictionary<int, SourceImageInfo> sourceImageInfoDic;
            public List<int> timepointList;
            public Tuple<int, int, int> zRange;
            public Dictionary<int, int> numFieldsInWell;
            public int numJobs;
            public int processorCount;
            public bool simpleAnalysis;
        }
        public ImageAnalyzer(Param param)
            : this(param.protocol, param.pythonSetting, param.deepLearningEngineSetting, param.fdbSet, param.imageLoader, param.rdb, param.channelUnitConverter, param.sourceImageInfoDic, param.timepointList, param.zRange, param.numFieldsInWell, param.numJobs, param.processorCount, param.simpleAnalysis) { }

        /// <summary>
        /// InitializeInstance must run first: Initialize reads simpleAnalysis and hands the deep
        /// learning engine to the protocol compiler, and both are set there.
        /// </summary>
        public ImageAnalyzer(AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet,
            Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Image.NumericImageStack, OneFieldAnalysisParameter>> imageLoader, RegionDB rdb,
            Dictionary<int, UnitConverter> channelUnitConverter, Dictionary<int, SourceImageInfo> sourceImageInfoDic, List<int> timepointList, Tuple<int, int, int> zRange, Dictionary<int, int> numFieldsInWell,
            int numJobs, int processorCount = 1, bool simpleAnalysis = false) {
            // analysis init
            InitializeInstance(processorCount, pythonSetting, deepLearningEngineSetting, simpleAnalysis);
            // feature init
            Initialize(protocol, fdbSet, imageLoader, rdb, channelUnitConverter, sourceImageInfoDic, timepointList, zRange, numFieldsInWell, numJobs);
        }
        /// <summary>
        /// Leaves every field at its default and builds no engine; a derived class that uses it has
        /// to call InitializeInstance and then Initialize itself.
        /// </summary>
        protected ImageAnalyzer() { }
        protected delegate void ActionRefObjectDic(ref Dictionary<string, object> objectDic);
        /// <summary>
        /// Matches InitializeOneAnalysis; the out message describes the field, and the bool reports
        /// whether the image loaded so the pipeline can go on.
        /// </summary>
        protected delegate bool InitializeOneAnalysisDelegate(int measurementID, int row, int col, int f, int tIndex, int t, int z, int fieldCount, int jobCount, int wellID, out string descriptionMessage, ref Dictionary<string, object> objectDic);
        /// <summary>
        /// Every well row, well-ID lookup and group STA action in this class uses this single
        /// measurement ID.
        /// </summary>
        protected const int measurementID = 1;
        protected DeepLearningEngine deepLearningEngine = null;
        /// <summary>
        /// Shared with the gate actions compiled in Initialize; Abort and ResetAbortFlag toggle its
        /// stop flag together with the per-channel processors.
        /// </summary>
        protected ImageProcessor imageProcessorPixel = new ImageProcessor();
        /// <summary>
        /// Maps channel number to that channel's methods; its processors are the ones Abort stops,
        /// and Initialize rebuilds it from the unit converter keys.
        /// </summary>
        protected Dictionary<int, ImageAnalyzingMethods> imageAnalyzingMethodsDic = new Dictionary<int, ImageAnalyzingMethods>();
        internal ImageAnalyzerProtocolCompiler protocolCompiler = null;
        internal RegionWriter regionWriter = new RegionWriter();
        /// <summary>
        /// The lists below are filled by the protocol compiler in Initialize and run in a fixed
        /// order for each timepoint; the STA lists are run only through the delegates chosen by
        /// SetSTAProcess or the external initializer.
        /// </summary>
        protected List<IUpdateObjectDicAction> imageConvertionList = new List<IUpdateObjectDicAction>();
        private List<IUpdateObjectDicAction> objectDetectionList = new List<IUpdateObjectDicAction>();
        private List<IImageProcessorAction> objectLinkList = new List<IImageProcessorAction>();
        private List<IUpdateObjectDicAction> featureCalculationList = new List<IUpdateObjectDicAction>();
        protected List<IUpdateObjectDicAction> gateAnalysisList = new List<IUpdateObjectDicAction>();
        private List<IUpdateObjectDicAction> trackingAnalysisList = new List<IUpdateObjectDicAction>();
        protected List<LinkTreesTemplate> templateLinkTreeList = null;
        /// <summary>
        /// Filled while link settings are interpreted, then consumed when ID generators and the
        /// index and link-tree update actions are created, so that order in Initialize must hold.
        /// </summary>
        private Dictionary<string, Dictionary<int, Action<INode>>> setFeatureDataIndicesDic = new Dictionary<string, Dictionary<int, Action<INode>>>();
        private List<FeatureDBWriteLinkDataAction> writeLinkDataList = new List<FeatureDBWriteLinkDataAction>();
        protected List<IFeatureDBAction> writeGateDataList = new List<IFeatureDBAction>();
        private List<IUpdateObjectDicAction> updateIndicesList = new List<IUpdateObjectDicAction>();
        private List<IUpdateObjectDicAction> updateLinkTreesList = new List<IUpdateObjectDicAction>();
        /// <summary>
        /// Returned by feature interpretation and needed afterwards by tracking interpretation and
        /// DB insert creation.
        /// </summary>
        private Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic = null;
        private List<IFeatureDBAction> featureDBInsertionList = new List<IFeatureDBAction>();
        protected List<IFeatureDBAction> writeCalcSTAList = new List<IFeatureDBAction>();
        protected List<IFeatureDBAction> writeCalcGroupSTAList = new List<IFeatureDBAction>();
        private List<IFeatureDBAction> writeTrackingDataList = new List<IFeatureDBAction>();
        protected List<IFeatureDBAction> writeCalcTrackingSTAList = new List<IFeatureDBAction>();
        protected List<IFeatureDBAction> writeCalcTrackingGroupSTAList = new List<IFeatureDBAction>();

        private Dictionary<string, IDGenerator> objectNameToUIDGenerator = null;
        protected Dictionary<string, TableInfo> objectNameToTable = new Dictionary<string, TableInfo>();

        /// <summary>
        /// Run-wide count of fields started; reset by InitializeWellInfo and changed only under
        /// lockObject.
        /// </summary>
        protected int analyzedJobCount = 0;
        protected ChannelSetting usedChannelSetting = null;
        /// <summary>
        /// Z loop bounds as (first, last, step); only Slice mode takes them from zRange, every
        /// other Z target runs a single pass with z = 1.
        /// </summary>
        protected Tuple<int, int, int> analyzerZRange = null;
        /// <summary>
        /// One "TrackingParameter" plus tree name key per link tree template; SetTrackingParam puts
        /// a fresh object under each key for every Z pass.
        /// </summary>
        protected List<string> trackingParamNameList = new List<string>();
        /// <summary>
        /// Keys that survive ReleaseObjectDic after each timepoint, so state built earlier
        /// (tracking parameters, and in time-MIP mode the detected objects and link trees) reaches
        /// later timepoints.
        /// </summary>
        protected List<string> noDeletedKeyList = new List<string>();
        protected HashSet<int> usedChannelNumber = new HashSet<int>();
        // 時刻と細胞消失を次のフィールドの検出開始まで保持しておくため
        protected ConcurrentDictionary<int, DateTimeOffset> dateTimeWithWellID = new ConcurrentDictionary<int, DateTimeOffset>();
        /// <summary>
        /// Keyed by (well ID, timepoint value); the value is milliseconds since the well's start
        /// time, a timepoint index for the first record, or -1 when no elapsed time could be found.
        /// </summary>
        protected ConcurrentDictionary<Tuple<int, int>, int> elapsedTimeWithWellID = new ConcurrentDictionary<Tuple<int, int>, int>();
        /// <summary>
        /// Per-well count of fields started, initialised to 0 for each registered well; a well
        /// missing here makes the increment throw.
        /// </summary>
        protected Dictionary<int, int> analyzedFieldCountInWell = new Dictionary<int, int>();
        /// <summary>
        /// Guards the field and job counters so parallel field calls get distinct, consistent
        /// counts.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Handed to the region writer so its progress events obey the same details flag as the
        /// action loops.
        /// </summary>
        private Action<object, string, string, int> detailsInformationMessageEventAction = null;
        // 解析の設定によって処理に異なる処理を割り当てる
        protected InitializeOneAnalysisDelegate initializeOneAnalysis = null;
        /// <summary>
        /// Initialize replaces this no-op with the full or the simple per-field analysis.
        /// </summary>
        protected Action<int, int, int> analysisImageObjectAction = delegate (int row, int col, int f) { };
        /// <summary>
        /// These two stay no-ops in time-MIP mode, where detection and linking run once on the
        /// projection and their results survive through noDeletedKeyList.
        /// </summary>
        protected ActionRefObjectDic executeObjectDetection = new ActionRefObjectDic(delegate (ref Dictionary<string, object> objDic) { return; });
        protected ActionRefObjectDic executeObjectLink = new ActionRefObjectDic(delegate (ref Dictionary<string, object> objDic) { return; });
        /// <summary>
        /// The default returns true without work; only time-MIP mode replaces it with
        /// GenerateObjectDetectionOfTimeMIP.
        /// </summary>
        protected Func<int, int, int, int, Dictionary<string, object>, bool> objectDetectionOfTimeMIP = delegate (int row, int col, int f, int z, Dictionary<string, object> objDic) { return true; };
        /// <summary>
        /// Replaced by the series or parallel timepoint runner in
        /// SetAnalysisImageObjectCoreTimeRange.
        /// </summary>
        private Action<int, int, int, int, int, int, int, string, Action<Dictionary<string, object>>, Dictionary<string, object>> analysisImageObjectCoreTimeRange = delegate (int row, int col, int f, int z, int fieldCount, int jobCount, int wellID, string descriptionMessage, Action<Dictionary<string, object>> executeCalcSTAWriting, Dictionary<string, object> objectDic) { return; };
        /// <summary>
        /// Both point at the region writer after Initialize; writeRegion runs per timepoint,
        /// writeRegionTracking once per Z pass after all timepoints.
        /// </summary>
        protected System.Action<Dictionary<string, object>, RegionDB, AnalysisProtocol, Action<object, string, string, int>> writeRegion = null;
        protected System.Action<Dictionary<string, object>, RegionDB, AnalysisProtocol, Action<object, string, string, int>> writeRegionTracking = null;

        /// <summary>
        /// A stored well start time equal to this value is treated as not yet recorded when elapsed
        /// times are computed.
        /// </summary>
        public DateTimeOffset InitialDateTimeOffset = new DateTimeOffset(2005, 1, 1, 0, 0, 0, TimeSpan.Zero);
        /// <summary>
        /// 個別の画像初期化
        /// </summary>
        /// <param name="measurementID"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="f"></param>
        /// <param name="tIndex"></param>
        /// <param name="t"></param>
        /// <param name="z"></param>
        /// <param name="fieldCount"></param>
        /// <param name="jobCount"></param>
        /// <param name="wellID"></param>
        /// <param name="descriptionMessage"></param>
        /// <param name="objectDic"></param>
        /// <returns></returns>
        protected bool InitializeOneAnalysis(int measurementID, int row, int col, int f, int tIndex, int t, int z, int fieldCount, int jobCount, int wellID,
            out string descriptionMessage,
            ref Dictionary<string, object> objectDic) {
            // The reflected method name only labels events and abort messages.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            descriptionMessage = "";
            // load image
            var tList = new List<int> { t };
            // Loads just this one timepoint for the field and Z slice, using only the channels the
            // protocol uses.
            var imageParam = imageLoader(col, row, f, tList, usedChannelSetting, zRange, z);
            var imageLoaded = imageParam.Item1;
            var imageObject = imageParam.Item2;
            var param = imageParam.Item3;
            // calc ElapsedTime
            var tupleWellIDTime = new Tuple<int, int>(wellID, param.TimePoint);
            // Elapsed time is worked out only for the well's first field and only at the first Z
            // slice; other fields and slices reuse the stored entry.
            if (fieldCount == 1 && analyzerZRange.Item1 == z) {
                // 経過時刻の設定
                var dt = param.DateTimeOffset;
                DateTimeOffset startTime; // 測定開始時刻を入れる
                var hasStartTime = this.dateTimeWithWellID.TryGetValue(wellID, out startTime); // 測定開始時刻がWellIDに対応付けられている
                // ウェルごとの経過時刻
                var startTimeKnown = true; // もしこの測定開始時刻と同一のものが入っている場合はtrue
                // With no stored start, or the sentinel value, this frame's time becomes the
                // well's start and the elapsed entry is set to the timepoint index, 0 for the
                // first timepoint.
                if (!hasStartTime || startTime == InitialDateTimeOffset) {
                    // 無い場合
                    this.dateTimeWithWellID[wellID] = dt;
                    startTime = dt;
                    this.elapsedTimeWithWellID[tupleWellIDTime] = tIndex;
                    startTimeKnown = false;
                }
                if (startTimeKnown) {
                    // A loaded frame not earlier than the start gives the real gap, e.g. a frame
                    // taken 30 seconds after the start stores 30000.
                    if (imageLoaded && (dt >= startTime)) {
                        var ts = dt.Subtract(startTime);
                        this.elapsedTimeWithWellID[tupleWellIDTime] = (int)ts.TotalMilliseconds;
                    } else {
                        // Otherwise the previous timepoint's value plus one is used, e.g. 60000
                        // becomes 60001, keeping the series increasing; if the previous value is
                        // missing or -1 the entry becomes -1.
                        var tuple = new Tuple<int, int>(wellID, this.timepointList[tIndex - 1]);
                        int previousElapsed;
                        if (this.elapsedTimeWithWellID.TryGetValue(tuple, out previousElapsed) && previousElapsed != -1) {
                            this.elapsedTimeWithWellID[tupleWellIDTime] = previousElapsed + 1;
                        } else {
                            this.elapsedTimeWithWellID[tupleWellIDTime] = -1;
                        }
                    }
                }
            }
            // Identification values attached to every object of this field; the gate variant
            // carries only well and timepoint.
            var staticValueDic = new Dictionary<string, object>() {
                { "WellID", wellID },
                { "AreaIndex",param.AreaIndex },
                { "FieldIndex",param.FieldIndex },
                { "ZIndex",param.ZIndex },
                { "TimePoint",param.TimePoint }
            };
            var staticValueGateDic = new Dictionary<string, object>() {
                { "WellID", wellID },
                { "TimePoint",param.TimePoint }
            };
            param.measurementID = measurementID;
            param.wellID = wellID;
            // For fields after the first these lookups rely on the entries written when the well's
            // first field ran.
            param.dateTimeWithWellID = dateTimeWithWellID[wellID];
            param.elapsedTimeWithWellID = elapsedTimeWithWellID[tupleWellIDTime];
            param.staticValueDic = staticValueDic;
            param.staticValueGateDic = staticValueGateDic;
            InformationMessageEvent(this, methodName, "Set Analysis Parameter");
            // Gives log messages a well, row, column, timepoint and field label, e.g. "_W3, R1,
            // C3, T2, F4".
            descriptionMessage = "_W" + param.WellNumber + ", R" + param.RowIndex + ", C" + param.ColumnIndex + ", T" + param.TimePoint + ", F" + param.FieldIndex;
            // The dictionary is filled even when loading failed, so the STA action the caller runs
            // on the skip path still finds the field parameters.
            SetInitialObjectDicItem(ref objectDic, imageObject, param);
            // On a failed load the abort check comes first, so a load cut short by Abort ends as
            // an abort rather than as a skipped field.
            if (!imageLoaded) {
                if (isAborting) {
                    throw new ImageProcessing.AbortedException("Finished " + methodName + ".");
                }
                ExceptionMessageEvent(this, methodName, "Skip analysis_R" + row + ", C" + col + ", T" + t + ", F" + f, new Exception("Failed to load image."));
                return false;
            }
            if (isAborting) {
                throw new ImageProcessing.AbortedException("Finished " + methodName + ".");
            }
            return true;
        }
        #endregion
        #region ロジック
        protected void SetAnalysisImageObjectCoreTimeRange() {
            // First() throws if the protocol has no tracking setting; only the first setting's
            // time mode is used.
            var trackType = this.analysisProtocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.First().TTarget;
            var zType = this.analysisProtocol.ChannelSetting.ZTarget;
            // Timepoints run in parallel only when three things hold: the time points are
            // independent (no tracking), the Z target is not 3D, and the OS is 64-bit. Every other combination runs timepoints one
            // after another on a single shared objectDic.
            if (trackType == TimeAnalysisType.TimeIndependent && zType != ZTargetEnum.ThreeD && Environment.Is64BitOperatingSystem) {
                this.analysisImageObjectCoreTimeRange = this.AnalysisImageObjectCoreInParalell;
            } else {
                this.analysisImageObjectCoreTimeRange = this.AnalysisImageObjectCoreInSeries;
            }
        }
        /// <summary>
        /// Resets all run flags and builds a new deep learning engine from the Python and engine
        /// settings, so neither settings object may be null.
        /// </summary>
        protected void InitializeInstance(int processorCount, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, bool simpleAnalysis
            ) {
            isRunning = true;
            isStopping = false;
            isAnalyzing = false;
            isAborting = false;
            this.processorCount = processorCount < 1 ? 1 : processorCount;
            // プロジェクト作成したときは動作確認を省く
            this.simpleAnalysis = simpleAnalysis;
            // deeplearning init
            var pEXE = pythonSetting.PythonExe;
            var predictFile = deepLearningEngineSetting.PredictPythonFile.Value; // エンジン作るときにExistsチェックしてるから直接取った方がいい(Path.Combine)
            var portDic = deepLearningEngineSetting.GetTargetGPUListToDic();
            var portList = deepLearningEngineSetting.GetPortListToTupleList();
            // Errors reported by the engine are passed to ExeManager.Append rather than raised
            // through this class's events.
            this.deepLearningEngine = new DeepLearningEngine(pEXE, predictFile, portDic, portList, deepLearningEngineSetting.ThreadMemorySize, deepLearningEngineSetting.LogFolder.Value, ex => {
                ExeManager.Append(ex);
            });
            // Checks the details flag at each call, not once here.
            this.detailsInformationMessageEventAction = delegate (object obj, string method, string message, int progress) {
                if (this.doDetailsInformtionMessageEvent) this.DetailsInformationMessageEvent(obj, method, message, progress);
            };
        }
        /// <summary>
        /// Can be called again on a built instance: it clears the table map, channel methods and
        /// action lists before rebuilding them. Any failure is raised through ExceptionMessageEvent
        /// and then rethrown.
        /// </summary>
        public void Initialize(AnalysisProtocol protocol, Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet, Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Image.NumericImageStack, OneFieldAnalysisParameter>> imageLoader, RegionDB rdb, Dictionary<int, UnitConverter> unitConverter, Dictionary<int, SourceImageInfo> sourceImageInfoDic, List<int> timepointList, Tuple<int, int, int> zRange, Dictionary<int, int> numFieldsInWell, int numJobs) {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try {
                InformationMessageEvent(this, methodName, "Start");
                this.originalAnalysisProtocol = protocol;
                // The converted protocol drives compilation and well setup; the original is kept
                // for the channel setting copy and for the preview method lookup.
                this.analysisProtocol = ProtocolConverter.ConvertAnalysisProtocol(protocol, simpleAnalysis);
                this.featureDB = fdbSet.Item1;
                this.imageLoader = imageLoader;
                this.regionDB = rdb;
                this.channelUnitConverter = unitConverter;
                this.sourceImageInfoDic = sourceImageInfoDic;
                this.timepointList = timepointList;
                this.zRange = zRange;
                this.numFieldsInWell = numFieldsInWell;
                this.numJobs = numJobs;

                objectNameToTable.Clear();
                imageAnalyzingMethodsDic.Clear();

                foreach (var ch in unitConverter) {
                    // A channel without source image info still gets methods, built with null
                    // info.
                    var info = sourceImageInfoDic == null || (!sourceImageInfoDic.ContainsKey(ch.Key)) ? null : sourceImageInfoDic[ch.Key];
                    imageAnalyzingMethodsDic[ch.Key] = new ImageAnalyzingMethods(ch.Value, info, Environment.ProcessorCount);
                }
                InformationMessageEvent(this, methodName, "Create ImageAnalizing Methods");
                // Gives each channel a map from method name to that channel's delegate, which the
                // compiler binds into the actions.
                var imageAnalizingMethodsDelDic = InitializeImageAnalizingMethodsDelDic(imageAnalyzingMethodsDic);

                InformationMessageEvent(this, methodName, "Initialize Protocol Compiler");
                this.protocolCompiler = new ImageAnalyzerProtocolCompiler();

                // dbを作成する
                if (!simpleAnalysis) {
                    // Feature DB Init
                    InformationMessageEvent(this, methodName, "Initialize FeatureDB");
                    var dbres = this.featureDB.Initialize(this.analysisProtocol);
                    // A failed result throws only when it carries an exception; a failure without
                    // one is passed over and initialization continues.
                    if (!dbres.Result && dbres.Exception != null) throw dbres.Exception;

                    var fdbRes = this.featureDB.SetFeatureDBInfo(fdbSet.Item2);
                    if (!fdbRes.Result && fdbRes.Exception != null) throw fdbRes.Exception;

                    InformationMessageEvent(this, methodName, "Initialize Well Info");
                    // Inserts well rows and resets the counters, so it has to follow the feature
                    // DB initialization above.
                    this.InitializeWellInfo();
                    // 試薬情報
                    if (fdbSet.Item3 != null) {
                        var rdbRes = this.featureDB.SetReagent(fdbSet.Item3);
                        if (!rdbRes.Result && rdbRes.Exception != null) throw rdbRes.Exception;
                    }
                }

                // used channel
                usedChannelNumber.Clear();
                usedChannelNumber = AnalysisProtocolValidator.GetAnalysisUsedChannel(analysisProtocol);
                // Copies the Z, F and T targets and binning from the original protocol but keeps
                // only channels the protocol actually uses, so the loader skips unused channels.
                usedChannelSetting = new ChannelSetting {
                    ZTarget = protocol.ChannelSetting.ZTarget,
                    FTarget = protocol.ChannelSetting.FTarget,
                    TTarget = protocol.ChannelSetting.TTarget,
                    BinningFactor = protocol.ChannelSetting.BinningFactor,
                };
                usedChannelSetting.AddRange(protocol.ChannelSetting.Where(item => usedChannelNumber.Contains(item.Number)));
                // setting z range
                this.analyzerZRange = protocol.ChannelSetting.ZTarget == ZTargetEnum.Slice ? new Tuple<int, int, int>(zRange.Item1, zRange.Item2, zRange.Item3) : new Tuple<int, int, int>(1, 1, 1);
                // Empties the lists, disposing detection, feature and gate actions, before the
                // compiler fills them again.
                ReleaseActionList();
                // image cnv
                InformationMessageEvent(this, methodName, "Interpret Preprocess");
                // Conversion and detection are compiled in both modes because the simple analysis
                // also runs them.
                protocolCompiler.InterpretImageStackToIImageDataConvertor(usedChannelNumber, imageAnalizingMethodsDelDic, ref imageConvertionList);
                // object detect
                InformationMessageEvent(this, methodName, "Interpret Object Detect Setting List");
                protocolCompiler.InterpretObjectDetectSettingList(analysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList, deepLearningEngine, imageAnalizingMethodsDelDic, analysisProtocol.ChannelSetting.ZTarget, analysisProtocol.AnalysisRangeSetting, zRange, ref objectDetectionList);
                if (!simpleAnalysis) {
                    // object link
                    InformationMessageEvent(this, methodName, "Interpret Object Link Setting List");
                    setFeatureDataIndicesDic.Clear();
                    // The returned templates feed the tracking parameter keys below and the
                    // "TemplateTree" entries of each object dictionary.
                    this.templateLinkTreeList = protocolCompiler.InterpretObjectLinkSettingList(analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList,
                        imageAnalizingMethodsDelDic, ref objectLinkList, ref setFeatureDataIndicesDic);
                    // feature calc
                    InformationMessageEvent(this, methodName, "Interpret Feature Setting List");
                    this.objectTableColumnDic = protocolCompiler.InterpretFeatureSettingList(featureDB, imageAnalizingMethodsDelDic, analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList, analysisProtocol.ImagingAnalysisProtocol.FeatureSettingList, ref featureCalculationList);
                    InformationMessageEvent(this, methodName, "Interpret Gate Setting List");
                    protocolCompiler.InterpretGateSettingList(analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList, analysisProtocol.ImagingAnalysisProtocol.GateSettingList,
                        imageProcessorPixel, deepLearningEngine, this.FeatureDB, ref gateAnalysisList);
                    InformationMessageEvent(this, methodName, "Interpret Object Tracking Setting List");
                    protocolCompiler.InterpretObjectTrackingSettingList(analysisProtocol, imageAnalizingMethodsDelDic, objectTableColumnDic,
                        ref trackingAnalysisList);
                    // link register
                    InformationMessageEvent(this, methodName, "Interpret Object Link Setting From DB");
                    // Link, gate-table and gate-score writers are compiled after the analysis
                    // lists; the gate table and gate score steps both append to writeGateDataList.
                    protocolCompiler.InterpretObjectLinkSettingFromDB(featureDB, ref writeLinkDataList);
                    // gate register
                    InformationMessageEvent(this, methodName, "Interpret Gate Setting List For Gate Table");
                    protocolCompiler.InterpretGateSettingListForGateTable(analysisProtocol.ImagingAnalysisProtocol.GateSettingList, featureDB, ref writeGateDataList);
                    InformationMessageEvent(this, methodName, "Interpret GateScore For GateScore Table");
                    protocolCompiler.InterpretGateScoreForGateScoreTable(analysisProtocol.ImagingAnalysisProtocol.GateSettingList, featureDB, ref writeGateDataList);
                    InformationMessageEvent(this, methodName, "Create ID Generator");
                    // Needs setFeatureDataIndicesDic from the link step; it also fills the index
                    // and link-tree update lists run around feature calculation and tracking.
                    objectNameToUIDGenerator = protocolCompiler.CreateUIDGeneratorAndAction(analysisProtocol, imageAnalizingMethodsDelDic, setFeatureDataIndicesDic, ref updateIndicesList, ref updateLinkTreesList);
                    // DBInsert
                    InformationMessageEvent(this, methodName, "Create DB Insert Action");
                    protocolCompiler.CreateDBInsertAction(objectTableColumnDic, featureDB, ref featureDBInsertionList);
                    InformationMessageEvent(this, methodName, "Create DB Calculate STA Action");
                    protocolCompiler.CreateDBCalcSTAAction(featureDB, ref writeCalcSTAList, ref writeCalcTrackingSTAList);
                    InformationMessageEvent(this, methodName, "Create DB Calculate Group STA Action");
                    protocolCompiler.CreateDBCalcGroupSTAAction(featureDB, measurementID, ref writeCalcGroupSTAList, ref writeCalcTrackingGroupSTAList);
                    InformationMessageEvent(this, methodName, "Create DB Insert Tracking Data Action");
                    protocolCompiler.CreateDBInsertTrackingDataAction(featureDB, ref writeTrackingDataList);
                    // 追跡
                    trackingParamNameList = new List<string>(templateLinkTreeList.Count);
                    foreach (var item in templateLinkTreeList) {
                        var param = "TrackingParameter" + item.TreeInfo.Name;
                        trackingParamNameList.Add(param);
                    }
                    this.SetNoDeletedKeyList();
                    // Regions shared over time (TimeInSameRegion) are found once on the time MIP, so
                    // that mode swaps in the projection detection. The other modes install the
                    // per-timepoint detection and link delegates, which otherwise stay no-ops.
                    if (this.analysisProtocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.First().TTarget == TimeAnalysisType.TimeInSameRegion) {
                        this.objectDetectionOfTimeMIP = this.GenerateObjectDetectionOfTimeMIP;
                    } else {
                        executeObjectDetection = ExecuteObjectDetection;
                        executeObjectLink = ExecuteObjectLink;
                    }
                    this.SetAnalysisImageObjectCoreTimeRange();
                    analysisImageObjectAction = AnalysisImageObjectCore;
                } else {
                    // An empty template list keeps SetInitialObjectDicItem's template loop working
                    // in simple mode.
                    templateLinkTreeList = new List<LinkTreesTemplate>();
                    analysisImageObjectAction = AnalysisImageObjectSimple;
                }
                // Assigned in both modes; the simple analysis loads images itself and does not
                // call it.
                initializeOneAnalysis = InitializeOneAnalysis;
                this.writeRegion = this.regionWriter.WriteRegion;
                this.writeRegionTracking = this.regionWriter.WriteTracking;
            } catch (Exception ex) {
                this.ExceptionMessageEvent(this, methodName, "Initialize Error", ex);
                throw ex;
            }
        }

        public void Dispose() {
            ReleaseActionList();
            if (deepLearningEngine != null) {
                deepLearningEngine.Dispose();
            }
        }
        /// <summary>
        /// Only detection, feature and gate actions are disposed; the other lists are just cleared.
        /// </summary>
        protected void ReleaseActionList() {
            imageConvertionList.Clear();
            ReleaseActionList(objectDetectionList); objectDetectionList.Clear();
            objectLinkList.Clear();
            ReleaseActionList(featureCalculationList); featureCalculationList.Clear();
            ReleaseActionList(gateAnalysisList); gateAnalysisList.Clear();

            trackingAnalysisList.Clear();
            writeLinkDataList.Clear(); writeGateDataList.Clear();
            updateIndicesList.Clear();
            updateLinkTreesList.Clear();
            featureDBInsertionList.Clear(); writeCalcSTAList.Clear(); writeCalcGroupSTAList.Clear();
            writeTrackingDataList.Clear(); writeCalcTrackingSTAList.Clear(); writeCalcTrackingGroupSTAList.Clear();
        }

        /// <summary>
        /// Actionを解放する処理
        /// </summary>
        /// <param name="actionList"></param>
        private void ReleaseActionList(List<IUpdateObjectDicAction> actionList) {
            // Disposes only items that implement IDisposable; the list itself is cleared by the
            // caller.
            foreach (var item in actionList) {
                if (item is IDisposable) {
                    (item as IDisposable).Dispose();
                }
            }
        }
        /// <summary>
        /// Throws on a null map. Each method entry must hold a delegate for every channel key, or
        /// the indexer throws.
        /// </summary>
        protected Dictionary<int, Dictionary<string, Delegate>> InitializeImageAnalizingMethodsDelDic(Dictionary<int, ImageAnalyzingMethods> anaDic) {
            Dictionary<int, Dictionary<string, Delegate>> ret = new Dictionary<int, Dictionary<string, Delegate>>();
            if (anaDic == null) {
                throw new ArgumentException("Invalid Parameter", nameof(anaDic));
            }
            var infoDic = ImageAnalyzingInformation.Get(anaDic);
            foreach (var key in anaDic.Keys) {
                ret[key] = new Dictionary<string, Delegate>();
                foreach (var entry in infoDic) {
                    ret[key][entry.Key] = entry.Value.DelegateDic[key];
                }
            }
            return ret;
        }
        #region プロトコル確認
        /// <summary>
        /// Inserts a well row for every analysis well inside one feature DB transaction, ordered by
        /// row then column, and starts each well's field count at 0.
        /// </summary>
        private void InitializeWellInfo() {
            featureDB.BeginTransactionFeatureDB();
            var areaPositions = analysisProtocol.AnalysisRangeSetting.AnalysisWells;
            // The naming mode comes from the largest row number and is used for every caption, so
            // all wells follow the same naming style.
            var wellNamMode = WellNameConvertor.GetConvertMode(areaPositions.Max(item => item.Row));
            foreach (var item in areaPositions.OrderBy(item => item.Row).ThenBy(item => item.Column)) {
                var column = item.Column;
                var row = item.Row;
                var wellInfo = new DBManager.WellInfo() {
                    MeasurementID = measurementID,
                    Column = column,
                    Row = row,
                    Caption = WellNameConvertor.ColRowToWellName(column, row, wellNamMode, "."),
                    ColumnCaption = WellNameConvertor.ConvertColumn(column, wellNamMode),
                    RowCaption = WellNameConvertor.ConvertRow(row, wellNamMode),
                    ContainerID = measurementID,
                    Description = null,
                };
                var wellres = featureDB.InsertWellInfo(wellInfo);
                // The well ID is the ID the database assigns to the new row; all later counters
                // and time maps are keyed by it.
                var wellID = (int)wellres.AutoSetID.Value;
                this.analyzedFieldCountInWell[wellID] = 0;
            }
            // Clearing start and elapsed times and the job counter lets a re-initialized analyzer
            // start counting fresh.
            dateTimeWithWellID.Clear();
            elapsedTimeWithWellID.Clear();
            this.analyzedJobCount = 0;
            featureDB.EndTransactionFeatureDB();
        }
        /// <summary>
        /// Tracking parameter keys are always kept; in time-MIP mode the detection names and the
        /// link tree, root link, sub-link node and sub-link names are kept too, so projection
        /// results reach every timepoint.
        /// </summary>
        private void SetNoDeletedKeyList() {
            this.noDeletedKeyList = new List<string>(this.trackingParamNameList);
            // Gereneric; Timemipの時はオブジェクトに関連するものをすべて登録する
            if (this.analysisProtocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.First().TTarget == TimeAnalysisType.TimeInSameRegion) {
                // The hash set drops duplicate names before they are appended to the list.
                HashSet<string> keyHash = new HashSet<string>();
                foreach (var item in this.analysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList) {
                    keyHash.Add(item.Name);
                }
                foreach (var item in this.analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList) {
                    keyHash.Add("LinkTrees" + item.Name);
                    keyHash.Add(item.RootLinkSetting.Name);
                    foreach (var item2 in item.SubLinkSettingList) {
                        keyHash.Add(item2.LinkNode);
                        keyHash.Add(item2.Name);
                    }
                }
                this.noDeletedKeyList.AddRange(keyHash.ToList());
            }
        }
        #endregion
        /// <summary>
        /// ストレス削減のためにKeyを維持したままValueのObjectを解放する処理
        /// </summary>
        /// <param name="objectDic"></param>
        /// <param name="execludeKeyList"></param>
        private void ReleaseObjectDic(ref Dictionary<string, object> objectDic, List<string> execludeKeyList) {
            // 維持したいKeyをもつObjectのみ退避させる
            Dictionary<string, object> dic = new Dictionary<string, object>(execludeKeyList.Count);
            // Every kept key must exist in the dictionary, or the indexer throws, and each must
            // appear only once, or Add throws.
            foreach (var item in execludeKeyList) {
                dic.Add(item, objectDic[item]);
                objectDic.Remove(item);
            }
            // Disposes only values that are not kept; the kept values are put back afterwards
            // under the same keys.
            foreach (var item in objectDic.Values) {
                if (item is IDisposable) {
                    (item as IDisposable).Dispose();
                }
            }
            objectDic.Clear();
            // もとに戻す
            foreach (var entry in dic) {
                objectDic.Add(entry.Key, entry.Value);
            }
        }
        // 処理
        #region ロジック	
        /// <summary>
        /// 各プロトコルの実行
        /// </summary>
        /// <param name="objectDic"></param>
        private void ExecuteImageConvertion(ref Dictionary<string, object> objectDic) {
            // Each action reads and writes the shared dictionary in list order; the details
            // progress is always 0 here.
            for (int i = 0; i < imageConvertionList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, imageConvertionList[i].ToString(), 0);
                imageConvertionList[i].Execution(ref objectDic);
                // Abort is checked only between actions, so a running action finishes, or stops
                // through its processor's stop flag, before the exception is thrown.
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + imageConvertionList[i].ToString() + ".");
            }
        }
        private void ExecuteObjectDetection(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < objectDetectionList.Count; i++) {
                // Progress is the share of actions already started, e.g. with 4 actions it reports
                // 0, 25, 50 and 75.
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, objectDetectionList[i].ToString(), i * 100 / objectDetectionList.Count);

                objectDetectionList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + objectDetectionList[i].ToString() + ".");
            }
        }
        private void ExecuteObjectLink(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < objectLinkList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, objectLinkList[i].ToString(), 0);

                objectLinkList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + objectLinkList[i].ToString() + ".");
            }
        }
        /// <summary>
        /// The index and link-tree update actions come from CreateUIDGeneratorAndAction and run at
        /// different points of the timepoint pipeline.
        /// </summary>
        private void ExecuteUpdateIndices(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < updateIndicesList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, updateIndicesList[i].ToString(), 0);

                updateIndicesList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + updateIndicesList[i].ToString() + ".");
            }
        }
        private void ExecuteUpdateLinkTrees(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < updateLinkTreesList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, updateLinkTreesList[i].ToString(), 0);

                updateLinkTreesList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + updateLinkTreesList[i].ToString() + ".");
            }
        }

        private void ExecuteFeatureCalculation(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < featureCalculationList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, featureCalculationList[i].ToString(), 0);

                featureCalculationList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + featureCalculationList[i].ToString() + ".");
            }
        }
        private void ExecuteGateAnalysis(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < gateAnalysisList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, gateAnalysisList[i].ToString(), 0);

                gateAnalysisList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + gateAnalysisList[i].ToString() + ".");
            }
        }
        private void ExecuteTrackingAnalysis(ref Dictionary<string, object> objDic) {
            for (int i = 0; i < trackingAnalysisList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, trackingAnalysisList[i].ToString(), 0);

                trackingAnalysisList[i].Execution(ref objDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + trackingAnalysisList[i].ToString() + ".");
            }
        }
        /// <summary>
        /// The database actions get the dictionary by value because they only read objects to write
        /// them; like the analysis loops they check for abort after each action.
        /// </summary>
        private void ExecuteFeatureDBInsertion(Dictionary<string, object> objectDic) {
            for (int i = 0; i < featureDBInsertionList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, featureDBInsertionList[i].ToString(), 0);

                featureDBInsertionList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + featureDBInsertionList[i].ToString() + ".");
            }
        }
        /// <summary>
        /// The per-well STA actions; the runners call them only through delegates chosen for the
        /// well's last field.
        /// </summary>
        private void ExecuteCalcSTAWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeCalcSTAList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeCalcSTAList[i].ToString(), 0);

                writeCalcSTAList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeCalcSTAList[i].ToString() + ".");
            }
        }
        /// <summary>
        /// The group STA actions run only for the run's last job, added to the per-well STA
        /// delegate.
        /// </summary>
        private void ExecuteCalcGroupSTAWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeCalcGroupSTAList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeCalcGroupSTAList[i].ToString(), 0);

                writeCalcGroupSTAList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeCalcGroupSTAList[i].ToString() + ".");
            }
        }
        private void ExecuteLinkDataWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeLinkDataList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeLinkDataList[i].ToString(), 0);

                writeLinkDataList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeLinkDataList[i].ToString() + ".");
            }
        }
        private void ExecuteGateDataWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeGateDataList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeGateDataList[i].ToString(), 0);

                writeGateDataList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeGateDataList[i].ToString() + ".");
            }
        }
        /// <summary>
        /// Run once per Z pass after all timepoints, before the tracking STA and tracking region
        /// writes.
        /// </summary>
        private void ExecuteTrackingDataWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeTrackingDataList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeTrackingDataList[i].ToString(), 0);

                writeTrackingDataList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeTrackingDataList[i].ToString() + ".");
            }
        }
        private void ExecuteCalcTrackingSTAWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeCalcTrackingSTAList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeCalcTrackingSTAList[i].ToString(), 0);

                writeCalcTrackingSTAList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeCalcTrackingSTAList[i].ToString() + ".");
            }
        }
        private void ExecuteCalcTrackingGroupSTAWriting(Dictionary<string, object> objectDic) {
            for (int i = 0; i < writeCalcTrackingGroupSTAList.Count; i++) {
                if (this.doDetailsInformtionMessageEvent) DetailsInformationMessageEvent(this, System.Reflection.MethodBase.GetCurrentMethod().Name, writeCalcTrackingGroupSTAList[i].ToString(), 0);

                writeCalcTrackingGroupSTAList[i].Execution(objectDic);
                if (isAborting) throw new ImageProcessing.AbortedException("Finished " + writeCalcTrackingGroupSTAList[i].ToString() + ".");
            }
        }
        #endregion

        #endregion
        #region 解析サブ
        #region フラグ
        bool isAnalyzing = false;
        public bool IsAnalyzing { get { return isAnalyzing; } }
        /// <summary>
        /// isRunning and isStopping are set only in InitializeInstance.
        /// </summary>
        bool isRunning = false;
        public bool IsRunning { get { return isRunning; } }
        bool isStopping = false;
        public bool IsStopping { get { return isStopping; } }

        /// <summary>
        /// Read from worker threads in parallel mode; Abort sets it from outside the analysis.
        /// </summary>
        protected bool isAborting = false;
        #endregion
        /// <summary>
        /// Dispatches to the full or simple analysis chosen in Initialize; before Initialize it
        /// does nothing.
        /// </summary>
        public void AnalysisImageObject(int row, int col, int f) {
            this.analysisImageObjectAction(row, col, f);
        }
        /// <summary>
        /// Counts the field once, then for each Z slice runs all timepoints and writes the tracking
        /// results. Errors and aborts are reported through events and not rethrown.
        /// </summary>
        protected void AnalysisImageObjectCore(int row, int col, int f) {
            #region 画像解析
            isAnalyzing = true;
            Dictionary<string, object> objectDic = new Dictionary<string, object>();
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // 画像情報の初期化
            string descriptionMessage = "";
            // ウェルの情報を作る
            int fieldCount, jobCount, wellID;
            this.UpdateAnalyzedCount(measurementID, row, col, this.featureDB, out fieldCount, out jobCount, out wellID);// purpose; do not share heavy instance among parallel
            try {
                // setting z 
                for (int z = analyzerZRange.Item1; z <= analyzerZRange.Item2; z += analyzerZRange.Item3) {
                    // New tracking parameters for every Z pass, so tracking state never carries
                    // from one slice or field to the next.
                    this.SetTrackingParam(measurementID, row, col, ref objectDic);

                    Action<Dictionary<string, object>> actionSTA, actionTrackingSTA;
                    // The STA delegates stay no-ops unless this is the well's last field at the
                    // last Z slice.
                    this.SetSTAProcess(fieldCount, jobCount, wellID, z, out actionSTA, out actionTrackingSTA);

                    // In time-MIP mode this detects and links objects once on the projection,
                    // before the per-timepoint runs.
                    this.objectDetectionOfTimeMIP(row, col, f, z, objectDic);
                    this.analysisImageObjectCoreTimeRange(row, col, f, z, fieldCount, jobCount, wellID, descriptionMessage, actionSTA, objectDic);

                    // 細胞の挙動を解析する
                    // 追跡結果を作り終えてから、追跡番号を更新する
                    this.InformationMessageEvent(this, methodName, "Write Tracking Data" + descriptionMessage);
                    // Tracking results are written only after every timepoint of this slice has
                    // been analyzed, as the comment above says.
                    ExecuteTrackingDataWriting(objectDic);
                    this.InformationMessageEvent(this, methodName, "Calculate Tracking STA" + descriptionMessage); // 重（３回呼ばれたら３倍おもくなる）
                    actionTrackingSTA(objectDic);

                    this.InformationMessageEvent(this, methodName, "Write Tracking Region" + descriptionMessage);
                    this.writeRegionTracking(objectDic, this.regionDB, this.analysisProtocol, this.detailsInformationMessageEventAction);
                }
            } catch (Exception ex) {
                // Wraps up both aborts and failures, including the AggregateException from
                // parallel timepoints.
                this.ImageAnalyzerException(ex, descriptionMessage);
            } finally {
                // An empty keep list disposes everything left, including the kept per-timepoint
                // keys and tracking parameters.
                ReleaseObjectDic(ref objectDic, new List<string>());
                isAnalyzing = false;
            }
            #endregion
        }
        #region 細かい解析の時間軸

        /// <summary>
        /// 時系列解析
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="f"></param>
        /// <param name="z"></param>
        /// <param name="fieldCount"></param>
        /// <param name="jobCount"></param>
        /// <param name="wellID"></param>
        /// <param name="descriptionMessage"></param>
        /// <param name="executeCalcSTAWriting"></param>
        /// <param name="objectDic"></param>
        private void AnalysisImageObjectCoreInSeries(int row, int col, int f, int z, int fieldCount, int jobCount, int wellID, string descriptionMessage, Action<Dictionary<string, object>> executeCalcSTAWriting, Dictionary<string, object> objectDic) {
            // 現状処理が重いのでビルドタイプを64bitにしたほうが良い。
            // 時系列解析
            for (int ti = 0; ti < timepointList.Count; ti++) {
                // All timepoints share one dictionary, so kept keys such as tracking parameters
                // carry from each timepoint to the next in order.
                this.AnalysisImageObjectCoreAtOneTime(row, col, f, ti, z, fieldCount, jobCount, wellID, descriptionMessage, executeCalcSTAWriting, objectDic);
            }
        }
        private void AnalysisImageObjectCoreInParalell(int row, int col, int f, int z, int fieldCount, int jobCount, int wellID, string descriptionMessage, Action<Dictionary<string, object>> executeCalcSTAWriting, Dictionary<string, object> objectDic) {
            // execute core t fisrt to get deeplearning region, gate
            this.AnalysisImageObjectCoreAtOneTime(row, col, f, 0, z, fieldCount, jobCount, wellID, descriptionMessage, executeCalcSTAWriting, objectDic);
            if (timepointList.Count > 1) {
                var po = new ParallelOptions();
                // Limits the workers to the configured processor count, not to the machine's core
                // count.
                po.MaxDegreeOfParallelism = this.ProcessorCount;
                // 時系列解析
                Parallel.ForEach(Partitioner.Create(1, timepointList.Count)
                    , po
                    , (range, loopState) => {
                        // A shallow copy per range: kept values from timepoint 0 are shared by
                        // reference, while values a worker adds stay in its own copy.
                        Dictionary<string, object> od3 = new Dictionary<string, object>(objectDic);
                        try {
                            for (int ti = range.Item1; ti < range.Item2; ti++) {
                                // canceled
                                if (isAborting) {
                                    // Stop ends the loop; the remaining indices of this range
                                    // still pass through the check but do no analysis.
                                    loopState.Stop();
                                } else {
                                    // 解析開始(第１段階：データ読み込み、平坦化等の前処理 第２段階：物体検出、リンク)
                                    AnalysisImageObjectCoreAtOneTime(row, col, f, ti, z, fieldCount, jobCount, wellID, descriptionMessage, executeCalcSTAWriting, od3);
                                }
                            }
                        } catch {
                            // A failing partition disposes only the values of its copy that the
                            // shared dictionary does not hold, then rethrows so the caller reports
                            // the error or abort.
                            ReleaseObjectDic(ref od3, od3.Keys.Where(k => objectDic.ContainsKey(k) && ReferenceEquals(od3[k], objectDic[k])).ToList());
                            throw;
                        }
                    }
                    );
            }
        }
        #endregion
        /// <summary>
        /// 実行クラスをインスタンス化して、解析処理を回す（追跡前処理もしくは（parent包含
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="f"></param>
        /// <param name="tIndex"></param>
        /// <param name="z"></param>
        /// <param name="fieldCount"></param>
        /// <param name="jobCount"></param>
        /// <param name="wellID"></param>
        /// <param name="descriptionMessage"></param>
        /// <param name="executeCalcSTAWriting"></param>
        /// <param name="objectDic"></param>
        private void AnalysisImageObjectCoreAtOneTime(int row, int col, int f, int tIndex, int z, int fieldCount, int jobCount, int wellID, string descriptionMessage, Action<Dictionary<string, object>> executeCalcSTAWriting, Dictionary<string, object> objectDic) {
            // Runs one timepoint through the whole pipeline on the given dictionary and then
            // releases everything that is not kept.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            var t = timepointList[tIndex];
            InformationMessageEvent(this, methodName, "Start Analysis" + descriptionMessage);
            // On a failed load the STA delegate still runs, so a well whose last field has a
            // missing frame still gets its STA written.
            if (!initializeOneAnalysis(measurementID, row, col, f, tIndex, t, z, fieldCount, jobCount, wellID, out descriptionMessage, ref objectDic)) {
                executeCalcSTAWriting(objectDic);
                return;
            }
            // cnv
            InformationMessageEvent(this, methodName, "Start Image Convertion" + descriptionMessage);
            // Conversion comes first so detection sees the converted images.
            ExecuteImageConvertion(ref objectDic);
            // obj
            InformationMessageEvent(this, methodName, "Start Object Detection" + descriptionMessage);
            executeObjectDetection(ref objectDic);
            InformationMessageEvent(this, methodName, "Start Object Link" + descriptionMessage);
            executeObjectLink(ref objectDic);
            InformationMessageEvent(this, methodName, "Start Update Indices" + descriptionMessage);
            // Indices are updated after detection and linking but before feature calculation; link
            // trees are updated after tracking.
            ExecuteUpdateIndices(ref objectDic);
            InformationMessageEvent(this, methodName, "Start Feature Calculation" + descriptionMessage);
            ExecuteFeatureCalculation(ref objectDic);
            InformationMessageEvent(this, methodName, "Start Tracking Analysis" + descriptionMessage);
            ExecuteTrackingAnalysis(ref objectDic);
            InformationMessageEvent(this, methodName, "Start Update LinkTees" + descriptionMessage);
            ExecuteUpdateLinkTrees(ref objectDic);
            InformationMessageEvent(this, methodName, "Start Gate Analysis" + descriptionMessage);
            ExecuteGateAnalysis(ref objectDic);
            InformationMessageEvent(this, methodName, "Write Region" + descriptionMessage);
            // Regions are written before link, gate and feature rows, using the same dictionary
            // state.
            this.writeRegion(objectDic, this.regionDB, this.analysisProtocol, this.detailsInformationMessageEventAction);
            InformationMessageEvent(this, methodName, "Write Link Data" + descriptionMessage);
            ExecuteLinkDataWriting(objectDic);
            InformationMessageEvent(this, methodName, "Write Gate Data" + descriptionMessage);
            ExecuteGateDataWriting(objectDic);
            InformationMessageEvent(this, methodName, "Write Feature" + descriptionMessage);
            ExecuteFeatureDBInsertion(objectDic);
            InformationMessageEvent(this, methodName, "Calculate STA" + descriptionMessage);// 注意：これだけは次のタイムに行く前に１回だけ実行しないといけない
            // As the existing note says, this has to run once per timepoint, before the dictionary
            // is released below.
            executeCalcSTAWriting(objectDic);
            // Releases per-timepoint objects but keeps noDeletedKeyList, which carries tracking,
            // and in time-MIP mode detection results, into the next timepoint.
            ReleaseObjectDic(ref objectDic, noDeletedKeyList);
        }
        // オブジェクトの検出・追跡前までの初期化
        // deepleraning、オブジェクトの検出・追跡前までの解析
        /// <summary>
        /// 追跡用解析に使用。画像を取得し必要であればTIMEMIP画像を出力する関数
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="f"></param>
        /// <param name="z"></param>
        /// <param name="objDic"></param>
        /// <returns></returns>
        private bool GenerateObjectDetectionOfTimeMIP(int row, int col, int f, int z, Dictionary<string, object> objDic) {
            // parentを創るために解析する
            //  Part1：前処理 
            //  Part2：物体検出  一応ここで使うObjectNameだけ残しておけばよい
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Loads all timepoints of the field at once; the loader builds the time projection
            // from them.
            var imageParam = imageLoader(col, row, f, this.timepointList, usedChannelSetting, zRange, z);
            var imageLoaded = imageParam.Item1;
            var imageObject = imageParam.Item2;
            var param = imageParam.Item3;
            SetInitialObjectDicItem(ref objDic, imageObject, param);
            // Abort is checked before reporting the failed load, as in the per-timepoint
            // initializer; false means no projection was produced.
            if (!imageLoaded) {
                if (isAborting) {
                    throw new ImageProcessing.AbortedException("Finished " + methodName + ".");
                }
                ExceptionMessageEvent(this, methodName, "Skip analysis_R" + row + ", C" + col + ", F" + f, new Exception("Failed to create TMIP image. T = " + param.TimePoint));
                return false;
            }
            // part1 : 前処理
            InformationMessageEvent(this, methodName, "Start Image Convertion In TimeMIP");
            ExecuteImageConvertion(ref objDic);
            // part2 : 物体検出
            InformationMessageEvent(this, methodName, "Start Object Detection In TimeMIP");
            // Calls the detection and link methods directly because the matching delegates stay
            // no-ops in this mode.
            this.ExecuteObjectDetection(ref objDic);// detect時に干渉する他のチャンネルも元画像に再現される
            InformationMessageEvent(this, methodName, "Start Object Link In TimeMIP");
            this.ExecuteObjectLink(ref objDic);
            return true;
        }

        /// <summary>
        /// 簡易解析時
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="f"></param>
        protected void AnalysisImageObjectSimple(int row, int col, int f) {
            // object analysis
            #region 画像解析
            isAnalyzing = true;
            Dictionary<string, object> objectDic = new Dictionary<string, object>();
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string descriptionMessage = "";
            // This local empty list hides the field of the same name, so the release after each
            // slice disposes every IDisposable entry.
            List<string> noDeletedKeyList = new List<string>();
            try {
                Dictionary<int, MethodPreviewCallbackInfo> callbackInfoDic = new Dictionary<int, MethodPreviewCallbackInfo>();
                for (int z = analyzerZRange.Item1; z <= analyzerZRange.Item2; z += analyzerZRange.Item3) {
                    // Part1：前処理 
                    var t = timepointList[0];
                    descriptionMessage = "_R" + row + ", C" + col + ", T" + t + ", F" + f;
                    InformationMessageEvent(this, methodName, "Start Analysis" + descriptionMessage);
                    var imageParam = imageLoader(col, row, f, timepointList, usedChannelSetting, zRange, z);
                    var imageLoaded = imageParam.Item1;
                    var imageObject = imageParam.Item2;
                    var param = imageParam.Item3;
                    SetInitialObjectDicItem(ref objectDic, imageObject, param);
                    if (!imageLoaded) {
                        InformationMessageEvent(this, methodName, "Skip analysis");
                        // Thrown into the catch below, so a missing image is reported as an
                        // analysis error for the field.
                        throw new Exception("Image load missing.");
                    }
                    // These keys are set to null first so the preview mapping can read them
                    // without a missing-key exception when detection writes none of them.
                    objectDic[ImageAnalyzingInformation.FLOATIMAGE] = (ImageStack)null;
                    objectDic[ImageAnalyzingInformation.BINARYIMAGE] = (ImageStack)null;
                    objectDic[ImageAnalyzingInformation.BEFOREIMAGE] = (ImageStack)null;
                    objectDic[ImageAnalyzingInformation.AFTERIMAGE] = (ImageStack)null;
                    objectDic[ImageAnalyzingInformation.FEATUREVALUE] = (double[])null;
                    objectDic[ImageAnalyzingInformation.FEATUREFILTERREGION] = (YRegions)null;
                    InformationMessageEvent(this, methodName, "Start Image Convertion" + descriptionMessage);
                    ExecuteImageConvertion(ref objectDic);
                    InformationMessageEvent(this, methodName, "Start Object Detection" + descriptionMessage);
                    ExecuteObjectDetection(ref objectDic);
                    // The preview info is taken before the release below. Its stacks and regions
                    // are copies that are not IDisposable, so the release leaves them intact.
                    callbackInfoDic[z] = GenerateMethodPreviewCallbackInfo(objectDic);
                    ReleaseObjectDic(ref objectDic, noDeletedKeyList);
                }
                // Raised only after every slice succeeded; an exception skips the event.
                OneFieldCompletedEvent(this, MergeMethodPreviewCallbackInfo(callbackInfoDic));
            } catch (Exception ex) {
                ImageAnalyzerException(ex, descriptionMessage);
            } finally {
                ReleaseObjectDic(ref objectDic, noDeletedKeyList);
                isAnalyzing = false;
            }
            #endregion
        }

        /// <summary>
        /// プレビュー構想用のオブジェクト
        /// </summary>
        /// <param name="objectDic"></param>
        /// <returns></returns>
        private MethodPreviewCallbackInfo GenerateMethodPreviewCallbackInfo(Dictionary<string, object> objectDic) {
            // Copies the dictionary entries that matter for the detection method's input and
            // output object types into a new preview object.
            var callbackInfo = new MethodPreviewCallbackInfo();
            Action ac = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
            };
            Action aci = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
            };
            Action acit = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputRegion = (YRegions)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
                callbackInfo.FeatureValue = (double[])objectDic[ImageAnalyzingInformation.FEATUREVALUE];
                callbackInfo.FeatureRegion = (YRegions)objectDic[ImageAnalyzingInformation.FEATUREFILTERREGION];
            };
            // For Binary to Image, and for Label to Image below, the mapping copies some fields
            // and then throws, so those pairs end in the analysis error path.
            Action af = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
                callbackInfo.InputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                throw new Exception("Invalid Input");
            };
            Action afcf = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.InputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
            };
            Action afcfit = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.InputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputRegion = (YRegions)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
            };
            Action ai = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
                callbackInfo.InputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BINARYIMAGE];
                callbackInfo.InputRegion = (YRegions)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                throw new Exception("Invalid Input");
            };
            Action aif = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.InputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BINARYIMAGE];
                callbackInfo.OutputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
                callbackInfo.InputRegion = (YRegions)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
            };
            Action aifit = delegate {
                callbackInfo.InputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.OutputImage = (ImageStack)objectDic[ImageAnalyzingInformation.FLOATIMAGE];
                callbackInfo.InputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BINARYIMAGE];
                callbackInfo.OutputBinary = (ImageStack)objectDic[ImageAnalyzingInformation.BINARYIMAGE];
                callbackInfo.InputRegion = (YRegions)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
                callbackInfo.OutputRegion = (YRegions)objectDic[ImageAnalyzingInformation.AFTERIMAGE];
                callbackInfo.FeatureValue = (double[])objectDic[ImageAnalyzingInformation.FEATUREVALUE];
                callbackInfo.FeatureRegion = (YRegions)objectDic[ImageAnalyzingInformation.BEFOREIMAGE];
            };
            var mplDic = new Dictionary<Tuple<AnalysisObjectType, AnalysisObjectType>, Action> {
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image,AnalysisObjectType.Image), ac},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image,AnalysisObjectType.Binary), aci},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image,AnalysisObjectType.Label), acit},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary,AnalysisObjectType.Image), af},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary,AnalysisObjectType.Binary), afcf},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary,AnalysisObjectType.Label), afcfit},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label,AnalysisObjectType.Image), ai},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label,AnalysisObjectType.Binary), aif},
                { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label,AnalysisObjectType.Label), aifit}
            };
            // Searches the original protocol's detection settings from the last one backward and
            // takes the last algorithm of the first setting that has any; with none,
            // DetectionImageProcessing is used.
            var methodNameEnum = AnalysisMethodName.DetectionImageProcessing;
            for (int i = originalAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList.Count - 1; i >= 0; i--) {
                if (originalAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList[i].ImagingAlgorithm.Count > 0) {
                    methodNameEnum = originalAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList[i].ImagingAlgorithm.Last().MethodName;
                    break;
                }
            }
            // Maps the method by name; Enum.Parse throws if DetectionMethodName has no member of
            // that name.
            DetectionMethodName detectionMethodName = (DetectionMethodName)Enum.Parse(typeof(DetectionMethodName), methodNameEnum.ToString());
            var imgInfo = ImageAnalyzingInformation.MethodInfoDic[detectionMethodName.ToString()];
            // The key is the object type of the method's first AnalysisObjectValueInfo parameter
            // with its output object type; First throws if the method has no such parameter.
            var information = new Tuple<AnalysisObjectType, AnalysisObjectType>(((AnalysisObjectValueInfo)imgInfo.ParamValueAndInfos.First(x => x.ValueInfo is AnalysisObjectValueInfo).ValueInfo).ObjectType, imgInfo.OutputInfo.ObjectType);
            // Runs the one mapping that fits, filling callbackInfo; any other preview fields stay
            // null.
            mplDic[information]();


            return callbackInfo;
        }

        /// <summary>
        /// 一つのオブジェクトにしてとりあえず保存(tで）
        /// </summary>
        /// <param name="callbackInfoDic"></param>
        /// <returns></returns>
        private MethodPreviewCallbackInfo MergeMethodPreviewCallbackInfo(Dictionary<int, MethodPreviewCallbackInfo> callbackInfoDic) {
            var callbackInfo = new MethodPreviewCallbackInfo();
            // ここでzスライスの高さ
            var keys = callbackInfoDic.Keys.OrderBy(x => x).ToArray();
            var firstKey = keys[0];
            // The base object is the one stored in the dictionary and is changed in place.
            callbackInfo = callbackInfoDic[firstKey];
            if (callbackInfoDic.Count > 1) {
                // Adds the slice stored under z in the other stack into the base stack; a null
                // base field is left null.
                Action<ImageStack, int, ImageStack> AddImageAction = delegate (ImageStack img, int z, ImageStack element) {
                    if (img != null) {
                        img.Add(z, element[z]);
                    }
                };
                Action<YRegions, YRegions> AddYRegionAction = delegate (YRegions img, YRegions element) {
                    if (img != null) {
                        img.AddRange(element);
                    }
                };
                Action<int, MethodPreviewCallbackInfo> acAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.OutputImage, z, info.OutputImage);
                };
                Action<int, MethodPreviewCallbackInfo> aciAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.OutputBinary, z, info.OutputBinary);
                };
                Action<int, MethodPreviewCallbackInfo> acitAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddYRegionAction(callbackInfo.OutputRegion, info.OutputRegion);
                    // Feature values are appended slice by slice, e.g. [1.2, 3.4] and [5.6] give
                    // [1.2, 3.4, 5.6].
                    if (callbackInfo.FeatureValue != null) {
                        callbackInfo.FeatureValue = callbackInfo.FeatureValue.Concat(info.FeatureValue).ToArray();
                    }
                    if (callbackInfo.FeatureRegion != null) {
                        AddYRegionAction(callbackInfo.FeatureRegion, info.FeatureRegion);
                    }
                };
                Action<int, MethodPreviewCallbackInfo> afAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.OutputImage, z, info.OutputImage);
                    AddImageAction(callbackInfo.InputBinary, z, info.InputBinary);
                    throw new Exception("Invalid Input");
                };
                Action<int, MethodPreviewCallbackInfo> afcfAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.InputBinary, z, info.InputBinary);
                    AddImageAction(callbackInfo.OutputBinary, z, info.OutputBinary);
                    // out obj not used
                };
                Action<int, MethodPreviewCallbackInfo> afitAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.InputBinary, z, info.InputBinary);
                    AddYRegionAction(callbackInfo.OutputRegion, info.OutputRegion);
                };
                Action<int, MethodPreviewCallbackInfo> aiAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.OutputImage, z, info.OutputImage);
                    AddImageAction(callbackInfo.InputBinary, z, info.InputBinary);
                    AddYRegionAction(callbackInfo.InputRegion, info.InputRegion);
                    throw new Exception("Invalid Input");
                };
                Action<int, MethodPreviewCallbackInfo> aifAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.InputBinary, z, info.InputBinary);
                    AddImageAction(callbackInfo.OutputBinary, z, info.OutputBinary);
                    AddYRegionAction(callbackInfo.InputRegion, info.InputRegion);
                    // outobj not used
                };
                Action<int, MethodPreviewCallbackInfo> aifitAction = delegate (int z, MethodPreviewCallbackInfo info) {
                    AddImageAction(callbackInfo.InputImage, z, info.InputImage);
                    AddImageAction(callbackInfo.InputBinary, z, info.InputBinary);
                    AddYRegionAction(callbackInfo.InputRegion, info.InputRegion);
                    AddYRegionAction(callbackInfo.OutputRegion, info.OutputRegion);
                    if (callbackInfo.FeatureValue != null) {
                        callbackInfo.FeatureValue = callbackInfo.FeatureValue.Concat(info.FeatureValue).ToArray();
                    }
                };
                var mplDic = new Dictionary<Tuple<AnalysisObjectType, AnalysisObjectType>, Action<int, MethodPreviewCallbackInfo>> {
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image,AnalysisObjectType.Image), acAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image,AnalysisObjectType.Binary), aciAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image,AnalysisObjectType.Label), acitAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary,AnalysisObjectType.Image), afAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary,AnalysisObjectType.Binary), afcfAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary,AnalysisObjectType.Label), afitAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label,AnalysisObjectType.Image), aiAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label,AnalysisObjectType.Binary), aifAction},
                    { new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label,AnalysisObjectType.Label), aifitAction},
                };
                // Picks the input and output pair the same way as
                // GenerateMethodPreviewCallbackInfo, so the merge matches how each slice was
                // filled.
                var methodNameEnum = AnalysisMethodName.DetectionImageProcessing;
                for (int i = originalAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList.Count - 1; i >= 0; i--) {
                    if (originalAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList[i].ImagingAlgorithm.Count > 0) {
                        methodNameEnum = originalAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList[i].ImagingAlgorithm.Last().MethodName;
                        break;
                    }
                }
                DetectionMethodName detectionMethodName = (DetectionMethodName)Enum.Parse(typeof(DetectionMethodName), methodNameEnum.ToString());
                var imgInfo = ImageAnalyzingInformation.MethodInfoDic[detectionMethodName.ToString()];
                var information = new Tuple<AnalysisObjectType, AnalysisObjectType>(((AnalysisObjectValueInfo)imgInfo.ParamValueAndInfos.First(x => x.ValueInfo is AnalysisObjectValueInfo).ValueInfo).ObjectType, imgInfo.OutputInfo.ObjectType);
                // Starts at index 1 because the base slice is already in the result.
                for (int i = 1; i < keys.Length; i++) {
                    var z = keys[i];
                    var info = callbackInfoDic[z];
                    mplDic[information](z, info);
                }
                // Renumbers merged feature regions 0 to n-1, since each slice numbered its own
                // regions separately.
                if (callbackInfo.FeatureRegion != null) {
                    for (int i = 0; i < callbackInfo.FeatureRegion.Count; i++) {
                        callbackInfo.FeatureRegion[i].ObjectID = (uint)i;
                    }
                }
            }
            return callbackInfo;
        }
        #endregion
        #region eventから
        /// <summary>
        /// eventを通して外から直接解析することが可能
        /// </summary>
        /// <param name="imageObject"></param>
        /// <param name="param"></param>
        public void AnalysisImageObject(Image.NumericImageStack imageObject, OneFieldAnalysisParameter param) {
            isAnalyzing = true;
            Dictionary<string, object> objectDic = new Dictionary<string, object>();
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string descriptionMessage = "";
            // Stays a no-op unless the initializer below finds this is the well's last field.
            Action<Dictionary<string, object>> actionSTA = delegate (Dictionary<string, object> objDic) { return; };
            try {
                InformationMessageEvent(this, methodName, "Start Analysis" + descriptionMessage);
                int wellID;
                if (!InitializeOneAnalysis(measurementID, this.featureDB, imageObject, param, out descriptionMessage, out wellID, ref actionSTA, ref objectDic)) {
                    actionSTA(objectDic);
                    return;
                }
                InformationMessageEvent(this, methodName, "Start Object Detection" + descriptionMessage);
                ExecuteObjectDetection(ref objectDic);
                // object analysis
                if (!simpleAnalysis) {
                    InformationMessageEvent(this, methodName, "Start Object Link" + descriptionMessage);
                    ExecuteObjectLink(ref objectDic);
                    InformationMessageEvent(this, methodName, "Start Feature Calculation" + descriptionMessage);
                    ExecuteFeatureCalculation(ref objectDic);
                    InformationMessageEvent(this, methodName, "Start Update Indices" + descriptionMessage);
                    //　feautreを作り終えてから、Indicesを確認する
                    ExecuteUpdateIndices(ref objectDic);
                    InformationMessageEvent(this, methodName, "Start Gate Analysis" + descriptionMessage);
                    // 各platingのgate
                    ExecuteGateAnalysis(ref objectDic);
                    // 結果を書き込む
                    InformationMessageEvent(this, methodName, "Set Write Region Job" + descriptionMessage);
                    // Calls the region writer directly instead of through the writeRegion
                    // delegate.
                    regionWriter.WriteRegion(objectDic, regionDB, analysisProtocol, this.detailsInformationMessageEventAction);
                    InformationMessageEvent(this, methodName, "Write Link Data" + descriptionMessage);
                    ExecuteLinkDataWriting(objectDic);
                    InformationMessageEvent(this, methodName, "Write Gate Data" + descriptionMessage);
                    ExecuteGateDataWriting(objectDic);
                    // 結果を書き込む
                    InformationMessageEvent(this, methodName, "Write Feature" + descriptionMessage);
                    ExecuteFeatureDBInsertion(objectDic);// featureDBInsertionListに追加済み
                    InformationMessageEvent(this, methodName, "Calculate STA" + descriptionMessage);
                    actionSTA(objectDic);
                } else {
                    InformationMessageEvent(this, methodName, "Generate MethodPreviewCallbackInfo" + descriptionMessage);
                }
            } catch (Exception ex) {
                // Abort is recognized only when the exception, or its direct inner exception, is
                // exactly AbortedException; any other exception is reported as an analysis error.
                if (ex.GetType() == typeof(ImageProcessing.AbortedException) || (ex.InnerException != null && ex.InnerException.GetType() == typeof(ImageProcessing.AbortedException))) {
                    var message = (ex.GetType() == typeof(ImageProcessing.AbortedException)) ? ex.Message : ex.InnerException.Message;
                    AbortedAnalysisEvent(this, methodName, "Aborted" + descriptionMessage + " " + message);
                } else {
                    ExceptionMessageEvent(this, methodName, "Analysis Error" + descriptionMessage, ex);
                }
            } finally {
                if (objectDic != null) {
                    ReleaseObjectDic(ref objectDic, new List<string>());
                }
                isAnalyzing = false;
            }
        }
        /// <summary>
        /// Counts the field, records the well's start and elapsed time, fills the dictionary and
        /// picks the STA delegate for a caller-supplied image; it returns true unless aborting
        /// makes it throw.
        /// </summary>
        private bool InitializeOneAnalysis(int measurementID, FeatureDB db, Image.NumericImageStack imageObject, OneFieldAnalysisParameter param, out string descriptionMessage, out int wellID, ref Action<Dictionary<string, object>> actionSTA, ref Dictionary<string, object> objectDic) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            descriptionMessage = "";
            wellID = -1;

            InformationMessageEvent(this, methodName, "Set Analysis Parameter");
            descriptionMessage = "_W" + param.WellNumber + ", R" + param.RowIndex + ", C" + param.ColumnIndex + ", T" + param.TimePoint + ", F" + param.FieldIndex;
            int row = param.RowIndex;
            int col = param.ColumnIndex;
            // With no feature DB the well ID is -1, and the counter lookups below need an entry
            // for that ID.
            wellID = db == null ? -1 : db.GetWellID(measurementID, col, row);
            int fieldCount, jobCount;
            // row、colそのままで良い(SingleAnalysisParameterに設定されている)
            lock (lockObject) {
                // Counts only at the first timepoint, so later timepoints of the same field reuse
                // its counts, e.g. the 3rd field of a well gets fieldCount 3 at every timepoint.
                if (param.TimePoint == timepointList[0]) {
                    analyzedFieldCountInWell[wellID]++;
                    analyzedJobCount++;
                }
                fieldCount = analyzedFieldCountInWell[wellID];
                jobCount = analyzedJobCount;
            }

            var tupleWellIDTime = new Tuple<int, int>(wellID, param.TimePoint);
            // Only the well's first field stores start and elapsed times; the first record sets
            // the start, so its elapsed value is 0.
            if (fieldCount == 1) {
                if (!dateTimeWithWellID.ContainsKey(wellID)) {
                    dateTimeWithWellID[wellID] = param.DateTimeOffset;
                }
                var ts = param.DateTimeOffset.Subtract(dateTimeWithWellID[wellID]);
                elapsedTimeWithWellID[tupleWellIDTime] = (int)ts.TotalMilliseconds;
            }
            // Unlike the per-timepoint path, these values also hold TrackID -1, and no gate
            // dictionary is set.
            var staticValueDic = new Dictionary<string, object>() {
                { "WellID", wellID },
                { "AreaIndex",param.AreaIndex },
                { "FieldIndex",param.FieldIndex },
                { "ZIndex",param.ZIndex },
                { "TimePoint",param.TimePoint },
                { "TrackID",-1}
            };
            param.measurementID = measurementID;
            param.wellID = wellID;
            param.dateTimeWithWellID = dateTimeWithWellID[wellID];
            param.elapsedTimeWithWellID = elapsedTimeWithWellID[tupleWellIDTime];
            param.staticValueDic = staticValueDic;
            SetInitialObjectDicItem(ref objectDic, imageObject, param);
            // Per-well STA runs on the well's last field, and group STA is added when that field
            // is also the last job.
            if (fieldCount == numFieldsInWell[wellID]) {
                actionSTA = ExecuteCalcSTAWriting;
                if (jobCount == numJobs) {
                    actionSTA += ExecuteCalcGroupSTAWriting;
                }
            }
            if (isAborting) {
                throw new ImageProcessing.AbortedException("Finished " + methodName + ".");
            }
            return true;
        }
        #endregion
        #region static関数
        /// <summary>
        /// 解析開始時
        /// 前処理中途に使用する情報はObjectDicに入れておく
        /// 解析対象物
        /// </summary>
        /// <param name="imageObject"></param>
        /// <param name="param"></param>
        /// <param name="objectDic"></param>
        private void SetInitialObjectDicItem(ref Dictionary<string, object> objectDic, NumericImageStack imageObject, OneFieldAnalysisParameter param) {
            // Stores the analyzer's Z range in the parameter object before it goes into the
            // dictionary.
            param.zRange = zRange;
            objectDic["OneFieldAnalysisParameter"] = param as OneFieldAnalysisParameter;
            foreach (var item2 in imageObject) {
                // Each channel's stack goes under its own key, e.g. channel 2 becomes
                // "YCVImageCh2".
                var id = "YCVImageCh" + item2.Key.ToString();
                objectDic[id] = item2.Value as ImageStack;
            }
            // REFERENCENONE is always present with a null value.
            objectDic[ImageAnalyzingInformation.REFERENCENONE] = null;
            // 動体試験じゃないと使わないので削除予定 互換性のためにここに残す
            objectDic["CenterPositionX"] = param.CenterPositionX;
            objectDic["CenterPositionY"] = param.CenterPositionY;
            // template tree
            foreach (var item in templateLinkTreeList) {
                objectDic["TemplateTree" + item.TreeInfo.Name] = item;
            }
        }
        /// <summary>
        /// ウェルごとの解析枚数
        /// </summary>
        /// <param name="measurementID"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="db"></param>
        /// <param name="fieldCount"></param>
        /// <param name="jobCount"></param>
        /// <param name="wellID"></param>
        private void UpdateAnalyzedCount(int measurementID, int row, int col, FeatureDB db, out int fieldCount, out int jobCount, out int wellID) {
            wellID = db.GetWellID(measurementID, col, row);
            lock (lockObject) {
                analyzedFieldCountInWell[wellID]++;
                analyzedJobCount++;
                fieldCount = analyzedFieldCountInWell[wellID];
                jobCount = analyzedJobCount;
            }
        }
        /// <summary>
        /// ウェルごとの解析が終わったタイミングで発火
        /// </summary>
        /// <param name="fieldCount"></param>
        /// <param name="jobCount"></param>
        /// <param name="wellID"></param>
        /// <param name="z"></param>
        /// <param name="actionSTA"></param>
        /// <param name="actionTrackingSTA"></param>
        private void SetSTAProcess(int fieldCount, int jobCount, int wellID, int z, out Action<Dictionary<string, object>> actionSTA, out Action<Dictionary<string, object>> actionTrackingSTA) {
            actionSTA = delegate (Dictionary<string, object> objDic) { return; };
            actionTrackingSTA = delegate (Dictionary<string, object> objDic) { return; };
            if (fieldCount == numFieldsInWell[wellID] && z == analyzerZRange.Item2) {
                actionSTA = ExecuteCalcSTAWriting;
                actionTrackingSTA = ExecuteCalcTrackingSTAWriting;

                if (jobCount == numJobs) {
                    actionSTA += ExecuteCalcGroupSTAWriting;
                    actionTrackingSTA += ExecuteCalcTrackingGroupSTAWriting;
                }
            }
        }
        /// <summary>
        /// 追跡用の解析項目
        /// </summary>
        /// <param name="measurementID"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="objectDic"></param>
        private void SetTrackingParam(int measurementID, int row, int col, ref Dictionary<string, object> objectDic) {
            // Each tracking tree gets a fresh TrackingParameter, with its own ID generator and
            // result stores, tagged with the measurement, row and column.
            foreach (var item in this.trackingParamNameList) {
                objectDic[item] = new TrackingParameter() {
                    // 作成した追跡用データをため込む
                    InternalModelDictonaly = new ObjectRegionTrackingAnalysisInternalModel(),
                    // 追跡番号を生成する
                    TrackNumberGenerator = new IDGenerator(),
                    IsInitializing = false,
                    TimePointAnalysisItemDic = new TimePointAnalysisItems(),
                    TrackingDataDic = new Dictionary<long, ObjectTrackingData>(),
                    TrackingResult = new TrackingResult(),
                    MeasurementID = measurementID,
                    Row = row,
                    Column = col
                };
            }
        }
        /// <summary>
        /// 解析の例外もしくはキャンセルの場合
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="descriptionMessage"></param>
        private void ImageAnalyzerException(Exception ex, string descriptionMessage) {
            // Aborts go to AbortedAnalysisEvent and all else to ExceptionMessageEvent. A parallel
            // failure arrives as an AggregateException, whose InnerException is its first inner
            // exception, so an abort inside a worker is still recognized when it is that first
            // one.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            if (ex.GetType() == typeof(ImageProcessing.AbortedException) || (ex.InnerException != null && ex.InnerException.GetType() == typeof(ImageProcessing.AbortedException))) {
                var message = (ex.GetType() == typeof(ImageProcessing.AbortedException)) ? ex.Message : ex.InnerException.Message;
                AbortedAnalysisEvent(this, methodName, "Aborted" + descriptionMessage + " " + message);
            } else {
                ExceptionMessageEvent(this, methodName, "Analysis Error" + descriptionMessage, ex);
            }
        }
        #endregion
    }
}
