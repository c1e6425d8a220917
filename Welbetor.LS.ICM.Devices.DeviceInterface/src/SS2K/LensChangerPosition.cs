 
/*
 * Lens slots 1 to 6 plus PowerMonitor at 7, with Origin 0 and Error -1.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum LensChangerPosition
    {
        Origin = 0,
        Lens1 = 1,
        Lens2 = 2,
        Lens3 = 3,
        Lens4 = 4,
        Lens5 = 5,
        Lens6 = 6,
        PowerMonitor = 7,
        Error = -1,
    }
}
