/*
 * Runs a job in three phases: a base first analysis, then creation of training data from its
 * results, then deep-learning threshold training. Each phase is started from the completion
 * handler of the phase before it. The constructor wires the base job events and the two
 * sub-providers' events to private handlers, which log, re-raise phase-specific events, and feed
 * progress into the shared ProgressChange event. Two flags record which phases have finished, and
 * Stop uses them to pick which phase to cancel. When the job ends, the application status is reset
 * to completedSoftwareStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Acts as an analysis job whose Complete event fires only once the training phases have ended
    /// or been cut short. The events overridden from the base class are raised only after the base
    /// job has finished and training has run or been skipped.
    /// </summary>
    public class DeepImageThresholdProvider : AnalysisJobProvider, IDisposable
    {
        /// <summary>
        /// Saved by StartAnalysis and passed again to both the training-data and training
        /// initializers, so all three phases use the same suffix.
        /// </summary>
        private string analysisFolderSuffix;

        /// <summary>
        /// Set from the training-data Completed event and read only by DeleteTrainData. It stays
        /// null until training data has been created at least once.
        /// </summary>
        private string trainDataFolder;

        /// <summary>
        /// Together with trainDataCompleted, this marks the current phase for Stop. If both are
        /// false, the first analysis is running. If only this one is true, training data is being
        /// made. If both are true, training is running.
        /// </summary>
        private bool firstAnalysisCompleted = false;
        private bool trainDataCompleted = false;
        /// <summary>
        /// Records how the job was initialized: true after the path-based InitJob succeeds, false
        /// after the overload that receives a ready MeasurementDataProvider.
        /// </summary>
        private bool tmpDoReleaseProvider = false;

        /// <summary>
        /// Holds the base job's result, mode and message. Both training-side completion paths use
        /// it for the final Complete, so it must be set before either of them runs.
        /// </summary>
        private Tuple<bool, Mode, string> firstAnalysisResult;
        private Dispatcher dispatcher = null;
        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
            set { dispatcher = value; }
        }
        #region Logger

        /// <summary>
        /// Defaults to a no-op, so the field is not null unless null is passed to the logging
        /// constructor.
        /// </summary>
        private Action<object, ILogObject> WriteLog = (sender, obj) => { };

        #endregion //Logger

        #region Property

        /// <summary>
        /// Every path that ends the job in this class restores the application status to this
        /// value. It is assigned only here.
        /// </summary>
        private SoftwareStatus completedSoftwareStatus = SoftwareStatus.Setting;

        private DeepImageThresholdSetting DeepImageThresholdSetting
        {
            get
            {
                // Single throws unless exactly one valid DeepImageThreshold pre-process
                // exists. Every read, including the one in DeleteTrainData, depends on the
                // protocol keeping that rule.
                return Protocol.PreProcessList.Single(p => p.IsValid && p.ProcessType == PreProcessType.DeepImageThreshold).DeepImageThresholdSetting;
            }
        }

        /// <summary>
        /// Created once per instance and reused on every run. Its handlers are attached in the
        /// constructor and detached in Dispose.
        /// </summary>
        private DeepImageThresholdTrainDataProvider deepImageThresholdTrainDataProvider = new DeepImageThresholdTrainDataProvider();
        public DeepImageThresholdTrainDataProvider DeepImageThresholdTrainDataProvider
        {
            get { return deepImageThresholdTrainDataProvider;   }
        }

        private DeepImageThresholdTrainProvider deepImageThresholdTrainProvider = new DeepImageThresholdTrainProvider();
        public DeepImageThresholdTrainProvider DeepImageThresholdTrainProvider
        {
            get { return deepImageThresholdTrainProvider; }
        }

        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        #endregion //Property

        #region ctor

        /// <summary>
        /// Each handler attached here has a matching removal in Dispose.
        /// </summary>
        public DeepImageThresholdProvider()
        {
            base.Started += AnalysisJobProvider_Started;
            
            base.ProgressChange += AnalysisJobProvider_ProgressChange;
            base.Complete += AnalysisJobProvider_Complete;

            DeepImageThresholdTrainDataProvider.Started += DeepImageThresholdTrainDataProvider_Started;
            DeepImageThresholdTrainDataProvider.ProgressChanged += DeepImageThresholdTrainDataProvider_ProgressChanged;
            DeepImageThresholdTrainDataProvider.ErrorOccured += DeepImageThresholdTrainDataProvider_ErrorOccured;
            DeepImageThresholdTrainDataProvider.Completed += DeepImageThresholdTrainDataProvider_Completed;

            DeepImageThresholdTrainProvider.Started += DeepLearningThresholdTrainProvider_Started;
            DeepImageThresholdTrainProvider.ProgressChanged += DeepLearningThresholdTrainProvider_ProgressChanged;
            DeepImageThresholdTrainProvider.ProgressInformationChanged += DeepImageThresholdTrainProvider_ProgressInformationChanged;
            DeepImageThresholdTrainProvider.EstimatedTimeChanged += DeepImageThresholdTrainProvider_EstimatedTimeChanged;
            DeepImageThresholdTrainProvider.LossValueChanged += DeepLearningThresholdTrainProvider_LossValueChanged;
            DeepImageThresholdTrainProvider.ErrorOccured += DeepLearningThresholdTrainProvider_ErrorOccured;
            DeepImageThresholdTrainProvider.Completed += DeepLearningThresholdTrainProvider_Completed;

        }
        public DeepImageThresholdProvider(Action<object, ILogObject> logAction) : this()
        {
            WriteLog = logAction;
        }
        #endregion //ctor

        #region dtor
        ~DeepImageThresholdProvider()
        {
            ProgressChange -= AnalysisJobProvider_ProgressChange;
            Complete -= AnalysisJobProvider_Complete;
        }
        #endregion dtor

        #region Provider Event

        /// <summary>
        /// These three events start with an empty handler, so they are raised without a null check.
        /// The phase-specific events below are null-checked before each raise.
        /// </summary>
        public override event Action<AnalysisJobProvider, string> Started = (sender, analysisFolder) => { };
        public override event Action<AnalysisJobProvider, int?, int?, string> ProgressChange = (sender, count, maxCount, message) => { };
        public override event Action<AnalysisJobProvider, bool, Mode, string> Complete = (sender, result, mode, message) => { };

        public event Action<DeepImageThresholdProvider, string> FirstAnalysisStarted;
        public event Action<DeepImageThresholdProvider, int?, int?, string> FirstAnalysisProgressChanged;
        public event Action<DeepImageThresholdProvider, bool, string> FirstAnalysisCompleted;

        public event Action<DeepImageThresholdProvider, bool, string> CreationDataStarted;
        public event Action<DeepImageThresholdProvider, int?, int?> CreationDataProgressChanged;
        public event Action<DeepImageThresholdProvider, string> CreationDataErrorOccured;
        public event Action<DeepImageThresholdProvider, bool, Dictionary<string, string>> CreationDataCompleted;


        public event Action<DeepImageThresholdProvider> TrainStarted;
        public event Action<DeepImageThresholdProvider, double> TrainProgressChanged;
        public event Action<DeepImageThresholdProvider, string> TrainEstimatedTimeChanged;
        public event Action<DeepImageThresholdProvider, string, int, float> TrainLossValueChanged;
        public event Action<DeepImageThresholdProvider, string> TrainErrorOccured;
        public event Action<DeepImageThresholdProvider, bool, string> TrainCompleted;

        /// <summary>
        /// This is the application-wide status object. StartAnalysis sets it to FirstAnalysis, and
        /// it keeps that value through training-data creation and training until an end path resets
        /// it.
        /// </summary>
        internal SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        #endregion

        #region Method

        #region InitJob
        /// <summary>
        /// InitJobBase returns success, the loaded measurement data and the protocol in that order.
        /// The job is initialized only if all three steps succeed: loading, finding a pre-process
        /// list, and the base InitJob.
        /// </summary>
        public override bool InitJob(string measurementPath, string protocolPath, bool initRangeSettting)
        {
            var result = base.InitJobBase(measurementPath, protocolPath, initRangeSettting);
            if (!result.Item1)
            {
                return false;
            }

            AnalysisProtocol protocol = result.Item3;

            //preProcessを持ってない入力シートが選ばれるとnullになるのでExceptionを防ぐためにスルーする
            if (protocol.PreProcessList == null)
            {
                return false;
            }

            var ret = base.InitJob(result.Item2, protocol);
            tmpDoReleaseProvider = true;
            return ret;
        }
        /// <summary>
        /// Used when the caller already holds loaded measurement data.
        /// </summary>
        public override bool InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode = true)
        {
            tmpDoReleaseProvider = false;
            return base.InitJob(measurementData, protocol, isFastAnalysisMode);
        }

        #endregion //Method

        #endregion

        #region process

        /// <summary>
        /// Both phase flags are reset so that Stop targets the first analysis again on a repeated
        /// run. The status is set before the base analysis starts, so listeners to Started already
        /// see FirstAnalysis.
        /// </summary>
        public override void StartAnalysis(string analysisFolderSuffix)
        {
            firstAnalysisCompleted = false;
            trainDataCompleted = false;

            StatusProvider.Status = SoftwareStatus.FirstAnalysis;
            this.analysisFolderSuffix = analysisFolderSuffix;

            base.StartAnalysis(analysisFolderSuffix);
        }
        public override void StartPreviewAnalysis(string analysisFolderName, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // This provider supports only full runs. Any call to preview throws.
            throw new NotImplementedException("DeepImageThreshold doesn't have the preview method.");
        }

        /// <summary>
        /// Only one phase is stopped per call. Example: after a successful first analysis, while
        /// training data is being made, firstAnalysisCompleted is true and trainDataCompleted is
        /// false, so only the training-data provider is stopped.
        /// </summary>
        public override void Stop()
        {
            if (!firstAnalysisCompleted)
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "FirstAnalysisStop" });

                base.Stop();
            }
            else if (!trainDataCompleted)
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainDataStop" });

                deepImageThresholdTrainDataProvider.Stop();
            }
            else
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainStop" });

                deepImageThresholdTrainProvider.Stop();
            }
        }
        #endregion //process

        #region Event handling

        #region AnalysisJobProvider

        /// <summary>
        /// This handler relays the base Started event. FirstAnalysisStarted fires first, then the
        /// overridden Started fires with the same analysis folder.
        /// </summary>
        void AnalysisJobProvider_Started(AnalysisJobProvider arg1, string arg2)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "FirstAnalysisStart" });
            if (FirstAnalysisStarted != null) FirstAnalysisStarted(this, arg2);
            Started(this, arg2);

        }
        void AnalysisJobProvider_ProgressChange(AnalysisJobProvider arg1, int? job, int? totalJob, string meg)
        {
            // Example: job 3 of 10 logs "completedJob=3,totalJob=10". If either count is null, a
            // single space is logged instead.
            string logMesseage = job != null && totalJob != null ? "completedJob=" + job + ",totalJob=" + totalJob : " " ;
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = logMesseage }); 
            if (FirstAnalysisProgressChanged != null) FirstAnalysisProgressChanged(this, job, totalJob, meg);
            ProgressChange(this, job, totalJob, meg);
        }
        /// <summary>
        /// The flag and the stored result are set before any event is raised. This means a
        /// FirstAnalysisCompleted handler that calls Stop reaches the training-data branch, and
        /// later completion paths can read firstAnalysisResult.
        /// </summary>
        void AnalysisJobProvider_Complete(AnalysisJobProvider sender, bool result, Mode mode, string msg)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "FirstAnalysisCompleted"});
            firstAnalysisCompleted = true;
            firstAnalysisResult = new Tuple<bool, Mode, string>(result, mode, msg);

            if (FirstAnalysisCompleted != null)
                FirstAnalysisCompleted(this, result, "FirstAnalysis:" + msg);

            // A successful first analysis leads straight into training-data creation, and Complete
            // is held back. On failure the job ends here, and Complete reports Mode.Normal in
            // place of the mode the base job reported.
            if(result == true)
            {
                StartCreateTrainData();
            }
            else
            {
                StatusProvider.Status = completedSoftwareStatus;
                Complete(this, result, Mode.Normal, msg);
            }
        }

        #endregion //AnalysisJobProvider

        #region Train

        /// <summary>
        /// The data provider receives the protocol, the experiment information, the analysis and
        /// training folders, the user name and the measurement sources. Its own Started,
        /// ProgressChanged and Completed events drive the next steps.
        /// </summary>
        private void StartCreateTrainData()
        {

            deepImageThresholdTrainDataProvider.Initialize(
                 Protocol,
                 MeasurementData.GetExperimentInfo(),
                 MeasurementData.Folders.PFAnalysis,
                 MeasurementData.AnalysisData.AnalysisFolder,
                 analysisFolderSuffix,
                 MeasurementData.Folders.PFTrain,
                 AccountProvider.Account.UserName,
                 MeasurementData,
                 MeasurementData.Source,
                 MeasurementData.ExSource,
                 MeasurementData.MeasurementBlock,
                 MeasurementData.AnalysisData.RegionDB
                 );
        }

        private void DeepImageThresholdTrainDataProvider_Started(DeepImageThresholdTrainDataProvider sender, bool result, string msg)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainDataStarted" });
            if (CreationDataStarted != null) CreationDataStarted(this, result, msg);
        }
        private void DeepImageThresholdTrainDataProvider_ProgressChanged(DeepImageThresholdTrainDataProvider sender, int? currentJob, int? totalJob)
        {
            string logMesseage = currentJob != null && totalJob != null ? "completedJob=" + currentJob + ",totalJob=" + totalJob : " ";
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = logMesseage });
            if (CreationDataProgressChanged != null) CreationDataProgressChanged(this, currentJob, totalJob);
            // Progress for this phase goes through the same ProgressChange event as the first
            // analysis, with its own message, and the counts start again from the data provider's
            // numbers.
            ProgressChange(this, currentJob, totalJob, "Makeing Train Data");
        }
        /// <summary>
        /// This handler only reports the error. It does not change the phase flags or raise
        /// Complete, so the job ends only when the data provider raises Completed.
        /// </summary>
        private void DeepImageThresholdTrainDataProvider_ErrorOccured(DeepImageThresholdTrainDataProvider sender, string msg)
        {
            if (CreationDataErrorOccured != null) CreationDataErrorOccured(this, msg);

            Exception ex = new Exception("DeepImageThreshold - Create Training Data Error:" + msg);

            var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_DEEP_IMAGE_THRESHOLD_ERROR, ex);

            Logger.Write(this, log);
        }
        private void DeepImageThresholdTrainDataProvider_Completed(DeepImageThresholdTrainDataProvider sender, bool result, string trainDataFolder, Dictionary<string, string> folderDescriptionDic)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainDataCompleted" });
            // The flag takes the result value. After a failed or stopped creation it stays false,
            // and Stop would still target the training-data provider.
            trainDataCompleted = result;
            this.trainDataFolder = trainDataFolder;

            if (CreationDataCompleted != null) CreationDataCompleted(this, result, folderDescriptionDic);
            

            // Training starts only when creation succeeds. Initialize runs first so that Start
            // uses the Python, engine and threshold settings along with the folder descriptions
            // just produced.
            if (result == true)
            {
                deepImageThresholdTrainProvider.Initialize(
                             SettingProvider.SystemSetting.PythonSetting
                           , SettingProvider.DeepLearningEngineSetting
                           , DeepImageThresholdSetting
                           , analysisFolderSuffix
                           , folderDescriptionDic
                           , MeasurementData.Folders.Reports
                           , 1
                       );

                deepImageThresholdTrainProvider.Start();
            }
            else
            {
                //途中でStopされた場合に 
                DeleteTrainData();
                StatusProvider.Status = completedSoftwareStatus;
                // The final Complete repeats the stored first-analysis outcome, which is a success
                // at this point. The training-data failure is visible only through
                // CreationDataCompleted.
                Complete(this, firstAnalysisResult.Item1, firstAnalysisResult.Item2, firstAnalysisResult.Item3);
            }
        }

        private void DeepLearningThresholdTrainProvider_Started(DeepImageThresholdTrainProvider sender)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainStarted" });
            if (TrainStarted != null) TrainStarted(this);
        }

        private void DeepLearningThresholdTrainProvider_ProgressChanged(DeepImageThresholdTrainProvider sender, double progress)
        {
            if (TrainProgressChanged != null) TrainProgressChanged(this, progress);
        }
       
        private void DeepImageThresholdTrainProvider_ProgressInformationChanged(DeepImageThresholdTrainProvider sender, int currentJob, int totalJob)
        {
            string logMessage = "completedJob=" + currentJob + ",totalJob=" + totalJob;
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = logMessage });
            // Training progress is also routed into ProgressChange, using the provider's job
            // counts and the message "Training Now".
            ProgressChange(this, currentJob, totalJob, "Training Now");
        }

        private void DeepImageThresholdTrainProvider_EstimatedTimeChanged(DeepImageThresholdTrainProvider sender, string estimatedTime)
        {
            if (TrainEstimatedTimeChanged != null) TrainEstimatedTimeChanged(this, estimatedTime);
        }
        private void DeepLearningThresholdTrainProvider_LossValueChanged(DeepImageThresholdTrainProvider sender, string description, int iter, float loss)
        {
            if (TrainLossValueChanged != null) TrainLossValueChanged(this, description, iter, loss);
        }
        /// <summary>
        /// The error is logged as a handled alarm and then relayed. It does not end the job; ending
        /// depends on the training provider's Completed event.
        /// </summary>
        private void DeepLearningThresholdTrainProvider_ErrorOccured(DeepImageThresholdTrainProvider sender, string msg)
        {
            Exception ex = new Exception("DeepImageThreshold - Training Error:" + msg);

            var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_DEEP_IMAGE_THRESHOLD_ERROR, ex);

            Logger.Write(this, log);
            if (TrainErrorOccured != null) TrainErrorOccured(this, msg);
        }

        /// <summary>
        /// Complete carries the first-analysis result, not the training result, which reaches
        /// listeners only through TrainCompleted. Complete is raised before the data is deleted and
        /// the status is reset, so its handlers still see the training folder and the FirstAnalysis
        /// status.
        /// </summary>
        private void DeepLearningThresholdTrainProvider_Completed(DeepImageThresholdTrainProvider sender, bool result, string bestDescription)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainCompleted" });
            if (TrainCompleted != null) TrainCompleted(this, result, bestDescription);
            Complete(this, firstAnalysisResult.Item1, firstAnalysisResult.Item2, firstAnalysisResult.Item3);

            DeleteTrainData();
            StatusProvider.Status = completedSoftwareStatus;
        }

        /// <summary>
        /// Deletion happens only when the setting asks for it and a folder was recorded. Reading
        /// DeepImageThresholdSetting here requires the protocol to still hold exactly one valid
        /// DeepImageThreshold pre-process.
        /// </summary>
        private void DeleteTrainData()
        {
            if (DeepImageThresholdSetting.DeleteTrainData && trainDataFolder != null)
            {
                //画像チェック用のソフトが画像を確保しているため、DLLのFileAccessを抜けたタイミングだと確実に消えない。
                System.Threading.Thread.Sleep(100);

                bool isFileDeleting = true;
                int deleteCount = 0;

                // The loop makes at most 10 recursive delete attempts, with a 500 ms pause after
                // each failure. If every attempt fails, the caller is blocked for about 100 + 10 ×
                // 500 = 5100 ms, and the folder is left in place with no error raised.
                while (isFileDeleting && deleteCount < 10)
                {
                    try
                    {
                        deleteCount++;
                        Directory.Delete(trainDataFolder, true);
                        isFileDeleting = false;
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
        }
        #endregion //Train

        #endregion //Event handling

        /// <summary>
        /// This detaches all fourteen handlers attached in the constructor. It does not stop or
        /// dispose the sub-providers and does not delete training data.
        /// </summary>
        public void Dispose()
        {
            base.Started -= AnalysisJobProvider_Started;
            base.ProgressChange -= AnalysisJobProvider_ProgressChange;
            base.Complete -= AnalysisJobProvider_Complete;

            deepImageThresholdTrainDataProvider.Started -= DeepImageThresholdTrainDataProvider_Started;
            deepImageThresholdTrainDataProvider.ProgressChanged -= DeepImageThresholdTrainDataProvider_ProgressChanged;
            deepImageThresholdTrainDataProvider.ErrorOccured -= DeepImageThresholdTrainDataProvider_ErrorOccured;
            deepImageThresholdTrainDataProvider.Completed -= DeepImageThresholdTrainDataProvider_Completed;

            deepImageThresholdTrainProvider.Started -= DeepLearningThresholdTrainProvider_Started;
            deepImageThresholdTrainProvider.ProgressChanged -= DeepLearningThresholdTrainProvider_ProgressChanged;
            deepImageThresholdTrainProvider.ProgressInformationChanged -= DeepImageThresholdTrainProvider_ProgressInformationChanged;
            deepImageThresholdTrainProvider.EstimatedTimeChanged -= DeepImageThresholdTrainProvider_EstimatedTimeChanged;
            deepImageThresholdTrainProvider.LossValueChanged -= DeepLearningThresholdTrainProvider_LossValueChanged;
            deepImageThresholdTrainProvider.ErrorOccured -= DeepLearningThresholdTrainProvider_ErrorOccured;
            deepImageThresholdTrainProvider.Completed -= DeepLearningThresholdTrainProvider_Completed;
        }
    }
}
