/*
 * Amplifier error bits that combine, so OverCurrent together with Head gives 0x01 | 0x04 = 0x05.
 */
using System;
 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// With Flags, ToString lists every set member.
    /// </summary>
    [Flags]
    public enum LaserSensorAmpError : int
    {
        OverCurrent = 0x01,
        EEPROM = 0x02,
        Head = 0x04,
        Laser = 0x0080,
        Model = 0x0100,
        Communication = 0x0800,
        NumberOfUnit = 0x1000,    //TTime Controller°n╣─╣╚╣/╣[╣├╣├╣╠80A0
        Calculation = 0x2000,
    }
}
