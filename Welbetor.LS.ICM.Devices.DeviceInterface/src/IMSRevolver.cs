namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IMSRevolver: the members its callers use, implemented by DeviceICMLensChanger (022), DeviceLensChanger (014), DeviceMSRevolver (015).
    /// </summary>
    public interface IMSRevolver
    {
        int GetCoff();
        int GetMove();
        int GetPos();
        int GetSensor();
        int GetSpeed();
        void SetCoff(int param);
        void SetMove(int param);
        void SetMovePlus(int param);
        void SetPos(int param);
        void SetSpeed(int param);
    }
}
