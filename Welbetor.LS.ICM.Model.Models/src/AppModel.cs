/*
 * Holds application-wide state: the loaded system, user and equipment settings, the current
 * experiment, helper providers and the measurement-context view model, and it builds default
 * measurement protocols from the equipment configuration. LoadSettingFromFile must run first,
 * because it creates SettingProvider and EquipmentProvider and pushes motor and stage values into
 * static wrapper members. FillDefaultMeasurementSetting and CreateDefaultExperiment read those
 * providers. The GetObject lookups and OnMeasurementSettingUpdated then dereference
 * Experiment.CurrentProtocol, so an experiment with a current protocol must exist before they are
 * used. OnMeasurementSettingUpdated also moves the view model's event subscriptions onto the
 * protocol each time settings change.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Model.Primitive;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Each of the three ITargetObjectProvider implementations resolves its object through
    /// Experiment.CurrentProtocol, so they only work once an experiment with a current protocol is
    /// set.
    /// </summary>
    public class AppModel : ITargetObjectProvider<ProtocolProvider>, ITargetObjectProvider<ImagingProtocol>, ITargetObjectProvider<TimelapsSetting>
    {
        /// <summary>
        /// Created eagerly, so MeasurementContextViewModel is non-null from construction unless its
        /// setter is given null.
        /// </summary>
        private MeasurementContextViewModel measurementContextViewModel = new MeasurementContextViewModel(new MeasurementContext());

        private static AppModel currentInstance;

        /// <summary>
        /// Static handle to the most recently constructed AppModel; the constructor overwrites it,
        /// so a second instance replaces the first for all static users.
        /// </summary>
        public static AppModel CurrentInstance
        {
            get { return AppModel.currentInstance; }
            set { AppModel.currentInstance = value; }
        }

        /// <summary>
        /// Each settings path is recombined from its folder on every access rather than cached.
        /// </summary>
        public string SystemSettingPath { get { return System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "SystemSetting.xml"); } }
        public string UserSettingPath { get { return System.IO.Path.Combine(FolderUtil.GetUserSettingFolder(), "UserSetting.xml"); } }
        public string FlatFieldCalibrationParameterPath { get { return System.IO.Path.Combine(FolderUtil.GetCalibrationSettingFolder(), "FlatFieldCalibrationParameter.xml"); } }
        public string EquipmentConfigPath { get { return System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"); } }
        private Experiment experiment;
        public Experiment Experiment
        {
            get { return this.experiment; }
            // Event subscriptions are tied to the view model held at the time of the assignment;
            // assigning a different view model later does not move them.
            set
            {
                // Detaching the outgoing experiment's handler first stops the view model from
                // keeping the replaced experiment alive and still notifying it.
                if (this.experiment != null)
                {
                    this.measurementContextViewModel.AdditionalAttachmentAttached -= this.experiment.MeasurementContextViewModel_AdditionalAttachmentAttached;
                }
                this.experiment = value;
                // Assigning null only detaches; the handler is re-added only for a non-null
                // experiment.
                if (this.experiment != null)
                {
                    this.measurementContextViewModel.AdditionalAttachmentAttached += this.experiment.MeasurementContextViewModel_AdditionalAttachmentAttached;
                }
            }
        }

        public SettingProvider SettingProvider { get; set; }

        public EquipmentProvider EquipmentProvider { get; set; }

        /// <summary>
        /// Replacing the view model does not move handlers already added by the Experiment setter
        /// or OnMeasurementSettingUpdated; they stay on the previous instance.
        /// </summary>
        public MeasurementContextViewModel MeasurementContextViewModel
        {
            get
            {
                return this.measurementContextViewModel;
            }
            set
            {
                this.measurementContextViewModel = value;
            }
        }
        #region ITargetObjectProvider
        /// <summary>
        /// The type argument only selects the overload and indicator is ignored; a null Experiment
        /// or CurrentProtocol throws NullReferenceException.
        /// </summary>
        public ProtocolProvider GetObject(ProtocolProvider type, object indicator)
        {
            return Experiment.CurrentProtocol;
        }

        /// <summary>
        /// Walks CurrentProtocol.Imaging.Protocol, so every link in that chain must be non-null.
        /// </summary>
        public ImagingProtocol GetObject(ImagingProtocol type, object indicator)
        {
            return Experiment.CurrentProtocol.Imaging.Protocol;
        }

        /// <summary>
        /// Returns the time-lapse settings object held by the current imaging protocol, not a copy
        /// made here.
        /// </summary>
        public TimelapsSetting GetObject(TimelapsSetting type, object indicator)
        {
            return Experiment.CurrentProtocol.Imaging.Protocol.TimelapsSetting;
        }
        #endregion

        /// <summary>
        /// 後処理Provider
        /// </summary>
        private PostprocessProvider postprocessProvider;
        /// <summary>
        /// Lazily created on first read; assigning null makes the next read create a fresh
        /// instance.
        /// </summary>
        public PostprocessProvider PostprocessProvider
        {
            get
            {
                if (postprocessProvider == null)
                {
                    postprocessProvider = new PostprocessProvider();
                }
                return postprocessProvider;
            }
            set { postprocessProvider = value; }
        }
        /// <summary>
        /// インジケータ管理クラス
        /// </summary>
        private IndicatorController indicatorController;
        public IndicatorController IndicatorController
        {
            get
            {
                return indicatorController;
            }
            set
            {
                indicatorController = value;
            }
        }

        /// <summary>
        /// 標的探索計測Provider
        /// </summary>
        private TargetSearchProvider targetSearchMeasurementProvider;       
        /// <summary>
        /// Same lazy pattern as PostprocessProvider: a null backing field is replaced by a new
        /// provider on read.
        /// </summary>
        public TargetSearchProvider TargetSearchMeasurementProvider
        {
            get
            {
                if(targetSearchMeasurementProvider == null)
                {
                    targetSearchMeasurementProvider = new TargetSearchProvider();
                }
                return targetSearchMeasurementProvider;
            }
            set
            {
                targetSearchMeasurementProvider = value;
            }
        }

        /// <summary>
        /// 簡易診断観察Provider
        /// </summary>
        private SimpleDiagnosisProvider simpleDiagnosisProvider = new SimpleDiagnosisProvider();
        /// <summary>
        /// Unlike the two lazy providers, this one is created with the AppModel and stays null if
        /// null is assigned.
        /// </summary>
        public SimpleDiagnosisProvider SimpleDiagnosisProvider
        {
            get
            {
                return simpleDiagnosisProvider;
            }
            set
            {
                simpleDiagnosisProvider = value;
            }
        }

        public AppModel()
        {
            // Singletonの共通インスタンスを保持
            AppModel.CurrentInstance = this;
        }

        /// <summary>
        /// default test setting.
        /// </summary>
        public MeasurementProtocol FillDefaultMeasurementSetting()
        {
            // Needs EquipmentProvider from LoadSettingFromFile. Builds generic defaults first,
            // then applies CQV or SS2000 overrides at the end.
            var eqConfig = EquipmentProvider.Config;

            var imagingSetting = new ImagingProtocol();
            imagingSetting.ChannelList = CreateDefaultChannelList(EquipmentProvider);
            // Continuous-imaging acquisition over the default channels, sized by the number of
            // configured camera ports.
            imagingSetting.AcquisitionSetting = new AcquisitionSetting(AcquisitionMode.ContinuousImaging, imagingSetting.ChannelList, this.EquipmentProvider.Config.CameraPortInfos.Count);
            // First() throws InvalidOperationException if no objective lenses are configured.
            imagingSetting.ObjectiveList.Add(eqConfig.ObjectiveLenses.First());
            // A pinhole disk is chosen only when the selector unit is present, and First() then
            // throws if the disk list is empty.
            imagingSetting.PinholeDiskSetting = new PinholeDiskSetting()
            {
                Speed = 3600,
                PinholeDisk = EquipmentProvider.OptionUnits.IsPinholeDiskSelecterUnit ? eqConfig.PinholeDisks.First() : null,
            };
            // CV1000 raises the disk speed from 3600 to 5000 and replaces the focus setting; other
            // machines keep whatever FocusSetting ImagingProtocol provides.
            if (EquipmentProvider.MachineType == EMachineType.CV1000)
            {
                imagingSetting.PinholeDiskSetting.Speed = 5000;
                imagingSetting.FocusSetting = FocusSetting.GenDefault_CV1000();
            }
            // A 600-second (10-minute) interval with a single iteration.
            imagingSetting.TimelapsSetting.Interval = TimeSpan.FromSeconds(600);
            imagingSetting.TimelapsSetting.Iteration = 1;

            // Baseline environment: 37 for temperature, CO2 target 5 with gas flow 100, and stage
            // move mode 3. The CQV branch later replaces the temperature, humidity and CO2 parts.
            var env = new EnvironmentSetting()
            {
                XYStageControlParameter = new XYStageControlParameter()
                {
                    MoveMode = 3,
                },
                TemperatureControlParameter = new TemperatureControlParameter()
                {
                    DoControl = true,
                    TargetValue = 37,
                },
                Co2ControlParameter = new Co2ControlParameter()
                {
                    DoCo2Control = true,
                    IsFlowControlEnabled = true,
                    GasflowValue = 100,
                    TargetCO2Value = 5,
                    TargetOValue = 0,
                }
            };
            // Uses the first usable channel's number, or 1 when none is usable; for example,
            // usable channels numbered 2 and 3 give analysis protocol 2.
            var canUseChannelList = AnalysisProtocolProvider.GetCanUseChannel(imagingSetting);
            var analysisProtocolNo = canUseChannelList.Count > 0 ? canUseChannelList.First().Number : 1;
            var ret = new MeasurementProtocol()
            {
                MeasurementTarget = new MeasurementTarget()
                {
                    EnvironmentSetting = env,
                },
                ImagingProtocol = imagingSetting,
                AnalysisProtocol = AnalysisProtocolProvider.GetDefaultAnalysisProtocol(analysisProtocolNo),
                GateAnalysisProtocol = null,
                PostProcessList = new PostProcessList(),
                IsValid = true
            };

            // CQV is tested first, so a machine that is both CQV and SS2000 gets only the CQV
            // changes.
            if (EquipmentProvider.IsCQV)
            {
                UpdateCQVMeasurementProtocol(ret);
            }
            else if (EquipmentProvider.HandlingMachineType.IsSS2000())
            {
                UpdateSS2000MeasurementProtocol(ret);
            }
            return ret;
        }

        /// <summary>
        /// Changes the given protocol in place. It assumes FocusSetting is non-null, because it
        /// assigns SFParameter and ZSearchParameter on the existing object.
        /// </summary>
        private void UpdateSS2000MeasurementProtocol(MeasurementProtocol protocol)
        {
            // Overrides the 3600 default speed with 4000.
            protocol.ImagingProtocol.PinholeDiskSetting.Speed = 4000;
            protocol.MeasurementTarget.EnvironmentSetting.Co2ControlParameter.GasflowValue = 100;
            protocol.MeasurementTarget.EnvironmentSetting.HumidityControlParameter = HumidityControlParameter.GenDefaultSS2000(true);

            // フォーカスの設定はデフォルトの   対物リストを指定して生成 を利用。
            // 対物リストを引数にわたすと何故かSFの値が0でパラメータが生成されたため、デフォルト値を利用とする。
            protocol.ImagingProtocol.FocusSetting.SFParameter = SFParameter.GenDefault_SS2000(null);
            protocol.ImagingProtocol.FocusSetting.ZSearchParameter = ZSearchParameter.GenDefault_SS2000(null);

            // A separate environment object for the cell-sampling target, so later edits to one
            // target's settings do not change the other. It adds Constant temperature mode and
            // SS2000 humidity to the baseline values.
            var env = new EnvironmentSetting()
            {
                XYStageControlParameter = new XYStageControlParameter()
                {
                    MoveMode = 3,
                },
                TemperatureControlParameter = new TemperatureControlParameter()
                {
                    DoControl = true,
                    TargetValue = 37,
                    ControlMode = ETemperatureControlMode.Constant
                },
                Co2ControlParameter = new Co2ControlParameter()
                {
                    DoCo2Control = true,
                    IsFlowControlEnabled = true,
                    GasflowValue = 100,
                    TargetCO2Value = 5,
                    TargetOValue = 0,
                },
                HumidityControlParameter = HumidityControlParameter.GenDefaultSS2000(true),
            };

            // 標的探索の幾つかは撮影プロトコルと格好が異なる。
            var cellSamplingTarget = new CellSamplingTarget()
            {
                EnvironmentSetting = env,
            };
            // Only this SS2000 path sets the cell-sampling target and protocol; the other paths
            // leave them at MeasurementProtocol's defaults.
            protocol.CellSamplingTarget = cellSamplingTarget;
            protocol.CellSamplingProtocol = CellSamplingProtocol.GenDefault();
        }


        /// <summary>
        /// CQV用計測プロトコルの更新
        /// </summary>
        private void UpdateCQVMeasurementProtocol(MeasurementProtocol protocol)
        {
            // Replaces the temperature, humidity and CO2 parameter objects entirely with CQV
            // defaults, discarding the values set in FillDefaultMeasurementSetting. The XY stage
            // parameter is kept.
            protocol.ImagingProtocol.PinholeDiskSetting.Speed = 4000;
            protocol.MeasurementTarget.EnvironmentSetting.TemperatureControlParameter = TemperatureControlParameter.GenDefaultCQV();
            protocol.MeasurementTarget.EnvironmentSetting.HumidityControlParameter = HumidityControlParameter.GenDefaultCQV(true);
            protocol.MeasurementTarget.EnvironmentSetting.Co2ControlParameter = Co2ControlParameter.GenDefaultCQV();
        } 

        /// <summary>
        /// Creates one channel per light source, pairing each with its emission filter by position.
        /// The count is the smallest of the light-source count, the emission-filter count and 4;
        /// for example, 5 sources and 3 filters give channels 1 to 3.
        /// </summary>
        public ChannelList CreateDefaultChannelList(EquipmentProvider equipmentProvider)
        {
            var retValue = new ChannelList
            {
                DoShutterManagement = false,
            };

            var eqConfig = equipmentProvider.Config;
            var chUtil = new ChannelUtil(eqConfig);

            var emissionInfo = chUtil.GetEmissionInfo();
            // Computed once before the loop and used for every lamp channel.
            var defaultLampMethod = chUtil.GetDefaultLampMethod(equipmentProvider.OptionUnits.IsPhaseLampUnit, equipmentProvider.MachineType, eqConfig.HandlingMachineType);

            for (var ch = 1; ch <= eqConfig.LightSourceList.Count && ch <= eqConfig.EmissionFilters.Count && ch <= 4; ch++)
            {
                // ch is 1-based, so index ch - 1 maps channel 1 to the first light source.
                var ls = eqConfig.LightSourceList[ch - 1];
                // Lamp sources take the machine-dependent default lamp method; every other light
                // source is treated as fluorescence.
                var method = ls is Lamp ? defaultLampMethod : MethodType.Fluorescence;
                var channel = new Channel()
                {
                    Number = ch,
                    Method = method,
                    UseCSU = true,
                    LightSource = ls.ToLightSourceParameter(),
                    ObjectiveIndex = 0,
                    ZParameter = new ZParameter()
                    {
                        ZStackMode = EChannelZStackMode.Center1,
                        ZSliceNumber = 3,
                        ZOffset = 0,
                    }
                };

                // Computed after construction because GetEmissionFilterSetting takes the channel
                // itself as input.
                channel.Emission = chUtil.GetEmissionFilterSetting(channel, emissionInfo);
                // The display color follows the emission wavelength. Contrast starts at 1200 to
                // 2^15 = 32768, with auto contrast on.
                channel.ViewSetting = new ViewSetting()
                {
                    Color = SelectSpecialColor(channel.Emission.WaveLength),
                    IsAuto = true,
                    IsVisible = true,
                    MinContrast = 1200,
                    MaxContrast = (int)Math.Pow(2, 15),
                };

                // Gain defaults to selection index 0; CV1000 uses an explicit 20 dB value instead.
                IGainParameter gain = new GainSelectParameter() { Index = 0 };
                if (equipmentProvider.MachineType == EMachineType.CV1000)
                {
                    gain = new GainValueParameter { Value = 20 }; // Default Gain = 20 dB .
                }

                // Picks the camera whose position equals the emission filter-wheel index. This
                // throws if FilterWheelIndex is null or no camera port matches.
                var cameraNumber = eqConfig.CameraPortInfos.First(cam => cam.CameraParameter.CameraPosition.Position
                                                             == channel.Emission.FilterWheelIndex.Value).Number;
                // Key is read at cameraNumber - 1, which assumes camera port numbers are 1-based
                // and match their order in CameraPortInfos.
                channel.CameraSetting = new CameraSetting()
                {
                    Number = cameraNumber,
                    Name = string.Empty,
                    Caption = string.Empty,
                    Binning = 1,
                    Gain = gain,
                    Key = eqConfig.CameraPortInfos[cameraNumber - 1].CameraParameterKey,
                };

                // The name is the channel's own ToString text, taken after all its settings are
                // assigned.
                channel.Name = $"{channel}";
                retValue.Add(channel);
            }
            return retValue;
        }

        /// <summary>
        /// Three emission wavelengths have fixed colors: 447 cyan, 685 magenta and 710 red. Any
        /// other non-zero value, such as 520, goes through
        /// WaveLengthToColor.GetColorFromWavelengthLimit, and 0 gives white.
        /// </summary>
        public Color SelectSpecialColor(int emissionWaveLength)
        {
            switch (emissionWaveLength)
            {
                case 447:
                    return Colors.Cyan;
                case 685:
                    return Colors.Magenta;
                case 710:
                    return Colors.Red;
                default:
                    if (emissionWaveLength != 0)
                    {
                        return WaveLengthToColor.GetColorFromWavelengthLimit(emissionWaveLength);
                    }
                    return Colors.White;
            }
        }
        /// <summary>
        /// 計測設定情報が更新された時の処理
        /// </summary>
        public void OnMeasurementSettingUpdated(MeasurementProtocol protocol)
        {
            // Removing the five handlers before re-adding them below keeps repeated calls from
            // registering each handler twice on the same protocol object.
            if (this.Experiment.CurrentProtocol != null)
            {
                this.MeasurementContextViewModel.AttachmentAttached -= this.Experiment.CurrentProtocol.MeasurementContextViewModel_AttachmentAttached;
                this.MeasurementContextViewModel.AdditionalAttachmentAttached -= this.Experiment.CurrentProtocol.MeasurementContextViewModel_AdditionalAttachmentAttached;
                this.MeasurementContextViewModel.SampleContainerSelected -= this.Experiment.CurrentProtocol.MeasurementContextViewModel_SampleContainerSelected;
                this.MeasurementContextViewModel.CollectionAttachmentAttached -= this.Experiment.CurrentProtocol.MeasurementContextViewModel_CollectionAttachmentAttached;
                this.MeasurementContextViewModel.CollectionSampleContainerSelected -= this.Experiment.CurrentProtocol.MeasurementContextViewModel_CollectionSampleContainerSelected;
            }

            // Copies the new settings into the existing CurrentProtocol object, validated against
            // the equipment configuration, instead of replacing it.
            this.Experiment.CurrentProtocol.SetProtocol(protocol, this.EquipmentProvider.Config);
            var oldProtocol = this.Experiment.CurrentProtocol;
            // Pushes the view model's current attachment, additional attachment and sample
            // container into the protocol so it matches the on-screen state before events resume.
            this.Experiment.CurrentProtocol.SetAttachment(this.MeasurementContextViewModel.AttachmentProvider.Attachment);
            this.Experiment.CurrentProtocol.SetAdditionalAttachment(this.MeasurementContextViewModel.AttachmentProvider.AdditionalAttachment);
            this.Experiment.CurrentProtocol.SetSampleContainer(this.MeasurementContextViewModel.SelectedSampleContainer);

            // From here on, attachment and container changes in the view model flow into the
            // current protocol through these handlers.
            this.MeasurementContextViewModel.AttachmentAttached += this.Experiment.CurrentProtocol.MeasurementContextViewModel_AttachmentAttached;
            this.MeasurementContextViewModel.AdditionalAttachmentAttached += this.Experiment.CurrentProtocol.MeasurementContextViewModel_AdditionalAttachmentAttached;
            this.MeasurementContextViewModel.SampleContainerSelected += this.Experiment.CurrentProtocol.MeasurementContextViewModel_SampleContainerSelected;
            this.MeasurementContextViewModel.CollectionAttachmentAttached += this.Experiment.CurrentProtocol.MeasurementContextViewModel_CollectionAttachmentAttached;
            this.MeasurementContextViewModel.CollectionSampleContainerSelected += this.Experiment.CurrentProtocol.MeasurementContextViewModel_CollectionSampleContainerSelected;
           
            // Keeps the selection by channel number. If channel 2 was selected and the list still
            // has number 2, that channel object is selected; otherwise the first channel of the
            // list is used. SingleOrDefault throws if two channels share a number.
            var selectedChannel = oldProtocol.Imaging.SelectedChannel;
            if (selectedChannel != null)
            {
                selectedChannel = Experiment.CurrentProtocol.Imaging.Protocol.ChannelList.SingleOrDefault(ch => ch.Number == oldProtocol.Imaging.SelectedChannel.Number);
            }
            // ChannelList.First() throws if the channel list is empty.
            this.Experiment.CurrentProtocol.Imaging.SelectedChannel = selectedChannel == null ? oldProtocol.Imaging.Protocol.ChannelList.First() : selectedChannel;

            // Real cameras are assigned only while the equipment is connected; otherwise each
            // channel is marked as having no assigned camera.
            if (MeasurementContextViewModel.EcquipmentStatus.Status == EEcquipmentStatus.Connected)
            {
                CameraAssignManager.Current.AssignCameraToEachChannel(null);
            }
            else
            {
                CameraAssignManager.Current.SetNotAssignedCameraToEachChannel();
            }

            // Passes the new protocol's Z setting to the static FieldStageWrap member.
            FieldStageWrap.ZSetting = Experiment.CurrentProtocol.Imaging.Protocol.ZSetting;
        }

        /// <summary>
        /// SystemSetting,UserSettingをファイルから読み込む。
        /// </summary>
        public void LoadSettingFromFile()
        {
            // System settings come from the static SystemSetting.CurrentSetting, while user
            // settings and flat-field calibration are read from their files.
            var systemSetting = SystemSetting.CurrentSetting;
            var userSetting = ICMSchemaUtil.ReadAndCreateDefaultFile<UserSetting>(this.UserSettingPath,true);
            var flatFieldCalibrationParameter = ICMSchemaUtil.ReadAndCreateDefaultFile<FlatFieldCalibrationParameter>(this.FlatFieldCalibrationParameterPath,true);

            SettingProvider = new SettingProvider()
            {
                System = systemSetting,
                User = userSetting,
                FlatFieldCalibrationParameter = flatFieldCalibrationParameter
            };

            // Sets a static MeasurementProtocol switch from the deploy setting, so it affects
            // every protocol, not only this model's.
            MeasurementProtocol.IsOutpuAnalysisProtocolElement = SettingProvider.System.DeploySetting.AnalysisOnTheFlyEnabled;

            // Assigned to the property before loading, so EquipmentProvider already refers to this
            // instance while its files are read.
            var equipmentProvider = new EquipmentProvider();
            this.EquipmentProvider = equipmentProvider;
            var path = System.IO.Path.Combine(FolderUtil.GetCalibrationFolder(), "ObjectiveLensCalibrationList.xml");
            var autoFocusParameterPath = System.IO.Path.Combine(FolderUtil.GetSystemCondition(), "AutoFocusParameterList.xml");
            var LaserCalibrationParameterPath = System.IO.Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml");

            // The dummy-camera flag from the user debug settings and the system Z positions are
            // passed in, so SettingProvider must be built before this call.
            equipmentProvider.LoadEquipmentFiles(
                this.EquipmentConfigPath,
                FolderUtil.GetSystemConfigurationAttachment(),
                FolderUtil.GetSystemConfigurationContainer(true),
                FolderUtil.GetUserConfigurationContainer(),
                path,
                autoFocusParameterPath,
                LaserCalibrationParameterPath,
                this.SettingProvider.User.DebugParameter.UseDummyCamera,
                this.SettingProvider.System.ZPositions);

            // Must follow LoadEquipmentFiles, because it reads the loaded Config and
            // SettingProvider.
            this.InjectWrapperObjectsDependencyItems();
        }

        /// <summary>
        /// 標準実験プロトコルを作る
        /// </summary>
        public void CreateDefaultExperiment(string experimentFolderPath)
        {
            // The new experiment shares this model's SettingProvider, which is null until
            // LoadSettingFromFile has run. Assigning through the property also hooks its
            // AdditionalAttachmentAttached handler.
            this.Experiment = new Experiment()
            {
                SettingProvider = SettingProvider,
                ExperimentFolderPath = experimentFolderPath,
            };
        }

        /// <summary>
        /// Copies motor resolutions, Z limits, the equipment configuration, the dish bottom offset
        /// and the stage-axis reversal flags into static members of the wrapper classes. When no
        /// correction-collar resolution is configured, DegreeParPulse keeps whatever value it
        /// already had.
        /// </summary>
        void InjectWrapperObjectsDependencyItems()
        {
            FieldStageWrap.MicronParPulse = EquipmentProvider.Config.MotorsSpecification.XYStageResolution;
            ZPositionMotorWrap.MicronParPulse = EquipmentProvider.Config.MotorsSpecification.ZMotorResolution;
            ZPositionMotorWrap.MotorLimit_pulse = this.EquipmentProvider.GetZMotorLimit_pulse();
            ZPositionMotorWrap.MotorLimitControlSuppression = EquipmentProvider.Config.MotorsSpecification.ZMotorLimitControlSuppression;
            if (EquipmentProvider.Config.MotorsSpecification.MSCorrectionCollarResolution.HasValue)
            {
                CorrectionCollarMotorWrap.DegreeParPulse = EquipmentProvider.Config.MotorsSpecification.MSCorrectionCollarResolution.Value;
            }
            ChannelCamportInfoWrap.EquipmentConfiguration = EquipmentProvider.Config;
            Dish.GeneralDishesBottomOffset_mm = SettingProvider.System.ZPositions.ObsOrgCorrentedDishBottomOffset;
            FieldStageWrap.IsReverseXOffset = EquipmentProvider.GetReverseOfStageXOffset();
            FieldStageWrap.IsReverseYOffset = EquipmentProvider.GetReverseOfStageYOffset();
        }
    }
}
