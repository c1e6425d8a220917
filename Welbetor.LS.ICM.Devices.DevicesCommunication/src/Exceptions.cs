/*
 * Two exception types for device control that was interrupted or timed out; each passes a
 * DeviceControlStatus and message to DeviceControlException, and internal constructors mean only
 * this assembly can create them.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class DeviceControlInterruptException : DeviceControlException
    {
        /// <summary>
        /// Without a message, the fixed default text is passed on through the two-argument
        /// constructor.
        /// </summary>
        internal DeviceControlInterruptException(DeviceControlStatus status) : this(status, "Device control is interrupted.") { }
        internal DeviceControlInterruptException(DeviceControlStatus status, string message) : base(status, message) { }
    }
    public class DeviceControlTimeoutException : DeviceControlException
    {
        internal DeviceControlTimeoutException(DeviceControlStatus status) : this(status, "Device control timed out.") { }
        internal DeviceControlTimeoutException(DeviceControlStatus status, string message) : base(status, message) { }
    }
}
