 
/*
 * Sensor direction for SetDirection, where Top is 0 and Bottom is 1.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum LaserSensorDirection : int
    {   //Àª╝╔Àª╝╔_¼o
        Top = 0x00,
        Bottom = 0x01,
    }
}
