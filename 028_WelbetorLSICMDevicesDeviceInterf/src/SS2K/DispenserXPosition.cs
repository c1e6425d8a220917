 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Dispenser X stops. Origin is zero and the named stops run from one to four.
    /// </summary>
    public enum DispenserXPosition
    {
        Origin = 0,
        Default = 1,
        Escape = 2,
        Incubator = 3,
        Observation = 4,
        RackPosition,
        DispenserPosition,
    }
    
}
