/*
 * Drives a live laser power readout and an automatic laser power calibration for the engineering
 * tool. The start, stop and calibrate commands run the blocking device work on a thread-pool task,
 * and progress text, chart points and property notifications are sent back to the UI thread
 * through the dispatcher. Both operations share the isRunMonitor, busy and calibrating flags,
 * which decide whether each command can run and whether the main menu is locked. Before measuring,
 * every entry in LightSources is switched off and the revolver is moved to position 7, and
 * afterwards the revolver position saved at the start is restored. The stop command ends
 * monitoring by clearing isRunMonitor, and during a calibration it also cancels the run through
 * StopedCallback.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Windows.Threading;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using System.Linq;
using System.Windows;
using System.Text;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using System.IO;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public partial class LaserPowerMonitorViewModel : GalaSoft.MvvmLight.ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// Revolver position that ChangeLens moves to before the selected laser is switched on or a
        /// calibration starts.
        /// </summary>
        private const int REVOLVER_POS_7 = 7;

        private Dispatcher dispatcher;
        /// <summary>
        /// Holds the cancel local function only while a calibration runs, and is cleared in that
        /// method's outer finally. StopMonitorCommand calls it, so a stop during calibration waits
        /// until the worker has ended.
        /// </summary>
        private Action StopedCallback;
        private string progressInfo;
        /// <summary>
        /// Loop condition of the monitoring task. StopMonitorCommand and the monitor's finally
        /// clear it, and the Intensity setter reads it to decide whether to apply a new intensity
        /// to the device immediately.
        /// </summary>
        private bool isRunMonitor;
        private bool isWorerBusy;
        /// <summary>
        /// True only while CalibrateLaserPowerAutomaticallyAsync runs; the view sees it inverted
        /// through IsNotCalibrating.
        /// </summary>
        private bool IsCalibrating;
        /// <summary>
        /// The three commands are created lazily in their getters.
        /// ChangeLightSourceControlButtonStatus dereferences all of them, so the getters must have
        /// been read, for example by bindings, before a monitor or calibration starts.
        /// </summary>
        private RelayCommand startMonitorCommand = null;
        private RelayCommand stopMonitorCommand = null;
        private RelayCommand autoCalibrationCommand = null;

        /// <summary>
        /// Adds one RadioButtonData for each Laser in the configuration, keeping its runtime type,
        /// name and LightSourceIndex. It then selects the first entry, so the Single() lookups
        /// elsewhere find exactly one selected source.
        /// </summary>
        public LaserPowerMonitorViewModel(EquipmentConfiguration equip, IDeviceManageable deviceManager, Dispatcher dispatcher)
        {
            this.EquipmentConfiguration = equip;
            foreach (var item in equip.LightSourceList)
            {
                if (item is Laser )
                {
                    this.LightSources.Add(new RadioButtonData() { Type = item.GetType(), Name = item.Name, Index = item.LightSourceIndex });
                }
            }
            // With no lasers configured nothing is selected, and the Single() calls in Intensity
            // and MonitorLaserAsync throw.
            if (this.LightSources.Count != 0)
            {
                this.LightSources.First().IsSelected = true;
            }
            this.DeviceManager = deviceManager;
            this.dispatcher = dispatcher;

        }

        private EquipmentConfiguration EquipmentConfiguration { get; set; }
        public IDeviceManageable DeviceManager { get; set; }

        /// <summary>
        /// Shared intensity for whichever source is switched on. SetDeviceOfLightSource passes it
        /// to a laser as a float and to a lamp rounded to an int.
        /// </summary>
        private decimal intensity = 50;
        private const string UnDefinedValue = "-";

        /// <summary>
        /// The value is stored first and then, while monitoring, applied to the selected source so
        /// the change takes effect at once. Single() throws unless exactly one entry is selected,
        /// even when no monitor is running.
        /// </summary>
        public decimal Intensity
        {
            get { return intensity; }
            set
            {
                intensity = value;
                var rbd = this.LightSources.Where(item => item.IsSelected).Single();

                if (isRunMonitor)
                {
                    this.SetDeviceOfLightSource(rbd.Index, rbd.Type, true);
                }
                RaisePropertyChanged("Intensity");
            }
        }

        private List<RadioButtonData> lightSources = new List<RadioButtonData>();
        public List<RadioButtonData> LightSources
        {
            get { return lightSources; }
            set { lightSources = value; }
        }

        /// <summary>
        /// Runs from StartMonitorCommand as async void. Flags are set on the UI thread. The task
        /// then saves the revolver position, switches all sources off, moves to position 7,
        /// switches on the selected laser and polls its power until isRunMonitor is cleared. The
        /// inner finally switches the laser off and restores the lens on the worker, and the outer
        /// finally resets the flags back on the UI thread.
        /// </summary>
        private async void MonitorLaserAsync()
        {
            try
            {
                // The selected entry is captured once, so the whole run uses the same source even
                // if the selection changes while it runs.
                var rbd = this.LightSources.Where(item => item.IsSelected).Single();

                isRunMonitor = true;
                this.IsWokerBusy = true;
                this.ChangeLightSourceControlButtonStatus();

                this.ProgressInfo = "Preparing...";
                await Task.Run(() =>
                {
                    // Saved before any device change so the inner finally can return the revolver
                    // to it.
                    int pos = DeviceManager.DeviceMSRevolver.GetPos();

                    try
                    {
                        foreach (var rb in this.LightSources)
                        {
                            this.SetDeviceOfLightSource(rb.Index, rb.Type, false);
                        }
                        this.ChangeLens(REVOLVER_POS_7);
                        this.SetDeviceOfLightSource(rbd.Index, rbd.Type, true);

                        Action a = () =>
                            {
                                this.RaisePropertyChanged("IsWokerIdle");
                            };
                        // Property notifications for the view are posted to the UI thread rather
                        // than raised from the worker.
                        Application.Current.Dispatcher.BeginInvoke(a, null);

                        // Takes about ten readings per second: a 100 ms sleep plus the time
                        // GetPower takes. A reading of 12.345 is shown as "12.35", a new line,
                        // then "mW"; the text is blank when LaserCalibrationEnabled is false.
                        while (isRunMonitor)
                        {
                            float power = DeviceManager.DeviceLaserPowerMonitor.GetPower(rbd.Index);

                            Action mp = () =>
                                {
                                    if (this.LaserCalibrationEnabled)
                                    {
                                        this.ProgressInfo = power.ToString("F2") + Environment.NewLine + "mW";
                                    }
                                    else
                                    {
                                        this.ProgressInfo = "";
                                    }
                                };
                            Application.Current.Dispatcher.BeginInvoke(mp, null);
                            Thread.Sleep(100);
                        }

                    }
                    finally
                    {
                        // Runs even if GetPower throws: the laser is switched off first, then the
                        // revolver returns to the saved position.
                        SetDeviceOfLightSource(rbd.Index, rbd.Type, false);
                        this.ChangeLens(pos);
                    }
                });

            }
            finally
            {
                // Runs after the await resumes on the UI thread. Clearing the busy flag re-enables
                // Start and disables Stop.
                isRunMonitor = false;
                this.IsWokerBusy = false;
                this.ProgressInfo = "";
                this.ChangeLightSourceControlButtonStatus();
                this.RaisePropertyChanged("IsWokerIdle");
            }


        }

        /// <summary>
        /// Its member names are stored as the LinearityJudgement string: Init after a reset or
        /// cancel, and OK or NG from UpdateLinearity's threshold check.
        /// </summary>
        private enum ELinearityJudgement
        {
            Init = 0,
            OK = 1,
            NG = 2,
        }

        public string ProgressInfo
        {
            get { return progressInfo; }
            set
            {
                progressInfo = value;
                RaisePropertyChanged("ProgressInfo");
            }
        }

        /// <summary>
        /// completedAction receives (isCompleted, isCanceled, exception). The method installs
        /// cancel as StopedCallback and does the device preparation on the UI thread. It then
        /// awaits the calibration lambda on the thread pool, restores the lens and calls
        /// completedAction. completedAction runs while IsWokerBusy is still true, so the outer
        /// finally resets the flags only after it returns.
        /// </summary>
        private async void CalibrateLaserPowerAutomaticallyAsync(Action<bool, bool, Exception> completedAction)
        {
            var isCanceled = false;

            try
            {
                this.IsWokerBusy = true;
                this.IsCalibrating = true;
                this.ChangeLightSourceControlButtonStatus();

                bool isCompleted = false;
                Exception exception = null;

                this.ProgressInfo = "Preparing...";
                using (AutoResetEvent are = new AutoResetEvent(false))
                using (var tsrc = new CancellationTokenSource())
                {
                    // Called on the UI thread by StopMonitorCommand. It marks the run canceled,
                    // cancels the token and blocks until the worker's finally sets are.
                    void cancel()
                    {
                        isCanceled = true;
                        tsrc.Cancel();
                        are.WaitOne();
                    }

                    var ct = tsrc.Token;
                    this.StopedCallback = cancel;

                    // The finally that sets are lets cancel's WaitOne return on every path the
                    // worker can take: success, failure or cancellation.
                    Action calibration = () =>
                    {
                        try
                        {
                            Action ui = () =>
                            {
                                this.RaisePropertyChanged("IsWokerIdle");
                                this.RaisePropertyChanged("IsNotCalibrating");
                                this.UpdateLinearity(true);
                                this.ResetCalibration();
                                this.InitChart();
                            };
                            // Invoke is used here rather than BeginInvoke. The adjuster is rebuilt
                            // on the UI thread before the worker goes on to use it below. A cancel
                            // aborts the pending call so the worker reaches its finally.
                            Application.Current.Dispatcher.Invoke(ui, DispatcherPriority.Send, ct);

                            // The calibrator fills msg when it fails. The text becomes the message
                            // of an InvalidOperationException, which the catch below hands to
                            // completedAction.
                            string msg = string.Empty;
                            this.adjuster.CancelToken = ct;
                            // The percentage is counter * 100 / totalCount; with integer
                            // arguments, 3 of 8 gives 300 / 8 = 37, shown as "37%".
                            this.adjuster.ProgressChanged = (counter, totalCount) =>
                            {
                                Action a = () =>
                                {
                                    this.ProgressInfo = (counter * 100 / totalCount) + "%";
                                };
                                Application.Current.Dispatcher.BeginInvoke(a, null);
                            };

                            // Uses the calibrator that ResetCalibration rebuilt inside the ui call
                            // above, with the cancellation token assigned to it.
                            if (!this.adjuster.CalibrateLaserPowerAutomatically(ref msg))
                            {
                                throw new InvalidOperationException(msg);
                            }

                            // Sends one chart point per linearity result: intensity, ideal
                            // straight-line value and measured output, each cast to float.
                            foreach (var item in this.adjuster.LinearityResults)
                            {
                                this.UpdateChart((float)item.Intensity_percent, (float)item.IdealStraightLine_mw, (float)item.LinearOutputValue_mw);
                            }

                            {
                                // The file name joins a timestamp in
                                // CV1000DateFormat.FileNameFormat, the tool folder's name and the
                                // light source name, then adds ".csv". isCompleted is set only
                                // after the write returns, so a write failure is reported as an
                                // error.
                                string outputFile = DateTime.Now.ToString(CV1000DateFormat.FileNameFormat)
                                    + "_" + new DirectoryInfo(FolderUtil.GetTool()).Name
                                    + "_" + this.adjuster.LightSourceName
                                    + ".csv";
                                this.adjuster.WriteResultAsCSVFile(outputFile);
                                isCompleted = true;
                            }
                        }
                        finally
                        {
                            are.Set();
                        }
                    };

                    // These device calls run on the UI thread before the await; the saved position
                    // is restored in the finally.
                    int currentPos = this.DeviceManager.DeviceMSRevolver.GetPos();

                    try
                    {
                        // Laser enhancement is set to 0 before the sources are switched off, and
                        // this method does not set it back.
                        this.DeviceManager.DeviceBeam.SetLaserEnhancement(0);
                        foreach (var rb in this.LightSources)
                        {
                            this.SetDeviceOfLightSource(rb.Index, rb.Type, false);
                        }
                        this.ChangeLens(REVOLVER_POS_7);

                        // The task always runs, so are is always set even after an early cancel.
                        // OperationCanceledException is swallowed below.
                        await Task.Run(calibration);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception exs)
                    {
                        // Any other failure, including a failed calibration, is passed to
                        // completedAction; the previous catch keeps cancellations out of it.
                        exception = exs;
                    }
                    finally
                    {
                        // The lens is restored before completedAction, so its message box appears
                        // once the revolver is back in position.
                        this.ChangeLens(currentPos);
                        completedAction(isCompleted, isCanceled, exception);
                    }
                }
            }
            finally
            {
                // StopedCallback is cleared first, so a later stop no longer waits on an event
                // that the using block has already disposed.
                this.StopedCallback = null;

                this.ProgressInfo = "";
                // A canceled run resets the display to "-" and Init; otherwise the calibrator's
                // MaxLinearity result is shown.
                this.UpdateLinearity(isCanceled);
                this.IsWokerBusy = false;
                this.IsCalibrating = false;
                this.ChangeLightSourceControlButtonStatus();
                this.RaisePropertyChanged("IsWokerIdle");
                this.RaisePropertyChanged("IsNotCalibrating");
            }
        }

        /// <summary>
        /// Each lens change moves the Z motor to IZMotor_Pos.Obj first and then turns the revolver
        /// to param.
        /// </summary>
        private void ChangeLens(int param)
        {
            DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.Obj);
            DeviceManager.DeviceMSRevolver.SetPos(param);
        }

        /// <summary>
        /// The setter locks or releases the main tool's menu items through
        /// EngineeringToolViewModel.Current. It raises no notification itself, so callers raise
        /// IsWokerIdle separately.
        /// </summary>
        private bool IsWokerBusy
        {
            get
            {
                return isWorerBusy;
            }
            set
            {
                isWorerBusy = value;
                if (value)
                {
                    EngineeringToolViewModel.Current.LockMenuItem();
                }
                else
                {
                    EngineeringToolViewModel.Current.ReleaseMenuItem();
                }
            }
        }

        private void ChangeLightSourceControlButtonStatus()
        {
            this.startMonitorCommand.RaiseCanExecuteChanged();
            this.stopMonitorCommand.RaiseCanExecuteChanged();
            this.autoCalibrationCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled only when not busy; MonitorLaserAsync is started without awaiting it.
        /// </summary>
        public ICommand StartMonitorCommand
        {
            get
            {
                if (startMonitorCommand == null)
                {
                    startMonitorCommand = new RelayCommand(
                    () =>
                    {
                        this.MonitorLaserAsync();
                    },
                    () =>
                    {
                        return !IsWokerBusy;
                    });
                }
                return startMonitorCommand;

            }
        }

        /// <summary>
        /// Enabled whenever busy, so it also stops a calibration. It clears isRunMonitor, which
        /// ends the monitor loop, and if a calibration runs it calls cancel, which blocks until the
        /// worker ends.
        /// </summary>
        public ICommand StopMonitorCommand
        {
            get
            {
                if (stopMonitorCommand == null)
                {
                    stopMonitorCommand = new RelayCommand(
                    () =>
                    {
                        isRunMonitor = false;

                        if (this.StopedCallback != null)
                        {
                            this.StopedCallback();
                        }

                    },
                    () =>
                    {

                        return IsWokerBusy;
                    });
                }
                return stopMonitorCommand;

            }
        }


        /// <summary>
        /// Compares the exact type against Lamp and Laser and ignores any other type. On: a laser
        /// gets its intensity and then SetSH 1; a lamp is powered and then given (int)(intensity +
        /// 0.5), so 49.5 gives 50 and 49.4 gives 49. Off reverses the order: SetSH 0 or power 0
        /// first, then intensity 0.
        /// </summary>
        private void SetDeviceOfLightSource(int index, Type type, bool isOpen)
        {
            if (type != typeof(Lamp) && type != typeof(Laser))
                return;

            if (isOpen)
            {
                if (type == typeof(Laser))
                {
                    DeviceManager.DeviceBeam.SetIntensity(index, (float)intensity);
                    DeviceManager.DeviceBeam.SetSH(index, 1);
                }
                else if (type == typeof(Lamp))
                {
                    DeviceManager.DeviceBF.SetPower(1);
                    DeviceManager.DeviceBF.SetIntensity((int)(intensity + 0.5m));
                }
            }
            else
            {
                if (type == typeof(Laser))
                {
                    DeviceManager.DeviceBeam.SetSH(index, 0);
                    DeviceManager.DeviceBeam.SetIntensity(index, 0f);
                }
                else if (type == typeof(Lamp))
                {
                    DeviceManager.DeviceBF.SetPower(0);
                    DeviceManager.DeviceBF.SetIntensity(0);
                }
            }
        }

        /// <summary>
        /// Returns null if nothing is selected, if no configured source has the selected index, or
        /// if that source is not exactly a Laser. SingleOrDefault throws if two configured sources
        /// share the index.
        /// </summary>
        private Laser GetCurrentLaser()
        {
            var query = this.LightSources.Where(item => item.IsSelected);

            if (query.Count() < 1)
            {
                return null;
            }

            var lightSource = this.EquipmentConfiguration.LightSourceList
                            .Where(l => l.LightSourceIndex == query.Single().Index)
                            .SingleOrDefault();

            if (lightSource == null || lightSource.GetType() != typeof(Laser))
            {
                return null;
            }
            return lightSource as Laser;
        }


        /// <summary>
        /// Gives each run a fresh calibrator, built from the selected laser's
        /// PowerCalibrationSetting and device handles, so results from an earlier run are dropped.
        /// It needs GetCurrentLaser to return a laser. It is called on the UI thread from the
        /// calibration's ui call.
        /// </summary>
        private void ResetCalibration()
        {
            var laser = this.GetCurrentLaser();
            this.adjuster = new LaserPowerCalibrator()
            {
                WorkingDirectory = FolderUtil.GetCalibrationLogFolder()
                            , MaxPower_mw = Convert.ToDouble(laser.PowerCalibrationSetting.Max)
                            , MinPower_mw = Convert.ToDouble(laser.PowerCalibrationSetting.Min)
                            , MaxTargetPower_mw = Convert.ToDouble(laser.PowerCalibrationSetting.TargetValue)
                            , LightSourceName = laser.Name
                            , LightSourceIndex = laser.LightSourceIndex
                            , AverageCount = laser.PowerCalibrationSetting.MonitorAverageCount
                            , PowerStep_percent = laser.PowerCalibrationSetting.MonitorPowerStep
                            , DeviceBeam = this.DeviceManager.DeviceBeam
                            , DeviceLaserPowerMonitor = this.DeviceManager.DeviceLaserPowerMonitor
                            , DeviceUtility = this.DeviceManager.DeviceUtility
                            ,
                SaveMemoryDelig = delegate ()
                {
                    DeviceManager.DeviceUtility.SaveMemory();
                }
            };

            this.adjuster.SendCommandOfGettingThresh();
        }

        /// <summary>
        /// Enabled when idle and LaserCalibrationEnabled is true. The completion handler checks
        /// canceled first, then an error, then completed. If none applies, it shows an empty
        /// Information message.
        /// </summary>
        public ICommand AutoCalibrationCommand
        {
            get
            {
                if (autoCalibrationCommand == null)
                {
                    autoCalibrationCommand = new RelayCommand(
                    () =>
                    {
                        var msgTitle = "Laser-Power Calibration";
                        Action<bool, bool, Exception> action = (isCompleted, isCanceled, exs) =>
                        {

                            StringBuilder sb = new StringBuilder();
                            MessageBoxImage image = MessageBoxImage.Information;
                            if (isCanceled)
                            {
                                sb.Append("Canceled");
                                image = MessageBoxImage.Information;
                            }
                            else if (exs != null)
                            {
                                // The failure is reported in the message box.
                                sb.Append(exs.Message);
                                image = MessageBoxImage.Error;
                            }
                            else if (isCompleted)
                            {
                                sb.Append("Completed");
                                image = MessageBoxImage.Information;
                            }
                            MessageBox.Show(Application.Current.MainWindow, sb.ToString(), msgTitle, MessageBoxButton.OK, image);

                        };
                        CalibrateLaserPowerAutomaticallyAsync(action);

                    },
                    () =>
                    {
                        return IsWokerIdle
                        && this.LaserCalibrationEnabled;
                    });
                }
                return autoCalibrationCommand;

            }
        }

        /// <summary>
        /// Does nothing without a current laser. Otherwise the value is rounded to one decimal, so
        /// 2.46 is shown as "2.5". The OK/NG check uses the unrounded value and is inclusive: a
        /// maximum of exactly the permission level counts as OK.
        /// </summary>
        private void UpdateLinearity(bool isReset)
        {
            var laser = GetCurrentLaser();
            if (laser == null)
            {
                return;
            }

            if (isReset)
            {
                this.Linearity = UnDefinedValue;
                this.LinearityJudgement = ELinearityJudgement.Init.ToString();
                return;
            }

            Linearity = Math.Round(this.adjuster.MaxLinearity_percent, 1).ToString();

            if (this.adjuster.MaxLinearity_percent <= Convert.ToDouble(laser.PowerCalibrationSetting.LinearityPermissionLevel))
            {
                this.LinearityJudgement = ELinearityJudgement.OK.ToString();
            }
            else
            {
                this.LinearityJudgement = ELinearityJudgement.NG.ToString();
            }
        }

        /// <summary>
        /// Derived from IsWokerBusy and never notified on its own, so each change to the busy flag
        /// is followed by a manual RaisePropertyChanged("IsWokerIdle").
        /// </summary>
        public bool IsWokerIdle
        {
            get
            {
                return !this.IsWokerBusy;
            }
        }

        public bool IsNotCalibrating
        {
            get
            {
                return !this.IsCalibrating;
            }
        }

        private string linearityJudgement = ELinearityJudgement.Init.ToString();
        public string LinearityJudgement
        {
            get { return linearityJudgement; }
            set { this.linearityJudgement = value; RaisePropertyChanged("LinearityJudgement"); }
        }

        private string linearity = UnDefinedValue;
        public string Linearity
        {
            get { return linearity; }
            set { this.linearity = value; RaisePropertyChanged("Linearity"); }
        }

        /// <summary>
        /// Set by the view. UpdateChart and InitChart are called without a null check during
        /// calibration, so both must be assigned before it starts.
        /// </summary>
        public Action<float, float, float> UpdateChart { get; set; }

        public Action<List<ResultOfMeasuringLaserPower>> MassUpdate { get; set; }

        public Action InitChart { get; set; }

        private LaserPowerCalibrator adjuster = new LaserPowerCalibrator();

        private bool laserCalibrationEnabled = true;
        /// <summary>
        /// Raises no change notification. It gates the calibration command and decides whether the
        /// monitor shows the power text.
        /// </summary>
        public bool LaserCalibrationEnabled
        {
            get { return laserCalibrationEnabled; }
            set { laserCalibrationEnabled = value; }
        }

        /// <summary>
        /// Reopens the remote device only when it is closed; Close only closes it when it is open.
        /// </summary>
        public void Open()
        {
            if (DeviceManager.RemoteDevice.IsOpened == false)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }
        }

        public void Close()
        {
            if (DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.Close();
            }
        }

        public bool CheckConnection()
        {
            return this.CheckConnection(true);
        }

        /// <summary>
        /// ComPortChecker uses GetSystemVersion as its trial exchange with the remote device. The
        /// public overload always asks for a message box. The result is the checker's own result.
        /// </summary>
        private bool CheckConnection(bool isShowMessageBox)
        {
            var checker = new ComPortChecker
            {
                SerialDevice = this.DeviceManager.RemoteDevice,
                TryCommunication = () =>
                {
                    // Engineering用client.cppでは GetAfFixs() は的外れのため使用しない
                    this.DeviceManager.DeviceUtility.GetSystemVersion();
                },
                IsShowMessageBox = isShowMessageBox
            };

            var isConnected = checker.CheckConnection();
            if (isConnected == false)
            {
                return false;
            }
            
            return true;
        }
    }
}
