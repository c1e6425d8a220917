/*
 * Backs the administration window: it holds an AdministrationModel and binds its current equipment
 * target to the equipment and option-unit child view models. Changing the machine type pushes the
 * pending edits back into the model before switching, then rebinds the children and rechecks the
 * COM ports. The OK command first queries the gas mixer, then pushes edits, validates, and writes
 * the configuration, system setting and parameter files. It then regenerates the default channel
 * presets, copies bundled protocol and setting files, and applies machine-wide settings through
 * the registry and the netsh and fsutil tools. Cancel closes with false and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.ICM.CalibrationProtocolUpdater;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;
using Welbetor.LS.ICM.Views.AdministrationTool.Controls;
using Microsoft.Win32;
using System.Security.Principal;
using Schema = Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class AdministrationToolMainViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Starts as a no-op so the OK and Cancel commands can invoke it before the view assigns a
        /// real handler; the flag passed is true after a successful save and false on cancel.
        /// </summary>
        private Action<bool> closeAction = new Action<bool>((result)=> { });

        private EquipmentConfigurationViewModel equipmentConfigurationViewModel = new EquipmentConfigurationViewModel();

        private OptionUnitSettingViewModel optionUnitSettingViewModel = new OptionUnitSettingViewModel();

        /// <summary>
        /// Filled by CheckCOMPortCaptionOfCQV with one entry per device it probes, and read later
        /// by OkCommandSystemSendCommand to find the gas mixer's connected port; it stays null if
        /// no CQV check has run, which the null-conditional lookup there relies on.
        /// </summary>
        private List<COMPortCheckerViewModel.CheckPortItem> comPortCheckerLists;

        private AdministrationModel source;

        /// <summary>
        /// Files in the destination folder whose names start with one of these prefixes followed by
        /// a dot (for example "0001_Nuc.xml" through the ".*" pattern) are moved into a Legacy_
        /// subfolder before the bundled templates are copied.
        /// </summary>
        private string[] legacyTemplateFilePrefix = new string[]
        {
            "0001_Nuc",
            "0002_NucAndGranule",
            "0003_NucAndGranule2",
            "0004_NucAndCellBody",
            "0005_NucAndCytoplasm",
            "0006_CellAndGranule",
            "0007_CellAndGranule2"
        };

        /// <summary>
        /// Same role as the template prefixes, applied to the system application folder.
        /// </summary>
        private string[] legacySystemProtocolFilePrefix = new string[] { "CellCycle", "FISH", "Spheroid" };

        private bool isMaintenanceMode;

        private COMPortCheckerViewModel comPortCheckerViewModel;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand changeMaintenanceModeCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand msCodeCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand okCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand cancelCommand;

        /// <summary>
        /// Shared by every StartProcess call: it is cleared at the start of each run and collects
        /// that process's redirected output lines, appended one after another with no separator.
        /// </summary>
        private static StringBuilder databufSb = new StringBuilder();

        /// <summary>
        /// Setting the model rebinds every child view model and rechecks the COM ports before the
        /// machine type and target notifications are raised, so bindings read the already
        /// initialized state.
        /// </summary>
        public AdministrationModel Source
        {
            get
            {
                return source;
            }
            set
            {
                this.source = value;
                Initialize();
                this.RaisePropertyChanged("MachineType");
                this.RaisePropertyChanged("CurrentTarget");
            }
        }

        public Schema.EMachineType? MachineType
        {
            get
            {
                return ((this.source != null) ? new Schema.EMachineType?(this.source.CurrentMachineType) : null);
            }
            // A null value, or no model yet, changes nothing but still raises both notifications
            // so the view re-reads the current value. Otherwise UpdateConfig must run before
            // CurrentMachineType changes, so edits made on screen are written into the old target
            // rather than lost when the children are rebound to the new one.
            set
            {
                EMachineType? eMachineType = value;
                if (this.source != null && eMachineType != null)
                {
                    UpdateConfig();
                    this.source.CurrentMachineType = value.Value;
                    Initialize();
                }
                this.RaisePropertyChanged("MachineType");
                this.RaisePropertyChanged("CurrentTarget");
            }
        }

        /// <summary>
        /// The selectable machine types are exactly the keys of the model's edit dictionary, in the
        /// dictionary's enumeration order.
        /// </summary>
        public Schema.EMachineType[] MachineTypeList
        {
            get
            {
                if (this.source == null)
                {
                    return null;
                }
                return this.source.EditItemDic.Keys.ToArray();
            }
        }
        public TargetEquipmentInfo CurrentTarget
        {
            get
            {
                TargetEquipmentInfo result;
                if (this.source == null)
                {
                    result = null;
                }
                else
                {
                    result = this.source.CurrentEquipmentInfo;
                }
                return result;
            }
        }

        public Schema.DeploySetting CurrentDeploySetting
        {
            get
            {
                DeploySetting result;
                if (this.source == null)
                {
                    result = null;
                }
                else
                {
                    result = this.source.CurrentDeploySetting;
                }
                return result;
            }
        }

        /// <summary>
        /// The flag is pushed down to both child view models, and Title is notified as well because
        /// its suffix depends on it.
        /// </summary>
        public bool IsMaintenanceMode
        {
            get
            {
                return this.isMaintenanceMode;
            }
            set
            {
                this.isMaintenanceMode = value;
                this.RaisePropertyChanged("IsMaintenanceMode");
                this.RaisePropertyChanged("Title");
                this.equipmentConfigurationViewModel.IsMaintenanceMode = this.isMaintenanceMode;
                this.optionUnitSettingViewModel.IsMaintenanceMode = this.isMaintenanceMode;
            }
        }

        public Action<bool> CloseAction
        {
            get
            {
                return this.closeAction;
            }
            set
            {
                this.closeAction = value;
            }
        }

        public EquipmentConfigurationViewModel EquipmentConfigurationViewModel
        {
            get
            {
                return this.equipmentConfigurationViewModel;
            }
            set
            {
                this.equipmentConfigurationViewModel = value;
                this.RaisePropertyChanged("EquipmentConfigurationViewModel");
            }
        }

        public OptionUnitSettingViewModel OptionUnitSettingViewModel
        {
            get
            {
                return this.optionUnitSettingViewModel;
            }
            set
            {
                this.optionUnitSettingViewModel = value;
                this.RaisePropertyChanged("OptionUnitSettingViewModel");
            }
        }

        /// <summary>
        /// Replacing the checker also notifies the tab visibility, since the tab is shown exactly
        /// when a checker exists.
        /// </summary>
        public COMPortCheckerViewModel COMPortCheckerViewModel
        {
            get
            {
                return this.comPortCheckerViewModel;
            }
            set
            {
                this.comPortCheckerViewModel = value;
                this.RaisePropertyChanged("COMPortCheckerViewModel");
                this.RaisePropertyChanged("COMPortCheckTabVisibility");
            }
        }

        public Visibility COMPortCheckTabVisibility
        {
            get
            {
                Visibility visibility;
                if (this.comPortCheckerViewModel != null)
                {
                    visibility = Visibility.Visible;
                }
                else
                {
                    visibility = Visibility.Collapsed;
                }
                return visibility;
            }
        }

        /// <summary>
        /// Reads the model directly, so it needs Source to be set; with a software name "X" in
        /// maintenance mode the result is "X (Maintenance)".
        /// </summary>
        public string Title
        {
            get
            {
                string maintenanceSuffix = this.isMaintenanceMode ? " (Maintenance)" : "";
                return this.source.SoftwareName + maintenanceSuffix;
            }
        }

        /// <summary>
        /// Requires Source to be set. SetConfig runs first so the child view models point at the
        /// current target before their selected COM port and port lists are read below.
        /// </summary>
        public void Initialize()
        {
            this.SetConfig();
            // When the COM port is not editable, a single checker is built for the selected serial
            // port and configured baud rate, which makes the check tab visible.
            if (!this.Source.CurrentEquipmentInfo.IsEditComPort)
            {
                COMPortSettingViewModel comPortSettingViewModel = this.EquipmentConfigurationViewModel.ComPortSettingViewModel;
                int baudRate = this.Source.CurrentEquipmentInfo.SerialCommunication.BaudRate;
                this.COMPortCheckerViewModel = new COMPortCheckerViewModel();
                this.COMPortCheckerViewModel.InitializeSS2000(comPortSettingViewModel.SelectComPort.Name, baudRate);
            }
            else
            {
                // Clearing the checker collapses the check tab; in this branch the port captions
                // are checked in the lists themselves instead.
                this.COMPortCheckerViewModel = null;
                var serialLists = this.EquipmentConfigurationViewModel.ComPortSettingViewModel.ComPortList;
                var optionLists = this.OptionUnitSettingViewModel.ComPortSettingViewModel.ComPortList;
                // The serial and option port lists are checked against each other, and each list's
                // change event (its Update button) rechecks it first.
                this.EquipmentConfigurationViewModel.ComPortSettingViewModel.UpdateComPortList();
                this.OptionUnitSettingViewModel.ComPortSettingViewModel.UpdateComPortList();
                CheckCOMPortCaptionOfCQV(serialLists, optionLists);
                // Each handler passes its own list as the main list, so ports found in that list
                // are captioned there and the matching entry in the other list is renamed too.
                EquipmentConfigurationViewModel.ComPortSettingViewModel.UpdatedComPortList += () =>
                {
                    CheckCOMPortCaptionOfCQV(serialLists, optionLists);
                };
                OptionUnitSettingViewModel.ComPortSettingViewModel.UpdatedComPortList += () =>
                {
                    CheckCOMPortCaptionOfCQV(optionLists, serialLists);
                };
            }
        }

        /// <summary>
        /// Builds a fresh checker from the main serial settings and the gas mixer's serial settings
        /// (held in the variable named camera) and keeps its list of probe items in
        /// comPortCheckerLists, replacing any earlier result. Each item is then tried against the
        /// ports of mainList.
        /// </summary>
        private void CheckCOMPortCaptionOfCQV(ObservableCollection<COMPort> mainList, ObservableCollection<COMPort> subList)
        {
            var serial = Source.CurrentEquipmentInfo.SerialCommunication;
            var camera = Source.CurrentEquipmentInfo.GasMixerParameter.SerialCommunication;
            COMPortCheckerViewModel comPortCheckerViewModel = new COMPortCheckerViewModel();
            comPortCheckerLists = comPortCheckerViewModel.InitializeCQV(serial.SerialPort, serial.BaudRate, camera.SerialPort, camera.BaudRate);

            foreach (var item in comPortCheckerLists)
            {
                CheckSerialConnectedCommunication(mainList, subList, item);
            }
        }

        /// <summary>
        /// The option-unit view model gets both the equipment target and the deploy setting; both
        /// are null when no model is set.
        /// </summary>
        public void SetConfig()
        {
            this.EquipmentConfigurationViewModel.Source = this.CurrentTarget;
            this.OptionUnitSettingViewModel.Source = this.CurrentTarget;
            this.OptionUnitSettingViewModel.SourceDeploy = this.CurrentDeploySetting;
        }

        /// <summary>
        /// Writes the on-screen edits of each child view model back into its source, skipping any
        /// child that has no source bound. Silent mode is passed through to the equipment update.
        /// </summary>
        public void UpdateConfig()
        {
            if (this.EquipmentConfigurationViewModel.Source != null)
            {
                this.EquipmentConfigurationViewModel.UpdateSource(this.Source.IsSilentMode);
            }
            if (this.OptionUnitSettingViewModel.Source != null)
            {
                this.OptionUnitSettingViewModel.UpdateSource();
            }
            if (this.OptionUnitSettingViewModel.SourceDeploy != null)
            {
                this.OptionUnitSettingViewModel.UpdateSourceDeploy();
            }
        }

        /// <summary>
        /// Only the ICM machine type opens this window. An open instance is found by comparing type
        /// names over the application's windows and is hidden and shown again instead of opening a
        /// second copy.
        /// </summary>
        public void ShowMsCode()
        {
            var machineType = MachineType;
            if (machineType != null)
            {
                if (machineType == EMachineType.ICM)
                {
                    foreach (var item in Application.Current.Windows)
                    {
                        if (item.GetType().Name == typeof(CV1000MSColdeWindow).Name)
                        {
                            ((Window)item).Hide();
                            ((Window)item).Show();
                            return;

                        }
                    }
                    var window = new CV1000MSColdeWindow();
                    window.Show();
                }
            }
        }

        /// <summary>
        /// Edits are pushed into the model first so the checks below see them. Both checks run
        /// before any write, so a rejected save leaves every file untouched and the window open.
        /// Returns true only after all the writes and system settings below have run.
        /// </summary>
        private bool Save()
        {
            UpdateConfig();

            if (CheckLampValue() == false)
            {
                return false;
            }
            if (CheckExternalControlSettingValue() == false)
            {
                return false;
            }

            // The configuration is written before CopyCalibrationProtocol, which receives this
            // path and reads the freshly saved file.
            string equipmentConfigurationPath = Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml");
            this.source.CurrentEquipmentInfo.Config.Save(equipmentConfigurationPath);
            this.source.CurrentEquipmentInfo.SaveSelectableLightSourceList();
            this.source.CurrentEquipmentInfo.SaveSelectableFilterList();
            this.source.CurrentEquipmentInfo.SaveSelectableObjectiveLensList();
            SaveSystemSetting();
            SaveAFParameter();
            SaveLaserCalibrationList();
            SaveCalibrationParameter();
            SaveAdjustmentParametert();
            SaveDefaultChannelPreset();
            CopyTemplateAnalysisProtocol();
            CopySystemApplication();
            CopyCalibrationProtocol(equipmentConfigurationPath);
            CopyPostProcessSetting();
            SetFTDILatencyTimer();
            SetExternalControlSetting();
            // A value of -1 is read here as "leave unchanged"; any other value is handed to fsutil
            // as the 8dot3name setting.
            if ((int)this.Source.Setting8dot3Value != -1)
            {
                Set8ot3GlobalSetting((int)this.Source.Setting8dot3Value);
            }
            return true;
        }

        /// <summary>
        /// A missing file is replaced by a default for the current machine type, falling back to
        /// CV1000 when no type is set. An existing file is loaded and its other sections are kept,
        /// while the sections edited here are overwritten.
        /// </summary>
        private void SaveSystemSetting()
        {
            string filePath = Schema.SystemSetting.FilePath;
            Schema.SystemSetting systemSetting;
            if (!File.Exists(filePath))
            {
                systemSetting = Schema.SystemSetting.GenDefault(MachineType ?? Schema.EMachineType.CV1000, this.source.CurrentHandlingMachineType);
            }
            else
            {
                systemSetting = Schema.SystemSetting.Load(filePath);
            }
            // This must read the stored version before the next line stamps it as "6.0", since the
            // retry parameters are updated according to the version they came from.
            Schema.AutoFocusRetryParameter.UpdateAFRetryParameter(systemSetting.FileInformation.Version, systemSetting.AutoFocusRetryParameter);
            systemSetting.FileInformation.Version = "6.0";
            systemSetting.DeploySetting = this.OptionUnitSettingViewModel.SourceDeploy;
            systemSetting.SerialCommunication = this.source.CurrentEquipmentInfo.SerialCommunication;
            systemSetting.ExternalControlSetting = source.CurrentEquipmentInfo.ExternalControlSetting;
            systemSetting.CVMetadataSystemParameter = source.CurrentEquipmentInfo.CVMetadataSystemParameter;
            systemSetting.GasMixerParameter = this.source.CurrentEquipmentInfo.GasMixerParameter;
            systemSetting.Save(filePath);
        }

        /// <summary>
        /// Chooses the default generator by machine family (ICM, then CQV, otherwise CV1000). A
        /// missing file is created from the default. An existing file at version "6.0" is left as
        /// is; any other version is passed with a fresh default to UpdateParameterList, and the
        /// default list is what gets saved.
        /// </summary>
        private void SaveAFParameter()
        {
            string filePath = Path.Combine(FolderUtil.GetSystemCondition(), "AutoFocusParameterList.xml");
            Func<Schema.AutoFocusParameterList> genDefault;
            if (Schema.EnumExtendMethod.IsICM(this.source.CurrentMachineType))
            {
                genDefault = new Func<Schema.AutoFocusParameterList>(Schema.AutoFocusParameterList.GenDefault_ICM);
            }
            else if (Schema.EnumExtendMethod.IsCQV(this.source.CurrentMachineType))
            {
                genDefault = new Func<Schema.AutoFocusParameterList>(Schema.AutoFocusParameterList.GenDefault_CQ);
            }
            else
            {
                genDefault = new Func<Schema.AutoFocusParameterList>(Schema.AutoFocusParameterList.GenDefault_CV1000);
            }
            if (!File.Exists(filePath))
            {
                genDefault().Save(filePath);
                return;
            }
            Schema.AutoFocusParameterList autoFocusParameterList = Schema.AutoFocusParameterList.Load(filePath);
            if (autoFocusParameterList.FileInformation.Version != "6.0")
            {
                Schema.AutoFocusParameterList defaultList = genDefault();
                Schema.AutoFocusParameterList.UpdateParameterList(defaultList, autoFocusParameterList);
                defaultList.Save(filePath);
            }
        }

        /// <summary>
        /// Looks up the calibration list for the camera currently in use; when none exists nothing
        /// is written. A list whose version is not "2.0" is regenerated using the camera's ratio.
        /// The file is written only if it is missing, was regenerated, or the camera differs from
        /// the one found at startup, so an unchanged setup keeps its file.
        /// </summary>
        private void SaveLaserCalibrationList()
        {
            var camera = EquipmentProvider.GetCurrentCameraName(source.CurrentEquipmentInfo.Config.CameraPortInfos);
            var laserCalibration = source.CurrentEquipmentInfo.LaserCalibrationDic.ContainsKey(camera) ? source.CurrentEquipmentInfo.LaserCalibrationDic[camera] : null;
            if (laserCalibration != null)
            {
                var initialize = false;
                if (laserCalibration.FileInformation.Version != "2.0")
                {
                    laserCalibration = source.CurrentEquipmentInfo.GenDefaultLaserCalibrationList(Schema.LaserCalibrationList.GetLaserCalibrationRatio(camera));
                    initialize = true;
                }
                var isChange = camera != source.CurrentEquipmentInfo.CameraNameAtStartup;
                var path = Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml");
                if (File.Exists(path) == false || initialize || isChange)
                {
                    laserCalibration.Save(path);
                }
            }
        }

        /// <summary>
        /// Same pattern as the laser calibration list, with version "1.0" and
        /// AdjustmentParameter.xml: regenerate on a version mismatch, and write only when the file
        /// is missing, the data was regenerated, or the camera changed since startup.
        /// </summary>
        private void SaveAdjustmentParametert()
        {
            var equipmentInfo = source.CurrentEquipmentInfo;
            var currentVersion = "1.0";
            var currentFileName = "AdjustmentParameter.xml";
            var camera = EquipmentProvider.GetCurrentCameraName(equipmentInfo.Config.CameraPortInfos);
            var adjustmentParameter = equipmentInfo.AdjustmentParameterDic.ContainsKey(camera) ? equipmentInfo.AdjustmentParameterDic[camera] : null;
            if (adjustmentParameter != null)
            {
                var initialize = false;
                if (adjustmentParameter.FileInformation.Version != currentVersion)
                {
                    adjustmentParameter = equipmentInfo.GenAdjustmentParameter(camera);
                    initialize = true;
                }
                var isChange = camera != equipmentInfo.CameraNameAtStartup;
                var path = Path.Combine(FolderUtil.GetSystemCondition(), currentFileName);
                if (File.Exists(path) == false || initialize || isChange)
                {
                    adjustmentParameter.Save(path);
                }
            }
        }

        /// <summary>
        /// A missing or unreadable file falls back to the default; any exception from Load is
        /// caught and treated as unreadable.
        /// </summary>
        private void SaveCalibrationParameter()
        {
            string filePath = Path.Combine(FolderUtil.GetCalibrationSettingFolder(), "FlatFieldCalibrationParameter.xml");
            Schema.FlatFieldCalibrationParameter flatFieldCalibrationParameter;
            bool isRegenerated = false;
            if (!File.Exists(filePath))
            {
                flatFieldCalibrationParameter = Schema.FlatFieldCalibrationParameter.GenDefault();
                isRegenerated = true;
            }
            else
            {
                try
                {
                    flatFieldCalibrationParameter = Schema.FlatFieldCalibrationParameter.Load(filePath);
                }
                catch
                {
                    flatFieldCalibrationParameter = Schema.FlatFieldCalibrationParameter.GenDefault();
                    isRegenerated = true;
                }
            }
            // Filters are sorted by wavelength before Update so the parameters are matched in
            // ascending wavelength order.
            List<Schema.EmissionFilter> emissionFilters = (from item in this.source.CurrentEquipmentInfo.Config.EmissionFilters.GetEmissionFilter()
                                                orderby item.WaveLength
                                                select item).ToList<Schema.EmissionFilter>();

            // The file is rewritten only when it was regenerated or Update reports a change, so an
            // up-to-date file keeps its timestamp.
            var result = Schema.FlatFieldCalibrationParameter.Update(flatFieldCalibrationParameter, emissionFilters);
            if (isRegenerated == true || result == true)
            {
                flatFieldCalibrationParameter.Save(filePath);
            }
        }

        /// <summary>
        /// Rebuilds the default channel presets from scratch. Names are numbered in order of
        /// creation, so with confocal, bright field and the uniformizer all present the files are
        /// 01_ConfocalFluorescence, 02_ConfocalFluorescence_and_BrightField, 03_EpiFluorescence,
        /// 04_EpiFluorescence_and_BrightField and 05_BrightField; without the uniformizer the last
        /// one becomes 03_BrightField.
        /// </summary>
        private void SaveDefaultChannelPreset()
        {
            var addNumber = 1;
            var config = source.CurrentEquipmentInfo.Config;

            // Confocal needs at least one laser and at least one emission filter other than the
            // default Through filter; bright field needs a lamp and the Through filter.
            bool hasConfocal = config.LightSourceList.Any(item => item.ToLightSourceParameter().Type == LightSourceType.Laser)
                && config.EmissionFilters.Any(item => item.Name != EmissionFilter.GenDefault_Through().Name);
            bool hasBrightField = config.LightSourceList.Any(item => item.ToLightSourceParameter().Type == LightSourceType.Lamp)
                && config.EmissionFilters.Any(item => item.Name == EmissionFilter.GenDefault_Through().Name);
            bool hasUniformizer = config.OptionUnitsICM.IsUniformizer is true;

            // Every existing preset file is deleted first, so presets from an earlier
            // configuration do not remain next to the new ones.
            ExecuteDeleteChannelPreset();

            if (hasConfocal)
            {
                List<Channel> channels = new List<Channel>();
                foreach (var lightSource in config.LightSourceList.Where(item => item.ToLightSourceParameter().Type == LightSourceType.Laser))
                {
                    var channel = CreateChannelInstance(lightSource, true);
                    // Channels are deduplicated by emission wavelength: a later light source whose
                    // resolved filter has a wavelength already taken is dropped, so the earlier
                    // source in list order wins.
                    if (!channels.Any(item => item.Emission.WaveLength == channel.Emission.WaveLength))
                    {
                        channels.Add(channel);
                    }
                }
                ExecuteSave($"{addNumber:00}_ConfocalFluorescence", channels);
                ++addNumber;
            }
            if (hasConfocal && hasBrightField)
            {
                List<Channel> channels = new List<Channel>();
                // This preset walks every light source, lamps included, so the bright field
                // channel is added next to the confocal ones.
                foreach (var lightSource in config.LightSourceList)
                {
                    var channel = CreateChannelInstance(lightSource, true);
                    if (!channels.Any(item => item.Emission.WaveLength == channel.Emission.WaveLength))
                    {
                        channels.Add(channel);
                    }
                }
                ExecuteSave($"{addNumber:00}_ConfocalFluorescence_and_BrightField", channels);
                ++addNumber;
            }
            if (hasUniformizer)
            {
                if (hasConfocal)
                {
                    List<Channel> channels = new List<Channel>();
                    foreach (var lightSource in config.LightSourceList.Where(item => item.ToLightSourceParameter().Type == LightSourceType.Laser))
                    {
                        // Passing false turns the laser channels into Epi channels without the
                        // CSU, the only difference from the confocal preset above.
                        var channel = CreateChannelInstance(lightSource, false);
                        if (!channels.Any(item => item.Emission.WaveLength == channel.Emission.WaveLength))
                        {
                            channels.Add(channel);
                        }
                    }
                    ExecuteSave($"{addNumber:00}_EpiFluorescence", channels);
                    ++addNumber;
                }
                if (hasConfocal && hasBrightField)
                {
                    List<Channel> channels = new List<Channel>();
                    foreach (var lightSource in config.LightSourceList)
                    {
                        var channel = CreateChannelInstance(lightSource, false);
                        if (!channels.Any(item => item.Emission.WaveLength == channel.Emission.WaveLength))
                        {
                            channels.Add(channel);
                        }
                    }
                    ExecuteSave($"{addNumber:00}_EpiFluorescence_and_BrightField", channels);
                    ++addNumber;
                }
            }
            if (hasBrightField)
            {
                List<Channel> channels = new List<Channel>();
                // Only the first lamp in the list is used; hasBrightField guarantees one exists.
                var lightSource = config.LightSourceList.First(item => item.ToLightSourceParameter().Type == LightSourceType.Lamp);
                var channel = CreateChannelInstance(lightSource, true);
                channels.Add(channel);
                ExecuteSave($"{addNumber:00}_BrightField", channels);
                ++addNumber;
            }
        }

        /// <summary>
        /// Shutter management and laser enhancement are turned off, and the channels are renumbered
        /// from 1 before saving. The file name is the preset name plus the extension of
        /// "MeasurementProtocol.xml", for example 01_BrightField.xml in the preset channel folder.
        /// </summary>
        private void ExecuteSave(string name, List<Channel> channels)
        {
            var channelList = new ChannelList()
            {
                DoShutterManagement = false,
                DoLaserEnhancement = false
            };
            channelList.AddRange(channels);
            AdministrationToolMainViewModel.UpdateChannelNumberAndName(channelList);
            var info = new FileInformation()
            {
                Name = name,
                Description = "Default Channel Preset",
                Version = "1.0",
                CreateTime = DateTimeOffset.Now,
                CreateUser = Environment.UserName,
            };
            var doc = new PresetChannelList(Path.Combine(FolderUtil.GetSystemPresetChannel(),
                $"{name}{Path.GetExtension("MeasurementProtocol.xml")}"), false)
            {
                Channels = channelList,
                FileInformation = info,
            };
            doc.Save();
        }

        private void ExecuteDeleteChannelPreset()
        {
            var paths = Directory.GetFiles(FolderUtil.GetSystemPresetChannel());
            foreach (var path in paths)
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Numbers the channels 1, 2, 3 in list order and sets each name afterwards, since the name
        /// comes from ToString once the number is set.
        /// </summary>
        internal static void UpdateChannelNumberAndName(List<Channel> channels)
        {
            int number = 1;
            foreach (var item in channels)
            {
                item.Number = number;
                item.Name = item.ToString();
                ++number;
            }
        }

        /// <summary>
        /// Builds one channel with fixed defaults: objective index 0, a centered Z stack of 3
        /// slices with no offset, gain index 0 and binning 1. A laser gives ConfocalFluorescence
        /// with the CSU or Epi without it; any other source gives BrightField.
        /// </summary>
        private Channel CreateChannelInstance(ILightSource lightSource, bool useCSU)
        {
            var equipmentConfiguration = this.source.CurrentEquipmentInfo.Config;
            var channelUtil = new ChannelUtil(equipmentConfiguration);
            var emissionInfo = channelUtil.GetEmissionInfo();

            MethodType methodType;
            if (lightSource.ToLightSourceParameter().Type == LightSourceType.Laser)
            {
                methodType = useCSU ? MethodType.ConfocalFluorescence : MethodType.Epi;
            }
            else
            {
                methodType = MethodType.BrightField;
            }

            var channel = new Channel()
            {
                Method = methodType,
                UseCSU = useCSU,
                LightSource = lightSource.ToLightSourceParameter(),
                ObjectiveIndex = 0,
                ZParameter = new ZParameter()
                {
                    ZStackMode = Schema.EChannelZStackMode.Center1,
                    ZSliceNumber = 3,
                    ZOffset = 0.0m,
                },
            };

            // The emission filter is resolved from the partly built channel, and the view color
            // and camera below both depend on its result.
            channel.Emission = channelUtil.GetEmissionFilterSetting(channel, emissionInfo);
            // A wavelength of 0 is shown white; any other wavelength is mapped to a color with
            // limits applied.
            channel.ViewSetting = new ViewSetting()
            {
                Color = channel.Emission.WaveLength == 0 ? Colors.White : WaveLengthToColor.GetColorFromWavelengthLimit(channel.Emission.WaveLength),
                IsAuto = true,
            };
            IGainParameter gain = new GainSelectParameter()
            {
                Index = 0,
            };

            // The camera is the first port whose camera position equals the emission filter's
            // wheel index; its port number is used both as the setting number and, minus one, as
            // the index for the parameter key, so port number 1 reads entry 0.
            int camera = source.CurrentEquipmentInfo.Config.CameraPortInfos.First(cam => cam.CameraParameter.CameraPosition.Position == channel.Emission.FilterWheelIndex.Value).Number;

            channel.CameraSetting = new CameraSetting()
            {
                Number = camera,
                Name = "",
                Caption = "",
                Binning = 1,
                Gain = gain,
                Key = equipmentConfiguration.CameraPortInfos[camera - 1].CameraParameterKey
            };

            // The name is taken from ToString only after the emission, view and camera settings
            // are assigned.
            channel.Name = channel.ToString();
            return channel;
        }

        /// <summary>
        /// Runs only when the bundled folder exists next to the main assembly; older templates with
        /// the listed prefixes are moved aside before copying.
        /// </summary>
        private void CopyTemplateAnalysisProtocol()
        {
            // TemplateAnalysisProtocol のコピー
            var sourceDir = Path.Combine(Path.GetDirectoryName(VersionInfoCollecter.MainAssembly.Location), "TemplateAnalysisProtocol");
            if (Directory.Exists(sourceDir))
            {
                var destDir = FolderUtil.GetSystemTemplateAnalysisProtocolFolder();
                this.CopyProtocolFileAndImage(sourceDir, destDir, this.legacyTemplateFilePrefix);
            }
        }

        private void CopySystemApplication()
        {
            var sourceDir = Path.Combine(Path.GetDirectoryName(VersionInfoCollecter.MainAssembly.Location), "SystemApplication");
            if (Directory.Exists(sourceDir))
            {
                var destDir = FolderUtil.GetSystemTemplateApplicationFolder(true);
                this.CopyProtocolFileAndImage(sourceDir, destDir, this.legacySystemProtocolFilePrefix);
            }
        }

        /// <summary>
        /// Unlike the other copy steps, this one always runs the updater, which receives the source
        /// folder, the destination folder and the saved equipment configuration path.
        /// </summary>
        private void CopyCalibrationProtocol(string equipmentConfigurationPath)
        {
            var sourceDir = Path.Combine(Path.GetDirectoryName(VersionInfoCollecter.MainAssembly.Location), "CalibrationProtocol");
            var destDir = FolderUtil.GetCalibrationProtocolFolder();
            var updateTools = new CalibrationProtocolUpdater.CalibrationProtocolUpdater();
            var ret = updateTools.Exec(sourceDir, destDir, equipmentConfigurationPath);
            // A failed run does not stop the save; the message in Item2 and the text of Item3 are
            // written after the folder paths, in a file named with a timestamp such as
            // 20240101_093000_update_calibration_protocol_error.txt.
            if (ret.Item1 == false)
            {
                // エラー時最終的にファイル化してデスクトップに出力する
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var now = DateTime.Now;
                using (FileStream fs = new FileStream(Path.Combine(desktopPath, now.ToString("yyyyMMdd_HHmmss") + "_update_calibration_protocol_error.txt"), FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        sw.WriteLine("Convert CalibrationProtocol Error");
                        sw.WriteLine("BaseFolder:" + sourceDir);
                        sw.WriteLine("OutputFolder:" + destDir);
                        sw.WriteLine("EquipmentConfig:" + equipmentConfigurationPath);
                        sw.WriteLine("");
                        if (ret.Item2 != null)
                        {
                            sw.Write(ret.Item2);
                        }
                        if (ret.Item3 != null)
                        {
                            sw.Write(ret.Item3.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every bundled file that is missing or older at the destination, and grants modify
        /// permission on each copied file.
        /// </summary>
        private void CopyPostProcessSetting()
        {
            var sourceDir = Path.Combine(Path.GetDirectoryName(VersionInfoCollecter.MainAssembly.Location), "PostProcessSetting");
            var destDir = FolderUtil.GetCVPostProcessSystemSettingFolder(true);
            CopyFiles(sourceDir, destDir, "*.*", true);
        }

        /// <summary>
        /// FTDIドライバーのデバイスがUSBでつながると同時に動作するレイテンシタイマーを設定をする
        /// </summary>
        private void SetFTDILatencyTimer(int latencyValue = 2)
        {
            try
            {
                // Only values from 2 to 16 are accepted; the default 2 is in range. The thrown
                // exception is caught below and shown like any other failure.
                if (latencyValue < 2 || latencyValue > 16)
                {
                    throw new IndexOutOfRangeException("SetLatencyTimer: arg " + latencyValue.ToString() + " is out of range. Range: " + 2.ToString() + "-" + 16.ToString() + ".");
                }
                var targetRegPathList = new List<string>();
                var regPath = "SYSTEM\\CurrentControlSet\\Enum\\FTDIBUS\\";

                // If the FTDIBUS key is absent, no such device has been registered and nothing is
                // done.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key is null)
                    {
                        return;
                    }
                    var deviceIdList = key.GetSubKeyNames();
                    foreach (var item in deviceIdList)
                    {
                        // Each device id leads to its 0000 instance's Device Parameters key, where
                        // the timer value is stored.
                        targetRegPathList.Add(regPath + item + "\\0000\\Device Parameters\\");
                    }
                }

                var valueName = "LatencyTimer";

                foreach (var item in targetRegPathList)
                {
                    // The key is first opened read-only, and the writable open happens only when
                    // the stored value differs, so devices already at the target value are not
                    // rewritten.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(item))
                    {
                        if ((int)key.GetValue(valueName) == latencyValue)
                        {
                            continue;
                        }
                    }
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(item, true))
                    {
                        key.SetValue(valueName, latencyValue);
                    }
                }
            }
            catch (Exception ex)
            {
                App.ShowError("Set Latency Timer Error", ex);
            }
        }

        private void Set8ot3GlobalSetting(int val)
        {
            try
            {
                // Runs "fsutil 8dot3name set" with the given value; the exit code and output are
                // not checked, and only exceptions are shown.
                var parameter = "8dot3name set " + val.ToString();
                int exitcode = int.MaxValue;
                var message = string.Empty;

                string name = "fsutil";

                StartProcess(parameter, out exitcode, out message, name);
            }
            catch (Exception ex)
            {
                App.ShowError("Set 8ot3Disable Error", ex);
            }
        }

        /// <summary>
        /// ExternalControlSettingの設定を行う
        /// </summary>
        private void SetExternalControlSetting()
        {
            var setting = this.source.CurrentEquipmentInfo.ExternalControlSetting;

            if (Uri.TryCreate(setting.TempServiceURI, UriKind.Absolute, out Uri url))
            {
                this.DeleteHttpSetting(url);
            }

            if (setting.IsEnabled && Uri.TryCreate(setting.ServiceURI, UriKind.Absolute, out url))
            {
                this.SetHttpSetting(url);
            }
        }

        private void SetHttpSetting(Uri url)
        {
            try
            {
                var unescapedPath = Uri.UnescapeDataString(url.AbsolutePath);
                // The path is embedded in a quoted command-line argument, so a quote inside it is
                // rejected before netsh is started.
                if (unescapedPath.Contains("\""))
                {
                    throw new ArgumentException("Invalid service URI: " + url);
                }
                var urlPath = $"\"{url.Scheme}://+:{url.Port}{unescapedPath}\"";

                var identity = new SecurityIdentifier("S-1-1-0"); //"S-1-1-0"はeveryone

                // The translated account name is prefixed with a backslash and quoted, since the
                // name can contain spaces.
                var identityUserName = $"\"\\{identity.Translate(typeof(NTAccount)).ToString()}\"";

                var parameter = $"http add urlacl url={urlPath} " + $"user={identityUserName}";
                int exitcode = int.MaxValue;
                var message = string.Empty;

                string name = "netsh";

                // A non-zero exit code is turned into an exception carrying the captured output
                // and code, which the catch below shows to the user.
                if (StartProcess(parameter, out exitcode, out message, name) == false)
                {
                    StringBuilder str = new StringBuilder();
                    str.AppendLine(message);
                    str.AppendLine($"exitcode: {exitcode}");
                    throw new ArgumentException(str.ToString());
                }
            }
            catch (Exception ex)
            {
                App.ShowError("Set Http Setting Error", ex);
            }
        }

        /// <summary>
        /// Lists the current reservations and deletes the URL only if the listing contains it,
        /// built the same way as in SetHttpSetting, so an absent reservation does not produce a
        /// failing netsh call.
        /// </summary>
        private void DeleteHttpSetting(Uri url)
        {
            try
            {
                int exitcode = int.MaxValue;
                string message = string.Empty;
                string name = "netsh";

                // 存在チェック
                if (StartProcess("http show urlacl", out exitcode, out message, name) == true)
                {
                    var urlString = url.Scheme + "://+:" + url.Port + Uri.UnescapeDataString(url.AbsolutePath);
                    if (message.Contains(urlString) && urlString.Contains("\"") == false)
                    {
                        exitcode = int.MaxValue;
                        message = string.Empty;

                        var urlPath = $"\"{ urlString }\"";

                        // 削除処理
                        var parameter = "http delete urlacl url=" + urlPath;
                        StartProcess(parameter, out exitcode, out message, name);
                    }
                }
            }
            catch (Exception ex)
            {
                App.ShowError("Delete Http Setting Error", ex);
            }
        }

        /// <summary>
        /// Starts the tool hidden with redirected output, waits up to 10 seconds and throws a
        /// TimeoutException if it has not exited. Returns true only for exit code 0; the code and
        /// the captured output are returned either way. Because the buffer is static, calls must
        /// not overlap.
        /// </summary>
        private static bool StartProcess(string parameter, out int exitcode, out string message, string name = "netsh")
        {
            var result = false;

            var psi = new System.Diagnostics.ProcessStartInfo(name, parameter);
            psi.Verb = "runas";
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            using (Process p = new Process())
            {
                p.StartInfo = psi;
                // The shared buffer is cleared before the process starts so the message holds only
                // this run's output.
                databufSb.Clear();
                p.OutputDataReceived += new DataReceivedEventHandler(DataReceived);
                p.Start();
                p.BeginOutputReadLine();
                if (p.WaitForExit(10000) == false)
                {
                    throw new TimeoutException(name + " process wait timeout");
                }
                if (p.ExitCode == 0)
                {
                    result = true;
                }
                exitcode = p.ExitCode;
                message = databufSb.ToString();
                return result;
            }
        }

        /// <summary>
        /// Called for each output line; lines are appended without separators.
        /// </summary>
        private static void DataReceived(object sender, DataReceivedEventArgs e)
        {
            databufSb.Append(e.Data);
        }

        /// <summary>
        /// プロトコル、イメージファイルをコピーする(従来のテンプレートプロトコルはAnalysisProtocol/TemplateAnalysisProtocol/Legacy_yyyyMMddHHmmssにMoveする)
        /// </summary>
        private void CopyProtocolFileAndImage(string sourceDir, string destDir, string[] legacyFilePrefix)
        {
            // DestDirに古いファイルが存在していれば、Legacy_フォルダ配下にMoveする
            if (Directory.Exists(destDir) && legacyFilePrefix != null)
            {
                // One timestamped folder is used for the whole run and created only when the first
                // matching file is found, so no empty Legacy_ folder is left behind.
                var baseSubDir = Path.Combine(destDir, "Legacy_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                foreach (var prefix in legacyFilePrefix)
                {
                    foreach (var file in Directory.GetFiles(destDir, prefix + ".*"))
                    {
                        var fileName = Path.GetFileName(file);
                        if (Directory.Exists(baseSubDir) == false)
                        {
                            Directory.CreateDirectory(baseSubDir);
                        }
                        File.Move(file, Path.Combine(baseSubDir, fileName));
                    }
                }
            }

            // ファイルのコピー
            var xmlExt = ".xml";
            var pngExt = ".png";
            foreach (var sourceXmlPath in Directory.GetFiles(sourceDir, $"*{xmlExt}"))
            {
                var fileNameWithoutExt = Path.GetFileNameWithoutExtension(sourceXmlPath);
                var ext = Path.GetExtension(sourceXmlPath);
                var sourcePngPath = Path.Combine(sourceDir, $"{fileNameWithoutExt}{pngExt}");
                var destXmlPath = Path.Combine(destDir, $"{fileNameWithoutExt}{ext}");
                var destPngPath = Path.Combine(destDir, $"{fileNameWithoutExt}{pngExt}");
                // A protocol is copied when it is missing at the destination or the bundled file
                // is newer. Its PNG of the same base name is copied only together with it, so an
                // image is never refreshed on its own.
                if (!File.Exists(destXmlPath) || File.GetLastWriteTime(sourceXmlPath) > File.GetLastWriteTime(destXmlPath))
                {
                    File.Copy(sourceXmlPath, destXmlPath, true);
                    this.ResetReadonlyAttribute(destXmlPath);
                    if (File.Exists(sourcePngPath) == true)
                    {
                        File.Copy(sourcePngPath, destPngPath, true);
                        this.ResetReadonlyAttribute(destPngPath);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each file matching the pattern when the destination copy is missing or older,
        /// clears its read-only flag, and optionally grants modify permission; any failure from the
        /// permission call is returned in an out value that is not inspected.
        /// </summary>
        private void CopyFiles(string sourceDir, string destDir, string searchPattern, bool addModifyPermissionOfEveryone = false)
        {
            foreach (var sourcePath in Directory.GetFiles(sourceDir, searchPattern))
            {
                var fileName = Path.GetFileName(sourcePath);
                var destPath = Path.Combine(destDir, fileName);
                if (!File.Exists(destPath) || File.GetLastWriteTime(sourcePath) > File.GetLastWriteTime(destPath))
                {
                    File.Copy(sourcePath, destPath, true);
                    this.ResetReadonlyAttribute(destPath);
                    if (addModifyPermissionOfEveryone == true)
                    {
                        Exception exception = null;
                        Util.FileUtil.AddFilePermissionForModify(destPath, out exception, null);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the read-only bit and keeps the other attributes, so a later File.Copy with
        /// overwrite onto this file does not fail on a read-only target.
        /// </summary>
        private void ResetReadonlyAttribute(string path)
        {
            var attr = File.GetAttributes(path);
            attr &= ~FileAttributes.ReadOnly;
            File.SetAttributes(path, attr);
        }

        #region 保存前検証メソッド

        /// <summary>
        /// Lamp起動チェックを行います
        /// </summary>
        private bool CheckLampValue()
        {
            if (Schema.EnumExtendMethod.IsCQSeries(this.source.CurrentMachineType))
            {
                var currentlampCheck = this.source.CurrentEquipmentInfo.Config.LightSourceList.SingleOrDefault(item => item is Schema.Lamp) != null;

                var optionUnit = this.source.CurrentEquipmentInfo.Config.OptionUnitsICM;

                var optionUnitLampCheck = optionUnit.IsBrightFieldLampUnit || optionUnit.IsPhaseLampUnit;

                if (currentlampCheck && !optionUnitLampCheck)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Please check Light Source and Lamp option.", "Lamp Validation Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// ExternalControlSettingのバリデーションを行います
        /// </summary>
        private bool CheckExternalControlSettingValue()
        {
            if (Schema.EnumExtendMethod.IsCQSeries(this.source.CurrentMachineType))
            {
                var extControlURL = this.source.CurrentEquipmentInfo.ExternalControlSetting.ServiceURI;
                var crlSerialNumber = this.source.CurrentEquipmentInfo.ExternalControlSetting.CrlSerialNumberOfEventReceiver;

                if (string.IsNullOrEmpty(extControlURL) == false)
                {
                    Uri url = null;
                    var isValid = Uri.TryCreate(extControlURL, UriKind.Absolute, out url) && (url.Scheme == Uri.UriSchemeHttp || (url.Scheme == Uri.UriSchemeHttps && string.IsNullOrEmpty(crlSerialNumber) == false));
                    var isInvalid = !isValid;
                    if (isInvalid == true)
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Inputted value is invalid.\nPlease check External Control Setting.", "External Control Setting Validation Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    return !isInvalid;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// The first port in mainList that passes the item's connection check wins: both lists get
        /// the item's caption for that port, and the port name and connected flag are recorded on
        /// the item for later use by the OK command. An item that matches no port is left
        /// unconnected.
        /// </summary>
        private void CheckSerialConnectedCommunication(ObservableCollection<COMPort> mainList, ObservableCollection<COMPort> subList, COMPortCheckerViewModel.CheckPortItem checkerItem)
        {
            foreach (var comport in mainList)
            {
                if (checkerItem.CheckConnectionFunc(comport.Name, comport.Caption, checkerItem.BaudRate))
                {
                    ChangeCaptionName(subList, comport, checkerItem.TargetCaption);
                    checkerItem.ConnectedCOMPort = comport.Name;
                    checkerItem.IsSerialComConnected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The port in the other list is matched by name, and only its first match is renamed; the
        /// port from the main list is always renamed.
        /// </summary>
        private void ChangeCaptionName(ObservableCollection<COMPort> optionTabComPortLists, COMPort serial, string changedCaption)
        {
            foreach (var item in optionTabComPortLists)
            {
                if (serial.Name.Equals(item.Name))
                {
                    item.Caption = changedCaption;
                    break;
                }
            }
            serial.Caption = changedCaption;
        }
        #endregion 


        /// <summary>
        /// When a gas mixer is mounted and was found connected, its return format is queried. If it
        /// is not 0, it is set to 0 and saved to the device memory. Only the CQV branch of
        /// Initialize checks the ports; elsewhere there is no result and nothing is sent.
        /// </summary>
        private void OkCommandSystemSendCommand()
        {
            if (optionUnitSettingViewModel.IsGasMixerMounted)
            {
                var gasMixerPortSetting = OptionUnitSettingViewModel.ComPortSettingViewModel.SelectComPort;
                // The gas mixer's result is found by the caption of the port selected in the
                // option-unit settings, which CheckSerialConnectedCommunication assigned when it
                // found the device.
                var gasMixerConnectedResult = comPortCheckerLists?.FirstOrDefault(item => item.TargetCaption == gasMixerPortSetting.Caption);
                if (gasMixerConnectedResult != null && gasMixerConnectedResult.IsSerialComConnected)
                {
                    var checker = new COMPortCheckerViewModel();
                    var comPort = gasMixerConnectedResult.ConnectedCOMPort;
                    var bps = gasMixerConnectedResult.BaudRate;

                    var receiveString = checker.SendCommand(comPort, bps, "GM_CMDRTNFMT,1,?", -1, null, null);
                    if (receiveString != null && IsGaxMixerCommandReceiveStringChanged(receiveString))
                    {
                        // Runs only when the queried return format is not 0; the save-to-memory
                        // command then gets a 2000 argument, where the others pass -1.
                        checker.SendCommand(comPort, bps, "GM_CMDRTNFMT,1,0", -1, null, null);
                        checker.SendCommand(comPort, bps, "GM_SAVEMEM,1", 2000, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Looks for "OK" after the first character of the reply, splits the text from there on
        /// commas and parses the second field. For example, with a reply "xOK,2" the fields are
        /// "OK" and "2", so the result is true; a field of "0" gives false.
        /// </summary>
        private bool IsGaxMixerCommandReceiveStringChanged(string receiveString)
        {
            int index = receiveString.IndexOf("OK", System.StringComparison.Ordinal);
            if (index > 0)
            {
                var splitString = receiveString.Substring(index).Split(',');
                if (splitString != null)
                {
                    if (int.Parse(splitString[1]) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entering maintenance mode asks for the deploy password only when one is set; leaving it
        /// never asks. A wrong password shows a message and keeps the current mode, while a
        /// matching one toggles it.
        /// </summary>
        public ICommand ChangeMaintenanceModeCommand
        {
            get
            {
                if (this.changeMaintenanceModeCommand is null)
                {
                    this.changeMaintenanceModeCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                    {
                        bool result = true;
                        if (this.IsMaintenanceMode == false && this.CurrentDeploySetting != null && this.CurrentDeploySetting.Password != null && this.CurrentDeploySetting.Password.Length > 0)
                        {
                            var dialog = new PasswordDialogA();
                            dialog.Owner = Application.Current.MainWindow;
                            if (dialog.ShowDialog().HasValue)
                            {
                                if (this.CurrentDeploySetting.Password != dialog.InputText)
                                {
                                    result = false;
                                    MessageBox.Show("The password is incorrect. It will start in the normal mode.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            }
                            if (dialog != null)
                            {
                                dialog.Close();
                            }
                        }
                        if (result == true) { this.IsMaintenanceMode = !this.IsMaintenanceMode; }
                    });
                }
                return this.changeMaintenanceModeCommand;
            }
        }
        /// <summary>
        /// Enabled only while the machine type is ICM, matching the check inside ShowMsCode.
        /// </summary>
        public ICommand MsCodeCommand
        {
            get
            {
                if (this.msCodeCommand is null)
                {
                    this.msCodeCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand
                        (() =>
                        {
                            ShowMsCode();
                        },
                        () =>
                        {
                            var machineType = this.MachineType;
                            return machineType != null && machineType == Schema.EMachineType.ICM;
                        });
                }
                return this.msCodeCommand;
            }
        }
        /// <summary>
        /// The gas mixer command is sent before saving, whether or not the save then passes its
        /// checks. The window closes with true only when Save succeeds. The command is enabled only
        /// while the light sources, emission filters and objective lenses are valid and every
        /// camera port in use is valid; unused ports are ignored.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return this.okCommand ?? (this.okCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand
                     (() =>
                     {
                         OkCommandSystemSendCommand();
                         if (this.Save())
                         {
                             this.CloseAction(true);
                         }
                     },
                     () =>
                     {
                         return this.EquipmentConfigurationViewModel.LightSourceListViewModel.IsValid
                             && this.EquipmentConfigurationViewModel.EmissionFilterListViewModel.IsValid
                             && this.EquipmentConfigurationViewModel.ObjectiveLenses.IsValid
                             && this.EquipmentConfigurationViewModel.CameraPortInfos.Where(cam => cam.IsUse).All(cam => cam.IsValid);
                     }));
            }
        }

        /// <summary>
        /// Closes with false without calling UpdateConfig or writing any file, so on-screen edits
        /// are not pushed back.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand ?? (this.cancelCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand
                    (() =>
                    {
                        this.CloseAction(false);
                    }));
            }
        }
    }
}
