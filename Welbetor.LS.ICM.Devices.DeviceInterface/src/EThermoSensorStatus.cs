namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Status a thermo sensor reports beside its temperature: 0 is a normal reading (OK when the
    /// reply carries no status), the others are the sensor's fault codes.
    /// </summary>
    public enum EThermoSensorStatus
    {
        OK = 0,
        BIAS_FAULT = 1,
        HHSPLIMIT_ALARM = 2,
        LLSPLIMIT_ALARM = 3,
        Not_Detected = 4
    }
}
