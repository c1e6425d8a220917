using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ITemperatureContorolSensor: the members its callers use, implemented by DeviceTemperatureSensor (014).
    /// </summary>
    public interface ITemperatureContorolSensor
    {
        float GetAlarmTemp(ThermoSensorID sensorId);
        float GetCurrentTemp(ThermoSensorID sensorId, ref ThermoSensorStatus status);
        /// <summary>
        /// The outer temperature channel is set per board, while alarm temperatures are set per
        /// sensor.
        /// </summary>
        int GetOuterTempCh(ThermoBoardID boardId);
        void SetAlarmTemp(ThermoSensorID sensorId, float alarmTemp);
        void SetOuterTempCh(ThermoBoardID boardId, int sensorNum);
    }
}
