/*
 * Emulates a serial device in memory. Lines written by the host go into inBuffer, and background
 * polling tasks parse each one and run it as a task against a table of emulated commands. Each
 * reply is queued in outBuffer, where ReadLine picks it up. The command table is loaded by port
 * name, and for the names with an editor a WPF window bound to that table runs on its own STA
 * thread. Open starts the polling tasks and Close stops and waits for them, so replies are
 * produced only while the port is open. Commands are keyed by their first two comma fields, and a
 * key stays busy until its reply has been queued.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;

    public class TestSiteEmulatedSerialPort : ISerialPort
    {
        /// <summary>
        /// These names select the emulator in SerialCommunication.OpenPort and, here, the command
        /// loader, the editor and the reply layout.
        /// </summary>
        public static readonly string SpecialPortName = "Emulater";
        public static readonly string ICM_SpecialPortName = "ICM_Emulater";
        public static readonly string CQV_SpecialPortName = "CQV_Emulater";
        /// <summary>
        /// True runs receive and reply handling in one polling task. False, set only for
        /// SS2K_SpecialPortName, gives each its own task.
        /// </summary>
        public bool Sync { get; private set; }
        /// <summary>
        /// Holds the same text as SS2K_MiscDeviceName, so comparisons against either constant match
        /// the same port.
        /// </summary>
        public static readonly string CQV_MiscDeviceName = "SS2K_MiscEmulator";
        public static readonly string CSCM_SpecialPortName = "CSCM_Emulater";
        public static readonly string SS2K_SpecialPortName = "SS2K_Emulator";

        public static readonly string SS2K_MiscDeviceName = "SS2K_MiscEmulator";
        public static readonly string SS2K_LaserSensor = "SS2K_LaserSensor";
        public static readonly string SS2K_Reader = "SS2K_Reader";
        public static readonly string SS2K_JigName = "SS2K_JigName";

        /// <summary>
        /// When set, the editor thread shuts its dispatcher down at idle priority right after
        /// showing the window, so the window loop ends on its own.
        /// </summary>
        public static bool isTestProcess { get; set; } = false;

        /// <summary>
        /// Reply lines waiting for ReadLine.
        /// </summary>
        private readonly ConcurrentQueue<string> outBuffer = new ConcurrentQueue<string>();
        /// <summary>
        /// Lines written by the host, each consumed by MasterReceiveBuffer.
        /// </summary>
        private readonly ConcurrentQueue<string> inBuffer = new ConcurrentQueue<string>();
        /// <summary>
        /// One entry per command key in progress; a null value only reserves the key until
        /// MasterReceiveBuffer stores the task.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task<string>> ExecutingCommands = new ConcurrentDictionary<string, Task<string>>();
        /// <summary>
        /// Sleep in ms between polls in the background loops and in EmuRead.
        /// </summary>
        private readonly int pollingms = 10;

        /// <summary>
        /// The comma separates fields and joins reply fields. The double quote is also split on,
        /// and trimmed after the async header.
        /// </summary>
        internal static readonly char[] DELIMITERS = { ',', '"' };

        internal static readonly char[] RETURNCODE = { '\r' };
        private readonly List<Task> EmulatorTasks = new List<Task>();

        /// <summary>
        /// Emulated Com port.
        /// </summary>
        /// <param name="portName"></param>
        public TestSiteEmulatedSerialPort(string portName)
        {
            // Loader and Sync follow the port name. The ICM loader serves the ICM, CQV, CSCM and
            // SS2K names, with Sync off only for SS2K_SpecialPortName. EmuCommandsMaker serves
            // SpecialPortName and any other name.
            Sync = true;
            // Load based on emurated com port name
            if (portName == ICM_SpecialPortName ||
                portName == CQV_SpecialPortName ||
                portName == CSCM_SpecialPortName||
                portName == SS2K_MiscDeviceName||
                portName == SS2K_LaserSensor ||
                portName == SS2K_Reader ||
                portName == SS2K_JigName)
            {
                EmurateParams = ICMEmuCommandsMaker.LoadEmuCommands(portName);
            }
            else if (portName == SS2K_SpecialPortName)
            {
                EmurateParams = ICMEmuCommandsMaker.LoadEmuCommands(portName);
                Sync = false;
            }
            else
            {
                EmurateParams = EmuCommandsMaker.LoadEmuCommands(portName);
            }
            // Open emuration editer
            if (!isEmuParamsEditerActive)
            {
                // PortName must be set before the thread starts, because CreateEmuParamsEditer
                // reads it on that thread.
                this.PortName = portName;
                CreateEmuParamsEditerOnThread();
            }

            // Default line ending; SerialCommunication.OpenPort later assigns NewLine from its own
            // propNewLine.
            this.NewLine = RETURNCODE[0].ToString();
        }

        /// <summary>
        /// Command table and connection state shared by the editor window and the command tasks.
        /// </summary>
        public IEmurateParamsViewModelAccessable EmurateParams { get; set; }

        #region param editor

        private bool isEmuParamsEditerActive;
        // Typed by its WindowsBase base class, so the emulator class itself loads where WPF is absent;
        // the editor window is only touched in ShowEmuParamsEditer.
        private static DispatcherObject emuParamsEditer;
        /// <summary>
        /// Static, so a later emulator overwrites the thread reference of an earlier one.
        /// </summary>
        private static Thread newWindowThread = null;
        public static string IconSource {get; set;}

        /// <summary>
        /// WPF windows need an STA thread. The background flag lets the process exit while the
        /// editor's dispatcher is still running.
        /// </summary>
        private void CreateEmuParamsEditerOnThread()
        {
            newWindowThread = new Thread(new ThreadStart(CreateEmuParamsEditer));
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            isEmuParamsEditerActive = true;
            newWindowThread.Start();
        }

        /// <summary>
        /// Blocks until the editor thread ends, which for an editor means its Dispatcher.Run has
        /// returned, and only then forgets the thread.
        /// </summary>
        public static void CloseEmuParamsEditerOnThread()
        {
            newWindowThread?.Join();
            newWindowThread = null;
        }

        /// <summary>
        /// Binding editer window. Connets to bindings of emmuparams of com port.
        /// </summary>
        private void CreateEmuParamsEditer()
        {

            // Ports without an editor return here, ending the thread at once.
            Thread.CurrentThread.Name = "EmulaterWindow";
            if (PortName == SS2K_MiscDeviceName ||
                PortName == SS2K_LaserSensor ||
                PortName == SS2K_Reader ||
                PortName == SS2K_JigName ||
                PortName == CSCM_SpecialPortName)
            {
                return;
            }
            ShowEmuParamsEditer();
        }

        /// <summary>
        /// ICM, SS2K and CQV names get ICMEmuParamsEditer and SpecialPortName gets EmuParamsEditer.
        /// The window's dispatcher is handed to EmurateParams so its bindings can be updated on
        /// this thread.
        /// </summary>
        private void ShowEmuParamsEditer()
        {
            Window editer = null;
            if (PortName == ICM_SpecialPortName || PortName == SS2K_SpecialPortName || PortName == CQV_SpecialPortName)
            {
                editer = new ICMEmuParamsEditer(EmurateParams);
            }
            else if (PortName == SpecialPortName)
            {
                editer = new EmuParamsEditer(EmurateParams);
            }
            emuParamsEditer = editer;

            EmurateParams.BindingWindowsDispatcher = editer.Dispatcher;

            var icourceConverter = new ImageSourceConverter();
            if(IconSource != null)
            {
                // IconSource is only a file name, resolved inside the OperationWindowICM
                // assembly's Resources folder through a pack URI.
                editer.Icon = (ImageSource)icourceConverter.ConvertFromString("pack://application:,,,/OperationWindowICM;component/Resources/" + IconSource);
            }       
            System.Threading.Thread.Sleep(1000);

            editer.Show();
            editer.WindowState = WindowState.Minimized;

            // Mode for not called windows
            if (isTestProcess)
            {
                Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.SystemIdle);
            }
            // Runs the window's message loop; the thread stays here until its dispatcher shuts
            // down.
            Dispatcher.Run();
        }

        #endregion

        public override bool IsOpen => _isOpen;

        private bool _isOpen = false;

        /// <summary>
        /// 閉じる
        /// </summary>
        public override void Close()
        {
            // Clears _isOpen first so each polling loop leaves at its next check, then waits for
            // those tasks. Command tasks started by MasterReceiveBuffer are not in EmulatorTasks
            // and are not waited for. A second Close does nothing.
            if (!_isOpen) return;
            _isOpen = false;
            EmulatorTasks.ForEach(x => { x.Wait(); });
            EmulatorTasks.Clear();
        }

        /// <summary>
        /// InBufferを捨てる
        /// </summary>
        public override void DiscardInBuffer()
        {

        }

        /// <summary>
        /// OutBufferを捨てる
        /// </summary>
        public override void DiscardOutBuffer()
        {

        }

        /// <summary>
        /// エミュレータ ポート名指定
        /// </summary>
        /// <returns></returns>
        public static string[] GetPortNames()
        {
            // Lists only the generic emulator name.
            return new string[] { "Emulater" };
        }

        /// <summary>
        /// 起動する
        /// </summary>
        public override void Open()
        {
            // A second call while open does nothing. With Sync, one task alternates receive and
            // reply every 10 ms. Otherwise two tasks poll independently, so a finished reply can
            // be queued while a new line is being parsed.
            if (_isOpen) return;
            _isOpen = true;
            if (Sync)
            {
                EmulatorTasks.Add(Task.Run(() =>
                {
                    while (this.IsOpen)
                    {
                        Thread.Sleep(this.pollingms);
                        MasterReceiveBuffer();
                        MasterResponseResult();
                    }
                }));
            }
            else
            {
                EmulatorTasks.Add(Task.Run(() =>
                {
                    while (this.IsOpen)
                    {
                        Thread.Sleep(this.pollingms);
                        MasterReceiveBuffer();
                    }
                }));

                EmulatorTasks.Add(Task.Run(() =>
                {
                    while (this.IsOpen)
                    {
                        Thread.Sleep(this.pollingms);
                        MasterResponseResult();
                    }
                }));
            }
        }

        #region 通信

        /// <summary>
        /// 受信
        /// </summary>
        /// <returns></returns>
        public override string ReadLine()
        {
            return EmuRead();
        }

        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="text"></param>
        public override void WriteLine(string text)
        {
            EmuWrite(text);
        }

        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            EmuWrite(buffer, offset, count);
        }

        #endregion

        #region コマンド通信


        /// <summary>
        /// テキスト送信
        /// </summary>
        /// <param name="text"></param>
        private void EmuWrite(string text)
        {
            // NewLine is appended so MasterReceiveBuffer can trim it off again; each write then
            // sleeps 10 ms.
            inBuffer.Enqueue(text + this.NewLine);
            Thread.Sleep(10);
        }

        /// <summary>
        /// バイナリ送信
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        private void EmuWrite(byte[] buffer, int offset, int count)
        {
            // Decodes the buffer with Encoding.GetEncoding(0), the system default code page, and
            // queues it as a text line like the string overload.
            var text = Encoding.GetEncoding(0).GetString(buffer);

            inBuffer.Enqueue(text + this.NewLine);
            Thread.Sleep(10);
        }


        /// <summary>
        /// テキスト受信
        /// </summary>
        /// <returns></returns>
        private string EmuRead()
        {
            // Polls outBuffer every pollingms until a reply arrives. A ReadTimeout of -1 waits
            // forever; otherwise a TimeoutException follows once ReadTimeout ms pass, about 100
            // polls for 1000 ms. SerialCommunication.ReadLine counts each such timeout as one try.
            var sw = this.ReadTimeout != -1 ? Stopwatch.StartNew() : null;

            string result = null;
            while (result == null)
            {
                // Queueがあれば取る
                if (outBuffer.TryDequeue(out result))
                {
                    break;
                }

                Thread.Sleep(this.pollingms);


                if (sw?.Elapsed.TotalMilliseconds > this.ReadTimeout)
                {
                    throw new TimeoutException();
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// master受信バッファを処理する。
        /// </summary>
        private void MasterReceiveBuffer()
        {
            // Handles at most one queued line per call.
            string receivedString = "";
            if (!inBuffer.TryDequeue(out receivedString))
            {
                return;
            }

            receivedString = receivedString.Trim(this.NewLine.ToCharArray());
            var parser = new CommandParser(receivedString);
            string errCode = null;


            // 送信データチェック
            if (!parser.Invalid)
            {
                // Task生成
                if (!ExecutingCommands.TryAdd(parser.Key, null))
                {
                    // A failed TryAdd means the key is already in progress. The error is
                    // ASYNC_TASK_BUSY for SMA-prefixed commands and TASK_BUSY otherwise, as
                    // decimal text such as "91100".
                    if (parser.IsAsync)
                    {
                        errCode = ((int)EmuError.ASYNC_TASK_BUSY).ToString("d");
                    }
                    else
                    {
                        errCode = ((int)EmuError.TASK_BUSY).ToString("d");
                    }
                }

                //New
                if (ExecutingCommands[parser.Key] == null)
                {
                    // The task is created here but started only at the end, when no error code was
                    // set.
                    ExecutingCommands[parser.Key] = new Task<string>(() => SlaveCommandExecute(parser));
                }

                // Completed
                else if (ExecutingCommands[parser.Key].Status == TaskStatus.RanToCompletion)
                {
                    // A key whose earlier task has run to completion reports TASK_COMPLETED
                    // instead of busy.
                    errCode = ((int)EmuError.TASK_COMPLETED).ToString("d");
                }
            }
            else
            {
                // Invalid is set only when parsing threw.
                errCode = ((int)EmuError.ASYNC_PARAMETER_INVALID).ToString("d");
            }

            // 正常終了通知送信
            if (parser.IsAsync)
            {
                // SMA commands always get an immediate acknowledgement, "SMA,1,OK" or for instance
                // "SMA,1,ERROR,91102". Their result follows later from MasterResponseResult.
                if (errCode == null)
                {
                    outBuffer.Enqueue(string.Format("{0},{1},{2}", ASYNC_HEADER, 1, ACK_OK));
                }
                else
                {
                    outBuffer.Enqueue(string.Format("{0},{1},{2},{3}", ASYNC_HEADER, 1, NAK_ERROR, errCode));
                }
            }
            else
            {
                // Plain commands get an immediate reply only on error, as "key,ERROR,code"; on
                // success their only reply is the task result.
                if (errCode != null)
                {
                    outBuffer.Enqueue(parser.Key + ",ERROR," + errCode);
                }
            }

            // 終了しなかった場合は、処理開始する。
            if (errCode == null)
            {
                // Starts the command on the thread pool; MasterResponseResult queues its result
                // once it completes.
                ExecutingCommands[parser.Key].Start();
            }
        }

        /// <summary>
        /// master応答処理
        /// </summary>
        private void MasterResponseResult()
        {
            // Keys are removed from ExecutingCommands before their replies are queued, which frees
            // each key for the next command with the same key.
            var results = new List<string>();
            // Unstarted or null slots are never collected here, so their keys stay reserved. A
            // command whose execution threw is collected too and answered with an error.
            var finishedKeys = ExecutingCommands.Where(x => x.Value?.IsCompleted == true).Select(x => x.Key).ToArray();
            if (finishedKeys.Length == 0)
            {
                return;
            }

            foreach (var k in finishedKeys)
            {
                ExecutingCommands.TryRemove(k, out var task);
                // A task that threw is answered "key,ERROR,30004", the COMMAND_PARAMETER_INVALID
                // code.
                results.Add(task.Status == TaskStatus.RanToCompletion ? task.Result : k + ",ERROR," + ((int)EmuError.COMMAND_PARAMETER_INVALID).ToString("d"));
            }
            results.ForEach(x => { outBuffer.Enqueue(x); });
        }

        /// <summary>
        /// Builds one reply line from the emulated command table. A last field of "?", or "SR" as
        /// first field on the laser sensor port, is a query answered with the stored response;
        /// anything else is a write whose data are stored. Reply layouts differ by port. SS2K, SS2K
        /// misc and CQV echo two fields, and the laser sensor echoes three without OK. Other ports
        /// echo one.
        /// </summary>
        private string SlaveCommandExecute(CommandParser parserCommand)
        {
            bool isMpeg = this.PortName == SS2K_SpecialPortName || this.PortName == SS2K_MiscDeviceName || this.PortName == CQV_SpecialPortName;
            bool isLaserSemsor = this.PortName == SS2K_LaserSensor;
            bool isReader = this.PortName == SS2K_Reader;
            // MT commands also key on the axis, so fields MT,1,X,... give key "MT,1,X" and each
            // axis of a channel has its own entry.
            var key = parserCommand.IsMT ? parserCommand.Key + DELIMITERS[0].ToString() + parserCommand.Axis : parserCommand.Key;
            var values = parserCommand.Values;
            // The last field decides query versus write.
            var lastStr = values[values.Length - 1];
            string send;
            if (("?" == lastStr) || (isLaserSemsor && values[0] == "SR"))
            {
                //0: Request
                if (this.EmurateParams.CommandDictionary.ContainsKey(key))
                {
                    var command = this.EmurateParams.CommandDictionary[key];

                    var ret = command.ActQuery(values, command);
                    var resVal = command.ResStr;
                    if (ret)
                    {
                        // Success layouts: query "GET,1,?" with stored response 5 gives "GET,OK,5"
                        // on a plain port and "GET,1,OK,5" on SS2K.
                        send = isMpeg
                            ? values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + ACK_OK + DELIMITERS[0].ToString() + resVal
                            : isLaserSemsor ?
                            values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString()+ values[2] + DELIMITERS[0].ToString() +  resVal
                            : values[0] + DELIMITERS[0].ToString() + ACK_OK + DELIMITERS[0].ToString() + resVal;
                    }
                    else
                    {
                        send = isMpeg
                            ? values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + NAK_ERROR + DELIMITERS[0].ToString() + resVal
                            : isLaserSemsor ?
                            "ER,"+values[0] + DELIMITERS[0].ToString() + "00"
                            : values[0] + DELIMITERS[0].ToString() + NAK_ERROR + DELIMITERS[0].ToString() + resVal;
                    }
                }
                else
                {
                    // A query for an unknown key still succeeds, with value "0".
                    send = isMpeg
                        ? values[0] + DELIMITERS[0].ToString() +  values[1] + DELIMITERS[0].ToString() + ACK_OK + DELIMITERS[0].ToString() + "0"
                        : isLaserSemsor ?
                        values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + values[2] + DELIMITERS[0].ToString() + "0" :
                        values[0] + DELIMITERS[0].ToString() + ACK_OK + DELIMITERS[0].ToString() + "0";
                }
            }
            else
            {
                // 1: EmuAct
                string request;
                try
                {
                    // Write data are the fields from the third on, joined by commas, so fields
                    // SET,1,5,7 give "5,7"; fewer than three fields give "0".
                    if (values.Length >= 3)
                    {
                        request = values[2];
                    }
                    else
                    {
                        request = "0";
                    }
                }
                catch
                {
                    request = "0";
                }

                for (var i = 3; i < values.Length; i++)
                {
                    request += DELIMITERS[0].ToString();
                    request += values[i];
                }

                if (this.EmurateParams.CommandDictionary.ContainsKey(key))
                {
                    var command = this.EmurateParams.CommandDictionary[key];
                    // ResStr holds the new data before ActWrite is called, and keeps them when
                    // ActWrite reports failure.
                    command.ResStr = request;

                    if (command.ActWrite(values, this.EmurateParams.CommandDictionary[key]))
                    {
                        send = isMpeg
                            ? values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + ACK_OK
                            : isLaserSemsor ?
                            values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + values[2]
                            : values[0] + DELIMITERS[0].ToString() + ACK_OK;
                    }
                    else
                    {
                        var errStr = command.ErrCode;
                        send = isMpeg
                            ? values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + NAK_ERROR + DELIMITERS[0].ToString() + errStr
                            : isLaserSemsor ?
                            "ER," + values[0] + DELIMITERS[0].ToString() + "00"
                            : values[0] + DELIMITERS[0].ToString() + NAK_ERROR + DELIMITERS[0].ToString() + errStr;
                    }
                }
                else
                {
                    // An unknown key is added to the table with its data, so a later query finds
                    // it instead of answering "0". The reader port replies with an empty line
                    // here.
                    this.EmurateParams.CommandDictionary[key] = new CmdResAct() { MatchStr = key, ResStr = request };
                    send = isMpeg
                        ? values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + ACK_OK
                        : isLaserSemsor ?
                        values[0] + DELIMITERS[0].ToString() + values[1] + DELIMITERS[0].ToString() + values[2]
                        : isReader ? "" : values[0] + DELIMITERS[0].ToString() + ACK_OK;
                }
            }

            // Quit
            if (this.EmurateParams.IsDisConnected)
            {
                // While disconnected, the task blocks here until DisConnectionClearEvent is
                // signalled, so the reply stays unsent and the key stays busy.
                this.EmurateParams.DisConnectionClearEvent.WaitOne();
            }

            return send;
        }

        private const string NAK_ERROR = "ERROR";
        private const string ACK_OK = "OK";
        /// <summary>
        /// Prefix marking an asynchronous command, which MasterReceiveBuffer acknowledges at once.
        /// </summary>
        private const string ASYNC_HEADER = "SMA";
        private const string MT_HEADER = "MT";

        #region inner class

        /// <summary>
        /// Splits one received line into fields. Construction never throws: a parse error leaves
        /// Invalid set and Values null.
        /// </summary>
        private class CommandParser
        {
            public bool IsAsync;
            public bool IsMT;
            public bool IsReader;
            public bool Invalid;
            public string[] Values;
            /// <summary>
            /// The first two fields joined by a comma, "FOO,1" for "FOO,1,?"; a one-field line
            /// gives just that field.
            /// </summary>
            public string Key => string.Join(DELIMITERS[0].ToString(), Values.Take(2));
            public string Channel => Values[1];

            public string Axis => IsMT ?  Values[2] : null;

            /// <summary>
            /// The field after the key, or after the axis for MT commands.
            /// </summary>
            public string Parameter => IsMT ? Values[3] : Values[2];

            public CommandParser(string command)
            {
                try
                {
                    // 先頭のSMA除去
                    if (IsAsync = command.StartsWith(ASYNC_HEADER, StringComparison.Ordinal))
                    {
                        // Removes "SMA" and any leading or trailing commas and quotes, so
                        // "SMA,FOO,1,?" is parsed as "FOO,1,?".
                        command = command.Substring(ASYNC_HEADER.Length).Trim(DELIMITERS);
                    }

                    // MTコマンドの判定
                    if ((IsMT = command.StartsWith(MT_HEADER, StringComparison.Ordinal)))
                    {
                        // MT_VER starts with MT but is not an axis command, while
                        // SYS_MOTORPOSPULSE is treated as one.
                        if (command.StartsWith("MT_VER", StringComparison.Ordinal)) { IsMT = false; }
                    }
                    else
                    {
                        IsMT = command.StartsWith("SYS_MOTORPOSPULSE", StringComparison.Ordinal);
                    }

                    IsReader = command.StartsWith("\u0002", StringComparison.Ordinal) && command.EndsWith("\u0003", StringComparison.Ordinal);

                    Values = command.Split(DELIMITERS);
                }
                catch
                {
                    Invalid = true;
                }
            }
        }

        /// <summary>
        /// Numeric codes, sent as decimal text in error replies.
        /// </summary>
        private enum EmuError
        {
            ASYNC_COMMAND_NOT_SUPPORTED = 10001,
            COMMAND_ID1_INVALID = 30001,
            COMMAND_ID2_INVALID = 30002,
            COMMAND_CHNO_INVALID = 30003,
            COMMAND_PARAMETER_INVALID = 30004,
            COMMAND_SEQUENCEID_INVALID = 30005,
            TASK_BUSY = 91100,
            ASYNC_PARAMETER_INVALID = 91101,
            ASYNC_TASK_BUSY = 91102,
            TASK_COMPLETED = 91103,
        }
        #endregion
    }
}
