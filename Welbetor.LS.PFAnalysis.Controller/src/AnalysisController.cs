/*
 * Runs one image-analysis job on a BackgroundWorker and reports on it to listeners through events.
 * StartAnalysis packs its arguments into an object array, and worker_DoWork reads them back by
 * index and checks the license. worker_DoWork then picks one of two paths. The full run creates
 * the analysis folder and start files, initializes and executes the sequencer, and saves the end
 * files. The partial run goes through an earlier analysis folder when
 * GetOptionalStartAnalysisParam finds no disqualifying change. Both paths share the sequencer, the
 * folder manager and the time and job-count fields, and worker_RunWorkerCompleted turns the
 * returned tuple or a thrown error into the Complete event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.DBManager;
using DBInfo = Welbetor.LS.PFAnalysis.DBManager.DBInfo;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.Controller
{
    ///<summary>
    /// シーケンスとフォルダー管理を行うクラスです。
    ///</summary>
    public class AnalysisController
    {
        /// <summary>フォルダー管理を担当するフィールドです。</summary>
        private AnalysisFolderManager folderManager = new AnalysisFolderManager();

        /// <summary>シーケンスを担当するフィールドです。</summary>
        private AnalysisSequencer sequencer = new AnalysisSequencer();

        /// <summary>シミュレータを起動している時のジョブ数です。</summary>
        private int maxJobOffset = 1;

        /// <summary>別スレッドで走らせるためのワーカーです。</summary>
        private BackgroundWorker worker;

        /// <summary>The simple-analysis flag of the running start, reported when the worker fails.</summary>
        private bool simpleAnalysis;

        /// <summary>解析の開始時刻を返します。</summary>
        public DateTimeOffset StartAnalysisTime
        {
            get
            {
                return this.startAnalysisTime;
            }
        }
        /// <summary>解析の開始時刻</summary>
        private DateTimeOffset startAnalysisTime;

        /// <summary>解析の終了時刻を返します。</summary>
        public DateTimeOffset EndAnalysisTime
        {
            get
            {
                return this.endAnalysisTime;
            }
        }
        /// <summary>解析の終了時刻</summary>
        DateTimeOffset endAnalysisTime;

        /// <summary>現在の解析ジョブの個数を返します。</summary>
        public int JobCount { get { return jobCount; } }
        /// <summary>現在の解析ジョブの個数</summary>
        private int jobCount;

        /// <summary>解析ジョブの最大個数を返します。</summary>
        public int MaxJobCount { get { return maxJobCount; } }
        /// <summary>解析ジョブの最大個数</summary>
        private int maxJobCount;

        /// <summary>強制終了フラグを返します。</summary>
        public bool IsStop
        {
            get
            {
                return sequencer.IsStop;
            }
            set
            {
                // The flag lives in the sequencer, so the reset in StartAnalysis and the outcome
                // check after a run both read the sequencer's own value.
                sequencer.IsStop = value;
            }
        }

        /// <summary>解析前処理のデリゲートです。</summary>
        public event Action<string, string> Preprocess = (string parent, string analysisFonderName) => { };

        /// <summary>解析のフォルダー・ファイル生成後に実行されるデリゲートです</summary>
        public event Action<string, FeatureDB, RegionDB, AnalysisResult> CreatedAnalysisFileAtTheStartTime = (string path, FeatureDB fdb, RegionDB regionDB, AnalysisResult result) => { };

        /// <summary>解析終了後に作成されるファイルに対して実行されるデリゲートです。</summary>
        public event Action<AnalysisResult> CreatedAnalysisFileAtTheEndTime = (AnalysisResult result) => { };

        /// <summary>解析後処理のデリゲートです。</summary>
        public event Action<AnalysisProtocol, string, bool> Postprocess = (AnalysisProtocol protocol, string path, bool isSimpleAnalysisMode) => { };

        /// <summary>プログレスバーの値をDLへ渡すイベントです。</summary>
        public event Action<int?, int?, string> ProgressChange = (int? count, int? maxCount, string message) => { };

        /// <summary>シーケンスが１フィールド終えるたびにプログレスバーを更新するイベントです。</summary>
        public event Action<int, string> ProgressChangeOneField = (int progress, string message) => { };

        /// <summary>解析シーケンスが完了するときに実行されるイベントです。</summary>
        public event Action<bool, bool, string> Complete = (bool result, bool isSimpleAnalysisMode, string message) => { };

        /// <summary>プログラム内で発生した不備があった場合に呼び出されるイベントです。</summary>
        public event Action<ILogObject> OccurredInformation = (ILogObject info) => { };

        /// <summary>プログラム内で想定する例外が発生した場合に呼び出すイベントです。</summary>
        public event Action<HandledException> OccurredError = (HandledException error) => { };

        /// <summary>プログラム内で処理シーケンスを実行します。</summary>
        public void StartAnalysis(string userName, MeasurementMetaData metaData, ExMeasurementMetaData exMetadata, MeasurementBlock block, AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, AnalysisViewSetting viewSetting, AnalysisFolderMode mode, string parentFolder, string analysisStr, Welbetor.LS.PF.ModelCommon.ExperimentInfo experimentInfo, bool simpleAnalysis, Action<object, EventArgs> oneFieldCompletedEvent, string preAnalysisFolder, ActivateOptionSetting activateOption)
        {
            // Clears the shared stop flag before the worker starts, so a Stop left over from an
            // earlier run does not make this run look aborted when IsStop is read afterwards.
            this.IsStop = false;
            // Kept in a field because worker_RunWorkerCompleted cannot read the simple flag from
            // e.Result when DoWork has thrown.
            this.simpleAnalysis = simpleAnalysis;

            // A new worker is created on every call; worker_RunWorkerCompleted removes its
            // handlers, disposes it and nulls the field.
            this.worker = new BackgroundWorker();
            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // The array order is a contract with worker_DoWork, which casts each element by
            // position, from 0 userName to 15 activateOption; adding or moving an argument means
            // changing both places. DoWork runs on a thread-pool thread, so every event raised
            // during the run fires there.
            this.worker.RunWorkerAsync(new object[]{userName, metaData, exMetadata, block, protocol, pythonSetting, deepLearningEngineSetting, viewSetting,
                mode, parentFolder, analysisStr, experimentInfo, simpleAnalysis, oneFieldCompletedEvent, preAnalysisFolder, activateOption});
        }

        /// <summary>解析シーケンスを停止させます。</summary>
        public void Stop()
        {
            // Only asks the sequencer to stop; StartAnalysis_Main decides the outcome afterwards
            // by reading IsStop.
            this.sequencer.Stop();
        }

        /// <summary>解析実行時のバックグラウンド処理</summary>
        /// <param name="sender">イベント発火時の引数</param>
        /// <param name="e">イベント発火時の引数</param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] param = e.Argument as object[];
            Tuple<bool, bool, string> result;

            var protocol = (AnalysisProtocol)param[4];
            // Read before the license check so that the failure tuple can also carry the simple
            // flag.
            var simpleAnalysis = (bool)param[12];
            var activateOption = (ActivateOptionSetting)param[15];

            string message = "";
            // The license is checked before anything touches disk; on failure no folder is
            // created, and only the error event and a failed Complete follow.
            if (AnalysisProtocolValidator.ValidationOfLicense(protocol, activateOption, out message))
            {
                // The earlier folder (index 14) is examined even for a simple analysis, but the
                // result is used only when the run is not simple.
                var optionalParam = GetOptionalStartAnalysisParam((AnalysisProtocol)param[4], (string)param[14]);

                if (optionalParam != null && !simpleAnalysis)
                {
                    // Partial path, taken only for a non-simple run with a non-null optionalParam.
                    // Example: an earlier folder whose protocol differs only in change flag 6
                    // yields a non-null optionalParam and lands here.
                    result = this.StartAnalysis_Main(new StartAnalysisParam
                    {
                        userName = (string)param[0],
                        metaData = (MeasurementMetaData)param[1],
                        exMetadata = (ExMeasurementMetaData)param[2],
                        block = (MeasurementBlock)param[3],
                        protocol = (AnalysisProtocol)param[4],
                        pythonSetting = (PythonSetting)param[5],
                        deepLearningEngineSetting = (DeepLearningEngineSetting)param[6],
                        viewSetting = (AnalysisViewSetting)param[7],
                        mode = (AnalysisFolderMode)param[8],
                        parentFolder = (string)param[9],
                        analysisStr = (string)param[10],
                        experimentInfo = (ExperimentInfo)param[11],
                        simpleAnalysis = simpleAnalysis,
                        oneFieldCompletedEvent = (Action<object, EventArgs>)param[13],
                        optionalParam = optionalParam
                    });
                }
                else
                {
                    // Full path; preAnalysisFolder and activateOption are not passed on, so this
                    // run does not use the earlier folder.
                    result = this.StartAnalysis_Main((string)param[0], (MeasurementMetaData)param[1], (ExMeasurementMetaData)param[2], (MeasurementBlock)param[3], (AnalysisProtocol)param[4], (PythonSetting)param[5],
                                                     (DeepLearningEngineSetting)param[6], (AnalysisViewSetting)param[7], (AnalysisFolderMode)param[8], (string)param[9], (string)param[10], (ExperimentInfo)param[11],
                                                     simpleAnalysis, (Action<object, EventArgs>)param[13]);
                }
            }
            else
            {
                // The text from ValidationOfLicense is inserted as it is between the two fixed
                // parts.
                var exception = new Exception("License options are insufficient to run" + message + ".");
                this.OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.LICENSE_OPTION_ERROR, exception));
                // The failed tuple travels through e.Result like any other result, so Complete
                // reports false with this exception text.
                result = new Tuple<bool, bool, string>(false, simpleAnalysis, exception.Message);
            }

            // worker_RunWorkerCompleted reads this value as Tuple<bool, bool, string>. If DoWork
            // throws instead, the completed handler reports the error and a failed result.
            e.Result = result;
        }

        /// <summary>解析完了時のバックグラウンド処理</summary>
        /// <param name="sender">イベント発火時の引数</param>
        /// <param name="e">イベント発火時の引数</param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unsubscribing and disposing here lets the next StartAnalysis start from a fresh
            // worker, and nulling the field drops the finished one.
            worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.Dispose();
            worker = null;
            // Reading e.Result rethrows when Error is set, so this branch takes the simple flag
            // from the field and sends a fixed message.
            if (e.Error != null)
            {
                this.OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_ABORTED, e.Error));
                this.Complete(false, this.simpleAnalysis, "Force Aborted");
                return;
            }
            // Otherwise the tuple from StartAnalysis_Main or from the license branch goes on
            // unchanged: success flag, simple flag, final message.
            var result = e.Result as Tuple<bool, bool, string>;
            this.Complete(result.Item1, result.Item2, result.Item3);
        }

        /// <summary>
        /// Returns null when there is no earlier folder, no protocol, or any change that rules out
        /// partial re-analysis. A non-null value selects the partial path in
        /// StartAnalysis_Main(StartAnalysisParam) unless the run is a simple analysis.
        /// </summary>
        private OptionalStartAnalysisParam GetOptionalStartAnalysisParam(AnalysisProtocol protocol, string preAnalysisFolder)
        {
            OptionalStartAnalysisParam optionalParam = null;

            // Without a protocol or an earlier folder the partial path cannot be used, so null is
            // returned without opening any file.
            if (protocol != null && preAnalysisFolder != null)
            {
                // The earlier protocol is read from a fixed file name inside the earlier folder.
                // CheckProtocols returns one flag per kind of change, and this class reads flags 0
                // to 6, so the array must hold at least seven.
                var prePtotocol = AnalysisProtocol.Load(Path.Combine(preAnalysisFolder, "AnalysisProtocol.ptl"), null, false);
                var isProtocolChange = AnalysisProtocolUtility.CheckProtocols(prePtotocol, protocol);
                var fdb = FeatureDB.Open(Path.Combine(preAnalysisFolder, "Feature.fdb"));
                // A feature DB without a ProcessingGroupInfo table is not a post-analysis one.
                var isPostAnalysis = fdb.GetTableInfo().Any(table => table.OriginalType == EOriginalTableType.ProcessingGroupInfo && table.Version == "1.0");
                // The DB is disposed only on the success path. If GetTableInfo throws, this line
                // is skipped.
                fdb.Dispose();

                // Any of flags 0 to 5, a deep-learning gate in the new protocol, or a
                // post-analysis feature DB rules out reuse. Flag 6 is not in this list: a change
                // there still allows reuse and makes the partial path reset gate data and run the
                // sequencer. Example: flags F,F,F,F,F,F,T with no deep-learning gate and no
                // ProcessingGroupInfo 1.0 table give a non-null result.
                if (!(isProtocolChange[0] || isProtocolChange[1] || isProtocolChange[2] ||
                    isProtocolChange[3] || isProtocolChange[4] || isProtocolChange[5] ||
                    AnalysisProtocolValidator.UsedDeepLearningFromGate(protocol) || isPostAnalysis))
                {
                    // The whole flag array is kept so that StartAnalysis_Main and
                    // InitializeDataBase can read flag 6 later.
                    optionalParam = new OptionalStartAnalysisParam()
                    {
                        preAnalysisFolder = preAnalysisFolder,
                        preProtocol = prePtotocol,
                        isProtocolChange = isProtocolChange
                    };
                }
            }

            return optionalParam;
        }

        /// <summary>
        /// 解析全体の処理
        /// </summary>
        /// <remarks>
        /// 解析プログラム起動直後の処理を行い，解析を実施します．
        /// </remarks>
        /// <param name="userName">ユーザー名</param>
        /// <param name="metaData">MDM情報</param>
        /// <param name="exMetadata">計測ユニット特有の情報</param>
        /// <param name="block">ブロックのMDM情報</param>
        /// <param name="protocol">プロトコルの情報</param>
        /// <param name="deepLearningEngineSetting">DeepLearning設定</param>
        /// <param name="viewSetting">View設定</param>
        /// <param name="mode">フォルダ作成モード</param>
        /// <param name="parentFolder">親フォルダパス</param>
        /// <param name="analysisStr">解析フォルダ名</param>
        /// <param name="experimentInfo">iCyto-EyeによるExperimentInfoオブジェクトでXMLと同じ設定情報を保持します。</param>
        /// <param name="simpleAnalysis">シンプル撮像結果解析かどうかのフラグ</param>
        /// <param name="oneFieldCompletedEvent">１フィールドの解析が完了した時に呼ばれるデリゲート</param>
        /// <returns>正常処理かどうかと解析がシンプルであるかのテプル
        /// とエラー情報を返却します．</returns>
        private Tuple<bool, bool, string> StartAnalysis_Main(string userName, MeasurementMetaData metaData, ExMeasurementMetaData exMetadata, MeasurementBlock block, AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, AnalysisViewSetting viewSetting, AnalysisFolderMode mode, string parentFolder, string analysisStr, Welbetor.LS.PF.ModelCommon.ExperimentInfo experimentInfo, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // 解析成功判定フラグ
            bool isSuccess = false;

            // 解析実施前のエラー情報
            string message = "Create Analysis Folder";

            // 保存ファイル名
            string analysisFolderPath = null;

            ResultType resultType = ResultType.Unknown;
            // Stays null if folder creation or start-file saving fails; the second try block below
            // reads it.
            Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string> createdFile = null;
            try
            {
                // 協解析フォルダの生成
                string analysisFolder;

                // 生成モードによる処理分け
                if (mode == AnalysisFolderMode.Auto)
                {
                    // Auto uses the folder method that inserts date and time, and every other mode
                    // uses CreateAnalysisFolder. Both fill startAnalysisTime through the out
                    // parameter, and the end files later record that value.
                    analysisFolder = this.folderManager.CreateAnalysisFolderInsertDateTime(parentFolder, out this.startAnalysisTime, analysisStr, !simpleAnalysis);
                }
                else
                {
                    analysisFolder = this.folderManager.CreateAnalysisFolder(parentFolder, out this.startAnalysisTime, analysisStr, !simpleAnalysis);
                }

                // A null folder name is turned into an exception. The catch below then reports
                // ANALYSIS_ABORTED, and analysisFolderPath stays null.
                if (analysisFolder == null)
                {
                    throw new Exception("Failed analysis folder name.");
                }
                // analysisFolder is a name under parentFolder; the combined path is what the save
                // steps and Postprocess receive.
                analysisFolderPath = Path.Combine(parentFolder, analysisFolder);

                // Preprocess gets the parent and the bare folder name before any start file
                // exists.
                this.Preprocess(parentFolder, analysisFolder);

                // 途中経過表示
                this.ProgressChangeEventOfAnalysisController(0, 1, message, MethodBase.GetCurrentMethod().Name);

                // 開始時のファイル作成
                createdFile = simpleAnalysis
                    ? new Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string>(new Tuple<FeatureDB, DBInfo, List<ReagentInfo>>(null, null, null), null, null, "")
                    : this.folderManager.SaveFilesOfAnalysisStart(userName, analysisFolderPath, metaData, exMetadata, block, protocol, viewSetting, this.startAnalysisTime, experimentInfo);

                // 途中経過表示
                message = "Initialize Analysis Job";
                // Null count and maximum are passed through as they are; only the message changes
                // at this step.
                this.ProgressChangeEventOfAnalysisController(null, null, message, MethodBase.GetCurrentMethod().Name);

                // シーケンスアイテムの初期化
                this.InitSequencer(metaData, exMetadata, block, protocol, pythonSetting, deepLearningEngineSetting, createdFile.Item1, createdFile.Item2, simpleAnalysis, oneFieldCompletedEvent);

                // 簡易解析ではない場合のイベント実行
                if (!simpleAnalysis)
                {
                    // Raised after the sequencer has been initialized with the new databases and
                    // before Exec, so listeners get the feature and region DBs before image
                    // analysis begins.
                    this.CreatedAnalysisFileAtTheStartTime(analysisFolderPath, createdFile.Item1.Item1, createdFile.Item2, createdFile.Item3);
                }

                // 撮像画像解析
                this.sequencer.Exec();

                // IsStop is read only after Exec returns, so a Stop during the run ends as Aborted
                // with isSuccess false rather than as an exception.
                if (this.IsStop)
                {
                    isSuccess = false;
                    resultType = ResultType.Aborted;
                    message = "Aborted";
                }
                else
                {
                    isSuccess = true;
                    resultType = ResultType.Success;
                    message = "Completed";
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including the null folder name, ends here;
                // the second try block still runs, so end files and Postprocess follow even a
                // failed run.
                isSuccess = false;
                resultType = ResultType.UnknownError;
                message = "Force Aborted";
                this.OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_ABORTED, ex));
            }
            finally
            {
                // Handlers are cleared and sequencer objects released whatever the outcome, and
                // endAnalysisTime is taken after that release.
                this.ReleaseSequencer();
                this.endAnalysisTime = DateTimeOffset.Now;
            }

            // Saving is in its own try so that a failure here leaves resultType as the analysis
            // set it; it does make isSuccess false and replaces the message.
            try
            {
                if (!simpleAnalysis)
                {
                    // 途中経過表示
                    string saveMessage = "Save Analysis Result Files";
                    // Reports the last count from the sequencer against its maximum plus the
                    // offset.
                    this.ProgressChangeEventOfAnalysisController(this.jobCount, this.maxJobCount, saveMessage, MethodBase.GetCurrentMethod().Name);

                    // 解析終了後のファイル処理
                    Tuple<AnalysisResult> result = folderManager.SaveFilesOfAnalysisEnd(userName, analysisFolderPath, createdFile.Item4, metaData, exMetadata, protocol, createdFile.Item1.Item1, this.startAnalysisTime, resultType, this.endAnalysisTime);

                    // 簡易解析ではない場合のイベント実行
                    this.CreatedAnalysisFileAtTheEndTime(result.Item1);
                }

                // 解析後処理の実行
                this.Postprocess(protocol, analysisFolderPath, simpleAnalysis);
            }
            catch (Exception ex)
            {
                // A save or Postprocess failure is reported separately as
                // ANALYSIS_RESULT_SAVE_ERROR.
                isSuccess = false;
                message = "Failed Analysis Result Files";
                this.OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_RESULT_SAVE_ERROR, ex));
            }
            finally
            {
                // The counter grows by one at the end of every run, failed or not. Example: a
                // sequencer that last reported 10 of 10 shows as 10 of 11 through the offset, and
                // this step brings it to 11 of 11.
                this.jobCount++;
                this.ProgressChangeEventOfAnalysisController(this.jobCount, this.maxJobCount, "Exit Analysis", MethodBase.GetCurrentMethod().Name);
            }

            // Item1 is success, Item2 the simple flag as passed in, and Item3 the last message:
            // Completed, Aborted, Force Aborted or Failed Analysis Result Files.
            return new Tuple<bool, bool, string>(isSuccess, simpleAnalysis, message);
        }

        /// <summary>
        /// Partial re-analysis into a new folder. It passes the earlier folder to
        /// SaveFilesOfAnalysisStart, adjusts the new databases for dose and gate changes, and runs
        /// the sequencer only when flag 6 is set. worker_DoWork calls it only for non-simple runs,
        /// so the simpleAnalysis checks here always take the non-simple side.
        /// </summary>
        private Tuple<bool, bool, string> StartAnalysis_Main(StartAnalysisParam param)
        {
            var userName = param.userName;
            var metaData = param.metaData;
            var exMetadata = param.exMetadata;
            var block = param.block;
            var protocol = param.protocol;
            var deepLearningEngineSetting = param.deepLearningEngineSetting;
            var viewSetting = param.viewSetting;
            var mode = param.mode;
            var parentFolder = param.parentFolder;
            var analysisStr = param.analysisStr;
            var experimentInfo = param.experimentInfo;
            var simpleAnalysis = param.simpleAnalysis;
            var oneFieldCompletedEvent = param.oneFieldCompletedEvent;
            // optionalParam is dereferenced without a check; worker_DoWork makes sure it is
            // non-null before it chooses this overload.
            var preAnalysisFolder = param.optionalParam.preAnalysisFolder;
            var preProtocol = param.optionalParam.preProtocol;
            var isProtocolChange = param.optionalParam.isProtocolChange;

            // 解析成功判定フラグ
            bool isSuccess = false;

            // 解析実施前のエラー情報
            string message = "Create Analysis Folder";

            // 保存ファイル名
            string analysisFolderPath = null;

            ResultType resultType = ResultType.Unknown;
            Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string> createdFile = null;
            try
            {
                // 協解析フォルダの生成
                string analysisFolder;

                // 生成モードによる処理分け
                if (mode == AnalysisFolderMode.Auto)
                {
                    analysisFolder = this.folderManager.CreateAnalysisFolderInsertDateTime(parentFolder, out this.startAnalysisTime, analysisStr, !simpleAnalysis);
                }
                else
                {
                    analysisFolder = this.folderManager.CreateAnalysisFolder(parentFolder, out this.startAnalysisTime, analysisStr, !simpleAnalysis);
                }

                if (analysisFolder == null)
                {
                    throw new Exception("Failed analysis folder name.");
                }
                analysisFolderPath = Path.Combine(parentFolder, analysisFolder);

                this.Preprocess(parentFolder, analysisFolder);

                // 途中経過表示
                this.ProgressChangeEventOfAnalysisController(0, 1, message, MethodBase.GetCurrentMethod().Name);

                // 開始時のファイル作成
                createdFile = simpleAnalysis
                    ? new Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string>(new Tuple<FeatureDB, DBInfo, List<ReagentInfo>>(null, null, null), null, null, "")
                    : this.folderManager.SaveFilesOfAnalysisStart(userName, analysisFolderPath, metaData, exMetadata, block, protocol, viewSetting, this.startAnalysisTime, experimentInfo, preAnalysisFolder);

                // Item1.Item3 holds the reagent and dose information requested for the new files.
                // It may be null, and then neither new reagents nor rebuilt well-group statistics
                // are written.
                var fdb = createdFile.Item1.Item1;
                var requestDoseInfos = createdFile.Item1.Item3;
                // The dose information from the new files is compared with the reagents stored for
                // measurement ID 1, and the result decides whether the well-group data is rebuilt.
                var isChangeDose = AnalysisProtocolUtility.CheckReagentInfo(fdb.GetReagent(1), requestDoseInfos);

                message = "Initialize Analysis Job";
                // The database changes come before the sequencer runs: with flag 6, gate data must
                // be reset and the sequencer re-initialized before the Exec below.
                this.InitializeDataBase(createdFile, param, isChangeDose);

                // 事後解析の場合
                if (isProtocolChange[6])
                {
                    // 実行前に，事後解析を行う
                    this.sequencer.Exec();
                }
                else if (isChangeDose && requestDoseInfos != null)
                {
                    // Without a gate change the sequencer is never executed here. When only the
                    // dose changed, the well-group statistics deleted in InitializeDataBase are
                    // recomputed for measurement 1.
                    this.SetWellGroupInformation(fdb, protocol, block, 1);
                }

                // 簡易解析ではない場合のイベント実行
                if (!simpleAnalysis)
                {
                    // The event sees the databases as they are after the adjustment above and any
                    // sequencer run.
                    this.CreatedAnalysisFileAtTheStartTime(analysisFolderPath, createdFile.Item1.Item1, createdFile.Item2, createdFile.Item3);
                }

                // Here IsStop reflects only a Stop issued during the database work or the optional
                // Exec.
                if (this.IsStop)
                {
                    isSuccess = false;
                    resultType = ResultType.Aborted;
                    message = "Aborted";
                }
                else
                {
                    isSuccess = true;
                    resultType = ResultType.Success;
                    message = "Completed";
                }
            }
            catch (Exception ex)
            {
                isSuccess = false;
                resultType = ResultType.UnknownError;
                message = "Force Aborted";
                this.OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_ABORTED, ex));
            }
            finally
            {
                // Called even when this path never initialized the sequencer; it only nulls the
                // handlers and calls ReleaseObject.
                this.ReleaseSequencer();
                this.endAnalysisTime = DateTimeOffset.Now;
            }

            try
            {
                if (!simpleAnalysis)
                {
                    // 途中経過表示
                    string saveMessage = "Save Analysis Result Files";
                    // Same save sequence as the full path; the end files get the feature DB that
                    // the partial start created.
                    this.ProgressChangeEventOfAnalysisController(this.jobCount, this.maxJobCount, saveMessage, MethodBase.GetCurrentMethod().Name);

                    // 解析終了後のファイル処理
                    Tuple<AnalysisResult> result = folderManager.SaveFilesOfAnalysisEnd(userName, analysisFolderPath, createdFile.Item4, metaData, exMetadata, protocol, createdFile.Item1.Item1, this.startAnalysisTime, resultType, this.endAnalysisTime);

                    // 簡易解析ではない場合のイベント実行
                    this.CreatedAnalysisFileAtTheEndTime(result.Item1);
                }

                // 解析後処理の実行
                this.Postprocess(protocol, analysisFolderPath, simpleAnalysis);
            }
            catch (Exception ex)
            {
                // As in the full path, a save failure overrides isSuccess and the message but
                // keeps resultType.
                isSuccess = false;
                message = "Failed Analysis Result Files";
                this.OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_RESULT_SAVE_ERROR, ex));
            }
            finally
            {
                // Same per-run increment as the full path, which keeps JobCount moving even when
                // the sequencer reported nothing in this run.
                this.jobCount++;
                this.ProgressChangeEventOfAnalysisController(this.jobCount, this.maxJobCount, "Exit Analysis", MethodBase.GetCurrentMethod().Name);
            }

            return new Tuple<bool, bool, string>(isSuccess, simpleAnalysis, message);
        }

        /// <summary>
        /// Adjusts the new feature and region databases before any analysis runs. The layout and
        /// stain information is always written. Reagents and well-group tables are reset only when
        /// the dose changed. Gate results and well-group tables are reset, and the sequencer
        /// re-initialized, only when flag 6 is set. A thrown exception reaches the first catch in
        /// StartAnalysis_Main as a forced abort.
        /// </summary>
        private void InitializeDataBase(Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string> createdFile, StartAnalysisParam param, bool isChangeDose)
        {
            var fdb = createdFile.Item1.Item1;
            var rdb = createdFile.Item2;
            var requestDoseInfos = createdFile.Item1.Item3;
            var userName = param.userName;
            var metaData = param.metaData;
            var exMetadata = param.exMetadata;
            var block = param.block;
            var protocol = param.protocol;
            var pythonSetting = param.pythonSetting;
            var deepLearningEngineSetting = param.deepLearningEngineSetting;
            var viewSetting = param.viewSetting;
            var mode = param.mode;
            var parentFolder = param.parentFolder;
            var analysisStr = param.analysisStr;
            var experimentInfo = param.experimentInfo;
            var simpleAnalysis = param.simpleAnalysis;
            var oneFieldCompletedEvent = param.oneFieldCompletedEvent;
            var preAnalysisFolder = param.optionalParam.preAnalysisFolder;
            var preProtocol = param.optionalParam.preProtocol;
            var isProtocolChange = param.optionalParam.isProtocolChange;

            // 開始時のレイアウトや染色の情報を記入する。
            ResultObj setDBInfoResult = fdb.SetFeatureDBInfo(createdFile.Item1.Item2);
            // A false result that carries no exception does not count as a failure, and processing
            // continues.
            if (!setDBInfoResult.Result && setDBInfoResult.Exception != null)
            {
                throw setDBInfoResult.Exception;
            }

            // ウェル濃度に変更があった場合は，再設定して，求めた判定結果情報を削除する．
            if (isChangeDose)
            {
                // Old reagents are removed first so that SetReagent below writes into an empty
                // set, and the well-group statistics are deleted with them.
                var deleteReagentResult = fdb.DeleteRegent();
                if (!deleteReagentResult.Result && deleteReagentResult.Exception != null)
                {
                    throw deleteReagentResult.Exception;
                }

                this.DeleteWellGroupTable(fdb);

                // 試薬情報が使用できる場合
                if (requestDoseInfos != null)
                {
                    // When requestDoseInfos is null the old reagents stay deleted and nothing new
                    // is written.
                    var setReagentResult = fdb.SetReagent(requestDoseInfos);
                    if (!setReagentResult.Result && setReagentResult.Exception != null)
                    {
                        throw setReagentResult.Exception;
                    }
                }
            }

            // プロトコルのゲートパラメータ周りに修正が加わった場合は，ゲーティングに関する結果情報を削除する．
            if (isProtocolChange[6])
            {
                // プロトコルの初期化
                fdb.InitializeGateData(preProtocol, protocol);

                // Region-DB gate results are cleared after the feature DB's gate data is set up
                // from the old and new protocols, and the well-group tables are deleted here too,
                // whether or not the dose branch already did so.
                rdb.DeleteGateResult();

                // 判定ウェル情報テーブルの削除
                this.DeleteWellGroupTable(fdb);

                // 再設定
                this.InitSequencerPart(metaData, exMetadata, block, protocol, pythonSetting,
                    deepLearningEngineSetting, createdFile.Item1, createdFile.Item2, simpleAnalysis, oneFieldCompletedEvent, preAnalysisFolder);
            }
        }
        #region 事後解析

        /// <summary>
        /// Recomputes well-group statistics for one measurement. Time-resolved tables get one call
        /// per timepoint, group and table; the other tables use the one-element list {1}, so they
        /// get one call per group and table. Example: 3 timepoints, groups 1, 2 and null, and 2
        /// time tables give 3 × 2 × 2 = 12 CalcGroupTimeSTAData calls, with the null group skipped.
        /// </summary>
        private void SetWellGroupInformation(FeatureDB fdb, AnalysisProtocol protocol, MeasurementBlock block, int measurementID)
        {
            // Each list is a Where filter over the result of one GetTableInfo call, and the filter
            // runs again each time a loop enumerates it.
            var groupTimeSTATableIE = fdb.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics);
            var groupSTATableIE = fdb.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupDataStatistics);

            // この測定ファイルのタイムポイント一覧取得
            var timepointList = protocol.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(block.TMin, block.TMax).ToList();

            // この測定ファイルのウェル番号のグループ一覧
            var wellGroupIE = fdb.GetReagent(measurementID).Select(reg => reg.WellGroupID).Distinct();
            // Argument layout built by RepeatMethodExecution: 0 source, 1 gate, 2 measurement ID,
            // 3 well group, 4 timepoint.
            Func<object[], ResultObj> timePointMethod = (object[] arg) => fdb.CalcGroupTimeSTAData((string)arg[0], (string)arg[1], (int)arg[2], (int)arg[3], (int)arg[4]);
            this.RepeatMethodExecution(groupTimeSTATableIE, timePointMethod, measurementID, wellGroupIE, timepointList);

            // Gate and timepoint (indexes 1 and 4) are not passed to CalcGroupSTAData, so the
            // value 1 in the list only makes the outer loop run once.
            Func<object[], ResultObj> STAMethod = (object[] arg) => fdb.CalcGroupSTAData((string)arg[0], (int)arg[2], (int)arg[3]);
            this.RepeatMethodExecution(groupSTATableIE, STAMethod, measurementID, wellGroupIE, new List<int> { 1 });
        }

        /// <summary>
        /// Deletes the stored well-group statistics table by table. Only each table's source and
        /// gate are used, so the extra argument array is three nulls.
        /// </summary>
        private void DeleteWellGroupTable(FeatureDB fdb)
        {
            var groupTimeSTATableIE = fdb.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics);
            var groupSTATableIE = fdb.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupDataStatistics);

            Func<object[], ResultObj> deleteTimeSTAMethod = (object[] arg) => fdb.DeleteGroupTimeSTAData((string)arg[0], (string)arg[1]);
            this.RepeatMethodExecution(groupTimeSTATableIE, deleteTimeSTAMethod, new object[3]);

            Func<object[], ResultObj> deleteSTAMethod = (object[] arg) => fdb.DeleteGroupSTAData((string)arg[0]);
            this.RepeatMethodExecution(groupSTATableIE, deleteSTAMethod, new object[3]);
        }

        /// <summary>
        /// Calls method once per table, with the table's source and gate followed by the three
        /// values of addArg, which must hold at least three elements. The first result with an
        /// exception stops the loop and is thrown; the Result flag is not checked here, so a false
        /// result without an exception is passed over.
        /// </summary>
        private void RepeatMethodExecution(IEnumerable<TableInfo> tableIE, Func<object[], ResultObj> method, object[] addArg)
        {
            foreach (var table in tableIE)
            {
                string source = table.SourceName;
                string gate = table.GateName;

                var result = method(new object[] { source, gate, addArg[0], addArg[1], addArg[2] });
                if (result.Exception != null)
                {
                    throw result.Exception;
                }
            }
        }

        /// <summary>
        /// グループウェルに対して，STAを取得する処理．
        /// </summary>
        private void RepeatMethodExecution(IEnumerable<TableInfo> tableIE, Func<object[], ResultObj> method, int measurementID, IEnumerable<int?> wellGroupIE, List<int> timepointList)
        {
            // Outer loop over timepoints, inner loop over well groups; each pair runs method on
            // every table.
            for (int index = 0; index < timepointList.Count; index++)
            {
                foreach (var iw in wellGroupIE)
                {
                    // Well groups without an ID are skipped.
                    if (iw.HasValue)
                    {
                        this.RepeatMethodExecution(tableIE, method, new object[] { measurementID, iw.Value, timepointList[index] });
                    }
                }
            }
        }
        #endregion
        #region Controller's private method

        /// <summary>アイテムの初期化を行います。</summary>
        /// <param name="metaData">MetaData</param>
        /// <param name="exMetaData">ExMetaData</param>
        /// <param name="block">Block</param>
        /// <param name="protocol">Protocol</param>
        /// <param name="pythonSetting">Python</param>
        /// <param name="fdbSet">FDB</param>
        /// <param name="rdb">RDB</param>
        private void InitSequencer(MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block, AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet, RegionDB rdb, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // デリゲートの登録
            this.SetSequencerEvent(oneFieldCompletedEvent);

            // アイテムの初期化
            this.sequencer.InitItem(metaData, exMetaData, block, protocol, pythonSetting, deepLearningEngineSetting, fdbSet, rdb, simpleAnalysis);
        }

        /// <summary>
        /// Handlers are assigned rather than added, so each run replaces what was set before, and
        /// ReleaseSequencer nulls them after every run. The one-field handler is set only when one
        /// is given, so a null argument leaves it null after a release.
        /// </summary>
        private void SetSequencerEvent(Action<object, EventArgs> oneFieldCompletedEvent)
        {
            this.sequencer.ProgressChange = this.ProgressChangeEventOfSequencer;
            this.sequencer.InformationMessageEvent = this.InformtionMessageEvent;
            this.sequencer.DetailsInformationMessageEvent = this.DetailsInformationMessageEvent;
            this.sequencer.ExceptionMessageEvent = this.ExceptionMessageEvent;
            this.sequencer.AbortedAnalysisEvent = this.AbortedAnalysisEvent;
            if (oneFieldCompletedEvent != null)
            {
                this.sequencer.OneFieldCompletedEvent = oneFieldCompletedEvent;
            }
        }

        /// <summary>
        /// Same as InitSequencer but calls InitItemPart with the earlier analysis folder; only
        /// InitializeDataBase calls it, when flag 6 is set.
        /// </summary>
        private void InitSequencerPart(MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block, AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet, RegionDB rdb, bool simpleAnalysis, Action<object, EventArgs> oneFieldCompletedEvent, string preAnalysisFolder)
        {
            // デリゲートの登録
            this.SetSequencerEvent(oneFieldCompletedEvent);

            // アイテムの初期化
            this.sequencer.InitItemPart(metaData, exMetaData, block, protocol, pythonSetting, deepLearningEngineSetting, fdbSet, rdb, simpleAnalysis, preAnalysisFolder);
        }

        /// <summary>
        /// Runs in the finally block of both StartAnalysis_Main overloads, so no controller handler
        /// stays attached to the sequencer between runs.
        /// </summary>
        private void ReleaseSequencer()
        {
            this.sequencer.ProgressChange = null;
            this.sequencer.InformationMessageEvent = null;
            this.sequencer.DetailsInformationMessageEvent = null;
            this.sequencer.ExceptionMessageEvent = null;
            this.sequencer.AbortedAnalysisEvent = null;
            this.sequencer.OneFieldCompletedEvent = null;
            this.sequencer.ReleaseObject();
        }

        #endregion

        #region Sequencer's event
        /// <summary>進捗情報を取得し、イベントに流します。</summary>
        private void ProgressChangeEventOfAnalysisController(int? count, int? maxCount, string message, string methodName)
        {
            // Raises the public progress event and logs the same message as a trace under the
            // controller's runtime type name and the caller's method name.
            this.ProgressChange(count, maxCount, message);
            this.OccurredInformation(new TraceLog { ClassName = this.GetType().Name, MethodName = methodName, Information = message });
        }

        /// <summary>進捗情報を取得し、イベントに流します。</summary>
        private void ProgressChangeEventOfSequencer(int count, int maxCount, string message)
        {
            // Sequencer progress overwrites the controller counters, and the save and exit steps
            // report these values later.
            this.jobCount = count;
            // The offset adds one step to the sequencer's maximum, for the per-run increment at
            // exit: a maximum of 10 is published as 11.
            this.maxJobCount = maxCount + this.maxJobOffset;

            this.ProgressChange(this.jobCount, this.maxJobCount, message);
        }

        /// <summary>進捗情報を取得し、イベントに流します。</summary>
        /// <param name="sender">sender</param>
        private void InformtionMessageEvent(object sender, string method, string message)
        {
            // The sender is not used; the log names the controller type with the method name that
            // the sequencer supplied.
            this.OccurredInformation(new TraceLog { ClassName = this.GetType().Name, MethodName = method, Information = message });
        }

        private void DetailsInformationMessageEvent(object sender, string method, string message, int progress = 0)
        {
            this.OccurredInformation(new TraceLog { ClassName = this.GetType().Name, MethodName = method, Information = message });
            // Per-field progress goes to ProgressChangeOneField; progress is 0 when the caller
            // leaves it out.
            this.ProgressChangeOneField(progress, message);
        }

        /// <summary>進捗情報を取得し、イベントに流します。</summary>
        /// <param name="sender">sender</param>
        private void ExceptionMessageEvent(object sender, string method, string message, Exception exception)
        {
            // Sequencer errors are reported as ANALYSIS_ERROR with the sequencer's message in
            // Information; this handler itself does not stop the run.
            var exp = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_ERROR, exception);
            exp.Information = message;
            this.OccurredError(exp);
        }

        /// <summary>終了のメッセージイベントを取得し、イベントに流します。</summary>
        /// <param name="sender">sender</param>
        private void AbortedAnalysisEvent(object sender, string method, string message)
        {
            // The sequencer's message is not used; a fixed text is logged instead.
            this.OccurredInformation(new TraceLog { ClassName = this.GetType().Name, MethodName = method, Information = "Aborted Image Analyzer" });
        }
        #endregion
        /// <summary>
        /// Auto selects the folder method that inserts date and time; any other value uses
        /// CreateAnalysisFolder.
        /// </summary>
        public enum AnalysisFolderMode
        {
            Fix = 0,
            Auto = 1
        }

        /// <summary>
        /// Bundles the arguments of one partial run so that StartAnalysis_Main and
        /// InitializeDataBase share them; both dereference optionalParam without a null check.
        /// </summary>
        private class StartAnalysisParam
        {
            public string userName;
            public MeasurementMetaData metaData;
            public ExMeasurementMetaData exMetadata;
            public MeasurementBlock block;
            public AnalysisProtocol protocol;
            public PythonSetting pythonSetting;
            public DeepLearningEngineSetting deepLearningEngineSetting;
            public AnalysisViewSetting viewSetting;
            public AnalysisFolderMode mode;
            public string parentFolder;
            public string analysisStr;
            public ExperimentInfo experimentInfo;
            public bool simpleAnalysis;
            public Action<object, EventArgs> oneFieldCompletedEvent;
            public OptionalStartAnalysisParam optionalParam;
        }

        /// <summary>
        /// Result of GetOptionalStartAnalysisParam: the earlier folder, its protocol and the change
        /// flags, of which only flag 6 is read later.
        /// </summary>
        private class OptionalStartAnalysisParam
        {
            public string preAnalysisFolder;
            public AnalysisProtocol preProtocol;
            public bool[] isProtocolChange;
        }
    }
}
