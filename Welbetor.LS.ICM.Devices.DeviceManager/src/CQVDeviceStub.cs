/*
 * Stands in for temperature-control and stage-incubator hardware without talking to any device.
 * Every setter and command method has an empty body, so nothing written is kept. Every getter
 * returns a constant: zero in all cases except GetDAMode (2), GetDARefTemperatureChannel (1),
 * GetSSRRefTemperatureChannel (13) and GetVersion ("1.00"). No member keeps state, so the order of
 * calls never changes any result.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// One instance can be handed to code that expects either ITemperature or IStageIncubator;
    /// since nothing is stored, neither view can see writes made through the other.
    /// </summary>
    public class CQVDeviceStub : ITemperature, Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.IStageIncubator
    {
        /// <summary>
        /// Fixed mode value, the same on every call.
        /// </summary>
        public int GetDAMode()
        {
            return 2;
        }
        public int GetDACycleTime()
        {
            return 0;
        }
        /// <summary>
        /// The value is discarded, so a later GetDACycleTime still returns 0 and a write-then-read
        /// check sees a different value.
        /// </summary>
        public void SetDACycleTime(int cycleTime)
        {
        }
        public int GetDAControlOn(int ch)
        {
            return 0;
        }
        public void SetDAControlOn(int ch, int control)
        {
        }
        public int GetDASubControlOn(int ch)
        {
            return 0;
        }
        public void SetDASubControlOn(int ch, int control)
        {
        }
        public float GetDATargetTemperature(int ch)
        {
            return 0;
        }
        public void SetDATargetTemperature(int ch, float temperature)
        {
        }
        /// <summary>
        /// Returns 1 for every ch, including negative or out-of-range numbers, because the argument
        /// is never examined.
        /// </summary>
        public int GetDARefTemperatureChannel(int ch)
        {
            return 1;
        }
        public void SetDARefTemperatureChannel(int ch, int refCh)
        { 
        }
        public float GetDAParameterP(int ch)
        {
            return 0;
        }
        public void SetDAParameterP(int ch, float param)
        {
        }
        public float GetDAParameterI(int ch)
        {
            return 0;
        }
        public void SetDAParameterI(int ch, float param)
        {
        }
        public float GetDAParameterD(int ch)
        {
            return 0;
        }
        public void SetDAParameterD(int ch, float param)
        {
        }
        public float GetDAMaxVolt(int ch)
        {
            return 0;
        }
        public void SetDAMaxVolt(int ch, float volt)
        {
        }
        public int GetSSRCycleTime()
        {
            return 0;
        }
        public void SetSSRCycleTime(int cycleTime)
        {
        }
        public int GetSSRControlOn(int ch)
        {
            return 0;
        }
        public void SetSSRControlOn(int ch, int onoff)
        {
        }
        public float GetSSRTargetTemperature(int ch)
        {
            return 0;
        }
        public void SetSSRTargetTemperature(int ch, float temperature)
        {
        }
        /// <summary>
        /// Returns 13 for any ch, unlike the DA counterpart's 1; the argument is ignored.
        /// </summary>
        public int GetSSRRefTemperatureChannel(int ch)
        {
            return 13;
        }
        public void SetSSRRefTemperatureChannel(int ch, int refCh)
        {
        }
        public float GetSSRParameterP(int ch)
        {
            return 0;
        }
        public void SetSSRParameterP(int ch, float param)
        {
        }
        public float GetSSRParameterI(int ch)
        {
            return 0;
        }
        public void SetSSRParameterI(int ch, float param)
        {
        }
        public float GetSSRParameterD(int ch)
        {
            return 0;
        }
        public void SetSSRParameterD(int ch, float param)
        {
        }
        public float GetSSRMaxVolt(int ch)
        {
            return 0;
        }
        public void SetSSRMaxVolt(int ch, float volt)
        {
        }
        public float GetCurrentTemperature(int ch)
        {
            return 0;
        }
        /// <summary>
        /// Both outputs are overwritten. Assigning literal 0 to the enum gives its zero value
        /// whether or not a named member has it, so callers never keep their previous temperature
        /// or status.
        /// </summary>
        public void GetCurrentTemperature(int ch, ref float temp, ref EThermoSensorStatus status)
        {
            temp = 0;
            status = 0;
        }
        public float GetAlarmTemperature(int ch)
        {
            return 0;
        }
        public void SetAlarmTemperature(int ch, float temperature)
        {
        }
        public float GetCurrentChamberTemperature()
        {
            return 0;
        }
        public float GetSettingChamberTemperature()
        {
            return 0;
        }
        public void SetChamberTemperature(float param)
        {
        }
        public void SetPT100R(int ch, float param)
        {
        }
        /// <summary>
        /// Both memory commands do nothing, so saving and then loading restores nothing and leaves
        /// every getter's constant unchanged.
        /// </summary>
        public void SaveMem()
        {
        }
        public void LoadMem()
        {
        }
        public float GetAlarmLowTemperature(int ch)
        {
            return 0;
        }
        public void SetAlarmLowTemperature(int ch, float temperature)
        {
        }
        public void LoadInitEx1()
        {
        }
        public void SetLensHeaterTemperature(float param)
        {
        }
        /// <summary>
        /// Starting and stopping control have no effect; temperature readings stay at 0 either way.
        /// </summary>
        public void StartTemperatureControl()
        {

        }
        public void StopTemperatureControl()
        {
        }
        public void SetDaPID(Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.EDaCtrlChNum heaterCh, float p, float i, float d)
        {
        }
        public void SetSsrPID(Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.ESsCtrlChNum heaterCh, float p, float i, float d, int ct)
        {
        }
        #region IStageIncubator メンバ
        /// <summary>
        /// The CO2, MFC and pump members below follow the same pattern: setters ignore their input
        /// and getters return 0.
        /// </summary>
        public int GetCo2CycleTime()
        {
            return 0;
        }
        public void SetCo2CycleTime(int cycleTime)
        {
        }
        public int GetCo2ControlOn()
        {
            return 0;
        }
        public void SetCo2ControlOn(int control)
        {
        }
        public float GetCo2Target()
        {
            return 0;
        }
        public void SetCo2Target(float co2)
        {
        }
        public float GetCo2ParameterP()
        {
            return 0;
        }
        public void SetCo2ParameterP(float param)
        {
        }
        public float GetCo2ParameterI()
        {
            return 0;
        }
        public void SetCo2ParameterI(float param)
        {
        }
        public float GetCo2ParameterD()
        {
            return 0;
        }
        public void SetCo2ParameterD(float param)
        {
        }
        public int GetMFCTarget()
        {
            return 0;
        }
        public void SetMFCTarget(int value)
        {
        }
        public int GetPumpOn()
        {
            return 0;
        }
        public void SetPumpOn(int pump)
        {
        }
        /// <summary>
        /// Always 0, even after SetCo2Target; CQVDeviceStub2 instead echoes the stored target here.
        /// </summary>
        public float GetCurrentCo2()
        {
            return 0;
        }
        #endregion
        /// <summary>
        /// Returns 0 for every enum value of ch.
        /// </summary>
        public int GetDaData(Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.EStageIncubatorDaCtrlChNum ch)
        {
            return 0;
        }
        /// <summary>
        /// Fixed version text that nothing in this class can change.
        /// </summary>
        public string GetVersion()
        {
            return "1.00";
        }
    }
}
