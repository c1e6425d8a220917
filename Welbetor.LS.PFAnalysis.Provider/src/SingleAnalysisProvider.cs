/*
 * Keeps a single "running" analysis provider at a time out of a fixed set of specialized
 * providers, and relays their progress and completion events to its own subscribers. The
 * constructor creates the providers and subscribes to them once; an InitJob overload then picks
 * the running provider from the protocol through SelectRunningProvider and initializes it, and a
 * Start method launches it. When a provider reports completion, the software status is restored to
 * the value saved at start, subscribers are notified one by one, and runningProvider is cleared.
 * After that, a new InitJob is needed before the next start, and the properties that read through
 * runningProvider need a selection first.
 */
using System;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Analysis Provider 
    ///     分析控制を複数 起動できないような管理を行う
    /// </summary>
    public class SingleAnalysisProvider : IDisposable
    {
        /// <summary>
        /// A no-op default, so the delegate can be invoked even when the parameterless constructor
        /// is used; the logging constructor replaces it with the given action.
        /// </summary>
        private Action<object, ILogObject> WriteLog = (sender, obj) => { };

        /// <summary>
        /// 実際に実行される分析機能に依存するProvider 
        /// </summary>
        private AnalysisJobProvider runningProvider = null;

        /// <summary>
        /// 通常分析に利用されるProvider 
        /// </summary>
        private AnalysisJobProvider analysisJobProvider = new AnalysisJobProvider();

        /// <summary>
        /// Deep Learning(ResponseImage)に利用されるProvider 
        /// </summary>
        private DeepImageResponseProvider deepImageResponseProvider = null;

        /// <summary>
        /// Deep Learning(ThresholdImage)に利用されるProvider 
        /// </summary>
        private DeepImageThresholdProvider deepImageThresholdProvider = null;

        /// <summary>
        /// Welbetor Serverに利用されるProvider
        /// </summary>
        private WelbetorServerProvider welbetorServerProvider = null;

        /// <summary>
        /// Deep Learning(Train)に利用されるProvider 
        /// </summary>
        private DeepLearningTrainProvider deepLearningTrainProvider = null;
        private GatePreviewJobProvider gatePreviewJobProvider = null;
        /// <summary>
        /// The status to put back when a job completes. Each Start method sets it before changing
        /// the live status, and SingleAnalysisProvider_Complete applies it.
        /// </summary>
        private SoftwareStatus completedSoftwareStatus = SoftwareStatus.Preparing;

        #region ModuleProvider

        /// <summary>
        /// ProviderからのProgressChange CALLBACK 
        /// </summary>
        public event Action<AnalysisJobProvider, Int32?, Int32?, string> ProgressChange =
            (AnalysisJobProvider sender, Int32? count, Int32? maxCount, string message) => { };

        /// <summary>
        /// ProviderからのComplete CALLBACK 
        /// </summary>
        public event Action<AnalysisJobProvider, bool, AnalysisJobProvider.Mode, string> Complete =
            (AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode isSimpleAnalysisMode, string message) => { };

        /// <summary>
        /// デフォルトConstructor 
        /// </summary>
        public SingleAnalysisProvider()
        {
            // Providers are created before SetEvent runs, because SetEvent subscribes to each of
            // them.
            this.deepImageResponseProvider = new DeepImageResponseProvider();
            this.deepImageThresholdProvider = new DeepImageThresholdProvider();
            this.welbetorServerProvider = new WelbetorServerProvider();
            this.deepLearningTrainProvider = new DeepLearningTrainProvider();
            this.gatePreviewJobProvider = new GatePreviewJobProvider();

            this.SetEvent();
        }

        /// <summary>
        /// Same wiring as the default constructor, but with the given log action stored and handed
        /// to the providers that accept one.
        /// </summary>
        public SingleAnalysisProvider(Action<object, ILogObject> logAction)
        {
            this.WriteLog = logAction;

            // Only the response, threshold and server providers receive logAction; the train and
            // gate preview providers use their parameterless constructors.
            this.deepImageResponseProvider = new DeepImageResponseProvider(logAction);
            this.deepImageThresholdProvider = new DeepImageThresholdProvider(logAction);
            this.welbetorServerProvider = new WelbetorServerProvider(logAction);
            this.deepLearningTrainProvider = new DeepLearningTrainProvider();
            this.gatePreviewJobProvider = new GatePreviewJobProvider();

            this.SetEvent();
        }

        /// <summary>
        /// Destructor EVENT UN REGISTER
        /// </summary>
        ~SingleAnalysisProvider()
        {
            // Removes the same handlers that SetEvent added, one ProgressChange and one Complete
            // handler per provider.
            this.analysisJobProvider.ProgressChange -= SingleAnalysisProvider_ProgressChange;
            this.analysisJobProvider.Complete -= SingleAnalysisProvider_Complete;

            this.deepImageResponseProvider.ProgressChange -= SingleAnalysisProvider_ProgressChange;
            this.deepImageResponseProvider.Complete -= SingleAnalysisProvider_Complete;
            this.deepImageThresholdProvider.ProgressChange -= SingleAnalysisProvider_ProgressChange;
            this.deepImageThresholdProvider.Complete -= SingleAnalysisProvider_Complete;
            this.welbetorServerProvider.ProgressChange -= SingleAnalysisProvider_ProgressChange;
            this.welbetorServerProvider.Complete -= SingleAnalysisProvider_Complete;
            this.deepLearningTrainProvider.ProgressChange -= SingleAnalysisProvider_ProgressChange;
            this.deepLearningTrainProvider.Complete -= SingleAnalysisProvider_Complete;
            this.gatePreviewJobProvider.ProgressChange -= SingleAnalysisProvider_ProgressChange;
            this.gatePreviewJobProvider.Complete -= SingleAnalysisProvider_Complete;
            // Only the response provider is disposed from the finalizer; Dispose also covers the
            // threshold provider.
            this.deepImageResponseProvider.Dispose();
        }

        /// <summary>
        /// 各分析Provider EVENT REGIST
        ///     -> 各分析Results CALLBACK
        /// </summary>
        private void SetEvent()
        {
            // Every provider feeds the same two handlers, so subscribers of this class see events
            // from whichever provider is running without resubscribing when the selection changes.
            this.analysisJobProvider.ProgressChange += this.SingleAnalysisProvider_ProgressChange;
            this.analysisJobProvider.Complete += this.SingleAnalysisProvider_Complete;

            this.deepImageResponseProvider.ProgressChange += this.SingleAnalysisProvider_ProgressChange;
            this.deepImageResponseProvider.Complete += this.SingleAnalysisProvider_Complete;
            this.deepImageThresholdProvider.ProgressChange += this.SingleAnalysisProvider_ProgressChange;
            this.deepImageThresholdProvider.Complete += this.SingleAnalysisProvider_Complete;
            this.welbetorServerProvider.ProgressChange += this.SingleAnalysisProvider_ProgressChange;
            this.welbetorServerProvider.Complete += this.SingleAnalysisProvider_Complete;
            this.deepLearningTrainProvider.ProgressChange += this.SingleAnalysisProvider_ProgressChange;
            this.deepLearningTrainProvider.Complete += this.SingleAnalysisProvider_Complete;
            this.gatePreviewJobProvider.ProgressChange += this.SingleAnalysisProvider_ProgressChange;
            this.gatePreviewJobProvider.Complete += this.SingleAnalysisProvider_Complete;
        }

        /// <summary>
        /// These return the same instances that SetEvent subscribed to, so callers can reach
        /// provider-specific members while events keep flowing through this class.
        /// </summary>
        public AnalysisJobProvider AnalysisJobProvider { get { return analysisJobProvider; } }
        public DeepImageResponseProvider DeepImageResponseProvider { get { return deepImageResponseProvider; } }
        public DeepImageThresholdProvider DeepImageThresholdProvider { get { return deepImageThresholdProvider; } }
        public WelbetorServerProvider WelbetorServerProvider { get { return welbetorServerProvider; } }
        public DeepLearningTrainProvider DeepLearningTrainProvider { get { return deepLearningTrainProvider; } }
        public GatePreviewJobProvider GatePreviewJobProvider { get { return gatePreviewJobProvider; } }

        public Tuple<decimal, string> ElapsedTime
        {
            get
            {
                // Reads through runningProvider, so it needs a selected provider and is
                // unavailable after completion clears it.
                return this.runningProvider.ElapsedTime;
            }
        }

        public Tuple<decimal, string> RemainingTime
        {
            get
            {
                return this.runningProvider.RemainingTime;
            }
        }

        /// <summary>
        /// Like the time properties, this depends on runningProvider being set by an InitJob or
        /// SelectRunningProvider call.
        /// </summary>
        public MeasurementDataProvider MeasurementData { get { return this.runningProvider.MeasurementData; } }

        internal SoftwareStatusProvider StatusProvider
        {
            get
            {
                // Resolved from AppProvider.Current on every access rather than cached.
                return AppProvider.Current.StatusProvider;
            }
        }

        internal SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        #endregion ModuleProvider       

        #region PUBLIC Method

        #region InitJob

        /// <summary>
        /// 分析 Job 初期化処理 
        /// </summary>
        public void InitJob(String measurementPath, String protocolPath, bool initRangeSettting)
        {
            Exception error = null;
            // A load error or a missing file is raised to the caller; otherwise the protocol
            // result goes straight to provider selection.
            var protocol = ProtocolProvider.Load(protocolPath, out error);
            if (protocol == null) throw error ?? new System.IO.FileNotFoundException("Protocol file not found.", protocolPath);
            // Passing false means the server provider is never chosen on this path, even when the
            // server option is enabled.
            this.SelectRunningProvider(protocol, false);
            this.runningProvider.InitJob(measurementPath, protocolPath, initRangeSettting);
        }

        /// <summary>
        /// Used for training data; passing true lets the server option take precedence over the
        /// protocol's own settings.
        /// </summary>
        public void InitJob(String trainDataPath, AnalysisProtocol protocol)
        {
            this.SelectRunningProvider(protocol, true);
            this.runningProvider.InitJob(trainDataPath, protocol);
        }

        /// <summary>
        /// 分析 JOB 初期化処理  
        /// </summary>
        /// <param name="measurementData">Measurement</param>
        /// <param name="protocol">分析Protocol</param>
        /// <param name="isFastAnalysisMode">高速モード</param>
        public void InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode = true)
        {
            // Passing true lets the server provider win when the server option is enabled;
            // isFastAnalysisMode defaults to true.
            this.SelectRunningProvider(protocol, true);
            this.runningProvider.InitJob(measurementData, protocol, isFastAnalysisMode);
        }

        #endregion InitJob

        /// <summary>
        /// Runningに表示するProviderを制御
        ///     DeepLearning Response
        ///     DeepLearning Threshold
        ///     DeepLearning Train
        ///     --------
        ///     Normalize
        ///     DarkSubtraction
        /// </summary>
        public void SelectRunningProvider(AnalysisProtocol protocol, bool softwareWindowStart)
        {
            // protocol must be non-null; a null or empty PreProcessList is handled in the branches
            // below.
            var preProcessList = protocol.PreProcessList;

            // Branches are tested in order and the first match wins. The server option outranks
            // the gate preview and preprocessing settings, but only when softwareWindowStart is
            // true.
            if (this.SettingProvider.ActivateOptionSetting.EnableWelbetorServer && softwareWindowStart)
                this.runningProvider = this.welbetorServerProvider;

            /// GatePreview
            else if(protocol.GatePreviewSetting != null)
            {
                // Any non-null GatePreviewSetting selects gate preview regardless of the
                // preprocessing list.
                this.runningProvider = this.gatePreviewJobProvider;
            }
            else if(preProcessList == null || preProcessList.Count == 0)
            {
                // With no preprocessing entries the standard provider is used.
                this.runningProvider = this.analysisJobProvider;
            }
            /// DeepLearning Response
            else if (preProcessList.Any(pre => pre.IsValid && pre.ProcessType == PreProcessType.DeepImageResponse))
                this.runningProvider = this.deepImageResponseProvider;

            /// DeepLearning ThresholdImage
            else if (preProcessList.Any(pre => pre.IsValid && pre.ProcessType == PreProcessType.DeepImageThreshold))
                this.runningProvider = this.deepImageThresholdProvider;

            /// DeepLearning Train
            else if (preProcessList.Any(pre => pre.IsValid && pre.ProcessType == PreProcessType.DeepLearningTrainOnly))
                this.runningProvider = this.deepLearningTrainProvider;
            
            else
                this.runningProvider = this.analysisJobProvider;
        }
        #endregion PUBLIC Method

        /// <summary>
        /// 分析 START
        /// </summary>
        public void StartAnalysis(string analysisFolderSuffix)
        {
            // Complete will return the status to Preparing for a main analysis.
            completedSoftwareStatus = SoftwareStatus.Preparing;
            // The running status is set before starting, so a Complete raised during the call
            // still ends by overwriting it with completedSoftwareStatus.
            StatusProvider.Status = SoftwareStatus.RunningMain;
            this.runningProvider.StartAnalysis(analysisFolderSuffix);
        }

        /// <summary>
        /// Preview 
        ///     DeepLearning Response
        ///     DeepLearning Threshold
        ///     DeepLearning Train
        ///     --------
        ///     Normalize
        ///     DarkSubtraction
        /// </summary>
        public void StartPreviewAnalysis(String analysisFolderName, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // A simple preview restores whatever status was current. For example, PreviewReady
            // becomes RunningOneAndMulti while it runs and returns to PreviewReady on Complete; a
            // full preview returns to Preparing instead.
            completedSoftwareStatus = simpleAnalysis ? StatusProvider.Status : SoftwareStatus.Preparing;
            StatusProvider.Status = SoftwareStatus.RunningOneAndMulti;
            // Arguments are forwarded unchanged; the parent folder and callback handling are up to
            // the selected provider.
            this.runningProvider.StartPreviewAnalysis(analysisFolderName, simpleAnalysis, oneFieldCompletedEvent);
        }


        /// <summary>
        /// Train 開始
        /// </summary>
        /// <param name="trainFolderName">分析結果の出力フォルダ名称</param>
        public void StartTrain(string trainFolderName)
        {
            // Same status handling as StartAnalysis: RunningMain while training, then Preparing on
            // completion.
            completedSoftwareStatus = SoftwareStatus.Preparing;
            StatusProvider.Status = SoftwareStatus.RunningMain;
            this.runningProvider.StartTrain(trainFolderName);
        }

        /// <summary>
        /// GatePreview Method 
        /// </summary>
        /// <param name="analysisFolderName">フォルダ名</param>
        /// <param name="oneFieldCompletedEvent">1回の実行（この場合は複数枚のImage数） が完了したときに、呼び出される</param>
        public void StartGatePreview(String analysisFolderName, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            // Gate preview reports RunningMain while it runs and falls back to Preparing when it
            // completes.
            this.completedSoftwareStatus = SoftwareStatus.Preparing;
            this.StatusProvider.Status = SoftwareStatus.RunningMain;
            this.runningProvider.StartGatePreview(analysisFolderName, oneFieldCompletedEvent);
        }

        /// <summary>
        /// Stop Method
        /// </summary>
        public void Stop()
        {
            // Does nothing before any InitJob or after a completion has cleared runningProvider.
            if (this.runningProvider != null) this.runningProvider.Stop();
        }

        /// <summary>
        /// 各ProviderからのProgressChange CALLBACK
        ///     -> self変数へ登録
        ///     -> Progress BarのUPDATE ANNOUNCEMENT
        /// </summary>
        private void SingleAnalysisProvider_ProgressChange(AnalysisJobProvider sender, Int32? count, Int32? maxCount, String message)
        {
            // Passes the event through unchanged, including null count or maxCount values.
            this.ProgressChange(sender, count, maxCount, message);
        }

        /// <summary>
        /// 各ProviderからのComplete CALLBACK
        ///     -> Job終了通知
        ///     -> Log Write
        ///     -> self変数へ登録
        /// </summary>
        private void SingleAnalysisProvider_Complete(AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string message)
        {
            // Restores the status saved by the Start method that launched this job.
            StatusProvider.Status = completedSoftwareStatus;
            // Only Normal mode refreshes the sender's report folder, and it does so before
            // subscribers are notified so their handlers see the updated folder.
            if (mode == AnalysisJobProvider.Mode.Normal)
            {
                // Get the main analysis File Name at the moment once analysis is completed
                sender.MeasurementData.OnUpdateReportFolder();
            }
            // Notification goes through OnCompleteEvent so one failing subscriber does not stop
            // the others.
            OnCompleteEvent(new object[] { sender, result, mode, message });
            // Cleared last, so the failure logging in OnCompleteEvent can still use the provider
            // that finished.
            this.runningProvider = null;
        }

        #region Update
        /// <summary>
        /// MEASUREMENT ALGOTITH Provider情報 の Release
        /// </summary>
        public void SetMeasurementProtocolOnly(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool? updateImage, bool isCloseAnalysisData = true)
        {
            /// Update中画面 -> 解析画面1 DLGの表示
            StatusProvider.Status = SoftwareStatus.RunningOneAndMulti;

            /// 分析済みData COMPARISON 
            var isHasAnalysisData = measurementData.AnalysisData.HasAnalysisData;

            /// 分析済みDataありの場合、初期化 & Update通知
            if (isCloseAnalysisData && isHasAnalysisData)
            {
                // Existing results are closed and a change is announced before the new protocol is
                // applied, so views drop the old results first.
                measurementData.AnalysisData.CloseAnalysis_Main(false);
                measurementData.AnalysisData.OnChangeAnalysisData();
            }

            // 既存のprotocolをクリアしてから値を入れる。
            measurementData.Protocol.SetProtocol(protocol, false);

            /// HOME画面 戻る
            StatusProvider.Status = SoftwareStatus.PreviewReady;

            /// Mode設定 -> 解析Grid Update変数
            var mode = (updateImage != null && (bool)updateImage || isHasAnalysisData) ? AnalysisJobProvider.Mode.ProtocolChange : AnalysisJobProvider.Mode.ProtocolChangeOnly;
            // Because && binds tighter than ||, the mode is ProtocolChange when updateImage is
            // true or analysis data existed before closing; otherwise it is ProtocolChangeOnly.
            // For example, null and no data gives ProtocolChangeOnly. The sender is whatever
            // runningProvider holds and may be null.
            OnCompleteEvent(new object[] { runningProvider, true/*結果は成功*/, mode, "Update Protocol." });
        }
        #endregion Update

        #region EVENT

        /// <summary>
        /// Complete結果Event
        ///     ->　解析Dataの分類
        /// </summary>
        private void OnCompleteEvent(object[] param)
        {
            // The no-op initializer of Complete keeps its invocation list non-empty here. Each
            // handler is called separately so an exception in one is logged and the rest still
            // run.
            foreach (var action in Complete.GetInvocationList())
            {
                try
                {
                    // DynamicInvoke takes the boxed arguments in the order sender, result, mode,
                    // message, matching the Complete signature.
                    action.DynamicInvoke(param);
                }
                catch (Exception ex)
                {
                    // DynamicInvoke wraps handler exceptions in TargetInvocationException, so the
                    // logged exception is that wrapper.
                    var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.OtherDLLException, ex);
                    ((HandledException)log).Information += "Completed Event Error";
                    // Logging goes through runningProvider, or the standard provider when it is
                    // null after completion or from SetMeasurementProtocolOnly.
                    (runningProvider ?? analysisJobProvider).Logger.Write(this, log);
                }
            }
        }

        #endregion EVENT

        #region IDisposable Support

        /// <summary>
        /// Releases the response and threshold providers; event handlers stay attached until the
        /// finalizer removes them.
        /// </summary>
        public void Dispose()
        {
            this.deepImageResponseProvider.Dispose();
            this.deepImageThresholdProvider.Dispose();
        }

        #endregion IDisposable Support
    }
}
