using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Devices.DeviceManager;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// The "SS2K: Pressure" page. No file shows its controls, so it holds only the two device
    /// managers it is created with, like the other SS2K pages.
    /// </summary>
    public class SS2kPressureViewModel : ViewModelBase
    {
        public SS2kPressureViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable deviceManagerSS2k)
        {
            DeviceManager = deviceManager;
            HandlingDeviceManager = deviceManagerSS2k;
        }

        public IDeviceManageable DeviceManager { get; private set; }

        public IHandlingDeviceManageable HandlingDeviceManager { get; private set; }
    }
}
