 
/*
 * Cover door stops for ICoverDoorSS2K, where Error is -1, outside the 0 to 2 stop range.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum CoverDoorPosition
    {
        Origin = 0,
        Close = 1,
        Open = 2,
        Error = -1,
    }
    
}
