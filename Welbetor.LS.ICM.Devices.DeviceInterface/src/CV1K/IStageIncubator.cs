namespace Welbetor.LS.ICM.Devices.DeviceInterface.CV1K
{
    public interface IStageIncubator
    {
        int GetCo2CycleTime();
        void SetCo2CycleTime(int cycleTime);

        int GetCo2ControlOn();
        void SetCo2ControlOn(int control);

        float GetCo2Target();
        void SetCo2Target(float co2);

        float GetCo2ParameterP();
        void SetCo2ParameterP(float param);
        float GetCo2ParameterI();
        void SetCo2ParameterI(float param);
        float GetCo2ParameterD();
        void SetCo2ParameterD(float param);

        int GetMFCTarget();
        void SetMFCTarget(int value);

        int GetPumpOn();
        void SetPumpOn(int pump);

        float GetCurrentCo2();

        int GetDaData(EStageIncubatorDaCtrlChNum ch);

        string GetVersion();
    }

    /// <summary>
    /// PSV is 1 and the only channel GetDaData can name.
    /// </summary>
    public enum EStageIncubatorDaCtrlChNum
    {
        PSV = 1
    }
}
