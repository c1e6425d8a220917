using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 自動解析メッセージ制御
    /// Written from its caller (AutoAnalysisProvider) and from UdpController, which receives the
    /// instrument side's messages and hands them here. The IND messages of the instrument side
    /// (2001, 2003, 3001, 3005, 4001) are answered, and the analysis side's notices (2005, 2008,
    /// 4004, 4006) are sent, in UdpController's comma form: number, message id, sender,
    /// receiver, user name, values..., a dummy field and the result status ("0" OK, "1" NG).
    /// An answer echoes the message id and swaps sender and receiver.
    /// </summary>
    public class AutoAnalysisController
    {
        /// <summary>
        /// 送信元(解析側)
        /// </summary>
        private const string Sender = "A";

        /// <summary>
        /// 送信先(装置側)
        /// </summary>
        private const string Receiver = "MP";

        /// <summary>
        /// ログ出力メソッド
        /// </summary>
        private Action<object, ILogObject> WriteLog = delegate { };

        /// <summary>
        /// 解析モード変更処理
        /// </summary>
        public Action<AnalysisMode> ChangeAnalysisMode = delegate { };

        /// <summary>
        /// 解析ジョブ追加処理 (プロトコルパス、測定データパス、ネットワークノード)
        /// </summary>
        public Action<string, string, NetworkNode> AddAnalysisJob = delegate { };

        /// <summary>
        /// No.2003 モード遷移確認画面がタイムアウトしたか
        /// </summary>
        public Func<bool> CheckTimerTimeOut = () => false;

        /// <summary>
        /// No.2003 メッセージスレッド
        /// </summary>
        private Thread messageThread;

        /// <summary>
        /// 最後に受信したメッセージの送信元 (ジョブにネットワークノードがない通知の送り先)
        /// </summary>
        private NetworkNode lastNetworkNode;

        /// <summary>
        /// 通知のメッセージID
        /// </summary>
        private int noticeId;

        /// <summary>
        /// A null logAction keeps the empty delegate, so WriteLog can always be called without a
        /// null check.
        /// </summary>
        public AutoAnalysisController(Action<object, ILogObject> logAction)
        {
            if (logAction != null)
            {
                WriteLog = logAction;
            }
        }

        #region IND処理

        /// <summary>
        /// No.2001 ソフトウェアモード確認IND処理
        /// 現在の解析モードとユーザー名を No.2002 で返す。
        /// </summary>
        public void No2001SoftwareModeConfirmationIndExe(object networkNode, AnalysisMode analysisMode, string userName, AutoAnalysisStatusModel statusModel)
        {
            // Receive stores this node as lastNetworkNode first, so job notices without their own
            // node go to the instrument that sent the latest IND.
            var node = Receive(networkNode);
            string[] command = node.Message.Split(',');

            // The only value is the mode as its integer, and the result is always "0"; the answer
            // takes its id, sender and receiver from the received message.
            SendAnswer(node, "2002", command, userName, "0", new[] { ((int)analysisMode).ToString() });

            // Only the idle status is set here; 2001 never marks itself as processing.
            statusModel.No2001MsgRcvProcessStatusManager.Status = No2001MessageProcessStatus.No2001MsgIdle;
        }

        /// <summary>
        /// No.2003 ソフトウェアモード変更IND処理
        /// 自動解析モードへ切り替え、結果を No.2005 で通知する。手動解析モードからは確認画面(modeChangeJudge)で
        /// 確認を取るため、別スレッドで処理する。
        /// </summary>
        public void No2003SoftwareModeChangeIndExe(object networkNode, AnalysisMode analysisMode, string userName, AutoAnalysisStatusModel statusModel,
            SoftwareStatus softwareStatus, int modeSwitchCancelTimer, Func<int, bool> modeChangeJudge, Action openTimeoutMessageWindow)
        {
            var node = Receive(networkNode);
            string[] command = node.Message.Split(',');

            // Processing is set before the thread starts and cleared only in the thread's finally,
            // so it stays Processing while the confirmation screen is open.
            statusModel.No2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.No2003MsgProcessing;

            // The field is overwritten on each 2003, so AbortMessageThread reaches only the latest
            // thread.
            messageThread = new Thread(() =>
            {
                // Starts as NG, so a busy status, a cancel or an abort all report "1" unless a
                // branch sets "0".
                string result = "1";
                try
                {
                    // Already in Auto mode answers OK without asking.
                    if (analysisMode == AnalysisMode.Auto)
                    {
                        result = "0";
                    }
                    else if ((int)softwareStatus >= (int)SoftwareStatus.Busy)
                    {
                        // 処理中は自動解析モードへ移れない
                        WriteLog(this, new TraceLog("Auto Analysis mode can not be started. Software status : " + softwareStatus));
                    }
                    else if (modeChangeJudge(modeSwitchCancelTimer))
                    {
                        // The mode is changed before the timeout check, so a timed-out screen
                        // still leaves Auto mode set and reports OK; the timeout only adds the
                        // message window.
                        ChangeAnalysisMode(AnalysisMode.Auto);
                        if (CheckTimerTimeOut())
                        {
                            openTimeoutMessageWindow();
                        }
                        result = "0";
                    }
                    else
                    {
                        WriteLog(this, new TraceLog("Auto Analysis mode change is cancelled."));
                    }
                }
                catch (ThreadAbortException)
                {
                    WriteLog(this, new TraceLog("No2003 message process is aborted."));
                }
                finally
                {
                    // Sent from finally so the instrument gets 2005 on every path, including
                    // abort. It carries Auto on OK, otherwise the mode passed in.
                    SendNotice(node, "2005", userName, result, new[] { result == "0" ? ((int)AnalysisMode.Auto).ToString() : ((int)analysisMode).ToString() });
                    statusModel.No2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.No2003MsgIdle;
                }
            });
            // A background thread does not keep the process alive. STA is needed because the
            // confirmation screen from modeChangeJudge is created on this thread.
            messageThread.IsBackground = true;
            messageThread.SetApartmentState(ApartmentState.STA);
            messageThread.Start();
        }

        /// <summary>
        /// No.3001 エントリープロトコル取得IND処理
        /// 自動解析用プロトコルフォルダのプロトコル名を No.3003 で通知する。
        /// </summary>
        public void No3001EntryProtocolGetIndExe(object networkNode, string userName, AutoAnalysisStatusModel statusModel)
        {
            var node = Receive(networkNode);
            statusModel.No3001MsgRcvProcessStatusManager.Status = No3001MessageProcessStatus.No3001MsgProcessing;
            try
            {
                // Only *.ptl files in the auto analysis protocol folder, listed without extension
                // and sorted with the default string comparer.
                var protocolNames = Directory.GetFiles(FolderUtil.UserAutoAnalysisProtocol, "*.ptl")
                    .Select(path => Path.GetFileNameWithoutExtension(path))
                    .OrderBy(name => name)
                    .ToList();
                // Count first, then the names: protocols A and B give the values "2,A,B". If
                // GetFiles throws, no 3003 is sent but the finally still resets the status.
                var values = new List<string> { protocolNames.Count.ToString() };
                values.AddRange(protocolNames);
                SendNotice(node, "3003", userName, "0", values);
            }
            finally
            {
                statusModel.No3001MsgRcvProcessStatusManager.Status = No3001MessageProcessStatus.No3001MsgIdle;
            }
        }

        /// <summary>
        /// No.3005 キュー情報取得IND処理
        /// 自動解析の待ちジョブ(測定データパスと状態)を No.3007 で通知する。
        /// </summary>
        public void No3005QueueInformationGetIndExe(object networkNode, string userName, AutoAnalysisStatusModel statusModel, List<AnalysisJob> waitingJobList)
        {
            var node = Receive(networkNode);
            try
            {
                // Count, then a path and status integer per job: one job gives
                // "1,<path>,<status>".
                var values = new List<string> { waitingJobList.Count.ToString() };
                foreach (var job in waitingJobList)
                {
                    values.Add(job.MeasurementPath);
                    values.Add(((int)job.Status).ToString());
                }
                SendNotice(node, "3007", userName, "0", values);
            }
            finally
            {
                statusModel.No3005MsgRcvProcessStatusManager.Status = No3005MessageProcessStatus.No3005MsgIdle;
            }
        }

        /// <summary>
        /// No.4001 エントリー設定IND処理
        /// メッセージの 6 番目(自動解析用プロトコル名)と 7 番目(測定データパス)の項目で解析ジョブを追加し、No.4002 で答える。
        /// 自動解析の受付停止中(NotReceiving)、処理中、プロトコルがない場合は NG。
        /// </summary>
        public void No4001SetAnalysisEntryIndExe(object networkNode, string userName, AutoAnalysisStatusModel statusModel)
        {
            var node = Receive(networkNode);
            string[] command = node.Message.Split(',');
            // The checks are ordered: NotReceiving and Processing win over a malformed message.
            var status = statusModel.No4001MsgRcvProcessStatusManager.Status;
            string result = "1";
            string reason;

            if (status == No4001MessageProcessStatus.NotReceiving)
            {
                reason = "Auto Analysis entry is not received.";
            }
            else if (status == No4001MessageProcessStatus.No4001MsgProcessing)
            {
                reason = "No4001 Message Processing.";
            }
            else if (command.Length < 7 || string.IsNullOrEmpty(command[5]) || string.IsNullOrEmpty(command[6]))
            {
                reason = "Message Length is wrong.";
            }
            else
            {
                // Processing covers only the file check and the job add; a 4001 arriving in that
                // window is answered NG.
                statusModel.No4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.No4001MsgProcessing;
                try
                {
                    // The name comes without extension; ".ptl" is added and only the auto analysis
                    // protocol folder is searched.
                    string protocolPath = Path.Combine(FolderUtil.UserAutoAnalysisProtocol, command[5] + ".ptl");
                    if (!File.Exists(protocolPath))
                    {
                        reason = "Protocol is not found.";
                    }
                    else
                    {
                        // The node goes with the job so its later 4004 and 4006 notices return to
                        // this instrument.
                        AddAnalysisJob(protocolPath, command[6], node);
                        result = "0";
                        reason = "OK";
                    }
                }
                catch (Exception ex)
                {
                    reason = ex.Message;
                }
                finally
                {
                    statusModel.No4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.No4001MsgIdle;
                }
            }

            // Answered on every path with the single value "0"; the NG reason goes only to the
            // log.
            SendAnswer(node, "4002", command, userName, result, new[] { "0" });
            WriteLog(this, new TraceLog("No4001 entry Detail:" + reason));
        }

        #endregion

        #region EXE処理

        /// <summary>
        /// No.2008 自動解析モードキャンセル通知EXE
        /// </summary>
        public void No2008AutoAnalysisModeCancelNoticeExe(object analysisJob, string userName, StatusMember statusMember)
        {
            var job = analysisJob as AnalysisJob;
            // Unlike 4004 and 4006, a null job still sends, with an empty path, to the last
            // instrument.
            SendJobNotice(job, "2008", userName, new[] { job != null ? job.MeasurementPath : "", ((int)statusMember).ToString() });
        }

        /// <summary>
        /// No.4004 エントリーステータス遷移通知EXE
        /// </summary>
        public void No4004EntryStatusTransitionNoticeExe(object analysisJob, string userName)
        {
            var job = analysisJob as AnalysisJob;
            if (job == null) return;
            SendJobNotice(job, "4004", userName, new[] { job.MeasurementPath, ((int)job.Status).ToString() });
        }

        /// <summary>
        /// No.4006 自動解析進捗状況通知EXE
        /// </summary>
        public void No4006AutoAnalysisProgressNoticeExe(object analysisJob, string userName)
        {
            var job = analysisJob as AnalysisJob;
            if (job == null) return;
            // Invariant culture keeps "." as the decimal separator on any locale.
            SendJobNotice(job, "4006", userName, new[] { job.MeasurementPath, job.Progress.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        }

        #endregion

        /// <summary>
        /// 2003メッセージスレッドを終了する。(確認画面を閉じる)
        /// </summary>
        public void AbortMessageThread()
        {
            // The local copy keeps the check and Abort on the same thread even if a new 2003
            // replaces the field.
            var thread = messageThread;
            if (thread != null && thread.IsAlive)
            {
                // The abort raises ThreadAbortException in the thread; its catch logs it and its
                // finally still sends 2005 with NG.
                thread.Abort();
            }
            messageThread = null;
        }

        /// <summary>
        /// 通信設定画面の情報: このPCのアドレス(ポートは現在のローカルポート)、現在のリモート、現在のノード
        /// </summary>
        public NetworkingSetting GetNetworkSettings(NetworkNode networkNode)
        {
            var setting = new NetworkingSetting();
            setting.CurrentNetworkNode = networkNode;

            foreach (var address in NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Select(item => item.Address))
            {
                // One row per unicast address of each interface that is up, IPv4 and IPv6 alike,
                // all with the node's local port.
                setting.NetworkPropertyList.Add(new NetworkProperty(address.ToString(), address.AddressFamily.ToString(), networkNode.LocalPort.ToString()));
            }
            setting.RemoteNetworkProperty.Add(new RemoteNetworkProperty(networkNode.IP, RemoteNetworkProperty.TypeDynamic, networkNode.Port.ToString()));

            return setting;
        }

        #region 送信

        private NetworkNode Receive(object networkNode)
        {
            var node = (NetworkNode)networkNode;
            lastNetworkNode = node;
            return node;
        }

        /// <summary>
        /// 受信メッセージへの応答 (メッセージIDを返し、送信元と送信先を入れ替える)
        /// </summary>
        private void SendAnswer(NetworkNode node, string number, string[] command, string userName, string resultStatus, IEnumerable<string> values)
        {
            // The received id is echoed; the received receiver (field 3) becomes the sender and
            // the received sender (field 2) the receiver. Short messages fall back to the
            // constants.
            string id = command.Length > 1 ? command[1] : "0";
            string sender = command.Length > 3 ? command[3] : Sender;
            string receiver = command.Length > 2 ? command[2] : Receiver;
            Send(node, Build(number, id, sender, receiver, userName, values, resultStatus));
        }

        /// <summary>
        /// 解析側からの通知
        /// </summary>
        private void SendNotice(NetworkNode node, string number, string userName, string resultStatus, IEnumerable<string> values)
        {
            // Notices come from the 2003 thread and from callers, so the id is incremented
            // atomically; ids start at 1 and are shared by all notice numbers.
            string id = Interlocked.Increment(ref noticeId).ToString();
            Send(node, Build(number, id, Sender, Receiver, userName, values, resultStatus));
        }

        /// <summary>
        /// ジョブの通知: ジョブを登録した装置へ、ネットワークノードがなければ最後に受信した装置へ送る。
        /// </summary>
        private void SendJobNotice(AnalysisJob job, string number, string userName, IEnumerable<string> values)
        {
            // The job's own node comes first; without one a notice is dropped only if nothing was
            // ever received.
            var node = (job != null && job.NetworkNode != null) ? job.NetworkNode : lastNetworkNode;
            if (node == null)
            {
                WriteLog(this, new TraceLog("No" + number + " is not sent: no network node."));
                return;
            }
            SendNotice(node, number, userName, "0", values);
        }

        /// <summary>
        /// Build("2002", "7", "A", "MP", "u", ["1"], "0") gives "2002,7,A,MP,u,1,0,0". Values are
        /// joined as they are, without quoting.
        /// </summary>
        private static string Build(string number, string id, string sender, string receiver, string userName, IEnumerable<string> values, string resultStatus)
        {
            var builder = new StringBuilder(number)
                .Append(",").Append(id)
                .Append(",").Append(sender)
                .Append(",").Append(receiver)
                .Append(",").Append(userName);
            foreach (var value in values)
            {
                builder.Append(",").Append(value);
            }
            return builder
                .Append(",").Append("0") // DUMMY FIELD
                .Append(",").Append(resultStatus)
                .ToString();
        }

        private void Send(NetworkNode node, string message)
        {
            UdpCore.UdpCore.SendMessage(node.IP, node.Port, node.LocalPort, message);
            WriteLog(this, new TraceLog("Send message ID:" + message));
        }

        #endregion
    }
}
