using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The water-supply panel on the emulated CQV.
    /// </summary>
    public class WaterSupplyTests : DeviceManagerSite
    {
        WaterSupplyViewModel Panel(out TestSiteEmulatedSerialPort port)
        {
            var mgr = new DeviceCQVManager { Equipment = Saved(EquipmentConfiguration.GenDefaultCQV()) };
            var remote = OpenLink();
            mgr.CreateDeviceObjects(remote, true);
            port = Emulator(remote);
            return new WaterSupplyViewModel(mgr);
        }

        /// <summary>
        /// Draining turns valve channel 7 to the selected lens's port (lens 5: port A, lens 6: port B)
        /// and then starts the ejector.
        /// </summary>
        [Fact]
        public void DrainageRoutesValveSevenToTheSelectedLensBeforeTheEjectorStarts()
        {
            var panel = Panel(out var port);

            panel.IsObjectLens6Select = true;
            panel.Drainage.Execute("0");
            Assert.Equal("1", port.EmurateParams.CommandDictionary["SV_POS,7"].ResStr);
            Assert.Equal("1", port.EmurateParams.CommandDictionary["WIL_EJECTOR,1"].ResStr);

            panel.Drainage.Execute("1");
            Assert.Equal("0", port.EmurateParams.CommandDictionary["WIL_EJECTOR,1"].ResStr);

            panel.IsObjectLens6Select = false;
            panel.IsObjectLens5Select = true;
            panel.Drainage.Execute("0");
            Assert.Equal("0", port.EmurateParams.CommandDictionary["SV_POS,7"].ResStr);
        }

        /// <summary>
        /// Set-up asks a disabled immersion unit for Enable, the status reads it back, and clean-up
        /// asks for Disable.
        /// </summary>
        [Fact]
        public void SetupEnablesAndCleanupDisablesTheImmersionUnit()
        {
            var panel = Panel(out var port);
            Reply(port, "WIL_SETUP,1", "0");

            panel.WaterImmersionSetup.Execute(null);
            Assert.Equal("2", port.EmurateParams.CommandDictionary["WIL_SETUP,1"].ResStr);
            panel.WaterImmersionGetStatus.Execute(null);
            Assert.Equal("ENABLE", panel.WaterImmersionStatus);

            panel.WaterImmersionCleanup.Execute(null);
            Assert.Equal("0", port.EmurateParams.CommandDictionary["WIL_SETUP,1"].ResStr);
        }
    }
}
