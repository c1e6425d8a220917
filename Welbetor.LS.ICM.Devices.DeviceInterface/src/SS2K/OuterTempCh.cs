/*
 * Eight outer temperature channels, 1 to 8, chosen per thermo board by SetOuterTempCh.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum OuterTempCh
    {
        Ch1 = 1,
        Ch2 = 2,
        Ch3 = 3,
        Ch4 = 4,
        Ch5 = 5,
        Ch6 = 6,
        Ch7 = 7,
        Ch8 = 8,
    }
}
