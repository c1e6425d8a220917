using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The engineering tool on an ICM, whose device manager has none of the CQ's extended devices:
    /// App's steps once the serial link opens, on the device emulator (App's dummy setting names
    /// the ICM emulator port, whose editor window needs WPF, so the emulator's misc-device name is
    /// taken; it answers in the SS2000's form, with the value in field 3, as the factory sets for the
    /// SS2000's emulator). The motor panel's view model holds WPF types and is left out.
    /// </summary>
    public class EngineeringToolIcmTests : DeviceManagerSite
    {
        EngineeringToolViewModel Start()
        {
            var eq = Saved(EquipmentConfiguration.GenDefaultICM());
            var provider = new EquipmentProvider { Config = eq };
            var mgr = (DeviceICMManager)DeviceManagerFactory.Create(provider);
            mgr.ReturnParam1 = 3;
            mgr.CreateDeviceObjects(OpenLink(), true);
            mgr.ConnectOtherDevice();
            var etvm = EngineeringToolViewModel.Current;
            etvm.Configration = eq;
            etvm.InitializeDevice(mgr, provider, true);
            etvm.CommandServiceViewModel = new CommandServiceViewModel(eq, mgr, CommandServiceSetting.GenDefault());
            etvm.VersionInfoViewModel = new VersionInfoViewModel(mgr, false);
            etvm.WaterSupplyViewModel = new WaterSupplyViewModel(mgr);
            etvm.EnvironmentInspectionViewModel = new EnvironmentInspectionViewModel(mgr, false, true, provider.EnvironmentCalibration);
            etvm.InitializeContent(false, true);
            return etvm;
        }

        [Fact]
        public void PanelsStart_TheCommandServiceIsNotIdle_AndWaterSupplyIsNotOffered()
        {
            var etvm = Start();

            Assert.False(etvm.CommandServiceViewModel.IsIdle);
            Assert.False(etvm.CommandServiceViewModel.IsEnableMotorControl);
            Assert.Contains("CommandService", etvm.MenuListItem);
            Assert.Contains("EnvironmentInspection", etvm.MenuListItem);
            Assert.DoesNotContain("WaterSupply", etvm.MenuListItem);
        }

        [Fact]
        public void VersionUpdateReadsTheMainUnit_LeavesTheCQBoardsEmpty_AndReleasesTheMenu()
        {
            var etvm = Start();
            var port = Emulator(etvm.VersionInfoViewModel.DeviceManager.RemoteDevice);
            Reply(port, "SYS_VER,1", "S1");

            etvm.VersionInfoViewModel.UpdateCommand.Execute(null);

            Assert.Equal("S1", etvm.VersionInfoViewModel.SystemVersion);
            Assert.Equal(string.Empty, etvm.VersionInfoViewModel.MotorControlCPU1);
            Assert.True(etvm.IsMenuEnabled);
        }

        [Fact]
        public void EnvironmentPortChoiceCannotOpenTheCheckerBoard()
        {
            var panel = Start().EnvironmentInspectionViewModel;

            panel.SetComInfo("COM1", 115200);

            Assert.Equal("Can't open", panel.StateOfInspection);
            Assert.False(panel.IsEnabledInspectStart);
        }
    }
}
