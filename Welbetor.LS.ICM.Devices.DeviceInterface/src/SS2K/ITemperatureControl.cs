using System;

namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ITemperatureControl
    {
        void SetAutoControl(SSRHeaterID heaterID, OnOff onOff);
        OnOff GetAutoControl(SSRHeaterID heaterID);
        void SetTargetTemp(SSRHeaterID heaterID, float destTemp);
        float GetTargetTemp(SSRHeaterID heaterID);
        void SetMaxTargetTemp(SSRHeaterID heaterID, float destTemp);
        float GetMaxTargetTemp(SSRHeaterID heaterID);
        void SetParameterP(SSRHeaterID heaterID, float pValue);
        float GetParameterP(SSRHeaterID heaterID);
        void SetParameterI(SSRHeaterID heaterID, float iValue);
        float GetParameterI(SSRHeaterID heaterID);
        void SetParameterD(SSRHeaterID heaterID, float dValue);
        float GetParameterD(SSRHeaterID heaterID);
        float GetControlRate(SSRHeaterID heaterID);
        /// <summary>
        /// Returns the temperature and writes the sensor status into the ref argument, so a single
        /// call yields both.
        /// </summary>
        float GetCurrentTemp(ThermoSensorID sensorID, ref ThermoSensorStatus status);
        void SetAlarmTemp(ThermoSensorID sensorID, float alarmTemp);
        float GetAlarmTemp(ThermoSensorID sensorID);
        void SetOuterTempCh(ThermoBoardID thermoBoardID, OuterTempCh outerTempCh);
        OuterTempCh GetOuterTempCh(ThermoBoardID thermoBoardID);
        /// <summary>
        /// Returns two revision strings as one tuple.
        /// </summary>
        Tuple<string, string> GetBoardRev(ThermoBoardID thermoBoardID);
        string GetVersion(ThermoBoardID thermoBoardID);
        void SetManualControl(SSRHeaterID heaterID, OnOff onOff);
        OnOff GetManualControl(SSRHeaterID heaterID);
        void SetSSRBit(SSRHeaterID heaterID, OnOff onOff);
        OnOff GetSSRBit(SSRHeaterID heaterID);
        void SetInternalStdResistance(ThermoBoardID thermoBoardID, float exResistance);
        float GetInternalStdResistance(ThermoBoardID thermoBoardID);
        void SetTempOffset(ThermoBoardID thermoBoardID, float offsetTemp);
        float GetTempOffset(ThermoBoardID thermoBoardID);
        void SetCoefA(SSRHeaterID heaterID, float coefA);
        float GetCoefA(SSRHeaterID heaterID);
        void SetCoefB(SSRHeaterID heaterID, float coefB);
        float GetCoefB(SSRHeaterID heaterID);
        /// <summary>
        /// Reads the target the heater actually uses, which is separate from the value set through
        /// SetTargetTemp.
        /// </summary>
        float GetActualTargetTemp(SSRHeaterID heaterID);
        /// <summary>
        /// These per-board memory calls load the initial values, load the stored values, or save
        /// them.
        /// </summary>
        void LoadInitValue(ThermoBoardID thermoBoardID);
        void LoadMemory(ThermoBoardID thermoBoardID);
        void SaveMemory(ThermoBoardID thermoBoardID);
    }
}
