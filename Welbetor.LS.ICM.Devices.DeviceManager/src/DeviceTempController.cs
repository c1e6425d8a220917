/*
 * Exposes a temperature-control system as get and set calls aimed at three kinds of target: SSR
 * heaters for control settings, thermo sensors for readings and alarm limits, and thermo boards
 * for board-wide settings and memory commands. Each call picks its target by casting the matching
 * enum to int as the channel. It then builds one command with CombineGetCommandStr or
 * CombineSetCommandStr and exchanges it through the MiscDeviceBase helpers. Most replies are read
 * as a single float or integer, but CURRTEMP and BDREV replies are read as string lists and split
 * into parts here. LoadInitValue, LoadMemory and SaveMemory send only a board number and no value.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;


namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceTempController : MiscDeviceBase, ITemperatureControl
    {
        protected override string DeviceID { get { return "TC_"; } }
		public DeviceTempController(RemoteDeviceSerial remote) : base(remote) { }


		/// <summary>
		/// Sets whether automatic control is on for one heater. SetManualControl uses the separate
		/// SSRON name, and nothing here keeps the two settings in step.
		/// </summary>
		public void SetAutoControl(SSRHeaterID heaterID, OnOff onOff)
		{
			string cmd = CombineSetCommandStr("SSRCTRLON", (int)heaterID, (int)onOff);
			SetParameter(cmd);
		}
		public OnOff GetAutoControl(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRCTRLON", (int)heaterID);
			return (OnOff)GetParameter(cmd);
		}
		/// <summary>
		/// The target temperature and its maximum are written independently, and nothing here keeps
		/// the target at or below the SSRTTMAX value.
		/// </summary>
		public void SetTargetTemp(SSRHeaterID heaterID, float destTemp)
		{
			string cmd = CombineSetCommandStr("SSRTRGTTEMP", (int)heaterID, destTemp);
			SetParameter(cmd);
		}
		public float GetTargetTemp(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRTRGTTEMP", (int)heaterID);
			return GetParameterFloat(cmd);
		}
		public void SetMaxTargetTemp(SSRHeaterID heaterID, float destTemp)
		{
			string cmd = CombineSetCommandStr("SSRTTMAX", (int)heaterID, destTemp);
			SetParameter(cmd);
		}
		public float GetMaxTargetTemp(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRTTMAX", (int)heaterID);
			return GetParameterFloat(cmd);
		}
		public void SetParameterP(SSRHeaterID heaterID, float pValue)
		{
			string cmd = CombineSetCommandStr("SSRPARAMP", (int)heaterID, pValue);
			SetParameter(cmd);
		}
		public float GetParameterP(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRPARAMP", (int)heaterID);
			return GetParameterFloat(cmd);
		}
		public void SetParameterI(SSRHeaterID heaterID, float iValue)
		{
			string cmd = CombineSetCommandStr("SSRPARAMI", (int)heaterID, iValue);
			SetParameter(cmd);
		}
		public float GetParameterI(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRPARAMI", (int)heaterID);
			return GetParameterFloat(cmd);
		}
		public void SetParameterD(SSRHeaterID heaterID, float dValue)
		{
			string cmd = CombineSetCommandStr("SSRPARAMD", (int)heaterID, dValue);
			SetParameter(cmd);
		}
		public float GetParameterD(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRPARAMD", (int)heaterID);
			return GetParameterFloat(cmd);
		}
		/// <summary>
		/// Read-only per heater; there is no matching setter for SSRCTRLRATE.
		/// </summary>
		public float GetControlRate(SSRHeaterID heaterID)
		{
			string cmd = CombineGetCommandStr("SSRCTRLRATE", (int)heaterID);
			return GetParameterFloat(cmd);
		}
		/// <summary>
		/// Expects a list whose first entry is the temperature and whose second is an integer
		/// status. For example, a reply of "25.3" and "0" returns 25.3f and sets status to 0 cast
		/// to ThermoSensorStatus. The temperature is parsed with the invariant culture, so a dot is
		/// the decimal mark whatever the locale, while the status uses int.Parse with the current
		/// culture. Status is written before the temperature is parsed, so a malformed temperature
		/// throws FormatException after status has already changed. Fewer than two entries throws
		/// before either value is used.
		/// </summary>
		public float GetCurrentTemp(ThermoSensorID sensorID, ref ThermoSensorStatus status)
		{
			string cmd = CombineGetCommandStr("CURRTEMP", (int)sensorID);
			List<string> arrRcv = GetParameterStringList(cmd);
			status = (ThermoSensorStatus)(int.Parse(arrRcv[1]));
			return float.Parse(arrRcv[0], System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The alarm limit is set per sensor rather than per heater, using the ThermoSensorID value
		/// as the channel.
		/// </summary>
		public void SetAlarmTemp(ThermoSensorID sensorID, float alarmTemp)
		{
			string cmd = CombineSetCommandStr("ALMTEMP", (int)sensorID, alarmTemp);
			SetParameter(cmd);
		}
		public float GetAlarmTemp(ThermoSensorID sensorID)
		{
			string cmd = CombineGetCommandStr("ALMTEMP", (int)sensorID);
			return GetParameterFloat(cmd);
		}
		/// <summary>
		/// This is a board-level setting: the ThermoBoardID value is the channel and the
		/// OuterTempCh value is sent as an integer.
		/// </summary>
		public void SetOuterTempCh(ThermoBoardID thermoBoardID, OuterTempCh outerTempCh)
		{
			string cmd = CombineSetCommandStr("OUTTEMPCH", (int)thermoBoardID, (int)outerTempCh);
			SetParameter(cmd);
		}
		public OuterTempCh GetOuterTempCh(ThermoBoardID thermoBoardID)
		{
			string cmd = CombineGetCommandStr("OUTTEMPCH", (int)thermoBoardID);
			return (OuterTempCh)GetParameter(cmd);
		}
		/// <summary>
		/// Returns the first two reply entries as a pair, in reply order. Any further entries are
		/// dropped, and fewer than two throws ArgumentOutOfRangeException.
		/// </summary>
		public Tuple<string, string> GetBoardRev(ThermoBoardID thermoBoardID)
		{
			string cmd = CombineGetCommandStr("BDREV", (int)thermoBoardID);
			List<string> arrRcv = GetParameterStringList(cmd);
			return new Tuple<string, string>(arrRcv[0], arrRcv[1]);
		}
		public string GetVersion(ThermoBoardID thermoBoardID)
		{
            string cmd = CombineGetCommandStr("VER", (int)thermoBoardID);
            return GetParameterString(cmd);
		}
        /// <summary>
        /// Writes SSRON for one heater; the automatic setting is the separate SSRCTRLON handled by
        /// SetAutoControl.
        /// </summary>
        public void SetManualControl(SSRHeaterID heaterID, OnOff onOff)
        {
            string cmd = CombineSetCommandStr("SSRON", (int)heaterID, (int)onOff);
            SetParameter(cmd);
        }
        public OnOff GetManualControl(SSRHeaterID heaterID)
        {
            string cmd = CombineGetCommandStr("SSRON", (int)heaterID);
            return (OnOff)GetParameter(cmd);
        }
        public void SetSSRBit(SSRHeaterID heaterID, OnOff onOff)
        {
            string cmd = CombineSetCommandStr("SSRBIT", (int)heaterID, (int)onOff);
            SetParameter(cmd);
        }
        public OnOff GetSSRBit(SSRHeaterID heaterID)
        {
            string cmd = CombineGetCommandStr("SSRBIT", (int)heaterID);
            return (OnOff)GetParameter(cmd);
        }
        public void SetInternalStdResistance(ThermoBoardID thermoBoardID, float exResistance)
        {
			string cmd = CombineSetCommandStr("RPROOF", (int)thermoBoardID, exResistance);
            SetParameter(cmd);
        }
        public float GetInternalStdResistance(ThermoBoardID thermoBoardID)
        {
			string cmd = CombineGetCommandStr("INTSTDR", (int)thermoBoardID);
            return GetParameterFloat(cmd);
        }
        public void SetTempOffset(ThermoBoardID thermoBoardID, float offsetTemp)
        {
			string cmd = CombineSetCommandStr("OFFSETTEMP", (int)thermoBoardID, offsetTemp);
            SetParameter(cmd);
        }
        public float GetTempOffset(ThermoBoardID thermoBoardID)
        {
			string cmd = CombineGetCommandStr("OFFSETTEMP", (int)thermoBoardID);
            return GetParameterFloat(cmd);
        }
        /// <summary>
        /// Coefficients A and B are two separate float settings per heater, stored under SSRTTCOEFA
        /// and SSRTTCOEFB.
        /// </summary>
        public void SetCoefA(SSRHeaterID heaterID, float coefA)
        {
            string cmd = CombineSetCommandStr("SSRTTCOEFA", (int)heaterID, coefA);
            SetParameter(cmd);
        }
        public float GetCoefA(SSRHeaterID heaterID)
        {
            string cmd = CombineGetCommandStr("SSRTTCOEFA", (int)heaterID);
            return GetParameterFloat(cmd);
        }
        public void SetCoefB(SSRHeaterID heaterID, float coefB)
        {
            string cmd = CombineSetCommandStr("SSRTTCOEFB", (int)heaterID, coefB);
            SetParameter(cmd);
        }
        public float GetCoefB(SSRHeaterID heaterID)
        {
            string cmd = CombineGetCommandStr("SSRTTCOEFB", (int)heaterID);
            return GetParameterFloat(cmd);
        }
        /// <summary>
        /// Reads SSRTTONCTRL, which is a separate query from GetTargetTemp's SSRTRGTTEMP; the two
        /// reads are not tied together here.
        /// </summary>
        public float GetActualTargetTemp(SSRHeaterID heaterID)
        {
            string cmd = CombineGetCommandStr("SSRTTONCTRL", (int)heaterID);
            return GetParameterFloat(cmd);
        }
        /// <summary>
        /// CombineSetCommandStr gets only a name and the board number, so this command and the two
        /// below carry no value and act on the board chosen by thermoBoardID.
        /// </summary>
        public void LoadInitValue(ThermoBoardID thermoBoardID)
        {
            string cmd = CombineSetCommandStr("LOADINIT", (int)thermoBoardID);
            SetParameter(cmd);
        }
        public void LoadMemory(ThermoBoardID thermoBoardID)
        {
            string cmd = CombineSetCommandStr("LOADMEM", (int)thermoBoardID);
            SetParameter(cmd);
        }
        /// <summary>
        /// SaveMemory is separate from every setter here, so setting a value does not itself send
        /// SAVEMEM.
        /// </summary>
        public void SaveMemory(ThermoBoardID thermoBoardID)
        {
            string cmd = CombineSetCommandStr("SAVEMEM", (int)thermoBoardID);
            SetParameter(cmd);
        }
    }
}
