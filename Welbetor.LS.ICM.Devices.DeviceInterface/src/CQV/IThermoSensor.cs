/*
 * Value sets for the temperature, water-lens, filter-wheel, syringe, stage, door, lifter and valve
 * parts of the unit. IWaterImmersionLens takes several of them as typed arguments (WILCondition,
 * WILActionMode, WILState, Syringe, WILMgnification, WILSyringeActionMode), and
 * IWaterSupplySyringe takes Backlash. Several position enums add Error = -1 below their 0-based
 * positions.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.CQV
{
    /// <summary>
    /// Sensors run 1 to 17 in declaration order; Chamber (10) and Ambient (16) are the two values
    /// for which AnalogHeaterID has no member.
    /// </summary>
    public enum ThermoSensorID
    {
        ObjLens1 = 1,
        ObjLens2,
        ObjLens3,
        ObjLens4,
        ObjLens5,
        ObjLens6,
        TopStage1,
        TopStage2,
        TopStage3,
        Chamber,
        MiddleStage1,
        MiddleStage2,
        BottomStage1,
        BottomStage2,
        BottomStage3,
        Ambient,
        HumidificationBlock,
    }

    /// <summary>
    /// Board6 is set to 6 explicitly, so no member has the value 5.
    /// </summary>
    public enum ThermoBoardID
    {
        Board1 = 1,
        Board2,
        Board3,
        Board4,
        Board6 = 6,
    }

    /// <summary>
    /// MotorControl1 to 7 take 1 to 7 and TemperatureControl1 to 6 take 8 to 13, so
    /// FilterSlaveBoard, WIL and WaterSupply fall to 14, 15 and 16 by implicit numbering; inserting
    /// a member before them shifts those values.
    /// </summary>
    public enum SubsystemBoardID
    {
        MotorControl1 = 1,
        MotorControl2,
        MotorControl3,
        MotorControl4,
        MotorControl5,
        MotorControl6,
        MotorControl7,
        TemperatureControl1,
        TemperatureControl2,
        TemperatureControl3,
        TemperatureControl4,
        TemperatureControl5,
        TemperatureControl6,
        // Sub-boards the engineering tool (019) reads the connection state of; no file gives their numbers.
        FilterSlaveBoard,
        WIL,
        WaterSupply,
    }

    public enum EnvironMeasureJigTempSensor
    {
        Temperature = 1,
        Thermistor1,
        Thermistor2,
        Thermistor3,
        Thermistor4,
        Thermistor5,
    }

    /// <summary>
    /// NONE is 0 and Normal to Refill are 1 to 4; the members after Refill follow as 5 to 9 (Insert
    /// 5 through RequestFill 9).
    /// </summary>
    public enum WILActionMode
    {
        NONE = 0,
        Normal = 1,
        SampleFrame,
        Disposal,
        Refill,
        // The water-lens actions the action items send; no file gives their device codes.
        Insert,
        ReInsert,
        Drain,
        Dry,
        RequestFill,
    }

    /// <summary>
    /// Because SUSPENDED is -1, DISABLE is 0 and so the default value, READY is 1, ENABLE 2 and
    /// Undefined 3.
    /// </summary>
    public enum WILCondition
    {
        SUSPENDED = -1,
        DISABLE,
        READY,
        ENABLE,
        // Setup state not yet defined, as the engineering tool (019) reads it; no file gives its code.
        Undefined,
    }

    /// <summary>
    /// UNFILLED is 0, the default; IWaterImmersionLens reads and writes this per WIL lens.
    /// </summary>
    public enum WILState
    {
        UNFILLED,
        FILLED
    }

    /// <summary>
    /// Origin is 0 and FilterN has the value N for N from 1 to 10, so a slot number casts directly
    /// to its member; Error is -1.
    /// </summary>
    public enum FWPosition
    {
        Origin,
        Filter1,
        Filter2,
        Filter3,
        Filter4,
        Filter5,
        Filter6,
        Filter7,
        Filter8,
        Filter9,
        Filter10,
        Error = -1
    }

    /// <summary>
    /// Numbered 1 to 3; IWaterImmersionLens keys its timing, syringe, loop and delay settings by
    /// this value.
    /// </summary>
    public enum WILMgnification
    {
        WIL20xW = 1,
        WIL40xW,
        WIL60xW
    }

    /// <summary>
    /// Starts at 1, and shares names with WILActionMode at other values: Normal is 3 here but 1
    /// there, so casting one enum to the other by number gives a different member, e.g.
    /// WILActionMode.Normal (1) becomes MechanismReady.
    /// </summary>
    public enum WILSyringeActionMode
    {
        MechanismReady = 1,
        LensReady,
        Normal,
        SampleFrame,
        Disposal,
        Refill,
        LensCleanUp,
        MechanismCleanUp
    }

    /// <summary>
    /// The numeric values are -1, 0 and +1.
    /// </summary>
    public enum Backlash
    {
        CCW = -1,
        NONE,
        CW
    }

    public enum FluidMoveDir
    {
        Forward,
        Backward
    }

    /// <summary>
    /// Starts at 1; IWaterImmersionLens uses it to choose the syringe for reset thresholds,
    /// movement, speed and reset.
    /// </summary>
    public enum Syringe
    {
        SupplySide = 1,
        DrainageSide
    }

    /// <summary>
    /// Origin is 0 and QNml has the value N+1 (Q0ml is 1, Q7ml is 8); Error is -1.
    /// </summary>
    public enum SyringePosition
    {
        Origin,
        Q0ml,
        Q1ml,
        Q2ml,
        Q3ml,
        Q4ml,
        Q5ml,
        Q6ml,
        Q7ml,
        Error = -1
    }

    /// <summary>
    /// Positions take 0 to 11 in order, with AttachmentKindExistID1 to 6 at 4 to 9; Error is -1.
    /// </summary>
    public enum StagePosition
    {
        Origin,
        Observation,
        Unload,
        AttachmentExist,
        AttachmentKindExistID1,
        AttachmentKindExistID2,
        AttachmentKindExistID3,
        AttachmentKindExistID4,
        AttachmentKindExistID5,
        AttachmentKindExistID6,
        PlateExist,
        UnloadObjLens,
        Error = -1
    }

    public enum SampleInstallState
    {
        UnMount,
        NormalInstall,
        AbnormalInstall,
        SensorError
    }

    public enum CSUDiskRefugePosition
    {
        Origin,
        ViaDisk,
        BypassDisk,
    }

    /// <summary>
    /// Same three positions at 0 to 2 as CSUDiskRefugePosition, but only this enum adds Error = -1.
    /// </summary>
    public enum CSUDiskEscapePosition
    {
        Origin,
        ViaCSUDisk,
        BypassCSUDisk,
        Error = -1
    }

    public enum ErrorCh
    {
        PreviousOne,
        Latest = 1
    }

    public enum OuterTempCh
    {
        Ch1 = 1,
        Ch2,
        Ch3,
        Ch4,
        Ch5,
        Ch6,
        Ch7,
        Ch8
    }

    public enum SampleDoorPosition
    {
        Origin,
        Close,
        Open,
        Error = -1
    }

    public enum SampleLifterPosition
    {
        Origin,
        Observation,
        Unload,
        Error = -1
    }

    /// <summary>
    /// The named valves take 1 to 7 by order, Ch_17 is 17 and Unknown is 0, so
    /// default(SolenoidValveCh) is Unknown although it is declared last.
    /// </summary>
    public enum SolenoidValveCh
    {
        WaterSupplySyringe1 = 1,
        WaterSupplySyringe2,
        WaterSupplySyringe3,
        DrainageSyringe1,
        DrainageSyringe2,
        Ejector,
        Humidification,
        // The water-supply panel's channel 17 (019 WaterSupplyViewModel).
        Ch_17 = 17,
        // A value outside the valve list (019 CommandServiceViewModel leaves it out).
        Unknown = 0,
    }

    public enum SolenoidValvePort
    {
        PortA = 0,
        PortB = 1
    }
}
