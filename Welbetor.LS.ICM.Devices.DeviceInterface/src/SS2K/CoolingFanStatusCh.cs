 
/*
 * Selects front or back fan status for IUtilityBoxSS2K.GetCoolingFanStatus, numbered from one.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum CoolingFanStatusCh
    {
        Front = 1,
        Back = 2,
    }
    
}
