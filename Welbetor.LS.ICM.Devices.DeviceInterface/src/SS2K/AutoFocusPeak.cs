 
/*
 * Numbers the two focus peaks whose pulse and ADU results IAutoFocus reads separately.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum AutoFocusPeak
    {
        Peak1 = 1,
        Peak2 =2,
    }
    
}
