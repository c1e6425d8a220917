namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// A device on its own serial link, connected and disconnected apart from the main devices.
    /// </summary>
    public interface ISerialDevice
    {
        bool IsDummy { get; }
        bool IsOpen { get; }
        /// <summary>
        /// A null port name keeps the port of the device's parameters.
        /// </summary>
        void Connect(string portName = null);
        void Disconnect();
    }
}
