using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	/// <summary>
	/// IUtilityBox fan and alarm members that DeviceUtilityBox.cs does not hold, under the "UB_"
	/// command names the utility box uses.
	/// </summary>
	public partial class DeviceUtilityBox
	{
		public void SetFanControlON(int onoff)
		{
			var command = CombineSetCommandStr("CFCTRLON", 1, onoff);
			SetParameter(command);
		}

		public int GetFanControlON()
		{
			var command = CombineGetCommandStr("CFCTRLON", 1);
			return GetParameter(command);
		}

		public void SetFanTargetTemp(float temperature)
		{
			var command = CombineSetCommandStr("CFTRGTTEMP", 1, temperature);
			SetParameter(command);
		}

		public float GetFanTargetTemp()
		{
			var command = CombineGetCommandStr("CFTRGTTEMP", 1);
			return GetParameterFloat(command);
		}

		public void SetAlarmTemp(float temperature)
		{
			var command = CombineSetCommandStr("ALMTEMP", 1, temperature);
			SetParameter(command);
		}

		public float GetAlarmTemp()
		{
			var command = CombineGetCommandStr("ALMTEMP", 1);
			return GetParameterFloat(command);
		}

		/// <summary>
		/// The duty cycle goes under the bare "CF" name, the stem shared with CFON, CFOFF, CFCTRLON
		/// and CFTRGTTEMP. The value is named rotation but is sent as the duty value.
		/// </summary>
		public void SetFanDutyCycle(int rotation)
		{
			var command = CombineSetCommandStr("CF", 1, rotation);
			SetParameter(command);
		}

		public int GetFanDutyCycle()
		{
			var command = CombineGetCommandStr("CF", 1);
			return GetParameter(command);
		}

		/// <summary>
		/// Power on and off carry no value. The two-argument CombineSetCommandStr form takes only
		/// the command name and channel 1.
		/// </summary>
		public void FanPowerOn()
		{
			var command = CombineSetCommandStr("CFON", 1);
			SetParameter(command);
		}

		public void FanPowerOFF()
		{
			var command = CombineSetCommandStr("CFOFF", 1);
			SetParameter(command);
		}
	}
}
