using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
  /// <summary>
  /// Device wrapper that turns each system-level setting or action into one serial command with the
  /// "SYS_" device prefix, sent through the shared remote link.
  /// </summary>
  public class SystemUtility : MiscDeviceBase, ISystemUtility
  {
    protected override string DeviceID { get { return "SYS_"; } }

    /// <summary>
    /// Error code compared against the command result to detect the alarm state.
    /// </summary>
    protected readonly int AlarmState = 0x271b;

    public SystemUtility(RemoteDeviceSerial remote) :base(remote)
    {
      // Only one handler per remote. Assigning it here replaces any handler that was already set
      // on this serial link.
      Remote.CommandResultHandler = CommandResultHandler;
    }

    #region Send Command and Receive Result

    /// <summary>
    /// Runs after every command on this link. On a failed command whose error code equals
    /// AlarmState, it queries the alarm source and the arm error ID. The handler is swapped to a
    /// no-op lambda first, so failures of those two follow-up queries don't re-enter this method
    /// and recurse.
    /// </summary>
    protected virtual bool CommandResultHandler(RemoteDeviceBaseCommandResult result, bool success)
    {
      // The null-conditional means a null result with success false is passed through without the
      // alarm queries.
      if (!success && result?.ErrorCode == AlarmState)
      {
        try
        {
          // This has to run before the queries below. Otherwise a failure inside them would call
          // this handler again and loop.
          Remote.CommandResultHandler = (r, s) => true;
          GetAlarm();
          GetLastErrorID(ErrorCh.ARM);
        }
        catch { }
        finally
        {
          // Restored in finally, so alarm handling stays active for later commands even if a query
          // throws.
          Remote.CommandResultHandler = CommandResultHandler;
        }
      }
      // The original success flag is returned unchanged. The alarm queries never turn a failure
      // into success.
      return success;
    }

    #endregion

    #region ISystemUtility

    /// <summary>
    /// Loads Motorized Objective's initial position values which are stored in hex file, and set to each motor.
    /// </summary>
    /// <param name="memoryCh">Target channel</param>
    public void LoadInit(MemoryCh memoryCh)
    {
      string s = CombineSetCommandStr("LOADINIT", (int)memoryCh);
      SetParameter(s);
    }

    /// <summary>
    /// Load parameters from hex file
    /// </summary>
    /// <param name="memoryCh">Target channel</param>
    public void LoadMemory(MemoryCh memoryCh)
    {
      string s = CombineSetCommandStr("LOADMEM", (int)memoryCh);
      SetParameter(s);
    }

    /// <summary>
    /// Save parameters on the hex file
    /// </summary>
    /// <param name="memoryCh">Target channel</param>
    public void SaveMemory(MemoryCh memoryCh)
    {
      string s = CombineSetCommandStr("SAVEMEM", (int)memoryCh);
      SetParameter(s);
    }

    /// <summary>
    /// Set Serial number
    /// </summary>
    /// <param name="serial">serial No. Composite 2 or lower alphabetic & 4 numeral</param>
    public void SetSerialNumber(string serial)
    {
      // ch is used as the channel for commands that have no per-unit channel argument.
      string s = CombineSetCommandStr("SN", ch, serial);
      SetParameter(s);
    }

    /// <summary>
    /// Return Serial Number
    /// </summary>
    public string GetSerialNumber()
    {
      string s = CombineGetCommandStr("SN", ch);
      return GetParameterString(s);
    }

    /// <summary>
    /// Set Product ID
    /// </summary>
    public void SetProductID(string id)
    {
      string s = CombineSetCommandStr("PRODUCTID", ch, id);
      SetParameter(s);
    }

    /// <summary>
    /// Return Product ID
    /// </summary>
    public string GetProductID()
    {
      string s = CombineGetCommandStr("PRODUCTID", ch);
      return GetParameterString(s);
    }

    /// <summary>
    /// Receive PCB board Revision value in X.X format
    /// </summary>
    public string GetBoardRev()
    {
      string s = CombineGetCommandStr("BDREV", ch);
      return GetParameterString(s);
    }

    /// <summary>
    /// Set Initial position of motorized objective.
    /// </summary>
    /// <param name="motorCh">Motor which has MO (3 or 4 or both)</param>
    /// <param name="position">motorized-Obj position for initial position. Especify the number in 1-</param>
    public void SetMotorInitPosition(MotorCh motorCh, int position)
    {
      string s = CombineSetCommandStr("MOTORINITPOS", (int)motorCh, position);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the initial of the motorized objective.
    /// </summary>
    /// <param name="motorCh">Motor which has MO</param>
    public int GetMotorInitPosition(MotorCh motorCh)
    {
      string s = CombineGetCommandStr("MOTORINITPOS", (int)motorCh);
      return GetParameter(s);
    }

    /// <summary>
    /// Set initial speed of the motorized objective.
    /// </summary>
    /// <param name="motorCh">Motor which has MO</param>
    /// <param name="speed">motor speed</param>
    public void SetMotorInitSpeed(MotorCh motorCh, MotorSpeed speed)
    {
      string s = CombineSetCommandStr("MOTORINITSPEED", (int)motorCh, (int)speed);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the speed of motorized objective.
    /// </summary>
    /// <param name="motorCh">Motor which has MO</param>
    public MotorSpeed GetMotorInitSpeed(MotorCh motorCh)
    {
      string s = CombineGetCommandStr("MOTORINITSPEED", (int)motorCh);
      // The raw integer reply is cast to MotorSpeed without validation.
      return (MotorSpeed)GetParameter(s);
    }

    /// <summary>
    /// Set the positon of the motorized-obj and square number of pulses of the revolver motor
    /// </summary>
    /// <param name="motorCh">Motor which has MO</param>
    /// <param name="position">Target position, refer Revolver table about the meaning</param>
    /// <param name="pulse">the number of pulses to move to that position</param>
    public void SetMotorPositionPulse(MotorCh motorCh, int position, int pulse)
    {
      string s = CombineSetCommandStr("MOTORPOSPULSE", (int)motorCh, position, pulse);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the moved-pulse number of the motorized-obj
    /// </summary>
    /// <param name="motorCh">Motor which has MO</param>
    /// <param name="position">Target position, refer Revolver table about the meaning</param>
    public int GetMotorPositionPulse(MotorCh motorCh, int position)
    {
      string s = CombineGetCommandStr("MOTORPOSPULSE", (int)motorCh, position);
      return GetParameter(s);
    }

    /// <summary>
    /// Set the objective XY offset pulses.
    /// </summary>
    /// <param name="lensPosition">Target position, refer Revolver table about the meaning</param>
    /// <param name="offsetX">X axis</param>
    public void SetObjLensOffsetX(int lensPosition, int offsetX)
    {
      // This setter builds its string with CombineSetCommandStr, the same as the Y setter.
      string s = CombineSetCommandStr("OBJOFFSETX", lensPosition, offsetX);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the XY offset value of the objective
    /// </summary>
    /// <param name="lensPosition">Target position, refer Revolver table about the meaning</param>
    public int GetObjLensOffsetX(int lensPosition)
    {
      string s = CombineGetCommandStr("OBJOFFSETX", lensPosition);
      return GetParameter(s);
    }

    /// <summary>
    /// Set the Y axis objective XY offset pulses.
    /// </summary>
    /// <param name="lensPosition">Target position, refer Revolver table about the meaning</param>
    /// <param name="offsetY">Y axis</param>
    public void SetObjLensOffsetY(int lensPosition, int offsetY)
    {
      string s = CombineSetCommandStr("OBJOFFSETY", lensPosition, offsetY);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the XY offset value of the objective
    /// </summary>
    /// <param name="lensPosition">Target position, refer Revolver table about the meaning</param>
    public int GetObjLensOffsetY(int lensPosition)
    {
      string s = CombineGetCommandStr("OBJOFFSETY", lensPosition);
      return GetParameter(s);
    }

    /// <summary>
    /// Set the favorite OBS number of pulse of the objective
    /// </summary>
    /// <param name="lensPosition">Target position, refer Revolver table about the meaning</param>
    public void SetObjObsPulse(int lensPosition, int obsPulse)
    {
      string s = CombineSetCommandStr("OBJOBSPULSE", lensPosition, obsPulse);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the OBS number of pulse of the objective
    /// </summary>
    /// <param name="lensPosition">Target position, refer Revolver table about the meaning</param>
    public int GetObjObsPulse(int lensPosition)
    {
      string s = CombineGetCommandStr("OBJOBSPULSE", lensPosition);
      return GetParameter(s);
    }

    /// <summary>
    /// Set each sensor power On/Off
    /// </summary>
    /// <param name="sensorID">ID for sensor</param>
    /// <param name="onOff">power On/Off</param>
    public void SetSensorPower(SensorID sensorID, OnOff onOff)
    {
      string s = CombineSetCommandStr("SENSPWON", (int)sensorID, (int)onOff);
      SetParameter(s);
    }

    /// <summary>
    /// Receive each sensor power On/Off
    /// </summary>
    /// <param name="sensorID">ID for sensor</param>
    public OnOff GetSensorPower(SensorID sensorID)
    {
      string s = CombineGetCommandStr("SENSPWON", (int)sensorID);
      return (OnOff)GetParameter(s);
    }

    /// <summary>
    /// Set LC Fan On/Off
    /// </summary>
    /// <param name="onOff">power On/Off</param>
    public void SetLCFan(OnOff onOff)
    {
      string s = CombineSetCommandStr("LCFAN", ch, (int)onOff);
      SetParameter(s);
    }

    /// <summary>
    /// Receive LC Fan On/Off
    /// </summary>
    public OnOff GetLCFan()
    {
      string s = CombineGetCommandStr("LCFAN", ch);
      return (OnOff)GetParameter(s);
    }

    /// <summary>
    /// Receive each subsystem(except checkerBoard) latest error ID  
    /// </summary>
    /// <returns>Error ID List</returns>
    public string GetLastErrorID(ErrorCh errorCh)
    {
      string s = CombineGetCommandStr("ERRID", (int)errorCh);
      return GetParameterString(s);
    }

    /// <summary>
    /// Receive subsystem which caused alarm.
    /// </summary>
    /// <returns>Alarm occur subsystem ID</returns>
    public string GetAlarm()
    {
      string s = CombineGetCommandStr("ALM", ch);
      return GetParameterString(s);
    }

    /// <summary>
    /// Set Doorlock ON
    /// </summary>
    /// <param name="doorLock">KEYOFF, KEYDOWN, LOCK, ALARMOFF or ALARMON</param>
    public void SetDoorLock(DoorLock doorLock)
    {
      string s = CombineSetCommandStr("DOORLOCK", ch, (int)doorLock);
      SetParameter(s);
    }

    /// <summary>
    /// Receive Doorlock state
    /// </summary>
    public DoorLock GetDoorLock()
    {
      string s = CombineGetCommandStr("DOORLOCK", ch);
      return (DoorLock)GetParameter(s);
    }

    /// <summary>
    /// Open the cover door.
    /// </summary>
    /// <param name="doorCh">openable covered door</param>
    public void OpenDoor(CoverDoorCh doorCh)
    {
      string s = CombineSetCommandStr("DOOROPEN", (int)doorCh);
      SetParameter(s);
    }

    /// <summary>
    /// Set the history of the door on the program.
    /// </summary>
    /// <param name="doorCh">target door</param>
    /// <param name="hist">Open/Close</param>
    public void SetDoorHistory(CoverDoorCh doorCh, DoorHistory hist)
    {
      string s = CombineSetCommandStr("DOORHIST", (int)doorCh, (int)hist);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the Open/Close status of the door.
    /// </summary>
    /// <param name="doorCh">target door</param>
    public DoorHistory GetDoorHistory(CoverDoorCh doorCh)
    {
      string s = CombineGetCommandStr("DOORHIST", (int)doorCh);
      return (DoorHistory)GetParameter(s);
    }

    /// <summary>
    /// Set the safe mode of the LC unit
    /// </summary>
    /// <param name="onOff">On/Off</param>
    public void SetSafeMode(OnOff onOff)
    {
      string s = CombineSetCommandStr("SAFEMODE", ch, (int)onOff);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the safe mode status of the LC unit
    /// </summary>
    public OnOff GetSafeMode()
    {
      string s = CombineGetCommandStr("SAFEMODE", ch);
      return (OnOff)GetParameter(s);
    }

    /// <summary>
    /// Set SS2000 INTTYPE setting which permits drawer switch to take image or not
    /// </summary>
    /// <param name="integer">integer</param>
    public void SetInt(int integer)
    {
      string s = CombineSetCommandStr("INT", ch, integer);
      SetParameter(s);
    }

    /// <summary>
    /// Receive SS2000 INTTYPE setting which permits drawer switch to take image or not
    /// </summary>
    /// <returns>integer</returns>
    public int GetInt()
    {
      string s = CombineGetCommandStr("INT", ch);
      return GetParameter(s);
    }

    /// <summary>
    /// DIP SW concerned self-test
    /// </summary>
    public void ExecSelfTest()
    {
      string s = CombineSetCommandStr("SELFTEST", ch);
      SetParameter(s);
    }

    /// <summary>
    /// Receive digital sensors' status
    /// </summary>
    /// <param name="sensorID">Sensor ID</param>
    public OnOff GetDigitalSensorStatus(DigitalSensorID sensorID)
    {
      string s = CombineGetCommandStr("SENSOR", (int)sensorID);
      return (OnOff)GetParameter(s);
    }

    /// <summary>
    /// Receive analog sensor value
    /// </summary>
    /// <param name="sensorID">Sensor ID</param>
    public float GetAnalogSensorStatus(AnalogSensorID sensorID)
    {
      var s = CombineGetCommandStr("ANALOGSENSOR", (int)sensorID);
      // Analog sensors answer with a float, unlike the on/off integer parsing used for digital
      // sensors.
      return GetParameterFloat(s);
    }

    /// <summary>
    /// Set the pattern of indicator
    /// </summary>
    /// <param name="color">Band color code</param>
    /// <param name="pattern">Indicator option</param>
    public void SetIndicator(IndicatorColor color, IndicatorPattern pattern)
    {
      string s = CombineSetCommandStr("IND", ch, (int)color, (int)pattern);
      SetParameter(s);
    }

    /// <summary>
    /// Receive the setting concerned with the pattern of indicator 
    /// </summary>
    public Tuple<IndicatorColor, IndicatorPattern> GetIndicator()
    {
      string s = CombineGetCommandStr("IND", ch);
      // The reply must hold at least two integers, color then pattern. A shorter list throws
      // ArgumentOutOfRangeException on the index access.
      List<int> retVal = GetParameterIntList(s);
      // The integer values are cast straight to the enums without a range check, so an unknown
      // device value gives an undefined enum member.
      return Tuple.Create((IndicatorColor)retVal[0], (IndicatorPattern)retVal[1]);
    }

    /// <summary>
    /// Set LED lighting On/Off
    /// </summary>
    /// <param name="onOff">On/Off</param>
    public void SetLED(OnOff onOff)
    {
      string s = CombineSetCommandStr("LED", ch, (int)onOff);
      SetParameter(s);
    }

    /// <summary>
    /// Receive LED lighting On/Off
    /// </summary>
    public OnOff GetLED()
    {
      string s = CombineGetCommandStr("LED", ch);
      return (OnOff)GetParameter(s);
    }

    /// <summary>
    /// Set LED intensity
    /// </summary>
    /// <param name="intensity">0 - 120</param>
    public void SetLEDIntensity(int intensity)
    {
      string s = CombineSetCommandStr("LEDINTENSITY", ch, intensity);
      SetParameter(s);
    }

    /// <summary>
    /// Receive LED intensity
    /// </summary>
    public int GetLEDIntensity()
    {
      string s = CombineGetCommandStr("LEDINTENSITY", ch);
      return GetParameter(s);
    }

    /// <summary>
    /// Set CCD camera power On or Off
    /// </summary>
    /// <param name="onOff">power</param>
    public void SetCameraPower(OnOff onOff)
    {
      string s = CombineSetCommandStr("CAM", ch, (int)onOff);
      SetParameter(s);
    }

    /// <summary>
    /// Receive CCD camera power On or Off
    /// </summary>
    public OnOff GetCameraPower()
    {
      string s = CombineGetCommandStr("CAM", ch);
      return (OnOff)GetParameter(s);
    }

    /// <summary>
    /// Receive FW software version
    /// </summary>
    public string GetVersion()
    {
      string s = CombineGetCommandStr("VER", ch);
      return GetParameterString(s);
    }

    /// <summary>
    /// Receive FW software built time
    /// </summary>
    public string GetBuildTime()
    {
      string s = CombineGetCommandStr("BUILDTIME", ch);
      return GetParameterString(s);
    }

    /// <summary>
    /// Set Mount a tip action
    /// </summary>
    public void MountTip()
    {
      string s = CombineSetCommandStr("TIPSET", ch);
      SetParameter(s);
    }

    /// <summary>
    /// Set Release tip action
    /// </summary>
    /// <param name="place">Place to release the tip.</param>
    public void ReleaseTip(TipReleasePosition place)
    {
      string s = CombineSetCommandStr("TIPREL", (int)place);
      SetParameter(s);
    }

    /// <summary>
    /// Set Boot mode per CAN ID
    /// </summary>
    /// <param name="canId">CAN ID (8 or 16)</param>
    /// <param name="mode">Software Update mode</param>
    public void SetSlaveUpdateMode(int canId, SlaveMode mode)
    {
      string s = CombineSetCommandStr("SLVUPDATE", canId, (int)mode);
      SetParameter(s);
    }

    /// <summary>
    /// Receive Boot mode per CAN ID
    /// </summary>
    /// <param name="canId">CAN ID</param>
    public SlaveMode GetSlaveUpdateMode(int canId)
    {
      string s = CombineGetCommandStr("SLVUPDATE", canId);
      return (SlaveMode)GetParameter(s);
    }

    /// <summary>
    /// Reset Master CPU
    /// </summary>
    public void ResetMasterCPU(ResetMode mode)
    {
      string s = CombineSetCommandStr("RESET", (int)mode);
      SetParameter(s);
    }

    /// <summary>
    /// Init All Axis action
    /// </summary>
    /// <param name="mode">Initialize Move Direction on Z axis</param>
    public void InitAllMotor(MotorInitMode mode)
    {
      string s = CombineSetCommandStr("INITAXIS", (int)mode);
      SetParameter(s);
    }

    /// <summary>
    /// Set Axis check mode Enable/Disable
    /// </summary>
    public void SetAxisCheck(OnOff onOff)
    {
      string s = CombineSetCommandStr("CHECKAXIS", ch, (int)onOff);
      SetParameter(s);
    }

    /// <summary>
    /// Get Axis check mode Enable/Disable
    /// </summary>
    /// <returns>On/Off</returns>
    public OnOff GetAxisCheck()
    {
      string s = CombineGetCommandStr("CHECKAXIS", ch);
      return (OnOff)GetParameter(s);
    }
    #endregion
  }
}
