namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ICoverDoor: the members its callers use, implemented by DeviceCoverDoor (014), DeviceICMCoverDoor (022).
    /// </summary>
    public interface ICoverDoor
    {
        int GetCoff(int ch);
        int GetMove(int ch);
        int GetPos(int ch);
        int GetSensor(int ch);
        int GetSpeed(int ch);
        int GetTeachingPos(int ch);
        void SetCoff(int ch, int coff);
        void SetMove(int ch, int move);
        void SetMovePlus(int ch, int movePlus);
        void SetPos(int ch, int pos);
        void SetSpeed(int ch, int speed);
    }
}
