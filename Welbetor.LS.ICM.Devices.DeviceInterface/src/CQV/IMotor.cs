/*
 * Plain value enums that identify motors, motor boards, water-immersion lenses and gas-mixer flow
 * channels, and name objective-lens positions and axis init modes.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.CQV
{
    public enum Exist
    {
        NotExist,
        Exist
    }

    public enum ObjLensPosition
    {
        Origin,
        RotateForLensChanger,
        EndOfObserve,
        RotateForLensChangerAdjustment,
        EscapeForObserve,
        StartOfObserve,
        /// <summary>
        /// Error is -1, below the positions Origin to StartOfObserve, which take 0 to 5.
        /// </summary>
        Error = -1
    }

    public enum WIL
    {
        WaterImmersionLens1 = 1,
        WaterImmersionLens2
    }

    public enum MotorBoardID
    {
        Board1 = 1,
        Board2,
        Board3,
        Board4,
        Board5,
        Board6,
        Board7
    }

    public enum MotorAxisInitMode
    {
        Origin,
        OriginAndDefaultPos,
        OriginMove,
        DefaultPos
    }

    public enum MotorID
    {
        StageX = 1,
        StageY,
        Z,
        LensChanger,
        /// <summary>
        /// MotorID values are not contiguous: with the jumps here, at FilterWheelFirst and at
        /// SampleLifter, nothing has 5, 7, 8 or 10 to 19.
        /// </summary>
        SampleDoor = 6,
        FilterWheelFirst = 9,
        SampleLifter = 20,
        CSUDiskRefuge,
        FilterWheelSecond,
        WaterSupplySyringe,
        DrainageSyringe,
        SplitDM
    }

    public enum GasMixerFlowCh
    {
        Ch1 = 1,
        Ch2
    }
}
