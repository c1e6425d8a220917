namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IBeam: the members its callers use, implemented by DeviceBeamCombiner (014), DeviceBeamCombiner (015), DeviceICMBeamCombiner (022).
    /// </summary>
    public interface IBeam
    {
        bool CanSetPowerOFF();
        /// <summary>
        /// Results come back through two ref bools, so callers must pass assigned variables and
        /// read both after the call.
        /// </summary>
        void Check(int ch, ref bool isAlarm, ref bool isStable);
        int GetCoff(int ch);
        int GetMove(int ch);
        int GetPos(int ch);
        int GetPower(int ch);
        int GetSensor(int ch);
        void SetCoff(int ch, int param);
        void SetIntensity(int ch, float param);
        void SetLaserEnhancement(int param);
        void SetMove(int ch, int param);
        void SetMovePlus(int ch, int param);
        /// <summary>
        /// The position is written as a float but read back by GetPos as an int.
        /// </summary>
        void SetPos(int ch, float param);
        void SetPower(int ch, int param);
        void SetSH(int ch, int param);
    }
}
