using System;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DeviceManager;

namespace Welbetor.LS.ICM.PDCalibrationTool
{
    /// <summary>
    /// View model of the main window: holds the equipment and the devices that App created and
    /// checks that the laser power monitor (the photodiode to calibrate) can be reached.
    /// </summary>
    public class PDCalibrationToolViewModel : ViewModelBase
    {
        private EquipmentProvider equipmentProvider;
        private EquipmentConfiguration equipmentConfiguration;
        private IDeviceManageable deviceManager;

        public PDCalibrationToolViewModel(EquipmentProvider equipmentProvider, EquipmentConfiguration equipmentConfiguration, IDeviceManageable deviceManager)
        {
            this.equipmentProvider = equipmentProvider;
            this.equipmentConfiguration = equipmentConfiguration;
            this.deviceManager = deviceManager;
        }

        /// <summary>
        /// False with the reason in ex when the device manager holds no laser power monitor.
        /// </summary>
        public bool Initalize(out Exception ex)
        {
            ex = null;
            if (this.deviceManager == null || this.deviceManager.DeviceLaserPowerMonitor == null)
            {
                ex = new InvalidOperationException("The laser power monitor is not connected.");
                return false;
            }
            return true;
        }
    }
}
