/*
 * Sends operator-written device commands from a text file, at most once per interval. The
 * InspectionCommandSender constructor uses ManualCommandsLoader to split the file into command
 * lines and "#name = value" settings. It takes the send interval and the enable flag from those
 * settings and hands the command list to a CommandListSender. Each QueryCommands call goes through
 * a delegate chosen by IsEnabled. When enabled, that delegate forwards only if more than the
 * interval has passed since the last send. CommandListSender then sends every command in order and
 * passes failures to a callback that logs them, so the loop does not stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DevicesCommunication.PreDefined;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// 検査コマンドファイルに記入されたコマンドを、指定された周期で送る
    /// </summary>
    public class InspectionCommandSender
    {
        /// <summary>
        /// Created at the end of the constructor, after the settings are read. It wraps the remote
        /// device used for every periodic send.
        /// </summary>
        private CommandListSender commandListSender = null;

        /// <summary>
        /// 検査コマンドファイル名
        /// </summary>
        public static readonly string DefCommandFileName = "InspectionCommands.txt";

        /// <summary>
        /// コマンド送信周期（インターバル）
        /// </summary>
        public static readonly TimeSpan DefQueryInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// 前回、コマンド送信した時刻
        /// </summary>
        private DateTime lastQueriedTime = DateTime.MinValue;

        /// <summary>
        /// コマンド送信周期（インターバル）
        /// </summary>
        private TimeSpan queryInterval = DefQueryInterval;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">検査コマンドファイルの放置してあるディレクトリ</param>
        /// <param name="remoteDevice">相手先装置</param>
        public InspectionCommandSender(string path, RemoteDeviceSerial remoteDevice)
        {
            // The file is always DefCommandFileName inside the given directory. A missing file
            // yields no commands and no variables, so every setting falls back to its default.
            string inspectionCommandFileName = System.IO.Path.Combine(path, DefCommandFileName);

            // 検査コマンド・ファイルの読み込み
            ManualCommandsLoader loader = new ManualCommandsLoader();
            // Must run before ReadDoubleItem and ReadBoolItem, because loading is what creates and
            // fills the loader's variable list. Without it those reads would act on a null list.
            List<string> commands = loader.LoadCommandsFromTextFile(inspectionCommandFileName);

            // 送信周期（インターバル）の取得
            var dv = loader.ReadDoubleItem("Interval_min");
            // A missing or non-numeric Interval_min keeps the one-minute default. For example, a
            // value of 0.5 gives a 30-second interval.
            this.QueryInterval = TimeSpan.FromMinutes(dv ?? DefQueryInterval.TotalMinutes);

            // 有効・無効
            this.IsEnabled = loader.ReadBoolItem("IsEnabled")??true;

            // ShowErrMsg is passed as the error callback. Each failed command is logged, and the
            // commands after it are still sent.
            commandListSender = new CommandListSender(commands, remoteDevice, ShowErrMsg);
        }

        #region エラーメッセージの表示

        /// <summary>
        /// エラーメッセージの表示
        /// </summary>
        private void ShowErrMsg(string cmd, Exception ex)
        {
            // ログ出力
            Provider.Current.WriteLog(
                new HandledException
                {
                    InnerException = ex,
                    Information = "Command error returned",
                });

            // メッセージの生成
            MakeErrMsg(cmd);
        }

        /// <summary>
        /// エラーメッセージの生成
        /// </summary>
        private string MakeErrMsg(string cmd)
        {
            // The file path shown in the message is built from the user setting folder and the
            // fixed file name.
            string path = Path.Combine(FolderUtil.GetUserSettingFolder(), DefCommandFileName);
            string strCmd = string.Format(Resources.ERR_InspectionCommands_Command, cmd);
            string strFile = string.Format(Resources.ERR_InspectionCommands_File, path);


            // Joins three lines: the general error text, the formatted command and the formatted
            // file path.
            return Resources.ERR_InspectionCommands_ErrorMSG + Environment.NewLine + strCmd + Environment.NewLine + strFile;
        }
        #endregion エラーメッセージの表示

        #region プロパティ・メソッド

        /// <summary>
        /// 送信周期（インターバル）
        /// </summary>
        public TimeSpan QueryInterval
        {
            get { return queryInterval; }
            set { queryInterval = value; }
        }

        /// <summary>
        /// コマンド送信の有無・有効・無効
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // Setting the flag also swaps QueryCommandsAction, so QueryCommands needs no flag
                // check. The constructor always assigns IsEnabled, and that assignment is what
                // first gives the delegate a value.
                isEnabled = value;

                if (isEnabled == true)
                {
                    // 有効時のメソッド
                    QueryCommandsAction = QueryCommands_;
                }
                else
                {
                    // 無効時のメソッド
                    QueryCommandsAction = NOP;
                }

            }
        }
        /// <summary>
        /// Backing field. It starts true, but the delegate is assigned only through the setter, not
        /// by this initializer.
        /// </summary>
        bool isEnabled = true;

        /// <summary>
        /// コマンド送信メソッド
        /// </summary>
        public void QueryCommands()
        {
            // Runs whichever method IsEnabled last selected: QueryCommands_ to send, or NOP to do
            // nothing.
            QueryCommandsAction();
        }

        /// <summary>
        /// コマンド送信メソッス
        /// </summary>
        Action QueryCommandsAction { get; set; }

        /// <summary>
        /// コマンド送信メソッド(何もしない)
        /// </summary>
        private void NOP()
        {
        }

        /// <summary>
        /// コマンド文字列の送信
        /// </summary>
        private void QueryCommands_()
        {
            // lastQueriedTime starts at DateTime.MinValue, so the first enabled call always sends.
            // With a one-minute interval, a call 30 seconds after a send does nothing, while a
            // call 61 seconds after it sends again.
            DateTime now = DateTime.Now;
            // The comparison is strictly greater than, so a gap exactly equal to the interval does
            // not send yet.
            if (now - lastQueriedTime > queryInterval)
            {
                // The time is recorded before sending. A send that reports errors, or that throws
                // past CommandListSender, still counts as this period's send.
                lastQueriedTime = now;
                commandListSender.QueryCommands();
            }
        }
        #endregion プロパティ・メソッド

    }

    /// <summary>
    /// SSに指定された複数のコマンド文字列を送る機能を提供します。
    /// </summary>
    public class CommandListSender
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandListSender(List<string> commands, RemoteDeviceSerial remoteDevice, Action<string, Exception> showErrMsg)
        {
            // The list is kept by reference. Later changes to that list, or to the Commands
            // property, change what the next QueryCommands sends.
            this.commands = commands;
            // Built once per sender, and reused for every command in every round.
            this.deviceXXX = new DeviceXXX(remoteDevice);
            this.ShowErrMsg = showErrMsg;
        }
        DeviceXXX deviceXXX;

        /// <summary>
        /// 送信するコマンド文字列のリスト
        /// </summary>
        public List<string> Commands
        {
            get
            {
                return commands;
            }
            set
            {
                commands = value;
            }
        }
        List<string> commands;

        /// <summary>
        /// コマンド文字列の送信
        /// </summary>
        public void QueryCommands()
        {
            // Commands go out one at a time, in list order. An empty list sends nothing.
            foreach (var c in this.Commands)
            {
                try
                {
                    // Only RemoteDeviceBaseCommandException and RemoteDeviceException are caught
                    // and reported. Any other exception ends the loop and reaches the caller, and
                    // the remaining commands are not sent.
                    this.deviceXXX.SendAndReceiveCommand(c);
                }
                catch (RemoteDeviceBaseCommandException bce)
                {
                    // 例：実行できないコマンドであった場合、ここに来る。
                    this.ShowErrMsg(c, bce);

                }
                catch (RemoteDeviceException de)
                {
                    // 例：タイムアウトして、受信データが存在しないなどの場合、ここに来る。
                    this.ShowErrMsg(c, de);
                }
            }
        }

        /// <summary>
        /// メッセージを表示する
        /// </summary>
        public Action<string, Exception> ShowErrMsg { get; set; }
    }

    /// <summary>
    /// 人が書いたコマンドの読み込み
    /// </summary>
    public class ManualCommandsLoader
    {
        /// <summary>
        /// Default markers. The CommentMark and VariableMark properties start with these values.
        /// </summary>
        public static readonly string DefCommentMark = "//";
        public static readonly string DefVariableMark = "#";

        /// <summary>
        /// 読み込んだ変数（名前・値）
        /// </summary>
        private List<Tuple<string, string>> variables;

        /// <summary>
        /// 行末コメントの区切り子
        /// </summary>
        public string CommentMark
        {
            get
            {
                return commentMark;
            }
            set
            {
                commentMark = value;
            }
        }
        string commentMark = DefCommentMark;

        /// <summary>
        /// 変数の区切り子
        /// </summary>
        public string VariableMark
        {
            get
            {
                return variableMark;
            }
            set
            {
                variableMark = value;
            }
        }

        string variableMark = DefVariableMark;

        /// <summary>
        /// 区切りファイルからコマンドを読み込む
        /// </summary>
        public List<string> LoadCommandsFromTextFile(string fileName)
        {
            // Both lists are replaced on every call, so variables from a previously loaded file
            // are dropped.
            List<string> commands = new List<string>();
            this.variables = new List<Tuple<string, string>>();

            if (File.Exists(fileName))
            {
                // Reads the file as UTF-8, one line at a time.
                using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        var a = reader.ReadLine();
                        // Everything from the first comment mark onward is cut before trimming.
                        // For example, "CMD1 // note" becomes "CMD1".
                        var index = a.IndexOf(CommentMark);

                        if (index >= 0)
                        {
                            a = a.Substring(0, index);
                        }


                        a = a.Trim();

                        // Any line containing the variable mark is treated as a variable and never
                        // as a command, even when it does not split into a valid name and value.
                        if (a.IndexOf(VariableMark) >= 0)
                        {
                            // Splits on the characters '#' and '='. "#Interval_min = 2" gives
                            // three parts, "", "Interval_min " and " 2", which are stored as
                            // (Interval_min, 2). A line with an extra '#' or '=' gives more than
                            // three parts and is ignored.
                            var ar = a.Split('#', '=');
                            if (ar.Length == 3)
                            {
                                var name = ar[1].Trim();
                                var value = ar[2].Trim();
                                this.variables.Add(new Tuple<string, string>(name, value));
                            }
                        }
                        else
                        {
                            // Blank lines and lines that held only a comment are skipped.
                            if (a.Length > 0)
                            {
                                commands.Add(a);
                            }
                        }
                    }
                }
            }

            return commands;
        }

        /// <summary>
        /// 浮動小数を読み込みます
        /// </summary>
        public double? ReadDoubleItem(string name)
        {
            double? ret = null;
            // SingleOrDefault throws if the same name was stored twice, so each variable may
            // appear at most once in the file. An absent name gives null.
            var p = this.variables.SingleOrDefault(ip => ip.Item1 == name);
            double d;
            // An unparsable value leaves the result null, so the caller's default applies.
            // double.TryParse here uses the current culture's number format.
            if(p != null)
            if (double.TryParse(p.Item2, out d))
            {
                ret = d;
            }

            return ret;
        }

        /// <summary>
        /// ブーリアンを読み込みます
        /// </summary>
        public bool? ReadBoolItem(string name)
        {
            bool? ret = null;
            var p = this.variables.SingleOrDefault(ip => ip.Item1 == name);
            bool d;
            // Only text that bool.TryParse accepts, such as "true" or "False", gives a value.
            // Values like "1" or "yes" give null.
            if (p != null)
                if (bool.TryParse(p.Item2, out d))
                {
                    ret = d;
                }

            return ret;
        }
    }

}
