 
/*
 * Laser sensor command codes, with read codes 0x21 to 0x26 and setting codes reaching 0x86.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum LaserSensorCommand : int
    {
        ReadError = 0x21,
        ReadPV = 0x25,
        ReadRV = 0x26,
        InputTiming = 0x39,
        LaserPower = 0x3A,
        MeasureMode = 0x82,
        Direction = 0x83,
        SetHoldType = 0x86,
        SettingCheck = 0x32,
    }
}
