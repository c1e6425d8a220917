namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ILaserPowerMonitor: the members its callers use, implemented by DeviceCQVLaserPowerMonitor (014), DeviceICMLaserPowerMonitor (022).
    /// </summary>
    public interface ILaserPowerMonitor
    {
        float GetFIXEDNUMA(int ch);
        float GetFIXEDNUMB(int ch);
        float GetPower(int ch);
    }
}
