 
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
        // The X stop where the laser sensor reads the tip (the engineering tool's tip-rack panel, 019).
        PositionSensorX,
        // The X stop of the tip over the 10x lens, taught by the tip-rack panel's key teaching (019).
        PositionTip,
    }
    
}
