using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The device managers connect their devices over the project's device emulator, reached by
    /// its misc-device port name (the emulator ports that open an editor window need WPF, which
    /// Mono lacks). The system folder (where the managers read SystemSetting.xml and
    /// EquipmentConfiguration.xml) and the user folder (the emulator's saved settings) are moved
    /// to a temporary folder while a test runs.
    /// </summary>
    public abstract class DeviceManagerSite : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "devmgr-" + Guid.NewGuid().ToString("N"));
        readonly string prevCompany = FolderUtil.Company;
        protected readonly List<Action> Cleanup = new List<Action>();

        protected DeviceManagerSite()
        {
            // An absolute company name puts both FolderUtil roots under the temporary folder.
            FolderUtil.Company = root;
            Directory.CreateDirectory(FolderUtil.GetSystemSettingFolder(true));
            ICMEmuCommandsMaker.SaveEmuCommands(new ICMEmurateParams
            {
                MachineName = "SS2000",
                Commands = new List<CmdResAct>(),
                LaserStates = new List<LaserState>
                {
                    new LaserState { ChannelNumber = 1 }, new LaserState { ChannelNumber = 2 },
                    new LaserState { ChannelNumber = 3 }, new LaserState { ChannelNumber = 4 },
                },
            });
        }

        public void Dispose()
        {
            this.Cleanup.ForEach(a => a());
            FolderUtil.Company = this.prevCompany;
            try { Directory.Delete(this.root, true); } catch { }
        }

        /// <summary>The configuration is saved where the managers read it again.</summary>
        protected static EquipmentConfiguration Saved(EquipmentConfiguration config)
        {
            config.Save(Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
            return config;
        }

        /// <summary>
        /// The settings put the stage directions and resolutions into the wrappers' statics, and an
        /// autofocus its Z zero; they are put back for the other tests.
        /// </summary>
        protected void KeepStageStatics()
        {
            bool reverseX = FieldStageWrap.IsReverseXOffset, reverseY = FieldStageWrap.IsReverseYOffset;
            decimal xyResolution = FieldStageWrap.MicronParPulse, zResolution = ZPositionMotorWrap.MicronParPulse;
            var wellCenter = FieldStageWrap.WellCenterOffset_mm;
            var afZero = ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm;
            this.Cleanup.Add(() =>
            {
                FieldStageWrap.IsReverseXOffset = reverseX;
                FieldStageWrap.IsReverseYOffset = reverseY;
                FieldStageWrap.MicronParPulse = xyResolution;
                ZPositionMotorWrap.MicronParPulse = zResolution;
                FieldStageWrap.WellCenterOffset_mm = wellCenter;
                ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = afZero;
                ZPositionMotorWrap.CurrentObjectiveLensDevice = null;
            });
        }

        /// <summary>
        /// One table of a CQV board (analog heaters only), saved in the folder the environment
        /// controller provider reads (one file per attachment type): heater 1 runs the offset
        /// (0.5 degree) above the setting and is switched on; the sample temperature is estimated
        /// from sensor 1.
        /// </summary>
        protected void SaveAnalogHeaterTable(EnvironmentControlParameter param, string offset = "0.5")
        {
            var table = param.TemperatureTableList.Single();
            table.TemperatureControllerBoard.PIDControllers.RemoveAll(p => p.DeviceType == EPIDControlDeviceType.SSR);
            table.TemperatureControllerBoard.PIDControllers.First(p => p.DeviceType == EPIDControlDeviceType.DA && p.Ch == 1).ControlOn = 1;
            var calc = new TargetTemperatureCalculator { DeviceType = EPIDControlDeviceType.DA, Ch = 1 };
            calc.TemperatureFormulaList.Add(new TemperatureFormula { TemperatureRangeLow_degree = 0, TemperatureRangeHigh_degree = 100, Expression = "x => x + " + offset });
            table.TargetTemperatureCalculatorList.Add(calc);
            table.SampleTemperatureEstimatorList.Add(new SampleTemperatureEstimator { DeviceType = EPIDControlDeviceType.DA, Ch = 1, Expression = "(s, c) => s + c" });
            var folder = Path.Combine(FolderUtil.GetUserSettingFolder(), "EnvironmentController");
            EnvironmentControlParameterIO.Save(param, Path.Combine(folder, "Table" + param.AttachmentType + ".xml"));
            EnvironmentControllerProvidor.Instace.WorkingDirectory = new DirectoryInfo(folder);
            this.Cleanup.Add(() => EnvironmentControllerProvidor.Instace.WorkingDirectory = null);
        }

        protected RemoteDeviceSerial OpenLink(string portName = null)
        {
            var remote = new RemoteDeviceSerial(portName ?? TestSiteEmulatedSerialPort.CQV_MiscDeviceName);
            this.Cleanup.Add(remote.Close);
            return remote;
        }

        /// <summary>The SS2K handling manager on its emulated link.</summary>
        protected SS2kDeviceManager OpenHandlingManager(out RemoteDeviceSerial remote)
        {
            var ss = new SS2kDeviceManager();
            remote = OpenLink(TestSiteEmulatedSerialPort.SS2K_MiscDeviceName);
            try
            {
                ss.CreateDeviceObjects(remote);
            }
            catch (FileNotFoundException)
            {
                // Under Mono the tip-rack camera, built last, cannot be made: its constructor
                // names the WPF dispatcher. The units on the link are built before it.
            }
            return ss;
        }

        protected static TestSiteEmulatedSerialPort Emulator(RemoteDeviceSerial remote)
        {
            return (TestSiteEmulatedSerialPort)remote.SerialClient.PortObj;
        }

        protected static void Reply(TestSiteEmulatedSerialPort port, string key, string value)
        {
            port.EmurateParams.CommandDictionary[key] = new CmdResAct { MatchStr = key, ResStr = value };
        }

        /// <summary>
        /// Heater 1's target and switch-on commands, each as "command=value", in the order sent;
        /// the board's offset reads 1.5.
        /// </summary>
        protected static List<string> RecordHeater1Writes(TestSiteEmulatedSerialPort port)
        {
            var writes = new List<string>();
            foreach (var key in new[] { "TC_HTRTRGTTEMP,1", "TC_HTRCTRLON,1" })
            {
                port.EmurateParams.CommandDictionary[key] = new CmdResAct(key, (values, command) => { lock (writes) writes.Add(key + "=" + values[2]); return true; });
            }
            Reply(port, "TC_OFFSETTEMP,1", "1.5");
            return writes;
        }
    }

    public class DeviceManagerTests : DeviceManagerSite
    {
        [Fact]
        public void CqManagerBuildsItsUnitsOnOneLinkAndItsGasMixerOnItsOwn()
        {
            var mgr = new DeviceCQVManager { Equipment = Saved(EquipmentConfiguration.GenDefaultCQV()) };
            var remote = OpenLink();
            this.Cleanup.Insert(0, () => mgr.DeviceGasMixer?.Disconnect());

            mgr.CreateDeviceObjects(remote, true);
            mgr.ConnectOtherDevice();

            Assert.Equal(2, remote.ResultIndex);
            Assert.IsType<Welbetor.LS.ICM.Devices.DeviceCQV.DeviceStage>(mgr.DeviceStage);
            Assert.IsType<DeviceStub>(mgr.DeviceStageIncubator);
            Assert.Same(mgr.DeviceUtility, mgr.DeviceSystemUtility);
            // The gas mixer is the CQV one (the handling robot's class has the same name), on its
            // own link: the emulator, since the devices are dummies.
            Assert.IsType<Welbetor.LS.ICM.Devices.DeviceCQV.DeviceGasMixer>(mgr.DeviceGasMixer);
            Assert.True(mgr.DeviceGasMixer.IsOpen);
            Assert.NotSame(remote, mgr.DeviceGasMixer.GetDevice());
            Assert.Equal(new ISerialDevice[] { mgr.DeviceGasMixer }, mgr.GetOtherDevices());

            // A unit command reaches the emulator and its reply is read back.
            Reply(Emulator(remote), "SYS_STATE,1", "3");
            Assert.Equal(SystemState.Busy, mgr.DeviceSystemUtility.GetSystemState());
        }

        [Fact]
        public void HandlingManagerSetsUpTheLinkAndRefusesToMountASecondTip()
        {
            var ss = OpenHandlingManager(out var remote);
            Assert.Equal("SS2K", remote.SerialClient.Peer);
            Assert.Equal(0, remote.CommandNameIndex);
            Assert.Equal(2, remote.ResultIndex);

            // The tip sensor reports a tip already mounted.
            var port = Emulator(remote);
            Reply(port, "SYS_SENSOR,7", "1");
            var ex = Assert.Throws<InvalidOperationException>(() => ss.MountTip(DispenserYPosition.TipRowA, TipRackPosition.Rack2));
            Assert.Equal(Resources.EXEC_SS2kDM_MountTip_already, ex.Message);
            Assert.False(port.EmurateParams.CommandDictionary.ContainsKey("SYS_TIPSET,1"));
        }
    }
}
