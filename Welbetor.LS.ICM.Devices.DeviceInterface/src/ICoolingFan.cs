namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ICoolingFan: the members its callers use, implemented by DeviceCoolingFan (014).
    /// </summary>
    public interface ICoolingFan
    {
        OnOff GetPower(ETCCoolingFanChNum ch);
        void SetPower(ETCCoolingFanChNum ch, OnOff onOff);
    }
}
