using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData.Ex;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Analysis job provider
    /// </summary>
    public class AnalysisJobProvider : IAnalysisJobProvider
    {
        /// <summary>
        /// Analysis controller
        /// </summary>
        private AnalysisController analysisController;

        /// <summary>
        /// Getting of the Account Provider
        /// </summary>
        internal AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>
        /// Getting of the Setting Provider
        /// </summary>
        internal SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        /// <summary>
        /// Log object
        /// </summary>
        internal LogProvider Logger { get { return AppProvider.Current.Logger; } }

        /// <summary>
        /// Remaining Time Contoller
        /// </summary>
        internal RemainingTimeContoller remainingTimeContoller;

        /// <summary>
        /// Calculate tile command
        /// </summary>
        private CalculateTileCommand calculateTileCommand = null;
        /// <summary>
        /// Start occurred
        /// </summary>
        public virtual event Action<AnalysisJobProvider, string> Started = (AnalysisJobProvider sender, string analysisFolder) => { };
        /// <summary>
        /// Progress change event
        /// </summary>
        public virtual event Action<AnalysisJobProvider, int?, int?, string> ProgressChange = (AnalysisJobProvider sender, int? count, int? maxCount, string message) => { };
        /// <summary>
        /// Complete event
        /// </summary>
        public virtual event Action<AnalysisJobProvider, bool, AnalysisJobProvider.Mode, string> Complete = (AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string message) => { };

        /// <summary>
        /// Measurement data
        /// </summary>
        private MeasurementDataProvider measurementData;
        /// <summary>
        /// Null until one of the InitJob overloads has run; StartAnalysis and the analysis
        /// callbacks dereference it without checking.
        /// </summary>
        public MeasurementDataProvider MeasurementData { get { return measurementData; } }

        /// <summary>
        /// Analysis protocol
        /// </summary>
        private AnalysisProtocol protocol;
        /// <summary>
        /// Holds a clone made in InitJob, so changes the job makes never reach the caller's
        /// protocol object.
        /// </summary>
        public AnalysisProtocol Protocol { get { return protocol; } }

        /// <summary>
        /// Fast analysis mode
        /// </summary>
        private bool isFastAnalysisMode;
        /// <summary>
        /// Decides whether StartAnalysis may reuse an existing finished analysis folder instead of
        /// starting a fresh one.
        /// </summary>
        public bool IsFastAnalysisMode { get { return isFastAnalysisMode; } }

        /// <summary>
        /// Captured per run by StartAnalysis and read again later in the Preprocess and Complete
        /// callbacks, so a second run changes what the first run's callbacks write.
        /// </summary>
        private bool isOutputOperationLog = true;

        /// <summary>
        /// When true, the completion handler closes the measurement. The path-based InitJob sets it
        /// because that overload opened the measurement itself; the overload that receives a
        /// measurement resets it to false because the caller owns it.
        /// </summary>
        private bool doReleaseProvider;
        public bool DoReleaseProvider { get { return doReleaseProvider; } set { doReleaseProvider = value; } }

        /// <summary>
        /// Start analysis time
        /// </summary>
        public DateTimeOffset StartAnalysisTime { get { return analysisController.StartAnalysisTime; } }
        /// <summary>
        /// End analysis time
        /// </summary>
        public DateTimeOffset EndAnalysisTime { get { return analysisController.EndAnalysisTime; } }

        /// <summary>
        /// Analysis Start Time
        /// </summary>
        public DateTime? StartDateTime { get { return this.remainingTimeContoller.StartDateTime; } }

        /// <summary>
        /// Analysis Completed Time
        /// </summary>
        public DateTime? CompletedTime { get { return this.remainingTimeContoller.CompletedTime; } }

        /// <summary>
        /// Elapsed Time
        /// </summary>
        public Tuple<decimal, string> ElapsedTime { get { return this.remainingTimeContoller.GetSecondToTimeStrAndUnit(this.remainingTimeContoller.ElapsedTime); } }

        /// <summary>
        /// Remaining Time
        /// </summary>
        public Tuple<decimal, string> RemainingTime { get { return this.remainingTimeContoller.GetSecondToTimeStrAndUnit(this.remainingTimeContoller.RemainingTime); } }

        /// <summary>
        /// An object for storing arbitrary information
        /// </summary>
        private object tag;
        /// <summary>
        /// Not read anywhere in this class; it exists only for callers to attach their own data to
        /// a job.
        /// </summary>
        public object Tag { get { return this.tag; } set { this.tag = value; } }


        /// <summary>
        /// Gets the folder name of analysis data.
        /// </summary>
        /// <param name="startAnalysisTime">Start analysis time</param>
        /// <param name="suffix">The suffix of folder name.</param>
        /// <returns>Folder name</returns>
        public static string GetAnalysisFolderName(DateTimeOffset startAnalysisTime, string suffix)
        {
            // The folder name format is owned by AnalysisFolderManager, so this and the
            // controller's folder naming stay consistent.
            return AnalysisFolderManager.GetAnalysisFolderName(startAnalysisTime, suffix);
        }

        /// <summary>
        /// Initialize job
        /// </summary>
        /// <param name="measurementPath">Measurement path</param>
        /// <param name="protocolPath">Protocol path</param>
        /// <param name="initRangeSettting">InitRangeSetting flag</param>
        /// <returns></returns> 
        public virtual bool InitJob(string measurementPath, string protocolPath, bool initRangeSettting)
        {
            // Item1 false means the load failed and was already logged by InitJobBase, so there is
            // nothing to clean up here.
            var result = InitJobBase(measurementPath, protocolPath, initRangeSettting);
            if (!result.Item1) { return false; }
            // The overload called here sets doReleaseProvider to false, so the flag has to be set
            // after this call or it would be overwritten.
            bool flag = InitJob(result.Item2, result.Item3);
            doReleaseProvider = true;
            return flag;
        }

        /// <summary>
        /// Initialize job
        /// </summary>
        /// <param name="measurementPath">MeasurementPath</param>
        /// <param name="protocolPath">ProtocolPath</param>
        /// <param name="initRangeSetting">Initrangesetting</param>
        /// <returns>bool, MeasurementDataProvider, AnalysisProtocol</returns>
        public Tuple<bool, MeasurementDataProvider, AnalysisProtocol> InitJobBase(string measurementPath, string protocolPath, bool initRangeSettting)
        {
            // Only ever false; the success path returns from inside the try block.
            bool flag = false;
            try
            {
                Exception loadException;
                // This load reports failure through the out parameter rather than by throwing, so
                // the failure is rethrown here to reach the shared catch and error log below.
                var prot = ProtocolProvider.Load(protocolPath, out loadException, false);
                if (loadException != null) { throw loadException; }
                // Tiles are converted before the measurement is opened, so the opened measurement
                // already includes the converted tile data.
                if (this.CheckTile(measurementPath, prot))
                {
                    // ConvertTile blocks until the conversion completes and throws if a non-skip
                    // error comes back, so a false return here only means the command reported
                    // failure without such an error.
                    if (!this.ConvertTile(this.AccountProvider.Account.UserName, measurementPath))
                    {
                        throw new Exception("Failed convert tile.");
                    }
                }
                MeasurementDataProvider measurement = new MeasurementDataProvider();
                if (!measurement.OpenMeasurement(measurementPath, null, true))
                {
                    throw new Exception("Failed open measurement data.");
                }
                // The tuple returned here carries the converted protocol, a failure exception, and
                // an optional message that is only traced.
                var protocol = ProtocolProvider.ConvertProtocolForBatchAnalysis(prot, measurement.Source, measurement.ExSource, this.AccountProvider.Account.UserName, initRangeSettting);
                if (protocol.Item2 != null)
                {
                    throw protocol.Item2;
                }
                if (protocol.Item3 != null && protocol.Item3 != "")
                {
                    Logger.Write(this, new TraceLog(protocol.Item3));
                }
                return new Tuple<bool, MeasurementDataProvider, AnalysisProtocol>(true, measurement, protocol.Item1);
            }
            catch (Exception e)
            {
                // Every failure, including tile conversion and opening the measurement, is logged
                // under the protocol-load error code. A measurement that was opened before a later
                // step failed is not closed here.
                this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_JOB_INITIALIZE_ERROR, e));
            }
            return new Tuple<bool, MeasurementDataProvider, AnalysisProtocol>(flag, null, null);
        }

        /// <summary>
        /// Initialize job
        /// </summary>
        /// <param name="measurementData">Measurement data</param>
        /// <param name="protocol">Analysis protocol</param>
        /// <param name="isFastAnalysisMode">Use cash data mode</param>
        /// <returns>Result</returns>
        public virtual bool InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode = true)
        {
            var result = true;
            this.measurementData = measurementData;
            // Assumes Clone returns an AnalysisProtocol; otherwise protocol becomes null and
            // StartAnalysis fails when it reads the range setting.
            this.protocol = protocol.Clone() as AnalysisProtocol;
            this.isFastAnalysisMode = isFastAnalysisMode;
            this.doReleaseProvider = false;
            return result;
        }

        /// <summary>
        /// Initialize job
        /// </summary>
        /// <param name="trainDataPath">Training data path</param>
        /// <param name="protocol">Analysis protocol</param>
        /// <returns>Result</returns>
        public virtual bool InitJob(string trainDataPath, AnalysisProtocol protocol)
        {
            // Training is not supported by this provider; the method is here only to satisfy the
            // interface.
            throw new NotImplementedException("AnalysisJobProvider has not Deep Learning Train InitJob");
        }

        /// <summary>
        /// Start analysis and waiting until complete 
        /// </summary>
        /// <param name="analysisFolderSuffix">Analysis folder suffix</param>
        public virtual void StartAnalysis(string analysisFolderSuffix)
        {
            // A batch run writes under the measurement's own analysis folder and records an
            // operation log.
            AnalysisController.AnalysisFolderMode mode = AnalysisController.AnalysisFolderMode.Auto;
            string parentFolder = measurementData.Folders.PFAnalysis;
            this.StartAnalysis(mode, parentFolder, analysisFolderSuffix, true);
        }

        /// <summary>
        /// Preview Analysis
        /// </summary>
        public virtual void StartPreviewAnalysis(string analysisFolderName, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            AnalysisController.AnalysisFolderMode mode = AnalysisController.AnalysisFolderMode.Auto;
            // A preview writes under the user work folder and records trace logs only, so
            // measurement results and operation logs are left untouched.
            string parentFolder = FolderUtil.UserWork;
            this.StartAnalysis(mode, parentFolder, analysisFolderName, false, simpleAnalysis, oneFieldCompletedEvent);
        }

        /// <summary>
        /// Unavailable in this class
        /// </summary>
        /// <param name="analysisFolderName">Analysis folder name</param>
        /// <exception cref="NotImplementedException">This class is mere analyze. It has not deep learning Train</exception>
        public virtual void StartTrain(string analysisFolderName)
        {
            throw new NotImplementedException("AnalysisJobProvider has not Deep Learning Train Start");
        }

        /// <summary>
        /// Unavailable in this class
        /// </summary>
        /// <param name="analysisFolderName">Analysis folder name</param>
        /// <exception cref="NotImplementedException">This class is mere analyze. It has not deep learning Train, Gate Batch</exception>
        public virtual void StartGatePreview(string analysisFolderName, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            throw new NotImplementedException("AnalysisJobProvider has not GatePreview Start");
        }

        /// <summary>
        /// Start analysis and waiting until complete 
        /// </summary>
        /// <param name="mode">Mode</param>
        /// <param name="parentFolder">Parent folder</param>
        /// <param name="analysisStr">Analysis string</param>
        /// <param name="isOutputOperationLog">Query whether or not to output the operation log</param>
        /// <param name="simpleAnalysis">Flag indicating whether or not a simple analysis</param>
        /// <param name="oneFieldCompletedEvent">One Field Completed Event</param>
        private void StartAnalysis(AnalysisController.AnalysisFolderMode mode, string parentFolder, string analysisStr,
            bool isOutputOperationLog, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            this.isOutputOperationLog = isOutputOperationLog;
            ExperimentInfo measurementInfo = null;
            string reuseAnalysisFolder = null;
            if (!simpleAnalysis)
            {
                // The reusable folder must be read before CloseAnalysis_Main below, because the
                // check reads the analysis data that is currently loaded.
                reuseAnalysisFolder = GetAnalysisFolder(measurementData, isFastAnalysisMode);

                measurementData.AnalysisData.CloseAnalysis_Main();
                measurementInfo = measurementData.GetExperimentInfo();
            }
            // The block index and protocol are applied to the measurement here because the
            // controller is handed measurementData.MeasurementBlock and
            // measurementData.Protocol.Source, not the fields of this class.
            measurementData.SetMeasurementBlock(protocol.AnalysisRangeSetting.MeasurementBlockIndex);
            measurementData.Protocol.SetProtocol(protocol, simpleAnalysis);

            if (!simpleAnalysis)
            {
                ILogObject logObject;
                if (isOutputOperationLog)
                {
                    logObject = AlarmInfoDictionary.GetLogObject(Model.LogDefineEnum.CHECK_ANALYSIS, null);
                    var operationLog = logObject as OperationLog;
                    operationLog.Information += ":" + parentFolder + ", " + analysisStr;
                }
                else
                {
                    logObject = new TraceLog("Check Analysis:" + parentFolder + ", " + analysisStr);
                }
                this.Logger.Write(this, logObject);
            }
            // A new controller is created for each run. All of its handlers are detached again in
            // analysisController_Complete, so a run that never completes keeps this provider
            // subscribed.
            this.analysisController = new AnalysisController();
            this.analysisController.ProgressChange += new Action<int?, int?, string>(analysisController_ProgressChange);
            this.analysisController.Complete += new Action<bool, bool, string>(analysisController_Complete);
            this.analysisController.Preprocess += new Action<string, string>(AnalysisPreprocess);
            this.analysisController.CreatedAnalysisFileAtTheStartTime += new Action<string, FeatureDB, RegionDB, AnalysisResult>(analysisController_CreatedAnalysisFileAtTheStartTime);
            this.analysisController.CreatedAnalysisFileAtTheEndTime += new Action<AnalysisResult>(analysisController_CreatedAnalysisFileAtTheEndTime);
            this.analysisController.OccurredError += new Action<HandledException>(analysisController_OccurredError);
            this.analysisController.OccurredInformation += new Action<ILogObject>(analysisController_OccurredInformation);
            this.analysisController.Postprocess += new Action<AnalysisProtocol, string, bool>(AnalysisPostprocess);

            this.remainingTimeContoller = new RemainingTimeContoller();
            // The timer is started before the controller, so its start time covers the whole run.
            this.remainingTimeContoller.Start(5);

            // Described as returning only after the analysis finishes; completion is still
            // reported through the Complete event raised by analysisController_Complete.
            this.analysisController.StartAnalysis(AccountProvider.Account.UserName, measurementData.Source, measurementData.ExSource, measurementData.MeasurementBlock, measurementData.Protocol.Source,
                SettingProvider.SystemSetting.PythonSetting, SettingProvider.DeepLearningEngineSetting, measurementData.ViewSetting.AnalysisViewSetting, mode, parentFolder, analysisStr, measurementInfo, simpleAnalysis, oneFieldCompletedEvent, reuseAnalysisFolder, SettingProvider.ActivateOptionSetting);
        }

        /// <summary>
        /// Stop analysis
        /// </summary>
        public virtual void Stop()
        {
            // Tile conversion runs inside InitJobBase before any controller exists, so Stop has to
            // cancel both stages. The lock keeps ConvertTile from disposing the command while it
            // is being stopped.
            lock (calculateTileCommandLockObject)
            {
                if (calculateTileCommand != null)
                {
                    calculateTileCommand.Stop();
                }
            }
            if (analysisController != null)
            {
                analysisController.Stop();
            }
        }

        /// <summary>
        /// Get an existing analysis folder name.
        /// </summary>
        /// <param name="measurement">Measurement data</param>
        /// <param name="isFastAnalysisMode">Flag whether or not a fast analysis</param>
        /// <returns>Existing analysis folder name, in the case where a DB does not exist NULL</returns>
        private string GetAnalysisFolder(MeasurementDataProvider measurement, bool isFastAnalysisMode)
        {
            string reuseAnalysisFolder = null;
            // Reuse is only considered in fast mode and only when analysis data is already loaded;
            // otherwise null means a fresh analysis.
            if (measurementData.AnalysisData.HasAnalysisData && isFastAnalysisMode)
            {
                //Generated after Measurement time
                bool metaDataFlag;
                // Without a stored metadata name, the result only counts as current if it began
                // after the measurement DB was converted. With a stored name, the names must
                // match.
                if (measurementData.AnalysisData.Result.ResultInfo.MetaDataName.Value == null)
                {
                    metaDataFlag = measurement.Source.DBInfo.ConvertDate < measurementData.AnalysisData.Result.ResultInfo.BeginTime;
                }
                else
                {
                    metaDataFlag = measurement.MetaDataFileName == measurementData.AnalysisData.Result.ResultInfo.MetaDataName.Value;
                }
                //MeasurementBlock same index
                bool mbFlag = true;
                // The exact type is compared, so subclasses of ExMeasurementBlock are treated as
                // ordinary blocks here.
                if (measurement.MeasurementBlock.GetType() == typeof(ExMeasurementBlock))
                {
                    mbFlag = measurement.MetaDataFileName == measurementData.AnalysisData.Result.ResultInfo.MetaDataName.Value;
                }

                // Only a result marked Done is reused; an interrupted or failed result always
                // causes a full rerun.
                if (metaDataFlag && mbFlag &&
                    ResultType.Success == measurementData.AnalysisData.Result.ResultInfo.Result)
                {
                    reuseAnalysisFolder = measurementData.AnalysisData.AnalysisFolder;
                }
            }
            return reuseAnalysisFolder;
        }

        /// <summary>
        /// Action before analysis process
        /// </summary>
        /// <param name="parentFolderName">Parent folder name</param>
        /// <param name="analysisFolderName">Analysis folder name</param>
        private void AnalysisPreprocess(string parentFolderName, string analysisFolderName)
        {
            ILogObject logObject;
            if (isOutputOperationLog)
            {
                // The per-run log file is opened before the first operation log entry is written
                // into it, and it is closed in analysisController_Complete.
                measurementData.OpenLog(analysisFolderName + "_", "_" + this.AccountProvider.Account.UserName + "_" + Environment.MachineName);

                logObject = AlarmInfoDictionary.GetLogObject(Model.LogDefineEnum.START_ANALYSIS, null);
                var operationLog = logObject as OperationLog;
                operationLog.Information += ":" + parentFolderName + ", " + analysisFolderName;
                // Goes through the information handler so the start entry is written to both the
                // measurement log and the system log.
                this.analysisController_OccurredInformation(logObject);
            }
            else
            {
                var trace = new TraceLog("Start Analysis:" + parentFolderName + ", " + analysisFolderName);
                this.Logger.Write(this, trace);
            }
        }

        /// <summary>
        /// Action after analysis process
        /// </summary>
        /// <param name="protocol">Analysis protocol</param>
        /// <param name="analysisFolderPath">Analysis folder path</param>
        /// <param name="isSimpleAnalysisMode">Simple analysis mode</param>
        private void AnalysisPostprocess(AnalysisProtocol protocol, string analysisFolderPath, bool isSimpleAnalysisMode)
        {
            if (!isSimpleAnalysisMode)
            {
                try
                {
                    // A report output failure is only logged, so the analysis itself still counts
                    // as complete.
                    this.MeasurementData.AnalysisData.OutputAnalysisData(protocol, WellRangeType.OnlyValid, MeasurementData.Folders.Reports);
                }
                catch (Exception e)
                {
                    var logObject = AlarmInfoDictionary.GetLogObject(Model.LogDefineEnum.CSV_OUTPUT_ERROR, e);
                    (logObject as HandledException).Information += MeasurementData.Folders.Reports;
                    this.Logger.Write(this, logObject);
                }
            }
        }

        /// <summary>
        /// Action to created analysis file at the start time
        /// </summary>
        /// <param name="analysisPath">Analysis path</param>
        /// <param name="featureDB">Feature DB</param>
        /// <param name="regionDB">Region DB</param>
        /// <param name="analysisResult">Analysis result</param>
        private void analysisController_CreatedAnalysisFileAtTheStartTime(string analysisPath, FeatureDB featureDB, RegionDB regionDB, AnalysisResult analysisResult)
        {
            // The analysis data is attached to the measurement before Started fires, so Started
            // listeners can already read the new analysis.
            this.MeasurementData.AnalysisData.SetAnalysisData(analysisPath, featureDB, regionDB, analysisResult);
            this.Started(this, analysisPath);
        }

        /// <summary>
        /// Action to created analysis file at the end time
        /// </summary>
        /// <param name="result">Analysis result</param>
        private void analysisController_CreatedAnalysisFileAtTheEndTime(AnalysisResult result)
        {
            this.MeasurementData.AnalysisData.SetAnalysisResult(result);
        }

        /// <summary>
        /// Action after complete analysis
        /// </summary>
        /// <param name="result">Analysis result</param>
        /// <param name="isSimpleAnalysisMode">Simple analysis mode</param>
        /// <param name="message">Exit message</param>
        private void analysisController_Complete(bool result, bool isSimpleAnalysisMode, string message)
        {
            // Diong off event
            this.analysisController.ProgressChange -= new Action<int?, int?, string>(analysisController_ProgressChange);
            // Handlers are detached first so that no late events from this controller reach this
            // provider after completion.
            this.analysisController.Complete -= new Action<bool, bool, string>(analysisController_Complete);
            this.analysisController.Preprocess -= new Action<string, string>(AnalysisPreprocess);
            this.analysisController.CreatedAnalysisFileAtTheStartTime -= new Action<string, FeatureDB, RegionDB, AnalysisResult>(analysisController_CreatedAnalysisFileAtTheStartTime);
            this.analysisController.CreatedAnalysisFileAtTheEndTime -= new Action<AnalysisResult>(analysisController_CreatedAnalysisFileAtTheEndTime);
            this.analysisController.OccurredError -= new Action<HandledException>(analysisController_OccurredError);
            this.analysisController.OccurredInformation -= new Action<ILogObject>(analysisController_OccurredInformation);
            this.analysisController.Postprocess -= new Action<AnalysisProtocol, string, bool>(AnalysisPostprocess);

            // Errors while writing the closing log are logged and do not prevent the timer stop,
            // measurement close and Complete event that follow.
            try
            {
                if (isOutputOperationLog)
                {
                    //close Logfile
                    var logObject = AlarmInfoDictionary.GetLogObject(Model.LogDefineEnum.EXIT_ANALYSIS, null);
                    var operationLog = logObject as OperationLog;
                    operationLog.Information += ":" + message + ", " + measurementData.Folders.AnalysisFolder;

                    this.analysisController_OccurredInformation(logObject);
                    // Closed after the completion entry has been written so the entry ends up in
                    // the per-run log.
                    measurementData.CloseLog();
                }
                else
                {
                    var trace = new TraceLog("Exit Analysis:" + message + ", " + measurementData.Folders.AnalysisFolder);
                    this.Logger.Write(this, trace);
                }
            }
            catch (Exception ex)
            {
                var logObject = AlarmInfoDictionary.GetLogObject(Model.LogDefineEnum.ANALYSIS_RESULT_SAVE_ERROR, ex);
                (logObject as HandledException).Information += ":Completed Process Error, " + measurementData.Folders.AnalysisFolder;
                this.analysisController_OccurredInformation(logObject);
            }

            this.remainingTimeContoller.Stop();

            if (doReleaseProvider)
            {
                // Only measurements opened by the path-based InitJob are closed; measurements
                // passed in by the caller stay open.
                measurementData.CloseMeasurement();
            }
            var mode = isSimpleAnalysisMode ? Mode.SimpleAnalysis : Mode.Normal;
            // Raised last, after cleanup, so listeners can start a new job right away.
            this.Complete(this, result, mode, message);
        }

        /// <summary>
        /// Action of execution progress change
        /// </summary>
        /// <param name="count">Count</param>
        /// <param name="maxCount">Max count</param>
        /// <param name="message">Message</param>
        private void analysisController_ProgressChange(int? count, int? maxCount, string message)
        {
            // Listeners get every update, including ones without counts; only updates that carry
            // both counts feed the remaining-time estimate.
            this.ProgressChange(this, count, maxCount, message);
            if (count != null && maxCount != null)
            {
                this.remainingTimeContoller.UpdateJob((int)count, (int)maxCount);
            }
        }

        /// <summary>
        /// Action to occur error log
        /// </summary>
        /// <param name="obj">Log object</param>
        private void analysisController_OccurredInformation(Model.ILogObject obj)
        {
            // Trace entries go only to the system log; every other entry is also written to the
            // measurement's log.
            if (!(obj is TraceLog))
            {
                measurementData.Write(obj);
            }
            this.Logger.Write(this, obj);
        }

        /// <summary>
        /// Action to occur error log
        /// </summary>
        /// <param name="obj">Handled exception</param>
        private void analysisController_OccurredError(HandledException obj)
        {
            measurementData.Write(obj);
            this.Logger.Write(this, obj);
        }

        /// <summary>
        /// Check for the existence of tiles to convert
        /// </summary>
        /// <param name="path"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        private bool CheckTile(string path, AnalysisProtocol protocol)
        {
            bool isExeConvert = false;
            if (protocol.ChannelSetting != null)
            {
                // Conversion runs if the F target uses tiles or the T target registers. A protocol
                // without a channel setting never converts.
                if (FTargetEnum.Tile == protocol.ChannelSetting.FTarget ||
                    TTargetEnum.Registration == protocol.ChannelSetting.TTarget)
                {
                    isExeConvert = true;
                }
            }
            return isExeConvert;
        }

        /// <summary>
        /// Converting tile
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool ConvertTile(string userName, string path)
        {

            List<CalculateTileParameter> listTileParam = new List<CalculateTileParameter>();

            listTileParam.Add(new CalculateTileParameter()
            {
                Path = path,
                Param = new PFData.MetaData.TileParameter() { ParameterID = 1 },
                Convertor = MeasurementDataAccesor.GetMetadataConvertor(path)
            });

            // The conversion reports completion through a callback, so this event turns the
            // asynchronous Exec into a blocking call.
            AutoResetEvent completeResetEvent = new AutoResetEvent(false);
            bool result = false;
            Dictionary<string, List<Exception>> convErrorList = null;
            Action<string, int, int, int, int, Exception> action =
                (string message, int count, int maxCount, int subCount, int subMaxCount, Exception ex) =>
                {
                    // The sub-step counts are forwarded as progress, so listeners see progress
                    // within the current item rather than across all items.
                    this.ProgressChange(this, subCount, subMaxCount, message);
                };

            Action<bool, Dictionary<string, List<Exception>>> completeAction =
                (bool resultAct, Dictionary<string, List<Exception>> errorList) =>
                {
                    result = resultAct;
                    convErrorList = errorList;
                    completeResetEvent.Set();
                };

            lock (calculateTileCommandLockObject)
            {
                calculateTileCommand = new CalculateTileCommand();
            }

            calculateTileCommand.Exec(userName, listTileParam, action, completeAction);
            // Waits with no timeout; if completeAction is never called, this thread blocks
            // forever.
            completeResetEvent.WaitOne();

            // The command is disposed and cleared under the lock so that a concurrent Stop either
            // sees the live command or sees null.
            lock (calculateTileCommandLockObject)
            {
                calculateTileCommand.Dispose();
                calculateTileCommand = null;
            }

            completeResetEvent.Dispose();

            // Conversion errors throw even when the result is true, which sends InitJobBase into
            // its error path.
            var tileError = this.GetTileError(convErrorList);

            if (tileError != null)
            {
                throw tileError;
            }

            return result;
        }

        /// <summary>
        /// Getting a tile exception
        /// </summary>
        /// <param name="convErrorList"></param>
        /// <returns></returns>
        private Exception GetTileError(Dictionary<string, List<Exception>> convErrorList)
        {
            Exception exception = null;

            if (convErrorList != null &&
                convErrorList.Count > 0)
            {
                foreach (var item in convErrorList)
                {
                    foreach (var errorItem in item.Value)
                    {
                        // Errors carrying the skip message do not count as failures; the first
                        // error of any other kind is returned.
                        if (errorItem.Message != CalculateTileCommand.skip_message)
                        {
                            exception = errorItem;
                            break;
                        }
                    }
                    if (exception != null)
                    {
                        break;
                    }
                }
            }

            return exception;
        }


        /// <summary>
        /// Guards calculateTileCommand between the conversion thread and Stop.
        /// </summary>
        private object calculateTileCommandLockObject = new object();

        /// <summary>
        /// Analysis mode
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Normal analysis
            /// </summary>
            Normal = 0,
            /// <summary>
            /// Only Normal and SimpleAnalysis are ever reported by this class; the other values are
            /// left for other job providers.
            /// </summary>
            SimpleAnalysis,
            /// <summary>
            /// Protocol-only updates reported by SingleAnalysisProvider.SetMeasurementProtocolOnly:
            /// ProtocolChange when the images are updated too, ProtocolChangeOnly when they are not.
            /// </summary>
            ProtocolChange,
            ProtocolChangeOnly,
            //Deep Learning Train
            DeepLearningTrainOnly,
            //Preview Gate
            GatePreview,
        }
    }
}
