using System.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The SS2K door panel on the emulated handling link: each door shows the interlock of its own
    /// sensor.
    /// </summary>
    public class SS2kDoorTests : DeviceManagerSite
    {
        [Fact]
        public void EachDoorShowsTheInterlockSensorOfItsOwnNumber()
        {
            var ss = OpenHandlingManager(out var remote);
            var port = Emulator(remote);
            Reply(port, "SYS_SENSOR,11", "0");
            Reply(port, "SYS_SENSOR,12", "1");
            Reply(port, "SYS_SENSOR,13", "0");

            // The panel's moves report errors in WPF message boxes; its sensor monitor does not,
            // so the test reads the interlock through the monitor.
            var panel = new SS2kDoorViewModel(null, ss) { IsToggleClicked = true };
            this.Cleanup.Insert(0, () => panel.IsToggleClicked = false);
            panel.GetSensorContinuouslyCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => panel.InterlockStatus == "Locked", 5000));

            panel.SelectedDoor = CoverDoorCh.Incubator;
            Assert.True(SpinWait.SpinUntil(() => panel.InterlockStatus == "Free", 5000));
        }
    }
}
