using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IGasMixerExt: the members its callers use, implemented by DeviceGasMixer (014).
    /// </summary>
    public interface IGasMixerExt : ISerialDevice
    {
        /// <summary>
        /// The port name is optional and is null when omitted.
        /// </summary>
        void Connect(string portName = null);
        void Disconnect();
        string GetAlarmID();
        int GetBoardRev();
        /// <summary>
        /// Takes a filter argument and returns a list of readings rather than a single value.
        /// </summary>
        List<float> GetCO2Conc(int filter);
        OnOff GetCO2Pump();
        object GetDevice();
        float GetFlow(int ch);
        int GetInt();
        float GetIntercept();
        string GetLastErrorID();
        float GetParameterD();
        float GetParameterI();
        float GetParameterP();
        string GetProductID();
        OnOff GetSafeMode();
        string GetSerialNumber();
        float GetSlope();
        string GetVersion();
        bool IsOpen { get; }
        void LoadMemory();
        void Reset(int mode);
        void SaveMemory();
        /// <summary>
        /// Sets the concentration and the flow rate in one call, whereas SetTargetConcentration and
        /// SetTargetFlowRate each set one alone.
        /// </summary>
        void SetCO2Conc(float concentration, float flowRate);
        void SetCO2Pump(OnOff onOff);
        void SetConcentrationAutoCtrlState(OnOff onOff);
        void SetFlow(int ch, float flowRate);
        void SetInt(int integer);
        void SetIntercept(float intercept);
        void SetParameterD(float differential);
        void SetParameterI(float integral);
        void SetParameterP(float proportional);
        void SetSafeMode(OnOff onOff);
        void SetSlope(float slope);
        void SetTargetConcentration(float concentration);
        void SetTargetFlowRate(float flowRate);
    }
}
