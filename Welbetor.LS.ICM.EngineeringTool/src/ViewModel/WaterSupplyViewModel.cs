/*
 * Exposes bindable properties and commands that drive the water-immersion lens, objective
 * revolver, Z motor, solenoid valve, water pump and water-supply devices through the injected
 * device manager. The lens 5 and lens 6 selection flags decide which lens, valve port and revolver
 * position most commands act on. GetWaterImmersionParameter and SetWaterImmersionParameter copy
 * timing, syringe and loop settings between the device and the properties, for the selected lens
 * and SelectedMode. The two humidification commands run timed polling loops on a ProgressDialog
 * worker thread. Open, Close and CheckConnection serve IComPortChangable for serial port handling.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.EngineeringTool.View;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class WaterSupplyViewModel : ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// Length in seconds of each valve-port phase of HumidificationCleanup, which runs PortA
        /// then PortB, 240 seconds in all. HumidificationSetup does not read it; its 120-second
        /// limit is a separate literal.
        /// </summary>
        private int HumidificationCleanupTimeSec { get; } = 120;

        public WaterSupplyViewModel(IDeviceManageable device)
        {
            this.DeviceManager = device;
            // The `as` cast leaves this null when the device lacks the extended interface. Every
            // command except WaterImmersionSetup's sibling-free SelectedLens Z moves dereferences
            // it, so those commands need a device that implements IExtendedDeviceManageable.
            this.ExtendedDeviceManager = device as IExtendedDeviceManageable;
        }

        public IDeviceManageable DeviceManager { get; set; }
        public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

        private string waterImmersionStatus = string.Empty;
        public string WaterImmersionStatus 
        {
            get { return waterImmersionStatus; }
            // Filled by the WaterImmersionGetStatus command with the text from
            // GetWaterImmersionStatus.
            set { waterImmersionStatus = value; RaisePropertyChanged("WaterImmersionStatus"); }
        }

        private bool isObjectLens5Select;
        public bool IsObjectLens5Select
        {
            get { return isObjectLens5Select; }
            set 
            { 
                isObjectLens5Select = value; 
                RaisePropertyChanged("IsObjectLens5Select");
                // Recomputed from both backing fields, not from value, so clearing lens 5 while
                // lens 6 stays selected still leaves this true.
                IsAnyObjectLensSelected = isObjectLens5Select || isObjectLens6Select;
            }
        }
        
        private bool isObjectLens6Select;
        public bool IsObjectLens6Select
        {
            get { return isObjectLens6Select; }
            set 
            { 
                isObjectLens6Select = value; 
                RaisePropertyChanged("IsObjectLens6Select");
                // Same recomputation as in IsObjectLens5Select, so both setters keep
                // IsAnyObjectLensSelected equal to the OR of the two flags.
                IsAnyObjectLensSelected = isObjectLens5Select || isObjectLens6Select;
            }
        }

        private bool isAnyObjectLensSelected;
        public bool IsAnyObjectLensSelected
        {
            get { return isAnyObjectLensSelected; }
            set { isAnyObjectLensSelected = value; RaisePropertyChanged("IsAnyObjectLensSelected"); }
        }

        /// <summary>
        /// Maps each syringe action mode to display text. The key chosen in the UI lands in
        /// SelectedMode, which the mode-specific parameter reads and writes use.
        /// </summary>
        private Dictionary<WILSyringeActionMode, string> _modelList =
           new Dictionary<WILSyringeActionMode, string>
           {
                { WILSyringeActionMode.MechanismReady, "Preparing for water immersion unit" },
                { WILSyringeActionMode.LensReady, "Preparing for water immersion lens" },

                { WILSyringeActionMode.Normal, "Water filling on lens (Normal)" },
                { WILSyringeActionMode.SampleFrame, "Water filling on lens (Sample frame)" },
                { WILSyringeActionMode.Refill, "Water filling on lens periodically" },
                { WILSyringeActionMode.Disposal, "Drain water on lens" },

                { WILSyringeActionMode.LensCleanUp, "Clean up water on water immersion lens" },
                { WILSyringeActionMode.MechanismCleanUp, "Clean up water on water immersion unit" },
           };
        public Dictionary<WILSyringeActionMode, string> ModelList
        {
            get { return _modelList; }
            set { _modelList = value; RaisePropertyChanged("ModelList"); }
        }

        /// <summary>
        /// Starts at MechanismReady, so parameter reads before any selection use that mode's
        /// settings.
        /// </summary>
        WILSyringeActionMode selectedMode = WILSyringeActionMode.MechanismReady;
        public WILSyringeActionMode SelectedMode
        {
            get { return selectedMode;}
            set { selectedMode = value; RaisePropertyChanged("SelectedMode");}
        }
        
        /// <summary>
        /// FillInterval, EjectInterval and EjectDurat hold whole seconds; the device side works in
        /// milliseconds and the parameter commands convert by 1000.
        /// </summary>
        private int fillInterval;
        public int FillInterval
        {
            get { return fillInterval;}
            set { fillInterval = value; RaisePropertyChanged("FillInterval");}
        }

        private int ejectInterval;
        public int EjectInterval
        {
            get { return ejectInterval;}
            set { ejectInterval = value; RaisePropertyChanged("EjectInterval");}
        }
        
        private int ejectDurat;
        public int EjectDurat
        {
            get { return ejectDurat; }
            set { ejectDurat = value; RaisePropertyChanged("EjectDurat");}
        }

        private int waterSupplySyringeVol;
        public int WaterSupplySyringeVol
        {
            get { return waterSupplySyringeVol; }
            set { waterSupplySyringeVol = value; RaisePropertyChanged("WaterSupplySyringeVol");}
        }

        private int drainageSyringeVol;
        public int DrainageSyringeVol
        {
            get { return drainageSyringeVol;}
            set { drainageSyringeVol = value; RaisePropertyChanged("DrainageSyringeVol");}
        }

        /// <summary>
        /// Maps each syringe speed to display text, for the supply and drainage speed selections
        /// below.
        /// </summary>
        private Dictionary<MotorSpeed, string> _syringeSpeedList =
           new Dictionary<MotorSpeed, string>
           {
                { MotorSpeed.Origin, "Return to origin" },
                { MotorSpeed.Low, "Low speed" },
                { MotorSpeed.Middle, "Middle speed" },
                { MotorSpeed.Fast, "Fast speed" },
           };
        public Dictionary<MotorSpeed, string> SyringeSpeedList
        {
            get { return _syringeSpeedList; }
            set { _syringeSpeedList = value; RaisePropertyChanged("SyringeSpeedList"); }
        }

        private MotorSpeed waterSupplySelectedSyringeSpeed;
        public MotorSpeed WaterSupplySelectedSyringeSpeed
        {
            get { return waterSupplySelectedSyringeSpeed;}
            set { waterSupplySelectedSyringeSpeed = value; RaisePropertyChanged("WaterSupplySelectedSyringeSpeed");}
        }

        private MotorSpeed drainageSelectedSyringeSpeed;
        public MotorSpeed DrainageSelectedSyringeSpeed
        {
            get { return drainageSelectedSyringeSpeed; }
            set { drainageSelectedSyringeSpeed = value; RaisePropertyChanged("DrainageSelectedSyringeSpeed");}
        }

        /// <summary>
        /// CtrlLoop, LoopInterval, SupplySyringeDelay and EndDelay pass to and from the device
        /// unscaled, per lens and SelectedMode.
        /// </summary>
        private int ctrlLoop;
        public int CtrlLoop
        {
            get { return ctrlLoop; }
            set { ctrlLoop = value; RaisePropertyChanged("CtrlLoop");}
        }

        private int loopInterval;
        public int LoopInterval
        {
            get { return loopInterval; }
            set { loopInterval = value; RaisePropertyChanged("LoopInterval");}
        }

        private int supplySyringeDelay;
        public int SupplySyringeDelay
        {
            get { return supplySyringeDelay; }
            set { supplySyringeDelay = value; RaisePropertyChanged("SupplySyringeDelay");}
        }

        private int endDelay;
        public int EndDelay
        {
            get { return endDelay; }
            set { endDelay = value; RaisePropertyChanged("EndDelay");}
        }

        private RelayCommand waterImmersionSetup;
        public ICommand WaterImmersionSetup
        {
            get
            {
                // Each command is built on first access and cached in its backing field. Every
                // CanExecute delegate in this class returns true, so enabling is left to the view.
                return waterImmersionSetup ?? (waterImmersionSetup = new RelayCommand(new Action(() =>
                {
                    bool resume = true;
                    WILCondition setupState = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSetupState();
                    // SUSPENDED or Undefined must first settle to DISABLE through
                    // DoWaterSetupSuspended. A false result means DISABLE never appeared within
                    // the retry window, and the ENABLE request below is skipped.
                    if (setupState == WILCondition.SUSPENDED || setupState == WILCondition.Undefined)
                    {
                        resume = DoWaterSetupSuspended(setupState);
                    }
                    else if (setupState == WILCondition.ENABLE)
                    {
                        // Already enabled: nothing is sent. DISABLE and READY fall through with
                        // resume still true and go straight to the ENABLE request.
                        return;
                    }
                    if (resume)
                    {
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetSetupState(WILCondition.ENABLE);
                    }
                }), new Func<bool>(() =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand waterImmersionCleanup;
        public ICommand WaterImmersionCleanup
        {
            get
            {
                return waterImmersionCleanup ?? (waterImmersionCleanup = new RelayCommand(new Action(() =>
                {
                    bool resume = true;
                    WILCondition setupState = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSetupState();
                    // Same settling step as setup, but there is no early return, so DISABLE is
                    // sent even when the state is already DISABLE.
                    if (setupState == WILCondition.SUSPENDED || setupState == WILCondition.Undefined)
                    {
                        resume = DoWaterSetupSuspended(setupState);
                    }
                    if (resume)
                    {
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetSetupState(WILCondition.DISABLE);
                    }
                }), new Func<bool>(() =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand waterImmersionGetStatus;
        public ICommand WaterImmersionGetStatus
        {
            get
            {
                return waterImmersionGetStatus ?? (waterImmersionGetStatus = new RelayCommand(new Action(() =>
                {
                    // The WILCondition is cast to int so GetWaterImmersionStatus can map it to
                    // text.
                    int status = (int)ExtendedDeviceManager.DeviceWaterImmersionLens.GetSetupState();
                    WaterImmersionStatus = GetWaterImmersionStatus(status);
                }), new Func<bool>(() =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand<string> selectedLens;
        public ICommand SelectedLens
        {
            get
            {
                // commandParameter is the revolver position as text. int.Parse throws on anything
                // non-numeric, and the Z motor is then left at LENS.
                return selectedLens ?? (selectedLens = new RelayCommand<string>(new Action<string>((commandParameter) =>
                {
                    // The revolver turn is bracketed by Z moves: Z goes to LENS first, the
                    // revolver turns, then Z returns HOME. Reordering these calls changes where Z
                    // sits while the revolver rotates.
                    DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.LENS);
                    ExtendedDeviceManager.DeviceMSRevolverExtended.SetPos(int.Parse(commandParameter));
                    DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.HOME);
                }), new Func<string, bool>((commandParameter) =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand<string> waterImmersionControl;
        public ICommand WaterImmersionControl
        {
            get
            {
                return waterImmersionControl ?? (waterImmersionControl = new RelayCommand<string>(new Action<string>((commandParameter) =>
                {
                    // Lens 5 wins when both flags are set. With neither set the expression is a
                    // null WIL?, and .Value throws InvalidOperationException, so one lens must be
                    // selected.
                    WIL wil = (IsObjectLens5Select ? WIL.WaterImmersionLens1 : (IsObjectLens6Select ? WIL.WaterImmersionLens2 : (WIL?)null)).Value;
                    // "0", "1" and "2" select NONE, Drain and Insert. Any other parameter sends
                    // nothing.
                    if (commandParameter == "0")
                    {
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetActionMode(wil, WILActionMode.NONE);
                    }
                    else if (commandParameter == "1")
                    {
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetActionMode(wil, WILActionMode.Drain);
                    }
                    else if (commandParameter == "2")
                    {
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetActionMode(wil, WILActionMode.Insert);
                    }
                }), new Func<string, bool>((commandParameter) =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand<string> drainage;
        public ICommand Drainage
        {
            get
            {
                return drainage ?? (drainage = new RelayCommand<string>(new Action<string>((commandParameter) =>
                {
                    // "0" points the humidification valve channel at the selected lens's port and
                    // then turns the ejector on; "1" only turns the ejector off and leaves the
                    // valve where it is.
                    if (commandParameter == "0")
                    {
                        // Any state other than lens 5 selected, including no lens selected, picks
                        // PortB.
                        SolenoidValvePort port = IsObjectLens5Select ? SolenoidValvePort.PortA : /*if objLens6 selected*/ SolenoidValvePort.PortB;
                        ExtendedDeviceManager.DeviceSolenoidValve.SetPos(SolenoidValveCh.Humidification, port);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetEjectorState(OnOff.ON);
                    }
                    else if (commandParameter == "1")
                    {
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetEjectorState(OnOff.OFF);
                    }
                }), new Func<string, bool>((commandParameter) =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand getWaterImmersionParameter;
        public ICommand GetWaterImmersionParameter
        {
            get
            {
                return getWaterImmersionParameter ?? (getWaterImmersionParameter = new RelayCommand(new Action(() =>
                {
                    // Revolver position 5 or 6 from the selection flags, with 5 winning if both
                    // are set. With neither set, position 0 is passed to GetObjType.
                    int currentPos = IsObjectLens5Select ? 5 : (IsObjectLens6Select ? 6 : 0);
                    int lensType = (int)ExtendedDeviceManager.DeviceMSRevolverExtended.GetObjType(currentPos);

                    // An object type outside GetLens's three codes yields default, and the whole
                    // read is skipped, leaving the properties unchanged.
                    WILMgnification lens = GetLens(lensType);
                    if (lens != default(WILMgnification))
                    {
                        int waterFillingInterval = ExtendedDeviceManager.DeviceWaterImmersionLens.GetWateringTimeInterval(lens);
                        // Integer division truncates, for example 2500 ms becomes 2 s. A later
                        // SetWaterImmersionParameter writes back 2000 ms, so sub-second parts are
                        // lost on a round trip.
                        FillInterval = waterFillingInterval / 1000;

                        int dischargeInterval = ExtendedDeviceManager.DeviceWaterImmersionLens.GetWaterDisposalTimeInterval(lens);
                        EjectInterval = dischargeInterval / 1000;

                        int dischargeTime = ExtendedDeviceManager.DeviceWaterImmersionLens.GetWaterDisposalDurations(lens);
                        EjectDurat = dischargeTime / 1000;

                        // From here on, values are per lens and per SelectedMode. The first three
                        // are per lens only, so changing SelectedMode affects just these.
                        WaterSupplySyringeVol = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSyringeMovement(Syringe.SupplySide, lens, selectedMode);
                        DrainageSyringeVol = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSyringeMovement(Syringe.DrainageSide, lens, selectedMode);

                        WaterSupplySelectedSyringeSpeed = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSyringeSpeed(Syringe.SupplySide, lens, selectedMode);
                        DrainageSelectedSyringeSpeed = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSyringeSpeed(Syringe.DrainageSide, lens, selectedMode);

                        CtrlLoop = ExtendedDeviceManager.DeviceWaterImmersionLens.GetLoopCount(lens, selectedMode);
                        LoopInterval = ExtendedDeviceManager.DeviceWaterImmersionLens.GetLoopTimeInterval(lens, selectedMode);

                        SupplySyringeDelay = ExtendedDeviceManager.DeviceWaterImmersionLens.GetWaterSupplySyrineStartupDelay(lens, selectedMode);
                        EndDelay = ExtendedDeviceManager.DeviceWaterImmersionLens.GetEndDelay(lens, selectedMode);
                    }
                }), new Func<bool>(() =>
                {
                    return true;

                })));
            }
        }

        private RelayCommand setWaterImmersionParameter;
        public ICommand SetWaterImmersionParameter
        {
            get
            {
                return setWaterImmersionParameter ?? (setWaterImmersionParameter = new RelayCommand(new Action(() =>
                {
                    // Resolves the target lens exactly as GetWaterImmersionParameter does, so a
                    // read followed by a write hits the same lens while the selection is
                    // unchanged.
                    int currentPos = IsObjectLens5Select ? 5 : (IsObjectLens6Select ? 6 : 0);
                    int lensType = (int)ExtendedDeviceManager.DeviceMSRevolverExtended.GetObjType(currentPos);

                    WILMgnification lens = GetLens(lensType);
                    if (lens != default(WILMgnification))
                    {
                        // Seconds are scaled back to milliseconds. For example, FillInterval 3 is
                        // sent as 3000. A large value can overflow int here, because the
                        // multiplication is unchecked by default.
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetWateringTimeInterval(lens, FillInterval * 1000);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetWaterDisposalTimeInterval(lens, EjectInterval * 1000);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetWaterDisposalDurations(lens, EjectDurat * 1000);

                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetSyringeMovement(Syringe.SupplySide, lens, selectedMode, WaterSupplySyringeVol);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetSyringeMovement(Syringe.DrainageSide, lens, selectedMode, DrainageSyringeVol);

                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetSyringeSpeed(Syringe.SupplySide, lens, selectedMode, WaterSupplySelectedSyringeSpeed);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetSyringeSpeed(Syringe.DrainageSide, lens, selectedMode, DrainageSelectedSyringeSpeed);

                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetLoopCount(lens, selectedMode, CtrlLoop);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetLoopTimeInterval(lens, selectedMode, LoopInterval);

                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetWaterSupplySyrineStartupDelay(lens, selectedMode, SupplySyringeDelay);
                        ExtendedDeviceManager.DeviceWaterImmersionLens.SetEndDelay(lens, selectedMode, EndDelay);
                    }
                }), new Func<bool>(() =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand humidificationSetup;
        public ICommand HumidificationSetup
        {
            get
            {
                return humidificationSetup ?? (humidificationSetup = new RelayCommand(new Action(() =>
                {
                    // Captured on the UI thread before the dialog is built, so the elapsed time
                    // also counts dialog setup and worker startup.
                    DateTime startTime = DateTime.Now;

                    ProgressDialog crdialog = new ProgressDialog("Setting up in progress.", false, true);
                    crdialog.Owner = Application.Current.MainWindow;
                    crdialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The loop runs on the dialog's BackgroundWorker. Status updates go through
                    // crdialog, and cancellation arrives as CancellationPending.
                    crdialog.RunWorkerThread(new DoWorkEventHandler((worker, args) =>
                    {
                        BackgroundWorker backgroundWorker = (BackgroundWorker)worker;
                        // Channel 17 is set to PortA before the pump starts. The pump is switched
                        // off after the loop on every exit path: success, timeout or cancel.
                        ExtendedDeviceManager.DeviceSolenoidValve.SetPos(SolenoidValveCh.Ch_17, SolenoidValvePort.PortA);
                        ExtendedDeviceManager.DeviceWaterSupply.SetWaterPump(OnOff.ON);
                        int finishStatisfiedCount = 0;
                        int endTimeSec = 0;
                        // Finishing needs 60 consecutive OFF readings of sensor P_18. Any ON
                        // reading resets the count to 0. At about 500 ms per iteration, 60
                        // readings take roughly 30 seconds.
                        while (finishStatisfiedCount < 60)
                        {
                            TimeSpan elapsedTime = DateTime.Now - startTime;
                            TimeSpan statisfiedTime = TimeSpan.Zero;
                            string statisfiedTimeString = string.Empty;

                            OnOff level = ExtendedDeviceManager.DeviceSystemUtility.GetDigitalSensorState(DigitalSensor.P_18);
                            if (level == OnOff.OFF)
                            {
                                finishStatisfiedCount++;
                                // While the sensor reads OFF, the shown time is the total elapsed
                                // since startTime, not the length of the current OFF streak.
                                statisfiedTimeString = elapsedTime.ToString("mm\\:ss");
                            }
                            else if (level == OnOff.ON)
                            {
                                finishStatisfiedCount = 0;
                                statisfiedTime = TimeSpan.FromSeconds(0);
                                statisfiedTimeString = statisfiedTime.ToString("mm\\:ss");
                            }

                            // This check runs after the counter update. If the 60th OFF reading
                            // and the 120-second mark coincide, the loop breaks with a full count,
                            // and the timeout message below is not shown.
                            if (elapsedTime.TotalSeconds >= 120 || backgroundWorker.CancellationPending)
                            {
                                endTimeSec = (int)elapsedTime.TotalSeconds;
                                break;
                            }
                            else
                            {
                                // The "30" is a fixed literal and matches the 60 readings × 500 ms
                                // finish rule above. Changing either the count or the sleep leaves
                                // this text unchanged.
                                string status = "Finished in " + "30" + " seconds." + statisfiedTimeString;
                                crdialog.UpdateStatus(status);
                                Thread.Sleep(500);
                            }
                        }
                        ExtendedDeviceManager.DeviceWaterSupply.SetWaterPump(OnOff.OFF);
                        // The error appears only when the 120-second limit ended the loop without
                        // a full count. For example, a cancel at 45 s gives endTimeSec 45 and no
                        // message, and a normal finish leaves endTimeSec at 0.
                        if (finishStatisfiedCount < 60 && endTimeSec >= 120)
                        {
                            MessageBox.Show("Timeout error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }));
                }), new Func<bool>(() =>
                {
                    return true;
                })));
            }
        }

        private RelayCommand humidificationCleanup;
        public ICommand HumidificationCleanup
        {
            get
            {
                return humidificationCleanup ?? (humidificationCleanup = new RelayCommand(new Action(() =>
                {
                    ProgressDialog crdialog = new ProgressDialog("Cleaning up in progress.", false, true);
                    crdialog.Owner = Application.Current.MainWindow;
                    crdialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    // The title is set before the worker starts so the first phase shows PortA.
                    // The worker updates it when it switches to PortB.
                    crdialog.UpdateTitle("Cleaning up in progress. (" + SolenoidValvePort.PortA.ToString() + ")");

                    crdialog.RunWorkerThread(new DoWorkEventHandler((worker, args) =>
                    {
                        DateTime startTime = DateTime.Now;

                        SolenoidValvePort valve = SolenoidValvePort.PortA;

                        ExtendedDeviceManager.DeviceSolenoidValve.SetPos(SolenoidValveCh.Ch_17, valve);
                        ExtendedDeviceManager.DeviceWaterSupply.SetWaterPump(OnOff.ON);

                        BackgroundWorker backgroundWorker = (BackgroundWorker)worker;

                        // Runs until cancellation or the end of the second phase. Elapsed time is
                        // measured from the worker's own startTime for both phases, so phase B
                        // ends at 2 × 120 = 240 s total, not 120 s after the switch.
                        while (!backgroundWorker.CancellationPending)
                        {
                            TimeSpan elapsedTime = DateTime.Now - startTime; ;
                            string elapsedTimeString = elapsedTime.ToString("mm\\:ss");
                            // Always announces the full 240 seconds. The appended time is the
                            // total elapsed since the worker started.
                            string status = "Finished in " + (HumidificationCleanupTimeSec * 2).ToString() + " seconds." + elapsedTimeString;
                            crdialog.UpdateStatus(status);

                            // Happens at most once, because valve becomes PortB. The pump is
                            // stopped and the 1-second pause passes before the valve moves, so the
                            // port is never switched while pumping. That second counts toward
                            // phase B's time.
                            if (valve == SolenoidValvePort.PortA && elapsedTime.TotalSeconds >= HumidificationCleanupTimeSec)
                            {
                                ExtendedDeviceManager.DeviceWaterSupply.SetWaterPump(OnOff.OFF);
                                Thread.Sleep(1000);
                                valve = SolenoidValvePort.PortB;
                                crdialog.UpdateTitle("Cleaning up in progress. (" + valve.ToString() + ")");
                                ExtendedDeviceManager.DeviceSolenoidValve.SetPos(SolenoidValveCh.Ch_17, valve);
                                ExtendedDeviceManager.DeviceWaterSupply.SetWaterPump(OnOff.ON);
                            }

                            // Checked in the same iteration as the switch, but 240 s cannot be
                            // reached at 120 s, so phase B always gets at least one further
                            // iteration.
                            if (valve == SolenoidValvePort.PortB && elapsedTime.TotalSeconds >= HumidificationCleanupTimeSec * 2)
                            {
                                break;
                            }

                            Thread.Sleep(500);
                        }

                        ExtendedDeviceManager.DeviceWaterSupply.SetWaterPump(OnOff.OFF);
                        // A cancel during phase B, or normal completion, returns channel 17 to
                        // PortA. A cancel in phase A needs no reset, because the valve is already
                        // at PortA.
                        if (valve == SolenoidValvePort.PortB)
                        {
                            ExtendedDeviceManager.DeviceSolenoidValve.SetPos(SolenoidValveCh.Ch_17, SolenoidValvePort.PortA);
                        }
                    }));
                }), new Func<bool>(() =>
                {
                    return true;
                })));
            }
        }

        public RelayCommand<string> waterSupply;
        public ICommand WaterSupply
        {
            get
            {
                // "0" turns water-supply auto control on and "1" turns it off. Other parameters do
                // nothing.
                return waterSupply ?? (waterSupply = new RelayCommand<string>(new Action<string>((commandParameter) =>
                {
                    if (commandParameter == "0")
                    {
                        ExtendedDeviceManager.DeviceWaterSupply.SetAutoControl(OnOff.ON);
                    }
                    else if (commandParameter == "1")
                    {
                        ExtendedDeviceManager.DeviceWaterSupply.SetAutoControl(OnOff.OFF);
                    }
                }), new Func<string, bool>((commandParameter) =>
                {
                    return true;
                })));
            }
        }

        /// <summary>
        /// status is the int cast of a WILCondition. -1, 0, 1 and 2 map to fixed names, and any
        /// other value gives an empty string.
        /// </summary>
        private string GetWaterImmersionStatus(int status)
        {
            switch (status)
            {
                case -1:
                    return "SUSPENDED";
                case 0:
                    return "DISABLE";
                case 1:
                    return "READY";
                case 2:
                    return "ENABLE";
                default:
                    return string.Empty;
            }
        }

        private WILMgnification GetLens(int lenstype)
        {
            // default(WILMgnification) (0) is no water-immersion lens: the lens kinds start at 1.
            WILMgnification wilMgnification = default(WILMgnification);

            // Only object type codes 17, 18 and 19 from GetObjType map to a water-immersion lens.
            // For example, 18 yields WIL40xW.
            switch (lenstype)
            {
                case 17:
                    wilMgnification = WILMgnification.WIL20xW;
                    break;
                case 18:
                    wilMgnification = WILMgnification.WIL40xW;
                    break;
                case 19:
                    wilMgnification = WILMgnification.WIL60xW;
                    break;
                default:
                    wilMgnification = default(WILMgnification);
                    break;
            }

            return wilMgnification;
        }

        /// <summary>
        /// Returns true once the setup state reads DISABLE. It polls up to 20 times at 500 ms,
        /// about 10 seconds, and returns false if DISABLE never appears. It blocks the calling
        /// thread, which for the setup and cleanup commands is the UI thread.
        /// </summary>
        private bool DoWaterSetupSuspended(WILCondition setupState)
        {
            int retryCount = 0;
            if(setupState == WILCondition.SUSPENDED)
            {
                // Only SUSPENDED is first reset to Undefined. An Undefined state is polled as is.
                ExtendedDeviceManager.DeviceWaterImmersionLens.SetSetupState(WILCondition.Undefined);
            }
            while (retryCount < 20)
            {
                setupState = ExtendedDeviceManager.DeviceWaterImmersionLens.GetSetupState();
                if (setupState == WILCondition.DISABLE)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
                retryCount++;
            }
            // retryCount stays below 20 only when the break fired. DISABLE on the first poll
            // leaves it at 0 and returns true, while 20 failed polls return false.
            return retryCount < 20;
        }

        public void Open()
        {
            // Reopens the remote device only when it is not already open, so repeated calls are
            // harmless.
            if (!DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }

        }
        public void Close()
        {
            // Closes only an open device. A second call does nothing.
            if (DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.Close();
            }
        }
        public bool CheckConnection()
        {
            // The checker gets the remote device and a probe action that asks for the system
            // version. The result of comPortChecker.CheckConnection is returned unchanged.
            ComPortChecker comPortChecker = new ComPortChecker()
            {
                SerialDevice = DeviceManager.RemoteDevice,
                TryCommunication = new Action(() =>
                {
                    DeviceManager.DeviceUtility.GetSystemVersion();

                })
            };

            if (comPortChecker.CheckConnection())
            {
                return true;
            }

            return false;
        }
    }
}
