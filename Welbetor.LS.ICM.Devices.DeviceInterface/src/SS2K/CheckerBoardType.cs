/*
 * Picks the incubator or sample-rack board that each ICheckerBoard call reads or resets.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum CheckerBoardType
    {
        Incubator = 0,
        SampleRack = 1,
    }
}
