using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ITemperature: the members its callers use, implemented by CQVDeviceStub (016), DeviceStub (016), DeviceTemperatureControl (015).
    /// </summary>
    public interface ITemperature
    {
        float GetCurrentTemperature(int ch);
        /// <summary>
        /// This overload returns the sensor status together with the reading through ref
        /// parameters. The float overload gives only the reading.
        /// </summary>
        void GetCurrentTemperature(int ch, ref float temp, ref EThermoSensorStatus status);
        int GetSSRControlOn(int ch);
        float GetSSRParameterD(int ch);
        float GetSSRParameterI(int ch);
        float GetSSRParameterP(int ch);
        int GetSSRRefTemperatureChannel(int ch);
        float GetSSRTargetTemperature(int ch);
        void SetAlarmTemperature(int ch, float param);
        void SetDARefTemperatureChannel(int ch, int param);
        void SetSSRControlOn(int ch, int param);
        void SetSSRParameterD(int ch, float param);
        void SetSSRParameterI(int ch, float param);
        void SetSSRParameterP(int ch, float param);
        void SetSSRTargetTemperature(int ch, float param);
        /// <summary>
        /// Start and stop take no channel, so they act on every channel together.
        /// </summary>
        void StartTemperatureControl();
        void StopTemperatureControl();
    }
}
