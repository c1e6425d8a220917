namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IRevolver: the members its callers use, implemented by DeviceLensChanger (014).
    /// </summary>
    public interface IRevolver
    {
        int GetCoff();
        int GetMove();
        /// <summary>
        /// Offsets are looked up by lens type and offset kind, and GetObjType maps a lens number to
        /// its type.
        /// </summary>
        int GetObjLensOffset(ObjType id, ObjOffset offset);
        ObjType GetObjType(int lens);
        int GetPos();
        int GetSensor();
        int GetSpeed();
        int GetTeachPos();
        void SetCoff(int param);
        void SetMove(int param);
        void SetMovePlus(int param);
        void SetPos(int param);
        void SetSpeed(int param);
        void SetTeachPos(int pos);
    }
}
