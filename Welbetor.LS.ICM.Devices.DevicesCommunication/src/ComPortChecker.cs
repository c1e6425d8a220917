/*
 * Probes a serial device by running a caller-supplied action under short read and write timeouts,
 * then puts the port back the way it found it. CheckConnection reads SerialDevice's open state and
 * both timeouts, opens the port if it was closed, sets 500 for both timeouts and runs
 * TryCommunication. A finally block restores the timeouts and closes the port only if this call
 * opened it. When IsShowMessageBox is set, a failure shows a warning built from resource strings.
 */
using System;
using System.Windows;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class ComPortChecker
    {
        bool isShowMessageBox = true;

        public RemoteDeviceSerial SerialDevice { get; set; }

        public Action TryCommunication { get; set; }

        public bool IsShowMessageBox { get => isShowMessageBox; set => isShowMessageBox = value; }

        public ComPortChecker()
        {
        }

        /// <summary>
        /// Returns true only when TryCommunication is set and returns without throwing; any
        /// exception inside the try gives false. SerialDevice must be set, because it is read
        /// before the try.
        /// </summary>
        public bool CheckConnection()
        {
            var ret = false;

            var serial = this.SerialDevice;

            var isOpen = serial.IsOpened;

            var oldReadTimeout = serial.SerialClient.PropReadTimeout;
            var oldWriteTimeout = serial.SerialClient.PropWriteTimeout;

            try
            {
                if (!isOpen)
                {
                    serial.ReOpen();
                }

                var timeout = 500;
                serial.SerialClient.PropReadTimeout = timeout;
                serial.SerialClient.PropWriteTimeout = timeout;

                if (this.TryCommunication != null)
                {
                    this.TryCommunication();
                    ret = true;
                }
            }
            catch (Exception)
            {
                if (this.IsShowMessageBox)
                {
                    Action showMessage = () =>
                    {
                        MessageBox.Show(LocalizeResource.Properties.Resources.MSG_ComPortChecker_FailedToConnect + Environment.NewLine +
                            LocalizeResource.Properties.Resources.MSG_ComPortChecker_CheckSerialConnection,
                            LocalizeResource.Properties.Resources.MSG_ComPortChecker,
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                    };

                    // Dispatcher.Invoke runs the modal message box on the UI thread and blocks
                    // this call until the box is dismissed.
                    Application.Current.Dispatcher.Invoke(showMessage);
                }
            }
            finally
            {
                serial.SerialClient.PropReadTimeout = oldReadTimeout;
                serial.SerialClient.PropWriteTimeout = oldWriteTimeout;

                if (!isOpen)
                {
                    serial.Close();
                }
            }

            return ret;
        }
    }
}
