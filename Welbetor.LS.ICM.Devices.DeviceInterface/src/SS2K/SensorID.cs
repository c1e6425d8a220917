namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Starts at 1, so 0 has no name in this enum.
    /// </summary>
    public enum SensorID
    {
        LaserPower = 1
    }
}
