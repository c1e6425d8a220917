/*
 * Reads and writes system-level settings and status of a serial-connected device. Almost every
 * method builds a command string with CombineGetCommandStr or CombineSetCommandStr from a keyword,
 * a channel or index, and optional values, sends it through the base class's SetParameter or
 * GetParameter family, and casts the reply to the type the caller expects. Laser settings and part
 * of the interlock check are delegated to BeamUtility, and memory load and save are repeated on
 * UtilityBox. Both properties must therefore be assigned before those methods run. Several stage
 * incubator members return fixed values or ignore their argument.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	/// <summary>
	/// Utilityデバイスクラスの実装
	/// </summary>
	public partial class DeviceUtility : MiscDeviceBase, IUtility, ISystemUtilitys
	{
		/// <summary>
		/// Receives the per-channel laser calls and the laser half of GetInterlock, so it must be
		/// set before any of them is used.
		/// </summary>
		public DeviceBeamCombiner BeamUtility { get; set; }
		/// <summary>
		/// Used only by LoadMemory and SaveMemory, after the device's own command has been sent.
		/// </summary>
		public DeviceUtilityBox UtilityBox { get; set; }
		/// <summary>
		/// Starts at 300 * 1000 = 300000 and is read only by ExecSelfTest, so changing it affects
		/// the self-test wait and no other command.
		/// </summary>
		int selftestTimeout = 300 * 1000;
		public int SelfTestTimeout
		{
			get { return selftestTimeout; }
			set { selftestTimeout = value; }
		}
		protected override string DeviceID => "SYS_";

		public DeviceUtility(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
		{
		}

		public void LoadInit()
		{
			var command = CombineGetCommandStr("LOADINIT", 1);
			SetParameter(command);
		}

		public void LoadMemory()
		{
			string strCommand = CombineSetCommandStr("LOADMEM", 1);
			SetParameter(strCommand);
			// Runs only after SetParameter returns, so if the device command throws, UtilityBox is
			// never asked to load.
			UtilityBox.LoadMemory();
		}

		public void SaveMemory()
		{
			var command = CombineSetCommandStr("SAVEMEM", 1);
			SetParameter(command);
			// Same order as LoadMemory: a failing SAVEMEM command leaves UtilityBox untouched.
			UtilityBox.SaveMemory();
		}

		public void SetSn(string param)
		{
			var command = CombineSetCommandStr("SN", 1, param);
			SetParameter(command);
		}

		public String GetSn()
		{
			var command = CombineGetCommandStr("SN", 1);
			return GetParameterString(command);
		}

		public void SetProductID(string param)
		{
			var command = CombineSetCommandStr("PRODUCTID", 1, param);
			SetParameter(command);
		}

		public String GetProductID()
		{
			var command = CombineGetCommandStr("PRODUCTID", 1);
			return GetParameterString(command);
		}

		public String GetBoardRev()
		{
			var command = CombineGetCommandStr("BDREV", 1);
			return GetParameterString(command);
		}

		public String GetDmName(int ch)
		{
			// Returns the same placeholder for every channel without contacting the device.
			return "-";
		}

		public void SetLaserType(int ch, int param)
		{
			// The laser members pass the channel straight through to BeamUtility, so channel
			// numbering and range checks are whatever that class applies.
			BeamUtility.SetLaserType(ch, param);
		}

		public int GetLaserType(int ch)
		{
			return BeamUtility.GetLaserType(ch);
		}

		public void SetLaserSn(int ch, string param)
		{
			BeamUtility.SetLaserSn(ch, param);
		}

		public String GetLaserSn(int ch)
		{
			return BeamUtility.GetLaserSn(ch);
		}

		public void SetLaserThreshH(int ch, int param)
		{
			BeamUtility.SetLaserThreshH(ch, param);
		}

		public int GetLaserThreshH(int ch)
		{
			return BeamUtility.GetLaserThreshH(ch);
		}

		public void SetLaserThreshL(int ch, int param)
		{
			BeamUtility.SetLaserThreshL(ch, param);
		}

		public int GetLaserThreshL(int ch)
		{
			return BeamUtility.GetLaserThreshL(ch);
		}

		/// <summary>
		/// Of these values, only laserNone is read here, by IsLaserNone.
		/// </summary>
		private enum LaserTypeRevNum
		{
			laserNone = 0,
			L405rev0 = 1,
			L488rev0 = 2,
			L561rev0 = 3,
			L640rev0 = 4,
		}

		public void SetMotorExist(int ch, int param)
		{
			var command = CombineSetCommandStr("MOTOREXIST", ch, param);
			SetParameter(command);
		}

		public int GetMotorExist(int ch)
		{
			var command = CombineGetCommandStr("MOTOREXIST", ch);
			return GetParameter(command);
		}

		public void SetMotorInitPos(int ch, int param)
		{
			var command = CombineSetCommandStr("MOTORINITPOS", ch, param);
			SetParameter(command);
		}

		public int GetMotorInitPos(int ch)
		{
			var command = CombineGetCommandStr("MOTORINITPOS", ch);
			return GetParameter(command);
		}

		public void SetMotorInitSpeed(int ch, int param)
		{
			var command = CombineSetCommandStr("MOTORINITSPEED", ch, param);
			SetParameter(command);
		}

		public int GetMotorInitSpeed(int ch)
		{
			var command = CombineGetCommandStr("MOTORINITSPEED", ch);
			return GetParameter(command);
		}

		public void SetMotorPosPulse(int ch, int pos, int pulse)
		{
			// MOTORPOSPULSE is addressed by two indices, the channel and a position number, with
			// the pulse value appended. The getter sends the same two indices and no value.
			var command = CombineSetCommandStr("MOTORPOSPULSE", ch, pos, pulse);
			SetParameter(command);
		}

		public int GetMotorPosPulse(int ch, int pos)
		{
			var command = CombineGetCommandStr("MOTORPOSPULSE", ch, pos);
			return GetParameter(command);
		}

		public void SetObjLensOffsetX(int ch, int param)
		{
			var command = CombineSetCommandStr("OBJOFFSETX", ch, param);
			SetParameter(command);
		}

		public int GetObjLensOffsetX(int ch)
		{
			var command = CombineGetCommandStr("OBJOFFSETX", ch);
			return GetParameter(command);
		}

		public void SetObjLensOffsetY(int ch, int param)
		{
			var command = CombineSetCommandStr("OBJOFFSETY", ch, param);
			SetParameter(command);
		}

		public int GetObjLensOffsetY(int ch)
		{
			var command = CombineGetCommandStr("OBJOFFSETY", ch);
			return GetParameter(command);
		}

		public void SetObjLensObsPlus(int ch, int param)
		{
			// The command keyword is OBJOBSPULSE, whatever the method name suggests.
			var command = CombineSetCommandStr("OBJOBSPULSE", ch, param);
			SetParameter(command);
		}

		public int GetObjLensObsPlus(int ch)
		{
			var command = CombineGetCommandStr("OBJOBSPULSE", ch);
			return GetParameter(command);
		}

		public int GetInterlock()
		{
			var command = CombineGetCommandStr("INTERLOCK", 1);
			int systemInterLock = GetParameter(command);
			// Both interlocks are always queried, even when the system value is already nonzero.
			int laserInterLock = BeamUtility.GetInterLock();

			// Reports 0 only when both sources read exactly 0. For example, a system value of 0
			// and a laser value of 2 give 1.
			return (systemInterLock == 0 && laserInterLock == 0) ? 0 : 1;
		}

		public void SetEnableInit(int param)
		{
			var command = CombineSetCommandStr("ENABLEINIT", 1, param);
			SetParameter(command);
		}

		public int GetCompInit()
		{
			var command = CombineGetCommandStr("COMPINIT", 1);
			return GetParameter(command);
		}

		public string GetSystemVersion()
		{
			var command = CombineGetCommandStr("VER", 1);
			return GetParameterString(command);
		}

		public string GetFirmBuildTime()
		{
			var command = CombineGetCommandStr("BUILDTIME", 1);
			return GetParameterString(command);
		}

		public string GetSerialNumber()
		{
			// Sends the same SN query as GetSn, so both return the same reply.
			var command = CombineGetCommandStr("SN", 1);
			return GetParameterString(command);
		}

		public DoorLock GetIsDoorLocked()
		{
			var command = CombineGetCommandStr("DOORLOCK", 1);
			// The integer reply is cast without a range check, so a number outside DoorLock's
			// defined members still comes back as a DoorLock value.
			return (DoorLock)GetParameter(command);
		}

		public void SetIsDoorLocked(DoorLock doorLock)
		{
			var command = CombineSetCommandStr("DOORLOCK", 1, (int)doorLock);
			SetParameter(command);
		}

        public float GetStageIncubatorOffset_degree()
        {
			// The stage incubator getters here return fixed values, and the matching setters
			// return without sending anything.
			return 0;
        }

        public void SetStageIncubatorOffset_degree(float ag1)
        {
			return;
        }

		public const int STAGE_INCUBATOR_TEMP_TBL_TYPE = 0;
		/// <summary>
		/// Starts at the constant 0 and changes only through the property setter.
		/// SetStageIncubatorTempTableType does not touch it.
		/// </summary>
		private int stageIncubatorTemperatureTableType = STAGE_INCUBATOR_TEMP_TBL_TYPE;
        public int StageIncubatorTemperatureTableType
        {
            get
            {
				return stageIncubatorTemperatureTableType;
            }
			set
			{
				stageIncubatorTemperatureTableType = value;
			}
        }

        public int GetStageIncubatorTempTableType()
        {
			// Reads the locally held value rather than querying the device.
			return StageIncubatorTemperatureTableType;
        }

        public void SetStageIncubatorTempTableType(int ag1)
        {
			return;
		}

        public int GetStageIncubatorEnvironmentType()
        {
			return 0;
        }

        public void SetStageIncubatorEnvironmentType(int ag1)
        {
			return;

		}

		public int GetStageIncubatorFanON()
		{
			return 0;
		}

		public void SetStageIncubatorFanON(int ag1)
		{
			return;
		}

		public bool IsLegacyTypeLaser(int laserTypeNo)
		{
			// Returns false for every laser type number.
			return false;
		}

		public bool IsLaserNone(int laserTypeNo)
		{
			// True only for 0, the laserNone value; any other number, including unknown or
			// negative ones, gives false.
			if (laserTypeNo == (int)LaserTypeRevNum.laserNone)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 試料扉オープンボタン機能実行
		/// </summary>
		public void PushDoorBotton()
		{
			var command = CombineSetCommandStr("DOOROPEN", 1);
			SetParameter(command);
		}

		/// <summary>
		/// 安全モード設定
		/// </summary>
		/// <param name="param">設定値</param>
		public void SetSafeMode(int param)
		{
			var command = CombineSetCommandStr("SAFEMODE", 1, param);
			SetParameter(command);
		}

		/// <summary>
		/// 安全モード取得
		/// </summary>
		/// <returns>安全モード値</returns>
		public int GetSafeMode()
		{
			var command = CombineGetCommandStr("SAFEMODE", 1);
			return GetParameter(command);
		}

		/// <summary>
		/// INT設定
		/// </summary>
		/// <param name="param">INTの設定値</param>
		public void SetINT(int param)
		{
			string command = CombineSetCommandStr("INT", 1, param);
			SetParameter(command);
		}

		/// <summary>
		/// INT取得
		/// </summary>
		/// <param name="timeout">タイムアウト時間</param>
		/// <returns>INTの値</returns>
		public int GetINT(int timeout)
		{
			string command = CombineGetCommandStr("INT", 1);
			// Unlike the other getters, this one passes a caller-supplied timeout to
			// GetParameterWithTimeout.
			return GetParameterWithTimeout(command, timeout);
		}

		/// <summary>
		/// センサー電源状態設定
		/// </summary>
		/// <param name="ch">電源ON/OFF対象</param>
		/// <param name="onOff">設定値</param>
		public void SetSensorPowerOnState(int ch, OnOff onOff)
		{
			// The channel selects which sensor's power is set, and the OnOff value is sent as its
			// integer.
			var command = CombineSetCommandStr("SENSPWON", ch,(int)onOff);
			SetParameter(command);
		}

		/// <summary>
		/// センサー電源状態取得
		/// </summary>
		/// <param name="ch">取得対象</param>
		/// <returns>センサー電源状態</returns>
		public OnOff GetSensorPowerOnState(int ch)
		{
			var command = CombineGetCommandStr("SENSPWON", ch);
			return (OnOff)GetParameter(command);
		}

		/// <summary>
		/// 内部エラー取得
		/// </summary>
		/// <param name="ch">取得対象</param>
		/// <returns>内部エラーのエラーID</returns>
		public int GetErrorID(int ch)
		{
			var command = CombineGetCommandStr("ERRID", ch);
			return GetParameter(command);
		}

		/// <summary>
		/// 最新アラーム取得
		/// </summary>
		/// <returns>アラームID</returns>
        public int GetAlarmID()
        {
            var command = CombineGetCommandStr("ALM", 1);
            return GetParameter(command);
        }

		public void SetSampleDoorOpenHistory(DoorHistory history)
		{
			var command = CombineSetCommandStr("DOORHIST", 1, (int)history);
			SetParameter(command);
		}

		public DoorHistory GetSampleDoorOpenHistory()
		{
			var command = CombineGetCommandStr("DOORHIST", 1);
			return (DoorHistory)GetParameter(command);
		}

		public SystemState GetSystemState()
		{
			SystemState result;
			try
			{
				var command = CombineGetCommandStr("STATE", 1);
				// On success the integer reply is cast to SystemState without a range check.
				return (SystemState)GetParameter(command);
			}
			catch (Exception e)
			{
				// Only an exception whose message contains "ERROR,20101" is turned into
				// State_InCalculation. Any other exception, or one with a null message,
				// propagates.
				if(e.Message!=null && e.Message.Contains("ERROR,20101"))
				{
					result = SystemState.State_InCalculation;
				}
				else
				{
					throw e;
				}
			}
			// Reached only from the catch branch that assigned result; the success path returns
			// inside the try.
			return result;
		}

		public void ExecSelfTest()
		{
			var command = CombineSetCommandStr("SELFTEST", 1);
			// Uses SelfTestTimeout instead of the default wait that the one-argument SetParameter
			// applies.
			SetParameter(command, SelfTestTimeout);
		}

		public OnOff GetDigitalSensorState(DigitalSensor sensor)
		{
			// The sensor enum value is used as the command's index, so enum values must match the
			// device's numbering.
			var command = CombineGetCommandStr("SENSOR", (int)sensor);
			return (OnOff)GetParameter(command);
		}

		public OnOff GetAnalogSensorState(AnalogSensor sensor)
		{
			var command = CombineGetCommandStr("ANALOGSENSOR", (int)sensor);
			return (OnOff)GetParameter(command);
		}

		public Tuple<IndicatorColor, IndicatorPattern> GetIndicatorState()
		{
			var command = CombineGetCommandStr("IND", 1);
			var response = GetParameterIntList(command);
			// The reply must hold at least two integers, color first and pattern second. A shorter
			// list makes the indexer throw.
			return new Tuple<IndicatorColor, IndicatorPattern>((IndicatorColor)response[0], (IndicatorPattern)response[1]);
		}

		public void SetIndicatorState(IndicatorColor color, IndicatorPattern pattern)
		{
			// Only the exact pair None and Off goes out as a plain IND command. Any other pair,
			// such as None with a blinking pattern, is wrapped in SWAPI with IND and its
			// arguments.
			if(color == IndicatorColor.None && pattern == IndicatorPattern.Off)
			{
				// 消灯するのは特殊設定
				var command = CombineSetCommandStr("IND", 1, (int)color, (int)pattern);
				SetParameter(command);
			}
			else
			{
				// IND,イベントの順序が保存されるように、CMDSWで送りたいが、応答がなくなるためSETIで送る。
				var command = CombineSetCommandStr("SWAPI", 1, "IND", 1, (int)color, (int)pattern);
				SetParameter(command);				
			}
		}

		public void SetCameraPowerState(OnOff onOff)
		{
			var command = CombineSetCommandStr("CAM", 1, (int)onOff);
			SetParameter(command);
		}

		public OnOff GetCameraPowerState()
		{
			var command = CombineGetCommandStr("CAM", 1);
			return (OnOff)GetParameter(command);
		}

		public void SetNonResidentPowerState(OnOff onOff)
		{
			var command = CombineSetCommandStr("PARTTIMEPW", 1, (int)onOff);
			SetParameter(command);
		}

		public OnOff GetNonResidentPowerState()
		{
			var command = CombineGetCommandStr("PARTTIMEPW", 1);
			return (OnOff)GetParameter(command);
		}

		public void SetSubsystemControlBoardConnectionState(SubsystemBoardID id, OnOff onOff)
		{
			// The board ID is the command's index, so each subsystem board has its own SLVEXIST
			// entry.
			var command = CombineSetCommandStr("SLVEXIST", (int)id, (int)onOff);
			SetParameter(command);
		}

		public OnOff GetSubsystemControlBoardConnectionState(SubsystemBoardID id)
		{
			var command = CombineGetCommandStr("SLVEXIST", (int)id);
			return (OnOff)GetParameter(command);
		}

		public void SetSubsystemControlBoardUpdateState(SubsystemBoardID id, OnOff onOff)
		{
			var command = CombineSetCommandStr("SLVUPDATE", (int)id, (int)onOff);
			SetParameter(command);
		}

		public OnOff GetSubsystemControlBoardUpdateState(SubsystemBoardID id)
		{
			var command = CombineGetCommandStr("SLVUPDATE", (int)id);
			return (OnOff)GetParameter(command);
		}

		public Tuple<OnOff, OnOff, OnOff> GetInterlockState()
		{
			var command = CombineGetCommandStr("INTERLOCK", 1);
			// The same INTERLOCK query as GetInterlock, but here the individual bits are decoded
			// instead of the result being reduced to zero or nonzero.
			var response = GetParameter(command);
			// Bit 0x04 maps to the first item, 0x02 to the second, and 0x01 to the third. For
			// example, a reply of 5 gives ON, OFF, ON, and higher bits are ignored.
			OnOff flagState1ch = (response & 0x04) > 0 ? OnOff.ON : OnOff.OFF;
			OnOff flagState2ch = (response & 0x02) > 0 ? OnOff.ON : OnOff.OFF;
			OnOff flagState3ch = (response & 0x01) > 0 ? OnOff.ON : OnOff.OFF;
			return new Tuple<OnOff, OnOff, OnOff>(flagState1ch, flagState2ch, flagState3ch);
		}

		public float GetTemperatureFromJIG(EnvironMeasureJigTempSensor sensor)
		{
			var command = CombineGetCommandStr("JIGTEMP", (int)sensor);
			return GetParameterFloat(command);
		}

		public float GetHumidityFromJIG()
		{
			var command = CombineGetCommandStr("JIGHMD", 1);
			return GetParameterFloat(command);
		}

		public float GetCO2ConcentrationFromJIG()
		{
			var command = CombineGetCommandStr("JIGCO2", 1);
			return GetParameterFloat(command);
		}

		/// <summary>
		/// JIGから温度、湿度、CO2を読む
		/// </summary>
		public Tuple<float, float, float> GetEnvironInformationFromJIG(EnvironMeasureJigTempSensor sensor)
		{
			String command;
			List<float> responses = new List<float>();

			// 温度
			command = CombineGetCommandStr("JIGTEMP", (int)sensor);
			// The three queries run in a fixed order, and the tuple items follow that order:
			// temperature, humidity, CO2. If any query throws, no partial result is returned.
			responses.Add(GetParameterFloat(command));

			// 湿度
			command = CombineGetCommandStr("JIGHMD", 1);
			responses.Add(GetParameterFloat(command));

			// CO2
			command = CombineGetCommandStr("JIGCO2", 1);
			responses.Add(GetParameterFloat(command));

			return new Tuple<float, float, float>(responses[0], responses[1], responses[2]);
		}

		public SampleInstallState GetSampleInstallState()
		{
			var command = CombineGetCommandStr("READSMPSET", 1);
			return (SampleInstallState)GetParameter(command);
		}

		public void SetMotorAxisInterferenceCheck(OnOff onOff)
		{
			var command = CombineSetCommandStr("CHECKAXIS", 1, (int)onOff);
			SetParameter(command);
		}

		public OnOff GetMotorAxisInterernceCheck()
		{
			var command = CombineGetCommandStr("CHECKAXIS", 1);
			return (OnOff)GetParameter(command);
		}

		public void ExecMotorAxisInitialize(MotorAxisInitMode mode)
		{
			// The mode value is sent as the index with no parameter value, so each mode is a
			// separate INITAXIS target.
			var command = CombineSetCommandStr("INITAXIS", (int)mode);
			SetParameter(command);
		}

		public void ExecSystemReset(int reboot)
		{
			var rebootnum = reboot;
			// Values above 1 are clamped to 1; 0 and negative values are sent unchanged. For
			// example, 3 sends RESET with 1, and -1 sends it with -1.
			if(1 < rebootnum)
			{
				rebootnum = 1;
			}
			var command = CombineSetCommandStr("RESET", rebootnum);
			SetParameter(command);
		}

		public Exist GetUniformizerExist()
		{
			var command = CombineGetCommandStr("UNIFOEXIST", 1);
			// Cast without a range check, as with the other enum getters.
			return (Exist)GetParameter(command);
		}

		public void SetUniformizerExist(Exist uniformizerExist)
		{
			var command = CombineSetCommandStr("UNIFOEXIST", 1, (int)uniformizerExist);
			SetParameter(command);
		}
	}
}
