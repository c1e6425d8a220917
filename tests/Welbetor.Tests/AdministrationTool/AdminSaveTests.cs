using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.AdministrationTool;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.StartUpView;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Views.AdministrationTool.Model;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The administration tool's OK (and /S) steps beneath its window: the model is initialized as
    /// App does for the machine, the main view model gets the option-unit settings as SetConfig
    /// gives them (the equipment page's SetSource opens the camera-check dialog, WPF), and the
    /// private steps of the OK command run in its order. Save itself is not run: its validation
    /// names MessageBox.
    /// </summary>
    public class AdminSaveTests : DeviceManagerSite
    {
        static AdministrationToolMainViewModel MainViewModel(EMachineType machine, EHandlingMachineType handler)
        {
            var model = new AdministrationModel { IsSilentMode = true };
            model.Initialize(machine, handler);
            return MainViewModel(model);
        }

        static AdministrationToolMainViewModel MainViewModel(AdministrationModel model)
        {
            var vm = new AdministrationToolMainViewModel();
            typeof(AdministrationToolMainViewModel).GetField("source", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, model);
            vm.OptionUnitSettingViewModel.Source = model.CurrentEquipmentInfo;
            vm.OptionUnitSettingViewModel.SourceDeploy = model.CurrentDeploySetting;
            return vm;
        }

        /// <summary>
        /// The instrument program's first start: with no system setting, LoaderICM has
        /// CQ1AdminToolLauncher start the tool in the program's folder with its arguments for the
        /// loader's 8.3 option; App takes the machine of the instrument exe it finds there (the
        /// ICM's CQ1Software.exe, or the name a saved CQ or SS2000 configuration's program is
        /// installed under) and runs OK. Save's steps run in its order but for its two checks (their
        /// message boxes are WPF) and the Windows system settings (FTDI registry, netsh, fsutil);
        /// the channel presets hold WPF colours, so their folder is only emptied.
        /// </summary>
        internal static void SilentStartAndOk()
        {
            var option = CQ1AdminToolLauncher.Setting8dot3Option.HideExistingIfMoved | CQ1AdminToolLauncher.Setting8dot3Option.MoveAvatedExisstingFile;
            var args = AdminArgumentsManagerCreator.Create().ReadArguments(new[] { "/S", "/S83", ((int)option).ToString() });
            var model = new AdministrationModel { IsSilentMode = args.Silent, Setting8dot3Value = args.Setting8dot3Value };
            var saved = File.Exists(model.EquipmentConfigPath) ? EquipmentConfiguration.Load(model.EquipmentConfigPath) : null;
            model.Initialize(saved?.MachineType ?? EMachineType.ICM, saved?.HandlingMachineType ?? EHandlingMachineType.Nothing);
            VersionInfoCollecter.MainAssembly = typeof(LoaderICM).Assembly;
            var vm = MainViewModel(model);

            Run(vm, "OkCommandSystemSendCommand");
            vm.UpdateConfig();
            model.CurrentEquipmentInfo.Config.Save(model.EquipmentConfigPath);
            model.CurrentEquipmentInfo.SaveSelectableLightSourceList();
            model.CurrentEquipmentInfo.SaveSelectableFilterList();
            model.CurrentEquipmentInfo.SaveSelectableObjectiveLensList();
            foreach (var step in new[] { "SaveSystemSetting", "SaveAFParameter", "SaveLaserCalibrationList", "SaveCalibrationParameter", "SaveAdjustmentParametert",
                "ExecuteDeleteChannelPreset", "CopyTemplateAnalysisProtocol", "CopySystemApplication" })
            {
                Run(vm, step);
            }
            Run(vm, "CopyCalibrationProtocol", model.EquipmentConfigPath);
            Run(vm, "CopyPostProcessSetting");
        }

        static object Run(AdministrationToolMainViewModel vm, string name, params object[] args)
        {
            try
            {
                return typeof(AdministrationToolMainViewModel).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void SS2000WithGasMixer_OkStepsWriteTheGasMixerSetting()
        {
            // "/S /Machine SS2000": no COM check runs on the SS2000, so the gas-mixer step has no
            // result to act on and the save goes on.
            var vm = MainViewModel(EMachineType.ICM, EHandlingMachineType.SS2000);
            Assert.True(vm.OptionUnitSettingViewModel.IsGasMixerMounted);
            vm.OptionUnitSettingViewModel.ComPortSettingViewModel.SelectComPort = new COMPort { Name = "COM9", Caption = "COM9" };

            Run(vm, "OkCommandSystemSendCommand");
            vm.UpdateConfig();
            Run(vm, "SaveSystemSetting");

            var saved = SystemSetting.Load(SystemSetting.FilePath);
            Assert.Equal("COM9", saved.GasMixerParameter.SerialCommunication.SerialPort);
            Assert.True(vm.Source.CurrentEquipmentInfo.Config.OptionUnitsICM.IsGasMixer);
        }

        [Fact]
        public void SavedCQConfiguration_StartsTheToolAndIsSavedBack()
        {
            // A CQ machine's equipment configuration reads back as CQ; "/Machine CQ" starts the
            // model on it, and OK writes it and the system setting with the CQ entry's defaults.
            // Laser calibration and adjustment files of an older version are written again from
            // the defaults the CQ entry looks up (the ICM's, the CQ1's shared ones).
            Saved(EquipmentProvider.GenDefaultEquipmentConfigurationCQV());
            var laser = Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml");
            var adjustment = Path.Combine(FolderUtil.GetSystemCondition(), "AdjustmentParameter.xml");
            var oldLaser = LaserCalibrationList.GenDefault_ICM();
            oldLaser.FileInformation.Version = "1.0";
            oldLaser.Save(laser);
            var oldAdjustment = AdjustmentParameter.GenDefault_ICM(Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems.CameraName.ICMCapture);
            oldAdjustment.FileInformation.Version = "0.9";
            oldAdjustment.Save(adjustment);
            var vm = MainViewModel(EMachineType.CQ, EHandlingMachineType.Nothing);
            Assert.IsType<TargetEquipmentInfoCQV>(vm.Source.CurrentEquipmentInfo);

            Run(vm, "OkCommandSystemSendCommand");
            vm.UpdateConfig();
            vm.Source.CurrentEquipmentInfo.Config.Save(vm.Source.EquipmentConfigPath);
            Run(vm, "SaveSystemSetting");
            Run(vm, "SaveLaserCalibrationList");
            Run(vm, "SaveAdjustmentParametert");

            Assert.Equal(EMachineType.CQ, EquipmentConfiguration.Load(vm.Source.EquipmentConfigPath).MachineType);
            Assert.Equal(Welbetor.LS.ICM.Models.ModelData.Schema.SerialCommunication.GenDefaultCQ().SerialPort, SystemSetting.Load(SystemSetting.FilePath).SerialCommunication.SerialPort);
            Assert.Equal(LaserCalibrationList.Current_Version, LaserCalibrationList.Load(laser).FileInformation.Version);
            Assert.Equal("1.0", AdjustmentParameter.Load(adjustment).FileInformation.Version);
        }

        [Fact]
        public void UpdateOfTheComList_KeepsTheChosenPort_AndOkSavesIt()
        {
            // The option page's Update refills the list; its combo box writes null into the
            // chosen port when Clear empties the list, as WPF's selector does.
            var vm = MainViewModel(EMachineType.ICM, EHandlingMachineType.Nothing);
            vm.OptionUnitSettingViewModel.IsGasMixerMounted = true;
            var ports = vm.OptionUnitSettingViewModel.ComPortSettingViewModel;
            var name = COMPortSettingViewModel.GetComPortList().Select(port => port.Name).FirstOrDefault() ?? "COM9";
            var chosen = new COMPort { Name = name, Caption = name };
            ports.ComPortList.Add(chosen);
            ports.SelectComPort = chosen;
            ports.ComPortList.CollectionChanged += (sender, e) => { if (e.Action == NotifyCollectionChangedAction.Reset) ports.SelectComPort = null; };

            ports.UpdateComPortList();

            Assert.Equal(name, ports.SelectComPort.Name);
            Run(vm, "OkCommandSystemSendCommand");
            vm.UpdateConfig();
            Run(vm, "SaveSystemSetting");
            Assert.Equal(name, SystemSetting.Load(SystemSetting.FilePath).GasMixerParameter.SerialCommunication.SerialPort);
        }

        [Fact]
        public void ComCheck_GivesTheGasMixerStepThePortThatAnswered()
        {
            // The CQ1 takes the check of the editable COM ports; the emulated unit answers both the
            // main unit's and the gas mixer's version query.
            var vm = MainViewModel(EMachineType.ICM, EHandlingMachineType.Nothing);
            vm.OptionUnitSettingViewModel.IsGasMixerMounted = true;
            var port = TestSiteEmulatedSerialPort.SS2K_MiscDeviceName;
            var serialList = new ObservableCollection<COMPort> { new COMPort { Name = "COM_NONE", Caption = "COM_NONE" }, new COMPort { Name = port, Caption = port } };
            var gasMixerPorts = vm.OptionUnitSettingViewModel.ComPortSettingViewModel.ComPortList;
            gasMixerPorts.Add(new COMPort { Name = "COM_NONE", Caption = "COM_NONE" });
            gasMixerPorts.Add(new COMPort { Name = port, Caption = port });

            Run(vm, "CheckCOMPortCaptionOfCQV", serialList, gasMixerPorts);

            // The option page's port that answered is shown as the gas mixer; choosing it is what
            // the OK step matches the check's result with.
            var chosen = gasMixerPorts.Single(item => item.Caption == "Gas Mixer");
            Assert.Equal(port, chosen.Name);
            vm.OptionUnitSettingViewModel.ComPortSettingViewModel.SelectComPort = chosen;
            var results = (List<COMPortCheckerViewModel.CheckPortItem>)typeof(AdministrationToolMainViewModel)
                .GetField("comPortCheckerLists", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm);
            var gasMixer = results.Single(item => item.TargetCaption == chosen.Caption);
            Assert.True(gasMixer.IsSerialComConnected);
            Assert.Equal(port, gasMixer.ConnectedCOMPort);

            // The step asks that port for its return format (the emulator's is already 0).
            Run(vm, "OkCommandSystemSendCommand");
        }
    }
}
