using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	/// <summary>
	/// IUtility members that DeviceUtility.cs does not hold: the system board's stored unit
	/// settings, read and written under the same "SYS_" command names as the other units' utility
	/// devices use.
	/// </summary>
	public partial class DeviceUtility
	{
		/// <summary>
		/// The dichroic mirror name is not stored on this unit, as GetDmName shows; nothing is sent.
		/// </summary>
		public void SetDmName(int ch, string param)
		{
		}

		/// <summary>
		/// Only a setter is declared here for BDREV. The revision goes out as a string on the fixed
		/// channel 1.
		/// </summary>
		public void SetBoardRev(string param)
		{
			var command = CombineSetCommandStr("BDREV", 1, param);
			SetParameter(command);
		}

		/// <summary>
		/// Unit-wide settings such as INITMS always use channel 1. Per-port, per-camera and
		/// per-lens settings take the caller's ch, which is passed through without a range check.
		/// </summary>
		public void SetInitMS(int param)
		{
			var command = CombineSetCommandStr("INITMS", 1, param);
			SetParameter(command);
		}

		public int GetInitMS()
		{
			var command = CombineGetCommandStr("INITMS", 1);
			return GetParameter(command);
		}

		/// <summary>
		/// Each setter and its getter must name the same command. If one side is renamed, the read
		/// returns a different setting from the one the write stored.
		/// </summary>
		public void SetPortType(int ch, int param)
		{
			var command = CombineSetCommandStr("PORTTYPE", ch, param);
			SetParameter(command);
		}

		public int GetPortType(int ch)
		{
			var command = CombineGetCommandStr("PORTTYPE", ch);
			return GetParameter(command);
		}

		public void SetBaName(int ch, string param)
		{
			var command = CombineSetCommandStr("BANAME", ch, param);
			SetParameter(command);
		}

		/// <summary>
		/// The reader must match the setter's value type: strings go through GetParameterString,
		/// floats through GetParameterFloat, and ints through GetParameter.
		/// </summary>
		public string GetBaName(int ch)
		{
			var command = CombineGetCommandStr("BANAME", ch);
			return GetParameterString(command);
		}

		public void SetAfType(int param)
		{
			var command = CombineSetCommandStr("AFTYPE", 1, param);
			SetParameter(command);
		}

		public int GetAfType()
		{
			var command = CombineGetCommandStr("AFTYPE", 1);
			return GetParameter(command);
		}

		public void SetBfiType(int param)
		{
			var command = CombineSetCommandStr("BFITYPE", 1, param);
			SetParameter(command);
		}

		public int GetBfiType()
		{
			var command = CombineGetCommandStr("BFITYPE", 1);
			return GetParameter(command);
		}

		public void SetBfiThreshH(int param)
		{
			var command = CombineSetCommandStr("BFITHRESHH", 1, param);
			SetParameter(command);
		}

		public int GetBfiThreshH()
		{
			var command = CombineGetCommandStr("BFITHRESHH", 1);
			return GetParameter(command);
		}

		public void SetBfiThreshL(int param)
		{
			var command = CombineSetCommandStr("BFITHRESHL", 1, param);
			SetParameter(command);
		}

		public int GetBfiThreshL()
		{
			var command = CombineGetCommandStr("BFITHRESHL", 1);
			return GetParameter(command);
		}

		public void SetCameraType(int ch, int param)
		{
			var command = CombineSetCommandStr("CAMERATYPE", ch, param);
			SetParameter(command);
		}

		public int GetCameraType(int ch)
		{
			var command = CombineGetCommandStr("CAMERATYPE", ch);
			return GetParameter(command);
		}

		public void SetCameraSn(int ch, string param)
		{
			var command = CombineSetCommandStr("CAMERASN", ch, param);
			SetParameter(command);
		}

		public string GetCameraSn(int ch)
		{
			var command = CombineGetCommandStr("CAMERASN", ch);
			return GetParameterString(command);
		}

		public void SetObjLensName(int ch, string param)
		{
			var command = CombineSetCommandStr("OBJNAME", ch, param);
			SetParameter(command);
		}

		public string GetObjLensName(int ch)
		{
			var command = CombineGetCommandStr("OBJNAME", ch);
			return GetParameterString(command);
		}

		public void SetObjLensSn(int ch, string param)
		{
			var command = CombineSetCommandStr("OBJSN", ch, param);
			SetParameter(command);
		}

		public string GetObjLensSn(int ch)
		{
			var command = CombineGetCommandStr("OBJSN", ch);
			return GetParameterString(command);
		}

		public void SetObjLensMag(int ch, int param)
		{
			var command = CombineSetCommandStr("OBJMAG", ch, param);
			SetParameter(command);
		}

		public int GetObjLensMag(int ch)
		{
			var command = CombineGetCommandStr("OBJMAG", ch);
			return GetParameter(command);
		}

		public void SetObjLensHeaterType(int ch, int param)
		{
			var command = CombineSetCommandStr("OBJHEATERTYPE", ch, param);
			SetParameter(command);
		}

		public int GetObjLensHeaterType(int ch)
		{
			var command = CombineGetCommandStr("OBJHEATERTYPE", ch);
			return GetParameter(command);
		}

		public void SetObjLensCringType(int ch, int param)
		{
			var command = CombineSetCommandStr("OBJCRINGTYPE", ch, param);
			SetParameter(command);
		}

		public int GetObjLensCringType(int ch)
		{
			var command = CombineGetCommandStr("OBJCRINGTYPE", ch);
			return GetParameter(command);
		}

		/// <summary>
		/// PT100R and the PID gains are floats on both sides. Changing one side to int breaks the
		/// match with the reader.
		/// </summary>
		public void SetObjLensPT100R(int ch, float param)
		{
			var command = CombineSetCommandStr("OBJPT100R", ch, param);
			SetParameter(command);
		}

		public float GetObjLensPT100R(int ch)
		{
			var command = CombineGetCommandStr("OBJPT100R", ch);
			return GetParameterFloat(command);
		}

		public void SetObjLensPID_P(int ch, float param)
		{
			var command = CombineSetCommandStr("OBJPIDP", ch, param);
			SetParameter(command);
		}

		public float GetObjLensPID_P(int ch)
		{
			var command = CombineGetCommandStr("OBJPIDP", ch);
			return GetParameterFloat(command);
		}

		public void SetObjLensPID_I(int ch, float param)
		{
			var command = CombineSetCommandStr("OBJPIDI", ch, param);
			SetParameter(command);
		}

		public float GetObjLensPID_I(int ch)
		{
			var command = CombineGetCommandStr("OBJPIDI", ch);
			return GetParameterFloat(command);
		}

		public void SetObjLensPID_D(int ch, float param)
		{
			var command = CombineSetCommandStr("OBJPIDD", ch, param);
			SetParameter(command);
		}

		public float GetObjLensPID_D(int ch)
		{
			var command = CombineGetCommandStr("OBJPIDD", ch);
			return GetParameterFloat(command);
		}

		/// <summary>
		/// The stage incubator's type and serial number always use channel 1, while its PT100R and
		/// PID settings take a channel.
		/// </summary>
		public void SetStageIncubatorType(int param)
		{
			var command = CombineSetCommandStr("SITYPE", 1, param);
			SetParameter(command);
		}

		public int GetStageIncubatorType()
		{
			var command = CombineGetCommandStr("SITYPE", 1);
			return GetParameter(command);
		}

		public void SetStageIncubatorSn(string param)
		{
			var command = CombineSetCommandStr("SISN", 1, param);
			SetParameter(command);
		}

		public string GetStageIncubatorSn()
		{
			var command = CombineGetCommandStr("SISN", 1);
			return GetParameterString(command);
		}

		public void SetStageIncubatorPT100R(int ch, float param)
		{
			var command = CombineSetCommandStr("SIPT100R", ch, param);
			SetParameter(command);
		}

		public float GetStageIncubatorPT100R(int ch)
		{
			var command = CombineGetCommandStr("SIPT100R", ch);
			return GetParameterFloat(command);
		}

		public void SetStageIncubatorPID_P(int ch, float param)
		{
			var command = CombineSetCommandStr("SIPIDP", ch, param);
			SetParameter(command);
		}

		public float GetStageIncubatorPID_P(int ch)
		{
			var command = CombineGetCommandStr("SIPIDP", ch);
			return GetParameterFloat(command);
		}

		public void SetStageIncubatorPID_I(int ch, float param)
		{
			var command = CombineSetCommandStr("SIPIDI", ch, param);
			SetParameter(command);
		}

		public float GetStageIncubatorPID_I(int ch)
		{
			var command = CombineGetCommandStr("SIPIDI", ch);
			return GetParameterFloat(command);
		}

		public void SetStageIncubatorPID_D(int ch, float param)
		{
			var command = CombineSetCommandStr("SIPIDD", ch, param);
			SetParameter(command);
		}

		public float GetStageIncubatorPID_D(int ch)
		{
			var command = CombineGetCommandStr("SIPIDD", ch);
			return GetParameterFloat(command);
		}

		/// <summary>
		/// The flag is an int rather than a bool, and the value is sent as given.
		/// </summary>
		public void SetTCUnitExist(int param)
		{
			var command = CombineSetCommandStr("TCUNITEXIST", 1, param);
			SetParameter(command);
		}

		public int GetTCUnitExist()
		{
			var command = CombineGetCommandStr("TCUNITEXIST", 1);
			return GetParameter(command);
		}
	}
}
