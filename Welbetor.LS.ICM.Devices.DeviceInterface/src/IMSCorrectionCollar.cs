namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IMSCorrectionCollar: the members its callers use, implemented by DeviceMSCorrectionCollar (015).
    /// </summary>
    public interface IMSCorrectionCollar
    {
        int GetCoff(int ch);
        int GetMove(int ch);
        int GetPos(int ch);
        int GetSensor(int ch);
        int GetSpeed(int ch);
        void SetCoff(int ch, int param);
        void SetMove(int ch, int param);
        void SetMovePlus(int ch, int param);
        void SetPos(int ch, int param);
        void SetSpeed(int ch, int param);
    }
}
