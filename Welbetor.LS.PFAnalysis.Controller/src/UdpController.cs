/*
 * Listens for comma-separated UDP text messages through a UdpCore receiver, drops any whose fifth
 * field is not UserName, and dispatches the rest by their first field to one RcvMessage method per
 * message number. The 2003, 3001 and 3005 handlers check the message, send a reply built from its
 * fields to EndIPAddress and EndPort, and publish a NetworkNode to their public delegate only when
 * the check passes. The 2001 and 4001 handlers publish without checking or replying. When the
 * socket reports a failure, the exception handler waits and then rebuilds the receiver unless
 * ExitUdp has cleared IsOperaton in the meantime. AutoAnalysisStatusModel and UserName are read by
 * the handlers, so callers set them before messages arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;

using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class UdpController
    {
        /// <summary>
        /// UDPCore
        /// </summary>
        UdpCore.UdpCore udpCore;

        /// <summary>
        /// 稼動状態
        /// </summary>
        private bool IsOperaton;

        /// <summary>
        /// UDP (Accept Message) リストア回数
        /// </summary>
        private int retryCount;

        /// <summary>
        /// Used with LocalPort to bind each receiver and as the local port for every reply.
        /// </summary>
        public string LocalIP { get; set; }

        public int LocalPort { get; set; }

        /// <summary>
        /// Destination for the 2004, 3002 and 3006 replies, and copied into every published
        /// NetworkNode.
        /// </summary>
        public string EndIPAddress { get; set; }

        public int EndPort { get; set; }

        private AutoAnalysisStatusModel autoAnalysisStatusModel;
        /// <summary>
        /// RcvMessage2001, 2003, 3001 and 3005 dereference this model without a null check, so it
        /// must be assigned before those messages can arrive.
        /// </summary>
        [MustBeInitialized(NeedsObject = typeof(AutoAnalysisStatusModel))]
        public AutoAnalysisStatusModel AutoAnalysisStatusModel
        {
            get { return autoAnalysisStatusModel; }
            set { autoAnalysisStatusModel = value; }
        }
        /// <summary>
        /// UserName
        /// </summary>
        private string userName;
        /// <summary>
        /// Compared with the fifth field of every incoming message; while it is null no split field
        /// can match, so every message is rejected.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// ログ出力メソッド
        /// </summary>
        private Action<object, ILogObject> WriteLog = delegate { };
        /// <summary>
        /// 自動分析結果可メッセージ のハンドラー
        /// </summary>
        public Action<object> No2001SoftwareModeConfirmationIndExeDelegate = delegate { };
        /// <summary>
        /// 自動分析開始可メッセージ のハンドラー
        /// </summary>
        public Action<object> No2003SoftwareModeConfirmationIndExeDelegate = delegate { };
        /// <summary>
        /// 自動分析結果取得要求メッセージ のハンドラー
        /// </summary>
        public Action<object> No3001SoftwareModeConfirmationIndExeDelegate = delegate { };
        /// <summary>
        /// 解析ソフト終了要求メッセージ のハンドラー
        /// </summary>
        public Action<object> No3005SoftwareModeConfirmationIndExeDelegate = delegate { };
        /// <summary>
        /// ネットワーク情報要求メッセージ のハンドラー
        /// </summary>
        public Action<object> No4001SoftwareModeConfirmationIndExeDelegate = delegate { };

        /// <summary>
        /// 終了処理delegate
        /// </summary>
        public Action AbortMessageThread = delegate { };

        /// <summary>
        /// UDP待ち受けデリゲート
        /// </summary>
        delegate bool callMessageMethod(string message);
        /// <summary>
        /// Keyed by the first comma-separated field of a message; the constructor registers exactly
        /// five numbers, and any other number is logged and ignored.
        /// </summary>
        Dictionary<string, callMessageMethod> callMsgMethod = new Dictionary<string, callMessageMethod>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="endPort"></param>
        /// <param name="endIPAddress"></param>
        /// <param name="localIP"></param>
        /// <param name="localPort"></param>
        public UdpController(
            int endPort, 
            string endIPAddress, 
            string localIP, 
            int localPort,
            Action<object, ILogObject> logAction)
        {
            // The addresses are stored before the receiver is built because both the constructor
            // and the restart path bind to LocalIP and LocalPort.
            LocalIP = localIP;
            LocalPort = localPort;
            EndIPAddress = endIPAddress;
            EndPort = endPort;
            this.IsOperaton = true;

            // Handlers are registered before StartUdpReceive so that an early message finds its
            // entry.
            callMsgMethod.Add("2001", RcvMessage2001);
            callMsgMethod.Add("2003", RcvMessage2003);
            callMsgMethod.Add("3001", RcvMessage3001);
            callMsgMethod.Add("3005", RcvMessage3005);
            callMsgMethod.Add("4001", RcvMessage4001);

            udpCore = new UdpCore.UdpCore(LocalIP, LocalPort);
            udpCore.ReceiveMessageNotice += new UdpCore.UdpCore.ReceiveMessageNoticeHandler(AaUdp_ReceiveMessageNotice);
            udpCore.SocketExceptionNotice += new UdpCore.UdpCore.SocketExceptionNoticeHandler(AaUdp_SocketExceptionNotice);
            // Reception starts before WriteLog is assigned below, so anything logged by a handler
            // that fires in between goes to the empty default.
            udpCore.StartUdpReceive();

            WriteLog = logAction;
        }

        /// <summary>
        /// UDP Socket(Recv)の例外発生通知_ハンドラ
        /// </summary>
        /// <param name="message">例外発生のメッセージ</param>
        void AaUdp_SocketExceptionNotice(string message, int code)
        {
            // Code 10004 is logged as a normal exit and code 10048 as a socket already reserved;
            // both return without any restart.
            if (code == 10004)
            {
                //WaitHandlerのキャンセル
                WriteLog(this, new TraceLog("Exit CellPathfinder normally : code[" + code + "] " + message));
                return;
            }
            else if (code == 10048)
            {
                WriteLog(this, new TraceLog("UDP Socket has been already reserved : code[" + code + "] " + message));
                return;
            }
            // Failure lines are logged only while retryCount is 0 to 28, which covers the first 29
            // failures.
            if (retryCount < 29)
            {
                WriteLog(this, new TraceLog("UDP Recieve process down : code[" + code + "] " + message));
            }
            // Waits up to 50 × 100 ms, about 5 seconds, checking IsOperaton every 100 ms so that a
            // call to ExitUdp during the wait returns without rebuilding.
            for (int i = 0; i < 50; ++i)
            {
                System.Threading.Thread.Sleep(100);
                if (IsOperaton == false)
                { return; }
            }
            if (IsOperaton)
            {
                // The handlers are detached from the old instance before EndReceive, so any
                // further notice it raises no longer reaches this controller.
                udpCore.UdpReceived = false;
                udpCore.ReceiveMessageNotice -= new UdpCore.UdpCore.ReceiveMessageNoticeHandler(AaUdp_ReceiveMessageNotice);
                udpCore.SocketExceptionNotice -= new UdpCore.UdpCore.SocketExceptionNoticeHandler(AaUdp_SocketExceptionNotice);
                udpCore.EndReceive();
                // The replacement receiver binds to LocalIP and LocalPort, as the constructor does.
                udpCore = new UdpCore.UdpCore(LocalIP, LocalPort);
                udpCore.ReceiveMessageNotice += new UdpCore.UdpCore.ReceiveMessageNoticeHandler(AaUdp_ReceiveMessageNotice);
                udpCore.SocketExceptionNotice += new UdpCore.UdpCore.SocketExceptionNoticeHandler(AaUdp_SocketExceptionNotice);
                udpCore.StartUdpReceive();
                // The count rises on each restart: restarts 1 to 29 log a line, the 30th logs
                // nothing, the 31st logs the end notice, and later restarts are silent.
                retryCount++;
                if (retryCount < 30)
                {
                    WriteLog(this, new TraceLog("Restart UDP Recieve process"));
                }
                else if (retryCount == 31)
                {
                    WriteLog(this, new TraceLog("Restart UDP Recieve process log is end"));
                }
            }
        }

        /// <summary>
        /// UDP Socket(Recv)の受信イベント_ハンドラ
        /// </summary>
        /// <param name="message">受信したメッセージ</param>
        void AaUdp_ReceiveMessageNotice(string message)
        {
            // Example: "2003,7,MP,A,user,0,0,0" splits into 8 fields, with command[0] "2003" and
            // command[4] "user".
            string[] command = message.Split(',');


            // Needs at least 5 fields so that command[4] exists; messages for another user are
            // logged and dropped before any dispatch.
            if (command.Length < 5 || command[4] != userName)
            {
                WriteLog(this, new TraceLog("Specified user name is invalid. Receive message : " + message));
                return;
            }


            if (callMsgMethod.ContainsKey(command.First()))
            {
                WriteLog(this, new TraceLog("Receive message : " + message));
                // The bool returned by the handler is not used here.
                callMsgMethod[command.First()](message);
            }
            else
            {
                WriteLog(this, new TraceLog("Message number is invalid. Receive message : " + message));
            }
        }

        /// <summary>
        /// End udp resource.
        /// </summary>
        public void ExitUdp()
        {
            // The flag is cleared first so that a restart loop already waiting in
            // AaUdp_SocketExceptionNotice returns instead of rebuilding the receiver after it has
            // been stopped.
            this.IsOperaton = false;

            // MessageBoxを閉じる
            AbortMessageThread();

            // UDP受信停止
            udpCore.EndReceive();
        }


        #region メッセージ受信処理

        /// <summary>
        /// No2001 メッセージ受信
        /// </summary>
        /// <param name="message"></param>
        public bool RcvMessage2001(string message)
        {
            // チェック処理
            Int32 result = 0;

            // No2001MsgRcvProcessStatusモデル クリア
            autoAnalysisStatusModel.No2001MsgRcvProcessStatusManager.Status = No2001MessageProcessStatus.No2001MsgProcessing;

            // No field check and no reply happen for 2001; the status is set to processing above
            // and the raw message is passed on.
            var networkNode = new NetworkNode
            {
                IP = EndIPAddress,
                Port = EndPort,
                LocalIP = LocalIP,
                LocalPort = LocalPort,
                Message = message
            };

            // 自動分析結果可メッセージ を Publish
            WriteLog(this, new TraceLog("Command Published for RcvMessage2001"));
            this.No2001SoftwareModeConfirmationIndExeDelegate(networkNode);

            // result is never changed, so this returns true.
            return (result == 0);
        }

        /// <summary>
        /// No2003 メッセージ受信
        /// </summary>
        /// <param name="message"></param>
        public bool RcvMessage2003(string message)
        {
            bool result = false;

            // チェック
            string[] command = message.Split(',');
            string resultStatus = "0";
            string reason = @"OK";

            // The checks run in order and the first that fails sets the reason: exactly 8 fields,
            // then the last three fields all "0", then no 2003 processing already under way.
            if( command.Length != 8)
            {
                resultStatus = "1";
                reason = "Message Length is wrong.";
            }
            else if (command[command.Length - 1] != "0" || command[command.Length - 2] != "0" || command[command.Length - 3] != "0")
            {
                resultStatus = "1";
                reason = "Parameter is wrong.";
            }
            else if (autoAnalysisStatusModel.No2003MsgRcvProcessStatusManager.Status == No2003MessageProcessStatus.No2003MsgProcessing)
            {
                resultStatus = "1";
                reason = "No2003 Message Processing.";
            }

            // No2004応答データ作成
            String no2004 = new StringBuilder("2004")
                .Append(",")
                .Append(command[1] != null ? command[1] : "0")
                .Append(",")
                .Append(command[3] != null ? command[3] : "A")
                .Append(",")
                .Append(command[2] != null ? command[2] : "MP")
                .Append(",")
                .Append(userName)
                .Append(",")
                .Append("0")
                .Append(",")
                .Append("0") // DUMMY FIELD
                .Append(",")
                .Append(resultStatus)
                .ToString();

            // The reply is sent whether or not the checks passed; a failed check sends status "1"
            // and does not publish.
            UdpCore.UdpCore.SendMessage(EndIPAddress, EndPort, LocalPort, no2004);
            WriteLog(this, new TraceLog("Response message ID:" + no2004 + " Detail:" + reason));

            if (resultStatus == "0")
            {
                var networkNode = new NetworkNode
                {
                    IP = EndIPAddress,
                    Port = EndPort,
                    LocalIP = LocalIP,
                    LocalPort = LocalPort,
                    Message = message
                };

                // 自動分析開始可メッセージ を Publish
                WriteLog(this, new TraceLog("Command Published for RcvMessage2003"));
                this.No2003SoftwareModeConfirmationIndExeDelegate(networkNode);
            }

            // result stays false, so this returns true on both outcomes.
            return !result;
        }

        /// <summary>
        /// No3001 メッセージ受信
        /// </summary>
        /// <param name="message"></param>
        public bool RcvMessage3001(string message)
        {
            bool result = false;

            // チェック
            string[] command = message.Split(',');
            string resultStatus = "0";
            string reason = @"OK";

            // The same three checks as for 2003, in the same order, but the processing check uses
            // the 3001 status.
            if (command.Length != 8)
            {
                resultStatus = "1";
                reason = "Message Length is wrong.";
            }
            else if (command[command.Length - 1] != "0" || command[command.Length - 2] != "0" || command[command.Length - 3] != "0")
            {
                resultStatus = "1";
                reason = "Parameter is wrong.";
            }
            else if (autoAnalysisStatusModel.No3001MsgRcvProcessStatusManager.Status == No3001MessageProcessStatus.No3001MsgProcessing)
            {
                resultStatus = "1";
                reason = "No3001 Message Processing.";
            }
            // No3002応答データ作成
            String no3002 = new StringBuilder("3002")
                .Append(",")
                .Append(command[1] != null ? command[1] : "0")
                .Append(",")
                .Append(command[3] != null ? command[3] : "A")
                .Append(",")
                .Append(command[2] != null ? command[2] : "MP")
                .Append(",")
                .Append(userName)
                .Append(",")
                .Append("1")
                .Append(",")
                .Append("1")
                .Append(",")
                .Append("0") // DUMMY FIELD
                .Append(",")
                .Append(resultStatus)
                .ToString();

            string networkinfo = EndIPAddress;
            UdpCore.UdpCore.SendMessage(networkinfo, EndPort, LocalPort, no3002);
            WriteLog(this, new TraceLog("Response message ID:" + no3002 + " Detail:" + reason));

            // Publishing happens only when every check passed; this method reads the 3001 status
            // but does not set it.
            if (resultStatus == "0")
            {
                var networkNode = new NetworkNode
                {
                    IP = networkinfo,
                    Port = EndPort,
                    LocalIP = LocalIP,
                    LocalPort = LocalPort,
                    Message = message
                };
                // 自動分析結果取得要求メッセージ を Publish
                WriteLog(this, new TraceLog("Command Published for RcvMessage3001"));
                this.No3001SoftwareModeConfirmationIndExeDelegate(networkNode);
            }

            return !result;
        }

        /// <summary>
        /// No3005 メッセージ受信
        /// </summary>
        /// <param name="message"></param>
        public bool RcvMessage3005(string message)
        {
            bool result = false;

            // チェック
            string[] command = message.Split(',');
            string resultStatus = "0";
            string reason = @"OK";


            // The same three checks as for 2003, with the processing check against the 3005
            // status.
            if( command.Length != 8)
            {
                resultStatus = "1";
                reason = "Message Length is wrong.";
            }
            else if (command[command.Length - 1] != "0" || command[command.Length - 2] != "0" || command[command.Length - 3] != "0")
            {
                resultStatus = "1";
                reason = "Parameter is wrong.";
            }
            else if (autoAnalysisStatusModel.No3005MsgRcvProcessStatusManager.Status == No3005MessageProcessStatus.No3005MsgProcessing)
            {
                resultStatus = "1";
                reason = "No3005 Message Processing.";
            }

            // No3006応答データ作成
            String no3006 = new StringBuilder("3006")
                .Append(",")
                .Append(command[1] != null ? command[1] : "0")
                .Append(",")
                .Append(command[3] != null ? command[3] : "A")
                .Append(",")
                .Append(command[2] != null ? command[2] : "MP")
                .Append(",")
                .Append(userName)
                .Append(",")
                .Append("0")
                .Append(",")
                .Append("0") // DUMMY FIELD
                .Append(",")
                .Append(resultStatus)
                .ToString();

            string networkinfo = EndIPAddress;
            UdpCore.UdpCore.SendMessage(networkinfo, EndPort, LocalPort, no3006);
            WriteLog(this, new TraceLog("Response message ID:" + no3006 + " Detail:" + reason));

            if (resultStatus == "0")
            {
                // No3005MsgRcvProcessStatusモデル を初期化
                autoAnalysisStatusModel.No3005MsgRcvProcessStatusManager.Status = No3005MessageProcessStatus.No3005MsgProcessing;

                var networkNode = new NetworkNode
                {
                    IP = networkinfo,
                    Port = EndPort,
                    LocalIP = LocalIP,
                    LocalPort = LocalPort,
                    Message = message
                };

                // 解析ソフト終了要求メッセージ を Publish
                WriteLog(this, new TraceLog("Command Published for RcvMessage3005"));
                this.No3005SoftwareModeConfirmationIndExeDelegate(networkNode);
            }

            return !result;
        }
        /// <summary>
        /// No4001受信
        /// </summary>
        /// <param name="message"></param>
        public bool RcvMessage4001(string message)
        {
            int result = 0;

            // 4001 is published with no field check, no status change and no reply; result stays
            // 0, so this returns true.
            string networkinfo = EndIPAddress;
            var networkNode = new NetworkNode
            {
                IP = networkinfo,
                Port = EndPort,
                LocalIP = LocalIP,
                LocalPort = LocalPort,
                Message = message
            };

            // ネットワーク情報要求メッセージ を Publish
            WriteLog(this, new TraceLog("Command Published for RcvMessage4001"));
            this.No4001SoftwareModeConfirmationIndExeDelegate(networkNode);

            return (result == 0);
        }

        #endregion

        /// <summary>
        /// Networkの情報を返す
        /// </summary>
        public NetworkNode NetworkNode
        {
            get
            {
                // Builds a new instance on every read, with Message null, so changes to the
                // returned object do not reach this controller.
                return new NetworkNode
                {
                    IP = EndIPAddress,
                    Port = EndPort,
                    LocalIP = LocalIP,
                    LocalPort = LocalPort,
                    Message = null
                };
            }
        }
    }
}
