 
/*
 * Selects the error GetLastErrorID returns. ARM implicitly takes 2 and TipRackCamera takes 3.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum ErrorCh
    {
        PreviousOne = 0,
        Latest = 1,
        ARM,
        TipRackCamera,
    }
    
}
