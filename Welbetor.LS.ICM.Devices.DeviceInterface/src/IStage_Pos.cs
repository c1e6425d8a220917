namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Values number from 0 in declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum IStage_Pos
    {
        CLOSE,
        OPEN,
        IN,
        REMV,
        WORK,
        LENSCHANGE,
        Center,
        Center_Origin,
        Slide,
        WELL_1,
        ObjectivePlace
    }
}
