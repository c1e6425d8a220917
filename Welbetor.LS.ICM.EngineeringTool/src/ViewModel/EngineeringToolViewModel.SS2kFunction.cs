/*
 * Sets up and routes the SS2000 handling pages of the engineering tool. InitializeSSkViewModel
 * creates the handling device objects on the main remote device, creates the eight page view
 * models only for an SS2000 handling machine, and gives the serial communication tool its list of
 * serial devices. RefreshMenuItemSS2000 adds the matching menu labels, and SelectNextContentSS2k
 * maps those same labels back to the created view models. The label strings in the two methods
 * must match exactly.
 */
using System.Linq;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class EngineeringToolSS2kViewModel : ViewModelBase
    {
        public SS2kFirmViewModel SS2kFirmViewModel { get; set; }
        public SS2kMotorViewModel SS2kMotorViewModel { get; set; }
        public SS2kDoorViewModel SS2kDoorViewModel { get; set; }
        public SS2kSampleRackViewModel SS2kSampleRackViewModel { get; set; }
        public SS2kTipRackViewModel SS2kTipRackViewModel { get; set; }
        public SS2kPressureViewModel SS2kPressureViewModel { get; set; }
        public SS2kTemperatureViewModel SS2kTemperatureViewModel { get; set; }
        public SS2kCleaningViewModel SS2kCleaningViewModel { get; set; }


        #region //----SS2000-----
        internal void InitializeSSkViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable handlingDeviceManager
            , EquipmentProvider equipmentProvider, SettingProvider settingProvider, SerialComToolViewModel serialComToolViewModel)
        {
            // Device objects are created for every machine type, so the serial device list below
            // is always built even when no SS2000 page exists.
            handlingDeviceManager.CreateDeviceObjects(deviceManager.RemoteDevice);
            if (equipmentProvider.HandlingMachineType.IsSS2000())
            {
                this.SS2kFirmViewModel = new SS2kFirmViewModel(deviceManager, handlingDeviceManager);
                this.SS2kMotorViewModel = new SS2kMotorViewModel(deviceManager, handlingDeviceManager);
                this.SS2kDoorViewModel = new SS2kDoorViewModel(deviceManager, handlingDeviceManager);
                this.SS2kSampleRackViewModel = new SS2kSampleRackViewModel(deviceManager, handlingDeviceManager);
                // The tip rack page also gets the equipment provider, and the cleaning page also
                // gets the system settings.
                this.SS2kTipRackViewModel = new SS2kTipRackViewModel(deviceManager, handlingDeviceManager, equipmentProvider);
                this.SS2kPressureViewModel = new SS2kPressureViewModel(deviceManager, handlingDeviceManager);
                this.SS2kTemperatureViewModel = new SS2kTemperatureViewModel(deviceManager, handlingDeviceManager);
                this.SS2kCleaningViewModel = new SS2kCleaningViewModel(deviceManager, handlingDeviceManager, settingProvider.System, equipmentProvider);
            }

            // OfType keeps only RemoteDeviceSerial instances, which drops nulls and any other
            // device type. The order is handling device, gas mixer, then laser sensor.
            serialComToolViewModel.RemoteDevices = new object[]
            {
                handlingDeviceManager.RemoteDevice,
                handlingDeviceManager.GasMixer.GetDevice(),
                handlingDeviceManager.LaserSensor.GetDevice()
            }.OfType<RemoteDeviceSerial>().ToArray();
        }

        /// <summary>
        /// Returns null for an unknown label, and also for a known one on a machine that is not
        /// SS2000, because those view models were never created. "TipLoader" maps to the tip rack
        /// page and "CollectionLoader" to the sample rack page.
        /// </summary>
        internal object SelectNextContentSS2k(string value)
        {
            object content = null;
            switch (value)
            {
                case "SS2K: Firm":
                    content = this.SS2kFirmViewModel;
                    break;
                case "SS2K: Motors":
                    content = this.SS2kMotorViewModel;
                    break;
                case "SS2K: Door":
                    content = this.SS2kDoorViewModel;
                    break;
                case "SS2K: TipLoader":
                    content = this.SS2kTipRackViewModel;
                    break;
                case "SS2K: CollectionLoader":
                    content = this.SS2kSampleRackViewModel;
                    break;
                case "SS2K: Pressure":
                    content = this.SS2kPressureViewModel;
                    break;
                case "SS2K: Temperature":
                    content = this.SS2kTemperatureViewModel;
                    break;
                case "SS2K: Cleaning":
                    content = this.SS2kCleaningViewModel;
                    break;
            }
            return content;
        }

        /// <summary>
        /// Checks the configuration's handling machine type, and also leaves out CQ series
        /// machines. For SS2000 it replaces the two inspection entries with the SS2000 pages;
        /// List.Remove does nothing when an entry is not there.
        /// </summary>
        internal static void RefreshMenuItemSS2000(List<string> menuListItem, EquipmentConfiguration configration)
        {
            if (configration.HandlingMachineType.IsSS2000() && !configration.MachineType.IsCQSeries())
            {
                menuListItem.Add("SS2K: Firm");
                menuListItem.Add("SS2K: Motors");
                menuListItem.Add("SS2K: Door");
                menuListItem.Add("SS2K: TipLoader");
                menuListItem.Add("SS2K: CollectionLoader");
                menuListItem.Add("SS2K: Pressure");
                menuListItem.Add("SS2K: Temperature");
                menuListItem.Add("SS2K: Cleaning");
                menuListItem.Remove("EnvironmentInspection");
                menuListItem.Remove("TemperatureInspection");
            }
        }
        #endregion
    }
}
