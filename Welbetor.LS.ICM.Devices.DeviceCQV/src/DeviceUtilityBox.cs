/*
 * Sends "UB_"-prefixed commands through the base class to read the utility box's temperature,
 * sensor status, cooling-fan state and version, and to save or load its memory. DeviceUtility
 * calls LoadMemory and SaveMemory here right after sending its own system-board command, so the
 * box always follows the board.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	public partial class DeviceUtilityBox : MiscDeviceBase , IUtilityBox
	{
		protected override string DeviceID => "UB_";


		public DeviceUtilityBox(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
		{
		}

		/// <summary>
		/// Both outputs are reset first, so a reply with fewer fields leaves temp at 0 and status
		/// at NORMAL.
		/// </summary>
		public void GetCurrentTemperature(ref float temp, ref EThermoSensorStatus status)
		{
			temp = 0;
			status = EThermoSensorStatus.OK;
			String strCommand = CombineGetCommandStr("CURRTEMP", 1);
			List<String> strTemps = GetParameterStringList(strCommand);

			for(int index = 0; index < strTemps.Count; index++)
			{
				switch (index)
				{
					case 0:
						// Parsed with the invariant culture so a decimal point reads the same on
						// any machine locale; a malformed field throws FormatException.
						temp = float.Parse(strTemps[index], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 1:
						// The status is cast without a range check, so a number the enum does not
						// define becomes an unnamed enum value.
						status = (EThermoSensorStatus)int.Parse(strTemps[index]);
						break;
					// Fields beyond the second are ignored.
					default:
						break;
				}
			}
		}

		public ECoolingFanErrorStatus GetFanErrorStatus(EUBCoolingFanChNum ch)
		{
			// The channel enum's numeric value goes out as the command's channel argument.
			var command = CombineGetCommandStr("CFSTATUS", (int)ch);
			var status = GetParameter(command);

			ECoolingFanErrorStatus fanState = ECoolingFanErrorStatus.CF_STATE_UNKNOWN;
			// Only 0 and 1 are mapped; any other reply becomes CF_STATE_UNKNOWN and does not
			// throw.
			switch (status)
			{
				case 0:
					fanState = ECoolingFanErrorStatus.CF_STATE_NORMAL;
					break;
				case 1:
					fanState = ECoolingFanErrorStatus.CF_STATE_ABNORMAL;
					break;
				default:
					fanState = ECoolingFanErrorStatus.CF_STATE_UNKNOWN;
					break;
			}

			return fanState;
		}

		public void SaveMemory()
		{
			var command = CombineSetCommandStr("SAVEMEM", 1);
			SetParameter(command);
		}

		public void LoadMemory()
		{
			var command = CombineSetCommandStr("LOADMEM", 1);
			SetParameter(command);
		}

		public String GetVersion()
		{
			var command = CombineGetCommandStr("VER", 1);
			return GetParameterString(command);
		}
	}
}
