using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The version panel reads each board's firmware version from the emulated CQV.
    /// </summary>
    public class VersionInfoTests : DeviceManagerSite
    {
        [Fact]
        public void UpdateReadsEachBoardAndTheSecondFilterWheelOnlyWhenItsMotorIsThere()
        {
            var mgr = new DeviceCQVManager { Equipment = Saved(EquipmentConfiguration.GenDefaultCQV()) };
            var remote = OpenLink();
            // Inserted first, so the gas mixer is disconnected before the cleanup steps already
            // registered run.
            this.Cleanup.Insert(0, () => mgr.DeviceGasMixer?.Disconnect());
            mgr.CreateDeviceObjects(remote, true);
            // Called after CreateDeviceObjects.
            mgr.ConnectOtherDevice();
            var port = Emulator(remote);
            Reply(port, "SYS_VER,1", "S1");
            Reply(port, "TC_VER,1", "T1");
            Reply(port, "TC_VER,6", "T6");
            Reply(port, "MT_VER,4", "M4");

            var panel = new VersionInfoViewModel(mgr);
            panel.UpdateCommand.Execute(null);

            Assert.Equal("S1", panel.SystemVersion);
            Assert.Equal("T1", panel.TemperatureControlCPU1);
            Assert.Equal("T6", panel.TemperatureControlCPU6);
            // Board 4 is not read while motor 22 is not reported present, so it stays empty.
            Assert.Equal(string.Empty, panel.MotorControlCPU4);
            // The menu is enabled again once the update finishes.
            Assert.True(EngineeringToolViewModel.Current.IsMenuEnabled);

            // The second filter wheel (motor 22, board 4) is read once the device reports it.
            Reply(port, "SYS_MOTOREXIST,22", "1");
            panel.UpdateCommand.Execute(null);
            Assert.Equal("M4", panel.MotorControlCPU4);
        }
    }
}
