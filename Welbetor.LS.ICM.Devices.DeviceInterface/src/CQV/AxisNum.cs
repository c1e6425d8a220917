/*
 * Numbers the two axes from 1, so neither member is the enum default 0.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.CQV
{
    public enum AxisNum
    {
        Axis1 = 1,
        Axis2 = 2
    }
}
