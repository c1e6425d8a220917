using System;
using System.Collections.Generic;
using System.Diagnostics;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The managers as the programs create them: the factories pick them from the equipment
    /// configuration, and the connection manager opens the link, has them build their devices and
    /// looks after the devices with links of their own.
    /// </summary>
    public class ConnectionManagerTests : DeviceManagerSite
    {
        static readonly object LoggerReady = FrameWorkServiceTests.Fw;

        static EquipmentProvider Provider(EquipmentConfiguration config)
        {
            return new EquipmentProvider { Config = Saved(config) };
        }

        /// <summary>Creates the device manager as the loader does (with no handling manager: the SS2K one needs WPF) and opens the link to the emulator.</summary>
        ConnectionManager Connect(EquipmentProvider provider, bool dummyDevices = true)
        {
            var mgr = DeviceManagerFactory.Create(provider);
            var cm = new ConnectionManager(mgr, null, mgr as IExtendedDeviceManageable);
            this.Cleanup.Add(() => { cm.DisconnectOtherDevices(); cm.PortClose(); });
            cm.InitMeasurementSite(TestSiteEmulatedSerialPort.CQV_MiscDeviceName, 9600, provider.MachineType, dummyDevices);
            return cm;
        }

        static TestSiteEmulatedSerialPort Emulator(ConnectionManager cm)
        {
            return Emulator(cm.DeviceManager.RemoteDevice);
        }

        [Fact]
        public void FactoriesPickTheManagersForTheMachineType()
        {
            var cv1000 = Provider(EquipmentConfiguration.GenDefaultCV1000());
            var cq = Provider(EquipmentConfiguration.GenDefaultCQV());
            var icm = Provider(EquipmentConfiguration.GenDefaultICM());
            var ss2000 = Provider(EquipmentConfiguration.GenDefaultSS2000());

            Assert.IsType<DeviceManager>(DeviceManagerFactory.Create(cv1000));
            Assert.Same(cq.Config, Assert.IsType<DeviceCQVManager>(DeviceManagerFactory.Create(cq)).Equipment);

            var plain = Assert.IsType<DeviceICMManager>(DeviceManagerFactory.Create(icm));
            Assert.Equal(TestSiteEmulatedSerialPort.ICM_SpecialPortName, plain.TestSitePortName);
            Assert.Equal(2, plain.ReturnParam1);
            Assert.False(plain.UseDeviceStub2);

            // An ICM with the SS2000 handling robot gets the SS2K emulator, return index 3,
            // temperature table 2 and the second stub; only it has a handling manager.
            var handled = Assert.IsType<DeviceICMManager>(DeviceManagerFactory.Create(ss2000));
            Assert.Equal(TestSiteEmulatedSerialPort.SS2K_SpecialPortName, handled.TestSitePortName);
            Assert.Equal(3, handled.ReturnParam1);
            Assert.Equal(2, handled.StageIncubatorTemperatureTableType);
            Assert.True(handled.UseDeviceStub2);
            Assert.IsType<SS2kDeviceManager>(HandlingDeviceManagerFactory.Create(ss2000));
            Assert.Null(HandlingDeviceManagerFactory.Create(icm));
        }

        [Fact]
        public void IcmManagerWithTheHandlingRobotHandsItsSettingsToTheDevices()
        {
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultSS2000()));
            var mgr = (DeviceICMManager)cm.DeviceManager;

            Assert.Equal("CQ1", mgr.RemoteDevice.SerialClient.Peer);
            Assert.IsType<Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMFW>(mgr.DeviceFW);
            Assert.Equal(3, mgr.DeviceXXX.ReturnParam1);
            Assert.IsType<DeviceStub2>(mgr.DeviceStageIncubator);
            Assert.Empty(mgr.GetOtherDevices());
        }

        /// <summary>
        /// The settings of the first start (on the configuration given, else the ICM's that the
        /// administration tool writes), and the link opened as the main window's Connect opens it:
        /// the user setting's dummy devices take the machine's own emulator. Replies wait 3 s.
        /// </summary>
        IDeviceManageable ConnectAsTheWindow(EquipmentConfiguration config = null)
        {
            if (config != null) Saved(config);
            StartUpLoaderTests.WriteFirstStartFolder();
            var appModel = new AppModel();
            appModel.LoadSettingFromFile();
            var provider = appModel.EquipmentProvider;
            var mgr = DeviceManagerFactory.Create(provider);
            var cm = new ConnectionManager(mgr, HandlingDeviceManagerFactory.Create(provider), mgr as IExtendedDeviceManageable);
            this.Cleanup.Add(() => { cm.DisconnectOtherDevices(); cm.PortClose(); });
            var settings = appModel.SettingProvider;
            cm.InitSerialDevice(settings.User.DebugParameter.UseDummySerialDevices, settings.System.SerialCommunication.SerialPort, settings.System.SerialCommunication.BaudRate, provider);
            cm.SetTimeout(3000);
            return mgr;
        }

        [Fact]
        public void IcmOfTheFirstStart_HasItsDeviceCommandsAnsweredOnItsOwnEmulator()
        {
            var mgr = Assert.IsType<DeviceICMManager>(ConnectAsTheWindow());

            // The ICM's emulator answers "ST_SPEED,OK" and "ST_SPEED,OK,4,4".
            Assert.Equal(TestSiteEmulatedSerialPort.ICM_SpecialPortName, mgr.RemoteDevice.PortName);
            mgr.DeviceStage.SetSpeed(1, 4);
            Assert.Equal(4, mgr.DeviceStage.GetSpeed(1));
        }

        /// <summary>
        /// A lens change (ActionItemMSRevolver) sends the ICM's Z motor to the revolver's turning
        /// position and then to the first observation position, its board's preset codes 1 and 5.
        /// </summary>
        [Fact]
        public void IcmZMotorTakesTheLensChangesPositions()
        {
            var mgr = Assert.IsType<DeviceICMManager>(ConnectAsTheWindow());

            mgr.DeviceZMotor.SetPos(IZMotor_Pos.ESCAPE_FOR_REVOLVER);
            Assert.Equal(IZMotor_Pos.ESCAPE_FOR_REVOLVER, mgr.DeviceZMotor.GetPos());
            mgr.DeviceZMotor.SetPos(IZMotor_Pos.FIRST);
            Assert.Equal(IZMotor_Pos.FIRST, mgr.DeviceZMotor.GetPos());
        }

        /// <summary>
        /// The autofocus step reads its peaks (position, intensity) from the CQ's emulator, which
        /// has no editor window here.
        /// </summary>
        [Fact]
        public void AutofocusPeakIsAnsweredByTheEmulator()
        {
            var mgr = ConnectAsTheWindow(EquipmentConfiguration.GenDefaultCQV());

            Assert.Equal(new[] { 210000, 10000 }, mgr.DeviceAF.GetPeak(1));
        }

        [Fact]
        public void SilentControllerLeavesTheStateUnknownAndLetsInitialisationGoAhead()
        {
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultCQV()));
            var port = Emulator(cm);
            cm.SetTimeout(300);
            port.EmurateParams.IsDisConnected = true;
            try
            {
                var watch = Stopwatch.StartNew();

                Assert.True(cm.CheckPreCondition(out var state, 5000));
                Assert.Null(state);
                // An unknown state is no failure, so there is no padding up to 5 s.
                Assert.True(watch.ElapsedMilliseconds < 4000);
                Assert.Null(cm.CheckFirmStatus());
                Assert.Equal(EFirmStatus.Undefined, cm.FirmStatus);
            }
            finally
            {
                port.EmurateParams.IsDisConnected = false;
            }
        }

        [Fact]
        public void PreconditionFailsPastInitAndPadsItsRunTime()
        {
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultCQV()));
            Reply(Emulator(cm), "SYS_STATE,1", ((int)SystemState.Idle).ToString());
            var watch = Stopwatch.StartNew();

            Assert.False(cm.CheckPreCondition(out var state, 400));
            Assert.Equal(SystemState.Idle, state);
            Assert.True(watch.ElapsedMilliseconds >= 350);
        }

        [Fact]
        public void FirmStatusIsClearedOnlyWhenTheSystemIsNeitherInitNorOnline()
        {
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultCQV()));
            var port = Emulator(cm);

            Reply(port, "SYS_INT,1", "1");
            Reply(port, "SYS_STATE,1", ((int)SystemState.Idle).ToString());
            Assert.Equal(SystemState.Idle, cm.CheckFirmStatus());
            Assert.Equal(EFirmStatus.Connected, cm.FirmStatus);

            Reply(port, "SYS_STATE,1", ((int)SystemState.Busy).ToString());
            Assert.Equal(SystemState.Busy, cm.CheckFirmStatus());
            Assert.Equal(EFirmStatus.Init, cm.FirmStatus);
        }

        [Fact]
        public void OtherDevicesAreDisconnectedAndReconnectedWithANotice()
        {
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultCQV()));
            var mixer = ((DeviceCQVManager)cm.DeviceManager).DeviceGasMixer;
            var changed = new List<ISerialDevice>();
            cm.OtherDeviceConnectionChanged += d => { lock (changed) changed.Add(d); };

            Assert.True(cm.DisconnectOtherDevices());
            Assert.False(mixer.IsOpen);
            Assert.True(cm.ReconnectOtherDevices());

            Assert.True(mixer.IsOpen);
            Assert.Equal(new ISerialDevice[] { mixer }, changed);
        }

        [Fact]
        public void AReconnectPassWhoseNoticeThrowsDoesNotBlockLaterPasses()
        {
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultCQV()));
            cm.OtherDeviceConnectionChanged += d => throw new InvalidOperationException();

            Assert.True(cm.DisconnectOtherDevices());
            Assert.ThrowsAny<Exception>(() => cm.ReconnectOtherDevices());

            Assert.True(cm.DisconnectOtherDevices());
        }

        [Fact]
        public void GasMixerThatCannotBeReachedDoesNotStopStartupAndStaysSilent()
        {
            // Not a dummy: the gas mixer tries the serial port of its parameters, which is absent.
            var cm = Connect(Provider(EquipmentConfiguration.GenDefaultCQV()), dummyDevices: false);
            var mixer = ((DeviceCQVManager)cm.DeviceManager).DeviceGasMixer;
            var changed = new List<ISerialDevice>();
            cm.OtherDeviceConnectionChanged += d => { lock (changed) changed.Add(d); };

            Assert.True(cm.IsIntialized);
            Assert.False(mixer.IsOpen);
            Assert.True(cm.ReconnectOtherDevices());

            // It was never open, so a failed retry reports no change.
            Assert.False(mixer.IsOpen);
            Assert.Empty(changed);
        }
    }
}
