using System;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.PDCalibrationTool;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The calibration tool's view model as its App builds it: the device manager picked for the
    /// equipment, its devices made over the emulator link (dummy serial devices).
    /// </summary>
    public class PDCalibrationToolViewModelTests : DeviceManagerSite
    {
        [Fact]
        public void InitialisesOnTheEmulatedDeviceAndRefusesWithoutDevices()
        {
            var config = Saved(EquipmentConfiguration.GenDefaultICM());
            var provider = new EquipmentProvider { Config = config };
            var deviceManager = DeviceManagerFactory.Create(provider);
            deviceManager.CreateDeviceObjects(OpenLink(), true);
            deviceManager.ConnectOtherDevice();

            Assert.True(new PDCalibrationToolViewModel(provider, config, deviceManager).Initalize(out Exception ex));
            Assert.Null(ex);

            // Devices not yet made: no laser power monitor to calibrate.
            Assert.False(new PDCalibrationToolViewModel(provider, config, DeviceManagerFactory.Create(provider)).Initalize(out ex));
            Assert.NotNull(ex);
        }

        [Fact]
        public void MissingSystemSettingFailsTheLoadThatStartupReports()
        {
            // App's startup reports "It can't find SystemSetting.xml" and shuts down when this load throws.
            string path = System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "SystemSetting.xml");
            Assert.ThrowsAny<Exception>(() => SystemSetting.Load(path));
        }
    }
}
