using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The engineering tool's panels on the device emulator: the serial console's link and the command
    /// service's stage arrows.
    /// </summary>
    public class EngineeringToolPanelTests : DeviceManagerSite
    {
        /// <summary>
        /// The default CQV's devices made on the emulator's link, with the system idle.
        /// </summary>
        DeviceCQVManager IdleCqvDevices(out EquipmentConfiguration eq, out TestSiteEmulatedSerialPort port)
        {
            eq = Saved(EquipmentConfiguration.GenDefaultCQV());
            var mgr = new DeviceCQVManager { Equipment = eq };
            var remote = OpenLink();
            mgr.CreateDeviceObjects(remote, true);
            port = Emulator(remote);
            Reply(port, "SYS_STATE,1", ((int)Welbetor.LS.ICM.Devices.DeviceInterface.SystemState.Idle).ToString());
            return mgr;
        }

        /// <summary>
        /// A line typed in the serial console goes out as it is and its reply comes back whole
        /// (the console's view model and its script sender name WPF types Mono lacks, so the test
        /// takes the link call they make for each line).
        /// </summary>
        [Fact]
        public void SerialConsoleLineGetsTheDevicesReply()
        {
            var remote = OpenLink();
            Reply(Emulator(remote), "SYS_STATE,1", "2");

            Assert.Equal("SYS_STATE,1,OK,2", remote.TrySendBaseCommandFromSerialComTool("SYS_STATE,1,?"));
            Assert.Equal("SYS_MODE,1,OK", remote.TrySendBaseCommandFromSerialComTool("SYS_MODE,1,3"));
            Assert.Equal("3", Emulator(remote).EmurateParams.CommandDictionary["SYS_MODE,1"].ResStr);
        }

        [Fact]
        public void StageArrowStepReachesTheEmulatedStageOnlyInsideAWell()
        {
            var mgr = IdleCqvDevices(out var eq, out var port);
            Reply(port, "ST_MOVE,0", "0,0");

            var panel = new CommandServiceViewModel(eq, mgr, CommandServiceSetting.GenDefaultCQV());
            Reply(port, "ST_MOVE,0", "1000,0");
            panel.RatioChangeCommand.Execute("1000");
            panel.XYMoveCommand.Execute("Right");

            Assert.Equal("1000,0", port.EmurateParams.CommandDictionary["ST_MOVE+,0"].ResStr);

            // The centre slide is 10 mm wide (25000 pulses each side at 0.2 um per pulse): a step
            // that would leave it is not sent.
            panel.RatioChangeCommand.Execute("24500");
            panel.XYMoveCommand.Execute("Right");
            Assert.Equal("1000,0", port.EmurateParams.CommandDictionary["ST_MOVE+,0"].ResStr);
            panel.XYMoveCommand.Execute("Left");
            Assert.Equal("-24500,0", port.EmurateParams.CommandDictionary["ST_MOVE+,0"].ResStr);
        }

        /// <summary>
        /// The CQV jig shifts the dish (well 1) by 122500 pulses at 0.1 um (61250 here) in Y, on the
        /// side the stage's Y direction gives (here reversed, X not): at the dish's centre an arrow
        /// step stays inside it and reaches the stage.
        /// </summary>
        [Fact]
        public void ArrowStepInsideTheJigsDishFollowsTheStagesYDirection()
        {
            KeepStageStatics();
            var mgr = IdleCqvDevices(out var eq, out var port);
            Reply(port, "AT_TYPE,2", "111100");
            Reply(port, "ST_MOVE,0", "-185000,61250");
            Welbetor.LS.ICM.Model.Models.FieldStageWrap.IsReverseXOffset = false;
            Welbetor.LS.ICM.Model.Models.FieldStageWrap.IsReverseYOffset = true;

            var panel = new CommandServiceViewModel(eq, mgr, CommandServiceSetting.GenDefaultCQV());
            panel.XMotorOutput = -185000;
            panel.YMotorOutput = 61250;
            panel.RatioChangeCommand.Execute("1000");
            panel.XYMoveCommand.Execute("Right");

            Assert.Equal("1000,0", port.EmurateParams.CommandDictionary["ST_MOVE+,0"].ResStr);
        }
    }
}
