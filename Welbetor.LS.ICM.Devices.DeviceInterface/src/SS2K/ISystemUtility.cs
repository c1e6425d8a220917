/*
 * Master-board utilities of the SS2K controller. They cover memory load and save, serial and
 * product IDs, per-motor initial positions and speeds, objective-lens offsets, sensor power and
 * status, the door interlock, the indicator, LEDs, camera power, tip mount and release, and
 * firmware maintenance. Most settings come as Set/Get pairs keyed by an enum or an integer index.
 */
using System;

namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ISystemUtility
    {
        /// <summary>
        /// MemoryCh chooses whether init, load and save act on the master board alone or on the
        /// master and slave boards together.
        /// </summary>
        void LoadInit(MemoryCh memoryCh);
        void LoadMemory(MemoryCh memoryCh);
        void SaveMemory(MemoryCh memoryCh);
        void SetSerialNumber(string serial);
        string GetSerialNumber();
        void SetProductID(string id);
        string GetProductID();
        string GetBoardRev();
        void SetMotorInitPosition(MotorCh motorCh, int position);
        int GetMotorInitPosition(MotorCh motorCh);
        void SetMotorInitSpeed(MotorCh motorCh, MotorSpeed speed);
        MotorSpeed GetMotorInitSpeed(MotorCh motorCh);
        /// <summary>
        /// Keyed by motor channel and a plain integer position index rather than a per-axis
        /// position enum.
        /// </summary>
        void SetMotorPositionPulse(MotorCh motorCh, int position, int pulse);
        int GetMotorPositionPulse(MotorCh motorCh, int position);
        /// <summary>
        /// Lens X and Y offsets and the observation pulse are all keyed by an integer lens
        /// position.
        /// </summary>
        void SetObjLensOffsetX(int lensPosition, int offsetX);
        int GetObjLensOffsetX(int lensPosition);
        void SetObjLensOffsetY(int lensPosition, int offsetY);
        int GetObjLensOffsetY(int lensPosition);
        void SetObjObsPulse(int lensPosition, int obsPulse);
        int GetObjObsPulse(int lensPosition);
        void SetSensorPower(SensorID sensorID, OnOff onOff);
        OnOff GetSensorPower(SensorID sensorID);
        void SetLCFan(OnOff onOff);
        OnOff GetLCFan();

        /// <summary>
        /// 最近のエラー
        /// </summary>
        /// <param name="errorCh"></param>
        /// <returns></returns>
        string GetLastErrorID(ErrorCh errorCh);

        string GetAlarm();

        /// <summary>
        /// The control for status of Interlock 
        /// </summary>
        /// <param name="doorLock"></param>
        void SetDoorLock(DoorLock doorLock);

        /// <summary>
        /// The request of status of Interlock
        /// </summary>
        /// <returns></returns>
        DoorLock GetDoorLock();

        void OpenDoor(CoverDoorCh doorCh);

        void SetDoorHistory(CoverDoorCh doorCh, DoorHistory hist);
        DoorHistory GetDoorHistory(CoverDoorCh doorCh);

        void SetSafeMode(OnOff onOff);
        OnOff GetSafeMode();
        void SetInt(int integer);
        int GetInt();
        void ExecSelfTest();
        OnOff GetDigitalSensorStatus(DigitalSensorID sensorID);
        float GetAnalogSensorStatus(AnalogSensorID sensorID);
        void SetIndicator(IndicatorColor color, IndicatorPattern pattern);
        /// <summary>
        /// Returns the colour and the pattern together as one tuple, matching the two arguments of
        /// SetIndicator.
        /// </summary>
        Tuple<IndicatorColor, IndicatorPattern> GetIndicator();
        void SetLED(OnOff onOff);
        OnOff GetLED();
        void SetLEDIntensity(int intensity);
        int GetLEDIntensity();
        void SetCameraPower(OnOff onOff);
        OnOff GetCameraPower();
        string GetVersion();
        string GetBuildTime();
        void MountTip();
        void ReleaseTip(TipReleasePosition place);
        /// <summary>
        /// canId addresses one slave board by number, and GetSlaveUpdateMode reads that board's
        /// mode back.
        /// </summary>
        void SetSlaveUpdateMode(int canId, SlaveMode mode);
        SlaveMode GetSlaveUpdateMode(int canId);
        void ResetMasterCPU(ResetMode mode);
        /// <summary>
        /// MotorInitMode chooses OriginOnly (0) or IdlingPosition (1) for the motor initialisation.
        /// </summary>
        void InitAllMotor(MotorInitMode mode);
        void SetAxisCheck(OnOff onOff);
        OnOff GetAxisCheck();

    }
}
