/*
 * Exchanges comma-separated text commands with a serial device through SerialCommunication and
 * matches replies to the commands that caused them. Public send methods lock syncRoot and can swap
 * in a per-call timeout. A Try* helper then appends arguments, sends the line and reads lines
 * until one fits the command; lines read meanwhile are buffered in CommandCloak for other waits.
 * Async commands are registered in CommandCloak and an SMA acceptance line is awaited, then a
 * background task stores the final reply, which WaitAsyncResultAsync polls for and
 * ReceiveAsyncResult removes. When IsTimePredictable is true, most members return early without
 * port I/O.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using FW = Welbetor.LS.ICM.FrameWorkService;
using System.IO.Ports;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// Send and receive data with a remote-device over serial communication.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In case of RS-485 communication,
    /// TxEnable and RxEnable signal are controlled by SerialPort class internaly, and
    /// sended data are also received.
    /// </para>
    /// </remarks>
    public class RemoteDeviceSerial : DeviceControlBase
    {
        #region Constants
        /// <summary>
        /// Success marker: TrySendBaseCommand accepts any result field that contains it, while
        /// TrySendAsyncCommand needs the field to equal it exactly.
        /// </summary>
        private const string OK = "OK";
        #endregion
        #region Inner Classes

        /// <summary>
        /// Carrier for one receive: ReceiveTextInternal fills Bytes from the read text and rethrows
        /// Exception if one was set.
        /// </summary>
        private class ReceiveState
        {
            private AutoResetEvent are;
            internal byte[] Bytes { get; set; }
            internal Exception Exception { get; set; }
            internal AutoResetEvent Event
            {
                get { return are; }
            }
            internal ReceiveState()
            {
                are = new AutoResetEvent(false);
            }
        }
        #endregion

        #region Constructions
        /// <summary>
        /// Chains to the status-taking constructor with a null status.
        /// </summary>
        public RemoteDeviceSerial(string portName, int baudRate) : this(null, portName, baudRate) { }

        /// <summary>
        /// Initialize this class without port.
        /// </summary>
        public RemoteDeviceSerial(DeviceControlStatus status)
            : base(status)
        {
        }

        /// <summary>
        /// ReceiveTextInternal passes every reply through this encoding and back, so characters
        /// outside ASCII come out as '?'.
        /// </summary>
        private readonly System.Text.Encoding encoding = System.Text.Encoding.ASCII;

        /// <summary>
        /// Initialize this class with port.
        /// </summary>
        public RemoteDeviceSerial(DeviceControlStatus status, string portName, int baudRate)
            : base(status)
        {
            // When IsTimePredictable is true no SerialCommunication is created, so sclient stays
            // null, IsOpened is false and ReOpen throws.
            if (IsTimePredictable) return;

            Status.CheckCanceling();

            sclient = new SerialCommunication();
            if (sclient != null)
            {
                sclient.propBaudRate = baudRate;
                sclient.OpenPort(portName);
                this.portName = portName;
            }
        }

        /// <summary>
        /// Initialize this class with port.
        /// </summary>
        public RemoteDeviceSerial(string portName)
            : base(null)
        {
            // Unlike the status overload, this one skips the IsTimePredictable and cancel checks
            // and does not set propBaudRate before opening.
            sclient = new SerialCommunication();
            if (sclient != null)
            {
                sclient.OpenPort(portName);
                this.portName = portName;
            }
        }
        #endregion

        #region Destructions
        /// <summary>
        /// Dispose calls GC.SuppressFinalize, so this runs only for instances that were never
        /// disposed.
        /// </summary>
        ~RemoteDeviceSerial()
        {
            Close();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Passed to Status.SetTimeout before each exchange; the wait loops stop once Status
        /// reports TimedOut. The field starts at -1.
        /// </summary>
        public int Timeout
        {
            get { return timeOut; }
            set { timeOut = value; }
        }

        /// <summary>
        /// シリアル通信を行うSerialCommunicationクラスを取得
        /// </summary>
        public SerialCommunication SerialClient
        {
            get
            {
                return sclient;
            }
        }

        /// <summary>
        /// Holds the last line sent without error; each exchange clears it to null first.
        /// </summary>
        public string SentData
        {
            get { return sentData; }
            protected set { sentData = value; }
        }
        /// <summary>
        /// Holds the last line read by ReceiveTextInternal, or null after ClearData until a read
        /// succeeds.
        /// </summary>
        public string ReceivedData
        {
            get { return receivedData; }
        }

        public bool IsOpened
        {
            get { return sclient != null && sclient.IsOpened; }
        }

        public bool IsLoggingTrace
        {
            get { return isLoggingTrace; }
            set { isLoggingTrace = value; }
        }

        public string PortName
        {
            get { return portName; }
        }

        /// <summary>
        /// Index of the result field in base command replies, and also how many leading comma
        /// fields of the command form its match key; e.g. with 2, command "MOV,3,5" waits for a
        /// reply starting "MOV,3" and reads its result from field 2.
        /// </summary>
        public int ResultIndex { get; set; } = 2;

        /// <summary>
        /// Index of the result field in the SMA acceptance reply read by TrySendAsyncCommand; e.g.
        /// with 2, "SMA,12,OK" gives "OK".
        /// </summary>
        public int ResultSMAIndex { get; set; } = 2;

        /// <summary>
        /// Index of the name field in base command replies; it defaults to 0, and
        /// TrySendBaseCommand compares that field with the command's first field.
        /// </summary>
        public int CommandNameIndex { get; set; }
        #endregion
        #region Operations

        /// <summary>
        /// ポートが閉じられている場合は再度開く
        /// </summary>
        public void ReOpen()
        {
            // Calls OpenPort without a name, and only while the port is closed; a device built
            // without a port has no sclient and gets an exception instead.
            if (sclient != null)
            {
                if (!IsOpened)
                    sclient.OpenPort();
            }
            else
                throw new Exception(Resources.EXEC_RemoteDevice_PortNotInitialized);
        }

        /// <summary>
        /// Close the port if open status.
        /// </summary>
        public void Close()
        {
            // Taking syncRoot makes Close wait for an exchange in progress rather than closing the
            // port under it.
            if (IsTimePredictable) return;

            lock (syncRoot)
            {
                if (sclient != null)
                    sclient.ClosePort();
            }
        }

        /// <summary>
        /// Every exchange here uses the same order of steps. It checks cancellation, clears
        /// SentData and ReceivedData, resets the timed-out flag and arms Status with Timeout. It
        /// then does the I/O and clears the timeout in finally, so an exception never leaves it
        /// armed.
        /// </summary>
        private void Send(string text)
        {
            if (IsTimePredictable) return;

            Status.CheckCanceling();

            ClearData();

            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);

                SendTextInternal(text);
            }
            finally
            {
                Status.ClearTimeout();
            }
        }

        private string Receive()
        {
            // Returns null when IsTimePredictable is true, and otherwise the next single line
            // without matching it to any command.
            if (IsTimePredictable) return null;

            Status.CheckCanceling();

            ClearData();

            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);

                return ReceiveTextInternal(false);
            }
            finally
            {
                Status.ClearTimeout();
            }
        }

        private string[] ReceiveCommand()
        {
            if (IsTimePredictable) return null;

            Status.CheckCanceling();

            ClearData();

            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);

                // Splits the raw line at commas, e.g. "MOV,3,OK" into MOV, 3 and OK.
                return this.ReceiveTextInternal(false).Split(DELIMITERS);
            }
            finally
            {
                Status.ClearTimeout();
            }
        }

        /// <summary>
        /// Field separator shared by the send paths and both result classes.
        /// </summary>
        internal static readonly char[] DELIMITERS = { ',' };

        /// <summary>
        /// Runs one base command under syncRoot and lets CommandResultHandler judge the outcome.
        /// When IsTimePredictable is true no I/O happens, result stays null and isTried is true, so
        /// the default handler does not throw.
        /// </summary>
        public virtual void SendBaseCommand(out RemoteDeviceBaseCommandResult result, string command, int? timeout = null, params object[] args)
        {
            bool isTried = IsTimePredictable;
            result = null;
            if (!isTried)
            lock (syncRoot)
            {
                // The current port timeouts are saved first so the finally block can put them back
                // after a per-call timeout.
                var prevReadTimeout = this.SerialClient.PropReadTimeout;
                var prevWriteTimeout = this.SerialClient.PropWriteTimeout;
                try
                {
                    if (timeout != null)
                    {
                        // With this flag set, an empty read ends the wait loops at once with an
                        // empty reply, instead of polling until Status times out.
                        this.SerialClient.propIngoreThrowingTimeoutException = true;
                        this.SerialClient.PropReadTimeout = timeout.Value;
                        this.SerialClient.PropWriteTimeout = timeout.Value;
                    }
                    isTried = TrySendBaseCommand(out result, command, args);
                }
                finally
                {
                    if (timeout != null)
                    {
                        this.SerialClient.propIngoreThrowingTimeoutException = false;
                        this.SerialClient.PropReadTimeout = prevReadTimeout;
                        this.SerialClient.PropWriteTimeout = prevWriteTimeout;
                    }
                }
            }
            // A false verdict throws with the raw reply appended to the message; with the default
            // handler this happens when the reply's result field lacks OK.
            if (!this.CommandResultHandler(result, isTried))
                throw new RemoteDeviceBaseCommandException(this, result, Resources.EXEC_RemoteDevice_Error_Command + result.ReceivedData);
        }

		/// <summary>
		/// 非同期 応答「SMA, <制御ID>, <応答時限>」受信→「SMA, <制御ID>, OK」受信
		/// </summary>
		public void SendBaseAsyncCommand(out RemoteDeviceBaseCommandResult result, string command, int? timeout = null, params object[] args)
        {
            result = null;
            // Returns once the device has accepted the command; the final reply is collected later
            // by the background task below.
            if (IsTimePredictable) return;

            lock (syncRoot)
            {
                var prevReadTimeout = this.SerialClient.PropReadTimeout;
                var prevWriteTimeout = this.SerialClient.PropWriteTimeout;
                try
                {
                    // for commands resist.
                    this.commandCloak.ResisterAsyncCommand(command);

                    if (timeout != null)
                    {
                        this.SerialClient.propIngoreThrowingTimeoutException = true;
                        this.SerialClient.PropReadTimeout = timeout.Value;
                        this.SerialClient.PropWriteTimeout = timeout.Value;
                    }

                    //send command and receive response.
                    if (!TrySendAsyncCommand(out result, command, args))
                    {
                        //sending failed commandid resistered will
                        this.commandCloak.ResisterAsyncResult(command, result);

                        throw new RemoteDeviceBaseCommandException(this, result, Resources.EXEC_RemoteDevice_Error_Command + result.ReceivedData);
                    }

                    //receive next response.
                    Task.Run<bool>(() =>
                    {
                        try
                        {
                            return TryReceiveOnly(command);
                        }
                        catch (Exception)
                        {
                            this.commandCloak.ResisterAsyncResult(command, new RemoteDeviceBaseCommandResult(string.Empty));
                            return false;
                        }
                    });
                }
                finally
                {
                    if (timeout != null)
                    {
                        this.SerialClient.propIngoreThrowingTimeoutException = false;
                        this.SerialClient.PropReadTimeout = prevReadTimeout;
                        this.SerialClient.PropWriteTimeout = prevWriteTimeout;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the command with its arguments, waits for the reply whose leading fields match the
        /// command's, and returns whether its result field contains OK. Any failure while checking
        /// the reply is wrapped in RemoteDeviceException.
        /// </summary>
        private bool TrySendBaseCommand(out RemoteDeviceBaseCommandResult result, string command, params object[] args)
        {
            result = null;

            if (IsTimePredictable) return true;

            Status.CheckCanceling();

            ClearData();
            // The match key is built from the command text before arguments are appended, so
            // arguments never take part in matching.
            var commandName = command.Split(DELIMITERS);

            string commandKey = string.Join(DELIMITERS[0].ToString(), commandName.Take(this.ResultIndex));
            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);


                var sendCommand = new StringBuilder(command);
                sendCommand = AppendParams(sendCommand, args);

                SendTextInternal(sendCommand.ToString());

                var receiveCommand = ReceiveCommandResult(commandKey);


                // The instance's index settings are copied into the result so CommandName and
                // Result read the intended fields.
                result = new RemoteDeviceBaseCommandResult(receiveCommand) {
                    CommandNameIndex = this.CommandNameIndex,
                    ResultIndex = this.ResultIndex
                };
            }
            finally
            {
                Status.ClearTimeout();
            }
            try
            {
                // A reply whose name field differs from the command's first field becomes an
                // exception here and is wrapped below. Index errors from a reply with too few
                // fields are wrapped the same way.
                if (result.CommandName != commandName[0])
                    throw new Exception();

                return result.Result.Contains(OK);
            }
            catch (Exception excep)
            {
                StringBuilder str = new StringBuilder();
                str.Append(Resources.EXEC_RemoteDevice_RemoteCommand);

                throw new RemoteDeviceException(this, str.ToString(), excep);
            }
        }

        /// <summary>
        /// Works like TrySendBaseCommand, but it waits for the first buffered line starting with
        /// SMA, whichever command that line belongs to. Success needs the result field to equal OK
        /// exactly.
        /// </summary>
        private bool TrySendAsyncCommand(out RemoteDeviceBaseCommandResult result, string command, params object[] args)
        {
            result = null;
            if (IsTimePredictable) return true;

            Status.CheckCanceling();

            ClearData();


            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);


                var sendCommand = new StringBuilder(command);
                sendCommand = AppendParams(sendCommand, args);

                SendTextInternal(sendCommand.ToString());

                var receiveCommand = ReceiveAsyncAccepted();


                result = new RemoteDeviceBaseCommandResult(receiveCommand)
                {
                    CommandNameIndex = this.CommandNameIndex,
                    ResultIndex = this.ResultSMAIndex
                };
            }
            finally
            {
                Status.ClearTimeout();
            }

            //非同期制御受付完了
            return result.Result == OK;
        }

        /// <summary>
        /// end to receive process.
        /// </summary>
        private bool TryReceiveOnly(string keyString)
        {
            if (IsTimePredictable) return true;

            Status.CheckCanceling();

            ClearData();


            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);

                // The wait key is the first two comma fields of the text after the first double
                // quote, up to the next one; e.g. keyString X,"RD,4,ALL" gives RD,4. Text without
                // a double quote throws here, and the calling task turns that into an empty stored
                // result.
                var commandKey = string.Join(DELIMITERS[0].ToString(), keyString.Split('\"')[1].Split(DELIMITERS[0]).Take(2));
                var receiveCommand = ReceiveCommandResult(commandKey);

                // The final reply is stored under the full command text, which is the key
                // WaitAsyncResultAsync and ReceiveAsyncResult take. Its fields are read with the
                // name at 0 and the result at 2, whatever this instance's index settings are. A
                // timed-out wait stores an empty reply.
                this.commandCloak.ResisterAsyncResult(keyString,
                    new RemoteDeviceBaseCommandResult(receiveCommand) { CommandNameIndex = 0, ResultIndex = 2 });

            }
            finally
            {
                Status.ClearTimeout();
            }
            return true;
        }

        /// <summary>
        /// コマンドを送信しレスポンスを受信する。
        /// シリアル通信テストツール向けの制御はこちらを使用してください。
        /// </summary>
        public string TrySendBaseCommandFromSerialComTool(string command)
        {
            // Unlike the other send paths, this one has no IsTimePredictable check and returns the
            // first line read, neither matched to the command nor split.
            lock (syncRoot)
            {
                Status.CheckCanceling();

                ClearData();
                try
                {
                    Status.CheckCanceling();

                    Status.ResetTimedout();

                    Status.SetTimeout(this.Timeout);

                    var sendCommand = new StringBuilder(command);
                    SendTextInternal(sendCommand.ToString());

                    return ReceiveTextInternal(true);
                }
                finally
                {
                    Status.ClearTimeout();
                }
            }

        }

        /// <summary>
        /// Uses the same timeout swap and restore as SendBaseCommand, but the reply is checked by
        /// TrySendBaseCommandFromLaserSensor.
        /// </summary>
        public void SendBaseCommandFromLaserSensor(out LaserSensorCommandResult result, string command, int? timeout = null, params object[] args)
        {
            result = null;
            if (IsTimePredictable) return;

            lock (syncRoot)
            {
                var prevReadTimeout = this.SerialClient.PropReadTimeout;
                var prevWriteTimeout = this.SerialClient.PropWriteTimeout;
                try
                {
                    if (timeout != null)
                    {
                        this.SerialClient.propIngoreThrowingTimeoutException = true;
                        this.SerialClient.PropReadTimeout = timeout.Value;
                        this.SerialClient.PropWriteTimeout = timeout.Value;
                    }
                    if (!TrySendBaseCommandFromLaserSensor(out result, command, args))
                        throw new RemoteDeviceException(this, Resources.EXEC_RemoteDevice_LaserSensorCommand, null);
                }
                finally
                {
                    if (timeout != null)
                    {
                        this.SerialClient.propIngoreThrowingTimeoutException = false;
                        this.SerialClient.PropReadTimeout = prevReadTimeout;
                        this.SerialClient.PropWriteTimeout = prevWriteTimeout;
                    }
                }
            }
        }

        private bool TrySendBaseCommandFromLaserSensor(out LaserSensorCommandResult result, string command, params object[] args)
        {
            result = null;

            if (IsTimePredictable) return true;

            Status.CheckCanceling();

            ClearData();

            try
            {
                Status.CheckCanceling();

                Status.ResetTimedout();

                Status.SetTimeout(this.Timeout);

                var sendCommand = new StringBuilder(command);
                if (args != null)
                {
                    foreach (var arg in args)
                    {
                        sendCommand.Append(',');
                        sendCommand.Append(arg.ToString());
                    }
                }

                SendTextInternal(sendCommand.ToString());

                // Takes the next single line rather than waiting for a key match, so lines
                // buffered in CommandCloak are not considered.
                var receiveCommand = ReceiveTextInternal(true);

                result = new LaserSensorCommandResult(receiveCommand);
            }
            finally
            {
                Status.ClearTimeout();
            }

            try
            {
                var command_params = command.Split(DELIMITERS);
                // An ER reply skips the name check but must still carry the command's second field
                // as its ID; e.g. command "M0,01" accepts "M0,01,..." and "ER,01,...". A command
                // with no comma throws on the ID lookup. Every exception here, including the two
                // thrown below, is wrapped once more by the catch.
                if (!result.IsError && result.CommunicationName != command_params[0])
                {
                    throw new RemoteDeviceException(this, Resources.EXEC_RemoteDevice_LaserSensorCommand_diffCM, null);
                }
                if (result.ID != command_params[1])
                {
                    throw new RemoteDeviceException(this, Resources.EXEC_RemoteDevice_LaserSensorCommand_diffID, null);
                }

                return true;
            }
            catch (Exception excep)
            {
                throw new RemoteDeviceException(this, Resources.EXEC_RemoteDevice_LaserSensorCommand, excep);
            }
        }
        #endregion

        #region ProtectedMethods
        protected override void InterruptDeviceControl()
        {
            // nothing work to do
        }

        /// <summary>
        /// Closes the port and suppresses the finalizer, which would otherwise call Close again.
        /// </summary>
        protected override void Dispose()
        {
            this.Close();
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Data entities
        private SerialCommunication sclient;
        private int timeOut = -1;
        private bool isLoggingTrace = true;
        private string portName;
        private string sentData;
        private string receivedData;
        /// <summary>
        /// Serializes the public exchanges and Close on this instance; the async receive task does
        /// not take it.
        /// </summary>
        private object syncRoot = new object();
        #endregion

        #region PrivateMethods
        private void Trace(string procName, params string[] fields)
        {
            if (!isLoggingTrace)
                return;
        }

        private void SendTextInternal(string text)
        {
            try
            {
                this.Trace(portName, "<---", text);

                // Stale input and output are discarded only when no async command is pending,
                // because the input may then hold that command's final reply, which the background
                // receive still needs.
                if (commandCloak.IsEmpty)
                {
                    this.sclient.PortObj.DiscardInBuffer();
                    this.sclient.PortObj.DiscardOutBuffer();
                }
                this.sclient.SendOnlyMessage(text);
                // SentData is set only after the send returned without error.
                sentData = text;
            }
            catch (DeviceControlException de)
            {
                // Device control exceptions pass through unchanged. Anything else goes to
                // HandleException, which closes the port and throws RemoteDeviceException with the
                // sent text in the message.
                throw de;
            }
            catch (Exception exp)
            {

                HandleException(Resources.EXEC_RemoteDevice_FailedToSend + text, exp);


            }
        }

        /// <param name="ignoreCancel">
        /// 応答結果のlog表示時にStatus.TimedOutを参照しないため、
        /// </param>
        private string ReceiveTextInternal(bool ignoreCancel)
        {
            try
            {
                ReceiveState receiveState = new ReceiveState();
                // Reads one message; after the ASCII round trip below it becomes ReceivedData.
                var result = this.sclient.ReceiveOnlyMessage();

                receiveState.Bytes = encoding.GetBytes(result);

                if (receiveState.Exception != null)
                    throw receiveState.Exception;

                receivedData = encoding.GetString(receiveState.Bytes);

            }
            catch (DeviceControlException de)
            {
                throw de;
            }
            catch (Exception exp)
            {
                HandleException(Resources.EXEC_RemoteDevice_FailedToReceiveText, exp);
            }

            Trace(portName, "--->", receivedData);

            // When ignoreCancel is true, cancellation is checked after the read, so a cancel
            // raised during the read throws only after the line is recorded and traced.
            if (ignoreCancel)
                Status.CheckCanceling();

            return receivedData;
        }

        /// <summary>
        /// Each line read is buffered in CommandCloak, and then the first buffered line starting
        /// with commandKey is removed and returned, so lines meant for other waits stay for them.
        /// E.g. waiting for MOV,3 and reading SMA,12,OK then MOV,3,OK returns the second line and
        /// keeps the first. Returns an empty string once Status times out.
        /// </summary>
        private string ReceiveCommandResult(string commandKey)
        {
            while (!Status.TimedOut)
            {
                string rawResult = ReceiveTextInternal(true);

                //通信不可で空データが返ってきた場合は終了
                if (this.SerialClient.propIngoreThrowingTimeoutException && string.IsNullOrEmpty(rawResult))
                    return rawResult;

                //判別するため受信データはリストに追加
                commandCloak.ResisterResult(rawResult);

                //受信リストから判定
                if (commandCloak.CheckResult(commandKey))
                    return commandCloak.GetResult(commandKey);

            }
            return string.Empty;
        }

        /// <summary>
        /// Same loop as ReceiveCommandResult, but any buffered line starting with SMA ends the
        /// wait, whichever command it belongs to.
        /// </summary>
        private string ReceiveAsyncAccepted()
        {
            while (!Status.TimedOut)
            {
                string rawResult = ReceiveTextInternal(true);

                //通信不可で空データが返ってきた場合は終了
                if (this.SerialClient.propIngoreThrowingTimeoutException && string.IsNullOrEmpty(rawResult))
                    return rawResult;

                //判別するため受信データはリストに追加
                commandCloak.ResisterResult(rawResult);

                //受信リストから判定
                if (commandCloak.CheckResultSMA())
                    return commandCloak.GetResultSMA();

            }
            return string.Empty;
        }

        /// <summary>
        /// Never returns normally: it closes the port, calls CheckInterrupt, then throws
        /// RemoteDeviceException wrapping the original error.
        /// </summary>
        private void HandleException(string message, Exception excep)
        {
            this.Close();

            CheckInterrupt();

            throw new RemoteDeviceException(this, message, excep);
        }

        /// <summary>
        /// Clear SentData and ReceivedData.
        /// </summary>
        private void ClearData()
        {
            sentData = null;
            receivedData = null;
        }

        /// <summary>
        /// コマンドを只管に明示的に増補したい
        /// </summary>
        private StringBuilder AppendParams(StringBuilder sb, params object[] args)
        {
            // E.g. command MOV with args 3 and "A" becomes MOV,3,A. A null args array leaves the
            // text unchanged, and a null element throws on ToString.
            if (args != null)
            {

                foreach (var arg in args)
                {
                    sb.Append(',');
                    sb.Append(arg.ToString());
                }
            }

            return sb;
        }

        #endregion

        #region AsynchronousMethods
        /// <summary>
        /// One cloak per device instance, shared by the send paths and the background receive
        /// tasks.
        /// </summary>
        private CommandCloak commandCloak = new CommandCloak();

        /// <summary>
        /// wait for SMA,** complete.
        /// </summary>
        public async Task<bool> WaitAsyncResultAsync(params string[] keys)
        {
            // Starts one polling task per key that checks every 10 ms until that command has a
            // stored result, with no time limit. A key never registered makes CheckAsyncResult
            // throw, which faults its task and is rethrown by the await. With no keys the method
            // completes at once.
            List<Task> tasks = new List<Task>();
            foreach (var key in keys)
            {
                var task = Task.Run(() =>
                {
                    while (true)
                    {
                        if (commandCloak.CheckAsyncResult(key))
                            return;

                        Thread.Sleep(10);
                    }
                });
                tasks.Add(task);
            }
            await Task.WhenAll(tasks);
            return true;
        }

        /// <summary>
        /// key指定に対応するresponseを消費して取得する。
        /// keyが存在しなければ空文字。
        /// </summary>
        public string ReceiveAsyncResult(string keyString)
        {
            try
            {
                // Removes the stored result; any failure, such as a key that was never registered,
                // yields an empty string instead of an exception.
                return commandCloak.GetAsyncResult(keyString);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Receives the result and the Try* outcome and returns whether SendBaseCommand should
        /// accept them; the default returns the outcome unchanged. When IsTimePredictable is true
        /// the result passed in is null.
        /// </summary>
        public Func<RemoteDeviceBaseCommandResult, bool, bool> CommandResultHandler { get; set; } 
            = ((result, success) => success);
        #endregion

    }

    /// <summary>
    /// Splits a reply into comma fields read by position: 0 is the communication name, with ER
    /// marking an error, 1 the ID, 2 the command name and 3 numeric data. E.g. M0,01,RD,12.5 gives
    /// Data 12.5, parsed with the invariant culture. Reading a field the reply lacks throws
    /// IndexOutOfRangeException.
    /// </summary>
    public class LaserSensorCommandResult
    {
        protected string receivedData;
        protected string[] receivedFields;

        #region Constructor
        public LaserSensorCommandResult(string receivedData)
        {
            this.receivedData = receivedData;
            this.receivedFields = receivedData.Split(RemoteDeviceSerial.DELIMITERS);
        }
        #endregion

        #region Properties
        public string ReceivedData
        {
            get { return this.receivedData; }
        }

        public string this[int index]
        {
            get { return receivedFields[index]; }
        }

        public virtual string CommunicationName
        {
            get { return receivedFields[0]; }
        }

        public bool IsError
        {
            get
            {
                return this.CommunicationName == "ER";
            }
        }
        public virtual string ID
        {
            get { return receivedFields[1]; }
        }
        public virtual string CommandName
        {
            get { return receivedFields[2]; }
        }
        public virtual double Data
        {
            get { return double.Parse(receivedFields[3], System.Globalization.CultureInfo.InvariantCulture); }
        }

        #endregion
    }

    /// <summary>
    /// Splits a base command reply into comma fields; CommandNameIndex and ResultIndex choose the
    /// name and result fields, and the error code is the field after the result. E.g. CMD,NG,105
    /// with ResultIndex 1 gives Result NG and ErrorCode 105.
    /// </summary>
    public class RemoteDeviceBaseCommandResult
    {
        protected string receivedData;
        protected string[] receivedFields;

        #region Constructor
        public RemoteDeviceBaseCommandResult(string receivedData)
        {
            this.receivedData = receivedData;
            this.receivedFields = receivedData.Split(RemoteDeviceSerial.DELIMITERS);
        }

        /// <summary>
        /// Defaults to 1, but RemoteDeviceSerial sets it on every result it creates.
        /// </summary>
        public int ResultIndex { get; set; } = 1;

        #endregion


        #region Properties
        public string ReceivedData
        {
            get { return this.receivedData; }
        }

        public int Count
        {
            get { return this.receivedFields.Length; }
        }

        public string this[int index]
        {
            get { return receivedFields[index]; }
        }

        public virtual string CommandName
        {
            get { return receivedFields[CommandNameIndex]; }
        }

        public int CommandNameIndex { get; set; }

        public virtual string Result
        {
            get { return receivedFields[ResultIndex]; }
        }

        public virtual int ErrorCode
        {
            get { return int.Parse(receivedFields[ResultIndex + 1]); }
        }

        public virtual AlarmInfo ErrorInfo
        {
            // Parses ErrorCode afresh on each access and looks it up in the alarm dictionary of
            // Provider.Current.
            get { return Provider.Current.AlarmInfoDictionary.GetAlarmInfo(ErrorCode); }
        }

        public virtual string ErrorMessage
        {
            get { return receivedFields[3]; }
        }

        public virtual int ValueCount
        {
            // Values start at field 2 whatever ResultIndex is, so e.g. CMD,OK,a,b gives 2 values
            // and Value(0) is a.
            get { return (receivedFields.Length >= 2) ? receivedFields.Length - 2 : 0; }
        }

        /// <summary>
        /// <para>
        /// ReceivedFields[0]: Command Name, [1]: OK/NG, [2...]: Values
        /// </para>
        /// <para>
        /// Value(0) is [2] in fields.
        /// </para>
        /// </summary>
        public virtual string Value(int index)
        {
            return receivedFields[index + 2];
        }
        #endregion
    }

	/// <summary>
	/// Carries the parsed reply so callers can inspect what the device answered.
	/// </summary>
	public class RemoteDeviceBaseCommandException : RemoteDeviceException
	{
		private RemoteDeviceBaseCommandResult result;

		public RemoteDeviceBaseCommandException(RemoteDeviceSerial device, RemoteDeviceBaseCommandResult result, string message)
			: base(device, message)
		{
			this.result = result;
		}

		internal RemoteDeviceBaseCommandException(RemoteDeviceSerial device, RemoteDeviceBaseCommandResult result, string message, Exception innerException)
			: base(device, message, innerException)
		{
			this.result = result;
		}

		public RemoteDeviceBaseCommandResult Result
		{
			get { return result; }
			set { result = value; }
		}
	}


    /// <summary>
    /// Holds two stores. asyncCloak maps each registered async command to its final result, which
    /// is null while pending. resultList buffers received lines until a wait claims one by prefix.
    /// resultList is guarded by _listLock, which is static and so shared by every instance;
    /// asyncCloak relies on ConcurrentDictionary.
    /// </summary>
    public class CommandCloak
    {
        private static object _listLock = new object();

        private const string ASYNC_HEADER = "SMA";

        ConcurrentDictionary<string, RemoteDeviceBaseCommandResult> asyncCloak;

        /// <summary>
        /// A set, so identical lines that arrive while still unclaimed are kept only once.
        /// </summary>
        HashSet<string> resultList;

        public CommandCloak()
        {
            asyncCloak = new ConcurrentDictionary<string, RemoteDeviceBaseCommandResult>();
            resultList = new HashSet<string>();
        }

        public bool IsEmpty
        {
            get
            {
                // True when no command is pending, even if completed results are still stored; an
                // empty dictionary also counts as empty.
                return asyncCloak.Count(e => e.Value == null) == 0;
            }
        }

        #region commandSet

        public bool ResisterAsyncCommand(string asyncCommand)
        {
            // Returns false and keeps the existing entry when the command is already registered.
            return asyncCloak.TryAdd(asyncCommand, null);
        }

        public void ResisterAsyncResult(string commandKey, RemoteDeviceBaseCommandResult result)
        {
            // Only registered commands can take a result; storing one for an unknown key throws
            // ArgumentException.
            if (asyncCloak.ContainsKey(commandKey))
                asyncCloak[commandKey] = result;
            else
                throw new ArgumentException(Resources.EXEC_RemoteDevice_NotExis_asyncCloak, commandKey);
        }

        public void ResisterResult(string resultString)
        {
            lock (_listLock)
            {
                resultList.Add(resultString);
            }
        }


        #endregion

        #region commandGet
        /// <summary>
        /// process for SMA result response.
        /// </summary>
        public bool CheckResultSMA()
        {
            lock (_listLock)
            {
                return resultList.Any(e => e.StartsWith(ASYNC_HEADER, StringComparison.Ordinal));
            }
        }
        /// <summary>
        /// process for nomarl response.
        /// </summary>
        public bool CheckResult(string commandKey)
        {
            lock (_listLock)
            {
                return resultList.Any(e => e.StartsWith(commandKey, StringComparison.Ordinal));
            }
        }

        public bool CheckAsyncResult(string commandKey)
        {
            try
            {
                // A key never registered, or already removed, throws KeyNotFoundException with the
                // key in its message.
                return asyncCloak[commandKey] != null;
            }
            catch (KeyNotFoundException knfe)
            {
                throw new KeyNotFoundException(commandKey + Resources.EXEC_RemoteDevice_ArgumentNotExists);
            }
        }

        public string GetResultSMA()
        {
            lock (_listLock)
            {
                // HashSet order is not defined, so when several SMA lines are buffered it is not
                // fixed which one is returned; the returned line is removed.
                var rawResult = resultList.FirstOrDefault(e => e.StartsWith(ASYNC_HEADER, StringComparison.Ordinal));
                resultList.Remove(rawResult);

                return rawResult;
            }
        }
        /// <summary>
        /// get response 
        /// </summary>
        public string GetResult(string commandKey)
        {
            lock (_listLock)
            {
                var rawResult = resultList.FirstOrDefault(e => e.StartsWith(commandKey, StringComparison.Ordinal));
                resultList.Remove(rawResult);

                return rawResult;
            }
        }

        public string GetAsyncResult(string commandKey)
        {
            RemoteDeviceBaseCommandResult remoteResult;
            // Removing the entry means each result can be taken only once; an unknown key throws
            // ArgumentException.
            if (!asyncCloak.TryRemove(commandKey, out remoteResult))
                throw new ArgumentException(Resources.EXEC_RemoteDevice_NotExist, commandKey);

            return remoteResult.ReceivedData;

        }
        #endregion
    }
}
