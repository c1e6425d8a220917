using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ISystemUtilitys: the members its callers use, implemented by DeviceUtility (014).
    /// </summary>
    public interface ISystemUtilitys
    {
        int GetAlarmID();
        String GetBoardRev();
        float GetCO2ConcentrationFromJIG();
        int GetCompInit();
        OnOff GetDigitalSensorState(DigitalSensor sensor);
        string GetFirmBuildTime();
        int GetINT(int timeout);
        /// <summary>
        /// Colour and pattern come back as one pair so they are read together, matching the single
        /// setter SetIndicatorState.
        /// </summary>
        Tuple<IndicatorColor, IndicatorPattern> GetIndicatorState();
        int GetInterlock();
        DoorLock GetIsDoorLocked();
        String GetLaserSn(int ch);
        int GetLaserThreshH(int ch);
        int GetLaserThreshL(int ch);
        int GetLaserType(int ch);
        int GetMotorExist(int ch);
        int GetMotorInitPos(int ch);
        int GetMotorInitSpeed(int ch);
        /// <summary>
        /// pos selects a position index on motor ch, and the result is the pulse stored for that
        /// pair. SetMotorPosPulse writes the same pair.
        /// </summary>
        int GetMotorPosPulse(int ch, int pos);
        int GetObjLensObsPlus(int ch);
        int GetObjLensOffsetX(int ch);
        int GetObjLensOffsetY(int ch);
        String GetProductID();
        int GetSafeMode();
        DoorHistory GetSampleDoorOpenHistory();
        string GetSerialNumber();
        String GetSn();
        OnOff GetSubsystemControlBoardConnectionState(SubsystemBoardID id);
        SystemState GetSystemState();
        string GetSystemVersion();
        float GetTemperatureFromJIG(EnvironMeasureJigTempSensor sensor);
        Exist GetUniformizerExist();
        /// <summary>
        /// The argument is a laser type number, the kind GetLaserType returns, not a channel index.
        /// </summary>
        bool IsLaserNone(int laserTypeNo);
        bool IsLegacyTypeLaser(int laserTypeNo);
        /// <summary>
        /// LoadMemory and SaveMemory take no channel, so each acts on the whole stored set at once.
        /// </summary>
        void LoadMemory();
        void PushDoorBotton();
        void SaveMemory();
        void SetEnableInit(int param);
        void SetINT(int param);
        void SetIndicatorState(IndicatorColor color, IndicatorPattern pattern);
        void SetIsDoorLocked(DoorLock doorLock);
        void SetLaserSn(int ch, string param);
        void SetLaserThreshH(int ch, int param);
        void SetLaserThreshL(int ch, int param);
        void SetLaserType(int ch, int param);
        void SetMotorExist(int ch, int param);
        void SetMotorPosPulse(int ch, int pos, int pulse);
        void SetObjLensObsPlus(int ch, int param);
        void SetObjLensOffsetX(int ch, int param);
        void SetObjLensOffsetY(int ch, int param);
        void SetSafeMode(int param);
        void SetSampleDoorOpenHistory(DoorHistory history);
        void SetSubsystemControlBoardConnectionState(SubsystemBoardID id, OnOff onOff);
        void SetUniformizerExist(Exist uniformizerExist);
        int StageIncubatorTemperatureTableType { get; set; }
    }
}
