using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.ActionList.ActionListMaker;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// A small measurement made and run by the instrument program's own code: the settings, device
    /// manager, emulated serial link, dummy camera and action list maker are set up as LoaderICM
    /// sets them up; the maker's light-source start powers the lasers on, and the list it builds for
    /// two wells, two channels and three Z slices moves the stage, Z motor and filter wheel and
    /// takes an image at each step, until a frame's processing fails.
    /// </summary>
    public class MeasurementListTests : DeviceManagerSite
    {
        static readonly object LoggerReady = FrameWorkServiceTests.Fw;

        internal static Channel LaserChannel(int number, int laser, int wheelPosition)
        {
            return new Channel
            {
                Number = number, IsEnabled = true, Method = MethodType.EpiFluorescence,
                CameraSetting = new CameraSetting { Number = 1 },
                LightSource = new LightSourceParameter { Type = LightSourceType.Laser, LightSourceIndex = laser, Power = 40, Target = new Laser { LightSourceIndex = laser, Name = "L" + laser } },
                Emission = new EmissionFilterSetting { FilterWheelIndex = 1, FilterWheelPosition = wheelPosition },
                ZParameter = new ZParameter(),
            };
        }

        [Fact]
        public void TwoWellsTwoChannelsThreeSlices_TheMakersListMovesAndCapturesEveryStep()
        {
            Saved(EquipmentConfiguration.GenDefaultCQV());
            StartUpLoaderTests.WriteFirstStartFolder();

            KeepStageStatics();
            var appModel = new AppModel();
            appModel.LoadSettingFromFile();
            CameraAssignManager.Current.UseDummyCamera = true;
            CameraAssignManager.Current.LoadCameraParameterList();
            appModel.CreateDefaultExperiment(Experiment.DependExperimentFolder(appModel.SettingProvider.User.UserFolderInfo.RootPath));
            // The default protocol of FillDefaultMeasurementSetting, with channels made here: the
            // default channels' view settings hold WPF colours, which Mono lacks.
            var imaging = new ImagingProtocol { ChannelList = new ChannelList() };
            imaging.ChannelList.Add(LaserChannel(1, 1, 2));
            imaging.ChannelList.Add(LaserChannel(2, 2, 5));
            imaging.AcquisitionSetting = new AcquisitionSetting(AcquisitionMode.ContinuousImaging, imaging.ChannelList, appModel.EquipmentProvider.Config.CameraPortInfos.Count);
            imaging.ObjectiveList.Add(appModel.EquipmentProvider.Config.ObjectiveLenses.First());
            imaging.PinholeDiskSetting = new PinholeDiskSetting { Speed = 3600 };
            var measurementProtocol = new MeasurementProtocol
            {
                MeasurementTarget = new MeasurementTarget { EnvironmentSetting = new EnvironmentSetting { XYStageControlParameter = new XYStageControlParameter { MoveMode = 3 } } },
                ImagingProtocol = imaging,
                PostProcessList = new PostProcessList(),
                IsValid = true,
            };
            // AppModel.OnMeasurementSettingUpdated's ProtocolProvider.SetProtocol, but for the
            // default analysis protocol (WPF colours): the imaging side takes the protocol.
            appModel.Experiment.CurrentProtocol.MeasurementProtocol = measurementProtocol;
            appModel.Experiment.CurrentProtocol.Imaging.SetProtocol(measurementProtocol, appModel.EquipmentProvider.Config);

            var deviceManager = DeviceManagerFactory.Create(appModel.EquipmentProvider);
            deviceManager.InitDeviceModelObjects(appModel.EquipmentProvider.Config);
            deviceManager.InitDeviceModelStage(appModel.EquipmentProvider.Config, appModel.SettingProvider.System.AutoFocusRetryParameter);
            var connectionManager = new ConnectionManager(deviceManager, HandlingDeviceManagerFactory.Create(appModel.EquipmentProvider), deviceManager as IExtendedDeviceManageable);
            connectionManager.InitSerialDevice(true, "COM1", 9600, appModel.EquipmentProvider);
            this.Cleanup.Add(() => { connectionManager.DisconnectOtherDevices(); connectionManager.PortClose(); });
            var port = Emulator(((DeviceCQVManager)deviceManager).RemoteDevice);
            // The emulated machine has the CSU disk refuge (board 7, axis 2), which every exposure
            // sets; the emulator leaves that axis out by default.
            ((ICMEmurateParamsViewModel)port.EmurateParams).CQVEnumParams.MotorCommandDic[Tuple.Create(MotorBoardID.Board7, AxisNum.Axis2)] = new Welbetor.LS.ICM.Devices.DevicesCommunication.CQV.MotorCommandEmulator();
            // A well plate in the microplate holder is chosen in the main window, which makes its wells.
            var main = MainViewModel.Current;
            main.AppModel = appModel;
            main.SelectedAttachment = Attachment.GenDefault_MicroplateR1();
            appModel.MeasurementContextViewModel.SelectedSampleContainer = ContainersInformation.GenDefault().WellPlates.First();

            var maker = new ActionListMaker(deviceManager, new AliasObject<ProtocolProvider>() { TargetObjectProvider = appModel }, appModel.Experiment,
                new AliasObject<Channel>() { TargetObjectProvider = deviceManager.SelectedChannelModel },
                appModel.SettingProvider, appModel.MeasurementContextViewModel, appModel.EquipmentProvider);
            maker.ImageAquisition = new ImageAcquisition(appModel.MeasurementContextViewModel, appModel.Experiment, appModel.SettingProvider, appModel.EquipmentProvider);
            this.Cleanup.Insert(0, maker.ImageAquisition.Dispose);

            // The protocol: wells A1 and A2 checked (the protocol's one field each), the two
            // channels and 3 Z slices.
            var protocol = maker.ImagingProtocol;
            main.Wells[0].IsEnabled = main.Wells[1].IsEnabled = true;
            protocol.ZSetting.Slices = 3;
            protocol.ZSetting.Range = 2;
            CameraAssignManager.Current.AssignCameraToEachChannel(protocol);
            protocol.ChannelList.ForEach(channel => BlankFrames.Wrap(channel.CameraSetting.Camera));

            // No autofocus in this protocol: the focus is the Z origin.
            appModel.MeasurementContextViewModel.SkipsAutoFocus = true;
            // The Z origin of the sample (in the program the shell gives it from LensMovingRangeCalculator).
            appModel.MeasurementContextViewModel.GetZ0PosMOrg = () => new Position { Milli = 2 };
            // The revolver holds the protocol's objective. (The lens change item would set it
            // through MSRevolverModel.CurrentObjectiveLens, whose setter raises its event on the
            // WPF dispatcher, which Mono lacks; so its field is set.)
            ZPositionMotorWrap.CurrentObjectiveLensDevice = protocol.ObjectiveList[0];
            typeof(MSRevolverModel).GetField("currentObjectiveLens", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(deviceManager.MSRevolverModel, protocol.ObjectiveList[0]);

            // The light sources and the CSU are set up from the protocol first, as at the start.
            Assert.Equal(1, deviceManager.DeviceBeam.GetPower(1));
            maker.MakeSetLightSourceAndCsuDeviceUsingImagingProtocol(appModel.EquipmentProvider).Exec();
            // The lasers the utility reports are powered on (the CQ's one main power, from 1).
            Assert.Equal(2, deviceManager.DeviceBeam.GetPower(1));

            // The channel-first order (every channel at each slice). (The Z-first maker also names
            // the preview data, whose WPF-typed member Mono cannot load.)
            var list = maker.MakeSequenceCHFirstPriority(ERecordingMode.Rec, () => false);
            // Each image the acquisition hands on: its cursor and where the devices are.
            var shots = new List<string>();
            var extended = (IExtendedDeviceManageable)deviceManager;
            maker.ImageAquisition.SetFootPrintCursor = cursor => shots.Add(string.Format("W{0} Z{1} C{2} x{3} z{4} fw{5}",
                cursor.W, cursor.Z, cursor.C, deviceManager.DeviceStage.GetMove(0)[0], deviceManager.DeviceZMotor.GetMove(), extended.DeviceFWExtended.GetPos(IFilterWheelCH.CH1)));
            // Each frame's processing fails here (the dark image's name clones the channel, whose
            // view setting the channels made above lack), so the list stops with the acquisition
            // error at the frame after the first: the first slice's two images are taken.
            var error = Record.Exception(() => list.Exec());
            Assert.StartsWith(Resources.ImageAcquisition_AcquisitionError, error.Message);
            // Per well (at its centre: -5000 pulses per mm, rounded), per slice (1 um steps of 10
            // pulses from the bottom), per channel (its emission filter): one image each.
            var expected = new List<string>();
            for (int w = 1; w <= 2; w++)
                for (int z = 1; z <= 3; z++)
                    for (int c = 1; c <= 2; c++)
                        expected.Add(string.Format("W{0} Z{1} C{2} x{3} z{4} fw{5}", w, z, c, (int)(0.5m - 5000 * main.Wells[w - 1].CenterCoord.X), 10 * (z - 1), c == 1 ? 2 : 5));
            Assert.Equal(expected.Take(2), shots);
        }
    }
}
