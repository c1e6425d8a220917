/*
 * Connects the batch-analysis job provider to a UDP message channel so that remote nodes can drive
 * automatic analysis. On login one network node is chosen from user, system or default settings,
 * and a UdpController and an AutoAnalysisController are built from it. Incoming message handlers
 * on udp call methods here, which pass the request to the controller together with the current
 * mode, user name and shared status model. BatchJobProvider events subscribed in Initialize start
 * or halt two background polling loops, reset the message-process states and report status and
 * progress back. Initialize must run before events arrive, and a login must come before any member
 * that touches udp or autoAnalysisController, since both stay null until InitializeUdp.
 */
using MeasurementMetaDataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class AutoAnalysisProvider
    {
        /// <summary>
        /// Leaves WriteLog as the no-op default and subscribes to no BatchJobProvider events, so a
        /// caller using this constructor must call Initialize itself.
        /// </summary>
        public AutoAnalysisProvider() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logAction"></param>
        public AutoAnalysisProvider(Action<object, ILogObject> logAction) 
        {
            // The log action is stored before Initialize subscribes the handlers, because those
            // handlers call WriteLog as soon as events fire.
            WriteLog = logAction;

            Initialize();
        }

        /// <summary>
        /// By default every timer value is accepted, so mode changes are allowed until a caller
        /// assigns its own judgement.
        /// </summary>
        private Func<int, bool> modeChangeJudege = (timerValue) =>
        {
            return true;
        };

        /// <summary>
        /// No.2003 モード遷移可判定処理
        /// </summary>
        public Func<int, bool> ModeChangeJudege
        {
            get { return modeChangeJudege; }
            set { modeChangeJudege = value; }
        }

        /// <summary>
        /// The default does nothing, so a mode-switch timeout shows no window unless a caller
        /// assigns an action.
        /// </summary>
        private Action openAutoModeSwitchTimeoutMessageWindow = () => { };

        /// <summary>
        /// No.2003タイムアウトメッセージウィンドウ表示処理
        /// </summary>
        public Action OpenAutoModeSwitchTimeoutMessageWindow
        {
            get { return openAutoModeSwitchTimeoutMessageWindow; }
            set { openAutoModeSwitchTimeoutMessageWindow = value; }
        }

        /// <summary>
        /// AutoAnalysisStatusModel
        /// </summary>
        private AutoAnalysisStatusModel autoAnalysisStatusModel = new AutoAnalysisStatusModel();

        /// <summary>
        /// バッチ解析プロバイダー
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get
            {
                // Resolved from AppProvider.Current on every access rather than cached, as are the
                // providers and user name below.
                return AppProvider.Current.BatchJobProvider;
            }
        }

        /// <summary>
        /// 設定プロバイダー
        /// </summary>
        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        /// <summary>
        /// ソフト動作状態プロバイダー
        /// </summary>
        public SoftwareStatusProvider SoftwareStatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        /// <summary>
        /// ユーザー名
        /// </summary>
        internal string UserName
        {
            get
            {
                return AppProvider.Current.AccountProvider.Account.UserName;
            }
        }

        /// <summary>
        /// Getter/Setter属性: AutoAnalysisStatus
        /// </summary>
        public AutoAnalysisStatusModel AutoAnalysisStatusModel
        {
            get { return autoAnalysisStatusModel; }
            // udp keeps the instance it was given in InitializeUdp, so setting a new model after
            // login leaves udp and this class holding different instances.
            set { autoAnalysisStatusModel = value; }
        }

        /// <summary>
        /// Getter/Setter属性: AutoAnalysisControllerを設定
        /// </summary>
        public AutoAnalysisController AutoAnalysisController
        {
            get { return autoAnalysisController; }
            // Replacing the controller here does not wire its ChangeAnalysisMode, AddAnalysisJob
            // or CheckTimerTimeOut delegates; only InitializeUdp does that.
            set { autoAnalysisController = value; }
        }

        /// <summary>
        /// Getter/Setter属性: バッチ解析モードタイムアウトタイマー
        /// </summary>
        public bool No2003ModeSwitchCancelTimerTimeOut
        {
            // Nothing in this class sets this flag; the controller reads it through the
            // CheckTimerTimeOut delegate wired in InitializeUdp.
            get { return no2003ModeSwitchCancelTimerTimeOut; }
            set { no2003ModeSwitchCancelTimerTimeOut = value; }
        }

        /// <summary>
        /// Getter/Setter属性: OnWaitingMeasurementDataを設定
        /// </summary>
        public bool OnWaitingMeasurementDataFlag
        {
            // Setting this to false ends the measurement-data wait loop within about 100 ms.
            get { return onWaitingMeasurementDataFlag; }
            set { onWaitingMeasurementDataFlag = value; }
        }

        /// <summary>
        /// Getter属性: 現在のリモートIPアドレス
        /// </summary>
        public string CurrentRemoteIpAddress
        {
            get
            {
                // This and the three getters below read udp, which is null until a login has run
                // InitializeUdp.
                return udp.EndIPAddress;
            }
        }

        /// <summary>
        /// Getter属性: 現在のリモートポート番号
        /// </summary>
        public int CurrentRemotePort
        {
            get
            {
                return udp.EndPort;
            }
        }

        /// <summary>
        /// Getter属性: 現在のIPアドレス
        /// </summary>
        public string CurrentIpAddress
        {
            get
            {
                return udp.LocalIP;
            }
        }

        /// <summary>
        /// Getter属性: 現在のポート番号
        /// </summary>
        public int CurrentPort
        {
            get
            {
                return udp.LocalPort;
            }
        }

        /// <summary>
        /// アカウント情報
        /// </summary>
        /// <param name="obj"></param>
        public void AccountProvider_LoginEvent(AccountInfo obj)
        {
            NetworkNode networkNode;

            // User settings take priority over system settings, and built-in defaults are used
            // only when neither has an auto-analysis section.
            if (SettingProvider.UserSetting != null && SettingProvider.UserSetting.AutoAnalysisSetting != null)
            {
                // Only the first node of the list is used, and First throws
                // InvalidOperationException when the list is empty.
                networkNode = SettingProvider.UserSetting.AutoAnalysisSetting.CommunicationList.First();
            }
            else if (SettingProvider.SystemSetting != null && SettingProvider.SystemSetting.AutoAnalysisSetting != null)
            {
                networkNode = SettingProvider.SystemSetting.AutoAnalysisSetting.CommunicationList.First();
            }
            else
            {
               networkNode = AutoAnalysisSetting.GenDefault().CommunicationList.First();
            }
            // Each login builds a new UdpController and AutoAnalysisController in place of the
            // previous ones.
            InitializeUdp(networkNode);
        }

        /// <summary>
        /// AuotoAnalysisのログアウト
        /// </summary>
        public void AccountProvider_LogoutEvent()
        {
            // UDP通信の切断
            udp.ExitUdp();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Every call adds another subscription, so calling Initialize twice makes each handler
            // run twice per event.
            BatchJobProvider.AnalysisStatusChange += this.StatusChange;                     // 解析状態変更
            BatchJobProvider.ChangeMsgIdle += ChangeMsgIdle;                                // バッチ解析停止
            BatchJobProvider.AutoAnalysisHalt += AutoAnalysisHalt;                          // 自動解析停止
            BatchJobProvider.AutoAnalysisStart += AutoAnalysisStart;                        // 自動解析開始
            BatchJobProvider.ChangeProgress += No4006AutoAnalysisProgressNoticeExe;         // 解析の進捗状況の変更
        }

        /// <summary>
        /// 通信処理を初期化
        /// </summary>
        public void InitializeUdp(NetworkNode netWorkNode)
        {
            // Arguments are remote port, remote IP, local IP, local port and the log action, in
            // that order, all taken from the chosen node.
            udp = new UdpController(
                netWorkNode.Port,
                netWorkNode.IP, 
                netWorkNode.LocalIP,
                netWorkNode.LocalPort,
                WriteLog);

            // 解析状態に変更
            udp.AutoAnalysisStatusModel = autoAnalysisStatusModel;

            // オートアナリシスコントローラー
            autoAnalysisController = new AutoAnalysisController(WriteLog);

            //udp通信からのデリゲート
            udp.No2001SoftwareModeConfirmationIndExeDelegate = new Action<object>(No2001SoftwareModeConfirmationIndExe);
            // Each udp delegate slot is bound by its message number: 2001 to confirmation, 2003 to
            // mode change, 3001 to protocol get, 3005 to queue info and 4001 to entry setting.
            udp.No2003SoftwareModeConfirmationIndExeDelegate = new Action<object>(No2003SoftwareModeChangeIndExe);
            udp.No3001SoftwareModeConfirmationIndExeDelegate = new Action<object>(No3001EntryProtocolGetIndExe);
            udp.No3005SoftwareModeConfirmationIndExeDelegate = new Action<object>(No3005QueueInformationGetIndExe);
            udp.No4001SoftwareModeConfirmationIndExeDelegate = new Action<object>(No4001SetAnalysisEntryIndExe);
            udp.AbortMessageThread = new Action(AbortMessageThread);

            // The user name is captured once here, so an account change without a new login is not
            // seen by udp.
            udp.UserName = UserName;

            // オートアナリシスコントローラーからのデリゲート
            autoAnalysisController.ChangeAnalysisMode = new Action<AnalysisMode>(ChangeAnalysisMode);
            // The controller calls back into AddAnalysisJob here, which always queues the job in
            // Auto entry mode.
            autoAnalysisController.AddAnalysisJob = new Action<string, string, NetworkNode>(AddAnalysisJob);
            autoAnalysisController.CheckTimerTimeOut = new Func<bool>(GetNo2003ModeSwitchCancelTimerTimeOut);
        }

        /// <summary>
        /// No.2001 ソフトウェアモード確認IND処理
        /// </summary>
        public void No2001SoftwareModeConfirmationIndExe(object networkNode)
        {
            // The analysis mode is read at the moment the message is handled and is not cached.
            autoAnalysisController.No2001SoftwareModeConfirmationIndExe(networkNode, BatchJobProvider.AnalysisMode, UserName, AutoAnalysisStatusModel);
        }

        /// <summary>
        /// No.2003 ソフトウェアモード変更IND処理
        /// </summary>
        public void No2003SoftwareModeChangeIndExe(object networkNode)
        {
            // Along with the mode and status, this passes the configured cancel-timer value, the
            // judgement function and the timeout window action, all read when the message arrives.
            autoAnalysisController.No2003SoftwareModeChangeIndExe(networkNode, BatchJobProvider.AnalysisMode, UserName, AutoAnalysisStatusModel,
                SoftwareStatusProvider.Status, BatchJobProvider.BatchAnalysisSetting.AutoAnalysisParameter.AutoAnalysisModeSwitchCancelTimer, modeChangeJudege, 
                openAutoModeSwitchTimeoutMessageWindow);
        }

        /// <summary>
        /// No.2008 自動解析モードキャンセル通知EXE
        /// </summary>
        public void No2008AutoAnalysisModeCancelNoticeExe(object analysisJob, StatusMember statusMember)
        {
            // Passes the job, the current user and the caller-supplied status to the controller.
            autoAnalysisController.No2008AutoAnalysisModeCancelNoticeExe(analysisJob, UserName, statusMember);
        }

        /// <summary>
        /// No.3001 エントリープロトコル取得IND処理
        /// </summary>
        public void No3001EntryProtocolGetIndExe(object networkNode)
        {
            autoAnalysisController.No3001EntryProtocolGetIndExe(networkNode, UserName, AutoAnalysisStatusModel);
        }

        /// <summary>
        /// No.3005 キュー情報取得IND処理
        /// </summary>
        public void No3005QueueInformationGetIndExe(object networkNode)
        {
            // Only waiting jobs that are in Auto entry mode and belong to the current user are
            // sent. For example, for user A the jobs auto/A, manual/A and auto/B reduce to just
            // auto/A.
            autoAnalysisController.No3005QueueInformationGetIndExe(networkNode, UserName, AutoAnalysisStatusModel,
                BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).FindAll(y => y.UserName == UserName));
        }

        /// <summary>
        /// No.4001 エントリー設定IND処理
        /// </summary>
        public void No4001SetAnalysisEntryIndExe(object networkNode)
        {
            autoAnalysisController.No4001SetAnalysisEntryIndExe(networkNode, UserName, AutoAnalysisStatusModel);
        }

        /// <summary>
        /// No.4004 エントリーステータス遷移通知EXE
        /// </summary>
        public void No4004EntryStatusTransitionNoticeExe(object analysisJob)
        {
            autoAnalysisController.No4004EntryStatusTransitionNoticeExe(analysisJob, UserName);
        }

        /// <summary>
        /// No.4006 自動解析進捗状況通知EXE
        /// </summary>
        public void No4006AutoAnalysisProgressNoticeExe(BatchAnalysisSetting batchAnalysisSetting,object analysisJob)
        {
            // Progress notices are sent only while the provider is in Auto mode; in other modes
            // the event is ignored.
            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto)
            {
                autoAnalysisController.No4006AutoAnalysisProgressNoticeExe(analysisJob, UserName);
            }
        }

        /// <summary>
        /// 2003メッセージスレッドを終了する。
        /// </summary>
        public void AbortMessageThread()
        {
            // Called by udp through the AbortMessageThread delegate wired in InitializeUdp.
            autoAnalysisController.AbortMessageThread();
        }

        /// <summary>
        /// 通信情報をUDP通信に渡す
        /// </summary>
        /// <param name="networkNode"></param>
        public NetworkingSetting GetNetworkSettings(NetworkNode networkNode)
        {
            // Forwards to the controller; this throws if no login has created it yet.
            return autoAnalysisController.GetNetworkSettings(networkNode);
        }

        /// <summary>
        /// 自動解析監視開始
        /// バッチ解析監視処理を開始
        /// </summary>
        private void AutoAnalysisStart()
        {

            // The polling loop runs through the delegate's BeginInvoke, and the callback runs once
            // the loop returns, whether it ended by detection or by a halt.
            WriteLog(this, new TraceLog("Start watching the list of Auto Analysis."));
            new Action(OnWaitingAutoAnalysisList_AsyncWork).BeginInvoke(OnWaitingAutoAnalysisList_Callback, null);
        }

        /// <summary>
        /// 解析リスト透過処理メソッド
        /// 解析リストを常時監査する、を投げる。
        /// </summary>
        private void OnWaitingAutoAnalysisList_AsyncWork()
        {
            // Both flags are reset at the start of every run, so a halt issued before this point
            // does not stop the new loop.
            onWaitingAutoAnalysisListFlag = true;
            autoAnalysisListDetected = false;

            // With the default of 5, this gives 50 sleeps of 100 ms, so the list is checked about
            // every 5 seconds while a halt still takes effect within 100 ms.
            int cycleTimeFactor = measurmentDataWaitingCycleTimer * 10;

            while (onWaitingAutoAnalysisListFlag)
            {
                // Any waiting job in Auto entry mode ends the loop, whoever owns it; the detected
                // flag tells the callback that the loop did not end through a halt.
                if (BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count > 0)
                {
                    onWaitingAutoAnalysisListFlag = false;
                    autoAnalysisListDetected = true;
                    break;
                }

                for (int i = 0; i < cycleTimeFactor; i++)
                {
                    // Checked before each short sleep, so clearing the flag cuts the waiting
                    // period short.
                    if (!onWaitingAutoAnalysisListFlag) { break; }
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 測定データ待機
        /// 測定データの開放状態を常時監視。
        /// </summary>
        public void OnWaitingMeasurementData_BeginAsyncWork(AnalysisJob job)
        {
            // The job returned by the wait is handed to OnWaitingMeasurementData_Callback through
            // EndInvoke.
            new Func<AnalysisJob, AnalysisJob>(OnWaitingMeasurementData_AsyncWork).BeginInvoke(job, OnWaitingMeasurementData_Callback, null);
        }

        /// <summary>
        /// 透過処理
        /// 測定データの使用可能を待つ。完了後、Analysisを開始
        /// </summary>
        /// <param name="item"></param>
        private AnalysisJob OnWaitingMeasurementData_AsyncWork(AnalysisJob item)
        {
            // Writes the same backing field as onWaitingMeasurementDataFlag, which WaitingFlagOff
            // clears to stop this loop.
            OnWaitingMeasurementDataFlag = true;
            measurementDataOpened = false;

            int cycleTimeFactor = measurmentDataWaitingCycleTimer * 10;
           
            while (OnWaitingMeasurementDataFlag)
            {
                // A new provider is created for every attempt, and the open uses false as its
                // third argument, unlike the later check in the callback.
                var conn = new MeasurementDataProvider();
                if (conn.OpenMeasurement(item.MeasurementPath, null, false))
                {
                    // The measurement is closed right after a successful open, so the wait only
                    // proves that the data can be opened and keeps no handle.
                    OnWaitingMeasurementDataFlag = false;
                    measurementDataOpened = true;
                    conn.CloseMeasurement();
                    break;
                }

                for (int i = 0; i < cycleTimeFactor; i++)
                {
                    if (!OnWaitingMeasurementDataFlag) { break; }
                    System.Threading.Thread.Sleep(100);
                }
            }
            // The same item is returned even after a halt; the callback uses measurementDataOpened
            // to tell the two cases apart.
            return item;
        }

        /// <summary>
        /// 測定データ待機完了後開始処理
        /// 
        /// このプロクラムを通過した場合の条件
        /// １．リストの先頭が有効で、待機を完了した場合
        /// ２．リストの先頭が有効で、リストの先頭を削除した場合
        /// 
        /// このプロクラムを通過しない場合の条件
        /// ３．リストの先頭が無効な場合
        /// </summary>
        /// <param name="r"></param>
        private void OnWaitingMeasurementData_Callback(IAsyncResult r)
        {
            // Recovers the original delegate from the AsyncResult to call EndInvoke, which also
            // rethrows any exception raised inside the wait.
            AnalysisJob job = ((Func<AnalysisJob, AnalysisJob>)(r as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate).EndInvoke(r);

            if (job == null) return;

            //解析開始
            job.Status = StatusMember.STOPPED;

            //ステータス変更
            StatusChange(job);

            //作成したユーザー以外は書き込みモードでopenできないので、一端調べる。
            var conn = new MeasurementDataProvider();
            var res = conn.OpenMeasurement(job.MeasurementPath, null, true);
            if (res)
            {
                conn.CloseMeasurement();
            }

            // Analysis starts only when all three hold: the open with true succeeded, the job is
            // not marked for removal, and the wait ended by opening the data. After a halt,
            // measurementDataOpened is false, so the job is set to STOPPED and reported but not
            // started.
            if (res && !job.IsRemove && measurementDataOpened)
            {
                //バッチタブロック遷移
                BatchJobProvider.BatchTabLockTransition();
                //解析開始
                BatchJobProvider.Start();
            }

        }

        /// <summary>
        /// 解析リスト待機
        /// 解析リスト状態監視処理を終了
        /// </summary>
        /// <param name="r"></param>
        private void OnWaitingAutoAnalysisList_Callback(IAsyncResult r)
        {
            // A halt clears the loop flag without setting detection, so nothing is reset or
            // started in that case.
            if (!autoAnalysisListDetected) return;

            // 2003メッセージ処理状態を変更
            AutoAnalysisStatusModel.No2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.No2003MsgIdle;

            // 4001メッセージ処理状態を変更
            AutoAnalysisStatusModel.No4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.No4001MsgIdle;

            // 自動解析リストに解析対象ﾃﾞｰﾀがあるか判定
            if (BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count > 0)
            {
                // The list is checked again because it can change between the loop's exit and this
                // callback.
                WriteLog(this, new TraceLog("Detect AutoAnalysis List"));
                // 解析を開始
                BatchJobProvider.Start();
            }
        }

        /// <summary>
        /// 自動解析監視停止
        /// </summary>
        private void AutoAnalysisHalt()
        {
            // 2003メッセージ処理状態を変更
            AutoAnalysisStatusModel.No2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.NotDetection;

            // 4001メッセージ処理状態を変更
            AutoAnalysisStatusModel.No4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.NotReceiving;

            // The states are set before the flags are cleared, so any loop still running ends with
            // the halted states already in place.
            WriteLog(this, new TraceLog("Halt watching the list of Auto Analysis."));

            WaitingFlagOff();
        }

        /// <summary>
        /// 待機が解除される
        /// </summary>
        private void WaitingFlagOff()
        {
            // Clearing both flags makes each polling loop exit within one 100 ms sleep.
            onWaitingAutoAnalysisListFlag = false;
            OnWaitingMeasurementDataFlag = false;
        }

        /// <summary>
        /// 必要であればAnalysisModeを変更する
        /// </summary>
        /// <param name="analysisModel"></param>
        private void ChangeAnalysisMode(AnalysisMode analysisModel)
        {
            // Called by the controller through its ChangeAnalysisMode delegate.
            BatchJobProvider.AnalysisMode = analysisModel;
        }

        /// <summary>
        /// 解析状態の変化を受け取る
        /// イベントが変更したら書き込みを実施
        /// </summary>
        /// <param name="analysisJob"></param>
        private void StatusChange(AnalysisJob analysisJob)
        {
            // Entry-status notices and this log entry are produced only in Auto mode.
            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto)
            {
                No4004EntryStatusTransitionNoticeExe(analysisJob);

                //ログ
                WriteLog(this, new TraceLog("Auto Analysis Status has changed to " + analysisJob.Status.ToString() + "."));
            }
        }

        /// <summary>
        /// ソフトアイドル通知チェック
        /// </summary>
        private void ChangeMsgIdle()
        {
            // 2003メッセージ処理状態を変更
            AutoAnalysisStatusModel.No2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.No2003MsgIdle;

            // 4001メッセージ処理状態を変更
            AutoAnalysisStatusModel.No4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.No4001MsgIdle;
        }

        /// <summary>
        /// 非アナリシスモードの状態で解析ジョブを追加する
        /// </summary>
        /// <param name="protocolPath"></param>
        /// <param name="dataPath"></param>
        /// <param name="netWorkNode"></param>
        private void AddAnalysisJob(string protocolPath, string dataPath, NetworkNode netWorkNode)
        {
            // The arguments null, true and AnalysisMode.Auto are fixed here, and the list is then
            // written out through ChangeListSettingOut.
            BatchJobProvider.AddAnalysisJob(protocolPath, null, dataPath, netWorkNode, true, AnalysisMode.Auto);
            BatchJobProvider.ChangeListSettingOut();
        }

        /// <summary>
        /// The no-op default lets every WriteLog call run even when the parameterless constructor
        /// was used.
        /// </summary>
        private System.Action<object, ILogObject> WriteLog = (sender, obj) => { };
        /// <summary>
        /// The polling period in seconds; both loops multiply it by 10 to get a count of 100 ms
        /// sleeps.
        /// </summary>
        private  int measurmentDataWaitingCycleTimer = 5;
        private bool onWaitingAutoAnalysisListFlag;
        /// <summary>
        /// Null until InitializeUdp runs; every udp-based getter and the logout handler depend on
        /// it.
        /// </summary>
        private UdpController udp;
        private Welbetor.LS.PFAnalysis.Controller.AutoAnalysisController autoAnalysisController;
        private bool no2003ModeSwitchCancelTimerTimeOut;
        private bool onWaitingMeasurementDataFlag;
        /// <summary>
        /// Set by the list-polling loop and read by its callback to tell detection apart from a
        /// halt.
        /// </summary>
        private bool autoAnalysisListDetected;
        /// <summary>
        /// Set by the measurement-data loop and read by its callback to tell a successful open
        /// apart from a halt.
        /// </summary>
        private bool measurementDataOpened;

        /// <summary>
        /// Passed to the controller as its CheckTimerTimeOut delegate.
        /// </summary>
        public bool GetNo2003ModeSwitchCancelTimerTimeOut()
        {
            return No2003ModeSwitchCancelTimerTimeOut;
        }

        public NetworkNode GetNetworkNode()
        {
            // Returns the node held by udp, and throws if no login has created udp yet.
            return udp.NetworkNode;
        }
    }
}
