/*
 * Runs analysis, preview, gate-preview and deep-learning training jobs on a remote server through
 * a WelbetorServerController, and turns the controller's callbacks into the job-provider events.
 * SettingProvider_ChangeSystemSetting is what builds or rebuilds the controller, so the start,
 * stop, monitor, cancel and download methods depend on it having run. Each start method records a
 * mode and starts a remaining-time controller. The Complete handler stops that timer, registers
 * the result folder with the measurement data only after a successful normal preview that stores
 * to the database, and reports the recorded mode. Login uses a separate controller and saves the
 * returned login setting into the user settings, which every later server call reads again through
 * a private property.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Welbetorサーバ 解析プロバイダ
    /// </summary>
    public class WelbetorServerProvider : AnalysisJobProvider, IDisposable
    {
        #region メンバ

        #region ログ操作用のAction

        /// <summary>
        /// Starts as a no-op, and the logging constructor replaces it; the code below logs through
        /// Logger.
        /// </summary>
        private Action<object, ILogObject> WriteLog = (sender, obj) => { };           // ログ操作用のAction

        #endregion

        #region 線育成用イベント

        /// <summary>
        /// モニタ完了イベント
        /// </summary>
        public event Action<List<AnalysisResultJob>, List<AnalysisResultJob>, bool, string> MonitorComplete = (analyzeResult, trainResult, result, message) => { };

        /// <summary>
        /// キャンセル完了イベント
        /// </summary>
        public event Action<bool, string> CancelComplete = (result, message) => { };
        #endregion

        /// <summary>
        /// トレーニングデータパス
        /// </summary>
        private string trainDataPath = null;

        /// <summary>
        /// モード
        /// </summary>
        private AnalysisJobProvider.Mode mode = AnalysisJobProvider.Mode.Normal;

        /// <summary>
        /// プレビューで計算されたデータをDBに登録するか
        /// </summary>
        private bool isPreviewAnalysisWithDB = false;

        /// <summary>
        /// Each override event has a no-op default handler, so the controller relays can raise it
        /// without a null check.
        /// </summary>
        public override event Action<AnalysisJobProvider, string> Started = (sender, analysisFolder) => { };           // 解析作業開始時のイベント
        public override event Action<AnalysisJobProvider, int?, int?, string> ProgressChange = (sender, count, maxCount, message) => { };   // 解析作業状況更新時のイベント
        public override event Action<AnalysisJobProvider, bool, AnalysisJobProvider.Mode, string> Complete = (sender, result, mode, analysisFolder) => { }; // 解析作業終了時のイベント

        /// <summary>
        /// Welbetorサーバコントローラ
        /// </summary>
        private WelbetorServerController welbetorServerController = null;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Welbetorサーバ プロバイダ
        /// </summary>
        public WelbetorServerProvider()
        {
        }

        /// <summary>
        /// Differs from the parameterless constructor only by replacing WriteLog; neither
        /// constructor creates the server controller.
        /// </summary>
        public WelbetorServerProvider(Action<object, ILogObject> logAction)
        {
            this.WriteLog = logAction;
        }

        #endregion

        #region プロパティ

        public WelbetorServerController WelbetorServerController
        {
            get
            {
                return welbetorServerController;
            }
            // Replacing the controller through this setter does not move the event subscriptions
            // made in Initialize.
            set
            {
                welbetorServerController = value;
            }
        }

        /// <summary>
        /// Welbetorサーバログイン情報
        /// </summary>
        private WelbetorServerLoginSetting welbetorServerLoginSetting
        {
            get
            {
                // Read from the user settings on every access, so a Login that stores new settings
                // is used by the next server call.
                return this.SettingProvider.UserSetting.WelbetorServerLoginSetting;
            }
        }

        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            // Detaches the handlers from any earlier controller first, so its later callbacks no
            // longer reach this provider.
            DisposeController();

            // Welbetorサーバコントローラ生成
            this.welbetorServerController = new WelbetorServerController();

            // Welbetorサーバコントローライベント設定
            welbetorServerController.Started += new Action<bool, string>(WelbetorServerController_Started);
            welbetorServerController.ProgressChange += new Action<int?, int?, string>(WelbetorServerController_ProgressChange);
            welbetorServerController.Complete += new Action<bool, string>(WelbetorServerController_Complete);
            // Goes through the property, which reads the same field, so this subscribes on the
            // controller just created.
            WelbetorServerController.OccurredError += new Action<HandledException>(WelbetorServerController_OccurredError);


            // 初期化
            welbetorServerController.Initialize();

            // 線育成以外
            welbetorServerController.MonitorComplete += new Action<List<AnalysisResultJob>, List<AnalysisResultJob>, bool, string>(WelbetorServerController_MonitorComplete);
            // MonitorComplete and CancelComplete are attached after the controller's Initialize,
            // so they only receive results from later monitor or cancel calls.
            welbetorServerController.CancelComplete += new Action<bool, string>(WelbetorServerController_CancelComplete);

        }


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="obj"></param>
        public void SettingProvider_ChangeSystemSetting(SystemSetting obj)
        {
            // The setting object is ignored; any system setting change rebuilds the controller
            // from scratch.
            Initialize();
        }
        #endregion

        #region ログイン・ログアウト時の処理
        /// <summary>
        /// ログイン処理
        /// </summary>
        /// <param name="obj"></param>
        public void AccountProvider_LoginEvent(AccountInfo obj)
        {
        }

        /// <summary>
        /// ログアウト
        /// </summary>
        public void AccountProvider_LogoutEvent()
        {
        }

        #endregion


        #region 破棄
        /// <summary>
        /// コントローラ破棄
        /// </summary>
        private void DisposeController()
        {
            if (welbetorServerController != null)
            {
                welbetorServerController.Started -= new Action<bool, string>(WelbetorServerController_Started);
                welbetorServerController.ProgressChange -= new Action<int?, int?, string>(WelbetorServerController_ProgressChange);
                welbetorServerController.Complete -= new Action<bool, string>(WelbetorServerController_Complete);
                WelbetorServerController.OccurredError -= new Action<HandledException>(WelbetorServerController_OccurredError);

                // 線育成以外
                welbetorServerController.MonitorComplete -= new Action<List<AnalysisResultJob>, List<AnalysisResultJob>, bool, string>(WelbetorServerController_MonitorComplete);
                welbetorServerController.CancelComplete -= new Action<bool, string>(WelbetorServerController_CancelComplete);
            }
        }
        #endregion



        #region サーバログイン
        /// <summary>
        /// サーバにログインする
        /// </summary>
        /// <param name="serverURL"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Tuple<bool, string> Login(string serverURL, string user, string password)
        {
            // サーバにログイン
            var result = new WelbetorServerController().Login(serverURL, user, password);
            // Item1 is the success flag, Item2 the login setting to store, and Item3 the message
            // returned to the caller.
            if (result.Item1)
            {
                // Storing the setting here is what lets later calls use the new login through
                // welbetorServerLoginSetting.
                this.SettingProvider.UserSetting.WelbetorServerLoginSetting = result.Item2;
                this.Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "Login Success" });
            }
            else
            {
                this.Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "Login Fail" });
            }
            // The login setting itself is not returned; callers receive only the success flag and
            // the message.
            return new Tuple<bool, string>(result.Item1, result.Item3);
        }
        #endregion

        #region 解析処理実行用：InitJob
        /// <summary>
        /// 解析情報を初期化する。(InitJob)
        /// </summary>
        /// <param name="measurementData"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public override bool InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode = true)
        {
            return base.InitJob(measurementData, protocol, IsFastAnalysisMode);
        }

        /// <summary>
        /// 解析情報を初期化する。(InitJob)深層学習学習用
        /// </summary>
        /// <param name="trainDataPath"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public override bool InitJob(string trainDataPath, AnalysisProtocol protocol)
        {
            // Kept for StartTrain, which sends this path instead of measurement data.
            this.trainDataPath = trainDataPath;
            // Training has no measurement data, so the base class is given null and fast mode off.
            return base.InitJob(null, protocol, false);
        }
        #endregion

        #region 解析処理の実行：StartAnalysis

        /// <summary>
        /// 解析処理の実行
        /// </summary>
        public override void StartAnalysis(string analysisFolderName)
        {
            // Welbetorサーバで使用する親セッションID。
            string parentSessionID = "aaaa-bbbb";

            // MeasurementFolderをサーバファイルシステムに編集して設定する。
            string measurementFolder, measurementHash;
            string relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath;
            // The server receives the measurement folder plus paths relative to the measurement
            // source's base directory.
            SetMeasurementDataInformation(out measurementFolder, out measurementHash,
                 out relativeMetaDataPath, out relativeExMetaDataPath, out relativeExperimentInfoPath);

            // Each run gets a new timer; the Complete handler stops whichever timer was created
            // last.
            this.remainingTimeContoller = new RemainingTimeContoller();
            remainingTimeContoller.Start(5);
            this.mode = AnalysisJobProvider.Mode.Normal;
            // Cleared so that a completed full analysis does not register the result folder the
            // way a preview with DB storage does.
            this.isPreviewAnalysisWithDB = false;
            Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "StartAnalysis" });
            // サーバの解析処理を起動する
            welbetorServerController.Analyze(welbetorServerLoginSetting,
                                            measurementFolder, parentSessionID, measurementHash,
                                            relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath,
                                            Protocol, MeasurementData.MeasurementBlock, MeasurementData.Source, MeasurementData.ExSource, analysisFolderName, "Analyze");
        }

        #endregion


        #region プレビュー解析処理の実行：StartPreviewAnalysis

        /// <summary>
        /// プレビュー解析処理を開始する
        /// </summary>
        /// <param name="analysisFolderName"></param>
        /// <param name="simpleAnalysis"></param>
        /// <param name="oneFieldCompletedEvent"></param>
        public override void StartPreviewAnalysis(string analysisFolderName, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // Welbetorサーバで使用する親セッションID。
            string parentSessionID = "aaaa-bbbb";

            // MeasurementFolderをサーバファイルシステムに編集して設定する。
            string measurementFolder, measurementHash;
            string relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath;
            SetMeasurementDataInformation(out measurementFolder, out measurementHash,
                 out relativeMetaDataPath, out relativeExMetaDataPath, out relativeExperimentInfoPath);

            this.remainingTimeContoller = new RemainingTimeContoller();
            remainingTimeContoller.Start(5);
            // For example, simpleAnalysis false gives Mode.Normal with isPreviewAnalysisWithDB
            // true, so a successful Complete registers the result folder; simpleAnalysis true
            // gives SimpleAnalysis with false, so nothing is registered.
            this.mode = simpleAnalysis ? Mode.SimpleAnalysis : Mode.Normal;
            this.isPreviewAnalysisWithDB = this.mode == Mode.Normal && !simpleAnalysis;

            // サーバの解析処理を起動する
            welbetorServerController.Preview(welbetorServerLoginSetting,
                                             measurementFolder, parentSessionID, measurementHash,
                                             relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath,
                                             Protocol, MeasurementData.MeasurementBlock, MeasurementData.Source, MeasurementData.ExSource,
                                             analysisFolderName, simpleAnalysis, oneFieldCompletedEvent);
        }
        #endregion

        #region Gate Previewで使用する解析処理の実行：StartGatePreviewAnalysis
        /// <summary>
        /// Preview解析処理を開始する
        /// </summary>
        /// <param name="analysisFolderName"></param>
        /// <param name="oneFieldCompletedEvent"></param>
        public override void StartGatePreview(string analysisFolderName, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            // Welbetorサーバで使用する親セッションID。
            string parentSessionID = "aaaa-bbbb";

            // MeasurementFolderをサーバファイルシステムに編集して設定する。
            string measurementFolder, measurementHash;
            string relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath;
            SetMeasurementDataInformation(out measurementFolder, out measurementHash,
                 out relativeMetaDataPath, out relativeExMetaDataPath, out relativeExperimentInfoPath);

            this.remainingTimeContoller = new RemainingTimeContoller();
            remainingTimeContoller.Start(5);
            // isPreviewAnalysisWithDB is left unchanged, but Complete also requires Mode.Normal,
            // so a gate preview never registers results.
            this.mode = Mode.GatePreview;

            // サーバの解析処理を起動する
            welbetorServerController.GatePreview(welbetorServerLoginSetting,
                                             measurementFolder, parentSessionID, measurementHash,
                                             relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath,
                                             Protocol, MeasurementData.MeasurementBlock, MeasurementData.Source, MeasurementData.ExSource,
                                             oneFieldCompletedEvent);
        }
        #endregion

        #region 深層学習用Train処理の実行：StartTrain

        public override void StartTrain(string analysisFolderName)
        {
            // Welbetorサーバで使用する親セッションID。
            string parentSessionID = "aaaa-bbbb";

            this.remainingTimeContoller = new RemainingTimeContoller();
            remainingTimeContoller.Start(5);
            // Unlike the other start methods, this gathers no measurement information; the server
            // gets the path stored by the training InitJob.
            this.mode = Mode.DeepLearningTrainOnly;

            // サーバの深層学習処理を起動する
            welbetorServerController.TrainDeepLearning(welbetorServerLoginSetting,
                                                       this.trainDataPath, parentSessionID, Protocol,
                                                       analysisFolderName, null);
        }
        #endregion

        #region 解析対象情報の設定:SetMeasurementDataInformation
        /// <summary>
        /// 解析対象情報の設定
        /// </summary>
        /// <param name="measurementFolder">計測データフォルダ（<親フォルダ>のPathの取得）</param>
        /// <param name="measurementHash">DB参照用ハッシュ値</param>
        /// <param name="relativeMetaDataPath">計測データフォルダからの相対メタデータパス（<親フォルダ>に含まれる<計測データフォルダ>のパス）</param>
        /// <param name="relativeExMetaDataPath">拡張計測データフォルダからの相対メタデータパス</param>
        /// <param name="relativeExperimentInfoPath">計測データフォルダからの相対メタデータパス</param>
        private void SetMeasurementDataInformation(out string measurementFolder, out string measurementHash,
                out string relativeMetaDataPath, out string relativeExMetaDataPath, out string relativeExperimentInfoPath)
        {
            // Requires MeasurementData to be set by InitJob; the source path, the extended source
            // path and the experiment info path must all begin with the source's base directory.
            measurementFolder = MeasurementData.MeasurementBlock.Parent.BaseDirectory;
            measurementHash = MeasurementData.Source.DBInfo.MeasurementDataHash;
            // The extra 1 skips the path separator. For example, base "C:\m" (length 4) and path
            // "C:\m\meta.xml" give Substring(5), which is "meta.xml".
            int nLength = MeasurementData.Source.BaseDirectory.Length + 1;
            relativeMetaDataPath = MeasurementData.Source.Path.Substring(nLength);
            // A missing extended source or experiment info path gives null rather than a relative
            // path.
            relativeExMetaDataPath = MeasurementData.ExSource == null ? null : MeasurementData.ExSource.Path.Substring(nLength);
            var experimentInfo = MeasurementData.GetExperimentInfoPath();
            relativeExperimentInfoPath = experimentInfo == null ? null : experimentInfo.Substring(nLength);
        }

        #endregion

        #region 解析処理の中止：Stop

        /// <summary>
        /// 解析処理を中止する
        /// </summary>
        public override void Stop()
        {
            // Forwards to the controller created by SettingProvider_ChangeSystemSetting.
            welbetorServerController.Stop();
        }

        #endregion


        #region 結果ダウンロード

        /// <summary>
        /// 取得可能リストの取得
        /// </summary>
        /// <returns></returns>
        public Tuple<List<AnalysisResultJob>, List<AnalysisResultJob>, bool, string> GetDownloadItemList()
        {
            // Returns the controller's tuple directly; nothing is raised as MonitorComplete here.
            return welbetorServerController.GetDownloadItemList(this.welbetorServerLoginSetting);

        }

        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <returns></returns>
        public Tuple<List<Tuple<string, long, List<string>>>, bool, string> Download(long[] analysisIDs, long[] deepIDs)
        {
            // Forwards both ID arrays together with the stored login setting.
            return welbetorServerController.Download(this.welbetorServerLoginSetting, analysisIDs, deepIDs, false);
        }
        #endregion

        #region モニタ処理実行：GetMonitorItemList
        /// <summary>
        /// モニタ処理実行
        /// </summary>
        public void GetMonitorItemList()
        {
            // 線育成以外
            welbetorServerController.Monitor(this.welbetorServerLoginSetting, false);
        }

        #endregion

        #region 中止処理呼び出し： CancelJobs
        /// <summary>
        /// ジョブ中止
        /// </summary>
        /// <param name="analyzeJobNumbers"></param>
        /// <param name="trainJobNumbers"></param>
        public void CancelJobs(string[] analyzeJobNumbers, string[] trainJobNumbers)
        {
            // 線育成以外
            welbetorServerController.Cancel(this.welbetorServerLoginSetting, analyzeJobNumbers, trainJobNumbers);
        }
        #endregion


        #region ＜追加時の解析呼び出し＞ServerAddButtonStartAnalysis
        /// <summary>
        /// ＜追加時の解析呼び出し＞のためのメソッド
        /// </summary>
        /// <param name="measurementPath"></param>
        /// <param name="protocolPath"></param>
        /// <param name="initRangeSettting"></param>
        /// <param name="resultFolderSuffix"></param>
        public void ServerAddButtonStartAnalysis(string measurementPath, string protocolPath, bool initRangeSettting, string resultFolderSuffix)
        {
            // Item2 and Item3 of the base result become the measurement data and the protocol for
            // InitJob; the analysis starts without checking InitJob's return value.
            var tuple = InitJobBase(measurementPath, protocolPath, initRangeSettting);
            InitJob(tuple.Item2, tuple.Item3);
            StartAnalysis(resultFolderSuffix);
        }
        #endregion

        #region WelbetorServerControllerイベントハンドラ

        /// <summary>
        /// 解析実行時のイベントハンドラ
        /// </summary>
        /// <param name="result"></param>
        /// <param name="msg"></param>
        private void WelbetorServerController_Started(bool result, string msg)
        {
            // The controller's success flag is not passed on; subscribers receive the message as
            // the folder string.
            this.Started(this, msg);
            Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "Start " + mode.ToString() + " " + msg });
        }

        private void WelbetorServerController_Complete(bool arg1, string arg2)
        {
            // Relies on a start method having created the timer before the controller completes.
            remainingTimeContoller.Stop();
            if (arg1 && this.mode == Mode.Normal && isPreviewAnalysisWithDB)
            {
                // arg2 is the same folder string that the Complete event then passes as
                // analysisFolder.
                MeasurementData.AnalysisData.SetAnalysisData(arg2);
            }
            Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "Complete " + mode.ToString() + " " + arg2 });
            // Raised after registration, so subscribers see the analysis data already updated.
            this.Complete(this, arg1, mode, arg2);
        }

        private void WelbetorServerController_ProgressChange(int? arg1, int? arg2, string msg)
        {
            // For example, 3 and 10 give "3 / 10"; if either value is null, the count part is
            // empty.
            string count = (arg1 != null) && (arg2 != null) ? arg1.ToString() + " / " + arg2.ToString() : "";
            Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "ProgressChange " + mode.ToString() + " " + count + " " + msg });
            // サーバの内部処理がどこであっても途中経過を受け取ってここが動きます。進捗表示に使ってください。
            this.ProgressChange(this, arg1, arg2, msg);
        }

        private void WelbetorServerController_OccurredError(HandledException obj)
        {
            // Server errors are only logged here; this handler does not raise Complete.
            Logger.Write(this, obj);
        }

        private void WelbetorServerController_MonitorComplete(List<AnalysisResultJob> arg1, List<AnalysisResultJob> arg2, bool arg3, string arg4)
        {
            // Passes on the analysis job list, the training job list, the success flag and the
            // message in the order received.
            this.MonitorComplete(arg1, arg2, arg3, arg4);
        }

        private void WelbetorServerController_CancelComplete(bool arg1, string arg2)
        {
            this.CancelComplete(arg1, arg2);
        }
        #endregion


        #region IDisposable メンバー

        /// <summary>
        /// 解放
        /// </summary>
        public void Dispose()
        {
            // Detaches this provider's handlers, so the controller no longer calls back into it.
            DisposeController();
        }
        #endregion
    }
}
