/*
 * Initial pressure source, either Syringe (0) or Regulator (1).
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum InitialPressType
    {
        Syringe = 0,
        Regulator = 1,
    }
}
