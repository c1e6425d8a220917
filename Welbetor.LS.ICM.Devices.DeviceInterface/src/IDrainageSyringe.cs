using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IDrainageSyringe: the members its callers use, implemented by DrainageSyringe (014).
    /// </summary>
    public interface IDrainageSyringe
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        int GetResponseDelay();
        string GetVersion();
    }
}
