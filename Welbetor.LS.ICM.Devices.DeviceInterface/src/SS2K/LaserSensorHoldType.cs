 
/*
 * Hold modes 0 to 5 for the laser sensor, matching the SetHoldType command.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum LaserSensorHoldType : int
    {
        SampleHold = 0x00,
        PeakHold = 0x01,
        BottomHold = 0x02,
        PeakToPeakHold = 0x03,
        AutoPeakHold = 0x04,
        AutoBottomHold = 0x05,
    }
}
