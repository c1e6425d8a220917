using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.ActionList.ActionListMaker;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.OperationWindowICM.Commands;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.StartUpView;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The instrument program's start behind the licence and the activation (which refuse here):
    /// LoaderICM.InitializeICM on the settings that its first start has the administration tool
    /// make. InitializeICM reaches WPF's Application and MessageBox in its first lines, which
    /// Mono lacks, and the measurement protocol holds WPF colours, so its steps from the settings
    /// to MainViewModel.Current are taken here in its order, with the same classes; the loader's
    /// own steps that need no WPF (the settings-update check and the arguments) are called on
    /// LoaderICM itself.
    /// </summary>
    public class StartUpLoaderTests : DeviceManagerSite
    {
        static readonly object LoggerReady = FrameWorkServiceTests.Fw;

        internal static MethodInfo Loader(string name)
        {
            return typeof(LoaderICM).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        /// <summary>
        /// The settings of the first start, made by the administration tool's silent start and OK
        /// (on the equipment configuration saved before, if any), and a user setting with the
        /// dummy camera and serial devices.
        /// </summary>
        internal static void WriteFirstStartFolder()
        {
            AdminSaveTests.SilentStartAndOk();
            var user = UserSetting.GenDefault();
            user.DebugParameter.UseDummyCamera = true;
            user.DebugParameter.UseDummySerialDevices = true;
            user.UserFolderInfo.RootPath = Path.Combine(FolderUtil.GetUserSettingFolder(), "Experiments");
            user.Save(Path.Combine(FolderUtil.GetUserSettingFolder(), "UserSetting.xml"));
        }

        /// <summary>
        /// The alarm definitions the build ships beside the program (the file its DeploySetting.xml
        /// names), as 047 Provider loads them: LoaderICM picks the alarm language among their
        /// languages by the language setting, which takes each of them.
        /// </summary>
        [Fact]
        public void ShippedAlarmDefine_LoadsTheLanguagesOfTheLanguageSetting()
        {
            var folder = Path.GetDirectoryName(typeof(LoaderICM).Assembly.Location);
            var deploy = DeploySetting.Load(Path.Combine(folder, "DeploySetting.xml"));
            var file = deploy.ResourceSet.Find(r => r.Name == EResourceFeature.AlmDef.ToString()).FileName;

            var alarms = new AlarmInfoDictionary(folder, file);

            var language = UsingLanguage.GenDefault();
            Assert.Equal(language.SelectableValues.Select(v => v.Value), alarms.Languages.Select(l => l.ShortName));
            Assert.Equal(language.Value, alarms.SelectedLanguage.ShortName);
        }

        [Fact]
        public void FreshSettingsFolder_GivesTheModelsAndDevicesThatMainViewModelHolds()
        {
            // No settings yet, so LoaderICM has the admin tool make them: the tool needs no folder
            // but what the program's build puts beside it.
            Assert.False(File.Exists(SystemSetting.FilePath));
            WriteFirstStartFolder();

            // The system setting and the containers are in place, so the next start neither starts
            // the admin tool again nor for an update.
            Assert.True(File.Exists(SystemSetting.FilePath));
            Assert.False((bool)Loader("CheckUpdateSettingFiles").Invoke(null, null));

            var appModel = new AppModel();
            appModel.LoadSettingFromFile();
            // The tool's equipment configuration (the ICM's, the machine of CQ1Software.exe) and its
            // default containers from the system folder.
            Assert.Equal(EMachineType.ICM, appModel.EquipmentProvider.Config.MachineType);
            Assert.All(appModel.EquipmentProvider.ContainersInformation.WellPlates, plate => Assert.True(File.Exists(plate.ReadPath)));
            // The arguments override the loaded settings: the serial port and the maintenance mode.
            Loader("SetArgumentValue").Invoke(null, new object[] { CQ1ArgumentsManagerCreator.Create().ReadArguments(new[] { "/COM", "COM7", "/M" }), appModel });
            Assert.Equal("COM7", appModel.SettingProvider.System.SerialCommunication.SerialPort);
            Assert.True(appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode);
            // Without objective lenses LoadSystemSetteing stops the start.
            Assert.NotEmpty(appModel.EquipmentProvider.Config.ObjectiveLenses);
            Assert.Same(appModel.SettingProvider, appModel.MeasurementContextViewModel.SettingProvider);
            // The dummy camera of the user setting takes every camera port.
            Assert.All(appModel.EquipmentProvider.Config.CameraPortInfos,
                port => Assert.Equal(CameraParameterFactory.CreateDummyCameraParameter().Camera.Name, port.CameraParameter.Camera.Name));
            CameraAssignManager.Current.UseDummyCamera = appModel.SettingProvider.User.DebugParameter.UseDummyCamera;
            CameraAssignManager.Current.LoadCameraParameterList();

            var folder = Experiment.DependExperimentFolder(appModel.SettingProvider.User.UserFolderInfo.RootPath);
            appModel.CreateDefaultExperiment(folder);
            Assert.True(Directory.Exists(folder));
            // LoadMeasurementProtocol's protocol, without channels (the default ones hold WPF colours).
            var protocol = new MeasurementProtocol { ImagingProtocol = new ImagingProtocol { ChannelList = new ChannelList() } };
            appModel.Experiment.CurrentProtocol.Imaging.SetProtocol(protocol, appModel.EquipmentProvider.Config);

            var deviceManager = DeviceManagerFactory.Create(appModel.EquipmentProvider);
            deviceManager.InitDeviceModelObjects(appModel.EquipmentProvider.Config);
            deviceManager.InitDeviceModelStage(appModel.EquipmentProvider.Config, appModel.SettingProvider.System.AutoFocusRetryParameter);
            Assert.IsType<DeviceICMManager>(deviceManager);
            var connectionManager = new ConnectionManager(deviceManager, HandlingDeviceManagerFactory.Create(appModel.EquipmentProvider), deviceManager as IExtendedDeviceManageable);

            var main = MainViewModel.Current;
            main.ConnectionManagerViewModel.Source = connectionManager;
            main.InitializeHandlingDeviceAccessor(appModel.EquipmentProvider, connectionManager);
            main.DeviceManager = deviceManager;
            main.AppModel = appModel;
            main.MainCommands.ImageAcquisition = new ImageAcquisition(appModel.MeasurementContextViewModel, appModel.Experiment, appModel.SettingProvider, appModel.EquipmentProvider);
            var channelAlias = new AliasObject<Channel>() { TargetObjectProvider = deviceManager.SelectedChannelModel };
            main.ActionListMaker = new ActionListMaker(deviceManager, new AliasObject<ProtocolProvider>() { TargetObjectProvider = appModel }, appModel.Experiment, channelAlias,
                appModel.SettingProvider, appModel.MeasurementContextViewModel, appModel.EquipmentProvider) { ImageAquisition = main.MainCommands.ImageAcquisition };
            main.AnalysisListMaker = new AnalysisListMaker() { CurrentMeasurement = appModel.Experiment.CurrentMeasurement };
            // The list maker reaches the protocol of the experiment through the app model.
            Assert.Same(appModel.Experiment.CurrentProtocol, main.ActionListMaker.MeasurementSettingAlias.Target);

            // An ICM without the handling robot has no handling manager and no indicator light.
            Assert.Null(main.HandlingDeviceManager);
            Assert.Null(main.GetIndicatorController(appModel.EquipmentProvider));
            Assert.Same(appModel.MeasurementContextViewModel, main.MeasurementContextViewModel);

            // CheckMaintenanceMode: the maintenance menu follows the maintenance mode (from /M), and
            // analysis is enabled by the deploy setting or in maintenance mode.
            bool visible = false, analysis = false;
            appModel.MeasurementContextViewModel.IsMaintenanceMode = appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode;
            SwitchMaintenanceMenuVisibilityCommand.SetAnalysisDeploySetting(ref visible, ref analysis);
            Assert.True(visible && analysis);
        }
    }
}
