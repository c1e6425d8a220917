/**
 * @file
 * @brief This file contains option and connection setting for CQ system (hardware)
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class OptionUnitSettingViewModel : ViewModelBase
    {
        public class RadioButtonData:ViewModelBase
        {
            public String Name { get; set; }
            public ELampUnit Enum { get; set; }
            public ICommand Command { get; set; }
            private bool isSelected;
            /// <summary>
            /// The two Enabled flags are the phase and bright-field lamp states that this choice
            /// stands for. LampCommand copies them back into the view model when the entry is
            /// chosen, and UpdateLampOption matches them against the current lamp flags to decide
            /// which entry is selected.
            /// </summary>
            public bool IsBrightFieldEnabled { get; set; }
            public bool IsPhaseLampEnabled { get; set; }
            public bool IsSelected
            {
                get { return isSelected; }
                // Raises the change so that the view's check state follows when UpdateLampOption
                // sets this flag from code.
                set { isSelected = value; RaisePropertyChanged("IsSelected"); }
            }
        }

        /// <summary>
        /// The unnumbered members continue on from Phase = 1, so Bright is 2 and PhaseAndBright is
        /// 3.
        /// </summary>
        public enum ELampUnit
        {
            Nothing = 0,
            Phase = 1,
            Bright,
            PhaseAndBright
        }

        private const int MAX_PRODUCTNAME_LENGTH = 32;

        private const int MAX_MANUFACTURER_LENGTH = 32;

        /// <summary>
        /// This is the equipment object being edited. SetSource reads from this instance and
        /// UpdateSource writes back into the same instance, so edits land directly in the caller's
        /// object.
        /// </summary>
        private TargetEquipmentInfo source;

        public TargetEquipmentInfo Source
        {
            get
            {
                return source;
            }
            set
            {
                // The field is stored before SetSource runs because SetSource reads it. The Source
                // change is raised only after every dependent property has been refreshed.
                source = value;
                SetSource();
                RaisePropertyChanged("Source");
            }
        }

        private DeploySetting sourceDeploy;

        public DeploySetting SourceDeploy
        {
            get
            {
                return sourceDeploy;
            }
            set
            {
                // The field is stored first because SetSourceDeploy reads it. When the value is
                // null, that method builds a default instead and reads Source to choose which
                // default, so Source must already be set.
                sourceDeploy = value;
                SetSourceDeploy();
                RaisePropertyChanged("SourceDeploy");
            }
        }

        /// <summary>
        /// Replaced on each non-null SetSource with a view model built from Source's gas mixer
        /// serial settings. UpdateSource reads its selected port, so it has to exist before that
        /// call.
        /// </summary>
        private COMPortSettingViewModel gasMixerComPortSettingViewModel;



        /// <summary>
        /// GasMixerのCOMポート設定
        /// </summary>
        public COMPortSettingViewModel ComPortSettingViewModel
        {
            get { return gasMixerComPortSettingViewModel; }
            set { gasMixerComPortSettingViewModel = value; RaisePropertyChanged("ComPortSettingViewModel"); }
        }

        /// <summary>
        /// The presence flags below each keep a nullable field behind a plain bool property. A null
        /// field reads as false, and any write through the property stores a non-null value.
        /// </summary>
        private bool? isAutoFocusUnit;

        /// <summary>
        /// AFユニットの有無
        /// </summary>
        public bool IsAfUnitMounted
        {
            get { return isAutoFocusUnit.HasValue ? isAutoFocusUnit.Value : false; }
            set { isAutoFocusUnit = value; RaisePropertyChanged("IsAfUnitMounted"); }
        }

        private bool? isTemperatureControlUnit;

        /// <summary>
        /// TCユニットの有無
        /// </summary>
        public bool IsTemperatureControlUnitMounted
        {
            get { return isTemperatureControlUnit.HasValue ? isTemperatureControlUnit.Value : false; }
            set { isTemperatureControlUnit = value; RaisePropertyChanged("IsTemperatureControlUnitMounted"); }
        }

        private bool? isUniformizer;

        /// <summary>
        /// Uniformizerの有無
        /// </summary>
        public bool IsUniformizerMounted
        {
            get { return isUniformizer.HasValue ? isUniformizer.Value : false; }
            set { isUniformizer = value; RaisePropertyChanged("IsUniformizerMounted"); }
        }

        /// <summary>
        /// Edit flags such as this one are cleared at the start of SetSource. Only the machine-type
        /// method that supports the option turns them back on.
        /// </summary>
        private bool isEditUniformizer;

        /// <summary>
        /// Uniformizerの有無の編集可能
        /// </summary>
        public bool IsEditUniformizer
        {
            get { return isEditUniformizer; }
            set { isEditUniformizer = value; RaisePropertyChanged("IsEditUniformizer"); }
        }

        private List<RadioButtonData> lampUnitSources;

        public List<RadioButtonData> LampUnitSources
        {
            get { return lampUnitSources; }
            set { lampUnitSources = value;
                RaisePropertyChanged("LampUnitSources"); }
        }

        private bool? isGasMixer;

        /// <summary>
        /// GasMixerの有無
        /// </summary>
        public bool IsGasMixerMounted
        {
            get { return isGasMixer.HasValue ? isGasMixer.Value : false; }
            set { isGasMixer = value; RaisePropertyChanged("IsGasMixerMounted"); }
        }

        private bool isEditGasMixer;

        /// <summary>
        /// GasMixerの有無の編集可能
        /// </summary>
        public bool IsEditGasMixer
        {
            get { return isEditGasMixer; }
            set { isEditGasMixer = value; RaisePropertyChanged("IsEditGasMixer"); }
        }


        private bool? isHumidityControlUnit;

        /// <summary>
        /// HCユニットの有無
        /// </summary>
        public bool IsHumidityControlUnitMounted
        {
            get { return isHumidityControlUnit.HasValue ? isHumidityControlUnit.Value : false; }
            set { isHumidityControlUnit = value; RaisePropertyChanged("IsHumidityControlUnitMounted"); }
        }

        private bool isEditHumidityControlUnit;

        /// <summary>
        /// HCユニットの有無の編集可能
        /// </summary>
        public bool IsEditHumidityControlUnit
        {
            get { return isEditHumidityControlUnit; }
            set { isEditHumidityControlUnit = value; RaisePropertyChanged("IsEditHumidityControlUnit"); }
        }

        /// <summary>
        /// The external control values are filled from Source only on the CQ-series path, and are
        /// written back only by UpdateSourceICM.
        /// </summary>
        private bool isEnabledExternalControl;
        public bool IsEnabledExternalControl
        {
            get
            {
                return isEnabledExternalControl;
            }
            set
            {
                isEnabledExternalControl = value;
                RaisePropertyChanged("IsEnabledExternalControl");
            }
        }

        private string externalControlURI;
        public string ExternalControlURI
        {
            get
            {
                return externalControlURI;
            }
            set
            {
                externalControlURI = value;
                RaisePropertyChanged("ExternalControlURI");
            }
        }

        private string crlSerialNumberOfEventReceiver;
        public string CrlSerialNumberOfEventReceiver
        {
            get
            {
                return crlSerialNumberOfEventReceiver;
            }
            set
            {
                crlSerialNumberOfEventReceiver = value;
                RaisePropertyChanged("CrlSerialNumberOfEventReceiver");
            }
        }

        private bool? isAutoSuppressAlarm;

        /// <summary>
        /// 自動アラーム抑止の有無
        /// </summary>
        public bool IsAutoSuppressAlarm
        {
            get { return isAutoSuppressAlarm.HasValue ? isAutoSuppressAlarm.Value : false; }
            set { isAutoSuppressAlarm = value; RaisePropertyChanged("IsAutoSuppressAlarm"); }
        }

        private bool isMaintenanceMode = false;
        public bool IsMaintenanceMode
        {
            get { return isMaintenanceMode; }
            // IsEditLampUnit is raised here as well because its getter depends on this flag.
            // Without that notification, the lamp controls would keep their old enabled state
            // after the mode changes.
            set { isMaintenanceMode = value; RaisePropertyChanged("IsMaintenanceMode");RaisePropertyChanged("IsEditLampUnit"); }
        }

        /// <summary>
        /// Unlike the other presence flags, both analysis flags read as true while their field is
        /// null.
        /// </summary>
        private bool? isAnalysisEnabled;

        /// <summary>
        /// 機差解析データ取得ON/OFFの有無
        /// </summary>
        public bool IsAnalysisEnabled
        {
            get { return isAnalysisEnabled.HasValue ? isAnalysisEnabled.Value : true; }
            set { isAnalysisEnabled = value; RaisePropertyChanged("IsAnalysisEnabled"); }
        }

        private bool? isAnalysisFeatureEnabled;

        /// <summary>
        /// 機差解析データ取得機能の有無
        /// </summary>
        public bool IsAnalysisFeatureEnabled
        {
            get { return isAnalysisFeatureEnabled.HasValue ? isAnalysisFeatureEnabled.Value : true; }
            set { isAnalysisFeatureEnabled = value; RaisePropertyChanged("IsAnalysisFeatureEnabled"); }
        }

        private string productName;

        public string ProductName
        {
            get { return productName; }
            set
            {
                productName = value;
                // A value longer than 32 characters is cut to its first 32; for example, a
                // 40-character name keeps characters 0 to 31. The trimmed text is what the view is
                // notified of and what UpdateSourceDeploy later saves.
                if (productName.Length > MAX_PRODUCTNAME_LENGTH)
                {
                    productName = value.Substring(0, MAX_PRODUCTNAME_LENGTH);
                    //texBoxProductName.MaxLengthが効かないため
                }


                RaisePropertyChanged("ProductName");
            }
        }

        private string manufacturer;

        public string Manufacturer
        {
            get { return manufacturer; }
            set
            {
                manufacturer = value;
                // Uses the same truncation rule as ProductName: a 33-character manufacturer keeps
                // its first 32 characters.
                if (manufacturer.Length > MAX_MANUFACTURER_LENGTH)
                {
                    manufacturer = value.Substring(0, MAX_MANUFACTURER_LENGTH);
                    //texBoxManufacturer.MaxLengthが効かないため
                }

                RaisePropertyChanged("Manufacturer");
            }
        }

        private string password;

        public string Password
        {
            get { return password; }
            // Password and ResourceSet raise no change notification, so the view sees new values
            // only when it reads them again.
            set { password = value; }
        }

        private List<Resource> resourceSet;

        public List<Resource> ResourceSet
        {
            get { return resourceSet; }
            set { resourceSet = value; }
        }

        private bool isVisibleCVFormatSetting;
        public bool IsVisibleCVFormatSetting
        {
            get { return isVisibleCVFormatSetting; }
            set { isVisibleCVFormatSetting = value; RaisePropertyChanged("IsVisibleCVFormatSetting"); }
        }

        /// <summary>
        /// Created once and reused. The CQ-series path initializes it from Source's CV metadata
        /// parameters, and UpdateSourceICM writes its state back into the same parameters.
        /// </summary>
        private CVFormatSettingViewModel cvFormatSettingViewModel = new CVFormatSettingViewModel();
        public CVFormatSettingViewModel CVFormatSettingViewModel
        {
            get { return cvFormatSettingViewModel; }
            set { cvFormatSettingViewModel = value; RaisePropertyChanged("CVFormatSettingViewModel"); }
        }

        private bool? isGasMixerUnit;

        public bool? IsGasMixerUnit
        {
            // The property is declared bool?, but the getter maps null to false, so readers never
            // get null. SetSourceICM fills it from the same IsGasMixer value that feeds
            // IsGasMixerMounted.
            get { return isGasMixerUnit.HasValue?  isGasMixerUnit.Value : false; }
            set
            {
                isGasMixerUnit = value;
                RaisePropertyChanged("IsGasMixerUnit");
            }
        }


        private bool isEditGasMixerUnit;

        public bool IsEditGasMixerUnit
        {
            get { return isEditGasMixerUnit; }
            set { isEditGasMixerUnit = value; RaisePropertyChanged("IsEditGasMixerUnit"); }
        }

        private bool isPhaseLampUnit;

        public bool IsPhaseLampUnit
        {
            get { return isPhaseLampUnit; }
            set { isPhaseLampUnit = value; RaisePropertyChanged("IsPhaseLampUnit"); }
        }

        private bool isBrightFieldLampUnit;

        public bool IsBrightFieldLampUnit
        {
            get { return isBrightFieldLampUnit; }
            set { isBrightFieldLampUnit = value; RaisePropertyChanged("IsBrightFieldLampUnit"); }
        }


        private bool isEditLampUnit;

        public bool IsEditLampUnit
        {
            // Lamp editing needs both the flag that SetSourceICM turns on and maintenance mode.
            // For example, a CQ-series source outside maintenance mode still reads false here.
            get { return isEditLampUnit && isMaintenanceMode; }
            set { isEditLampUnit = value; RaisePropertyChanged("IsEditLampUnit"); }
        }

        /// <summary>
        /// Builds the four lamp entries on the first call only. On every call it then marks the
        /// entry whose phase and bright-field flags equal the current IsPhaseLampUnit and
        /// IsBrightFieldLampUnit.
        /// </summary>
        public void UpdateLampOption()
        {
            if (LampUnitSources == null)
            {
                LampUnitSources = new List<RadioButtonData>();
                LampUnitSources.Add(new RadioButtonData(){ Name="Nothing", Enum = ELampUnit.Nothing,Command = LampCommand,IsBrightFieldEnabled =false, IsPhaseLampEnabled=false});
                LampUnitSources.Add(new RadioButtonData() { Name = "Phase Contrast", Enum = ELampUnit.Phase, Command = LampCommand,IsBrightFieldEnabled = false, IsPhaseLampEnabled = true });
                LampUnitSources.Add(new RadioButtonData() { Name = "Bright Field", Enum = ELampUnit.Bright, Command = LampCommand, IsBrightFieldEnabled = true, IsPhaseLampEnabled = false });
                LampUnitSources.Add(new RadioButtonData() { Name = "Phase Contrast and Bright Field", Enum = ELampUnit.PhaseAndBright, Command = LampCommand, IsBrightFieldEnabled = true, IsPhaseLampEnabled = true });

            }

            // The four entries cover every combination of the two flags, so exactly one entry
            // matches and Single finds it. For example, phase true with bright false selects
            // "Phase Contrast".
            LampUnitSources.Where(l => l.IsPhaseLampEnabled == IsPhaseLampUnit && l.IsBrightFieldEnabled == IsBrightFieldLampUnit)
                .Single().IsSelected = true;

        }


        /// <summary>
        /// Created lazily once and then shared. UpdateLampOption reads it while building the list,
        /// so every lamp entry holds this same instance.
        /// </summary>
        private RelayCommand<ELampUnit> lampCommand;
        public ICommand LampCommand
        {
            get
            {
                if (lampCommand == null)
                {
                    lampCommand = new RelayCommand<ELampUnit>((currentOption) =>
                                                                {
                    
                                                                    // The parameter is the ELampUnit of the clicked
                                                                    // entry, and that entry's two flags are copied back.
                                                                    // For example, Bright sets IsBrightFieldLampUnit to
                                                                    // true and IsPhaseLampUnit to false, which
                                                                    // UpdateSourceICM later saves to the configuration.
                                                                    var i = LampUnitSources
                                                                       .Where(l => l.Enum == currentOption)
                                                                       .Single();
                                                                    IsBrightFieldLampUnit = i.IsBrightFieldEnabled;
                                                                    IsPhaseLampUnit = i.IsPhaseLampEnabled;
                                                                },
                                                               (para) => { return true; });

                }

                return lampCommand;
            }
        }


        

        private bool isEditExternalControlSetting;

        /// <summary>
        /// 外部制御設定の編集可能
        /// </summary>
        public bool IsEditExternalControlSetting
        {
            get { return isEditExternalControlSetting; }
            set { isEditExternalControlSetting = value; RaisePropertyChanged("IsEditExternalControlSetting"); }
        }

        /// <summary>
        /// Created once and reused. Both machine-type paths replace its selection list before
        /// matching it against the configured disks.
        /// </summary>
        private PinholeDiskControlViewModel pinholeDiskViewModel = new PinholeDiskControlViewModel();

        public PinholeDiskControlViewModel PinholeDiskViewModel
        {
            get { return pinholeDiskViewModel; }
            set { pinholeDiskViewModel = value; RaisePropertyChanged("PinholeDiskViewModel"); }
        }

        private bool isEditPinholeDisk;

        public bool IsEditPinholeDisk
        {
            get { return isEditPinholeDisk; }
            set { isEditPinholeDisk = value; RaisePropertyChanged("IsEditPinholeDisk"); }
        }
        /// <summary>
        /// The CO2 and official housing values are filled and saved only on the CV1000 path.
        /// </summary>
        private bool co2ControlUnitMounted = false;
        
        public bool Co2ControlUnitMounted
        {
            get { return this.co2ControlUnitMounted; }
            set { this.co2ControlUnitMounted = value; RaisePropertyChanged("Co2ControlUnitMounted"); }
        }

        private bool isEditableCO2Concentration = false;
        
        public bool IsEditableCO2Concentration
        {
            get { return this.isEditableCO2Concentration; }
            set { this.isEditableCO2Concentration = value; RaisePropertyChanged("IsEditableCO2Concentration"); }
        }

        private bool isEditCO2Unit;

        public bool IsEditCO2Unit
        {
            get { return isEditCO2Unit; }
            set { isEditCO2Unit = value; RaisePropertyChanged("IsEditCO2Unit"); }
        }

        private bool officialHousingMounted = false;

        public bool OfficialHousingMounted
        {
            get { return this.officialHousingMounted; }
            set { this.officialHousingMounted = value; RaisePropertyChanged("OfficialHousingMounted"); }
        }

        private bool isEditOfficialHousing;

        public bool IsEditOfficialHousing
        {
            get { return isEditOfficialHousing; }
            set { isEditOfficialHousing = value; RaisePropertyChanged("IsEditOfficialHousing"); }
        }

        public void SetSource()
        {
            // Every edit flag is cleared and the CV format section is hidden first. This stops a
            // source of another machine type from keeping options that were enabled for the
            // previous source; the per-type methods then switch on only their own.
            IsEditGasMixerUnit = false;
            IsEditLampUnit = false;
            IsEditPinholeDisk = false;
            IsEditCO2Unit = false;
            this.IsEditGasMixer = false;
            this.IsEditUniformizer = false;
            this.IsEditHumidityControlUnit = false;
            IsEditOfficialHousing = false;
            
            this.IsEditExternalControlSetting = false;
            this.IsVisibleCVFormatSetting = false;

            // With no source, the flags stay cleared and the COM port view model keeps its
            // previous value.
            if (this.source == null)
            {
                return;
            }

            // The CQ-series and CV1000 checks are exclusive branches. The handling-machine check
            // is independent and can run in addition to either branch.
            if (EnumExtendMethod.IsCQSeries(source.MachineType))
            {
                SetSourceICM();
            }
            else if (this.source.MachineType == EMachineType.CV1000)
            {
                SetSourceCV1000();
            }
            if (EnumExtendMethod.IsSS2000(source.HandlingMachineType))
            {
                SetSourceSC();
            }

           



            // Runs for every non-null source whatever its machine type, so GasMixerParameter and
            // its SerialCommunication are read for every source.
            var comport = new COMPort() { Name =  this.source.GasMixerParameter.SerialCommunication.SerialPort, Caption = this.source.GasMixerParameter.SerialCommunication.Name };
            this.ComPortSettingViewModel = new COMPortSettingViewModel(comport);


        }

        /// <summary>
        /// Copies the deploy settings into the view. When SourceDeploy is null, a default is
        /// generated — the CQ variant when IsCQV holds for the machine type — and it is shown
        /// without being stored back into the field.
        /// </summary>
        public void SetSourceDeploy()
        {
            DeploySetting deploy;

            if (this.sourceDeploy == null)
            {
                if (EnumExtendMethod.IsCQV(source.MachineType))
                {
                    deploy = DeploySetting.GenDefaultCQ();
                }
                else
                {
                 deploy = DeploySetting.GenDefault();
                }              
            }
            else
            {
                deploy = this.sourceDeploy;
            }


            this.IsAnalysisEnabled = deploy.AnalysisEnabled;
            this.IsAnalysisFeatureEnabled = deploy.AnalysisFeatureEnabled;
            this.ProductName = deploy.ProductName;
            this.Manufacturer = deploy.Manufacturer;
            this.Password = deploy.Password;
            this.ResourceSet = deploy.ResourceSet;
            // Only the first resource named after AlmDef sets the provider's alarm definition
            // file, and the loop stops there. If no resource has that name, the provider keeps its
            // previous file.
            foreach (var resorce in ResourceSet)
            {
                if (resorce.Name.Equals(EResourceFeature.AlmDef.ToString()))
                {
                    Provider.AlarmDefineFile = resorce.FileName;
                    return;
                }
                

            }
   

        }

        /// <summary>
        /// Writes the edits back into Source. It relies on a prior SetSource for the same object,
        /// because ComPortSettingViewModel is built there and its selected port is read at the end.
        /// </summary>
        public void UpdateSource()
        {
            if (this.source == null)
            {
                return;
            }
         
           if (EnumExtendMethod.IsCQSeries(source.MachineType))
            {
                UpdateSourceICM();
            }
            else if (this.source.MachineType == EMachineType.CV1000)
            {
                UpdateSourceCV1000();
            }
  
            this.source.GasMixerParameter.SerialCommunication.SerialPort = this.ComPortSettingViewModel.SelectComPort.Name;
        }

        public void UpdateSourceDeploy()
        {
            // Does nothing when SourceDeploy is null, so edits shown from a generated default are
            // not written anywhere.
            if (this.sourceDeploy == null)
            {
                return;
            }
            this.sourceDeploy.AnalysisEnabled = IsAnalysisEnabled;
            this.sourceDeploy.AnalysisFeatureEnabled = IsAnalysisFeatureEnabled;
            this.sourceDeploy.ProductName = ProductName;
            this.sourceDeploy.Manufacturer = Manufacturer;
            this.sourceDeploy.Password = Password;
            this.sourceDeploy.ResourceSet = ResourceSet;
            // Applies the same first-match rule as SetSourceDeploy, so the provider follows the
            // alarm definition in the set just saved.
            foreach (var resorce in ResourceSet)
            {
                if (resorce.Name.Equals(EResourceFeature.AlmDef.ToString()))
                {
                    Provider.AlarmDefineFile  = resorce.FileName;
                    return;
                }
            }
            
    
        }

        private void SetSourceSC()
        {

        }

        /// <summary>
        /// CQ-series path: makes sure the options block exists, loads the CQ pinhole disk sets, and
        /// enables the uniformizer, gas mixer, humidity, lamp, external control and CV format
        /// editors.
        /// </summary>
        private void SetSourceICM()
        {
            if (this.source.Config.OptionUnitsICM == null)
            {
                // A missing options block is replaced by a default inside Source itself. Reads
                // later in this method, and in UpdateSourceICM, therefore find a non-null block.
                this.source.Config.OptionUnitsICM = OptionUnitsICM.GenDefault();
            }
            this.PinholeDiskViewModel.PinholeDiskSetSelection = PinholeDiskCombiViewModel.MakePinholeDiskSelectionICM();
            this.PinholeDiskViewModel.SetPinholeDisk(source.Config, source.DefaultConfig);
            // The fields here are set through their properties, so the view is notified of each
            // change. IsEditPinholeDisk is never enabled on this path.
            this.IsUniformizerMounted = source.Config.OptionUnitsICM.IsUniformizer ?? false;
            this.IsEditUniformizer = true;
            this.IsGasMixerMounted = source.Config.OptionUnitsICM.IsGasMixer ?? false;
            this.IsEditGasMixer = true;
            this.IsHumidityControlUnitMounted = source.Config.OptionUnitsICM.IsHumidityControlUnit ?? false;
            this.IsEditHumidityControlUnit = true;
            IsTemperatureControlUnitMounted = source.Config.OptionUnitsICM.IsTemperatureControlUnit;
            IsAfUnitMounted = source.Config.OptionUnitsICM.IsAutoFocusUnit;
            IsGasMixerUnit = source.Config.OptionUnitsICM.IsGasMixer;
            IsEditGasMixerUnit = true;
            IsPhaseLampUnit = source.Config.OptionUnitsICM.IsPhaseLampUnit;
            IsBrightFieldLampUnit = source.Config.OptionUnitsICM.IsBrightFieldLampUnit;
            IsEditLampUnit = true;
            // Called after both lamp flags have been assigned, so the radio selection matches the
            // loaded configuration.
            UpdateLampOption();
            // TempServiceURI is set to the stored URI before any editing, so it holds the value
            // that was in effect when the screen loaded.
            this.source.ExternalControlSetting.TempServiceURI = source.ExternalControlSetting.ServiceURI;
            IsEnabledExternalControl = source.ExternalControlSetting.IsEnabled;
            ExternalControlURI = source.ExternalControlSetting.ServiceURI;
            CrlSerialNumberOfEventReceiver = this.source.ExternalControlSetting.CrlSerialNumberOfEventReceiver;
            IsAutoSuppressAlarm = source.ExternalControlSetting.AutoSuppressAlarmMode;
            IsEditExternalControlSetting = true;
            this.CVFormatSettingViewModel.Initialize(this.source.CVMetadataSystemParameter);
            this.IsVisibleCVFormatSetting = true;

        }

        private void UpdateSourceICM()
        {
            // All writes are skipped when the options block is null. Otherwise the disks, unit
            // flags, external control fields and CV format settings are copied into Source, with
            // IsGasMixer taken from IsGasMixerMounted.
            if (this.source.Config.OptionUnitsICM == null)
            {
                return;
            }
            this.source.Config.PinholeDisks = this.PinholeDiskViewModel.GetPiholeDisk();
            this.source.Config.OptionUnitsICM.IsTemperatureControlUnit = this.IsTemperatureControlUnitMounted;
            this.source.Config.OptionUnitsICM.IsUniformizer = IsUniformizerMounted;
            this.source.Config.OptionUnitsICM.IsGasMixer = IsGasMixerMounted;
            this.source.Config.OptionUnitsICM.IsHumidityControlUnit = IsHumidityControlUnitMounted;
            this.source.Config.OptionUnitsICM.IsAutoFocusUnit = IsAfUnitMounted;
            this.source.Config.OptionUnitsICM.IsPhaseLampUnit = IsPhaseLampUnit;
            this.source.Config.OptionUnitsICM.IsBrightFieldLampUnit = IsBrightFieldLampUnit;
            this.source.ExternalControlSetting.IsEnabled = IsEnabledExternalControl;
            this.source.ExternalControlSetting.ServiceURI = ExternalControlURI;
            this.source.ExternalControlSetting.CrlSerialNumberOfEventReceiver = CrlSerialNumberOfEventReceiver;
            this.source.ExternalControlSetting.AutoSuppressAlarmMode = IsAutoSuppressAlarm;
            this.CVFormatSettingViewModel.UpdateSource(this.source.CVMetadataSystemParameter);

        }

        /// <summary>
        /// CV1000 path: uses the same default-on-null step as the CQ-series path, loads the CV1000
        /// disk sets, enables pinhole disk editing, and adds the CO2 and housing options.
        /// </summary>
        private void SetSourceCV1000()
        {
            if (this.source.Config.OptionUnitsCV1000 == null)
            {
                this.source.Config.OptionUnitsCV1000 = OptionUnitsCV1000.GenDefault();
            }
            this.PinholeDiskViewModel.PinholeDiskSetSelection = PinholeDiskCombiViewModel.MakePinholeDiskSelectionCV1000();
            this.PinholeDiskViewModel.SetPinholeDisk(source.Config, source.DefaultConfig);
            this.IsEditPinholeDisk = true;
            IsTemperatureControlUnitMounted = source.Config.OptionUnitsCV1000.IsTemperatureControlUnit;
            IsAfUnitMounted = source.Config.OptionUnitsCV1000.IsAutoFocusUnit;
            Co2ControlUnitMounted = source.Config.OptionUnitsCV1000.IsCO2ControlUnit;
            IsEditableCO2Concentration = source.Config.OptionUnitsCV1000.IsEditableCO2Concentration;
            IsEditCO2Unit = true;
            OfficialHousingMounted = source.Config.OptionUnitsCV1000.OfficialHousing;
            IsEditOfficialHousing = true;

        }

        private void UpdateSourceCV1000()
        {
            if (this.source.Config.OptionUnitsCV1000 == null)
            {
                return;
            }
            this.source.Config.PinholeDisks = this.PinholeDiskViewModel.GetPiholeDisk();
            // A selector unit is recorded when the chosen disk set holds more than one disk; for
            // example, a two-disk set stores true.
            this.source.Config.OptionUnitsCV1000.IsPinholeDiskSelecterUnit = this.PinholeDiskViewModel.IsPinholeDiskSelecterMounted;
            this.source.Config.OptionUnitsCV1000.IsTemperatureControlUnit = IsTemperatureControlUnitMounted;
            this.source.Config.OptionUnitsCV1000.IsAutoFocusUnit = IsAfUnitMounted;
            this.source.Config.OptionUnitsCV1000.IsCO2ControlUnit = Co2ControlUnitMounted;
            this.source.Config.OptionUnitsCV1000.IsEditableCO2Concentration = IsEditableCO2Concentration;
            this.source.Config.OptionUnitsCV1000.OfficialHousing = OfficialHousingMounted;

        }
    }
}
