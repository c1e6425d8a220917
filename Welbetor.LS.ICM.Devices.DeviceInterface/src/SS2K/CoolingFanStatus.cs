 
/*
 * Fan health as ITCCoolingFan.GetStatus reports it, with zero meaning normal.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum CoolingFanStatus
    {
        Normal = 0,
        Error = 1,
    }
    
}
