/*
 * Reads and configures temperature sensors through the MiscDeviceBase command helpers, passing a
 * sensor id or a board id as the first argument. GetCurrentTemp is the only method that splits a
 * reply itself, turning it into a temperature and a status.
 */
using System.Collections.Generic;
using System.Globalization;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// ParameterIndex is not overridden here, so the base class's value applies.
    /// </summary>
    public class DeviceTemperatureSensor : MiscDeviceBase, ITemperatureContorolSensor
    {
        protected override string DeviceID
        {
            get { return "TC_"; }
        }

        //
        // Init
        //
        public DeviceTemperatureSensor(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        //
        // Get Temp
        //
        public float GetCurrentTemp(ThermoSensorID sensorId, ref ThermoSensorStatus status)
        {
            var cmd = CombineGetCommandStr("CURRTEMP", (int)sensorId);
            // The reply must have at least two entries. Entry 0 is the temperature text and entry
            // 1 is the status number. A shorter list throws ArgumentOutOfRangeException before
            // status is assigned.
            List<string> ret = GetParameterStringList(cmd);

            // Status is assigned before the temperature is parsed, so if ret[0] fails to parse,
            // the caller's status has already changed. For example, a reply of "25.5" and "0" sets
            // status to (ThermoSensorStatus)0 and returns 25.5f.
            status = (ThermoSensorStatus)(int.Parse(ret[1]));

            // float.Parse uses the invariant culture, so the device's dotted decimal text is read
            // the same on every machine.
            return float.Parse(ret[0], CultureInfo.InvariantCulture);
        }

        //
        // AlarmTemp
        //
        public void SetAlarmTemp(ThermoSensorID sensorId, float alarmTemp)
        {
            var param = new object[] { (int)sensorId, alarmTemp };
            var cmd = CombineSetCommandStr("ALMTEMP", param);
            SetParameter(cmd);
        }
        public float GetAlarmTemp(ThermoSensorID sensorId)
        {
            var cmd = CombineGetCommandStr("ALMTEMP", (int)sensorId);
            return GetParameterFloat(cmd);
        }

        //
        // Outer Temp Channel
        //
        public void SetOuterTempCh(ThermoBoardID boardId, int sensorNum)
        {
            // This setting is keyed by board id rather than sensor id. sensorNum is sent as a
            // plain int, and this class does not check its range.
            var param = new object[] { (int)boardId, sensorNum };
            var cmd = CombineSetCommandStr("OUTTEMPCH", param);
            SetParameter(cmd);
        }
        public int GetOuterTempCh(ThermoBoardID boardId)
        {
            var cmd = CombineGetCommandStr("OUTTEMPCH", (int)boardId);
            // Returns the raw int from GetParameter without converting it to any sensor enum.
            return GetParameter(cmd);
        }
    }
}
