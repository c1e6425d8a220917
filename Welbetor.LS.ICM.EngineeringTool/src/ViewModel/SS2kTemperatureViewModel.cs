/*
 * Reads and writes SS2000 device settings for an engineering screen: thermo-board common settings,
 * SSR heaters, thermo sensors, the Peltier controller, the gas mixer and the water supplier, plus
 * a timed logging run of temperature, humidity and CO2. Each area uses the same cycle. A Get
 * method copies device values into bindable properties and sets that area's IsRed flag, which
 * enables the matching Set and toggle commands. Set methods write the properties back to the
 * device, and most toggle methods send the bound state and then read it back. Most device calls go
 * through DeviceManagerSS2k, and their exceptions are caught and shown in a message box. COM
 * selections for the incubator and sample-rack jigs come from RefreshComList and are applied by
 * the ReConnect methods, where "Dummy" selects the emulated jig.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

#endregion

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// Definition of SS2kTemperatureViewModel class.
    /// </summary>
    public class SS2kTemperatureViewModel : ViewModelBase, IComPortChangable
    {
        #region Private Constant

        /// <summary>
        /// DummyPortName
        /// </summary>
        private const string DummyPortName = "Dummy";

        #endregion

        #region Private Variable

        /// <summary>
        /// SelectedTabIndex
        /// </summary>
        private int selectedTabIndex = 0;


        /// <summary>
        /// EnvironmentCalibration
        /// </summary>
        private static EnvironmentCalibration _environmentCalibration;

        #endregion

        #region Other Private Variable
        /// <summary>
        /// Inc Side ComList
        /// </summary>
        public ObservableCollection<string> ComList { get; private set; } = new ObservableCollection<string>();

        /// <summary>
        /// INC Side ComPort
        /// </summary>
        private string selectedIncCom = "Dummy";

        /// <summary>
        /// isRedCommonParams
        /// </summary>
        private bool isRedCommonParams = false;

        /// <summary>
        /// currentOffsetTemp
        /// </summary>
        private float currentOffsetTemp = 0;

        /// <summary>
        /// currentOuterTempCh
        /// </summary>
        private int currentOuterTempCh = (int)OuterTempCh.Ch1;

        /// <summary>
        /// boardRev
        /// </summary>
        private string boardRev = string.Empty;

        /// <summary>
        /// slaveRev
        /// </summary>
        private string slaveRev = string.Empty;

        /// <summary>
        /// firmVer
        /// </summary>
        private string firmVer = string.Empty;

        /// <summary>
        /// _SelectedThermoBoardID
        /// </summary>
        private ThermoBoardID selectedThermoBoardID = ThermoBoardID.ThermoBoard1;

        /// <summary>
        /// extResistance
        /// </summary>
        private float extResistance = 0;

        /// <summary>
        /// intResistance
        /// </summary>
        private float intResistance = 0;

        #endregion

        #region Private Command Variable

        /// <summary>
        /// IncubatorCoverCommand
        /// </summary>
        private RelayCommand incubatorCoverCommand;

        /// <summary>
        /// SampleCoverCommand
        /// </summary>
        private RelayCommand sampleCoverCommand;

        /// <summary>
        /// RefreshComListCommand
        /// </summary>
        private RelayCommand refreshComListCommand;

        /// <summary>
        /// GetCommonParamCommand
        /// </summary>
        private RelayCommand getCommonParamCommand;

        /// <summary>
        /// SetCommonParamCommand
        /// </summary>
        private RelayCommand setCommonParamCommand;

        /// <summary>
        /// SaveMemoryCommand
        /// </summary>
        private RelayCommand saveMemoryCommand;

        /// <summary>
        /// HeaterDropDownClosedEvent
        /// </summary>
        private RelayCommand heaterDropDownClosedEvent;

        /// <summary>
        /// SensorDropDownClosedEvent
        /// </summary>
        private RelayCommand sensorDropDownClosedEvent;

        /// <summary>
        /// ThermoBoardIDChangedEvent
        /// </summary>
        private RelayCommand thermoBoardIDChangedEvent;

        /// <summary>
        /// IncJigDropDownClosedEvent
        /// </summary>
        private RelayCommand incJigDropDownClosedEvent;

        /// <summary>
        /// SampleJigDropDownClosedEvent
        /// </summary>
        private RelayCommand sampleJigDropDownClosedEvent;

        #endregion

        #region Heater Private Variable

        /// <summary>
        /// isRedSSRHeaterParams
        /// </summary>
        private bool isRedSSRHeaterParams = false;

        /// <summary>
        /// SSR Heater List
        /// </summary>
        private Dictionary<SSRHeaterID, string> ssrHeaterList;

        /// <summary>
        /// SampleComList
        /// </summary>
        private string selectedSampleCom = DummyPortName;

        /// <summary>
        /// _CurrentSSRHeater
        /// </summary>
        private SSRHeaterID selectedSSRHeater = SSRHeaterID.Heater1;

        /// <summary>
        /// currentTargetTemp
        /// </summary>
        private float currentTargetTemp = 0;

        /// <summary>
        /// currentMaxTargetTemp
        /// </summary>
        private float currentMaxTargetTemp = 0;

        /// <summary>
        /// currentPValue
        /// </summary>
        private float currentPValue = 0;

        /// <summary>
        /// currentIValue
        /// </summary>
        private float currentIValue = 0;

        /// <summary>
        /// currentDValue
        /// </summary>
        private float currentDValue = 0;

        /// <summary>
        /// currentBit
        /// </summary>
        private int currentBit = 0;

        /// <summary>
        /// curerntAutoCtrl
        /// </summary>
        private bool curerntAutoCtrl = false;

        /// <summary>
        /// currentManualCtrl
        /// </summary>
        private bool currentManualCtrl = false;

        /// <summary>
        /// currentCoefA
        /// </summary>
        private float currentCoefA = 0;

        /// <summary>
        /// currentCoefB
        /// </summary>
        private float currentCoefB = 0;

        /// <summary>
        /// currentActualTargetTemp
        /// </summary>
        private float currentActualTargetTemp = 0;

        /// <summary>
        /// currentCtrlRate
        /// </summary>
        private float currentCtrlRate = 0;

        /// <summary>
        /// GetHeaterParamCommand
        /// </summary>
        private RelayCommand getHeaterParamCommand;

        /// <summary>
        /// BitToggleCommand
        /// </summary>
        private RelayCommand bitToggleCommand;

        /// <summary>
        /// heaterToggleCommand
        /// </summary>
        private RelayCommand heaterToggleCommand;

        /// <summary>
        /// heaterManualToggleCommand
        /// </summary>
        private RelayCommand heaterManualToggleCommand;

        /// <summary>
        /// SetHeaterParamCommand
        /// </summary>
        private RelayCommand setHeaterParamCommand;

        #endregion

        #region Sensor Private Variable

        /// <summary>
        /// isRedSensorParams
        /// </summary>
        private bool isRedSensorParams = false;

        /// <summary>
        /// TempSensorList
        /// </summary>
        private Dictionary<ThermoSensorID, string> tempSensorList;

        /// <summary>
        /// _CurrentSensor
        /// </summary>
        private ThermoSensorID selectedSensor = ThermoSensorID.Temp1;
        
        /// <summary>
        /// currentTemp
        /// </summary>
        private float currentTemp = 0;

        /// <summary>
        /// currentAlarmTemp
        /// </summary>
        private float currentAlarmTemp = 0;

        /// <summary>
        /// currentStatus
        /// </summary>
        private ThermoSensorStatus currentStatus = ThermoSensorStatus.OK;

        /// <summary>
        /// GetSensorParamCommand
        /// </summary>
        private RelayCommand getSensorParamCommand;

        /// <summary>
        /// SetSensorParamCommand
        /// </summary>
        private RelayCommand setSensorParamCommand;

        #endregion

        #region Peltier Private Variable

        /// <summary>
        /// isRedPeltierParams
        /// </summary>
        private bool isRedPeltierParams = false;

        /// <summary>
        /// currentPeltierAutoCtrl
        /// </summary>
        private bool currentPeltierAutoCtrl = false;

        /// <summary>
        /// currentPeltierTargetTemp
        /// </summary>
        private float currentPeltierTargetTemp = 0;

        /// <summary>
        /// The Intercept of Up for Control Expression of Peltier Controler
        /// </summary>
        private float peltierControlInterceptHigh = 0;

        /// <summary>
        /// The Intercept of Down for Control Expression of Peltier Controler
        /// </summary>
        private float peltierControlInterceptLow = 0;

        /// <summary>
        /// airFlowText
        /// </summary>
        private string airFlowText = string.Empty;

        /// <summary>
        /// currentPeltierStatus
        /// </summary>
        private PeltierStatus currentPeltierStatus = PeltierStatus.NoError;

        /// <summary>
        /// currentPeltierConduction
        /// </summary>
        private OnOff currentPeltierConduction = OnOff.OFF;

        /// <summary>
        /// GetPeltierParamCommand
        /// </summary>
        private RelayCommand getPeltierParamCommand;

        /// <summary>
        /// SetPeltierParamCommand
        /// </summary>
        private RelayCommand setPeltierParamCommand;

        /// <summary>
        /// SavePeltierParamCommand
        /// </summary>
        private RelayCommand savePeltierParamCommand;

        /// <summary>
        /// PeltierToggleCommand
        /// </summary>
        private RelayCommand peltierToggleCommand;

        /// <summary>
        /// GetAirFlowCommand
        /// </summary>
        private RelayCommand getAirFlowCommand;

        /// <summary>
        /// PeltierFanControlCommand
        /// </summary>
        private RelayCommand<bool> peltierFanControlCommand;

        /// <summary>
        /// PeltierTemperatureHigh
        /// </summary>
        public float PeltierTemperatureHigh => 37f;

        /// <summary>
        /// PeltierTemperatureLow
        /// </summary>
        public float PeltierTemperatureLow => 4f;

        /// <summary>
        /// PeltierTemperatureThreashold
        /// </summary>
        public float PeltierTemperatureThreashold => 15f;
        #endregion

        #region GasMixer Private Variable

        /// <summary>
        /// isRedGasMixer
        /// </summary>
        private bool isRedGmParams = false;

        /// <summary>
        /// currentGmPower
        /// </summary>
        private bool currentGmPower = false;

        /// <summary>
        /// gmToggleContent
        /// </summary>
        private string gmToggleContent = string.Empty;

        /// <summary>
        /// currentCO2Conc
        /// </summary>
        private float currentCO2Conc = 0;

        /// <summary>
        /// currentCO2Flow
        /// </summary>
        private int currentCO2Flow = 0;

        /// <summary>
        /// currentGmFlowCh1
        /// </summary>
        private float currentGmFlowCh1 = 0;

        /// <summary>
        /// currentGmFlowCh2
        /// </summary>
        private float currentGmFlowCh2 = 0;

        /// <summary>
        /// currentGmFlowCh3
        /// </summary>
        private float currentGmFlowCh3 = 0;

        /// <summary>
        /// currentGmSlope
        /// </summary>
        private float currentGmSlope = 0;

        /// <summary>
        /// currentGmInt
        /// </summary>
        private float currentGmInt = 0;

        /// <summary>
        /// gmVersion
        /// </summary>
        private string gmVersion = string.Empty;

        /// <summary>
        /// isCheckedGmRouteIncubator
        /// </summary>
        private bool isCheckedGmRouteIncubator = false;

        /// <summary>
        /// isCheckedGmRouteCollection
        /// </summary>
        private bool isCheckedGmRouteCollection = false;

        /// <summary>
        /// GetGmParamCommand
        /// </summary>
        private RelayCommand getGmParamCommand;

        /// <summary>
        /// SetGmParamCommand
        /// </summary>
        private RelayCommand setGmParamCommand;

        /// <summary>
        /// GmToggleCommand
        /// </summary>
        private RelayCommand gmToggleCommand;

        #endregion

        #region WaterSupplier Private Variable

        /// <summary>
        /// isRedWsParams
        /// </summary>
        private bool isRedWsParams = false;

        /// <summary>
        /// currentWsPower
        /// </summary>
        private bool currentWsPower = false;

        /// <summary>
        /// curentWsAutoCtrl
        /// </summary>
        private bool curentWsAutoCtrl = false;

        /// <summary>
        /// incSupplyTime
        /// </summary>
        private int incSupplyTime = 0;

        /// <summary>
        /// sampleSupplyTime
        /// </summary>
        private int sampleSupplyTime = 0;

        /// <summary>
        /// supplyInterval
        /// </summary>
        private int supplyInterval = 1;

        /// <summary>
        /// airBubbleText1
        /// </summary>
        private string airBubbleText1 = string.Empty;

        /// <summary>
        /// airBubbleText2
        /// </summary>
        private string airBubbleText2 = string.Empty;

        /// <summary>
        /// leakText
        /// </summary>
        private string leakText = string.Empty;

        /// <summary>
        /// PumpPowerCommand
        /// </summary>
        private RelayCommand pumpPowerCommand;

        /// <summary>
        /// WsAutoCtrlCommand
        /// </summary>
        private RelayCommand wsAutoCtrlCommand;

        /// <summary>
        /// GetWsParamCommand
        /// </summary>
        private RelayCommand getWsParamCommand;

        /// <summary>
        /// SetWsParamCommand
        /// </summary>
        private RelayCommand setWsParamCommand;

        /// <summary>
        /// CheckLeakCommand
        /// </summary>
        private RelayCommand checkLeakCommand;

        /// <summary>
        /// IncDrainageCommand
        /// </summary>
        private RelayCommand incDrainageCommand;

        /// <summary>
        /// SampleDrainageCommand
        /// </summary>
        private RelayCommand sampleDrainageCommand;

        #endregion

        #region Test Private Variable

        /// <summary>
        /// IsAbortable
        /// </summary>
        private bool isAbortable = false;

        /// <summary>
        /// durationMinutes
        /// </summary>
        private int durationMinutes = 30;

        /// <summary>
        /// intervalMinutes
        /// </summary>
        private int intervalMinutes = 5;

        /// <summary>
        /// Token for cancelling
        /// </summary>
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// StartCommand
        /// </summary>
        private RelayCommand startCommand;

        /// <summary>
        /// AbortCommand
        /// </summary>
        private RelayCommand abortCommand;

        /// <summary>
        /// TempCh1Series
        /// </summary>
        public List<TempChartValue> TempCh1Series { get; private set; }

        /// <summary>
        /// TempCh2Series
        /// </summary>
        public List<TempChartValue> TempCh2Series { get; private set; }

        /// <summary>
        /// TempCh3Series
        /// </summary>
        public List<TempChartValue> TempCh3Series { get; private set; }

        /// <summary>
        /// TempCh4Series
        /// </summary>
        public List<TempChartValue> TempCh4Series { get; private set; }

        /// <summary>
        /// TempCh5Series
        /// </summary>
        public List<TempChartValue> TempCh5Series { get; private set; }

        /// <summary>
        /// TempCh6Series
        /// </summary>
        public List<TempChartValue> TempCh6Series { get; private set; }

        /// <summary>
        /// TempCh7Series
        /// </summary>
        public List<TempChartValue> TempCh7Series { get; private set; }

        /// <summary>
        /// TempCh8Series
        /// </summary>
        public List<TempChartValue> TempCh8Series { get; private set; }

        /// <summary>
        /// TempCh9Series
        /// </summary>
        public List<TempChartValue> TempCh9Series { get; private set; }

        /// <summary>
        /// TempCh10Series
        /// </summary>
        public List<TempChartValue> TempCh10Series { get; private set; }

        /// <summary>
        /// TempCh11Series
        /// </summary>
        public List<TempChartValue> TempCh11Series { get; private set; }

        /// <summary>
        /// TempCh12Series
        /// </summary>
        public List<TempChartValue> TempCh12Series { get; private set; }

        /// <summary>
        /// IncubatorHumSeries
        /// </summary>
        public List<TempChartValue> IncubatorHumSeries { get; private set; }

        /// <summary>
        /// SampleHumSeries
        /// </summary>
        public List<TempChartValue> SampleHumSeries { get; private set; }

        /// <summary>
        /// IncubatorCO2Series
        /// </summary>
        public List<TempChartValue> IncubatorCO2Series { get; private set; }

        /// <summary>
        /// SampleCO2Series
        /// </summary>
        public List<TempChartValue> SampleCO2Series { get; private set; }

        #endregion


        #region Constructor
        /// <summary>
        /// Constructor of SS2kTemperatureViewModel
        /// </summary>
        public SS2kTemperatureViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable deviceManagerSS2k)
        {
            // Both managers are stored first because RefreshComList, called at the end of the
            // constructor, reads the checker board from DeviceManagerSS2k. DeviceManager itself is
            // used only by CheckConnection, Close and Open.
            this.DeviceManager = deviceManager;
            this.DeviceManagerSS2k = deviceManagerSS2k;

            // Display names for the nine SSR heaters, keyed by id. It is assigned through the
            // property setter, so a change notification is raised. SelectedSSRHeater picks the key
            // that every heater read and write passes to the temperature controller.
            this.SSRHeaterList = new Dictionary<SSRHeaterID, string>
            {
                { SSRHeaterID.Heater1, "Middle Stage" },
                { SSRHeaterID.Heater2, "Lens Changer" },
                { SSRHeaterID.Heater3, "Top Stage #1" },
                { SSRHeaterID.Heater4, "Top Stage #2" },
                { SSRHeaterID.Heater5, "Glass Shutter" },
                { SSRHeaterID.Heater6, "Middle Sample #1" },
                { SSRHeaterID.Heater7, "Middle Sample #2" },
                { SSRHeaterID.Heater8, "Top Sample #1" },
                { SSRHeaterID.Heater9, "Top Sample #2" },
            };

            // Twelve thermo sensors with display names. Compared with the heater table, this one
            // adds Chamber and the two Peltier sensors. StartMeasurement polls the same ids, Temp1
            // to Temp12, in this order.
            this.TempSensorList = new Dictionary<ThermoSensorID, string>
            {
                { ThermoSensorID.Temp1, "Middle Stage" },
                { ThermoSensorID.Temp2, "Lens Changer" },
                { ThermoSensorID.Temp3, "Chamber" },
                { ThermoSensorID.Temp4, "Top Stage #1" },
                { ThermoSensorID.Temp5, "Top Stage #2" },
                { ThermoSensorID.Temp6, "Glass Shutter" },
                { ThermoSensorID.Temp7, "Middle Sample #1" },
                { ThermoSensorID.Temp8, "Middle Sample #2" },
                { ThermoSensorID.Temp9, "Top Sample #1" },
                { ThermoSensorID.Temp10, "Top Sample #2" },
                { ThermoSensorID.Temp11, "Peltier #1" },
                { ThermoSensorID.Temp12, "Peltier #2" },
            };

            // Fills ComList and checks both initial selections, which start as "Dummy", against
            // the ports present now. "Dummy" is always added to the list, so it survives the
            // check.
            this.RefreshComList();
        }
        #endregion

        #region Public Property

        /// <summary>
        /// DeviceManager
        /// </summary>
        public IDeviceManageable DeviceManager { get; private set; }

        /// <summary>
        /// Device Manager
        /// </summary>
        public IHandlingDeviceManageable DeviceManagerSS2k { get; private set; }
        #endregion

        #region Binding Property For TabControl

        /// <summary>
        /// SelectedTabIndex
        /// </summary>
        public int SelectedTabIndex
        {
            get { return this.selectedTabIndex; }
            set { this.selectedTabIndex = value; RaisePropertyChanged(nameof(this.SelectedTabIndex)); }
        }

        /// <summary>
        /// _EnvironmentCalibration
        /// </summary>
        public static EnvironmentCalibration EnvironmentCalibration
        {
            // The backing field is static, so this lazily built calibration object is shared by
            // every instance of this view model, and every Peltier intercept read or save goes
            // through it.
            get
            {
                // Runs on first access only. Later calls return the cached object, even if the
                // file on disk changes afterwards.
                if (_environmentCalibration == null)
                {
                    // The SS2000 defaults also supply the file path to look for.
                    var config = EnvironmentCalibration.GenDefault(EHandlingMachineType.SS2000);
                    // If a file already exists, it overrides the defaults. Otherwise the defaults
                    // are written, so the file exists for later loads and for
                    // SavePaltierCalibrationParameter.
                    if (File.Exists(config.GetFilePath()))
                    {
                        config.Load();
                    }
                    else
                    {
                        config.Save();
                    }
                    // The object is cached only after Load or Save returns. If either throws, the
                    // field stays null and the next access tries again.
                    _environmentCalibration = config;
                }
                return _environmentCalibration;
            }
        }
        #endregion

        #region Binding Property For Common Setting

        /// <summary>
        /// Getter and Setter of SelectedIncCom
        /// </summary>
        public string SelectedIncCom
        {
            get { return this.selectedIncCom; }
            // Setting the selection does not reconnect by itself; IncJigDropDownClosedEvent runs
            // ReConnectIncJigCom. RefreshComList changes the backing field through ResetCOM and
            // raises this notification itself.
            set { this.selectedIncCom = value; RaisePropertyChanged(nameof(this.SelectedIncCom)); }
        }

        /// <summary>
        /// Getter and Setter of IsRedCommonParams
        /// </summary>
        public bool IsRedCommonParams
        {
            get { return this.isRedCommonParams; }
            // Set true only by a successful GetCommonParameter. It is the CanExecute of
            // SetCommonParamCommand, so common settings can be written only after they have been
            // read at least once.
            set { this.isRedCommonParams = value; RaisePropertyChanged(nameof(this.IsRedCommonParams)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentOffsetTemp
        /// </summary>
        public float CurrentOffsetTemp
        {
            get { return this.currentOffsetTemp; }
            // Temperature offset of the selected thermo board. GetCommonParameter reads it and
            // SetCommonParameter writes it back, along with the outer temperature channel.
            set { this.currentOffsetTemp = value; RaisePropertyChanged(nameof(this.CurrentOffsetTemp)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentOuterTempCh
        /// </summary>
        public int CurrentOuterTempCh
        {
            get { return this.currentOuterTempCh; }
            // Holds the OuterTempCh enum as an int. GetCommonParameter casts the device value to
            // int, and SetCommonParameter casts it back. An int that is not an OuterTempCh member
            // passes through that cast unchanged.
            set { this.currentOuterTempCh = value; RaisePropertyChanged(nameof(this.CurrentOuterTempCh)); }
        }

        /// <summary>
        /// Getter and Setter of BoardRev
        /// </summary>
        public string BoardRev
        {
            // Filled from the second item of the tuple returned by GetBoardRev; SlaveRev takes the
            // first item. Both are for display only, and no command writes them to the device.
            get { return this.boardRev; }
            set { this.boardRev = value; RaisePropertyChanged(nameof(this.BoardRev)); }
        }

        /// <summary>
        /// Getter and Setter of SlaveRev
        /// </summary>
        public string SlaveRev
        {
            get { return this.slaveRev; }
            set { this.slaveRev = value; RaisePropertyChanged(nameof(this.SlaveRev)); }
        }

        /// <summary>
        /// Getter and Setter of FirmVer
        /// </summary>
        public string FirmVer
        {
            get { return this.firmVer; }
            // Firmware version string of the selected board, read by GetCommonParameter and only
            // displayed.
            set { this.firmVer = value; RaisePropertyChanged(nameof(this.FirmVer)); }
        }

        /// <summary>
        /// Getter and Setter of SelectedThermoBoardID
        /// </summary>
        public ThermoBoardID SelectedThermoBoardID
        {
            get { return this.selectedThermoBoardID; }
            // Changing the board does not reread anything by itself; ThermoBoardIDChangedEvent
            // calls GetCommonParameter. SaveMemory uses this id both in its confirmation prompt
            // and as the board to save.
            set { this.selectedThermoBoardID = value; RaisePropertyChanged(nameof(this.SelectedThermoBoardID)); }
        }

        /// <summary>
        /// Getter and Setter of ExtResistance
        /// </summary>
        public float ExtResistance
        {
            // Entry field for the external standard resistance. It is never filled from the
            // device, only typed in and consumed by SetCommonParameter, where 0 means no entry.
            get { return this.extResistance; }
            set { this.extResistance = value; RaisePropertyChanged(nameof(this.ExtResistance)); }
        }

        /// <summary>
        /// Getter and Setter of IntResistance
        /// </summary>
        public float IntResistance
        {
            get { return this.intResistance; }
            // The setter is private, so the displayed internal standard resistance is always a
            // value read from the board, either by GetCommonParameter or right after
            // SetCommonParameter's writes.
            private set { this.intResistance = value; RaisePropertyChanged(nameof(this.IntResistance)); }
        }

        #endregion

        #region Binding Command For Common Setting
        /// <summary>
        /// Command of IncubatorCoverCommand
        /// </summary>
        public RelayCommand IncubatorCoverCommand
        {
            get
            {
                // Commands are created on first access and cached in their field, so the view
                // always gets the same instance. Here CanExecute always returns true, so the
                // incubator door can be operated even before any parameters have been read.
                return this.incubatorCoverCommand ?? (
                            this.incubatorCoverCommand = new RelayCommand(
                this.OpenCloseIncubator,
                () => true));
            }
        }

        /// <summary>
        /// Command of SampleCoverCommand
        /// </summary>
        public RelayCommand SampleCoverCommand
        {
            get
            {
                // Same lazy pattern for the sample-rack door, which is also always enabled.
                return this.sampleCoverCommand ?? (
                            this.sampleCoverCommand = new RelayCommand(
                this.OpenCloseSampleRack,
                () => true));
            }
        }

        /// <summary>
        /// Command of RefreshComList
        /// </summary>
        public RelayCommand RefreshComListCommand
        {
            get
            {
                // Lets the user rescan ports with the same RefreshComList the constructor runs.
                // This keeps the current selections if they are still listed.
                return this.refreshComListCommand ?? (
                            this.refreshComListCommand = new RelayCommand(
                this.RefreshComList,
                () => true));
            }
        }

        /// <summary>
        /// Command of GetCommonParamCommand
        /// </summary>
        public RelayCommand GetCommonParamCommand
        {
            get
            {
                // Always enabled, because a successful read is what enables SetCommonParamCommand.
                return this.getCommonParamCommand ?? (
                            this.getCommonParamCommand = new RelayCommand(
                this.GetCommonParameter,
                () => true));
            }
        }

        /// <summary>
        /// Command of SetCommonParamCommand
        /// </summary>
        public RelayCommand SetCommonParamCommand
        {
            get
            {
                // Disabled until IsRedCommonParams is true, which keeps default zeros from being
                // written to a board that has not been read.
                return this.setCommonParamCommand ?? (
                            this.setCommonParamCommand = new RelayCommand(
                this.SetCommonParameter,
                () => this.IsRedCommonParams));
            }
        }

        /// <summary>
        /// Command of SaveMemoryCommand
        /// </summary>
        public RelayCommand SaveMemoryCommand
        {
            get
            {
                // Not gated on a read; SaveMemory asks for confirmation before it writes to the
                // board.
                return this.saveMemoryCommand ?? (
                            this.saveMemoryCommand = new RelayCommand(
                this.SaveMemory,
                () => true));
            }
        }

        /// <summary>
        /// Command of HeaterDropDownClosedEvent
        /// </summary>
        public RelayCommand HeaterDropDownClosedEvent
        {
            get
            {
                // Closing the heater drop-down rereads every heater value for the newly selected
                // SSRHeaterID. If that read throws, the fields keep the previous heater's values
                // under the new name, and IsRedSSRHeaterParams keeps its earlier state.
                return this.heaterDropDownClosedEvent ?? (
                            this.heaterDropDownClosedEvent = new RelayCommand(
                                () => this.GetHeaterParameter(),
                                () => true));
            }
        }

        /// <summary>
        /// Command of SensorDropDownClosedEvent
        /// </summary>
        public RelayCommand SensorDropDownClosedEvent
        {
            get
            {
                // Closing the sensor drop-down rereads the temperature, status and alarm
                // temperature of the newly selected sensor.
                return this.sensorDropDownClosedEvent ?? (
                            this.sensorDropDownClosedEvent = new RelayCommand(
                                () => this.GetSensorParameter(),
                                () => true));
            }
        }

        /// <summary>
        /// Command of ThermoBoardIDChangedEvent
        /// </summary>
        public RelayCommand ThermoBoardIDChangedEvent
        {
            get
            {
                // Changing the board rereads its common settings, which also clears ExtResistance
                // to 0.
                return this.thermoBoardIDChangedEvent ?? (
                            this.thermoBoardIDChangedEvent = new RelayCommand(
                                () => this.GetCommonParameter(),
                                () => true));
            }
        }

        /// <summary>
        /// Command of IncJigDropDownClosedEvent
        /// </summary>
        public RelayCommand IncJigDropDownClosedEvent
        {
            get
            {
                // Applies the port now in SelectedIncCom to the incubator-side jig, or the
                // emulated jig when it is "Dummy".
                return this.incJigDropDownClosedEvent ?? (
                            this.incJigDropDownClosedEvent = new RelayCommand(
                                () => this.ReConnectIncJigCom(),
                                () => true));
            }
        }

        /// <summary>
        /// Command of SampleJigDropDownClosedEvent
        /// </summary>
        public RelayCommand SampleJigDropDownClosedEvent
        {
            get
            {
                // Applies SelectedSampleCom to the sample-rack jig in the same way.
                return this.sampleJigDropDownClosedEvent ?? (
                            this.sampleJigDropDownClosedEvent = new RelayCommand(
                                () => this.ReConnectSampleJigCom(),
                                () => true));
            }
        }
        #endregion

        #region Binding Property For Temperature Control Tab

        /// <summary>
        /// Getter and Setter of IsRedSSRHeaterParams
        /// </summary>
        public bool IsRedSSRHeaterParams
        {
            get { return this.isRedSSRHeaterParams; }
            set
            {
                // Gate for BitToggleCommand, HeaterToggleCommand, HeaterManualToggleCommand and
                // SetHeaterParamCommand. GetHeaterParameter is the only place it is set, always to
                // true, so once set it stays true.
                this.isRedSSRHeaterParams = value;
                RaisePropertyChanged(nameof(this.IsRedSSRHeaterParams));
            }
        }

        /// <summary>
        /// Getter and Setter of SelectedSampleCom
        /// </summary>
        public string SelectedSampleCom
        {
            get { return this.selectedSampleCom; }
            // Starts as DummyPortName. Like SelectedIncCom, it takes effect only when
            // SampleJigDropDownClosedEvent runs ReConnectSampleJigCom.
            set { this.selectedSampleCom = value; RaisePropertyChanged(nameof(this.SelectedSampleCom)); }
        }

        /// <summary>
        /// Getter and Setter of SSRHeaterList
        /// </summary>
        public Dictionary<SSRHeaterID, string> SSRHeaterList
        {
            get { return this.ssrHeaterList; }
            // Assigned only in the constructor, so the heater choices are fixed for the life of
            // the view model.
            set { this.ssrHeaterList = value; RaisePropertyChanged(nameof(this.SSRHeaterList)); }
        }


        /// <summary>
        /// Getter and Setter of SelectedSSRHeater
        /// </summary>
        public SSRHeaterID SelectedSSRHeater
        {
            get { return this.selectedSSRHeater; }
            // Key passed to every heater call on ITemperatureControl. Changing it alone does not
            // reread; the drop-down-closed command does.
            set { this.selectedSSRHeater = value; RaisePropertyChanged(nameof(this.SelectedSSRHeater)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentTargetTemp
        /// </summary>
        public float CurrentTargetTemp
        {
            // Target, maximum target, P, I, D and coefficients A and B are the values
            // SetHeaterParameter writes back. The actual target and the control rate are only
            // filled by GetHeaterParameter and are never sent.
            get { return this.currentTargetTemp; }
            set { this.currentTargetTemp = value; RaisePropertyChanged(nameof(this.CurrentTargetTemp)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentMaxTargetTemp
        /// </summary>
        public float CurrentMaxTargetTemp
        {
            get { return this.currentMaxTargetTemp; }
            set { this.currentMaxTargetTemp = value; RaisePropertyChanged(nameof(this.CurrentMaxTargetTemp)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentPValue
        /// </summary>
        public float CurrentPValue
        {
            get { return this.currentPValue; }
            set { this.currentPValue = value; RaisePropertyChanged(nameof(this.CurrentPValue)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentIValue
        /// </summary>
        public float CurrentIValue
        {
            get { return this.currentIValue; }
            set { this.currentIValue = value; RaisePropertyChanged(nameof(this.CurrentIValue)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentDValue
        /// </summary>
        public float CurrentDValue
        {
            get { return this.currentDValue; }
            set { this.currentDValue = value; RaisePropertyChanged(nameof(this.CurrentDValue)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentBit
        /// </summary>
        public int CurrentBit
        {
            // Holds the SSR bit as an int cast from the device value. SwitchHeaterBit treats 1 as
            // on and any other number as off.
            get { return this.currentBit; }
            set { this.currentBit = value; RaisePropertyChanged(nameof(this.CurrentBit)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentAutoCtrl
        /// </summary>
        public bool CurrentAutoCtrl
        {
            // Auto and manual control are reread together after either toggle, so the view shows
            // what the device reports for both after every switch.
            get { return this.curerntAutoCtrl; }
            set { this.curerntAutoCtrl = value; RaisePropertyChanged(nameof(this.CurrentAutoCtrl)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentManualCtrl
        /// </summary>
        public bool CurrentManualCtrl
        {
            get { return this.currentManualCtrl; }
            set { this.currentManualCtrl = value; RaisePropertyChanged(nameof(this.CurrentManualCtrl)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentCoefA
        /// </summary>
        public float CurrentCoefA
        {
            get { return this.currentCoefA; }
            set { this.currentCoefA = value; RaisePropertyChanged(nameof(this.CurrentCoefA)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentCoefB
        /// </summary>
        public float CurrentCoefB
        {
            get { return this.currentCoefB; }
            set { this.currentCoefB = value; RaisePropertyChanged(nameof(this.CurrentCoefB)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentActualTargetTemp
        /// </summary>
        public float CurrentActualTargetTemp
        {
            get { return this.currentActualTargetTemp; }
            set { this.currentActualTargetTemp = value; RaisePropertyChanged(nameof(this.CurrentActualTargetTemp)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentCtrlRate
        /// </summary>
        public float CurrentCtrlRate
        {
            get { return this.currentCtrlRate; }
            set { this.currentCtrlRate = value; RaisePropertyChanged(nameof(this.CurrentCtrlRate)); }
        }

        /// <summary>
        /// Command of GetHeaterParamCommand
        /// </summary>
        public RelayCommand GetHeaterParamCommand
        {
            get
            {
                return this.getHeaterParamCommand ?? (
                            this.getHeaterParamCommand = new RelayCommand(
                this.GetHeaterParameter,
                () => true));
            }
        }

        /// <summary>
        /// Command of BitToggleCommand
        /// </summary>
        public RelayCommand BitToggleCommand
        {
            get
            {
                // Enabled only after a successful heater read, like the other heater toggles and
                // the set command.
                return this.bitToggleCommand ?? (
                            this.bitToggleCommand = new RelayCommand(
                this.SwitchHeaterBit,
                () => this.IsRedSSRHeaterParams));
            }
        }

        /// <summary>
        /// Command of HeaterToggleCommand
        /// </summary>
        public RelayCommand HeaterToggleCommand
        {
            get
            {
                // Sends the state held in CurrentAutoCtrl for the selected heater, gated on a
                // prior read.
                return this.heaterToggleCommand ?? (
                            this.heaterToggleCommand = new RelayCommand(
                this.SwitchHeaterAutoCtrl,
                () => this.IsRedSSRHeaterParams));
            }
        }

        /// <summary>
        /// Command of HeaterManualToggleCommand
        /// </summary>
        public RelayCommand HeaterManualToggleCommand
        {
            get
            {
                return this.heaterManualToggleCommand ?? (
                            this.heaterManualToggleCommand = new RelayCommand(
                this.SwitchHeaterManualCtrl,
                () => this.IsRedSSRHeaterParams));
            }
        }

        /// <summary>
        /// Command of SetHeaterParamCommand
        /// </summary>
        public RelayCommand SetHeaterParamCommand
        {
            get
            {
                // Writes the editable heater values; gated so that default zeros are never sent
                // before a read.
                return this.setHeaterParamCommand ?? (
                            this.setHeaterParamCommand = new RelayCommand(
                this.SetHeaterParameter,
                () => this.IsRedSSRHeaterParams));
            }
        }
        #endregion

        #region Binding Property For Thermo Sensor Tab
        /// <summary>
        /// Getter and Setter of IsRedSensorParams
        /// </summary>
        public bool IsRedSensorParams
        {
            get { return this.isRedSensorParams; }
            set
            {
                // Gate for SetSensorParamCommand. Set true only by GetSensorParameter and never
                // cleared in this class.
                this.isRedSensorParams = value;
                RaisePropertyChanged(nameof(this.IsRedSensorParams));
            }
        }

        /// <summary>
        /// Getter and Setter of TempSensorList
        /// </summary>
        public Dictionary<ThermoSensorID, string> TempSensorList
        {
            get { return this.tempSensorList; }
            set { this.tempSensorList = value; RaisePropertyChanged(nameof(this.TempSensorList)); }
        }

        /// <summary>
        /// Getter and Setter of SelectedSensor
        /// </summary>
        public ThermoSensorID SelectedSensor
        {
            get { return this.selectedSensor; }
            // Sensor id used by both sensor reads and the alarm write; changing it does not reread
            // by itself.
            set { this.selectedSensor = value; RaisePropertyChanged(nameof(this.SelectedSensor)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentTemp
        /// </summary>
        public float CurrentTemp
        {
            // Measured temperature from GetCurrentTemp. It comes with CurrentStatus from the same
            // call and is never written back.
            get { return this.currentTemp; }
            set { this.currentTemp = value; RaisePropertyChanged(nameof(this.CurrentTemp)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentAlarmTemp
        /// </summary>
        public float CurrentAlarmTemp
        {
            // The only sensor value SetSensorParameter sends to the controller.
            get { return this.currentAlarmTemp; }
            set { this.currentAlarmTemp = value; RaisePropertyChanged(nameof(this.CurrentAlarmTemp)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentStatus
        /// </summary>
        public ThermoSensorStatus CurrentStatus
        {
            get { return this.currentStatus; }
            set { this.currentStatus = value; RaisePropertyChanged(nameof(this.CurrentStatus)); }
        }

        /// <summary>
        /// Command of GetSensorParamCommand
        /// </summary>
        public RelayCommand GetSensorParamCommand
        {
            get
            {
                return this.getSensorParamCommand ?? (
                            this.getSensorParamCommand = new RelayCommand(
                this.GetSensorParameter,
                () => true));
            }
        }

        /// <summary>
        /// Command of SetSensorParamCommand
        /// </summary>
        public RelayCommand SetSensorParamCommand
        {
            get
            {
                return this.setSensorParamCommand ?? (
                            this.setSensorParamCommand = new RelayCommand(
                this.SetSensorParameter,
                () => this.IsRedSensorParams));
            }
        }
        #endregion

        #region Binding Property For Peltier Tab

        /// <summary>
        /// Getter and Setter of IsRedPeltierParams
        /// </summary>
        public bool IsRedPeltierParams
        {
            get { return this.isRedPeltierParams; }
            set
            {
                // Gate for SetPeltierParamCommand, SavePeltierParamCommand and
                // PeltierToggleCommand. Only GetPeltierParameter sets it, and only to true.
                this.isRedPeltierParams = value;
                RaisePropertyChanged(nameof(this.IsRedPeltierParams));
            }
        }

        /// <summary>
        /// Getter and Setter of CurrentPeltierAutoCtrl
        /// </summary>
        public bool CurrentPeltierAutoCtrl
        {
            get { return this.currentPeltierAutoCtrl; }
            set
            {
                // Auto-control state of the Peltier controller. SwitchPeltierAutoCtrl sends it as
                // is and then replaces it with the value read back.
                this.currentPeltierAutoCtrl = value;
                RaisePropertyChanged(nameof(this.CurrentPeltierAutoCtrl));
            }
        }

        /// <summary>
        /// Getter and Setter of CurrentPeltierTargetTemp
        /// </summary>
        public float CurrentPeltierTargetTemp
        {
            // Written to the controller by SetPeltierParameter, which also derives one of the two
            // intercepts from it.
            get { return this.currentPeltierTargetTemp; }
            set { this.currentPeltierTargetTemp = value; RaisePropertyChanged(nameof(this.CurrentPeltierTargetTemp)); }
        }

        /// <summary>
        /// Getter and Setter of PeltierControlInterceptHigh
        /// </summary>
        public float PeltierControlInterceptHigh
        {
            // Offset added to control in the generated expression when control exceeds
            // PeltierTemperatureThreashold. GetPeltierParameter loads it from the saved
            // expression, and SetPeltierParameter recomputes it for targets above 15.
            get { return this.peltierControlInterceptHigh; }
            set { this.peltierControlInterceptHigh = value; RaisePropertyChanged(nameof(this.PeltierControlInterceptHigh)); }
        }

        /// <summary>
        /// Getter and Setter of PeltierControlInterceptLow
        /// </summary>
        public float PeltierControlInterceptLow
        {
            // Offset used in the generated expression when control is 15 or below. It is loaded
            // from the saved expression and recomputed by SetPeltierParameter for targets of 15 or
            // less.
            get { return this.peltierControlInterceptLow; }
            set { this.peltierControlInterceptLow = value; RaisePropertyChanged(nameof(this.PeltierControlInterceptLow)); }
        }

        /// <summary>
        /// Getter and Setter of AirFlowText
        /// </summary>
        public string AirFlowText
        {
            // Text form of the airflow analog sensor status, filled by GetAirFlow.
            get { return this.airFlowText; }
            set { this.airFlowText = value; RaisePropertyChanged(nameof(this.AirFlowText)); }
        }

        /// <summary>
        /// Getter and Setter of PeltierStatus
        /// </summary>
        public PeltierStatus CurrentPeltierStatus
        {
            // Controller status from the last GetPeltierParameter; display only.
            get { return this.currentPeltierStatus; }
            set { this.currentPeltierStatus = value; RaisePropertyChanged(nameof(this.CurrentPeltierStatus)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentPeltierConduction
        /// </summary>
        public OnOff CurrentPeltierConduction
        {
            // Conduction state from the last GetPeltierParameter; display only.
            get { return this.currentPeltierConduction; }
            set { this.currentPeltierConduction = value; RaisePropertyChanged(nameof(this.CurrentPeltierConduction)); }
        }

        /// <summary>
        /// Command of GetPeltierParamCommand
        /// </summary>
        public RelayCommand GetPeltierParamCommand
        {
            get
            {
                // Reading both enables the Peltier commands and loads the intercepts from the
                // calibration file.
                return this.getPeltierParamCommand ?? (
                            this.getPeltierParamCommand = new RelayCommand(
                this.GetPeltierParameter,
                () => true));
            }
        }

        /// <summary>
        /// Command of SetPeltierParamCommand
        /// </summary>
        public RelayCommand SetPeltierParamCommand
        {
            get
            {
                // Writes the target temperature; gated on a prior Peltier read.
                return this.setPeltierParamCommand ?? (
                            this.setPeltierParamCommand = new RelayCommand(
                this.SetPeltierParameter,
                () => this.IsRedPeltierParams));
            }
        }

        /// <summary>
        /// Command of SavePeltierParamCommand
        /// </summary>
        public RelayCommand SavePeltierParamCommand
        {
            get
            {
                // Built with WrapRelayCommand.Create rather than new RelayCommand, with the same
                // read gate as SetPeltierParamCommand.
                return this.savePeltierParamCommand ?? (
                            this.savePeltierParamCommand = WrapRelayCommand.Create(
                this.SavePaltierCalibrationParameter,
                () => this.IsRedPeltierParams));
            }
        }
        #region Test

        /// <summary>
        /// Command of PeltierToggleCommand
        /// </summary>
        public RelayCommand PeltierToggleCommand
        {
            get
            {
                // Tests the field rather than the property; both hold the same value.
                return this.peltierToggleCommand ?? (
                            this.peltierToggleCommand = new RelayCommand(
                this.SwitchPeltierAutoCtrl,
                () => this.isRedPeltierParams));
            }
        }

        /// <summary>
        /// Command of GetAirFlowCommand
        /// </summary>
        public RelayCommand GetAirFlowCommand
        {
            get
            {
                // Always enabled; reading the airflow sensor does not depend on a Peltier read.
                return this.getAirFlowCommand ?? (
                            this.getAirFlowCommand = new RelayCommand(
                this.GetAirFlow,
                () => true));
            }
        }

        /// <summary>
        /// Command of PeltierFanControlCommand
        /// </summary>
        public RelayCommand<bool> PeltierFanControlCommand
        {
            get
            {
                // Takes a bool command parameter that is passed to SetAirFlow. CanExecute ignores
                // the parameter and always allows the call.
                return this.peltierFanControlCommand ?? (this.peltierFanControlCommand = WrapRelayCommand<bool>.Create(
                                                                                   this.SetAirFlow,
                                                                                   (x) => true));
            }
        }
        #endregion
        #endregion

        #region Binding Property For GasMixer Tab
        /// <summary>
        /// Getter and Setter of IsRedGmParams
        /// </summary>
        public bool IsRedGmParams
        {
            get { return this.isRedGmParams; }
            set
            {
                // Gate for SetGmParamCommand and GmToggleCommand. Like the water supplier flag,
                // GetGmParameter clears it when the read fails, so the commands stay disabled
                // until a read succeeds.
                this.isRedGmParams = value;
                RaisePropertyChanged(nameof(this.IsRedGmParams));
            }
        }

        /// <summary>
        /// Getter and Setter of CurrentGmPower
        /// </summary>
        public bool CurrentGmPower
        {
            get { return this.currentGmPower; }
            set
            {
                // Pump state of the gas mixer. Besides display, it decides whether SetGmParameter
                // sends the CO2 concentration and flow.
                this.currentGmPower = value;
                RaisePropertyChanged(nameof(this.CurrentGmPower));
            }
        }

        /// <summary>
        /// Getter and Setter of GmToggleContent
        /// </summary>
        public string GmToggleContent
        {
            get { return this.gmToggleContent; }
            set { this.gmToggleContent = value; RaisePropertyChanged(nameof(this.GmToggleContent)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentCO2Conc
        /// </summary>
        public float CurrentCO2Conc
        {
            // CO2 concentration value that SetGmParameter sends only while the pump is on.
            get { return this.currentCO2Conc; }
            set { this.currentCO2Conc = value; RaisePropertyChanged(nameof(this.CurrentCO2Conc)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentCO2Flow
        /// </summary>
        public int CurrentCO2Flow
        {
            // Integer flow derived in GetGmParameter from the three channel flows. It is also the
            // total that SetGmParameter routes onto flow-controller channel 1.
            get { return this.currentCO2Flow; }
            set { this.currentCO2Flow = value; RaisePropertyChanged(nameof(this.CurrentCO2Flow)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentGmFlowCh1
        /// </summary>
        public float CurrentGmFlowCh1
        {
            get { return this.currentGmFlowCh1; }
            set { this.currentGmFlowCh1 = value; RaisePropertyChanged(nameof(this.CurrentGmFlowCh1)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentGmFlowCh2
        /// </summary>
        public float CurrentGmFlowCh2
        {
            get { return this.currentGmFlowCh2; }
            set { this.currentGmFlowCh2 = value; RaisePropertyChanged(nameof(this.CurrentGmFlowCh2)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentGmFlowCh3
        /// </summary>
        public float CurrentGmFlowCh3
        {
            get { return this.currentGmFlowCh3; }
            set { this.currentGmFlowCh3 = value; RaisePropertyChanged(nameof(this.CurrentGmFlowCh3)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentGmSlope
        /// </summary>
        public float CurrentGmSlope
        {
            get { return this.currentGmSlope; }
            set { this.currentGmSlope = value; RaisePropertyChanged(nameof(this.CurrentGmSlope)); }
        }

        /// <summary>
        /// Getter and Setter of CurrentGmInt
        /// </summary>
        public float CurrentGmInt
        {
            get { return this.currentGmInt; }
            set { this.currentGmInt = value; RaisePropertyChanged(nameof(this.CurrentGmInt)); }
        }

        /// <summary>
        /// Getter and Setter of GmVersion
        /// </summary>
        public string GmVersion
        {
            get { return this.gmVersion; }
            set { this.gmVersion = value; RaisePropertyChanged(nameof(this.GmVersion)); }
        }

        /// <summary>
        /// Getter and Setter of IsCheckedGmRouteIncubator
        /// </summary>
        public bool IsCheckedGmRouteIncubator
        {
            // On read, set when flow-controller channel 1 reports a flow above zero. On write, it
            // decides whether channel 1 gets any flow.
            get { return this.isCheckedGmRouteIncubator; }
            set { this.isCheckedGmRouteIncubator = value; RaisePropertyChanged(nameof(this.IsCheckedGmRouteIncubator)); }
        }

        /// <summary>
        /// Getter and Setter of IsCheckedGmRouteCollection
        /// </summary>
        public bool IsCheckedGmRouteCollection
        {
            // On read, set when solenoid Valve1 is OFF. On write, checking it sets Valve1 OFF and
            // halves the channel 1 flow when the incubator route is also checked.
            get { return this.isCheckedGmRouteCollection; }
            set { this.isCheckedGmRouteCollection = value; RaisePropertyChanged(nameof(this.IsCheckedGmRouteCollection)); }
        }

        /// <summary>
        /// Command of GetGmParamCommand
        /// </summary>
        public RelayCommand GetGmParamCommand
        {
            get
            {
                return this.getGmParamCommand ?? (
                            this.getGmParamCommand = new RelayCommand(
                this.GetGmParameter,
                () => true));
            }
        }

        /// <summary>
        /// Command of SetGmParamCommand
        /// </summary>
        public RelayCommand SetGmParamCommand
        {
            get
            {
                // Gas mixer writes require a successful read first.
                return this.setGmParamCommand ?? (
                            this.setGmParamCommand = new RelayCommand(
                this.SetGmParameter,
                () => IsRedGmParams));
            }
        }

        /// <summary>
        /// Command of GmToggleCommand
        /// </summary>
        public RelayCommand GmToggleCommand
        {
            get
            {
                // The pump toggle is gated by the same flag.
                return this.gmToggleCommand ?? (
                            this.gmToggleCommand = new RelayCommand(
                this.SwitchGmPower,
                () => IsRedGmParams));
            }
        }
        #endregion

        #region Binding Property For WaterSupplier Tab

        /// <summary>
        /// Getter and Setter of IsRedWsParams
        /// </summary>
        public bool IsRedWsParams
        {
            get { return this.isRedWsParams; }
            set
            {
                // Gate for the pump, auto-control, set and drainage commands. GetWsParameters sets
                // it true and clears it when the read fails.
                this.isRedWsParams = value;
                RaisePropertyChanged(nameof(this.IsRedWsParams));
            }
        }

        /// <summary>
        /// Getter and Setter of currentWsPower
        /// </summary>
        public bool CurrentWsPower
        {
            // Water pump state from the last read or switch. SwitchWsPower sends it as is and then
            // reads it back.
            get { return this.currentWsPower; }
            set
            {
                this.currentWsPower = value;
                RaisePropertyChanged(nameof(this.CurrentWsPower));
            }
        }

        /// <summary>
        /// Getter and Setter of CurentAutoCtrl
        /// </summary>
        public bool CurrentWsAutoCtrl
        {
            // Besides the auto-control toggle, this gates both drainage commands, which are
            // enabled only while auto control is off.
            get { return this.curentWsAutoCtrl; }
            set
            {
                this.curentWsAutoCtrl = value;
                RaisePropertyChanged(nameof(this.CurrentWsAutoCtrl));
            }
        }

        /// <summary>
        /// Getter and Setter of IncSupplyTime
        /// </summary>
        public int IncSupplyTime
        {
            // Auto-supply duration for SupplyCh1; SampleSupplyTime holds the one for SupplyCh2.
            get { return this.incSupplyTime; }
            set { this.incSupplyTime = value; RaisePropertyChanged(nameof(this.IncSupplyTime)); }
        }

        /// <summary>
        /// Getter and Setter of SampleSupplyTime
        /// </summary>
        public int SampleSupplyTime
        {
            get { return this.sampleSupplyTime; }
            set { this.sampleSupplyTime = value; RaisePropertyChanged(nameof(this.SampleSupplyTime)); }
        }

        /// <summary>
        /// Getter and Setter of SupplyInterval
        /// </summary>
        public int SupplyInterval
        {
            // Starts at 1 before any read. GetWsParameters replaces it with the device's
            // auto-supply interval, and SetWsParameters sends it back.
            get { return this.supplyInterval; }
            set { this.supplyInterval = value; RaisePropertyChanged(nameof(this.SupplyInterval)); }
        }

        /// <summary>
        /// Getter and Setter of AirBubbleText1
        /// </summary>
        public string AirBubbleText1
        {
            // Set by CheckLeak to "Exist" or "Not Found" from the first incubator air-bubble
            // sensor.
            get { return this.airBubbleText1; }
            set { this.airBubbleText1 = value; RaisePropertyChanged(nameof(this.AirBubbleText1)); }
        }

        /// <summary>
        /// Getter and Setter of AirBubbleText2
        /// </summary>
        public string AirBubbleText2
        {
            get { return this.airBubbleText2; }
            set { this.airBubbleText2 = value; RaisePropertyChanged(nameof(this.AirBubbleText2)); }
        }

        /// <summary>
        /// Getter and Setter of LeakText
        /// </summary>
        public string LeakText
        {
            // Set by CheckLeak to "Leak" or "Not Found" from the incubator leak sensor.
            get { return this.leakText; }
            set { this.leakText = value; RaisePropertyChanged(nameof(this.LeakText)); }
        }

        /// <summary>
        /// Command of PumpPowerCommand
        /// </summary>
        public RelayCommand PumpPowerCommand
        {
            get
            {
                // The pump switch requires a successful water-supplier read.
                return this.pumpPowerCommand ?? (
                            this.pumpPowerCommand = new RelayCommand(
                this.SwitchWsPower,
                () => IsRedWsParams));
            }
        }

        /// <summary>
        /// Command of WsAutoCtrlCommand
        /// </summary>
        public RelayCommand WsAutoCtrlCommand
        {
            get
            {
                return this.wsAutoCtrlCommand ?? (
                            this.wsAutoCtrlCommand = new RelayCommand(
                this.SwitchWsAutoCtrl,
                () => IsRedWsParams));
            }
        }

        /// <summary>
        /// Command of GetWsParamCommand
        /// </summary>
        public RelayCommand GetWsParamCommand
        {
            get
            {
                // Always enabled; a successful read enables the other water-supplier commands.
                return this.getWsParamCommand ?? (
                            this.getWsParamCommand = new RelayCommand(
                this.GetWsParameters,
                () => true));
            }
        }

        /// <summary>
        /// Command of SetWsParamCommand
        /// </summary>
        public RelayCommand SetWsParamCommand
        {
            get
            {
                return this.setWsParamCommand ?? (
                            this.setWsParamCommand = new RelayCommand(
                this.SetWsParameters,
                () => IsRedWsParams));
            }
        }

        /// <summary>
        /// Command of CheckLeakCommand
        /// </summary>
        public RelayCommand CheckLeakCommand
        {
            get
            {
                // Always enabled; only reads digital sensors and changes nothing on the device.
                return this.checkLeakCommand ?? (
                            this.checkLeakCommand = new RelayCommand(
                this.CheckLeak,
                () => true));
            }
        }

        /// <summary>
        /// Command of IncDrainageCommand
        /// </summary>
        public RelayCommand IncDrainageCommand
        {
            get
            {
                // Drains through SupplyCh1. It is enabled only after a read and while auto control
                // is off, because DrainWater turns the pump on directly.
                return this.incDrainageCommand ?? (
                            this.incDrainageCommand = new RelayCommand(
                                () => this.DrainWater(WaterSupplyCh.SupplyCh1),
                                 () => this.IsRedWsParams && !this.CurrentWsAutoCtrl));
            }
        }

        /// <summary>
        /// Command of SampleDrainageCommand
        /// </summary>
        public RelayCommand SampleDrainageCommand
        {
            get
            {
                // Same as IncDrainageCommand, but for SupplyCh2.
                return this.sampleDrainageCommand ?? (
                            this.sampleDrainageCommand = new RelayCommand(
                                () => this.DrainWater(WaterSupplyCh.SupplyCh2),
                                 () => this.IsRedWsParams && !this.CurrentWsAutoCtrl));
            }
        }
        #endregion

        #region Binding Property For TestControl Tab
        /// <summary>
        /// Getter and Setter of IsAbortable
        /// </summary>
        /// <value>IsAbortable</value>
        public bool IsAbortable
        {
            // True while a measurement run is active. It enables AbortCommand and disables
            // StartCommand, so this command cannot start a second run on top of a running one.
            get { return this.isAbortable; }
            set { this.isAbortable = value; RaisePropertyChanged(nameof(this.IsAbortable)); }
        }

        /// <summary>
        /// Getter and Setter of DurationMinutes
        /// </summary>
        /// <value>DurationMinutes</value>
        public int DurationMinutes
        {
            // Inclusive upper bound of the sample minute. With the defaults of 30 and 5, samples
            // are taken at minutes 0, 5, 10, 15, 20, 25 and 30.
            get { return this.durationMinutes; }
            set { this.durationMinutes = value; RaisePropertyChanged(nameof(this.DurationMinutes)); }
        }

        /// <summary>
        /// Getter and Setter of IntervalMinutes
        /// </summary>
        /// <value>IntervalMinutes</value>
        public int IntervalMinutes
        {
            // Both the step of the minute counter and the wait between samples, in minutes.
            // StartMeasurement stops after one sample when this is 0 or negative.
            get { return this.intervalMinutes; }
            set { this.intervalMinutes = value; RaisePropertyChanged(nameof(this.IntervalMinutes)); }
        }

        /// <summary>
        /// Command of StartCommand
        /// </summary>
        public RelayCommand StartCommand
        {
            get
            {
                return this.startCommand ?? (
                            this.startCommand = new RelayCommand(
                async () =>
                {
                    // A new token source is created for each run before it starts, because
                    // StartMeasurement disposes the one it used when it finishes.
                    this.tokenSource = new CancellationTokenSource();
                    // Awaited inside the command's async lambda, so the UI thread is free between
                    // samples while the delays run.
                    await this.StartMeasurement();
                },
                () => !this.IsAbortable));
            }
        }

        /// <summary>
        /// Command of AbortCommand
        /// </summary>
        public RelayCommand AbortCommand
        {
            get
            {
                return this.abortCommand ?? (
                            this.abortCommand = new RelayCommand(
                () =>
                {
                    // Cancel makes a pending Task.Delay in StartMeasurement throw
                    // TaskCanceledException, which ends its loop. A device read already in
                    // progress is not interrupted, because only the delay receives the token.
                    this.tokenSource?.Cancel();
                    // Cleared at once so the Start and Abort buttons switch immediately.
                    // StartMeasurement also clears it when its loop exits.
                    this.IsAbortable = false;
                },
                () => this.IsAbortable));
            }
        }
        #endregion
        #region Private Method

        #region Command Method

        /// <summary>
        /// Incubator Cover 제어
        /// </summary>
        private void OpenCloseIncubator()
        {
            try
            {
                // A single call to the utility device; a failure is only reported, never retried.
                DeviceManagerSS2k.Utility.OpenDoor(CoverDoorCh.Incubator);
            }
            catch (Exception e)
            {
                // Shows the inner exception's message when there is one, otherwise the exception's
                // own. Every device handler below reports errors the same way.
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Sample Cover 제어
        /// </summary>
        private void OpenCloseSampleRack()
        {
            try
            {
                // Same as the incubator door, using the SampleRack channel.
                DeviceManagerSS2k.Utility.OpenDoor(CoverDoorCh.SampleRack);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// RefreshComList
        /// </summary>
        private void RefreshComList()
        {
            // The checker board gives the COM port names of the incubator and sample-rack jigs
            // currently connected.
            ICheckerBoard checker = DeviceManagerSS2k.CheckerBoard;

            // The current selections are captured before the list is rebuilt and then passed to
            // ResetCOM as fallbacks.
            string prevInc = SelectedIncCom;
            string prevSample = SelectedSampleCom;
            // The list is cleared in place, not replaced, so the view stays bound to the same
            // ObservableCollection instance; the property's setter is private anyway.
            this.ComList?.Clear();
            // The two checker-board ports come first, incubator then sample rack, so
            // ComList.First() in ResetCOM is the incubator checker-board port.
            this.ComList.Add(checker.GetComPortName(CheckerBoardType.Incubator));
            this.ComList.Add(checker.GetComPortName(CheckerBoardType.SampleRack));
            var list = new List<string>();
            var searcher = new ManagementClass("Win32_PnPEntity");
            foreach (var mbObject in searcher.GetInstances())
            {
                var name = (string)((ManagementObject)mbObject).GetPropertyValue("Name");
                if (name != null)
                {
                    list.Add(name);
                }
            }
            // COM番号列挙
            foreach (string portName in SerialPort.GetPortNames())
            {
                // This SerialPort object only carries the name for comparison and is never opened.
                var port = new SerialPort { PortName = portName };
                // A port is skipped only when both selections are non-null and both equal its
                // name; in every other case it is added. A name already added from the checker
                // board can therefore appear a second time.
                if (this.SelectedIncCom == null ||
                   this.SelectedSampleCom == null ||
                   this.SelectedIncCom != port.PortName ||
                   this.SelectedSampleCom != port.PortName)
                {
                    this.ComList.Add(portName);
                }
            }
            // "Dummy" is added last unless it is already present, so the emulated jig can always
            // be selected.
            if (!this.ComList.Contains(DummyPortName))
            {
                this.ComList.Add(DummyPortName);
            }

            // ResetCOM takes the backing fields by ref, bypassing the setters, so both
            // notifications are raised explicitly afterwards. Example: a saved "COM9" that is no
            // longer listed is replaced by the first entry, the incubator checker-board port.
            this.ResetCOM(ref selectedIncCom, prevInc);
            this.ResetCOM(ref selectedSampleCom, prevSample);
            RaisePropertyChanged(nameof(SelectedIncCom));
            RaisePropertyChanged(nameof(SelectedSampleCom));
        }

        /// <summary>
        /// ResetCOM
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="prevComport">prevComport</param>
        private void ResetCOM(ref string port, string prevComport)
        {
            // A null selection is restored to the previous value. A selection missing from the
            // list is replaced by the first list entry, or by null when the list is empty.
            if (port == null)
            {
                port = prevComport;
            }
            else if (!this.ComList.Contains(port))
            {
                if (this.ComList.Count > 0)
                {
                    port = this.ComList.First();
                }
                else
                {
                    port = null;
                }
            }
        }

        /// <summary>
        /// GetHeaterParameter
        /// </summary>
        private void GetHeaterParameter()
        {
            try
            {
                // Every heater value below is fetched for SelectedSSRHeater with its own
                // controller call.
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;

                // Values are assigned one by one. If a call throws, the values already assigned
                // keep their new contents, later ones keep their old contents, and the read flag
                // is not set.
                this.CurrentTargetTemp = tempController.GetTargetTemp(this.SelectedSSRHeater);

                this.CurrentMaxTargetTemp = tempController.GetMaxTargetTemp(this.SelectedSSRHeater);

                this.CurrentPValue = tempController.GetParameterP(this.SelectedSSRHeater);

                this.CurrentIValue = tempController.GetParameterI(this.SelectedSSRHeater);

                this.CurrentDValue = tempController.GetParameterD(this.SelectedSSRHeater);

                // The SSR bit is stored as an int for the view; SwitchHeaterBit compares it with
                // 1.
                this.CurrentBit = (int)tempController.GetSSRBit(this.SelectedSSRHeater);

                // Only OnOff.ON maps to true, so any other value reads as off.
                this.CurrentAutoCtrl = tempController.GetAutoControl(this.SelectedSSRHeater) == OnOff.ON;

                this.CurrentManualCtrl = tempController.GetManualControl(this.SelectedSSRHeater) == OnOff.ON;

                this.CurrentCoefA = tempController.GetCoefA(this.SelectedSSRHeater);

                this.CurrentCoefB = tempController.GetCoefB(this.SelectedSSRHeater);

                this.CurrentActualTargetTemp = tempController.GetActualTargetTemp(this.SelectedSSRHeater);

                this.CurrentCtrlRate = tempController.GetControlRate(this.SelectedSSRHeater);

                // Reached only after all twelve reads succeed, which enables the heater set and
                // toggle commands.
                this.IsRedSSRHeaterParams = true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SetHeaterParameter
        /// </summary>
        private void SetHeaterParameter()
        {
            try
            {
                // Writes go to SelectedSSRHeater in a fixed order: target, maximum target, P, I,
                // D, coefficient A, coefficient B.
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;

                // If a write throws partway, the earlier writes stay applied on the device and the
                // later ones are not sent. No read-back follows, so the form shows the entered
                // values, not the device's.
                tempController.SetTargetTemp(this.SelectedSSRHeater, this.CurrentTargetTemp);

                tempController.SetMaxTargetTemp(this.SelectedSSRHeater, this.CurrentMaxTargetTemp);

                tempController.SetParameterP(this.SelectedSSRHeater, this.CurrentPValue);

                tempController.SetParameterI(this.SelectedSSRHeater, this.CurrentIValue);

                tempController.SetParameterD(this.SelectedSSRHeater, this.CurrentDValue);

                tempController.SetCoefA(this.SelectedSSRHeater, this.CurrentCoefA);

                tempController.SetCoefB(this.SelectedSSRHeater, this.CurrentCoefB);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Inverts the selected heater's SSR bit from the value last shown, not from a fresh device
        /// read. CurrentBit 1 sends OFF and any other value sends ON, then the bit is read back so
        /// the view matches the device.
        /// </summary>
        private void SwitchHeaterBit()
        {
            try
            {
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;
                if (this.CurrentBit == 1)
                {
                    tempController.SetSSRBit(this.SelectedSSRHeater, OnOff.OFF);
                }
                else
                {
                    tempController.SetSSRBit(this.SelectedSSRHeater, OnOff.ON);
                }
                this.CurrentBit = (int)tempController.GetSSRBit(this.SelectedSSRHeater);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Sends the state held in CurrentAutoCtrl, OFF when false and ON when true, rather than
        /// inverting it. Both auto and manual states are then reread for the selected heater.
        /// </summary>
        private void SwitchHeaterAutoCtrl()
        {
            try
            {
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;

                if (!this.CurrentAutoCtrl)
                {
                    tempController.SetAutoControl(this.SelectedSSRHeater, OnOff.OFF);
                }
                else
                {
                    tempController.SetAutoControl(this.SelectedSSRHeater, OnOff.ON);
                }
                // Manual control is reread along with auto control, so the view shows whatever the
                // device reports for each after the write.
                this.CurrentAutoCtrl = tempController.GetAutoControl(this.SelectedSSRHeater) == OnOff.ON;
                this.CurrentManualCtrl = tempController.GetManualControl(this.SelectedSSRHeater) == OnOff.ON;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Mirror of SwitchHeaterAutoCtrl for manual control. It sends the state held in
        /// CurrentManualCtrl and then rereads both flags.
        /// </summary>
        private void SwitchHeaterManualCtrl()
        {
            try
            {
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;

                if (!this.CurrentManualCtrl)
                {
                    tempController.SetManualControl(this.SelectedSSRHeater, OnOff.OFF);
                }
                else
                {
                    tempController.SetManualControl(this.SelectedSSRHeater, OnOff.ON);
                }
                this.CurrentAutoCtrl = tempController.GetAutoControl(this.SelectedSSRHeater) == OnOff.ON;
                this.CurrentManualCtrl = tempController.GetManualControl(this.SelectedSSRHeater) == OnOff.ON;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// GetSensorParameter
        /// </summary>
        private void GetSensorParameter()
        {
            try
            {
                // One controller call returns the temperature and, through the ref argument, its
                // status. A separate call returns the alarm temperature.
                ITemperatureControl Temp = DeviceManagerSS2k.TempController;
                // OK is the starting value; CurrentStatus shows whatever the ref argument holds
                // after GetCurrentTemp returns.
                var status = ThermoSensorStatus.OK;

                this.CurrentTemp = Temp.GetCurrentTemp(this.SelectedSensor, ref status);
                this.CurrentStatus = status;
                this.CurrentAlarmTemp = Temp.GetAlarmTemp(this.SelectedSensor);

                // Reached only when all three reads succeed, which enables SetSensorParamCommand.
                this.IsRedSensorParams = true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SetSensorParameter
        /// </summary>
        private void SetSensorParameter()
        {
            try
            {
                // Only the alarm temperature is writable. The measured temperature and status are
                // never sent.
                DeviceManagerSS2k.TempController.SetAlarmTemp(this.SelectedSensor, this.CurrentAlarmTemp);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// GetCommonParameter
        /// </summary>
        private void GetCommonParameter()
        {
            try
            {
                // Reads offset, outer channel, internal resistance, revisions and version for
                // SelectedThermoBoardID.
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;
                this.CurrentOffsetTemp = tempController.GetTempOffset(this.SelectedThermoBoardID);

                // The enum value read from the board is stored as an int for the view.
                this.CurrentOuterTempCh = (int)tempController.GetOuterTempCh(this.SelectedThermoBoardID);

                this.IntResistance = tempController.GetInternalStdResistance(this.SelectedThermoBoardID);

                // GetBoardRev returns a pair: the first item is shown as SlaveRev and the second
                // as BoardRev.
                var revision = tempController.GetBoardRev(this.SelectedThermoBoardID);
                this.SlaveRev = revision.Item1;
                this.BoardRev = revision.Item2;
                this.FirmVer = tempController.GetVersion(this.selectedThermoBoardID);

                // The entry field is cleared after each read. SetCommonParameter sends this field
                // as the external reference resistance that calibrates the internal standard
                // resistance (none while it is 0), and then shows the value read back from the
                // board.
                this.ExtResistance = default(float);

                // Set only after every read above succeeds, which enables SetCommonParamCommand.
                this.IsRedCommonParams = true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SetCommonParameter
        /// </summary>
        private void SetCommonParameter()
        {
            try
            {
                // Writes go to SelectedThermoBoardID: offset first, then outer channel, then the
                // optional resistance.
                ITemperatureControl tempController = DeviceManagerSS2k.TempController;

                tempController.SetTempOffset(this.SelectedThermoBoardID, this.CurrentOffsetTemp);

                // The int held for the view is cast back to OuterTempCh for the device call.
                tempController.SetOuterTempCh(this.SelectedThermoBoardID, (OuterTempCh)this.CurrentOuterTempCh);

                // Exact float comparison with 0; any nonzero entry, including a negative one, is
                // sent.
                if (this.ExtResistance != 0)
                {
                    tempController.SetInternalStdResistance(this.SelectedThermoBoardID, this.ExtResistance);
                }

                // Read back even when nothing was written, so IntResistance reflects the board
                // after every set.
                this.IntResistance = tempController.GetInternalStdResistance(this.SelectedThermoBoardID);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// GetPeltierParameter
        /// </summary>
        private void GetPeltierParameter()
        {
            try
            {
                // The controller values come first; the intercepts are then parsed from the saved
                // calibration expression.
                IPeltierControl pc = DeviceManagerSS2k.PeltierController;

                // Only OnOff.ON reads as auto control on.
                this.CurrentPeltierAutoCtrl = pc.GetAutoControl() == OnOff.ON;

                this.CurrentPeltierTargetTemp = pc.GetTargetTemp();

                this.CurrentPeltierStatus = pc.GetStatus();

                this.CurrentPeltierConduction = pc.GetConduction();

                // The flag is set before the calibration expression is read. If
                // EnvironmentCalibration access throws next, the Peltier commands are still
                // enabled and the intercepts keep their old values.
                this.IsRedPeltierParams = true;

                // The intercepts come from the expression stored in the shared
                // EnvironmentCalibration, not from the controller. The first access may load or
                // create the calibration file.
                Tuple<float, float> intercepts = this.GetPeltierControlExpressionIntercepts(EnvironmentCalibration.PeltierControllerCalibration.ControlExpression);
                this.PeltierControlInterceptHigh = intercepts.Item1;
                this.PeltierControlInterceptLow = intercepts.Item2;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SetPeltierParameter
        /// </summary>
        private void SetPeltierParameter()
        {
            try
            {
                // The controller target is written first. The intercept update below only changes
                // properties and is not persisted until SavePeltierParamCommand runs.
                DeviceManagerSS2k.PeltierController.SetTargetTemp(this.CurrentPeltierTargetTemp);

                // A target above PeltierTemperatureThreashold (15) updates only the high
                // intercept, as target minus PeltierTemperatureHigh (37). Otherwise only the low
                // intercept changes, as target minus PeltierTemperatureLow (4). Examples: 30 gives
                // high -7, 10 gives low 6, and exactly 15 gives low 11.
                if (CurrentPeltierTargetTemp > this.PeltierTemperatureThreashold)
                {
                    this.PeltierControlInterceptHigh = this.CurrentPeltierTargetTemp - this.PeltierTemperatureHigh;
                }
                else
                {
                    this.PeltierControlInterceptLow = this.CurrentPeltierTargetTemp - this.PeltierTemperatureLow;
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SavePaltierCalibrationParameter
        /// </summary>
        private void SavePaltierCalibrationParameter()
        {
            // Replaces the stored expression with one built from the current intercepts, then
            // writes the whole calibration file. Exceptions from Save are not caught in this
            // method.
            EnvironmentCalibration.PeltierControllerCalibration.ControlExpression = this.GeneratePeltierControlExpression();
            EnvironmentCalibration.Save();
        }

        /// <summary>
        /// GeneratePeltierControlExpression
        /// </summary>
        /// <returns>String Expression</returns>
        private string GeneratePeltierControlExpression()
        {
            // Each intercept keeps one decimal place; for example, -7 becomes "-7.0". Any further
            // decimals are rounded away before saving.
            string high = this.PeltierControlInterceptHigh.ToString("0.0");
            string low = this.PeltierControlInterceptLow.ToString("0.0");
            // With high -7 and low 6 this produces: (control, sensor) => control + ((control > 15)
            // ? -7.0 : 6.0). GetPeltierControlExpressionIntercepts expects the two intercepts to
            // be the last two numbers in this text, high first.
            return $"(control, sensor) => control + ((control > {this.PeltierTemperatureThreashold}) ? {high} : {low})";
        }

        /// <summary>
        /// GetPeltierControlExpressionIntercepts
        /// </summary>
        /// <param name="expression">expression</param>
        /// <returns>Tuple</returns>
        private Tuple<float, float> GetPeltierControlExpressionIntercepts(string expression)
        {
            // Matches an optional sign, an optional single whitespace and a decimal number.
            // Against the example expression, the matches are " 15", "-7.0" and " 6.0".
            var regex = new System.Text.RegularExpressions.Regex(@"[\+-]?\s?\d+(\.\d+)?");
            var matches = regex.Matches(expression);

            // With fewer than two numbers there are no usable intercepts, and the method falls
            // through to (0, 0). A parse failure below gives the same result.
            if (matches.Count >= 2)
            {
                // The last two matches are used, so earlier numbers such as the threshold are
                // ignored. Item1 is the high intercept and Item2 the low one, matching the order
                // GeneratePeltierControlExpression writes. A leading space captured by the regex
                // is accepted by float.TryParse's default number style.
                string strIntercept1Value = matches[matches.Count - 2].Value;
                string strIntercept2Value = matches[matches.Count - 1].Value;
                if (float.TryParse(strIntercept1Value, out float intercept1) && float.TryParse(strIntercept2Value, out float intercept2))
                {
                    return Tuple.Create(intercept1, intercept2);
                }
            }

            return Tuple.Create(0f, 0f);
        }

        /// <summary>
        /// Sends the state held in CurrentPeltierAutoCtrl, OFF when false and ON when true, then
        /// reads the controller's auto-control state back into the property.
        /// </summary>
        private void SwitchPeltierAutoCtrl()
        {
            try
            {
                IPeltierControl pc = DeviceManagerSS2k.PeltierController;

                if (!this.CurrentPeltierAutoCtrl)
                {
                    pc.SetAutoControl(OnOff.OFF);
                }
                else
                {
                    pc.SetAutoControl(OnOff.ON);
                }

                this.CurrentPeltierAutoCtrl = pc.GetAutoControl() == OnOff.ON;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// GetAirFlow
        /// </summary>
        private void GetAirFlow()
        {
            try
            {
                // The airflow analog sensor status is shown through its ToString, so the text
                // depends on the type the utility returns.
                this.AirFlowText = DeviceManagerSS2k.Utility.GetAnalogSensorStatus(AnalogSensorID.Airflow).ToString();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SetAirFlow
        /// </summary>
        /// <param name="onOff">onOff</param>
        private void SetAirFlow(bool onOff)
        {
            // Both sample-rack fans are switched together: true turns both on, false turns both
            // off. Unlike the other handlers, this method has no try/catch.
            if (onOff)
            {
                DeviceManagerSS2k.CoolingFan.TurnOn(CoolingFanCh.SampleRackFan1);
                DeviceManagerSS2k.CoolingFan.TurnOn(CoolingFanCh.SampleRackFan2);
            }
            else
            {
                DeviceManagerSS2k.CoolingFan.TurnOff(CoolingFanCh.SampleRackFan1);
                DeviceManagerSS2k.CoolingFan.TurnOff(CoolingFanCh.SampleRackFan2);
            }
        }

        /// <summary>
        /// ReConnectIncJigCom
        /// </summary>
        private void ReConnectIncJigCom()
        {
            // The current incubator-side device is fetched first, so that its port name can
            // restore the selection if the reconnect fails.
            var remote = DeviceManagerSS2k.CheckerBoard.GetIncSideSerialDevice() as RemoteDeviceSerial;

            // "Dummy" always reconnects to the emulated jig, even if it is already connected, and
            // this call is outside the try block.
            if (this.SelectedIncCom == DummyPortName)
            {
                DeviceManagerSS2k.CheckerBoard.ReConnectSerialDevice(CheckerBoardType.Incubator, TestSiteEmulatedSerialPort.SS2K_JigName);
            }
            else
            {
                // A real port reconnects only when it differs from the port in use, so choosing
                // the same port again does nothing.
                if (remote.PortName != this.SelectedIncCom)
                {
                    try
                    {
                        DeviceManagerSS2k.CheckerBoard.ReConnectSerialDevice(CheckerBoardType.Incubator, this.SelectedIncCom);
                    }
                    catch (Exception e)
                    {
                        string message = e.InnerException != null ? e.InnerException.Message : e.Message;
                        System.Windows.MessageBox.Show("Connection failed :" + this.SelectedIncCom + Environment.NewLine + "So restore COM setting. See below for details. " + Environment.NewLine + message, "Connection failed.");
                        // On failure, the selection goes back to the port still in use, and the
                        // emulated jig's name is mapped back to "Dummy". The setter raises a
                        // notification, so the drop-down shows the restored value.
                        this.SelectedIncCom = remote.PortName == TestSiteEmulatedSerialPort.SS2K_JigName ? DummyPortName : remote.PortName;
                    }
                }
            }
        }

        /// <summary>
        /// ReConnectSampleJigCom
        /// </summary>
        private void ReConnectSampleJigCom()
        {
            // Same flow as ReConnectIncJigCom, for the sample-rack device and SelectedSampleCom.
            var remote = DeviceManagerSS2k.CheckerBoard.GetSampleSideSerialDevice() as RemoteDeviceSerial;

            if (this.SelectedSampleCom == DummyPortName)
            {
                DeviceManagerSS2k.CheckerBoard.ReConnectSerialDevice(CheckerBoardType.SampleRack, TestSiteEmulatedSerialPort.SS2K_JigName);
            }
            else
            {
                if (remote.PortName != this.SelectedSampleCom)
                {
                    try
                    {
                        DeviceManagerSS2k.CheckerBoard.ReConnectSerialDevice(CheckerBoardType.SampleRack, this.SelectedSampleCom);
                    }
                    catch (Exception e)
                    {
                        string message = e.InnerException != null ? e.InnerException.Message : e.Message;
                        System.Windows.MessageBox.Show("Connection failed :" + this.SelectedSampleCom + Environment.NewLine + "So restore COM setting. See below for details. " + Environment.NewLine + message, "Connection failed.");
                        this.SelectedSampleCom = remote.PortName == TestSiteEmulatedSerialPort.SS2K_JigName ? DummyPortName : remote.PortName;
                    }
                }
            }
        }

        /// <summary>
        /// Get Gas Mixer Parameter
        /// </summary>
        private void GetGmParameter()
        {
            try
            {
                // Reads pump, concentration, three channel flows, slope, intercept and version
                // from the gas mixer, then the route states from the flow controller and solenoid
                // valve.
                IGasMixer gm = DeviceManagerSS2k.GasMixer;

                // Only OnOff.ON reads as pump on.
                this.CurrentGmPower = gm.GetCO2Pump() == OnOff.ON;
                this.CurrentCO2Conc = gm.GetCO2Conc();
                this.CurrentGmFlowCh1 = gm.GetFlow(GasMixerFlowCh.Ch1);
                this.CurrentGmFlowCh2 = gm.GetFlow(GasMixerFlowCh.Ch2);
                this.CurrentGmFlowCh3 = gm.GetFlow(GasMixerFlowCh.Ch3);
                // CO2 flow is derived, not read: channel 3 plus channel 2 minus channel 1,
                // truncated toward zero by the int cast. Example: ch1 10.0, ch2 50.5 and ch3 100.0
                // give 140.
                this.CurrentCO2Flow = (int)(this.CurrentGmFlowCh3 + this.CurrentGmFlowCh2 - this.CurrentGmFlowCh1);
                this.CurrentGmSlope = gm.GetSlope();
                this.CurrentGmInt = gm.GetIntercept();
                this.GmVersion = gm.GetVersion();

                // The route check boxes are inferred from hardware state. Flow above zero on
                // flow-controller channel 1 means the incubator route, and Valve1 OFF means the
                // collection route; SetGmParameter writes the same two states.
                this.IsCheckedGmRouteIncubator = this.DeviceManagerSS2k.FlowController.GetFlow(GasMixerFlowCh.Ch1) > 0;
                this.IsCheckedGmRouteCollection = this.DeviceManagerSS2k.SolenoidValve.GetPosition(SolenoidValveCh.Valve1) == OnOff.OFF;

                this.IsRedGmParams = true;
            }
            catch (Exception e)
            {
                // Cleared on failure so the gas mixer set and toggle commands stay disabled until
                // a read succeeds.
                this.IsRedGmParams = false;
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Set Gas Mixer Parameter
        /// </summary>
        private void SetGmParameter()
        {
            try
            {
                // Writes slope and intercept first, then the optional concentration and flow, then
                // the route flow and valve.
                IGasMixer gm = DeviceManagerSS2k.GasMixer;

                // set slope / int
                gm.SetSlope(this.CurrentGmSlope);
                gm.SetIntercept(this.CurrentGmInt);

                // The backing field is tested directly, so concentration and flow are sent only
                // while the pump is on according to the last read or toggle.
                if (this.currentGmPower)
                {
                    gm.SetCO2Conc(this.CurrentCO2Conc, this.CurrentCO2Flow);
                }

                // Fow flow as settings
                int ch1Flow = IsCheckedGmRouteIncubator ?
                    IsCheckedGmRouteCollection ?
                    this.CurrentCO2Flow / 2 : this.CurrentCO2Flow : 0;
                // Channel 1 gets the full CO2 flow for the incubator route alone, half of it by
                // integer division when collection is also checked, and 0 without the incubator
                // route. Example: 141 with both routes checked gives 70.
                DeviceManagerSS2k.FlowController.SetFlow(GasMixerFlowCh.Ch1, ch1Flow);

                // solenoid valve setting
                var pos = IsCheckedGmRouteCollection ? OnOff.OFF : OnOff.ON;
                // Valve1 is OFF for the collection route and ON otherwise, the same mapping
                // GetGmParameter reads back.
                DeviceManagerSS2k.SolenoidValve.SetPosition(SolenoidValveCh.Valve1, pos);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Switch Power of the Gas Mixer
        /// </summary>
        private void SwitchGmPower()
        {
            try
            {
                // Sends the pump state held in CurrentGmPower, OFF when false and ON when true,
                // then reads the pump state back.
                IGasMixer gm = DeviceManagerSS2k.GasMixer;

                if (!this.CurrentGmPower)
                {
                    gm.SetCO2Pump(OnOff.OFF);
                }
                else
                {
                    gm.SetCO2Pump(OnOff.ON);
                }

                this.CurrentGmPower = gm.GetCO2Pump() == OnOff.ON;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// SaveMemory
        /// </summary>
        private void SaveMemory()
        {
            try
            {
                // The prompt shows the board enum's integer value, and nothing is saved unless the
                // user presses OK.
                if (System.Windows.MessageBox.Show("Would you like to save to thermo-board #" + ((int)this.SelectedThermoBoardID).ToString() + " ?", "Confirmation.", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.OK)
                {
                    // A single save call for the selected board; any failure is reported by the
                    // catch below.
                    DeviceManagerSS2k.TempController.SaveMemory(this.SelectedThermoBoardID);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Get the Waterring Parameters.
        /// </summary>
        private void GetWsParameters()
        {
            try
            {
                // Reads pump, auto control, both supply durations and the interval from the water
                // supplier.
                IWaterSupplier wsObj = DeviceManagerSS2k.WaterSupplier;

                // ToBool turns the returned OnOff into the bound flag.
                this.CurrentWsPower = wsObj.GetWaterPump().ToBool();
                this.CurrentWsAutoCtrl = wsObj.GetAutoControl().ToBool();
                // The SupplyCh1 duration goes to IncSupplyTime and the SupplyCh2 duration to
                // SampleSupplyTime; SetWsParameters writes them back to the same channels.
                this.IncSupplyTime = wsObj.GetDurationOfAutoSupply(WaterSupplyCh.SupplyCh1);
                this.SampleSupplyTime = wsObj.GetDurationOfAutoSupply(WaterSupplyCh.SupplyCh2);
                this.SupplyInterval = wsObj.GetAutoSupplyInterval();
                this.IsRedWsParams = true;
            }
            catch (Exception e)
            {
                // Cleared on failure, which disables the pump, auto-control, set and drainage
                // commands until a read succeeds.
                this.IsRedWsParams = false;
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Set the Waterring Parameters.
        /// </summary>
        private void SetWsParameters()
        {
            try
            {
                // Only the two durations and the interval are written; pump and auto control have
                // their own commands.
                IWaterSupplier wsObj = DeviceManagerSS2k.WaterSupplier;

                wsObj.SetDurationOfAutoSupply(WaterSupplyCh.SupplyCh1, this.IncSupplyTime);
                wsObj.SetDurationOfAutoSupply(WaterSupplyCh.SupplyCh2, this.SampleSupplyTime);
                wsObj.SetAutoSupplyInterval(this.SupplyInterval);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Switch Waterring Power
        /// </summary>
        private void SwitchWsPower()
        {
            try
            {
                // Sends the state held in CurrentWsPower, then rereads both power and auto
                // control, so the drainage commands' gate matches the device.
                IWaterSupplier wsObj = DeviceManagerSS2k.WaterSupplier;

                if (!this.CurrentWsPower)
                {
                    wsObj.SetWaterPump(OnOff.OFF);
                }
                else
                {
                    wsObj.SetWaterPump(OnOff.ON);
                }

                this.CurrentWsPower = wsObj.GetWaterPump().ToBool();
                this.CurrentWsAutoCtrl = wsObj.GetAutoControl().ToBool();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Switch Waterring Auto Control
        /// </summary>
        private void SwitchWsAutoCtrl()
        {
            try
            {
                // Sends the state held in CurrentWsAutoCtrl, then rereads both power and auto
                // control.
                IWaterSupplier wsObj = DeviceManagerSS2k.WaterSupplier;

                if (!this.CurrentWsAutoCtrl)
                {
                    wsObj.SetAutoControl(OnOff.OFF);
                }
                else
                {
                    wsObj.SetAutoControl(OnOff.ON);
                }
                this.CurrentWsPower = wsObj.GetWaterPump().ToBool();
                this.CurrentWsAutoCtrl = wsObj.GetAutoControl().ToBool();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Drain Water
        /// </summary>
        /// <param name="ch"></param>
        private void DrainWater(WaterSupplyCh ch)
        {
            try
            {
                // Sets Valve5 for the chosen channel, turns auto control off, then turns the pump
                // on, reading each state back after its write.
                IWaterSupplier wsObj = DeviceManagerSS2k.WaterSupplier;

                // solenoid valve open
                var pos = ch == WaterSupplyCh.SupplyCh1 ? OnOff.OFF : OnOff.ON;
                // Valve5 is OFF for SupplyCh1, used by IncDrainageCommand, and ON for SupplyCh2,
                // used by SampleDrainageCommand.
                DeviceManagerSS2k.SolenoidValve.SetPosition(SolenoidValveCh.Valve5, pos);

                // Auto control is switched off before the pump is turned on. This method never
                // switches the pump off again.
                wsObj.SetAutoControl(OnOff.OFF);
                this.CurrentWsAutoCtrl = wsObj.GetAutoControl().ToBool();

                // pump on
                wsObj.SetWaterPump(OnOff.ON);
                this.CurrentWsPower = wsObj.GetWaterPump().ToBool();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// CheckLeak
        /// </summary>
        private void CheckLeak()
        {
            try
            {
                // Each digital sensor is read once per call. ON maps to "Exist" for the two
                // air-bubble sensors and to "Leak" for the leak sensor; anything else maps to "Not
                // Found".
                ISystemUtility utility = DeviceManagerSS2k.Utility;
                this.AirBubbleText1 = utility.GetDigitalSensorStatus(DigitalSensorID.IncubatorAirBubble1) == OnOff.ON ? "Exist" : "Not Found";
                this.AirBubbleText2 = utility.GetDigitalSensorStatus(DigitalSensorID.IncubatorAirBubble2) == OnOff.ON ? "Exist" : "Not Found";
                this.LeakText = utility.GetDigitalSensorStatus(DigitalSensorID.IncubatorLeakCheck) == OnOff.ON ? "Leak" : "Not Found";
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Runs a logging session. Each step samples all twelve sensors, plus humidity and CO2 for
        /// each side whose jig is not a dummy device, at minutes 0, Interval, 2×Interval and so on
        /// up to DurationMinutes. Example: 30 and 5 give seven samples with six waits; 32 and 5
        /// also give seven samples but wait once more after minute 30.
        /// </summary>
        private async Task StartMeasurement()
        {
            // Set first, so StartCommand is disabled and AbortCommand enabled for the whole run.
            this.IsAbortable = true;
            var tempController = DeviceManagerSS2k.TempController;
            var board = DeviceManagerSS2k.CheckerBoard;
            // The dummy-device flags are read once at the start of the run; changes during a run
            // take effect on the next run.
            var chkDummyDevice = JigParameters.GetCurrentInstance().IncDummyDevice;
            var sampleDummyDevice = JigParameters.GetCurrentInstance().SampleDummyDevice;

            // The series are cleared before the run, so a new run replaces the previous charts
            // instead of extending them.
            this.ResetAllSeries();

            try
            {
                // The counter i is the chart's minute value. It advances by IntervalMinutes each
                // step and stays within DurationMinutes.
                for (int i = 0; i <= this.DurationMinutes; i += this.IntervalMinutes)
                {
                    try
                    {
                        // A single status variable is shared by all twelve reads and never
                        // inspected; only the temperatures are charted.
                        var status = ThermoSensorStatus.OK;
                        // The point is added to the current list, and then the property is
                        // replaced by a copy, so every update gives the chart a new list
                        // reference. The notification itself comes later, from UpdateChart.
                        var series = this.TempCh1Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp1, ref status),
                            Minute = i
                        });
                        this.TempCh1Series = new List<TempChartValue>(series);

                        series = this.TempCh2Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp2, ref status),
                            Minute = i
                        });
                        this.TempCh2Series = new List<TempChartValue>(series);

                        series = this.TempCh3Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp3, ref status),
                            Minute = i
                        });
                        this.TempCh3Series = new List<TempChartValue>(series);

                        series = this.TempCh4Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp4, ref status),
                            Minute = i
                        });
                        this.TempCh4Series = new List<TempChartValue>(series);

                        series = this.TempCh5Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp5, ref status),
                            Minute = i
                        });
                        this.TempCh5Series = new List<TempChartValue>(series);

                        series = this.TempCh6Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp6, ref status),
                            Minute = i
                        });
                        this.TempCh6Series = new List<TempChartValue>(series);

                        series = this.TempCh7Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp7, ref status),
                            Minute = i
                        });
                        this.TempCh7Series = new List<TempChartValue>(series);

                        series = this.TempCh8Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp8, ref status),
                            Minute = i
                        });
                        this.TempCh8Series = new List<TempChartValue>(series);

                        series = this.TempCh9Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp9, ref status),
                            Minute = i
                        });
                        this.TempCh9Series = new List<TempChartValue>(series);

                        series = this.TempCh10Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp10, ref status),
                            Minute = i
                        });
                        this.TempCh10Series = new List<TempChartValue>(series);

                        series = this.TempCh11Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp11, ref status),
                            Minute = i
                        });
                        this.TempCh11Series = new List<TempChartValue>(series);

                        series = this.TempCh12Series;
                        series.Add(new TempChartValue
                        {
                            Temperature = tempController.GetCurrentTemp(ThermoSensorID.Temp12, ref status),
                            Minute = i
                        });
                        // Channel 12 completes the temperature set; humidity and CO2 below use the
                        // same add-then-copy step.
                        this.TempCh12Series = new List<TempChartValue>(series);

                        // Humidity, CO2
                        if(chkDummyDevice == false)
                        {
                            // Incubator humidity and CO2 are read from the incubator checker board
                            // only when IncDummyDevice is false; otherwise those two series stay
                            // empty for the run.
                            var humSeries = this.IncubatorHumSeries;
                            humSeries.Add(new TempChartValue
                            {
                                Humidity = board.GetRelativeHumidity(CheckerBoardType.Incubator),
                                Minute = i
                            });
                            this.IncubatorHumSeries = new List<TempChartValue>(humSeries);

                            var co2Series = this.IncubatorCO2Series;
                            co2Series.Add(new TempChartValue
                            {
                                Concentration = board.GetCO2(CheckerBoardType.Incubator),
                                Minute = i
                            });
                            this.IncubatorCO2Series = new List<TempChartValue>(co2Series);
                        }
                        if(sampleDummyDevice == false)
                        {
                            // Sample-rack humidity and CO2 are read only when SampleDummyDevice is
                            // false.
                            var humSeries = this.SampleHumSeries;
                            humSeries.Add(new TempChartValue
                            {
                                Humidity = board.GetRelativeHumidity(CheckerBoardType.SampleRack),
                                Minute = i
                            });
                            this.SampleHumSeries = new List<TempChartValue>(humSeries);

                            var co2Series = this.SampleCO2Series;
                            co2Series.Add(new TempChartValue
                            {
                                Concentration = board.GetCO2(CheckerBoardType.SampleRack),
                                Minute = i
                            });
                            this.SampleCO2Series = new List<TempChartValue>(co2Series);
                        }
                        // All sixteen series are notified together after every sample, including
                        // ones that did not change.
                        this.UpdateChart();
                        // No wait follows a sample taken at exactly DurationMinutes, so the run
                        // ends right after that final reading.
                        if (i != this.DurationMinutes)
                        {
                            // Waits IntervalMinutes × 60000 milliseconds, so 5 minutes is 300000
                            // ms. The token lets AbortCommand end the wait early.
                            await Task.Delay(this.IntervalMinutes * 60000, this.tokenSource.Token);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Cancellation reaches the loop only through Task.Delay, so an abort takes
                        // effect between samples, and the points already collected stay in the
                        // charts.
                        break;
                    }
                    catch (Exception e)
                    {
                        // Any other error, such as a failed device read, is shown, and the loop
                        // moves on to the next minute value. Because that step's delay was
                        // skipped, the next sample is taken straight away.
                        System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    // An interval of 0 takes one sample only, whether or not it failed.
                    if (this.IntervalMinutes <= 0)
                    {
                        break;
                    }
                }
            }
            finally
            {
                // The token source is disposed however the loop ends: normally, by abort or by
                // break. StartCommand creates a new one for each run.
                this.tokenSource?.Dispose();
            }

            // Cleared once the loop has exited, which re-enables StartCommand.
            this.IsAbortable = false;
        }

        /// <summary>
        /// Gives each of the sixteen series a new empty list without raising notifications; the
        /// next UpdateChart call publishes them.
        /// </summary>
        private void ResetAllSeries()
        {
            this.TempCh1Series = new List<TempChartValue>();
            this.TempCh2Series = new List<TempChartValue>();
            this.TempCh3Series = new List<TempChartValue>();
            this.TempCh4Series = new List<TempChartValue>();
            this.TempCh5Series = new List<TempChartValue>();
            this.TempCh6Series = new List<TempChartValue>();
            this.TempCh7Series = new List<TempChartValue>();
            this.TempCh8Series = new List<TempChartValue>();
            this.TempCh9Series = new List<TempChartValue>();
            this.TempCh10Series = new List<TempChartValue>();
            this.TempCh11Series = new List<TempChartValue>();
            this.TempCh12Series = new List<TempChartValue>();

            this.IncubatorHumSeries = new List<TempChartValue>();
            this.SampleHumSeries = new List<TempChartValue>();
            this.IncubatorCO2Series = new List<TempChartValue>();
            this.SampleCO2Series = new List<TempChartValue>();
        }

        /// <summary>
        /// The series properties are plain auto-properties, so this method is the only way the
        /// chart learns about new or reset data.
        /// </summary>
        private void UpdateChart()
        {
            this.RaisePropertyChanged(nameof(this.TempCh1Series));
            this.RaisePropertyChanged(nameof(this.TempCh2Series));
            this.RaisePropertyChanged(nameof(this.TempCh3Series));
            this.RaisePropertyChanged(nameof(this.TempCh4Series));
            this.RaisePropertyChanged(nameof(this.TempCh5Series));
            this.RaisePropertyChanged(nameof(this.TempCh6Series));
            this.RaisePropertyChanged(nameof(this.TempCh7Series));
            this.RaisePropertyChanged(nameof(this.TempCh8Series));
            this.RaisePropertyChanged(nameof(this.TempCh9Series));
            this.RaisePropertyChanged(nameof(this.TempCh10Series));
            this.RaisePropertyChanged(nameof(this.TempCh11Series));
            this.RaisePropertyChanged(nameof(this.TempCh12Series));

            this.RaisePropertyChanged(nameof(this.IncubatorHumSeries));
            this.RaisePropertyChanged(nameof(this.SampleHumSeries));
            this.RaisePropertyChanged(nameof(this.IncubatorCO2Series));
            this.RaisePropertyChanged(nameof(this.SampleCO2Series));
        }
        #endregion
        #endregion

        #region IComPortChangable Method

        /// <summary>
        /// Checking current rev board connection status.
        /// </summary>
        /// <returns></returns>
        public bool CheckConnection()
        {
            // Delegates to SS2kFirmViewModel's static check, passing both device managers.
            return SS2kFirmViewModel.CheckConnection(this.DeviceManager, this.DeviceManagerSS2k);
        }

        /// <summary>
        /// Close COM-Port.
        /// </summary>
        public void Close()
        {
            // Each manager's remote device is closed only if it is open, so a second Close does
            // nothing further.
            if (this.DeviceManager.RemoteDevice.IsOpened)
            {
                this.DeviceManager.RemoteDevice.Close();
            }
            if (this.DeviceManagerSS2k.RemoteDevice.IsOpened)
            {
                this.DeviceManagerSS2k.RemoteDevice.Close();
            }
        }
        /// <summary>
        /// Open COM-Port.
        /// </summary>
        public void Open()
        {
            // Each manager is checked on its own, and only a device that is not open is reopened,
            // with ReOpen.
            if (!this.DeviceManager.RemoteDevice.IsOpened)
            {
                this.DeviceManager.RemoteDevice.ReOpen();
            }
            if (!this.DeviceManagerSS2k.RemoteDevice.IsOpened)
            {
                this.DeviceManagerSS2k.RemoteDevice.ReOpen();
            }
        }
        #endregion
    }
}
