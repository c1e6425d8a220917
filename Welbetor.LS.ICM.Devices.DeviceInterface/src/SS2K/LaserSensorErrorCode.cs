 
/*
 * Codes the laser sensor replies with. IllegalCommand is 0, so a zero code maps to it.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum LaserSensorErrorCode : int
    {
        IllegalCommand = 0x00,
        DataLength = 0x14,
        NumberOfParameter = 0x15,
        InvalidParameter = 0x16,
        Communication = 0x1D,
        InvalidCommandID = 0x41,
        Line = 0x42,
        RWSwitch = 0x43,
    }
}
