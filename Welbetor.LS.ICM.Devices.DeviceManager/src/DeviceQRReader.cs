using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.SS2000Setting;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Device of QR Reader
    /// </summary>
    public class DeviceQRReader : IQRReader, ISerialDevice
    {
        /// <summary>
        /// Define the string that need to send
        /// </summary>
        private const byte STX = 0x02;   // Text Start
        /// <summary>
        /// Frames are STX + ASCII command + ETX.
        /// </summary>
        private const byte ETX = 0x03;   // Text end
        private const byte CR = 0x0D;    // Carriage Return

        /// <summary>
        /// Never set to true here, so CheckDataSize always ends a frame at CR.
        /// </summary>
        private bool BinaryDataMode = false;
        private readonly char[] trimChar = { '\0', '\r' };
        private readonly char[] separatorChars = { ',' };

        /// <summary>
        /// Index of QR reader response return.
        /// </summary>
        protected int ResultIndex = 0;

        /// <summary>
        /// Set the response command and result as 'OK' and 'ERROR'
        /// </summary>
        protected string OK = "OK";
        protected string ERROR = "ERROR";

        protected int CommandIndex = 1;

        /// <summary>
        /// Set the size of data recieved.
        /// </summary>
        private const int RecvDataMax = 10240;

        /// <summary>
        /// Object of SerialCom
        /// </summary>
        private RemoteDeviceSerial remote;

        /// <summary>
        /// Parmeter of device
        /// </summary>
        public QRReaderParameters Parameters { get; private set; }

        ///<inheritdoc />
        public bool IsDummy
        {
            get { return Parameters.DummyDevice; }
        }

        /// <summary>
        /// Property that inform device state
        /// </summary>
        public bool IsOpen
        {
            get { return remote?.IsOpened ?? false; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceQRReader() : this(new QRReaderParameters(true), 1000)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">Parameter of QR reader</param>
        public DeviceQRReader(QRReaderParameters param, int? timeout = null)
        {
            Parameters = param;

            try
            {
                // Only opens the port; no command is sent, so a missing reader shows up only on
                // the first read.
                Connect(timeout: timeout);
            }
            catch
            {
                string methodName = GetType().Name + MethodInfo.GetCurrentMethod().Name;
                TraceLog traceLog = new TraceLog()
                {
                    MethodName = methodName,
                    Information = "Failed to create connection at the first time."
                };

                Provider.Current.WriteLog(traceLog);
            }
        }

        /// <Summary>
        /// Get SerialCom
        /// </Summary>
        public object GetDevice()
        {
            return remote;
        }

        /// <summary>
        /// Connect this device.
        /// </summary>
        public void Connect(string portName = null)
        {
            Connect(portName, null);
        }

        /// <summary>
        /// Connect this device.
        /// </summary>
        /// <param name="timeout">Timeout of device</param>
        public void Connect(string portName = null, int? timeout = null)
        {
            if (portName == null)
            {
                portName = IsDummy
                    ? TestSiteEmulatedSerialPort.SS2K_Reader
                    : Parameters.ComPort;
            }

            remote = new RemoteDeviceSerial(portName, Parameters.BaudRate);
            // The reader uses 8 data bits, even parity and 1 stop bit. The baud rate comes from
            // the parameters.
            remote.SerialClient.Peer = "QR";
            ((SerialPort)remote.SerialClient.PortObj).DataBits = 8;
            ((SerialPort)remote.SerialClient.PortObj).Parity = Parity.Even;
            ((SerialPort)remote.SerialClient.PortObj).StopBits = StopBits.One;

            if (timeout.HasValue)
            {
                remote.Timeout = timeout.Value;
                remote.SerialClient.PropReadTimeout = timeout.Value;
            }
        }

        /// <summary>
        /// Disconnect this device.
        /// </summary>
        public void Disconnect()
        {
            if (!IsOpen)
            {
                return;
            }

            remote.Close();
        }

        /// <summary>
        /// Read QR code
        /// </summary>
        /// <returns>Obtained buffer data</returns>
        public string ReadCode()
        {
            if (IsDummy)
            {
                // Dummy mode returns a fixed string without touching the port.
                return "4ttJ3d8Jo5PZMXFfaIo46Z==";
            }

            string receiveStr = "";
            // LON starts a read and LOFF in finally always stops it, even after a timeout. A
            // failed send of LOFF itself can still throw.
            try
            {
                // Turn trigger on
                TimingOn();
                // Recieved the data
                receiveStr = ReadString();
            }
            catch
            {
                // Occurs error
                return receiveStr;
            }
            finally
            {
                TimingOff();
            }

            return receiveStr;
        }

        /// <summary>
        /// Turn trigger On
        /// </summary>
        private void TimingOn()
        {
            // Define the send command
            string cmd = "LON";

            // Send QR code reader
            SendCommand(cmd);
        }

        /// <summary>
        /// Turn trigger Off
        /// </summary>
        private void TimingOff()
        {
            // Define the send command
            string cmd = "LOFF";

            // Send QR code reader
            SendCommand(cmd);
        }

        /// <summary>
        /// Read version information
        /// </summary>
        /// <returns>Version information</returns>
        public string GetVersion()
        {
            // Define the send command
            string cmd = "KEYENCE";

            // Last() takes the last comma field of a checked reply.
            return GetResult(cmd).Last();
        }

        /// <summary>
        /// Read error status
        /// </summary>
        /// <returns>Error status</returns>
        public string GetError()
        {
            string cmd = "ERRSTAT";

            return GetResult(cmd).Last();
        }

        /// <summary>
        /// Execute command and get result
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>Result</returns>
        protected virtual string[] GetResult(string command)
        {
            SendCommand(command);
            return ReadCommand(command);
        }

        /// <summary>
        /// Send command to QR code reader
        /// </summary>
        /// <param name="command">Send the command</param>
        protected virtual void SendCommand(string command)
        {
            byte[] sendBytes = new byte[] { STX }
                .Concat(Encoding.ASCII.GetBytes(command))
                .Concat(new byte[] { ETX })
                .ToArray();

            remote.SerialClient.Write(sendBytes, 0, sendBytes.Length);
            WriteComLog(command, ComLog.EDirection.SD);
        }

        /// <summary>
        /// Read the response.
        /// </summary>
        /// <param name="command">Sent command</param>
        /// <returns>Splitted result</returns>
        /// <exception cref="FormatException">Occur format error.</exception>
        /// <exception cref="InvalidOperationException">Occur response error.</exception>
        /// <exception cref="InvalidDataException">Occur result error.</exception>
        protected virtual string[] ReadCommand(string command)
        {
            // delimiter is ','
            string[] result = ReadString().Split(separatorChars);

            // The reply must have fields at both indexes; e.g. "OK,LON" has 2 fields, which is
            // enough for indexes 0 and 1.
            if (result.Length <= Math.Max(ResultIndex, CommandIndex))
            {
                throw new FormatException(Resources.EXEC_SS2kD2_FormatError);
            }

            // check the response [0] == command received [1]
            if (result[ResultIndex] == ERROR)
            {
                throw new InvalidOperationException(Resources.EXEC_SS2kD2_OperationError);
            }

            // The echoed command must match what was sent, so a stray reply from an earlier
            // command is rejected.
            if (result[CommandIndex] != command)
            {
                throw new InvalidDataException(Resources.EXEC_SS2kD2_ResultError);
            }

            return result;
        }

        /// <summary>
        /// Read the response string.
        /// </summary>
        /// <returns>Return the buffer data</returns>
        protected virtual string ReadString()
        {
            // 10240 bytes is the largest frame. Longer input overruns the array and throws
            // IndexOutOfRangeException, which ReadString does not catch.
            byte[] recvBytes = new byte[RecvDataMax];

            int recvSize = ReadData(recvBytes);

            // Trailing NUL and CR are trimmed; the byte count limits decoding to what was
            // received.
            string receiveStr = Encoding.ASCII
                                        .GetString(recvBytes, 0, recvSize)
                                        .TrimEnd(trimChar);
            WriteComLog(receiveStr, ComLog.EDirection.RD);

            return receiveStr;
        }

        /// <summary>
        /// Read the data
        /// </summary>
        /// <param name="recvBytes">Bytes of data</param>
        /// <returns>Size of data</returns>
        private int ReadData(byte[] recvBytes)
        {
            int nRecvSize = 0;
            bool started = false;

            byte recvByte;

            try
            {
                // detect the STX
                recvByte = (byte)remote.SerialClient.PortObj.ReadByte();
                if (recvByte == STX)
                {
                    started = true;
                }
                else
                {
                    recvBytes[nRecvSize++] = recvByte;
                }
            }
            catch (TimeoutException)
            {
                // A timeout returns 0, giving an empty string rather than an exception.
                return 0;
            }

            // Read the message data until detect the ETX
            while (true)
            {
                try
                {
                    recvByte = (byte)remote.SerialClient.PortObj.ReadByte();
                    // ETX ends the frame only if it began with STX.
                    if (started && recvByte == ETX)
                    {
                        break;
                    }
                    else if (recvByte == CR && CheckDataSize(recvBytes, nRecvSize))
                    {
                        break;
                    }
                    else
                    {
                        recvBytes[nRecvSize++] = recvByte;
                        continue;
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout partway through drops everything read so far.
                    return 0;
                }
            }

            return nRecvSize;
        }

        private void WriteComLog(string command, ComLog.EDirection direction)
        {
            // Logs only when the port is traceable; a null client counts as not traceable.
            if (remote?.SerialClient?.propIsTraceable != true)
            {
                return;
            }

            ComLog comLog = new ComLog()
            {
                Direction = direction,
                Message = command,
                Peer = remote.SerialClient.Peer
            };

            Provider.Current.WriteLog(comLog);
        }

        /// <summary>
        ///Check the binary data mode
        /// </summary>
        /// <param name="recvBytes">Receive byte data</param>
        /// <param name="recvSize">Receive byte's size</param>
        private bool CheckDataSize(byte[] recvBytes, int recvSize)
        {
            // Check the data mode
            if (!BinaryDataMode)
            {
                return true;
            }

            // In binary mode the first 4 bytes are a decimal length, e.g. "0012", then data; a CR
            // ends the frame only when the count so far is that length + 1.
            if (recvSize < 4)
            {
                return false;
            }

            // check datasize
            int datasize = 0;
            int mul = 1;
            for (int ii = 0; ii < 4; ii++)
            {
                // Reads the digits from index 3 down to 0, so index 0 is the most significant. For
                // "0012": 2 + 1·10 = 12.
                datasize += (recvBytes[3 - ii] - '0') * mul;
                mul *= 10;
            }

            return datasize + 1 == recvSize;
        }
    }
}
