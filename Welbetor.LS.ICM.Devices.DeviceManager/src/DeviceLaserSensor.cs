using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Device of LaserSensor
    /// </summary>
    public class DeviceLaserSensor : ILaserSensor, ISerialDevice
    {
        /// <summary>
        /// Sensor CommandID
        /// </summary>
        private const string id = "00,";

        /// <summary>
        /// Sensor read command
        /// </summary>
        private const string readCommand = "SR,";

        /// <summary>
        /// Sensor write command
        /// </summary>
        private const string writeCommand = "SW,";

        /// <summary>
        /// Delimiter
        /// </summary>
        private readonly char Delimiter = ',';

        /// <summary>
        /// Lower limit of sensor
        /// </summary>
        private const double lowerLimit = -99.998;

        /// <summary>
        /// Upper limit of sensor
        /// </summary>
        private const double upperLimit = 99.999;

        /// <summary>
        /// Current value
        /// </summary>
        private double currentValue = lowerLimit;

        /// <summary>
        /// Object of SerialCom
        /// </summary>
        private RemoteDeviceSerial remote;

        /// <summary>
        /// Retry Count (for Initialize)
        /// </summary>
        private int retryCount = 0;

        /// <summary>
        /// Status of LaserSensor
        /// </summary>
        public bool IsAvailable { get; private set; }

        ///<inheritdoc />
        public bool IsDummy
        {
            // Dummy mode redirects Connect to the emulated port; every command is still sent over
            // serial.
            get { return SensorParam.DummyDevice; }
        }

        /// <summary>
        /// Property that inform device state
        /// </summary>
        public bool IsOpen
        {
            // Null before the first Connect, which counts as not open.
            get { return remote?.IsOpened ?? false; }
        }

        /// <summary>
        /// Parameter of device
        /// </summary>
        public LaserSensorParameter SensorParam { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceLaserSensor() : this(new LaserSensorParameter(true))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">LaserSensorParameter</param>
        public DeviceLaserSensor(LaserSensorParameter param, bool isAutoConnect = true)
        {
            // The parameters must be set before Connect, because the port name, baud rate and
            // dummy flag are read from them.
            SensorParam = param;

            try
            {
                if (isAutoConnect)
                {
                    Connect(null);
                }
            }
            catch
            {
                // A failed first connection is only logged. The object is still created, and
                // IsAvailable stays false until a later Connect succeeds.
                string methodName = GetType().Name + MethodInfo.GetCurrentMethod().Name;
                TraceLog traceLog = new TraceLog()
                {
                    MethodName = methodName,
                    Information = "Failed to create connection at the first time."
                };

                Provider.Current.WriteLog(traceLog);
            }
        }

        /// <summary>
        /// Initialize LaserSensor
        /// </summary>
        /// <exception cref="IOException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void InitializeSensor()
        {
            // 3 attempts; each one is bounded by the serial timeout set in Connect.
            InitializeSensor(3);
        }

        /// <summary>
        /// Initialize LaserSensor
        /// </summary>
        /// <exception cref="IOException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void InitializeSensor(int retry)
        {
            // Cleared first, so any failure below leaves the sensor marked unavailable.
            IsAvailable = false;
            try
            {
                // 00 - LaserSensor command ID
                string readCommand = "SR,00," + 50.ToString("000");

                LaserSensorCommandResult result = null;

                for (int count = 0; count < retry; count++)
                {
                    // read status
                    result = SendAndReceiveCommand(readCommand);

                    // Field 3 of the response is the status value; "0" is taken as ready. The
                    // local readCommand hides the class constant of the same name.
                    if (result != null && !result.IsError && result[3] == "0")
                    {
                        // After a successful status read the emitter is switched with OnOff.ON;
                        // this send is not checked.
                        IsAvailable = true;
                        // Emitter Off
                        LaserStop(OnOff.ON);
                        return;
                    }
                }

                // Only the last attempt's result decides the error. A device error is mapped by
                // ErrorCheck, and a null or non-zero result is treated as a timeout.
                if (result != null && result.IsError)
                {
                    ErrorCheck(result);
                }
                else
                {
                    // time out
                    throw new IOException(Resources.EXEC_SS2kD2_LaserSensorNotConnected);
                }
            }
            catch (Exception)
            {
                // Rethrown unchanged; callers get IOException or InvalidOperationException from
                // the paths above.
                throw;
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
        /// <param name="portName">Port Name</param>
        /// <exception cref="IOException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void Connect(string portName = null)
        {
            Connect(portName, 1000, 3);
        }

        /// <summary>
        /// Connect this device.
        /// </summary>
        /// <param name="portName"></param>
        /// <exception cref="IOException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void Connect(string portName = null, int? timeout = null, int retry = 3)
        {
            if (portName == null)
            {
                // A given port name always wins, even in dummy mode.
                portName = IsDummy
                    ? TestSiteEmulatedSerialPort.SS2K_LaserSensor
                    : SensorParam.ComPort;
            }

            // A new serial object is made on each Connect and the old one is not closed here; call
            // Disconnect first when reconnecting.
            remote = new RemoteDeviceSerial(portName, SensorParam.BaudRate);
            remote.SerialClient.Peer = "LaserSensor";
            ((SerialPort)remote.SerialClient.PortObj).NewLine = "\r\n";

            if (timeout.HasValue)
            {
                remote.Timeout = timeout.Value;
                // Without a timeout the RemoteDeviceSerial defaults are kept. The one-argument
                // overload always passes 1000.
                remote.SerialClient.PropReadTimeout = timeout.Value;
            }

            // Connect throws if the sensor does not answer, so a returned Connect means
            // IsAvailable is true.
            InitializeSensor(retry);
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

            remote?.Close();
        }

        /// <summary>
        /// LaserSensor AMP emit Go/Stop
        /// </summary>
        public void LaserStop(OnOff onOff)
        {
            // 00 - LaserSensor ID
            // 58 - emitter on/off

            string command = writeCommand + id +
                58.ToString("000") + Delimiter +
                ((int)onOff).ToString();

            // The write response is not checked.
            SetParameter(command);
        }

        /// <summary>
        /// Get value of LasserSensor 
        /// </summary>
        /// <returns>Value</returns>
        public double GetValue()
        {
            try
            {
                // On failure the previous reading is returned, or lowerLimit if there has been
                // none.
                currentValue = ReadRV();
            }
            catch (Exception e)
            {
                // Shows a WPF message box, so this blocks the calling thread until dismissed.
                MessageBox.Show(e.Message);
            }

            return currentValue;
        }

        /// <summary>
        /// Read error code of LaserSensor AMP
        /// </summary>
        /// <returns>Error message</returns>
        public string ReadAmpError()
        {
            // 33 - Read amp error code
            string readCommand = "SR,00," + 33.ToString("000");

            string[] result = GetParameter(readCommand);

            // Field 3 holds the decimal error code, turned into names by ParseError.
            return ParseError(result[3]);
        }

        /// <summary>
        /// Check whether laser sensor RV value is upper or lower limmit
        /// </summary>
        public bool CheckValue()
        {
            // Exact comparison works because these are the literal limit values the sensor reports
            // when out of range.
            return (currentValue == lowerLimit || currentValue == upperLimit);
        }

        /// <summary>
        /// Set meas mode
        /// 0 - 1 Point 1.5ms
        /// 1 - Ave Rev 2 - 4ms
        /// 2 - 8ms
        /// 3 - 16ms
        /// 4 - Ave Rev 32 - 32ms
        /// 5 - Ave Rev 128 - 128ms
        /// 6 - Ave Rev 512 - 512ms
        /// 7 - Ave Rev 2048 - 2.048ms
        /// </summary>
        /// <param name="mode">Meas mode</param>
        public void SetMeasurementMode(LaserSensorMeasurementMode mode)
        {
            // 130 - measurement mode
            string command = writeCommand + id
                + 130.ToString("000") + Delimiter
                + ((int)mode).ToString();
            SetParameter(command);
        }

        /// <summary>
        /// Set measurement direction
        /// 0 - Near 
        /// 1 - far
        /// </summary>
        /// <param name="direction">Meas direction</param>
        public void SetDirection(LaserSensorDirection direction)
        {
            // 131 - measurement direction
            string command = writeCommand + id
                + 131.ToString("000") + Delimiter
                + ((int)direction).ToString();
            SetParameter(command);
        }

        /// <summary>
        /// Read measurement value (Peak Hold value)
        /// </summary>
        private double ReadPV()
        {
            // 37 - read PV
            string command = readCommand + id + 37.ToString("000");
            string[] result = GetParameter(command);

            return Double.Parse(result[3], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Read measurement value (Relative value)
        /// </summary>
        private double ReadRV()
        {
            // 38 - read RV
            string command = readCommand + id + 38.ToString("000");
            string[] result = GetParameter(command);

            return Double.Parse(result[3], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Set paramter
        /// </summary>
        /// <param name="command">Command line</param>
        private void SetParameter(string command)
        {
            SendAndReceiveCommand(command);
        }

        /// <summary>
        /// Get parameter
        /// </summary>
        /// <param name="command">Command line</param>
        /// <returns>Splitted values</returns>
        private string[] GetParameter(string command)
        {
            // Split on ',' gives the echoed header fields first, then the value at index 3. Throws
            // if there is no response.
            return SendAndReceiveCommand(command).ReceivedData.Split(Delimiter);
        }

        /// <summary>
        /// Send command and get response
        /// </summary>
        /// <param name="command">Command line</param>
        private LaserSensorCommandResult SendAndReceiveCommand(string command)
        {
            // The result comes back through the out parameter and may be null, which callers
            // check.
            remote.SendBaseCommandFromLaserSensor(out LaserSensorCommandResult result, command);
            return result;
        }

        /// <summary>
        /// Parse error code
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <returns>Details of error code</returns>
        private string ParseError(string errorCode)
        {
            // The decimal error code is used directly as a bit field. The masks below are tested
            // against that value.
            int bitResult = int.Parse(errorCode);

            StringBuilder builder = new StringBuilder();

            foreach (LaserSensorAmpError error in Enum.GetValues(typeof(LaserSensorAmpError)).Cast<LaserSensorAmpError>()
                       .ToList())
            {
                // An enum value is listed only if all of its bits are set; a zero member always
                // matches.
                if (((int)error & bitResult) == (int)error)
                {
                    builder.Append(Enum.GetName(typeof(LaserSensorAmpError), error)
                                   + "\n");
                }
            }

            if (builder.Length == 0)
            {
                return Resources.ERR_SS2kD2_NoError;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Error check
        /// </summary>
        /// <exception cref="IOException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        private void ErrorCheck(LaserSensorCommandResult result)
        {
            // Command response check
            if (result[2] == "00" || result[2] == "20" || result[2] == "21" || result[2] == "22")
            {
                // There is no command
                throw new InvalidOperationException(Resources.EXEC_SS2kD2_InvalidCommand);
            }
            else if (result[2] == "66")
            {
                // laser sensor is not connected
                throw new IOException(Resources.EXEC_SS2kD2_SensorDisconnected);
            }
            else if (result[2] == "67")
            {
                // laser sensor polarity is reversed
                throw new IOException(Resources.EXEC_SS2kD2_SwitchReversed);
            }
            else if (result[2] == "29" && retryCount < 3)
            {
                // retryCount is never reset, so only three code-29 re-initialisations are allowed
                // for the life of this object.
                retryCount++;
                // laser sensor is failed.
                InitializeSensor();
            }
            else
            {
                // laser sensor is failed.
                throw new IOException(Resources.EXEC_SS2kD2_SensorFaulty);
            }


        }
    }
}
