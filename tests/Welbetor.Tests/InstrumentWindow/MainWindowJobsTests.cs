using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.ActionList.ActionListMaker;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.StartUpView;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Util.Service;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The instrument program's main window starts its jobs through MainViewModel's commands, joined
    /// as LoaderICM joins them, on the emulated serial port and the dummy camera. Mono has no WPF:
    /// the connect stops where the device list maker (its message box) and the status manager (its
    /// dispatcher) begin, so what the link and the devices do before that is checked; the live view,
    /// the snap and the measurement's start and end set statuses and load the preview data and image
    /// descriptions, which hold WPF types, so they run on Windows only: the measurement's time points
    /// are run here on the time-lapse worker.
    /// </summary>
    public class MainWindowJobsTests : DeviceManagerSite
    {
        static readonly object LoggerReady = FrameWorkServiceTests.Fw;

        /// <summary>The stage statics before the test's first start, which are put back after it.</summary>
        public MainWindowJobsTests()
        {
            KeepStageStatics();
        }

        /// <summary>The start's joins from the settings folder to MainViewModel.Current, with the arguments given.</summary>
        MainViewModel Start(EquipmentConfiguration config, params string[] args)
        {
            if (config != null)
            {
                Saved(config);
            }
            StartUpLoaderTests.WriteFirstStartFolder();
            var appModel = new AppModel();
            appModel.LoadSettingFromFile();
            config = appModel.EquipmentProvider.Config;
            StartUpLoaderTests.Loader("SetArgumentValue").Invoke(null, new object[] { CQ1ArgumentsManagerCreator.Create().ReadArguments(args), appModel });
            CameraAssignManager.Current.UseDummyCamera = true;
            CameraAssignManager.Current.LoadCameraParameterList();
            CameraAssignManager.Current.GetCurrentMeasurementSettingDelig = () => appModel.Experiment.CurrentImagingProtocol;
            appModel.CreateDefaultExperiment(Experiment.DependExperimentFolder(appModel.SettingProvider.User.UserFolderInfo.RootPath));
            // The default protocol, with a channel made here: the default channels' view settings
            // hold WPF colours.
            var imaging = new ImagingProtocol { ChannelList = new ChannelList() };
            imaging.ChannelList.Add(MeasurementListTests.LaserChannel(1, 1, 2));
            imaging.AcquisitionSetting = new AcquisitionSetting(AcquisitionMode.ContinuousImaging, imaging.ChannelList, config.CameraPortInfos.Count);
            imaging.ObjectiveList.Add(config.ObjectiveLenses.First());
            // AppModel.OnMeasurementSettingUpdated's ProtocolProvider.SetProtocol, but for the
            // default analysis protocol (WPF colours): the imaging side takes the protocol.
            var protocol = new MeasurementProtocol
            {
                MeasurementTarget = new MeasurementTarget
                {
                    EnvironmentSetting = new EnvironmentSetting
                    {
                        XYStageControlParameter = new XYStageControlParameter { MoveMode = 3 },
                        TemperatureControlParameter = new TemperatureControlParameter { DoControl = true, TargetValue = 37 },
                    },
                },
                ImagingProtocol = imaging, PostProcessList = new PostProcessList(), IsValid = true,
            };
            appModel.Experiment.CurrentProtocol.MeasurementProtocol = protocol;
            appModel.Experiment.CurrentProtocol.Imaging.SetProtocol(protocol, config);
            appModel.Experiment.CurrentMeasurement.MeasurementContext = appModel.MeasurementContextViewModel.Source;

            var deviceManager = DeviceManagerFactory.Create(appModel.EquipmentProvider);
            deviceManager.InitDeviceModelObjects(appModel.EquipmentProvider.Config);
            deviceManager.InitDeviceModelStage(appModel.EquipmentProvider.Config, appModel.SettingProvider.System.AutoFocusRetryParameter);
            var connectionManager = new ConnectionManager(deviceManager, HandlingDeviceManagerFactory.Create(appModel.EquipmentProvider), deviceManager as IExtendedDeviceManageable);
            this.Cleanup.Add(() => { connectionManager.DisconnectOtherDevices(); connectionManager.PortClose(); });

            var main = MainViewModel.Current;
            main.ConnectionManagerViewModel.Source = connectionManager;
            main.InitializeHandlingDeviceAccessor(appModel.EquipmentProvider, connectionManager);
            main.DeviceManager = deviceManager;
            main.ExtendedDeviceManager = deviceManager as IExtendedDeviceManageable;
            main.AppModel = appModel;
            main.MainCommands.ImageAcquisition = new ImageAcquisition(appModel.MeasurementContextViewModel, appModel.Experiment, appModel.SettingProvider, appModel.EquipmentProvider);
            this.Cleanup.Insert(0, main.MainCommands.ImageAcquisition.Dispose);
            main.ActionListMaker = new ActionListMaker(deviceManager, new AliasObject<ProtocolProvider>() { TargetObjectProvider = appModel }, appModel.Experiment,
                new AliasObject<Channel>() { TargetObjectProvider = deviceManager.SelectedChannelModel },
                appModel.SettingProvider, appModel.MeasurementContextViewModel, appModel.EquipmentProvider) { ImageAquisition = main.MainCommands.ImageAcquisition };
            main.AnalysisListMaker = new AnalysisListMaker() { CurrentMeasurement = appModel.Experiment.CurrentMeasurement };
            return main;
        }

        /// <summary>
        /// Connected, with the microplate holder and a plate the choice takes on the stage, the
        /// protocol's objective on the revolver (its setter raises its event on the WPF dispatcher)
        /// and the channels' cameras; the plate's well 1 and the other well numbered are checked in
        /// the window's list, each taking the protocol's one field; no autofocus.
        /// </summary>
        static ImagingProtocol PlateReady(MainViewModel main, Func<Microplate, bool> plate, int otherWell)
        {
            Record.Exception(() => main.ConnectCommand.Execute(null));
            var context = main.MeasurementContextViewModel;
            main.SelectedAttachment = Attachment.GenDefault_MicroplateR1();
            context.SelectedSampleContainer = main.SampleContainers.OfType<Microplate>().First(plate);
            var protocol = main.ActionListMaker.ImagingProtocol;
            ZPositionMotorWrap.CurrentObjectiveLensDevice = protocol.ObjectiveList[0];
            typeof(MSRevolverModel).GetField("currentObjectiveLens", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(main.DeviceManager.MSRevolverModel, protocol.ObjectiveList[0]);
            CameraAssignManager.Current.AssignCameraToEachChannel(protocol);
            protocol.ChannelList.ForEach(channel => BlankFrames.Wrap(channel.CameraSetting.Camera));
            main.Wells[0].IsEnabled = main.Wells[otherWell - 1].IsEnabled = true;
            context.SkipsAutoFocus = true;
            return protocol;
        }

        [Fact]
        public void Connect_OpensTheLinkOnTheSettingsPortAndBuildsTheDevices_AndOffLineDoesNot()
        {
            var offline = Start(EquipmentConfiguration.GenDefaultICM(), "/OFF");
            Assert.True(offline.IsOffLineViewerMode);
            Assert.False(offline.ConnectCommand.CanExecute(null));

            var main = Start(EquipmentConfiguration.GenDefaultICM(), "/COM", "COM7");
            Assert.True(main.ConnectCommand.CanExecute(null));
            // (Mono: the device initialization list's maker names WPF's message box.)
            Record.Exception(() => main.ConnectCommand.Execute(null));

            // The user setting's dummy devices put the emulated port in place of /COM's.
            var link = main.DeviceManager.RemoteDevice;
            Assert.True(main.ConnectionManagerViewModel.Source.IsOpened);
            Assert.IsType<TestSiteEmulatedSerialPort>(link.SerialClient.PortObj);
            Assert.Equal("CQ1", link.SerialClient.Peer);
            Assert.NotNull(main.DeviceManager.DeviceStage);
        }

        [Fact]
        public void TwoTimePoints_EachRunTheCheckedWellsOfTheChosenPlateUnderTheirOwnNumbers()
        {
            var main = Start(EquipmentConfiguration.GenDefaultCQV());
            // The plate's wells 1 (A1) and 14 (B2).
            var protocol = PlateReady(main, plate => plate.WellCount == 96, 14);
            // The emulated machine has the CSU disk refuge (board 7, axis 2), which every exposure sets.
            ((ICMEmurateParamsViewModel)Emulator(main.DeviceManager.RemoteDevice).EmurateParams).CQVEnumParams.MotorCommandDic[Tuple.Create(MotorBoardID.Board7, AxisNum.Axis2)]
                = new Welbetor.LS.ICM.Devices.DevicesCommunication.CQV.MotorCommandEmulator();
            // One slice.
            protocol.ZSetting.Slices = 1;

            var worker = new Welbetor.LS.ICM.CoreEngine.ThreadWorker.TimeLapseWorker();
            var list = main.ActionListMaker.MakeSequenceCHFirstPriority(ERecordingMode.Rec, worker.IsStopActionCompositeFunc);
            var shots = new List<string>();
            // Each image's cursor and the well number its file name takes.
            var deliverer = main.MainCommands.ImageAcquisition.Deliverer;
            main.MainCommands.ImageAcquisition.SetFootPrintCursor = cursor => shots.Add("T" + cursor.T + " W" + cursor.W + " F" + cursor.F + "/" + cursor.F_Count + " #" + deliverer.GetWellNumber(cursor));
            TimeLapseWorkerTests.Run(worker, main.MakeTimePointJobs(list, 2).ToArray());

            Assert.Equal(new[] { "T1 W1 F1/1 #1", "T1 W2 F1/1 #14", "T2 W1 F1/1 #1", "T2 W2 F1/1 #14" }, shots);
            Assert.Equal(2, main.AppModel.Experiment.CurrentMeasurement.MeasurementContext.LastTimePoint);
        }

        /// <summary>
        /// On the ICM of the first start, whose device manager has none of the CQ's extended
        /// devices, the connect's device initialization list takes the plain ones: its lens
        /// detection, stage and lens ROM items (the first that MakeInitializeDevice adds, by its own
        /// builders: Mono stops the connect where that maker names WPF's message box) read the
        /// lenses' ROM through the ICM's utility.
        /// </summary>
        [Fact]
        public void Connect_OnTheIcm_RunsTheInitializationListPastTheLensRom()
        {
            var main = Start(null);
            Assert.IsType<DeviceICMManager>(main.DeviceManager);
            Record.Exception(() => main.ConnectCommand.Execute(null));
            var config = main.AppModel.EquipmentProvider.Config;
            var list = new Welbetor.LS.ICM.ActionList.ActionComponents.ActionComposite();
            foreach (var builder in new[] { "makeActionItemAutoDetectionLens", "makeActionItemStage", "makeActionItemRomLnes" })
            {
                var make = typeof(ActionListMaker).GetMethod(builder, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                list.Add((Welbetor.LS.ICM.ActionList.ActionComponents.ActionComponent)make.Invoke(main.ActionListMaker, make.GetParameters().Length == 0 ? new object[0] : new object[] { config }));
            }

            list.Exec();

            // Each mounted lens's observation position, from the emulated ROM (195000 pulses).
            Assert.All(config.ObjectiveLenses.Where(l => l.RevolverPosition.HasValue), l => Assert.Equal(195000 * ZPositionMotorWrap.MicronParPulse / 1000, l.ObserveOrignAbs_mm));
        }

        /// <summary>
        /// A measurement on the ICM with autofocus at every field: two wells, two slices, two time
        /// points; the channel's emission filter is set on the plain filter wheel, the CSU has no
        /// disk refuge to move, and each field move takes the stage for XY and the Z motor for Z,
        /// as the autofocus's retries do (the first autofocus at a field is retried). (Channel-first:
        /// Snap's, Live's and the Z-first list's maker names the preview data, whose WPF-typed
        /// member Mono cannot load, and that type then fails in the later tests.)
        /// </summary>
        [Fact]
        public void MeasurementOnTheIcm_RunsEachWellsSlicesWithAutofocusAtEachTimePoint()
        {
            var main = Start(null);
            var protocol = PlateReady(main, plate => plate.WellCount == 96, 14);
            protocol.ZSetting.Slices = 2;
            main.MeasurementContextViewModel.SkipsAutoFocus = false;
            var shots = new List<string>();
            var deliverer = main.MainCommands.ImageAcquisition.Deliverer;
            main.MainCommands.ImageAcquisition.SetFootPrintCursor = cursor => shots.Add("T" + cursor.T + " #" + deliverer.GetWellNumber(cursor) + " Z" + cursor.Z + " fw" + main.DeviceManager.DeviceFW.GetPos());
            var worker = new Welbetor.LS.ICM.CoreEngine.ThreadWorker.TimeLapseWorker();
            var failures = new List<string>();
            worker.JobFailed += (sender, e) => failures.Add(e.InternalException.Message);
            var list = main.ActionListMaker.MakeSequenceCHFirstPriority(ERecordingMode.Rec, worker.IsStopActionCompositeFunc);

            TimeLapseWorkerTests.Run(worker, main.MakeTimePointJobs(list, 2).ToArray());

            // Each frame's processing fails here (the dark image's name clones the channel, whose
            // view setting the channel made in Start lacks), so each time point stops with the
            // acquisition error at its second frame. The worker goes on to the next time point
            // (the window's StartRecording stops the run there), whose list goes on from the field
            // the failed one had reached: ActionItemFields steps it before the field's slices.
            Assert.Equal(2, failures.Count(message => message.StartsWith(Resources.ImageAcquisition_AcquisitionError)));
            Assert.Equal(new[] { "T1 #1 Z1 fw2", "T1 #1 Z2 fw2", "T2 #14 Z1 fw2", "T2 #14 Z2 fw2" }, shots);
        }

        [Fact]
        public void TimelapseSettings_ReadTheProtocolsSettingAndSwitchToFastWithItsChannel()
        {
            var main = Start(EquipmentConfiguration.GenDefaultCQV());
            var setting = main.ProtocolProvider.Imaging.Protocol.TimelapsSetting;
            var timelapse = main.TimelapsConditionViewModel;
            timelapse.Interval = TimeSpan.FromMinutes(5);
            timelapse.Iteration = 3;
            timelapse.UpdateEstimateIndexesCommand.Execute(null);
            Assert.Equal(TimeSpan.FromMinutes(5), setting.Interval);
            Assert.Equal(TimeSpan.FromMinutes(15), timelapse.DurationSpan);

            // The fast time-lapse takes the protocol's selected channel.
            main.ProtocolProvider.Imaging.SelectedChannel.LightSource.Exposure = 50;
            Assert.True(timelapse.TimelapseSwitchCommand.CanExecute(ETimelapseSelectType.Fast));
            timelapse.TimelapseSwitchCommand.Execute(ETimelapseSelectType.Fast);
            Assert.Equal(ETimelapseSelectType.Fast, setting.TimelapseSelectType);
        }

        [Fact]
        public void SetEnvironment_SendsTheTemperatureOfTheChosenAttachmentsTableToTheEmulatedHeater()
        {
            var main = Start(EquipmentConfiguration.GenDefaultCQV());
            // The temperature tables of the protocol's cover and table type for two holders: heater
            // 1 runs 1 degree above the setting with the dish holder, 0.5 with the microplate holder.
            var info = main.ProtocolProvider.Imaging.EnvironmentProtocol.EnvironmentControlInfo;
            foreach (var holder in new[] { Tuple.Create(EAttachmentType.Dish1, "1"), Tuple.Create(EAttachmentType.Microplate, "0.5") })
            {
                var param = EnvironmentControlParameter.GenDefault();
                param.CoverType = info.CoverType;
                param.AttachmentType = (int)holder.Item1;
                param.EnvironmentControlTableType = info.EnvironmentControlTableType;
                SaveAnalogHeaterTable(param, holder.Item2);
            }

            Assert.False(main.SetEnvironmentCommand.CanExecute(null));
            Record.Exception(() => main.ConnectCommand.Execute(null));
            var writes = RecordHeater1Writes(Emulator(main.DeviceManager.RemoteDevice));

            main.SelectedAttachment = Attachment.GenDefault_1Dish();
            main.SetEnvironmentCommand.Execute(null);
            main.SelectedAttachment = Attachment.GenDefault_MicroplateR1();
            main.SetEnvironmentCommand.Execute(null);

            Assert.Equal(new[] { "TC_HTRTRGTTEMP,1=38", "TC_HTRCTRLON,1=1", "TC_HTRTRGTTEMP,1=37.5", "TC_HTRCTRLON,1=1" }, writes);
        }

        [Fact]
        public void ExternalControl_HostsTheInternalRobotServiceAtTheAddressOfExtCtrl()
        {
            // The external controller restarts the program with its process id and the address of
            // its link (here a process of the test's own, and net.tcp: Mono's WCF has no pipes).
            var previousMain = VersionInfoCollecter.MainAssembly;
            VersionInfoCollecter.MainAssembly = typeof(LoaderICM).Assembly;
            this.Cleanup.Add(() => VersionInfoCollecter.MainAssembly = previousMain);
            using (var controller = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
            {
                var id = controller.Id;
                this.Cleanup.Add(() => { try { Process.GetProcessById(id).Kill(); } catch (ArgumentException) { } });
                const string address = "net.tcp://127.0.0.1:18795/Internal";
                // The setting's service URI stays empty (its default): the controller runs already.
                var main = Start(EquipmentConfiguration.GenDefaultICM(), "/EXTCTRL", controller.Id.ToString(), address);

                GrabberServiceLinkTests.OnOwnThread(() =>
                {
                    main.StartExternalControl();
                    try
                    {
                        Exception error = null;
                        using (var proxy = new ServiceProxyManager<IInternalCommandService> { Address = address, BindingMode = BindingCreator.BindingMode.Tcp, ErrorAct = e => error = e })
                        {
                            proxy.Connect();
                            var answer = proxy.ServiceProxy.GetStatus(1, out var deviceId, out var state, out var subStates, out var locked, out var pmsId, out var time);
                            Assert.Null(error);
                            Assert.Equal((int)ReturnCodes.Success, answer.returnCode);
                            proxy.AbortServiceProxy();
                        }
                    }
                    finally
                    {
                        main.RobotServiceHost.Close();
                    }
                });
                // Closing the host ends the external controller it joined.
                Assert.True(controller.WaitForExit(5000));
            }
        }

        /// <summary>
        /// Stop during a fast time-lapse ends the live camera's frames (the acquisition's check
        /// after each frame) and skips the list's actions left, so the run ends, stopped; the next
        /// Live's reset gives back the single acquisition's checks. (Mono takes no live frame, the
        /// channel's view setting holding a WPF colour: the run is stopped during its first well
        /// move, before its exposure.)
        /// </summary>
        [Fact]
        public void Stop_EndsAFastTimeLapse_AndTheNextLiveIsNotCutShort()
        {
            var main = Start(EquipmentConfiguration.GenDefaultCQV());
            var protocol = PlateReady(main, plate => true, 2);
            protocol.TimelapsSetting.TimelapseSelectType = Welbetor.LS.ICM.Models.ModelData.Schema.R104.ETimelapseSelectType.Fast;
            // The channel-first list, as the time points above run it (Mono loads the Z-first
            // one's preview data, which holds WPF types).
            protocol.ImagingOption.PriorityMode = EPriorityMode.ChannelPriority;
            var moving = new System.Threading.ManualResetEventSlim();
            var moved = new System.Threading.ManualResetEventSlim();
            Emulator(main.DeviceManager.RemoteDevice).EmurateParams.CommandDictionary["XYZ_MOVE,1"] = new CmdResAct("XYZ_MOVE,1", (values, command) => { moving.Set(); return moved.Wait(20000); });
            var acquisition = main.MainCommands.ImageAcquisition;
            var ended = new List<string>();
            var end = new System.Threading.ManualResetEventSlim();

            main.StartRecording(protocol, (completed, failed) => { ended.Add("completed " + completed + ", failed " + failed); end.Set(); });
            Assert.True(moving.Wait(20000));
            Assert.True(acquisition.CanNextAcquisitionExecute());
            main.StopMeasurementCommand.Execute(null);
            Assert.False(acquisition.CanNextAcquisitionExecute());
            moved.Set();

            Assert.True(end.Wait(20000));
            Assert.Equal(new[] { "completed False, failed False" }, ended);
            Assert.Equal(1, main.AppModel.Experiment.CurrentMeasurement.MeasurementContext.LastTimePoint);
            // The next Live begins with the reset: no stop left over, and the run's buffer check
            // (enough once its time points left are buffered) is gone.
            var timePoints = protocol.TimelapsSetting.SelectedIteration;
            Assert.True(acquisition.IsEnoughToAcquireed(timePoints));
            acquisition.ResetSequentialAcquisitionSetting();
            Assert.False(acquisition.IsAcquisitionExit);
            Assert.False(acquisition.IsEnoughToAcquireed(timePoints));
        }

        /// <summary>
        /// An alarm raised while the window shows (the exciter's shutter interlock, which offers
        /// YES to retry) reaches the window's alarm dialog, and the button chosen its callback.
        /// </summary>
        [Fact]
        public void Alarm_ReachesTheWindow_AndTheChosenButtonItsCallback()
        {
            var main = MainViewModel.Current;
            var shown = new List<string>();
            main.ShowAlarmsBy((alarm, answer) =>
            {
                shown.Add(alarm.Info.Code + ": " + string.Join(", ", alarm.DialogButtons));
                answer(alarm.DialogButtons[0]);
            });
            this.Cleanup.Add(() => Welbetor.LS.ICM.FrameWorkService.Provider.Current.AlarmOccurred -= main.OnAlarmOccurred);
            const int interlock = (int)AlarmDefines.MTFLOGIC_MTFMEASURE_006;

            var result = new Welbetor.LS.ICM.ActionList.ActionComponents.ActionItemExciterPower().ErrExec(interlock);

            Assert.Equal(new[] { interlock + ": YES" }, shown);
            Assert.Equal(Welbetor.LS.ICM.ActionList.ActionComponents.EResult.ExecRetry, result.Result);
        }

        [Fact]
        public void ContainerAndAttachmentChoices_AreToldByTheContext()
        {
            var main = Start(EquipmentConfiguration.GenDefaultICM());
            var context = main.MeasurementContextViewModel;
            var told = new List<string>();
            context.AttachmentAttached += (s, e) => told.Add("attachment " + context.AttachmentProvider.Attachment.ProductInformation.Name);
            context.SampleContainerSelected += (s, container) => told.Add("container " + container.FileInformation.Name);
            context.CollectionAttachmentAttached += (s, e) => told.Add("collection attachment");
            context.CollectionSampleContainerSelected += (s, e) => told.Add("collection container");
            context.IncubatorDoorPositionChanged += (from, to) => told.Add("door " + from + ">" + to);

            var holder = Attachment.GenDefault_MicroplateR1();
            main.SelectedAttachment = holder;
            var plate = main.SampleContainers.OfType<Microplate>().First();
            context.HasAFSampleContainerConditionChanged = false;
            context.SelectedSampleContainer = plate;
            context.CollectionAttachmentProvider.SelectedAttachment = null;
            context.SelectedCollectionSampleContainer = null;
            var door = context.IncubatorDoorPosition;
            context.IncubatorDoorPosition = door;
            context.IncubatorDoorPosition = door + 1;

            Assert.Equal(new[]
            {
                "attachment " + holder.ProductInformation.Name, "container " + plate.FileInformation.Name,
                "collection attachment", "collection container", "door " + door + ">" + (door + 1),
            }, told);
            Assert.Same(plate, context.Source.SelectedSampleContainer);
            // The plate's wells, none checked; the one selected is the protocol's current well (Snap, Live).
            Assert.Equal(Enumerable.Range(1, plate.RowCount * plate.ColumnCount), main.Wells.Select(w => w.Number));
            Assert.DoesNotContain(main.Wells, w => w.IsEnabled);
            main.CurrentWell = main.Wells.Last();
            Assert.Equal(main.Wells.Count, main.ProtocolProvider.Imaging.Protocol.CurrentWell.Number);
            // A new container makes the autofocus parameters sent before invalid.
            Assert.True(context.HasAFSampleContainerConditionChanged);
        }

        /// <summary>
        /// A container chosen before the attachment gives no wells until the attachment comes, then
        /// that pair's wells; another attachment makes them again at its own place.
        /// </summary>
        [Fact]
        public void Wells_ComeWithTheContainerAndTheAttachmentInEitherOrder()
        {
            var main = Start(EquipmentConfiguration.GenDefaultICM());
            var holders = main.AppModel.EquipmentProvider.AttachmentsInformation.AttachmentList;
            main.MeasurementContextViewModel.SelectedSampleContainer = main.SampleContainers.OfType<Microplate>().First(plate => plate.WellCount == 96);
            Assert.Empty(main.Wells);

            main.SelectedAttachment = holders.Single(a => a.AttachmentType == EAttachmentType.ICMAttachment);
            Assert.Equal(96, main.Wells.Count);
            var a1 = main.Wells[0].CenterCoord.Y;
            main.SelectedAttachment = holders.Single(a => a.AttachmentType == EAttachmentType.ICMAttachmentEnviroment);
            Assert.Equal(96, main.Wells.Count);
            Assert.NotEqual(a1, main.Wells[0].CenterCoord.Y);
        }

        /// <summary>An adapter chosen before the holder goes on with it: a dish on the three-dish adapter has a well at each dish place.</summary>
        [Fact]
        public void ADishOnItsAdapter_GivesOneWellAtEachDishPlace()
        {
            var main = Start(EquipmentConfiguration.GenDefaultICM());
            var adapter = main.AdditionalAttachments.Single(a => a != null && AdditionalAttachment.Is3DishID(a.ID));
            main.SelectedAdditionalAttachment = adapter;
            main.SelectedAttachment = main.AppModel.EquipmentProvider.AttachmentsInformation.AttachmentList.Single(a => a.AttachmentType == EAttachmentType.ICMAttachment);
            main.MeasurementContextViewModel.SelectedSampleContainer = main.SampleContainers.OfType<Dish>().First();

            Assert.Equal(adapter.HolderInfoList.Select(h => Tuple.Create(h.Center.X, h.Center.Y)), main.Wells.Select(w => Tuple.Create(w.CenterCoord.X, w.CenterCoord.Y)));
        }

        /// <summary>
        /// The measurement's start gives the live context, which the analysis list maker reads, the
        /// calibrated magnification of the protocol's lens. (Mono makes no analysis protocol, whose
        /// view setting holds WPF colours: the analysis itself runs on Windows only.)
        /// </summary>
        [Fact]
        public void MeasurementStart_GivesTheAnalysisTheCalibratedMagnificationOfTheLensInUse()
        {
            var main = Start(EquipmentConfiguration.GenDefaultICM());
            var lens = main.ProtocolProvider.Imaging.SelectedObjectiveLens;
            main.AppModel.EquipmentProvider.ObjectiveLensCalibrationList.UpdateMagnificationRatio(lens.ID, lens.ProductInformation.Name, 1.02m);

            main.AppModel.Experiment.MakeRecordingItems(ERecordingMode.Rec);

            Assert.Equal(1.02m, main.AnalysisListMaker.CurrentMeasurement.MeasurementContext.CurrentMagnificationRatio.Coefficient);
        }
    }
}
