/*
 * Laser type codes 0 to 4; laserNone is 0 and so the default value.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public enum EICMLaserTypeRevNum
    {
        laserNone = 0x00,
        L405rev0 = 0x01,
        L488rev0 = 0x02,
        L561rev0 = 0x03,
        L640rev0 = 0x04
    }
}
