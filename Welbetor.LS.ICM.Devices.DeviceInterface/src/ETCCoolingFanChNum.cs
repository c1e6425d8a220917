namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Cooling fan channels of the temperature controller, from 1.
    /// </summary>
    public enum ETCCoolingFanChNum
    {
        Ch1 = 1
    }
}
