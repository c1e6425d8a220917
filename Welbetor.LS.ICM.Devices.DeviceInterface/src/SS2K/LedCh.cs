/*
 * LED channels for IUtilityBoxSS2K SetLED and GetLED, numbered from one.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum LedCh
    {
        Power = 1,
        MinUnit = 2,
        GasMixer = 3,
        Ready = 4,
        Emission = 5,
    }
}
