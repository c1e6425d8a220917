using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.ViewModels;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The device connection shown in the main window.
    /// </summary>
    public class ConnectionManagerViewModel : ViewModelBase
    {
        public ConnectionManager Source { get; set; }

        public MeasurementContextViewModel MeasurementContextViewModel { get; set; }
    }
}
