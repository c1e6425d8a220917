/*
 * Wraps one serial port object behind line-based and binary send and receive calls, and swaps in a
 * TestSiteEmulatedSerialPort when the port name is one of the emulator names. Settings live in
 * public fields, mostly as strings, and reach the port object only inside OpenPort, so they must
 * be set before opening. Line reads and writes go through the private ReadLine and WriteLine,
 * which turn the port's fixed 1000 ms per-call timeout into a longer total wait by retrying. When
 * tracing is on, each line sent or received is logged through FrameWorkService. Failures are
 * rethrown as exceptions with a localized prefix, and the int results are 0 apart from
 * SendOnlyMessage's empty-message code.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    using System;
    using System.IO.Ports;
    using System.Linq;

    public class SerialCommunication
    {
        public int propDataBits;
        public string propStopBitsStr;
        public string propHandshakeStr;
        public string propNewLine;
        public string propReplyMessage;
        public byte[] propReplyByteArray;
        /// <summary>
        /// When true, a read or write that still times out after its last retry is swallowed:
        /// WriteLine gives up without error and ReadLine returns an empty string.
        /// </summary>
        public bool propIngoreThrowingTimeoutException;
        /// <summary>
        /// Tag copied into every trace log entry written by the send and receive methods.
        /// </summary>
        public string Peer { get; set; }
        /// <summary>
        /// Retry counts derived from the timeout properties; each try waits READ_TIMEOUT or
        /// WRITE_TIMEOUT ms on the port.
        /// </summary>
        private int propReadTryCount;
        private int propWriteTryCount;
        private int propReadTimeOut;
        private int propWriteTimeOut;

        /// <summary>
        /// Total read wait in ms. The setter turns it into a try count by integer division by
        /// READ_TIMEOUT, so 120000 gives 120 tries of 1000 ms. Values below 1000 give 0, which
        /// still allows one try because the retry check runs after the first attempt.
        /// </summary>
        public int PropReadTimeout
        {
            get { return propReadTimeOut; }
            set {
                propReadTryCount = value / READ_TIMEOUT;
                propReadTimeOut = value; }
        }

        /// <summary>
        /// Split the same way as PropReadTimeout, but for writes: 120000 ms becomes 120 write tries
        /// of WRITE_TIMEOUT each.
        /// </summary>
        public int PropWriteTimeout
        {
            get { return propWriteTimeOut; }
            set {
                propWriteTryCount = value / WRITE_TIMEOUT;
                propWriteTimeOut = value; }
        }

        private ISerialPort _portObj;
        public ISerialPort PortObj { get => _portObj; }

        public bool IsOpened { get => _portObj != null && _portObj.IsOpen; }
        public string propPortName = "COM1";
        public int propBaudRate = 57600;
        public string propParityStr = Parity.None.ToString();
        public bool propIsTraceable = true;

        /// <summary>
        /// Codes that GetErrorMessage maps to names; of these, the methods here return only
        /// SEND_MESSAGE_ERROR.
        /// </summary>
        private const int PORT_OPEN_SETTING_ERROR = -10;
        private const int PORT_OPEN_ERROR = -11;
        private const int SEND_MESSAGE_ERROR = -20;
        private const int SEND_ERROR = -21;
        private const int RECEIVE_ERROR = -25;
        private const int PORT_CLOSE_ERROR = -30;
        /// <summary>
        /// Per-try port timeouts that OpenPort applies to the port; the property setters divide by
        /// them to get the retry counts.
        /// </summary>
        private const int READ_TIMEOUT = 1000;  // unit in msec.
        private const int WRITE_TIMEOUT = 1000; // unit in msec.

        //----------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        //----------------------------------------------------------------------
        public SerialCommunication()
        {
            // Parity, data bits, stop bits and handshake defaults are copied from a fresh port
            // object, the enum ones as strings, so OpenPort's Enum.Parse turns them back into the
            // same values unless a caller changes them.
            _portObj = new ISerialPort();

            this.propPortName = "COM1";
            this.propBaudRate = 57600;
            this.propParityStr = _portObj.Parity.ToString();
            this.propDataBits = _portObj.DataBits;
            this.propStopBitsStr = _portObj.StopBits.ToString();
            this.propHandshakeStr = _portObj.Handshake.ToString();
            this.propNewLine = "\r";
            // Goes through the property setters, giving 120 tries each for read and write.
            this.PropReadTimeout = 120000;    // function return data
            this.PropWriteTimeout = 120000;    // function set data
            this.propReplyMessage = "";
            this.propReplyByteArray = null;
        }

        /// <summary>
        /// The name stays in propPortName, so later calls to the parameterless OpenPort reuse it.
        /// </summary>
        public int OpenPort( String portName )
        {
            this.propPortName = portName;
            return ( OpenPort() );
        }

        /// <summary>
        /// Picks the port object by name, applies all settings, then opens. Setting errors and open
        /// errors are wrapped with different localized prefixes, with the original exception kept
        /// as inner exception. Returns 0 on success; failures are thrown, not returned.
        /// </summary>
        public int OpenPort()
        {
            // For emulation
            if ((this.propPortName == TestSiteEmulatedSerialPort.SpecialPortName) ||
                (this.propPortName == TestSiteEmulatedSerialPort.ICM_SpecialPortName) ||
                (this.propPortName == TestSiteEmulatedSerialPort.CQV_SpecialPortName) ||
                (this.propPortName == TestSiteEmulatedSerialPort.CSCM_SpecialPortName) ||
                (this.propPortName == TestSiteEmulatedSerialPort.SS2K_SpecialPortName) ||
                (this.propPortName == TestSiteEmulatedSerialPort.SS2K_MiscDeviceName) ||
                (this.propPortName == TestSiteEmulatedSerialPort.SS2K_LaserSensor) ||
                (this.propPortName == TestSiteEmulatedSerialPort.SS2K_Reader) ||
                (this.propPortName == TestSiteEmulatedSerialPort.SS2K_JigName))
            {
                // Recreate emmurateparams editor
                if (_portObj == null || _portObj.PortName != this.propPortName)
                {
                    // An existing emulator with the same name is kept along with its queues,
                    // command state and editor, because constructing a new one also starts another
                    // editor thread.
                    _portObj = new TestSiteEmulatedSerialPort(this.propPortName);
                }
            }
            else if (_portObj is TestSiteEmulatedSerialPort)
            {
                // A physical port name needs a real port object again.
                _portObj = new ISerialPort();
            }

            try
            {
                // A string in propParityStr, propStopBitsStr or propHandshakeStr that is not an
                // enum member name makes Enum.Parse throw here, and the throw is reported as a
                // setting error rather than an open error.
                _portObj.PortName = this.propPortName;
                _portObj.BaudRate = this.propBaudRate;
                _portObj.Parity = (Parity)Enum.Parse(typeof(Parity), this.propParityStr);
                _portObj.DataBits = this.propDataBits;
                _portObj.StopBits = (StopBits)Enum.Parse(typeof(StopBits), this.propStopBitsStr);
                _portObj.Handshake = (Handshake)Enum.Parse(typeof(Handshake), this.propHandshakeStr);
                _portObj.NewLine = this.propNewLine;    // used when println function of system.io.stream is called.
                // The port times out after 1000 ms per call whatever PropReadTimeout says; the
                // longer wait comes from the retries in ReadLine and WriteLine.
                _portObj.ReadTimeout = READ_TIMEOUT;          // when read time out, time-out exception is occured.
                _portObj.WriteTimeout = WRITE_TIMEOUT;         // when write time out, time-out exception is occured.
            }
            catch (Exception e)
            {
                throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_PortOpenSettingError + e.Message, e);
            }

            try
            {
                _portObj.Open();
            }
            catch (Exception e)
            {
                throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_PortOpenError + e.Message, e);
            }

            return 0;
        }

        /// <summary>
        /// Sends one line and returns 0. Only the empty string is rejected, with -20. When the port
        /// is not open, nothing is written and 0 is still returned.
        /// </summary>
        public int SendOnlyMessage(string sndMsg)
        {
            if (sndMsg == "")
            {
                return SEND_MESSAGE_ERROR;
            }

            if (_portObj.IsOpen)
            {
                try
                {
                    WriteLine(sndMsg);
                    if (this.propIsTraceable)
                    {
                        // Logged only after WriteLine returns, so a line whose final timeout was
                        // ignored is still logged as sent.
                        FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.ComLog() { Direction = FrameWorkService.ComLog.EDirection.SD, Message = sndMsg, Peer = this.Peer });
                    }
                }
                catch (Exception e)
                {
                    this.propReplyMessage = "";
                    // The original exception survives only as message text, not as an inner
                    // exception.
                    throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_SendError+ e.Message);
                }
            }

            return 0;
        }

        /// <summary>
        /// port.WriteLine
        /// </summary>
        /// <param name="sndMes"></param>
        /// <exception cref="TimeoutException"></exception>
        /// <exception cref="IOException"></exception>
        private void WriteLine(string sndMes)
        {
            // Retries only on TimeoutException; any other exception from the port escapes on the
            // first try. With propWriteTryCount 3, tries 1 and 2 time out and loop. Try 3 times
            // out and is rethrown, or dropped when propIngoreThrowingTimeoutException is set.
            int tryCount = 0;
            while (true)
            {
                try
                {
                    tryCount++;
                    this._portObj.WriteLine(sndMes);
                    break;
                }
                catch (TimeoutException e)
                {
                    if (tryCount < this.propWriteTryCount) { continue; }
                    if (!this.propIngoreThrowingTimeoutException) { throw e; }
                    break;
                }
            }
        }

        /// <summary>
        /// ポートからメッセージを受信するだけ
        /// 
        /// 受信したメッセージは property propReplyMessage に保管する。
        /// </summary>
        /// <returns></returns>
        public int ReciveOnlyMessage()
        {
            // Stores the line in propReplyMessage instead of returning it. propReplyMessage is ""
            // when the port is closed, after an ignored timeout, and after a failure, before the
            // wrapped exception is thrown.
            this.propReplyMessage = "";
            if (_portObj.IsOpen)
            {
                try
                {
                    this.propReplyMessage = ReadLine();
                    if (this.propIsTraceable)
                    {
                        FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.ComLog() { Direction = FrameWorkService.ComLog.EDirection.RD, Message = this.propReplyMessage, Peer = this.Peer });
                    }
                }
                catch (Exception e)
                {
                    this.propReplyMessage = "";
                    throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_ReceiveError + e.Message);
                }
            }

            return 0;
        }

        /// <summary>
        /// ポートからメッセージを受信するだけ
        /// </summary>
        /// <returns></returns>
        public string ReceiveOnlyMessage()
        {
            // Reads and logs like ReciveOnlyMessage, but returns the line and leaves
            // propReplyMessage untouched; "" when the port is closed.
            string replyMessage = "";

            if (_portObj.IsOpen)
            {
                try
                {
                    replyMessage = ReadLine();
                    if (this.propIsTraceable)
                    {
                        FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.ComLog() { Direction = FrameWorkService.ComLog.EDirection.RD, Message = replyMessage, Peer = this.Peer });
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_ReceiveError + e.Message);
                }
            }

            return replyMessage;
        }

        /// <summary>
        /// port.ReadLine
        /// </summary>
        /// <returns></returns>
        /// <exception cref="TimeoutException"></exception>
        /// <exception cref="IOException"></exception>
        private string ReadLine()
        {
            // Each try is one port ReadLine bounded by its 1000 ms ReadTimeout, so with the
            // default 120 tries a missing line takes about 120 s before the TimeoutException is
            // passed on.
            int tryCount = 0;
            while (true)
            {
                try
                {
                    tryCount++;
                    return this._portObj.ReadLine();
                }
                catch (TimeoutException e)
                {
                    if (tryCount < this.propReadTryCount) { continue; }
                    if (!this.propIngoreThrowingTimeoutException) { throw e; }
                    break;
                }
            }
            // Reached only when the final timeout is ignored.
            return string.Empty;
        }

        /// <summary>
        /// ポートにデータのバイナリ送信を実行する。
        /// </summary>
        /// <param name="buffer">The buffer to write data from.</param>
        /// <param name="offset">送信データのバイトオフセット</param>
        /// <param name="count">送信するバイト数。</param>
        /// <exception cref="ArgumentNullException"><paramref name="buffer"/> は null です。</exception>
        /// <exception cref="InvalidOperationException">ポートが開かれていません。</exception>
        /// <exception cref="ArgumentOutOfRangeException">オフセットが 0 未満、または buffer.Length より大きくなっています。</exception>
        /// <exception cref="ArgumentOutOfRangeException">count が 0 未満になっています。</exception>
        /// <exception cref="ArgumentException">オフセットとカウントは buffer によって記述された領域の外を参照しています。</exception>
        /// <exception cref="TimeoutException">操作がタイムアウトしました。 </exception>
        public void Write(byte[] buffer, int offset, int count)
        {
            // Both port buffers are emptied first, so input left over from earlier traffic is gone
            // before this write's reply arrives. These calls sit outside the try, so their
            // exceptions are not wrapped.
            _portObj.DiscardInBuffer();
            _portObj.DiscardOutBuffer();

            try
            {
                this._portObj.Write(buffer, offset, count);
            }
            catch (Exception e)
            {
                throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_WriteError + e.Message);
            }
        }

        /// <summary>
        /// ポートにデータのバイナリ受信を実行する。
        /// </summary>
        /// <param name="buffer">The buffer to read data from.</param>
        /// <param name="offset">受信データのバイトオフセット.</param>
        /// <param name="count">受信バイト数。</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="buffer"/> は null です。</exception>
        /// <exception cref="InvalidOperationException">ポートが開かれていません。</exception>
        /// <exception cref="ArgumentOutOfRangeException">オフセットが 0 未満、または buffer.Length より大きくなっています。</exception>
        /// <exception cref="ArgumentOutOfRangeException">count が 0 未満になっています。</exception>
        /// <exception cref="ArgumentException">オフセットとカウントは、buffer で指定された領域の外を参照しています。</exception>
        /// <exception cref="TimeoutException">操作がタイムアウトした。</exception>
        public int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                // Returns whatever the port object's Read returns; on failure only the message
                // text of the original exception is kept.
                return _portObj.Read(buffer, offset, count);
            }
            catch (Exception e)
            {
                throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_ReadError + e.Message);
            }
        }

        public int BytesToRead
        {
            get
            {
                return this._portObj.BytesToRead;
            }
        }

        /// <summary>
        /// Closes the port object but keeps the reference, so a later OpenPort with the same
        /// emulator name reuses the same emulator.
        /// </summary>
        public int ClosePort()
        {
            try
            {
                this._portObj.Close();
            }
            catch (Exception e)
            {
                throw new Exception(LocalizeResource.Properties.Resources.EXEC_SerialCommunication_PortCloseError + e.Message);
            }

            return 0;
        }

        /// <summary>
        /// Lists OS port names from SerialPort.GetPortNames, so emulator names never appear. Every
        /// name is followed by the delimiter, so COM1 and COM3 with ";" give "COM1;COM3;", and no
        /// ports give "".
        /// </summary>
        public string GetPortNameListStr(string delimiterStr)
        {
            string[] items;
            String strTmp = "";

            items = SerialPort.GetPortNames();

            foreach (String s in items)
            {
                strTmp += s + delimiterStr;
            }

            return strTmp;
        }

        /// <summary>
        /// Same trailing-delimiter format over the enum member names, which are the strings
        /// OpenPort's Enum.Parse accepts; ";" gives "None;Odd;Even;Mark;Space;".
        /// </summary>
        public string GetParityListStr(string delimiterStr)
        {
            string[] items = Enum.GetNames(typeof(Parity));
            String strTmp = "";

            foreach (String s in items)
            {
                strTmp += s + delimiterStr;
            }

            return strTmp;
        }

        public string GetStopBitsListStr(string delimiterStr)
        {
            string[] items = Enum.GetNames(typeof(StopBits));
            String strTmp = "";

            foreach (String s in items)
            {
                strTmp += s + delimiterStr;
            }

            return strTmp;
        }

        public string GetHandshakeListStr(string delimiterStr)
        {
            string[] items = Enum.GetNames(typeof(Handshake));
            String strTmp = "";

            foreach (String s in items)
            {
                strTmp += s + delimiterStr;
            }

            return strTmp;
        }

        /// <summary>
        /// Maps the class's negative codes to their constant names; 0 and any unknown code give
        /// "UNDEFINED_ERROR".
        /// </summary>
        public string GetErrorMessage(int ercd)
        {
            string msg;

            switch (ercd)
            {
                case PORT_OPEN_SETTING_ERROR:
                    msg = "PORT_OPEN_SETTING_ERROR";
                    break;
                case PORT_OPEN_ERROR:
                    msg = "PORT_OPEN_ERROR";
                    break;
                case SEND_MESSAGE_ERROR:
                    msg = "SEND_MESSAGE_ERROR";
                    break;
                case SEND_ERROR:
                    msg = "SEND_ERROR";
                    break;
                case RECEIVE_ERROR:
                    msg = "RECEIVE_ERROR";
                    break;
                case PORT_CLOSE_ERROR:
                    msg = "PORT_CLOSE_ERROR";
                    break;
                default:
                    msg = "UNDEFINED_ERROR";
                    break;
            }

            return msg;
        }
    }
}
