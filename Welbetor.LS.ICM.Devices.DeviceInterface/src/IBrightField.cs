namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IBrightField: the members its callers use, implemented by DeviceBrightField (014), DeviceBrightField (015), DeviceICMBrightField (022).
    /// </summary>
    public interface IBrightField
    {
        int GetCoff();
        int GetMove();
        int GetPower();
        int GetSensor();
        void SetCoff(int param);
        void SetIntensity(int param);
        void SetMove(int param);
        void SetMovePlus(int param);
        void SetPos(int param);
        void SetPower(int param);
    }
}
