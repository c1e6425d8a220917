namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IFilterWheel: the members its callers use, implemented by DeviceFW (015), DeviceICMFW (022).
    /// </summary>
    public interface IFilterWheel
    {
        int GetCoff();
        int GetPos();
        int GetSensor();
        int GetSpeed();
        bool IsCachedFilterWheelPosition { get; }
        void SetCoff(int param);
        void SetPos(int param);
        void SetSpeed(int param);
    }
}
