/*
 * Exception tied to a remote serial device, passing the device's status to the base exception and
 * holding the device itself.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication {
    public class RemoteDeviceException : DeviceControlException {
        private RemoteDeviceSerial device;

        internal RemoteDeviceException(RemoteDeviceSerial device, string message) : this(device, message, null) {
        }

        /// <summary>
        /// The device must not be null, because its Status is read to build the base constructor's
        /// arguments.
        /// </summary>
        internal RemoteDeviceException(RemoteDeviceSerial device, string message, System.Exception innerException) : base(device.Status, message, innerException) {
            this.device = device;
        }
    }
}
