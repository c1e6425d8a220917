/*
 * Opens and drives the serial line of a Camera Link camera through a SerialCommunication. The
 * constructor only copies the line settings onto the port. Nothing is opened until Open finds the
 * port name configured in the CameraParameter among the ports present. Write, Read, BytesToRead
 * and the trace flag pass straight to the port that Open opened, and Close releases it.
 */
using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Item
{
    public class CameraLinkCommunication
    {
        private SerialCommunication _port;

        private CameraParameter _param;

        public CameraLinkCommunication(CameraParameter param, int baudRate, string newLine, string parityStr, int dataBits, string stopBitsStr, int readTimeout, int writeTimeout)
        {
            _param = param;
            _port = new SerialCommunication();
            _port.propBaudRate = baudRate;
            _port.propNewLine = newLine;
            _port.propParityStr = parityStr;
            _port.propDataBits = dataBits;
            _port.propStopBitsStr = stopBitsStr;
            _port.PropReadTimeout = readTimeout;
            _port.PropWriteTimeout = writeTimeout;
        }

        public void Open()
        {
            // The list arrives as one newline-joined string, and the configured name must equal an
            // entry exactly.
            string[] ports = _port.GetPortNameListStr("\n").Split('\n');
            foreach (var p in ports)
            {
                if (_param.Grabber.CameraLink.SerialPortName == p)
                {
                    int err = _port.OpenPort(_param.Grabber.CameraLink.SerialPortName);
                    // Only 0 counts as opened. Codes -10 and -11 have their own messages, and any
                    // other code falls through to the generic error, so the first matching name
                    // ends the search either way.
                    if (err == -10)
                        throw new InvalidOperationException(Resources.EXEC_CameraLink_PORT_OPEN_SETTING_Error);
                    else if (err == -11)
                        throw new InvalidOperationException(Resources.EXEC_CameraLink_PORT_OPEN_Error);
                    else if (err == 0)
                        return;

                    throw new InvalidOperationException(Resources.EXEC_CameraLink_OtherError);
                }
            }

            // Reached only when no listed port has the configured name.
            throw new ArgumentOutOfRangeException(string.Format(Resources.EXEC_CameraLink_PortNameNotFound, _param.Grabber.CameraLink.SerialPortName));
        }

        public void Close()
        {
            _port.ClosePort();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _port.Write(buffer, offset, count);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _port.Read(buffer, offset, count);
        }

        public int BytesToRead => _port.BytesToRead;

        public bool propIsTraceable { get => _port.propIsTraceable; set => _port.propIsTraceable = value; }
    }
}
