 
/*
 * Utility box board offering fan status per channel as a raw int, safe mode, LEDs per LedCh,
 * serial and product IDs, memory load and save, version and build time.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IUtilityBoxSS2K
    {

        int GetCoolingFanStatus(CoolingFanStatusCh statusCh);

        void SetSafeMode(OnOff onOff);

        OnOff GetSafeMode();

        void SetLED(LedCh ledCh, OnOff onOff);

        OnOff GetLED(LedCh ledCh);

        void SetSerialNumber(string serial);

        string GetSerialNumber();

        void SetProductID(string id);

        string GetProductID();

        void SaveMemory();
        void LoadMemory();
        void LoadInit();
        string GetVersion();
        string GetBuildTime();
    }
}
