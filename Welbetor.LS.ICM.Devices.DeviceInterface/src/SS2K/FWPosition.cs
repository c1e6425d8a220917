 
/*
 * Filter wheel slots for IFilterWheelSS2K, where each value equals its slot number 1 to 10, Origin
 * is 0 and Error is -1.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum FWPosition
    {
        Origin = 0,
        Filter1 = 1,
        Filter2 = 2,
        Filter3 = 3,
        Filter4 = 4,
        Filter5 = 5,
        Filter6 = 6,
        Filter7 = 7,
        Filter8 = 8,
        Filter9 = 9,
        Filter10 = 10,
        Error = -1,
    }
    
}
