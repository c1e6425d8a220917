/*
 * Backs a WPF environment-inspection screen built on MVVM Light. It exposes bindable settings and
 * results, plus RelayCommands that read and write temperature, gas-mixer and thermo-board values
 * through EnvironmentInspectionModel.DeviceManager. A run starts in InspectionStartTask:
 * InitSetting loads the model's delegate, result-check and period lists from the checked tests,
 * StartInspection runs on a worker thread, and UpdateResult copies the outcome back into string
 * properties. IsDeviceCQ1 and IsDeviceCQV read the DeviceCQVManager captured in the constructor
 * and decide which device calls several commands make. SetComInfo opens the serial settings and
 * enables or disables the start button depending on whether the port answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Util;
using Schema = Welbetor.LS.ICM.Models.ModelData.Schema;
using CQV = Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class EnvironmentInspectionViewModel : ViewModelBase, IComPortChangable
    {
        #region Variable.
        /// <summary>
        /// Created once in the constructor from the device and the dummy-serial flag. Nearly every
        /// command reaches hardware through its DeviceManager, and every inspection setting is
        /// written onto its public fields before a run.
        /// </summary>
        private Model.EnvironmentInspection environmentInspectionModel;
        /// <summary>
        /// Decides in SetComInfo whether the emulated port name is used with a plain IsOpened test,
        /// instead of the real port name with a live communication check.
        /// </summary>
        private bool useDummySerial;

        /// <summary>
        /// The setter also raises HasGasMixer because that getter is computed from the model's
        /// DeviceManager, so its binding must refresh whenever the model object is replaced.
        /// </summary>
        public Model.EnvironmentInspection EnvironmentInspectionModel
        {
            get { return environmentInspectionModel; }
            set
            {
                environmentInspectionModel = value;

                RaisePropertyChanged("EnvironmentInspectionModel");
                //DO NOT DELETE BELOW SECTION
                RaisePropertyChanged("HasGasMixer");
            }
        }

        /// <summary>
        /// Calibration schema passed to the constructor. GetEnvironmentCalibrationParameter
        /// evaluates its CO2 control expression, and SetCO2ConcentrationInterpolationValue rewrites
        /// that expression and saves it.
        /// </summary>
        private EnvironmentCalibration EnvironmentCalibration { get; set; }
        /// <summary>
        /// Assigned only when the constructor's device is a DeviceCQVManager and otherwise stays
        /// null. IsDeviceCQ1 and IsDeviceCQV read only this property, so with any other device both
        /// are false, although commands still reach the hardware through the model's own
        /// DeviceManager.
        /// </summary>
        public DeviceCQVManager DeviceManager { get; set; }

        /// <summary>
        /// Records the last port name passed to SetComInfo. baudRate does the same for the rate.
        /// The connection itself is built by the model's CreateComSetting.
        /// </summary>
        private string port = "COM1";
        private int baudRate = 115200;

        //初期設定
        private static int heater_NUM = 6;
        /// <summary>
        /// Loop bounds for TcParameterInit. Channels 1 to 6 take the six-entry SSR arrays at index
        /// channel minus 1, and alarm channels 1 to 8 take initSSRAlmTemp, which is why that array
        /// has eight entries.
        /// </summary>
        private static int sensor_NUM = 8;
        /// <summary>
        /// Defaults written by TcParameterInit, where entry i-1 belongs to channel i.
        /// initSSRTrgtTemp[0] (37) also becomes TargetTemp after that reset.
        /// </summary>
        private int[] initSSRCtrlMode = new int[] { 1, 1, 0, 1, 1, 0 };
        private int[] initSSRTrgtTemp = new int[] { 37, 37, 37, 37, 37, 37 };
        private float[] initSSRParameterP = new float[] { 0.2f, 0.2f, 0.0f, 0.15f, 0.15f, 0.0f };
        private float[] initSSRParameterI = new float[] { 0.003f, 0.002f, 0.0f, 0.0015f, 0.002f, 0.0f };
        private float[] initSSRParameterD = new float[] { 0.1f, 0.1f, 0.0f, 0.1f, 0.1f, 0.0f };
        /// <summary>
        /// Eight alarm temperatures, one for each sensor channel 1 to 8 in the second
        /// TcParameterInit loop, rather than one for each heater.
        /// </summary>
        private float[] initSSRAlmTemp = new float[] { 55.0f, 40.0f, 45.0f, 55.0f, 55.0f, 99.0f, 55.0f, 99.0f };
        private float[] initSSRTrgtTempCoefA = new float[] { 0.655f, 0.655f, 0.0f, 0.0f, 0.2f, 0.0f };
        private float[] initSSRTrgtTempCoefB = new float[] { 1.3f, 1.3f, 0.0f, 0.0f, 0.2f, 0.0f };

        //操作可能
        private bool isEnabledCQ1Operation = true;
        /// <summary>
        /// The start and stop button states are always set opposite to each other by the two
        /// inspection commands and by InspectionStartTask's finally block. SetComInfo and
        /// CloseComPort can turn both off.
        /// </summary>
        private bool isEnabledInspectStart = true;
        private bool isEnabledInspectStop;
        /// <summary>
        /// When true on a CQV device, GasMixerControl passes the requested concentration through
        /// the fitted control expression before sending it. On CQ1, or when false, the raw value is
        /// sent.
        /// </summary>
        private bool isEnableInterpolationFormula = true;


        private string stateOfInspection;
        private EAttachmentType attachmentType;
        private ECoverType coverType;
        /// <summary>
        /// Filled lazily by the ISITemperature getter with the default-table controller for
        /// coverType, or replaced by actSetISITemperature before each target-temperature change.
        /// </summary>
        private IEnvironmentController isiTemperature;
        private string settingTime;
        private string threeSigma;
        private string offsetTemp;
        /// <summary>
        /// Numeric offset that the offset commands read from and write to the device. offsetTemp is
        /// the separate result text from the last temperature test, which AddOffsetTempCommand
        /// parses and adds to this value.
        /// </summary>
        private float offseTempFloat;
        private string offsetCO2Concentration;
        /// <summary>
        /// C1 and C2 are the y values and M1 and M2 the x values of the two-point CO2 fit.
        /// GetEnvironmentCalibrationParameter fills C with the configured minimum and maximum, and
        /// fills M with those same values run through the current control expression.
        /// </summary>
        private float c1_CO2ConcentrationFloat;
        private float c2_CO2ConcentrationFloat;
        private float m1_CO2ConcentrationFloat;
        private float m2_CO2ConcentrationFloat;
        private string tempInspectionResult;
        private string co2InspectionResult;
        private string o2InspectionResult;
        private string cO2ThreeSigma;
        private string o2ThreeSigma;
        private bool isComPortOpening;

        #region GasMixer Variable
        private float concentration;
        private float flow;
        #endregion

        #region Temperature Variable
        /// <summary>
        /// Default chamber target. The TargetTemp setter mirrors every change into the model's
        /// targetTemp.
        /// </summary>
        private double targetTemp = 37;
        #endregion

        #region CQ1SSRTemerature Parameter.
        private Dictionary<CQV.AnalogHeaterID, string> analogHeaterList;
        private Dictionary<CQV.ThermoSensorID, string> tempSensorList;
        /// <summary>
        /// Channels offered for SSR selection. A selected channel cast to int becomes the channel
        /// number for the DeviceTemperatureControl2 SSR calls, and ConvertCh maps it to an alarm
        /// channel.
        /// </summary>
        private List<CQ1SSR_Ch> cQ1SSRList = new List<CQ1SSR_Ch>() { CQ1SSR_Ch.Top1, CQ1SSR_Ch.Top2, CQ1SSR_Ch.LC, CQ1SSR_Ch.MH1 };
        private CQ1SSR_Ch selectedSSR = CQ1SSR_Ch.Top1;
        private CQV.AnalogHeaterID selectedAnalogHeater = CQV.AnalogHeaterID.ObjLensHeater1;
        private CQV.ThermoSensorID selectedSensor = CQV.ThermoSensorID.ObjLens1;
        /// <summary>
        /// Initial values shown until UpdateSSRParam overwrites them with the device's values when
        /// SelectedSSR changes on a CQ1 device.
        /// </summary>
        private double sSRParamP = 1.91364;
        private double sSRParamI = 5.21901;
        private double sSRParamD = 0.17542;
        private double alarmTemp = 45;
        private double tTCoefA = 0.49;
        private double tTCoefB = 3.1;
        /// <summary>
        /// Holds the value GetIntSTDRCommand reads back from the device.
        /// </summary>
        private double insideR = 10.0;
        /// <summary>
        /// The value ProofIntSTDRCommand sends through SetRPROOF before saving device memory.
        /// </summary>
        private double sTDRValue = 10.0;
        /// <summary>
        /// Divisor that turns each test period into the count stored in periodList, using period *
        /// 60 / interval in integer arithmetic. With the defaults, 60 * 60 / 30 = 120 for
        /// temperature and 40 * 60 / 30 = 80 for CO2 and O2. A value of 0 makes InitSetting throw
        /// DivideByZeroException for any checked test.
        /// </summary>
        private int interval = 30;
        private int tempTestPeriod = 60;
        /// <summary>
        /// Copied to the model's mediumOffset when the temperature test is checked. The constructor
        /// lowers it to 2.3 for CQV.
        /// </summary>
        private float mediumOffsetValue = 3.8f;
        private int cO2TestPeriod = 40;
        private int o2TestPeriod = 40;
        /// <summary>
        /// These three flags choose which tests InitSetting registers and which result fields
        /// UpdateResult fills afterwards.
        /// </summary>
        private bool tempTestIsChecked = false;
        private bool cO2TestIsChecked = false;
        private bool o2TestIsChecked = false;

        private float currentTargetTemp;
        /// <summary>
        /// Becomes true after the first successful GetHeaterParameter and is never set back to
        /// false here. It gates SetHeaterParamCommand and HeaterToggleCommand, so nothing can be
        /// written before the device has been read once.
        /// </summary>
        private bool isRedAnalogHeaterParams;

        private float currentMaxTargetTemp;

        private float currentPValue;

        private float currentIValue;

        private float currentDValue;

        private bool curerntAutoCtrl;

        private float currentCoefA;

        private float currentCoefB;

        private float currentActualTargetTemp;

        private float currentCtrlRate;

        private float currentTemp;

        private float currentAlarmTemp;

        private ThermoSensorStatus currentStatus;
        /// <summary>
        /// Set true by the first successful GetSensorParameter and gates SetSensorParamCommand in
        /// the same way.
        /// </summary>
        private bool isReadSensorParams;

        /// <summary>
        /// Board used by the CQV offset read, the common-parameter commands and SaveMemory. The CQV
        /// branch of SetOffsetTempCommand ignores it and writes to every board.
        /// </summary>
        private CQV.ThermoBoardID selectedThermoBoardID = CQV.ThermoBoardID.Board1;
        /// <summary>
        /// Set true by a successful GetCommonParameter and gates SetCommonParamCommand.
        /// </summary>
        private bool isReadCommonParams;
        private float currentOffsetTemp;
        private string boardRev;
        private string slaveRev;
        private int currentOuterTempCh = 1;
        #endregion
        #region CQ1SSR , Properties.

        /// <summary>
        /// Set by GetEnvironmentCalibrationParameter from an `as` cast, so it is null when the
        /// provider returns an IEnvironmentController of another type.
        /// </summary>
        public EnvironmentController EnvironmentControllerCQV { get; set; }

        /// <summary>CQ1SSRコマンドのボタン状態</summary>
        #region RelayCommand

        private RelayCommand eInspectStartCommand;

        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always get
        /// the same instance. RelayCommand takes an Action, so this async lambda runs as async
        /// void: Execute returns at the first await, and the button states are switched before the
        /// run begins.
        /// </summary>
        public RelayCommand EInspectStartCommand
        {
            get
            {
                return eInspectStartCommand ?? (eInspectStartCommand = new RelayCommand(async () =>
                {
                    IsEnabledInspectStart = false;
                    IsEnabledInspectStop = true;
                    await this.InspectionStartTask();
                },
                () => { return true; }));
            }
        }

        private RelayCommand stopInspection;

        /// <summary>
        /// Only asks the model to stop. InspectionStartTask keeps running until StartInspection
        /// returns, and its finally block sets the button states again.
        /// </summary>
        public RelayCommand StopInspection
        {
            get
            {
                return stopInspection ?? (stopInspection = new RelayCommand(() =>
                {
                    IsEnabledInspectStart = true;
                    IsEnabledInspectStop = false;
                    EnvironmentInspectionModel.StopInspection();
                },
                () => { return true; }));
            }
        }

        private RelayCommand setSSRParamCommand;

        /// <summary>
        /// Writes the shown P, I, D, coefficients and alarm temperature to the channel in
        /// selectedSSR, with no device-type check.
        /// </summary>
        public RelayCommand SetSSRParamCommand
        {
            get
            {
                return setSSRParamCommand ?? (setSSRParamCommand = new RelayCommand(() =>
                {
                    this.SetSSRParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand tcParameterInitCommand;

        /// <summary>
        /// Resets all SSR channels and alarm channels to the init arrays, then switches SSR control
        /// on.
        /// </summary>
        public RelayCommand TcParameterInitCommand
        {
            get
            {
                return tcParameterInitCommand ?? (tcParameterInitCommand = new RelayCommand(() =>
                {
                    this.TcParameterInit();
                },
                () => { return true; }));
            }
        }

        private RelayCommand getIntSTDRCommand;

        /// <summary>
        /// Reads GetINTSTDR from DeviceTemperatureControl2 into InsideR, whatever the device type.
        /// </summary>
        public RelayCommand GetIntSTDRCommand
        {
            get
            {
                return getIntSTDRCommand ?? (getIntSTDRCommand = new RelayCommand(() =>
                {
                    InsideR = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetINTSTDR();
                },
                () => { return true; }));
            }
        }

        private RelayCommand proofIntSTDRCommand;

        /// <summary>
        /// Sends STDRValue narrowed to float, then calls DeviceUtility.SaveMemory, so the value is
        /// followed by a memory save in the same click.
        /// </summary>
        public RelayCommand ProofIntSTDRCommand
        {
            get
            {
                return proofIntSTDRCommand ?? (proofIntSTDRCommand = new RelayCommand(() =>
                {
                    EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetRPROOF((float)sTDRValue);
                    EnvironmentInspectionModel.DeviceManager.DeviceUtility.SaveMemory();
                },
                () => { return true; }));
            }
        }

        private RelayCommand getOffsetTempCommand;

        /// <summary>
        /// CQ1 reads its single offset, CQV reads the offset of selectedThermoBoardID, and any
        /// other device shows 0.
        /// </summary>
        public RelayCommand GetOffsetTempCommand
        {
            get
            {
                return getOffsetTempCommand ?? (getOffsetTempCommand = new RelayCommand(() =>
                {
                    if (IsDeviceCQ1)
                    {
                        OffseTempFloat = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetOffsetTemp_degree();
                    }
                    else if (IsDeviceCQV)
                    {
                        OffseTempFloat = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetTempOffset(selectedThermoBoardID);
                    }
                    else
                    {
                        OffseTempFloat = 0.0f;
                    }
                },
                () => { return true; }));
            }
        }

        private RelayCommand setOffsetTempCommand;

        /// <summary>
        /// CQ1 writes its single offset immediately. CQV writes the same offset to every
        /// ThermoBoardID board, and only after the user answers Yes. Any other device does nothing.
        /// </summary>
        public RelayCommand SetOffsetTempCommand
        {
            get
            {
                return setOffsetTempCommand ?? (setOffsetTempCommand = new RelayCommand(() =>
                {
                    if (IsDeviceCQ1)
                    {
                        EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetOffsetTemp_degree(this.offseTempFloat);
                    }
                    else if (IsDeviceCQV)
                    {
                        if (System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, "Update Offset Temp of all Board Parameters.", "Information", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.Yes) == System.Windows.MessageBoxResult.Yes)
                        {
                            // Enum.GetValues lists every declared ThermoBoardID member, so a
                            // member added to the enum is also written.
                            foreach (ThermoBoardID item in Enum.GetValues(typeof(ThermoBoardID)).Cast<ThermoBoardID>())
                            {
                                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.SetTempOffset(item, this.offseTempFloat);
                            }
                        }
                    }
                },
                () => { return true; }));
            }
        }

        private RelayCommand sysSaveMemCommand;

        /// <summary>
        /// Both branches make the same DeviceUtility.SaveMemory call. On a device that is neither
        /// CQ1 nor CQV nothing is saved.
        /// </summary>
        public RelayCommand SysSaveMemCommand
        {
            get
            {
                return sysSaveMemCommand ?? (sysSaveMemCommand = new RelayCommand(() =>
                {
                    if (IsDeviceCQ1)
                    {
                        this.SysSaveMemCQ1();
                    }
                    else if (IsDeviceCQV)
                    {
                        this.SysSaveMemCQV();
                    }
                },
                () => { return true; }));
            }
        }

        private RelayCommand addOffsetTempCommand;

        /// <summary>
        /// Adds the last temperature result's offset text to the editable offset without touching
        /// the device, so SetOffsetTempCommand must follow to apply it. For example, 0.10 plus
        /// "-0.35" gives -0.25. float.Parse uses the current culture and throws
        /// ArgumentNullException while OffsetTemp is still null, as it is before any temperature
        /// result exists.
        /// </summary>
        public RelayCommand AddOffsetTempCommand
        {
            get
            {
                return addOffsetTempCommand ?? (addOffsetTempCommand = new RelayCommand(() =>
                {
                    OffseTempFloat += float.Parse(offsetTemp);
                },
                () => { return true; }));
            }
        }

        private RelayCommand getCO2ConcentrationInterpolationValue;

        /// <summary>
        /// Reloads the gas-mixer defaults and the four calibration points from the configuration
        /// and the current control expression.
        /// </summary>
        public RelayCommand GetCO2ConcentrationInterpolationValue
        {
            get
            {
                return getCO2ConcentrationInterpolationValue ?? (getCO2ConcentrationInterpolationValue = new RelayCommand(() =>
                {
                    this.GetEnvironmentCalibrationParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand setCO2ConcentrationInterpolationValue;

        /// <summary>
        /// Fits a line with the measured M values as x and the configured C values as y, rounds it,
        /// and after confirmation writes it into both calibration expressions and saves the file.
        /// </summary>
        public RelayCommand SetCO2ConcentrationInterpolationValue
        {
            get
            {
                return setCO2ConcentrationInterpolationValue ?? (setCO2ConcentrationInterpolationValue = new RelayCommand(() =>
                {
                    double[] xValue = { this.M1_CO2ConcentrationFloat, this.M2_CO2ConcentrationFloat };
                    double[] yValue = { this.C1_CO2ConcentrationFloat, this.C2_CO2ConcentrationFloat };

                    // Math.Ceiling(v * 100) / 100 rounds up to two decimals. A slope of 1.2345
                    // becomes 123.45, then 124, then 1.24, and -0.123 becomes -12.3, then -12,
                    // then -0.12, moving toward positive infinity. NaN passes through Math.Ceiling
                    // unchanged, which the next check relies on.
                    double slope = Math.Ceiling(LinearRegression.Slope(xValue, yValue) * 100) / 100;
                    double intercept = Math.Ceiling(LinearRegression.Intercept(xValue, yValue, slope) * 100) / 100;

                    // A NaN in either value means the fit could not be computed from the entered
                    // points. The file is then left alone, and a warning shows the values.
                    if (!double.IsNaN(slope) && !double.IsNaN(intercept))
                    {
                        if (System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format("Update the Environment Calibration File.\n  Slope:      {0}\n  Intercept: {1}", slope, intercept), "Information", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.Yes) == System.Windows.MessageBoxResult.Yes)
                        {
                            //CO2 Gas Mixer Calibration
                            this.EnvironmentCalibration.CO2GasMixerCalibration.ControlExpression = string.Format(Schema.EnvironmentCalibration.Template_CO2ControlExpressionCQV, slope, intercept);
                            // string.Format places slope and intercept into the templates' first
                            // and second placeholders. The control and estimate expressions are
                            // therefore always rewritten together from the same pair.
                            this.EnvironmentCalibration.CO2GasMixerCalibration.EstimateExpression = string.Format(Schema.EnvironmentCalibration.Template_CO2EstimateExpressionCQV, slope, intercept);

                            // Saves the calibration object that was passed into the constructor,
                            // so later GetEnvironmentCalibrationParameter calls evaluate the new
                            // expression.
                            this.EnvironmentCalibration.Save(null);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format("The input value cannot be calculated.\n <<< Please input it again >>>\n  Slope:      ***{0}\n  Intercept: ***{1}", slope, intercept), "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.OK);
                    }
                },
                () => { return true; }));
            }
        }

        /// <summary>
        /// Exposed as an ICommand by GasMixerControl. The parameter "0" stops the mixer, "1" starts
        /// it, and any other string does nothing.
        /// </summary>
        public RelayCommand<string> gasMixerControl;

        public System.Windows.Input.ICommand GasMixerControl
        {
            get
            {
                return this.gasMixerControl ?? (this.gasMixerControl = new RelayCommand<string>((commandParameter) =>
                {
                    // Stop order: automatic control is turned off first, then concentration and
                    // flow are set to zero, and the CO2 pump is switched off last.
                    if (commandParameter == "0")
                    {
                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetConcentrationAutoCtrlState(OnOff.OFF);
                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetTargetConcentration(0.0f);
                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetTargetFlowRate(0.0f);
                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetCO2Pump(OnOff.OFF);
                    }
                    else if (commandParameter == "1")
                    {
                        // Start order: the target concentration and flow are sent first, and
                        // automatic control is switched on last, so it starts with the new
                        // targets.
                        float converteConcentration = this.Concentration;

                        //CQVの場合だけ、校正値を算出
                        //チェック用がいかなくなると判断したら、算出しない。とりあえず、校正値を有効にする
                        if (this.IsDeviceCQV && this.IsEnableInterpolationFormula)
                        {
                            // Slope and intercept are recomputed from the current M and C
                            // properties with the same rounding as
                            // SetCO2ConcentrationInterpolationValue. Edited points therefore take
                            // effect here even if they were never saved to the calibration file.
                            double[] xValue = { this.M1_CO2ConcentrationFloat, this.M2_CO2ConcentrationFloat };
                            double[] yValue = { this.C1_CO2ConcentrationFloat, this.C2_CO2ConcentrationFloat };

                            double slope = Math.Ceiling(LinearRegression.Slope(xValue, yValue) * 100) / 100;
                            double intercept = Math.Ceiling(LinearRegression.Intercept(xValue, yValue, slope) * 100) / 100;

                            // The formatted control expression is evaluated at Concentration, and
                            // the result, narrowed to float, is what the mixer receives as its
                            // target.
                            converteConcentration = (float)CvExpression<System.Func<double, double>>.Func(this.Concentration, string.Format(Schema.EnvironmentCalibration.Template_CO2ControlExpressionCQV, slope, intercept));
                        }

                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetTargetConcentration(converteConcentration);
                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetTargetFlowRate(this.flow);
                        EnvironmentInspectionModel.DeviceManager.DeviceGasMixer.SetConcentrationAutoCtrlState(OnOff.ON);
                    }
                },(commandParameter) => { return true; }));
            }
        }

        private RelayCommand heaterDropDownClosedEvent;

        /// <summary>
        /// Rereads the heater parameters when the heater selection closes. This is the same read as
        /// GetHeaterParamCommand.
        /// </summary>
        public RelayCommand HeaterDropDownClosedEvent
        {
            get
            {
                return heaterDropDownClosedEvent ?? (heaterDropDownClosedEvent = new RelayCommand(() =>
                {
                    this.GetHeaterParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand getHeaterParamCommand;

        public RelayCommand GetHeaterParamCommand
        {
            get
            {
                return getHeaterParamCommand ?? (getHeaterParamCommand = new RelayCommand(() =>
                {
                    this.GetHeaterParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand setHeaterParamCommand;

        /// <summary>
        /// Can run only after a successful heater read, so the written values come from the device
        /// rather than from field defaults.
        /// </summary>
        public RelayCommand SetHeaterParamCommand
        {
            get
            {
                return setHeaterParamCommand ?? (setHeaterParamCommand = new RelayCommand(() =>
                {
                    this.SetHeaterParameter();
                },
                () => { return this.IsReadAnalogHeaterParams; }));
            }
        }

        private RelayCommand heaterToggleCommand;

        /// <summary>
        /// Sends whatever CurrentAutoCtrl holds when invoked, then reads the device state back into
        /// it.
        /// </summary>
        public RelayCommand HeaterToggleCommand
        {
            get
            {
                return heaterToggleCommand ?? (heaterToggleCommand = new RelayCommand(() =>
                {
                    this.SwitchHeaterAutoCtrl();
                },
                () => { return this.IsReadAnalogHeaterParams; }));
            }
        }

        private RelayCommand sensorDropDownClosedEvent;

        /// <summary>
        /// Rereads the sensor values when the sensor selection closes. This is the same read as
        /// GetSensorParamCommand.
        /// </summary>
        public RelayCommand SensorDropDownClosedEvent
        {
            get
            {
                return sensorDropDownClosedEvent ?? (sensorDropDownClosedEvent = new RelayCommand(() =>
                {
                    this.GetSensorParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand getSensorParamCommand;

        public RelayCommand GetSensorParamCommand
        {
            get
            {
                return getSensorParamCommand ?? (getSensorParamCommand = new RelayCommand(() =>
                {
                    this.GetSensorParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand setSensorParamCommand;

        /// <summary>
        /// Can run only after a successful sensor read.
        /// </summary>
        public RelayCommand SetSensorParamCommand
        {
            get
            {
                return setSensorParamCommand ?? (setSensorParamCommand = new RelayCommand(() =>
                {
                    this.SetSensorParameter();
                },
                () => { return this.IsReadSensorParams; }));
            }
        }

        private RelayCommand thermoBoardIDChangedEvent;

        /// <summary>
        /// Rereads offset, outer channel, resistance and revisions whenever a different thermo
        /// board is chosen.
        /// </summary>
        public RelayCommand ThermoBoardIDChangedEvent
        {
            get
            {
                return thermoBoardIDChangedEvent ?? (thermoBoardIDChangedEvent = new RelayCommand(() =>
                {
                    GetCommonParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand getCommonParamCommand;

        public RelayCommand GetCommonParamCommand
        {
            get
            {
                return getCommonParamCommand ?? (getCommonParamCommand = new RelayCommand(() =>
                {
                    this.GetCommonParameter();
                },
                () => { return true; }));
            }
        }

        private RelayCommand setCommonParamCommand;

        /// <summary>
        /// Can run only after a successful common-parameter read.
        /// </summary>
        public RelayCommand SetCommonParamCommand
        {
            get
            {
                return setCommonParamCommand ?? (setCommonParamCommand = new RelayCommand(() =>
                {
                    this.SetCommonParameter();
                },
                () => { return this.IsReadCommonParams; }));
            }
        }

        private RelayCommand saveMemoryCommand;

        /// <summary>
        /// Saves the memory of selectedThermoBoardID after a confirmation dialog.
        /// </summary>
        public RelayCommand SaveMemoryCommand
        {
            get
            {
                return saveMemoryCommand ?? (saveMemoryCommand = new RelayCommand(() =>
                {
                    SaveMemory();
                },
                () => { return true; }));
            }
        }

        private RelayCommand<decimal> setTargetTempCommand;

        /// <summary>SetTargetTempCommand_Execute / _CanExecute の温度設定コマンド(値は TargetTemp)</summary>
        public RelayCommand<decimal> SetTargetTempCommand
        {
            get
            {
                // Both delegates receive the decimal argument but ignore it. The executed value
                // always comes from TargetTemp.
                return setTargetTempCommand ?? (setTargetTempCommand = new RelayCommand<decimal>(SetTargetTempCommand_Execute, SetTargetTempCommand_CanExecute));
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Loads the equipment configuration, asks for the CQV environment controller, and copies
        /// its CO2 defaults, its range and the range mapped through the current control expression
        /// into the gas-mixer and calibration properties.
        /// </summary>
        public void GetEnvironmentCalibrationParameter()
        {
            // The new AppModel is not stored. The lines below read AppModel.CurrentInstance again.
            if (AppModel.CurrentInstance == null)
                new AppModel();

            //装置Config
            Schema.EquipmentConfiguration equipmentConfig =
               ICMSchemaUtil.ReadAndCreateDefaultFile<Schema.EquipmentConfiguration>(AppModel.CurrentInstance.EquipmentConfigPath, false);

            // A new EquipmentProvider wrapping the loaded configuration is installed before the
            // controller lookup below.
            AppModel.CurrentInstance.EquipmentProvider =
               new EquipmentProvider() { Config = equipmentConfig };

            //環境試験機パラメータ
            EnvironmentControllerGetterArgments arg =
                new EnvironmentControllerGetterArgments()
                {
                    CoverType = ECoverType.CQV,
                    AttachmentType = (int)EAttachmentType.CQAttachmentEnviroment,
                    EnvironmentControlTableType = 0,
                };

            // Always requests the CQV cover, the CQAttachmentEnviroment attachment and table 0,
            // whatever coverType this instance holds. Lookup errors and warnings appear as dialogs
            // from GetIEnvironmentController.
            EnvironmentControllerCQV = this.GetIEnvironmentController(arg) as EnvironmentController;

            //Gas Mixerパラメータ
            this.Concentration = (float)EnvironmentControllerCQV.Parameter.CO2Concentration_percent.Default.Value;
            // Concentration and Flow are overwritten with the controller's default values,
            // replacing anything typed on the screen.
            this.Flow = (float)EnvironmentControllerCQV.Parameter.CO2Gasflow_mlPerMin.Default.Value;

            // C1 and C2 are the minimum and maximum of the configured CO2 range.
            this.C1_CO2ConcentrationFloat = (float)EnvironmentControllerCQV.Parameter.CO2Concentration_percent.Minimum.Value;
            this.C2_CO2ConcentrationFloat = (float)EnvironmentControllerCQV.Parameter.CO2Concentration_percent.Maximum.Value;

            // M1 and M2 are the same minimum and maximum evaluated through the calibration's
            // current ControlExpression, giving the other coordinate of each fit point.
            this.M1_CO2ConcentrationFloat = (float)CvExpression<System.Func<double, double>>.Func((double)EnvironmentControllerCQV.Parameter.CO2Concentration_percent.Minimum.Value, EnvironmentCalibration.CO2GasMixerCalibration.ControlExpression);
            this.M2_CO2ConcentrationFloat = (float)CvExpression<System.Func<double, double>>.Func((double)EnvironmentControllerCQV.Parameter.CO2Concentration_percent.Maximum.Value, EnvironmentCalibration.CO2GasMixerCalibration.ControlExpression);
        }

        #region Function.

        /// <summary>
        /// isCQV chooses the cover and attachment types used for controller lookups, and it is
        /// independent of the device-type checks made by IsDeviceCQ1 and IsDeviceCQV. The model is
        /// created before the lists are filled so that the EnvironmentInspectionModel setter can
        /// raise its notifications.
        /// </summary>
        public EnvironmentInspectionViewModel(IDeviceManageable device, bool isCQV, bool dummySerial, Schema.EnvironmentCalibration environmentCalibration)
        {
            this.EnvironmentCalibration = environmentCalibration;
            this.EnvironmentInspectionModel = new Model.EnvironmentInspection(device, dummySerial);
            this.useDummySerial = dummySerial;

            // Only a DeviceCQVManager is kept. Any other device leaves DeviceManager null, and
            // both device-type checks then return false.
            if (device is DeviceCQVManager)
            {
                this.DeviceManager = device as DeviceCQVManager;
            }

            #region AnalogHeaterList
            // Pairs each heater ID with a display string. SelectedAnalogHeater, taken from these
            // keys, is the ID passed to every DeviceTemperatureControlHeater call.
            AnalogHeaterList = new Dictionary<CQV.AnalogHeaterID, string>()
            {
                {AnalogHeaterID.ObjLensHeater1,  "ObjectiveLens #1"},
                {AnalogHeaterID.ObjLensHeater2,  "ObjectiveLens #2"},
                {AnalogHeaterID.ObjLensHeater3,  "ObjectiveLens #3"},
                {AnalogHeaterID.ObjLensHeater4,  "ObjectiveLens #4"},
                {AnalogHeaterID.ObjLensHeater5,  "ObjectiveLens #5"},
                {AnalogHeaterID.ObjLensHeater6,  "ObjectiveLens #6"},
                {AnalogHeaterID.TopStageHeater1,  "TopStage #1"},
                {AnalogHeaterID.TopStageHeater2,  "TopStage #2"},
                {AnalogHeaterID.TopStageHeater3,  "TopStage #3"},
                {AnalogHeaterID.MiddleStageHeater1,  "MiddleStage #1"},
                {AnalogHeaterID.MiddleStageHeater2,  "MiddleStage #2"},
                {AnalogHeaterID.BottomStageHeater1,  "BottomStage #1"},
                {AnalogHeaterID.BottomStageHeater2,  "BottomStage #2"},
                {AnalogHeaterID.BottomStageHeater3,  "BottomStage #3"},
                {AnalogHeaterID.HumidificationBlockHeater,  "HumidificationBlock"},
            };
            #endregion
            #region TempSensorList
            // Sensor keys become SelectedSensor for the DeviceTemperatureContorolSensor calls. The
            // list also holds Chamber and Ambient, which have no heater entries.
            TempSensorList = new Dictionary<CQV.ThermoSensorID, string>()
            {
                {ThermoSensorID.ObjLens1,  "ObjectiveLens #1"},
                {ThermoSensorID.ObjLens2,  "ObjectiveLens #2"},
                {ThermoSensorID.ObjLens3,  "ObjectiveLens #3"},
                {ThermoSensorID.ObjLens4,  "ObjectiveLens #4"},
                {ThermoSensorID.ObjLens5,  "ObjectiveLens #5"},
                {ThermoSensorID.ObjLens6,  "ObjectiveLens #6"},
                {ThermoSensorID.TopStage1,  "TopStage #1"},
                {ThermoSensorID.TopStage2,  "TopStage #2"},
                {ThermoSensorID.TopStage3,  "TopStage #3"},
                {ThermoSensorID.Chamber,  "Chamber"},
                {ThermoSensorID.MiddleStage1,  "MiddleStage #1"},
                {ThermoSensorID.MiddleStage2,  "MiddleStage #2"},
                {ThermoSensorID.BottomStage1,  "BottomStage #1"},
                {ThermoSensorID.BottomStage2,  "BottomStage #2"},
                {ThermoSensorID.BottomStage3,  "BottomStage #3"},
                {ThermoSensorID.Ambient,  "Ambient"},
                {ThermoSensorID.HumidificationBlock,  "HumidificationBlock"},
            };
            #endregion

            // CQV uses the CQ attachment, the CQV cover and a medium offset of 2.3. Any other
            // device uses the ICM attachment and the CQ1 cover, and keeps the field default of
            // 3.8.
            if (isCQV)
            {
                this.attachmentType = EAttachmentType.CQAttachmentEnviroment;
                this.coverType = ECoverType.CQV;
                this.MediumOffsetValue = 2.3f;
            }
            else
            {
                this.attachmentType = EAttachmentType.ICMAttachment;
                this.coverType = ECoverType.CQ1;
            }
        }

        /// <summary>測定開始するタスク</summary>
        private async Task InspectionStartTask()
        {
            // Locks the menu for the whole run so no other screen can use the device at the same
            // time. It is released however the run ends, also on an exception in InitSetting or in
            // StartInspection.
            EngineeringToolViewModel.Current.LockMenuItem();
            // Turns CQ1 operations off for the duration of the run. The finally block turns them
            // back on.
            IsEnabledCQ1Operation = false;
            try
            {
                // Set before InitSetting, so "Measuring..." already shows while InitSetting may
                // display its CO2 warning dialog.
                StateOfInspection = "Measuring...";

                //初期設定
                InitSetting();
                //検査
                EnvironmentInspectionResult result = await Task.Run<EnvironmentInspectionResult>(
                () =>
                {
                    // InitSetting has already run on the calling thread, where it invokes the
                    // chart actions and may show a dialog. Only StartInspection moves to the
                    // thread pool, and the await resumes on the captured context, so UpdateResult
                    // and the state text are set back on that thread.
                    return EnvironmentInspectionModel.StartInspection();
                }
                );

                //結果出力
                UpdateResult();

                // Maps each known result to a label. A value outside these six leaves
                // "Measuring..." on screen.
                if (result == EnvironmentInspectionResult.OK)
                    StateOfInspection = "OK";
                else if (result == EnvironmentInspectionResult.UserStop)
                    StateOfInspection = "USER STOP";
                else if (result == EnvironmentInspectionResult.NG)
                    StateOfInspection = "NG";
                else if (result == EnvironmentInspectionResult.Exception)
                    StateOfInspection = "NG Firmware Error";
                else if (result == EnvironmentInspectionResult.Error)
                    StateOfInspection = "NG Temperature Error";
                else if (result == EnvironmentInspectionResult.NoTarget)
                    StateOfInspection = "No Target";
            }
            finally
            {
                // Runs on success and on exceptions alike, so the start button is enabled again
                // and the menu released even if InitSetting or StartInspection throws.
                IsEnabledInspectStart = true;
                IsEnabledInspectStop = false;
                EngineeringToolViewModel.Current.ReleaseMenuItem();
                IsEnabledCQ1Operation = true;
            }
        }

        #region Temperature Command Function
        //Temperature
        /// <summary>温度設定コマンドの実行可能状態を更新します。</summary>
        public bool SetTargetTempCommand_CanExecute(decimal parameter)
        {
            return true;
        }
        /// <summary>
        /// Rebuilds the controller for attachmentType with table 1 on every call, assigns its
        /// temperature and utility devices, sets the temperature, then writes the same value into
        /// the accessor's ChamberTemperature_degree.
        /// </summary>
        private void SetTargetTempCommand_Execute(decimal parameter)
        {
            // The explicit double-to-decimal cast throws OverflowException when TargetTemp is NaN,
            // infinite or beyond the decimal range.
            decimal param = (decimal)this.TargetTemp;
            actSetISITemperature(attachmentType, 1);

            //モデルの設定
            ISITemperature.TemperatureControllerDevice = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2;
            ISITemperature.UtilityDevice = EnvironmentInspectionModel.DeviceManager.DeviceUtility;
            //温度設定
            ISITemperature.SetTemperature((float)param);
            //入力値の更新
            this.TargetTemp = (double)param;

            // Applied after SetTemperature, so the accessor ends up holding the value that was
            // just sent.
            ISITemperature.GetAccessor().ChamberTemperature_degree.Value = param;
        }
        /// <summary>
        /// Combines the instance's coverType with the given attachment and table, and replaces
        /// ISITemperature with whatever controller the lookup returns, including a fallback after
        /// an error or warning dialog.
        /// </summary>
        public void actSetISITemperature(EAttachmentType holderType, int tableType)
        {
            //温度コントローラの取得
            EnvironmentControllerGetterArgments arg =
                new EnvironmentControllerGetterArgments()
                {
                    CoverType = coverType,
                    AttachmentType = (int)holderType,
                    EnvironmentControlTableType = tableType,
                };

            ISITemperature = this.GetIEnvironmentController(arg);
        }

        /// <summary>CQ1専用設定定義ファイルから環境制御コントローラを取得します。</summary>
        /// <param name="coverType">カバーの種別</param>
        /// <returns></returns>
        private static IEnvironmentController GetInitialIEnvironmentController(ECoverType coverType)
        {
            //温度コントローラの取得
            EnvironmentControllerGetterArgments arg =
                new EnvironmentControllerGetterArgments()
                {
                    CoverType = coverType,
                    AttachmentType = -1,
                    EnvironmentControlTableType = (int)EnvironControlTableType.Default,
                };

            // Uses attachment -1 and the default table. Unlike GetIEnvironmentController, it shows
            // no dialog and returns the Controller whatever errors or warnings the result reports.
            return EnvironmentControllerProvidor.Instace.GetController(arg).Controller;
        }
        
        /// <summary>
        /// All three paths return result.Controller. An error or a warning only adds a modal dialog
        /// first. Dispatcher.Invoke runs that dialog on the UI thread and blocks the caller until
        /// it is dismissed.
        /// </summary>
        private IEnvironmentController GetIEnvironmentController(EnvironmentControllerGetterArgments arg)
        {
            EnvironmentControllerGetterResult result =
                EnvironmentControllerProvidor.Instace.GetController(arg);

            if (result.HasError)
            {
                //メッセージ表示(エラー)
                string mbTitle = "Error";
                string mbMessa =
                    "The requested stage-incubator type is '" + arg.AttachmentType + "'," +
                    "and temperature-table type is '" + arg.EnvironmentControlTableType + "'.\n" +
                    "The temperature controller does not found.\n" +
                    "Temperature Controller will run on unknown-attachment type.\n";

                // Dispatcher.Invoke lets this dialog work even when the lookup runs off the UI
                // thread.
                Action action = () => { System.Windows.MessageBox.Show(mbMessa, mbTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand); };
                System.Windows.Application.Current.Dispatcher.Invoke(action);
                return result.Controller;
            }

            if (result.HasWarning)
            {
                //メッセージ表示(ワーニング)
                string mbTitle = "Warning";
                string mbMessa =
                    "The requested temperature-table type is '" + arg.EnvironmentControlTableType + "'." + "\n" +
                    "The temperature Controller does not found." + "\n" +
                    "Temperature Controller will run on recently type '" + result.Controller.Parameter.EnvironmentControlTableType + "'.";

                Action action = () => { System.Windows.MessageBox.Show(mbMessa, mbTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation); };
                System.Windows.Application.Current.Dispatcher.Invoke(action);
                return result.Controller;
            }

            return result.Controller;
        }
        #endregion //Temperature Command Function

        #endregion

        /// <summary>初期化する</summary>
        private void InitSetting()
        {
            // The three lists are cleared and then filled in lockstep, with one entry per checked
            // test in the order temperature, CO2, O2, so index n of each list belongs to the same
            // test. A skipped CO2 test adds to none of them, which keeps the lists aligned.
            EnvironmentInspectionModel.inspectionDelegate.Clear();
            EnvironmentInspectionModel.checkResultDlegate.Clear();
            EnvironmentInspectionModel.periodList.Clear();

            // Copied before any period count is computed, so the model samples at the same
            // interval used to derive those counts.
            EnvironmentInspectionModel.interval = interval;
            // InitChart, InitCO2Chart and, on CQ1, InitO2Chart must be assigned before a run.
            // Invoking an unassigned Action throws NullReferenceException.
            InitChart();
            InitCO2Chart();
            if (IsDeviceCQ1)
            {
                InitO2Chart();
            }

            // Clears the previous run's result texts before new results are written.
            InitProperty();

            if (tempTestIsChecked)
            {
                if (IsDeviceCQ1)
                {
                    // On CQ1 the temperature test first switches SSR control on through the
                    // CQ1SSRCTRL setter, which calls the model's SSRCtrlOn.
                    this.CQ1SSRCTRL = CQ1SSRCTRL.ON;
                }

                EnvironmentInspectionModel.UpdateTrgtTemp();
                EnvironmentInspectionModel.mediumOffset = mediumOffsetValue;
                // For example, 60 minutes at a 30 interval gives 120. Integer division drops any
                // remainder, so 61 * 60 / 45 = 81.
                EnvironmentInspectionModel.periodList.Add(tempTestPeriod * 60 / interval);
                EnvironmentInspectionModel.tempTestResult = EnvironmentInspectionResult.OK;
                EnvironmentInspectionModel.inspectionDelegate.Add(new EnvironmentInspection.InspectionDelegate(EnvironmentInspectionModel.TempInspection));
                EnvironmentInspectionModel.checkResultDlegate.Add(new EnvironmentInspection.CheckInspectResult(EnvironmentInspectionModel.CheckTempInspectResult));
            }

            if (cO2TestIsChecked)
            {
                // With no concentration or flow set, the CO2 test is unchecked and only a warning
                // is shown. The other checked tests still run, and UpdateResult skips CO2 because
                // the flag is now false.
                if (this.Concentration <= 0 || this.Flow <= 0)
                {
                    this.CO2TestIsChecked = false;
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, "[Gas Mixer] Concentration Not Set.\rCancels [CO2] check.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.OK);
                }
                else
                {
                    // Truncates the target down to one decimal. A concentration of 4.96 becomes
                    // 49.6, then 49, then 4.9.
                    EnvironmentInspectionModel.targetCO2Concentration = Math.Floor(Concentration * 10) / 10;
                    EnvironmentInspectionModel.periodList.Add(cO2TestPeriod * 60 / interval);
                    EnvironmentInspectionModel.co2TestResult = EnvironmentInspectionResult.OK;
                    EnvironmentInspectionModel.inspectionDelegate.Add(new EnvironmentInspection.InspectionDelegate(EnvironmentInspectionModel.CO2Inspection));
                    EnvironmentInspectionModel.checkResultDlegate.Add(new EnvironmentInspection.CheckInspectResult(EnvironmentInspectionModel.CheckCO2InspectResult));
                }
            }

            // O2 is registered whenever it is checked, without the device-type test that guards
            // InitO2Chart above.
            if (o2TestIsChecked)
            {
                EnvironmentInspectionModel.periodList.Add(o2TestPeriod * 60 / interval);
                EnvironmentInspectionModel.o2TestResult = EnvironmentInspectionResult.OK;
                EnvironmentInspectionModel.inspectionDelegate.Add(new EnvironmentInspection.InspectionDelegate(EnvironmentInspectionModel.O2Inspection));
                EnvironmentInspectionModel.checkResultDlegate.Add(new EnvironmentInspection.CheckInspectResult(EnvironmentInspectionModel.CheckO2InspectResult));
            }
        }

        #region Setting Output Property Value.
        /// <summary>結果向けの変数を初期化する</summary>
        private void InitProperty()
        {
            // Result texts are set to null rather than emptied, and UpdateResult refills only
            // those of the checked tests.
            SettingTime = null;
            ThreeSigma = null;
            OffsetTemp = null;
            TempInspectionResult = null;

            CO2ThreeSigma = null;
            OffsetCO2Concentration = null;
            CO2InspectionResult = null;

            // O2 texts are cleared only on an ICM machine. With a null DeviceManager, the ?.
            // yields null, the comparison is false, and they keep their old values.
            if (EnvironmentInspectionModel.DeviceManager?.Equipment.MachineType == EMachineType.ICM)
            {
                O2ThreeSigma = null;
                O2InspectionResult = null;
            }
        }

        #endregion

        #region Setting Value.

        /// <summary>SSRパラメータを設定する</summary>
        /// <param name="ch"></param>
        private void UpdateSSRParam(int ch)
        {
            // Has an effect only on CQ1. It reads P, I, D and both coefficients for the channel
            // back from the device, then passes the same channel to UpdateSSRAlarm.
            if (IsDeviceCQ1)
            {
                this.SSRParamP = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRParameterP(ch);
                this.SSRParamI = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRParameterI(ch);
                this.SSRParamD = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRParameterD(ch);
                this.TTCoefA = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRTTCOEFA(ch);
                this.TTCoefB = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRTTCOEFB(ch);
                UpdateSSRAlarm(ch);
            }
        }

        /// <summary>SSRパラメータを設定する</summary>
        private void SetSSRParameter()
        {
            // The selected channel number drives the P, I, D and coefficient writes, and the
            // doubles are narrowed to float. The alarm temperature goes to the channel given by
            // ConvertCh, for example channel 4 becomes 3.
            int ch = (int)selectedSSR;
            EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRParameterP(ch, (float)sSRParamP);
            EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRParameterI(ch, (float)sSRParamI);
            EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRParameterD(ch, (float)sSRParamD);
            EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRTTCOEFA(ch, (float)tTCoefA);
            EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRTTCOEFB(ch, (float)tTCoefB);
            EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetAlarmTemperature(ConvertCh(ch), (float)alarmTemp);
        }

        /// <summary>アラーム温度を更新する</summary>
        /// <param name="ch"></param>
        private void UpdateSSRAlarm(int ch)
        {
            int tempType;
            tempType = ConvertCh(ch);
        }

        /// <summary>
        /// TCパラメータ初期設定
        /// </summary>
        private void TcParameterInit()
        {
            // SetTCUnitExist(1) is sent before any channel values. The heater loop and then the
            // sensor loop follow, after which SSR control is switched on.
            EnvironmentInspectionModel.DeviceManager.DeviceUtility.SetTCUnitExist(1);
            // The loops count from 1 because the device channels are 1-based. i - 1 picks the
            // array entry, so channel 1 uses index 0.
            for (int i = 1; i <= heater_NUM; i++)
            {
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(i, initSSRCtrlMode[i - 1]);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRTargetTemperature(i, initSSRTrgtTemp[i - 1]);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRParameterP(i, initSSRParameterP[i - 1]);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRParameterI(i, initSSRParameterI[i - 1]);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRParameterD(i, initSSRParameterD[i - 1]);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRTTCOEFA(i, initSSRTrgtTempCoefA[i - 1]);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetSSRTTCOEFB(i, initSSRTrgtTempCoefB[i - 1]);
            }
            for (int i = 1; i <= sensor_NUM; i++)
            {
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.SetAlarmTemperature(i, initSSRAlmTemp[i - 1]);
            }

            //温度制取ON
            this.CQ1SSRCTRL = CQ1SSRCTRL.ON;

            // The int 37 becomes TargetTemp, and the setter also copies it to the model. The
            // device is not written here beyond the SSR target temperatures above.
            this.TargetTemp = initSSRTrgtTemp[0];

            //SSR設定ウィンドウ共に
            UpdateSSRParam((int)SelectedSSR);
        }

        /// <summary>ChにIDをセットする</summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private int ConvertCh(int ch)
        {
            // Fixed channel-to-alarm table: 1 to 4, 2 to 5, 3 to 6, 4 to 3, 5 to 7 and 6 to 8. Any
            // other input returns 0.
            int tempType = 0;
            switch (ch)
            {
                case 1:
                    tempType = 4;
                    break;
                case 2:
                    tempType = 5;
                    break;
                case 3:
                    tempType = 6;
                    break;
                case 4:
                    tempType = 3;
                    break;
                case 5:
                    tempType = 7;
                    break;
                case 6:
                    tempType = 8;
                    break;
                default:
                    break;
            }
            return tempType;
        }

        #endregion

        /// <summary>
        /// Copies the model's values into display strings. The temperature and CO2 blocks depend on
        /// the flags at the end of the run, so a CO2 test cancelled by InitSetting leaves those
        /// fields null.
        /// </summary>
        private void UpdateResult()
        {
            if (tempTestIsChecked)
            {
                TempInspectionResult = EnvironmentInspectionModel.tempTestResult.ToString();
                SettingTime = EnvironmentInspectionModel.settingTime.Seconds.ToString();
                ThreeSigma = EnvironmentInspectionModel.threeSigma.ToString("0.00");
                OffsetTemp = EnvironmentInspectionModel.offsetTemp.ToString("0.00");
            }
            if (cO2TestIsChecked)
            {
                // gasThreeSigma is read with ?., so a null value shows as null text instead of
                // throwing.
                CO2ThreeSigma = EnvironmentInspectionModel.gasThreeSigma?.ToString("0.00");
                CO2InspectionResult = EnvironmentInspectionModel.co2TestResult.ToString();
            }
            // Sits outside the CO2 check, so it shows the model's targetDiff after every run,
            // whichever tests were checked.
            OffsetCO2Concentration = EnvironmentInspectionModel.targetDiff.ToString("0.00");
            if (o2TestIsChecked)
            {
                O2ThreeSigma = EnvironmentInspectionModel.o2ThreeSigma.ToString("0.00");
                O2InspectionResult = EnvironmentInspectionModel.o2TestResult.ToString();
            }
        }

        #region Temperature / GasMixer : System Save Memory Button
        /// <summary>CQ1SSRメモリ保存ボタンの実行命令がクリックされた</summary>
        private void SysSaveMemCQ1()
        {
            // Makes the same DeviceUtility call as SysSaveMemCQV.
            EnvironmentInspectionModel.DeviceManager.DeviceUtility.SaveMemory();
        }

        /// <summary>CQ1SSRメモリ保存ボタンの実行命令がクリックされた</summary>
        private void SysSaveMemCQV()
        {
            EnvironmentInspectionModel.DeviceManager.DeviceUtility.SaveMemory();
        }
        #endregion
        /// <summary>初期化する</summary>
        private void InitializeParameter()
        {
            // Runs after a successful CheckConnection. It loads offset and target temperature by
            // device type, with 0 for neither type, then selects Top1.
            if (IsDeviceCQ1)
            {
                OffseTempFloat = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetOffsetTemp_degree();
            }
            else if (IsDeviceCQV)
            {
                OffseTempFloat = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetTempOffset(selectedThermoBoardID);
            }
            else
            {
                OffseTempFloat = 0.0f;
            }

            // CQ1 shows SSR channel 1's target, CQV shows the selected analog heater's target.
            // Either way the TargetTemp setter also copies it into the model.
            if (IsDeviceCQ1)
            {
                TargetTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRTargetTemperature(1);
            }
            else if (IsDeviceCQV)
            {
                TargetTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetTargetTemp(selectedAnalogHeater);
            }
            else
            {
                TargetTemp = 0.0;
            }

            // Setting SelectedSSR runs UpdateSSRParam through the setter, so on CQ1 this also
            // reloads Top1's SSR parameters from the device.
            SelectedSSR = CQ1SSR_Ch.Top1;
        }

        /// <summary>
        /// Records the port and rate, then builds the model's serial settings. Success enables
        /// start and shows "ComPort Open". A failed check or an exception closes the port if it is
        /// open, disables both buttons and shows "Can't open".
        /// </summary>
        public void SetComInfo(string name, int rate)
        {
            port = name;
            baudRate = rate;
            // The emulated port ignores the given name and keeps the rate. Success there means
            // only that the port reports itself as open, with no communication attempt.
            if (this.useDummySerial)
            {
                EnvironmentInspectionModel.CreateComSetting(Devices.DevicesCommunication.TestSiteEmulatedSerialPort.ICM_SpecialPortName, rate);
                // `== true` turns a null result from ?. (no DeviceManager) into false.
                isComPortOpening = EnvironmentInspectionModel.DeviceManager?.RemoteDeviceForChakerBoard.IsOpened == true;
            }
            else
            {
                try
                {
                    // CreateComSetting and the communication check are both inside the try, so an
                    // exception from either lands in the catch.
                    EnvironmentInspectionModel.CreateComSetting(name, rate);
                    this.isComPortOpening = this.CheckEMTConnection();
                }
                catch (Exception)
                {
                    // The port is closed before returning so that a failed attempt does not leave
                    // it held open.
                    if (EnvironmentInspectionModel.DeviceManager?.RemoteDeviceForChakerBoard != null
                        && EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard.IsOpened)
                    {
                        EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard.Close();
                    }
                    IsComPortOpening = false;
                    IsEnabledInspectStart = false;
                    IsEnabledInspectStop = false;
                    StateOfInspection = "Can't open";
                    return;
                }

            }

            // The field set in either branch above decides the final button states and status
            // text.
            if (isComPortOpening)
            {
                IsEnabledInspectStart = true;
                IsEnabledInspectStop = false;
                StateOfInspection = "ComPort Open";
            }
            else
            {
                // A port that opened but did not answer the check is closed again before both
                // buttons are disabled.
                if (EnvironmentInspectionModel.DeviceManager?.RemoteDeviceForChakerBoard != null
                    && EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard.IsOpened)
                {
                    EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard.Close();
                }

                IsEnabledInspectStart = false;
                IsEnabledInspectStop = false;
                StateOfInspection = "Can't open";
            }
        }

        /// <summary>
        /// Does nothing without a device. The "ComPort Close" text is set only when a port was
        /// actually open, but both buttons are disabled in either case.
        /// </summary>
        private void CloseComPort()
        {
            if (EnvironmentInspectionModel.DeviceManager?.RemoteDeviceForChakerBoard == null)
            {
                return;
            }

            // Closing is conditional, so the IsOpened check keeps Close from being called on a
            // port that is already closed.
            if (EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard.IsOpened)
            {
                EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard.Close();
                StateOfInspection = "ComPort Close";
            }
            IsComPortOpening = false;
            IsEnabledInspectStart = false;
            IsEnabledInspectStop = false;
        }

        #region GasMixer
        public float Concentration
        {
            get { return concentration; }
            set
            {
                concentration = value;
                RaisePropertyChanged("Concentration");
            }
        }

        //CQ1では不要
        public bool IsEnableInterpolationFormula
        {
            get { return this.isEnableInterpolationFormula; }
            set
            {
                this.isEnableInterpolationFormula = value;
                RaisePropertyChanged("IsEnableInterpolationFormula");
            }
        }

        public float Flow
        {
            get { return flow; }
            set
            {
                flow = value;
                RaisePropertyChanged("Flow");
            }
        }
        #endregion

        #region CQ1SSRTemperature
        public string StateOfInspection
        {
            get { return stateOfInspection; }
            set
            {
                stateOfInspection = value;
                RaisePropertyChanged("StateOfInspection");
            }
        }
        /// <summary>
        /// Assigned from outside and invoked at the start of every run by InitSetting. InitO2Chart
        /// is invoked only on CQ1.
        /// </summary>
        public Action InitChart { get; set; }

        public Action InitCO2Chart { get; set; }

        public Action InitO2Chart { get; set; }

        #region Operation & Device Status
        public bool IsEnabledCQ1Operation
        {
            get { return isEnabledCQ1Operation; }
            set
            {
                isEnabledCQ1Operation = value;
                RaisePropertyChanged("IsEnabledCQ1Operation");
            }
        }

        public bool IsComPortOpening
        {
            get { return this.isComPortOpening; }
            set
            {
                this.isComPortOpening = value;
                RaisePropertyChanged("IsComPortOpening");
            }
        }

        public bool IsEnabledInspectStart
        {
            get { return isEnabledInspectStart; }
            set
            {
                isEnabledInspectStart = value;
                RaisePropertyChanged("IsEnabledInspectStart");
            }
        }

        public bool IsEnabledInspectStop
        {
            get { return isEnabledInspectStop; }
            set
            {
                isEnabledInspectStop = value;
                RaisePropertyChanged("IsEnabledInspectStop");
            }
        }
        #endregion
        /// <summary>
        /// The first read without a prior set loads the default-table controller for coverType.
        /// Assigning null makes the next read load it again.
        /// </summary>
        public IEnvironmentController ISITemperature
        {
            get
            {
                if (this.isiTemperature == null)
                {
                    this.isiTemperature = GetInitialIEnvironmentController(coverType);
                }

                return this.isiTemperature;
            }
            set { isiTemperature = value; }
        }

        /// <summary>GasMixerが有るか無いか</summary>
        public bool HasGasMixer
        {
            // Dereferences the model's DeviceManager without a null check, so it throws
            // NullReferenceException when the model has no DeviceManager.
            get
            {
                return (EnvironmentInspectionModel.DeviceManager.DeviceGasMixer != null);
            }
        }

        /// <summary>
        /// CQ1 means an ICM machine type and CQV means a CQ machine type, both read from
        /// DeviceManager.Equipment, and both checks are false when DeviceManager is null.
        /// </summary>
        public bool IsDeviceCQ1
        {
            get
            {
                if (this.DeviceManager == null)
                {
                    return false;
                }

                return DeviceManager.Equipment.MachineType == EMachineType.ICM;
            }
        }

        public bool IsDeviceCQV
        {
            get
            {
                if (this.DeviceManager == null)
                {
                    return false;
                }

                return DeviceManager.Equipment.MachineType == EMachineType.CQ;
            }
        }


        #region SYS
        /// <summary>
        /// The getter queries the device on every read.
        /// </summary>
        public DoorLock SYSDoorLock
        {
            get
            {
                return EnvironmentInspectionModel.DeviceManager.DeviceUtility.GetIsDoorLocked();
            }
            set
            {
                // Any value other than UNLOCK locks: the lock flag is set first, then the cover,
                // the stage, and the Z move run in that order.
                if (value != DoorLock.UNLOCK)
                {
                    EnvironmentInspectionModel.DeviceManager.DeviceUtility.SetIsDoorLocked(DoorLock.LOCK);
                    EnvironmentInspectionModel.DeviceManager.DeviceCoverDoor.SetPos(1, 1);
                    EnvironmentInspectionModel.DeviceManager.DeviceStage.SetPos(0, IStage_Pos.Center);
                    EnvironmentInspectionModel.DeviceManager.DeviceZMotor.SetMove(190000);
                }
                else
                {
                    // Unlocking depends on the cover position. Position 2 only moves the lifter,
                    // positions 1 and 0 run the full sequence ending with the unlock flag, and any
                    // other position changes nothing, although the change is still raised.
                    int coverPos = EnvironmentInspectionModel.DeviceManager.DeviceCoverDoor.GetPos(1);
                    if (coverPos == 2)
                    {
                        EnvironmentInspectionModel.DeviceManager.DeviceSampleLifter.SetPosition(1);
                    }
                    else if (coverPos == 1 || coverPos == 0)
                    {
                        EnvironmentInspectionModel.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.ORIGIN);
                        EnvironmentInspectionModel.DeviceManager.DeviceSampleLifter.SetPosition(1);
                        EnvironmentInspectionModel.DeviceManager.DeviceStage.SetPos(0, IStage_Pos.Slide);
                        EnvironmentInspectionModel.DeviceManager.DeviceCoverDoor.SetPos(1, 2);
                        EnvironmentInspectionModel.DeviceManager.DeviceUtility.SetIsDoorLocked(DoorLock.UNLOCK);
                    }
                }
                RaisePropertyChanged("SYSDoorLock");
            }
        }
        #endregion
        #region CQ1SSRCTRL
        /// <summary>
        /// The state is read from SSR channel 1 alone, and any device that is not CQ1 reports OFF.
        /// The setter calls the model without checking the device type.
        /// </summary>
        public CQ1SSRCTRL CQ1SSRCTRL
        {
            get
            {
                if (IsDeviceCQ1)
                {
                    // Only the value 1 counts as ON. Zero or any other value reads as OFF.
                    if (EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControl2.GetSSRControlOn(1) != 1)
                    {
                        return CQ1SSRCTRL.OFF;
                    }
                    else
                    {
                        return CQ1SSRCTRL.ON;
                    }
                }
                else
                {
                    return CQ1SSRCTRL.OFF;
                }
            }
            set
            {
                // Every value other than ON goes to SSRCtrlOff.
                if (value == CQ1SSRCTRL.ON)
                {
                    EnvironmentInspectionModel.SSRCtrlOn();
                }
                else
                {
                    EnvironmentInspectionModel.SSRCtrlOff();
                }
                RaisePropertyChanged("CQ1SSRCTRL");
            }
        }
        #endregion
        #region TargetTemp
        /// <summary>
        /// Both SetTargetTempCommand and InitializeParameter write through this setter, so the
        /// model always holds the shown target.
        /// </summary>
        public double TargetTemp
        {
            get { return targetTemp; }
            set
            {
                targetTemp = value;
                RaisePropertyChanged("TargetTemp");
                // Copied so that the model's UpdateTrgtTemp, called by InitSetting, sees the value
                // shown on screen.
                EnvironmentInspectionModel.targetTemp = value;
            }
        }
        #endregion
        /// <summary>共通CQ1用Listオブジェクト</summary>
        public List<CQ1SSR_Ch> CQ1SSRList
        {
            get { return cQ1SSRList; }
            set
            {
                cQ1SSRList = value;
                RaisePropertyChanged("CQ1SSRList");
            }
        }
        /// <summary>選択したSSRチャンネル</summary>
        public CQ1SSR_Ch SelectedSSR
        {
            get { return selectedSSR; }
            set
            {
                selectedSSR = value;
                RaisePropertyChanged("SelectedSSR");
                // Each selection triggers a device read on CQ1 through UpdateSSRParam.
                UpdateSSRParam((int)value);
            }
        }

        /// <summary>
        /// Filled once in the constructor. Replacing it raises a change notification so bound lists
        /// refresh.
        /// </summary>
        public Dictionary<CQV.AnalogHeaterID, string> AnalogHeaterList
        {
            get
            {
                return this.analogHeaterList;
            }
            set
            {
                analogHeaterList = value;
                RaisePropertyChanged("AnalogHeaterList");
            }
        }

        /// <summary>
        /// Changing the selection does not read the device. The heater values refresh only through
        /// HeaterDropDownClosedEvent or GetHeaterParamCommand.
        /// </summary>
        public CQV.AnalogHeaterID SelectedAnalogHeater
        {
            get
            {
                return this.selectedAnalogHeater;
            }
            set
            {
                selectedAnalogHeater = value;
                RaisePropertyChanged("SelectedAnalogHeater");
            }
        }

        public Dictionary<CQV.ThermoSensorID, string> TempSensorList
        {
            get
            {
                return this.tempSensorList;
            }
            set
            {
                tempSensorList = value;
                RaisePropertyChanged("TempSensorList");
            }
        }

        public CQV.ThermoSensorID SelectedSensor
        {
            get
            {
                return this.selectedSensor;
            }
            set
            {
                selectedSensor = value;
                RaisePropertyChanged("SelectedSensor");
            }
        }

        public double SSRParamP
        {
            get { return sSRParamP; }
            set
            {
                sSRParamP = value;
                RaisePropertyChanged("SSRParamP");
            }
        }
        public double SSRParamI
        {
            get { return sSRParamI; }
            set
            {
                sSRParamI = value;
                RaisePropertyChanged("SSRParamI");
            }
        }
        public double SSRParamD
        {
            get { return sSRParamD; }
            set
            {
                sSRParamD = value;
                RaisePropertyChanged("SSRParamD");
            }
        }

        public double AlarmTemp
        {
            get { return alarmTemp; }
            set
            {
                alarmTemp = value;
                RaisePropertyChanged("AlarmTemp");
            }
        }

        public double TTCoefA
        {
            get { return tTCoefA; }
            set
            {
                tTCoefA = value;
                RaisePropertyChanged("TTCoefA");
            }
        }
        public double TTCoefB
        {
            get { return tTCoefB; }
            set
            {
                tTCoefB = value;
                RaisePropertyChanged("TTCoefB");
            }
        }

        public double InsideR
        {
            get { return insideR; }
            set
            {
                insideR = value;
                RaisePropertyChanged("InsideR");
            }
        }

        public double STDRValue
        {
            get { return sTDRValue; }
            set
            {
                sTDRValue = value;
                RaisePropertyChanged("STDRValue");
            }
        }

        /// <summary>
        /// Used as a divisor in InitSetting and copied to the model, so it must not be 0 while any
        /// test is checked.
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                RaisePropertyChanged("Interval");
            }
        }
        public int TempTestPeriod
        {
            get { return tempTestPeriod; }
            set
            {
                tempTestPeriod = value;
                RaisePropertyChanged("TempTestPeriod");
            }
        }
        public float MediumOffsetValue
        {
            get { return mediumOffsetValue; }
            set
            {
                mediumOffsetValue = value;
                RaisePropertyChanged("MediumOffsetValue");
            }
        }
        public int CO2TestPeriod
        {
            get { return cO2TestPeriod; }
            set
            {
                cO2TestPeriod = value;
                RaisePropertyChanged("CO2TestPeriod");
            }
        }
        public int O2TestPeriod
        {
            get { return o2TestPeriod; }
            set
            {
                o2TestPeriod = value;
                RaisePropertyChanged("O2TestPeriod");
            }
        }
        /// <summary>
        /// Read as the backing field in InitSetting and UpdateResult. Only CO2TestIsChecked is also
        /// written by the code, when the CO2 test is cancelled.
        /// </summary>
        public bool TempTestIsChecked
        {
            get { return tempTestIsChecked; }
            set
            {
                tempTestIsChecked = value;
                RaisePropertyChanged("TempTestIsChecked");
            }
        }
        public bool CO2TestIsChecked
        {
            get { return cO2TestIsChecked; }
            set
            {
                cO2TestIsChecked = value;
                RaisePropertyChanged("CO2TestIsChecked");
            }
        }

        public bool O2TestIsChecked
        {
            get { return o2TestIsChecked; }
            set
            {
                o2TestIsChecked = value;
                RaisePropertyChanged("O2TestIsChecked");
            }
        }
        #endregion

        #region Setting Result Value.

        public string SettingTime
        {
            get { return settingTime; }
            set
            {
                settingTime = value;
                RaisePropertyChanged("SettingTime");
            }
        }
        public string ThreeSigma
        {
            get { return threeSigma; }
            set
            {
                threeSigma = value;
                RaisePropertyChanged("ThreeSigma");
            }
        }
        public string OffsetTemp
        {
            get { return offsetTemp; }
            set
            {
                offsetTemp = value;
                RaisePropertyChanged("OffsetTemp");
            }
        }

        /// <summary>
        /// Set by device reads and by AddOffsetTempCommand, and sent to the device by
        /// SetOffsetTempCommand.
        /// </summary>
        public float OffseTempFloat
        {
            get { return offseTempFloat; }
            set
            {
                offseTempFloat = value;
                RaisePropertyChanged("OffseTempFloat");
            }
        }

        public string OffsetCO2Concentration
        {
            get { return offsetCO2Concentration; }
            set
            {
                offsetCO2Concentration = value;
                RaisePropertyChanged("OffsetCO2Concentration");
            }
        }

        /// <summary>
        /// C1 and C2 become the y values of both two-point fits.
        /// </summary>
        public float C1_CO2ConcentrationFloat
        {
            get { return c1_CO2ConcentrationFloat; }
            set
            {
                c1_CO2ConcentrationFloat = value;
                RaisePropertyChanged("C1_CO2ConcentrationFloat");
            }
        }

        public float C2_CO2ConcentrationFloat
        {
            get { return c2_CO2ConcentrationFloat; }
            set
            {
                c2_CO2ConcentrationFloat = value;
                RaisePropertyChanged("C2_CO2ConcentrationFloat");
            }
        }

        /// <summary>
        /// M1 and M2 become the x values of both two-point fits.
        /// </summary>
        public float M1_CO2ConcentrationFloat
        {
            get { return m1_CO2ConcentrationFloat; }
            set
            {
                m1_CO2ConcentrationFloat = value;
                RaisePropertyChanged("M1_CO2ConcentrationFloat");
            }
        }

        public float M2_CO2ConcentrationFloat
        {
            get { return m2_CO2ConcentrationFloat; }
            set
            {
                m2_CO2ConcentrationFloat = value;
                RaisePropertyChanged("M2_CO2ConcentrationFloat");
            }
        }

        public string TempInspectionResult
        {
            get { return tempInspectionResult; }
            set
            {
                tempInspectionResult = value;
                RaisePropertyChanged("TempInspectionResult");
            }
        }
        public string CO2InspectionResult
        {
            get { return co2InspectionResult; }
            set
            {
                co2InspectionResult = value;
                RaisePropertyChanged("CO2InspectionResult");
            }
        }
        public string O2InspectionResult
        {
            get { return o2InspectionResult; }
            set
            {
                o2InspectionResult = value;
                RaisePropertyChanged("O2InspectionResult");
            }
        }
        public string CO2ThreeSigma
        {
            get { return cO2ThreeSigma; }
            set
            {
                cO2ThreeSigma = value;
                RaisePropertyChanged("CO2ThreeSigma");
            }
        }
        public string O2ThreeSigma
        {
            get { return o2ThreeSigma; }
            set
            {
                o2ThreeSigma = value;
                RaisePropertyChanged("O2ThreeSigma");
            }
        }
        #endregion

        //CQ1
        #region CQ1SSRTemperatureParameter

        public float CurrentTargetTemp
        {
            get { return currentTargetTemp; }
            set
            {
                currentTargetTemp = value;
                RaisePropertyChanged("CurrentTargetTemp");
            }
        }

        /// <summary>
        /// The getter and setter use the isRedAnalogHeaterParams field.
        /// </summary>
        public bool IsReadAnalogHeaterParams
        {
            get { return isRedAnalogHeaterParams; }
            set
            {
                isRedAnalogHeaterParams = value;
                RaisePropertyChanged("IsReadAnalogHeaterParams");
            }
        }

        public float CurrentMaxTargetTemp
        {
            get { return currentMaxTargetTemp; }
            set
            {
                currentMaxTargetTemp = value;
                RaisePropertyChanged("CurrentMaxTargetTemp");
            }
        }

        public float CurrentPValue
        {
            get { return currentPValue; }
            set
            {
                currentPValue = value;
                RaisePropertyChanged("CurrentPValue");
            }
        }

        public float CurrentIValue
        {
            get { return currentIValue; }
            set
            {
                currentIValue = value;
                RaisePropertyChanged("CurrentIValue");
            }
        }

        public float CurrentDValue
        {
            get { return currentDValue; }
            set
            {
                currentDValue = value;
                RaisePropertyChanged("CurrentDValue");
            }
        }

        public bool CurrentAutoCtrl
        {
            get { return curerntAutoCtrl; }
            set
            {
                curerntAutoCtrl = value;
                RaisePropertyChanged("CurrentAutoCtrl");
            }
        }

        public float CurrentCoefA
        {
            get { return currentCoefA; }
            set
            {
                currentCoefA = value;
                RaisePropertyChanged("CurrentCoefA");
            }
        }

        public float CurrentCoefB
        {
            get { return currentCoefB; }
            set
            {
                currentCoefB = value;
                RaisePropertyChanged("CurrentCoefB");
            }
        }

        public float CurrentActualTargetTemp
        {
            get { return currentActualTargetTemp; }
            set
            {
                currentActualTargetTemp = value;
                RaisePropertyChanged("CurrentActualTargetTemp");
            }
        }

        public float CurrentCtrlRate
        {
            get { return currentCtrlRate; }
            set
            {
                currentCtrlRate = value;
                RaisePropertyChanged("CurrentCtrlRate");
            }
        }

        public float CurrentTemp
        {
            get { return currentTemp; }
            set
            {
                currentTemp = value;
                RaisePropertyChanged("CurrentTemp");
            }
        }

        public float CurrentAlarmTemp
        {
            get { return currentAlarmTemp; }
            set
            {
                currentAlarmTemp = value;
                RaisePropertyChanged("CurrentAlarmTemp");
            }
        }

        public ThermoSensorStatus CurrentStatus
        {
            get { return currentStatus; }
            set
            {
                currentStatus = value;
                RaisePropertyChanged("CurrentStatus");
            }
        }

        /// <summary>
        /// Gates SetSensorParamCommand.
        /// </summary>
        public bool IsReadSensorParams
        {
            get { return isReadSensorParams; }
            set
            {
                isReadSensorParams = value;
                RaisePropertyChanged("IsReadSensorParams");
            }
        }

        public CQV.ThermoBoardID SelectedThermoBoardID
        {
            get
            {
                return selectedThermoBoardID;
            }
            set
            {
                selectedThermoBoardID = value;
                RaisePropertyChanged("SelectedThermoBoardID");
            }
        }

        /// <summary>
        /// Gates SetCommonParamCommand.
        /// </summary>
        public bool IsReadCommonParams
        {
            get { return isReadCommonParams; }
            set
            {
                isReadCommonParams = value;
                RaisePropertyChanged("IsReadCommonParams");
            }
        }

        public float CurrentOffsetTemp
        {
            get { return currentOffsetTemp; }
            set
            {
                currentOffsetTemp = value;
                RaisePropertyChanged("CurrentOffsetTemp");
            }
        }

        public string BoardRev
        {
            get { return boardRev; }
            set
            {
                boardRev = value;
                RaisePropertyChanged("BoardRev");
            }
        }

        public int CurrentOuterTempCh
        {
            get { return currentOuterTempCh; }
            set
            {
                currentOuterTempCh = value;
                RaisePropertyChanged("CurrentOuterTempCh");
            }
        }

        public string SlaveRev
        {
            get { return slaveRev; }
            set
            {
                slaveRev = value;
                RaisePropertyChanged("SlaveRev");
            }
        }

        private float extResistance;

        /// <summary>
        /// A value of 0 tells SetCommonParameter to skip the resistance write, and
        /// GetCommonParameter resets it to 0 after each read.
        /// </summary>
        public float ExtResistance
        {
            get { return extResistance; }
            set
            {
                extResistance = value;
                RaisePropertyChanged("ExtResistance");
            }
        }

        private string firmVer;

        public string FirmVer
        {
            get { return firmVer; }
            set
            {
                firmVer = value;
                RaisePropertyChanged("FirmVer");
            }
        }

        private float intResistance;

        /// <summary>
        /// The setter is private, so this value changes only through reads from the board in
        /// GetCommonParameter and SetCommonParameter.
        /// </summary>
        public float IntResistance
        {
            get { return intResistance; }
            private set
            {
                intResistance = value;
                RaisePropertyChanged("IntResistance");
            }
        }

        /// <summary>
        /// Reads ten heater values in order. The read flag is set only after all of them succeed.
        /// After a failure, the values read before it stay shown, and the error dialog shows the
        /// inner exception's message when there is one.
        /// </summary>
        private void GetHeaterParameter()
        {
            try
            {
                this.CurrentTargetTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetTargetTemp(SelectedAnalogHeater);
                this.CurrentMaxTargetTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetMaxTargetTemp(SelectedAnalogHeater);
                this.CurrentPValue = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetParameterP(SelectedAnalogHeater);
                this.CurrentIValue = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetParameterI(SelectedAnalogHeater);
                this.CurrentDValue = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetParameterD(SelectedAnalogHeater);
                this.CurrentAutoCtrl = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetAutoControl(SelectedAnalogHeater) == OnOff.ON;
                this.CurrentCoefA = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetCoefA(SelectedAnalogHeater);
                this.CurrentCoefB = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetCoefB(SelectedAnalogHeater);
                this.CurrentActualTargetTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetActualTargetTemp(SelectedAnalogHeater);
                this.CurrentCtrlRate = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetControlRate(SelectedAnalogHeater);
                // The last step, so a failed read leaves the write and toggle commands disabled
                // when nothing has been read before.
                this.IsReadAnalogHeaterParams = true;
            }
            catch (Exception ex)
            {
                // Every device handler here shows the inner exception's message when there is one,
                // and the outer message otherwise, instead of rethrowing.
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes seven values without reading them back. Auto control is not among them, since it
        /// has its own toggle. A failure stops at that write, and the earlier writes stay applied.
        /// </summary>
        private void SetHeaterParameter()
        {
            try
            {
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetTargetTemp(SelectedAnalogHeater, CurrentTargetTemp);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetMaxTargetTemp(SelectedAnalogHeater, CurrentMaxTargetTemp);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetParameterP(SelectedAnalogHeater, CurrentPValue);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetParameterI(SelectedAnalogHeater, CurrentIValue);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetParameterD(SelectedAnalogHeater, CurrentDValue);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetCoefA(SelectedAnalogHeater, CurrentCoefA);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetCoefB(SelectedAnalogHeater, CurrentCoefB);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The requested state comes from CurrentAutoCtrl at the time of the call.
        /// </summary>
        private void SwitchHeaterAutoCtrl()
        {
            try
            {
                if (!CurrentAutoCtrl)
                {
                    EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetAutoControl(SelectedAnalogHeater, OnOff.OFF);
                }
                else
                {
                    EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.SetAutoControl(SelectedAnalogHeater, OnOff.ON);
                }
                // Reading the state back makes the checkbox show what the device actually holds,
                // even if it did not accept the write.
                this.CurrentAutoCtrl = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlHeater.GetAutoControl(SelectedAnalogHeater) == OnOff.ON;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads the selected sensor's temperature, together with its status through the ref
        /// argument, and its alarm temperature. The read flag is set only when all three succeed.
        /// </summary>
        private void GetSensorParameter()
        {
            try
            {
                // Initialised because the ref parameter must be assigned before it is passed.
                ThermoSensorStatus thermoSensorStatus = ThermoSensorStatus.UnKnown;
                CurrentTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureContorolSensor.GetCurrentTemp(SelectedSensor, ref thermoSensorStatus);
                CurrentStatus = thermoSensorStatus;
                CurrentAlarmTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureContorolSensor.GetAlarmTemp(SelectedSensor);
                this.IsReadSensorParams = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Of the sensor values, only the alarm temperature is written.
        /// </summary>
        private void SetSensorParameter()
        {
            try
            {
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureContorolSensor.SetAlarmTemp(SelectedSensor, CurrentAlarmTemp);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads every common value for the selected board in order. The read flag is set only when
        /// all of them succeed.
        /// </summary>
        private void GetCommonParameter()
        {
            try
            {
                CurrentOffsetTemp = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetTempOffset(this.selectedThermoBoardID);
                CurrentOuterTempCh = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureContorolSensor.GetOuterTempCh(this.selectedThermoBoardID);
                this.IntResistance = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetInternalStdResistance(this.selectedThermoBoardID);
                // Item1 is shown as the slave revision and Item2 as the board revision.
                Tuple<string, string> revision = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetBoardRevision(this.selectedThermoBoardID);
                SlaveRev = revision.Item1;
                BoardRev = revision.Item2;
                FirmVer = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetVersion(this.selectedThermoBoardID);
                // Resets the field to 0, so SetCommonParameter sends no external reference
                // resistance unless it is edited first.
                this.ExtResistance = 0.0f;
                this.IsReadCommonParams = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes the offset and the outer channel, writes the resistance only when one was
        /// entered, then reads the internal resistance back so the display shows the board's value.
        /// </summary>
        private void SetCommonParameter()
        {
            try
            {
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.SetTempOffset(this.selectedThermoBoardID, CurrentOffsetTemp);
                EnvironmentInspectionModel.DeviceManager.DeviceTemperatureContorolSensor.SetOuterTempCh(this.selectedThermoBoardID, CurrentOuterTempCh);
                // A zero value, which GetCommonParameter always leaves after a read, skips the
                // write. For example, entering 100 sends 100, and leaving 0 sends nothing.
                if (this.ExtResistance != 0)
                {
                    EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.SetInternalStdResistance(this.selectedThermoBoardID, this.ExtResistance);
                }
                // Read back on every successful save, whether or not a resistance was written.
                this.IntResistance = EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.GetInternalStdResistance(this.selectedThermoBoardID);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Saves only the selected board and only after OK. The prompt shows the board's enum value
        /// cast to int.
        /// </summary>
        private void SaveMemory()
        {
            try
            {
                // Both the dialog and the save are inside the try, so a device failure shows an
                // error dialog instead of escaping the command.
                if (System.Windows.MessageBox.Show("Would you like to save to thermo-board #" + ((int)SelectedThermoBoardID).ToString() + " ?", "Confirmation.", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.OK)
                {
                    EnvironmentInspectionModel.DeviceManager.DeviceTemperatureControlBoard.SaveMemory(this.selectedThermoBoardID);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show((ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                "Exception",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// 開く
        /// </summary>
        public void Open()
        {
            // Reopens the main device port only when it is closed, so repeated calls are harmless.
            // Close below is likewise conditional.
            if (!EnvironmentInspectionModel.DeviceManager.RemoteDevice.IsOpened)
            {
                EnvironmentInspectionModel.DeviceManager.RemoteDevice.ReOpen();
            }
        }
        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            if (EnvironmentInspectionModel.DeviceManager.RemoteDevice.IsOpened)
            {
                EnvironmentInspectionModel.DeviceManager.RemoteDevice.Close();
            }
        }
        /// <summary>
        /// 通信状態の確認
        /// </summary>
        public bool CheckConnection()
        {
            // Checks the main device port by attempting a GetSystemVersion call through
            // ComPortChecker. On success, InitializeParameter loads the displayed values from the
            // device.
            Devices.DevicesCommunication.ComPortChecker checkDevice = new Devices.DevicesCommunication.ComPortChecker();

            //Serialの設定
            checkDevice.SerialDevice = EnvironmentInspectionModel.DeviceManager.RemoteDevice;
            // The action is what ComPortChecker runs as its communication attempt.
            checkDevice.TryCommunication = new Action(() =>
            {
                EnvironmentInspectionModel.DeviceManager.DeviceUtility.GetSystemVersion();
            });

            // Parameters are loaded only after the check passes, so no device reads happen on a
            // port that does not answer.
            if (checkDevice.CheckConnection())
            {
                this.InitializeParameter();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same check pattern as CheckConnection, but on the board port with a GetTemperature
        /// attempt. It loads no parameters, and SetComInfo uses its result to set the button
        /// states.
        /// </summary>
        private bool CheckEMTConnection()
        {
            Devices.DevicesCommunication.ComPortChecker checkDevice = new Devices.DevicesCommunication.ComPortChecker();

            //Serialの設定
            checkDevice.SerialDevice = EnvironmentInspectionModel.DeviceManager.RemoteDeviceForChakerBoard;
            checkDevice.TryCommunication = new Action(() =>
            {
                EnvironmentInspectionModel.DeviceManager.DeviceChakerBoard.GetTemperature();
            });

            if (checkDevice.CheckConnection())
            {
                return true;
            }
            return false;
        }
        
        public void AbortDevice()
        {
        }

        #endregion

    }
}
