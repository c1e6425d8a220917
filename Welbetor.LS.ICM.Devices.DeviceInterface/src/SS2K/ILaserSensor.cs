namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Serial displacement sensor. It must be initialised before readings are taken, and it exposes
    /// mode and direction settings.
    /// </summary>
    public interface ILaserSensor:ISerialDevice
    {
        void InitializeSensor();
        void LaserStop(OnOff onOff);
        double GetValue();
        string ReadAmpError();
        bool CheckValue();
        bool IsAvailable { get; }
        void SetMeasurementMode(LaserSensorMeasurementMode mode);
        void SetDirection(LaserSensorDirection direction);
        /// <summary>
        /// The serial link the device talks over (the engineering tool lists it in its serial console).
        /// </summary>
        object GetDevice();
    }
 
}
