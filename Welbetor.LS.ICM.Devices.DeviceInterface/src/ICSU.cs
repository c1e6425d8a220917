namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ICSU: the members its callers use, implemented by DeviceCSU (014), DeviceCSU (015), DeviceICMCSU (022).
    /// </summary>
    public interface ICSU
    {
        int GetCoff();
        int GetMS();
        int GetSensor();
        void Run();
        void SetCoff(int param);
        void SetMS(int param);
        void Stop();
    }
}
