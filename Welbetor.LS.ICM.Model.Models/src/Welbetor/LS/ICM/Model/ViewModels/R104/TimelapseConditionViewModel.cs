/*
 * Backs a time-lapse settings panel. It wraps a TimelapsSetting reached through an alias and
 * exposes its type, interval, iteration count, total period and frame rate as bindable properties.
 * It also keeps an observable list of interval-change events that runs parallel to the setting's
 * own event list. For the Fast type, the frame rate flows from ChangeFPS_Main through
 * CalcDeviceFPS and CheckFPS to a precise rate stored on the setting, and a rounded display rate
 * is set through SetFPS. Host code supplies the channel, the device rate and several callbacks as
 * delegate fields, and must set TimelapsConditionAlias before any member that reads Source.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.FrameWorkService;
using System.Windows;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;


namespace Welbetor.LS.ICM.Model.ViewModels.R104
{
    public class TimelapseConditionViewModel : ViewModelBase
    {
        AliasObject<TimelapsSetting> timelapseConditionAlias;

        public TimelapseConditionViewModel()
        {
            // Subscribed while the collection is still empty, so each event added later has its
            // PropertyChanged hooked by the collection handler.
            ChangeIntervalEvents.CollectionChanged += ChangeIntervalEvents_CollectionChanged;
        }

        public AliasObject<TimelapsSetting> TimelapsConditionAlias
        {
            get
            {
                return this.timelapseConditionAlias;
            }
            set
            {

                this.timelapseConditionAlias = value;
                // The rebuild runs right after the assignment so ChangeIntervalEvents mirrors the
                // new target's TimelapsEventList. It reads Source, so the alias must not be null
                // here.
                CreateChangeIntervalEvents();
            }
        }

        public TimelapsSetting Source
        {
            get
            {
                return this.TimelapsConditionAlias.Target;
            }
        }

        public bool IsFPSCalculationUseTrimmingSize
        {
            get
            {
                SequentialAcquisitionParameter sequentialAcquisitionParameter = AppModel.CurrentInstance?.SettingProvider?.System?.SequentialAcquisitionParameter;
                // False whenever the app model, the setting provider, the system settings or the
                // acquisition parameter is missing.
                return sequentialAcquisitionParameter == null ? false : sequentialAcquisitionParameter.IsFPSCalculationUseTrimmingSize;
            }
        }

        bool isSelectionTimelapseType;
        public bool IsSelectionTimelapseType
        {
            get
            {
                return this.isSelectionTimelapseType;
            }
            set
            {
                this.isSelectionTimelapseType = value;
                RaisePropertyChanged("IsSelectionTimelapseType");
            }
        }

        public ETimelapseSelectType TimelapseSelectType
        {
            get
            {
                return this.Source.TimelapseSelectType;
            }
            set
            {
                // The setting is written first, so the host callback and CheckFPSError below
                // already see the new type. IsFPSSettingEnabled is re-raised alongside it for its
                // bindings.
                this.Source.TimelapseSelectType = value;
                RaisePropertyChanged("TimelapseSelectType");
                RaisePropertyChanged("IsFPSSettingEnabled");
                TimelapseSelectTypeChanged(value);
                HasFPSError = CheckFPSError();
            }
        }
        /// <summary>
        /// Host hook called with every type change. The default is an empty lambda, so callers need
        /// no null check.
        /// </summary>
        public System.Action<ETimelapseSelectType> TimelapseSelectTypeChanged = (ETimelapseSelectType tmode) => { };

        public bool IsEnabledTimelapseSelect
        {
            get
            {
                return true;
            }
        }

        bool isUsingFastTimeLapseEnabled;
        public bool IsUsingFastTimeLapseEnabled
        {
            get
            {
                return this.isUsingFastTimeLapseEnabled;
            }
            set
            {
                this.isUsingFastTimeLapseEnabled = value;
                RaisePropertyChanged("IsUsingFastTimeLapseEnabled");
            }
        }


        public void Initialize()
        {
            // Replays the stored type to the host and hands GetCanFast100Timelaps to the setting
            // as a delegate the setting can call later. Call this only after the alias is set.
            TimelapseSelectTypeChanged(this.Source.TimelapseSelectType);
            this.Source.GetCanFast100Timelaps = GetCanFast100Timelaps;
        }

        /// <summary>
        /// Cleared while the FPS setter pushes its own value through SetFPS, so the FPS
        /// notification that raises cannot run the setter again.
        /// </summary>
        bool canChangeFPS = true;
        /// <summary>
        /// True only while ChangeFPS_Main runs. The FPS and TotalPeriod setters read it to decide
        /// whether SelectedIterationChanged should ask for an exposure update.
        /// </summary>
        bool isSusppendUpdateExposureTime;
        const int MAX_TIMEPOINT_COUNT = 9999;
        bool hasFPSError = false;

        AliasObject<ImagingProtocol> measurementSettingAlias;
        public AliasObject<ImagingProtocol> MeasurementSettingAlias
        {
            get
            {
                return this.measurementSettingAlias;
            }
            set
            {
                this.measurementSettingAlias = value;
            }
        }

        /// <summary>
        /// Host-supplied channel lookup. With the default null result, the FPS logic treats the
        /// panel as having no channel and leaves the rate untouched.
        /// </summary>
        public Func<Channel> SourceChannelDelg = () => { return null; };
        Channel SourceChannel
        {
            get
            {
                return this.SourceChannelDelg.Invoke();

            }
        }

        /// <summary>
        /// Host-supplied device rate for a channel. CalcDeviceFPS logs any exception from it and
        /// falls back to 5.
        /// </summary>
        public Func<Channel, double> GetDeviceMaxFPS = (ch) => { return 0; };

        public Action UpdateCanExcute = () => { };

        /// <summary>
        /// The FPS and TotalPeriod setters pass true only outside ChangeFPS_Main, in Fast mode with
        /// UseFPS off. The Iteration setter always passes false.
        /// </summary>
        public Action<bool> SelectedIterationChanged = (bool isUpdateExposureTime) => { };

        /// <summary>
        /// Runs when the setting has been reloaded. It re-attaches the fast-rate delegate, rebuilds
        /// the event wrappers and durations, replays the type to the host, and re-raises each bound
        /// property that reads straight from Source.
        /// </summary>
        public void SourceReloaded(object sender, EventArgs args)
        {
            if (Source != null)
                this.Source.GetCanFast100Timelaps = GetCanFast100Timelaps;

            RaisePropertyChanged("Interval");
            RaisePropertyChanged("Iteration");
            RaisePropertyChanged("DurationSpan");
            CreateChangeIntervalEvents();
            UpdatePastTimes();

            RaisePropertyChanged("IsSelectionTimelapseType");
            RaisePropertyChanged("TimelapseSelectType");
            TimelapseSelectTypeChanged(this.TimelapseSelectType);

            RaisePropertyChanged("UseFPS");
            RaisePropertyChanged("FPS");
            RaisePropertyChanged("FPSMax");
            RaisePropertyChanged("IsFPSSettingEnabled");
            RaisePropertyChanged("TotalPeriod");
            RaisePropertyChanged("TotalPeriodMax");
            RaisePropertyChanged("CycleTime");
            RaisePropertyChanged("FastIteration");
        }


        public int GetExposureTime()
        {
            // Uses FPSPrecise, the unrounded rate, rather than the displayed FPS.
            return GetExposureTime(this.Source.FPSPrecise);
        }

        public static int GetExposureTime(decimal fps)
        {
            if (fps <= 0) return 0;
            // Exposure in whole ms is 1000/fps plus a millionth, floored: 20 fps gives
            // floor(50.000001) = 50, and 19.9 gives floor(50.25...) = 50. The added millionth lets
            // a quotient that falls just short of a whole number still floor to it. Rates of zero
            // or below give 0.
            return (int)Math.Floor(1000 / fps + add_min_value);
        }

        public int GetMaxExposure()
        {
            int val_Max = 10000;
            if (this.TimelapseSelectType == ETimelapseSelectType.Fast)
            {
                val_Max = 10000;
            }
            return val_Max;
        }

        public int GetMinExposure()
        {
            // The minimum exposure defaults to 5 ms. It is raised only for a fast-time-lapse
            // camera in Fast mode: the top rate is rounded up by CalcUIFPS and inverted. A top
            // rate of 20 gives 1000/20 = 50 ms; the fast ceiling rounds up to 100 and gives 10 ms.
            int val_Min = 5;
            if (this.SourceChannel != null)
            {
                if (this.SourceChannel.CameraSetting.Camera.IsFastTimelaps
                    && this.TimelapseSelectType == ETimelapseSelectType.Fast)
                {
                    var deviceFPS = this.GetCanFast100Timelaps() ? max_setting_fast_fps : max_setting_fps;
                    var fpsMax = (this.CalcUIFPS(false, (double)deviceFPS, true));
                    val_Min = (int)GetDecimalFloor(1000.0 / (double)fpsMax);
                }
            }

            return val_Min;
        }

        const decimal max_setting_fps = 20;
        const decimal max_setting_fast_fps = 99.925469123781355m;
        /// <summary>
        /// Nudge added in GetExposureTime before flooring.
        /// </summary>
        const decimal add_min_value = 0.000001m;
        public const decimal transfer_rate_speed_HDD = 50;

        /// <summary>
        /// When true, ChangeFPS_Main still applies all its changes but posts no message box.
        /// </summary>
        public bool SuppressMessageWindow
        {
            get;
            set;
        }

        /// <summary>
        /// Computes the Fast-mode rate for the current channel and fills the flags and message for
        /// ChangeFPS_Main. Outside Fast mode or without a channel it returns 5, leaves maxFPS at
        /// the setting ceiling and leaves the message empty. The ref flags are only written here,
        /// so callers pass fresh locals.
        /// </summary>
        private decimal CalcDeviceFPS(ref bool fpsContrlSwDisabled, ref bool usefpsControl, ref string detailMsg, out decimal maxFPS, bool useFPS)
        {
            decimal newDeviceFps = 5;
            // The setting ceiling is 20, or the fast constant when GetCanFast100Timelaps holds.
            // CheckFPS receives it by ref and narrows it.
            maxFPS = this.GetCanFast100Timelaps() ? max_setting_fast_fps : max_setting_fps;
            detailMsg = string.Empty;

            if (this.SourceChannel != null && this.TimelapseSelectType == ETimelapseSelectType.Fast)
            {
                if (!this.IsFPSSettingEnabled)
                {
                    fpsContrlSwDisabled = false;
                }


                double fps = (double)newDeviceFps;

                try
                {
                    fps = GetDeviceMaxFPS(this.SourceChannel);
                }
                catch (Exception ex)
                {
                    Provider.Current.WriteLog(new HandledException
                    {
                        Information = "CalcDeviceFPS error",
                        InnerException = ex
                    });
                }
                // fps is either the device rate or the fallback of 5 when the lookup threw.
                newDeviceFps = CheckFPS(fps, ref detailMsg, ref fpsContrlSwDisabled, ref usefpsControl, ref maxFPS, useFPS);
            }

            return newDeviceFps;
        }

        /// <summary>
        /// Turns a measured device rate into a usable one. It first caps the deliverable rate by
        /// the setting ceiling, and also by the measured rate when useFPS is set, and flags a
        /// measured rate above that cap. It then clamps into the range from FPSMin to MaxSystemFPS,
        /// and each clamp sets a message and the switch flags.
        /// </summary>
        private decimal CheckFPS(double fps, ref string detailMsg, ref bool fpsContrlSwDisabled, ref bool usefpsControl, ref decimal maxDeviceFPS, bool useFPS)
        {
            // Unless binning is 1, the device limit stays at the incoming maxDeviceFPS, which
            // CalcDeviceFPS set to the setting ceiling.
            double deviceFps = (double)maxDeviceFPS;
            decimal settingMaxFps = this.GetCanFast100Timelaps() ? max_setting_fast_fps : max_setting_fps;
            decimal newFps;

            if (this.SourceChannel.CameraSetting.Binning == 1)
            {
                StitchParameter stitchParameter = this.MeasurementSettingAlias.Target.Wells.StitchParameter;
                double cameraSizeRatio = ImagingProtocolProvider.GetCameraSizeRatio(this.SourceChannel.CameraSetting.Camera);
                double trimmingRatio = 1;
                // The trimming ratio applies only when the system option and both stitch flags are
                // on. It is NaX*NaY/10000, so 50 and 50 give 0.25, which shrinks the frame and
                // raises the reachable rate.
                if (this.IsFPSCalculationUseTrimmingSize && stitchParameter.IsStitchEnabled && stitchParameter.IsWritingStitchedImageEnabled)
                {
                    trimmingRatio = (double)(stitchParameter.NaX * stitchParameter.NaY) / Math.Pow(100, 2);
                }
                // The fast path takes its limit from GetFPSBaseValue. Otherwise the limit is 5
                // divided by the trimming and camera size ratios, so 5/(0.25*1) = 20.
                deviceFps = this.GetCanFast100Timelaps()
                    ? GetFPSBaseValue(fps, settingMaxFps, trimmingRatio)
                    : 5 / (trimmingRatio * cameraSizeRatio);
            }

            maxDeviceFPS = ((decimal)deviceFps < settingMaxFps) ? (decimal)deviceFps : settingMaxFps;
            if (useFPS)
            {
                // With useFPS the cap is also at most the measured rate, so the check below can
                // only trip through the device limit or the ceiling.
                maxDeviceFPS = ((decimal)fps < maxDeviceFPS) ? (decimal)fps : maxDeviceFPS;
            }

            // The measured rate exceeds the cap: the switch is disabled, and UseFPS is set to on
            // only when the camera permits FPS setting. Messages stay empty when it does not.
            if (maxDeviceFPS < (decimal)fps)
            {
                var deviceMsg = new StringBuilder();
                deviceMsg.AppendLine(Resources.TimelapseCondition_maxDeviceFPSMSG1);
                deviceMsg.AppendLine(Resources.TimelapseCondition_maxDeviceFPSMSG2);
                deviceMsg.Append(Resources.TimelapseCondition_maxDeviceFPSMSG3);
                detailMsg = this.IsFPSSettingEnabled ? deviceMsg.ToString() : "";
                fpsContrlSwDisabled = true;
                usefpsControl = this.IsFPSSettingEnabled;
            }

            fps = Math.Min(fps, deviceFps);
            // A rate below FPSMin (0.1) means the exposure is too long for FPS mode. The rate is
            // pinned at 0.1 and UseFPS is turned off.
            if ((decimal)fps < FPSMin)
            {
                detailMsg = this.IsFPSSettingEnabled
                    ? "Exposure time [" + this.SourceChannel.LightSource.Exposure.ToString() + "ms] is too long in FPS mode.\nPlease set shorter exposure time."
                    : "";
                fpsContrlSwDisabled = true;
                usefpsControl = false;
                newFps = FPSMin;
            }
            else
            {
                decimal uiFps = CalcUIFPS(this.Source.UseFPS, fps);
                // MaxSystemFPS is 9999 timepoints over the total period, so a 100 s period gives
                // 99.99. A display rate of 100 exceeds it: the rate is pinned at 99.99, and the
                // message asks for a period below floor(9999/100)+1 = 100 s.
                if (MaxSystemFPS < uiFps)
                {
                    detailMsg = this.IsFPSSettingEnabled
                        ? "Please set Total Period less than " + (Math.Floor(GetMaxTimepointCount() / (double)uiFps) + 1).ToString("0") + "s to activate \"FPS checkbox\"."
                        : "";
                    fpsContrlSwDisabled = true;
                    usefpsControl = this.IsFPSSettingEnabled;
                    newFps = MaxSystemFPS;
                }
                else
                {
                    newFps = (decimal)fps;
                }
            }

            return newFps;
        }

        public void ChangeFPS()
        {
            ChangeFPS(false);
        }

        /// <summary>
        /// Recalculation runs only while the measurement is idle, unless isForceUpdate is set.
        /// </summary>
        public void ChangeFPS(bool isForceUpdate = false)
        {
            if (isForceUpdate || this.IsIdle)
            {
                ChangeFPS_Main();
            }
        }

        /// <summary>
        /// Recomputes the Fast-mode rate, the UseFPS switch state and its message, then stores the
        /// precise and displayed rates. Outside Fast mode, or without a channel, it only refreshes
        /// HasFPSError.
        /// </summary>
        private void ChangeFPS_Main()
        {
            //再計算か抑制
            this.isSusppendUpdateExposureTime = true;

            {
                //計算情報
                if (this.SourceChannel != null && this.TimelapseSelectType == ETimelapseSelectType.Fast)
                {
                    bool fpsContrlSwDisabled = false;
                    bool usefpsContrl = false;
                    string detailMsg = string.Empty;
                    // The FPS-on pass is used only for its ceiling and flags; its returned rate is
                    // discarded.
                    CalcDeviceFPS(ref fpsContrlSwDisabled, ref usefpsContrl, ref detailMsg, out decimal maxDeviceFPS, true);


                    bool fpsContrlSwDisabled2 = false;
                    bool usefpsContrl2 = false;
                    string detailMsg2 = string.Empty;
                    // The FPS-off pass also supplies the free-running rate used when UseFPS ends
                    // up off.
                    var fpsFPSOff = CalcDeviceFPS(ref fpsContrlSwDisabled2, ref usefpsContrl2, ref detailMsg2, out decimal maxDeviceFPS2, false);

                    bool isEnableControlSw = false;
                    bool isUseFpsControl = false;
                    string message = string.Empty;

                    // When neither pass disables the switch, the switch stays enabled, UseFPS
                    // keeps its value, and the empty message suppresses the box.
                    if (fpsContrlSwDisabled || fpsContrlSwDisabled2)
                    {
                        //片方がTrue=片方コントロールスイッチを無効にしたステップ

                        //コントロールスイッチの制御用変数はTrueの方を取る
                        //= FPSOn、Off、両方Trueならどっちでも変わらないのでTrueの方
                        if (fpsContrlSwDisabled2)
                        {
                            isEnableControlSw = fpsContrlSwDisabled2;
                            isUseFpsControl = usefpsContrl2;
                            message = detailMsg2;
                        }
                        else if (fpsContrlSwDisabled)
                        {
                            isEnableControlSw = fpsContrlSwDisabled;
                            isUseFpsControl = usefpsContrl;
                            message = detailMsg;
                        }
                    }

                    //UIメッセージ表示条件
                    var isShowMessage = (this.UseFPSEnabled != !isEnableControlSw
                                        || this.Source.UseFPS != isUseFpsControl)
                                        && !string.IsNullOrEmpty(message);


                    var autoCgmMsg = new StringBuilder();
                    var isshowAutoChgMsg = false;

                    // Only when the switch is being disabled and UseFPS differs from the chosen
                    // state is UseFPS forced. The box then gets a turned-on or turned-off line
                    // ahead of the detail text.
                    if ((isEnableControlSw && this.Source.UseFPS != isUseFpsControl))
                    {
                        if (isUseFpsControl)
                        {
                            autoCgmMsg.AppendLine(Resources.TimelapseCondition_ChangeFPS_TurnsON);
                        }
                        else
                        {
                            autoCgmMsg.AppendLine(Resources.TimelapseCondition_ChangeFPS_TurnsOFF);
                        }
                        isshowAutoChgMsg = true;


                        this.Source.UseFPS = isUseFpsControl;
                        this.RaisePropertyChanged("UseFPS");
                    }

                    //出力しない選択したらfalse
                    isShowMessage = isShowMessage && !SuppressMessageWindow;

                    // Without that forced change, a generic disabled line heads the box instead.
                    Action UIAction = () =>
                    {
                        if (isShowMessage)
                        {
                            if (!isshowAutoChgMsg)
                            {
                                autoCgmMsg.AppendLine(Resources.TimelapseCondition_ChangeFPS_disable);
                            }
                            autoCgmMsg.Append(message);
                            MessageBox.Show(Application.Current.MainWindow, autoCgmMsg.ToString(),
                                      Resources.COMMON_MSG_Information,
                                      MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    };
                    // Posted with BeginInvoke, so the box appears after this update and its
                    // notifications have finished. The lambda captures the text built above.
                    Application.Current.Dispatcher.BeginInvoke(UIAction);

                    // The UseFPSEnabled setter also ANDs this with IsFPSSettingEnabled.
                    this.UseFPSEnabled = !isEnableControlSw;

                    // The ceiling comes from whichever pass matches the final UseFPS state. The
                    // setter re-raises FPSMax.
                    this.MaxDeviceFPS = this.Source.UseFPS ? maxDeviceFPS : maxDeviceFPS2;

                    decimal newFPS = default;
                    // With UseFPS on, the user's displayed FPS is kept; otherwise the free-running
                    // rate is used. Either one is capped at FPSPreciseMax.
                    if (this.Source.UseFPS)
                    {
                        newFPS = (this.FPS <= FPSPreciseMax) ? this.FPS : FPSPreciseMax;
                    }
                    else
                    {
                        newFPS = (fpsFPSOff <= FPSPreciseMax) ? fpsFPSOff : FPSPreciseMax;
                    }

                    //精度10.1だがこちらは10.0に丸める
                    this.Source.FPSPrecise = newFPS;
                    // The unrounded value went to FPSPrecise above; only the rounded display value
                    // goes through SetFPS.
                    this.SetFPS(CalcUIFPS(this.Source.UseFPS, (double)newFPS)); //再計算のみ
                }
            }

            // Runs on every path, including outside Fast mode, before the suspend flag is cleared.
            this.HasFPSError = this.CheckFPSError();
            //サスペンド解除
            this.isSusppendUpdateExposureTime = false;
        }

        /// <summary>
        ///  UI上表示のみを行う再計算
        /// </summary>
        private decimal CalcUIFPS(bool useFps, double fps, bool roundUp = false)
        {
            // With useFps the rate is floored to one decimal, so 19.67 becomes 19.6. Otherwise it
            // is rounded half-to-even: to 0 places from 20 up and to 1 place below, so 20.5 gives
            // 20 and 21.5 gives 22. With roundUp it takes the ceiling instead, so 99.93 gives 100.
            decimal fpsUi;
            if (useFps)
            {
                //小数点第一位 切り捨て
                fpsUi = GetDecimalFloor(fps);
            }
            else
            {
                if (!roundUp)
                {
                    GetIsFPSFastZone((decimal)fps, out int decimalPlaces, out decimal _);
                    fpsUi = (decimal)Math.Round(fps, decimalPlaces, MidpointRounding.ToEven);
                }
                else
                {
                    fpsUi = (decimal)Math.Ceiling(fps);
                }
            }
            return fpsUi;
        }

        private bool CheckFPSError()
        {
            bool hasError = false;
            // An error is possible only in Fast mode with UseFPS off and a channel known. It
            // applies when the highest allowed display rate is below the display rate of the
            // current exposure (1000/exposure), or when FastIteration is below 1.
            if (this.TimelapseSelectType == ETimelapseSelectType.Fast && !this.UseFPS)
            {
                if (this.SourceChannel != null)
                {
                    decimal minUiFPS = this.CalcUIFPS(this.UseFPS, 1000.0 / this.SourceChannel.LightSource.Exposure);
                    hasError = (this.CalcUIFPS(this.UseFPS, (double)this.FPSPreciseMax) < minUiFPS)
                                || (this.FastIteration < 1);
                }
            }
            return hasError;
        }

        public bool GetCanFast100Timelaps()
        {
            // Each fast-only ceiling and the StrMaxFPS text depend on this. It needs the fast
            // option, a channel, a fast-time-lapse camera and the Fast type together.
            return this.IsUsingFastTimeLapseEnabled
                && this.SourceChannel != null
                && this.SourceChannel.CameraSetting.Camera.IsFastTimelaps
                && (this.TimelapseSelectType == ETimelapseSelectType.Fast);
        }

        /// <summary>
        /// タイムポイントの上限
        /// </summary>
        /// <returns>タイムポイントの上限</returns>
        private int GetMaxTimepointCount()
        {
            return MAX_TIMEPOINT_COUNT;
        }

        /// <summary>
        /// The incoming fps is overwritten. The pixel load is the effective horizontal times
        /// vertical pixels, divided by binning squared and times ratio. The rate is (1.5E10 +
        /// 50,000,000 × total seconds) / (2 × load) / total seconds, capped by 1000 over a cycle
        /// time that grows linearly with the load.
        /// </summary>
        private double GetFPSBaseValue(double fps, decimal cnstMaxFps, double ratio)
        {
            double baseData = 1.5E10;
            decimal decDeviceTransferRateSpeedHDD = 50000000;

            int intuPixelFormatBit = this.SourceChannel.CameraSetting.Binning * this.SourceChannel.CameraSetting.Binning;

            //有効Pixel（垂直・水平方向）
            int intuEffectiveHorizontalPixels_pixel = this.SourceChannel.CameraSetting.Camera.DeviceEffectiveHorizontalPixels_pixel;
            int intuEffectiveVerticalPixels_pixel = this.SourceChannel.CameraSetting.Camera.DeviceEffectiveVerticalPixels_pixel;

            double dblsaveFileSeconds = this.TotalPeriod.TotalSeconds;

            double decSaveImageSizeRatioBeta = intuEffectiveHorizontalPixels_pixel * intuEffectiveVerticalPixels_pixel * 2.0 / intuPixelFormatBit * ratio;

            double transferData = (double)decDeviceTransferRateSpeedHDD * dblsaveFileSeconds;

            double minCycleTimeMs = 6.666666666666667;
            // Horizontal times vertical over binning squared is integer division here, so that
            // count is truncated before ratio is applied, unlike in decSaveImageSizeRatioBeta.
            double cycleTimeMs = (15 - minCycleTimeMs) / 1E6
                                 * (intuEffectiveHorizontalPixels_pixel * intuEffectiveVerticalPixels_pixel / intuPixelFormatBit * ratio)
                                 + minCycleTimeMs;
            double maxCycleFps = 1.0 / (cycleTimeMs / 1000);

            fps = (baseData + transferData) / decSaveImageSizeRatioBeta / dblsaveFileSeconds;

            fps = (maxCycleFps < fps) ? maxCycleFps : fps;
            return fps;
        }

        /// <summary>
        /// タイムポイントの総計時間
        /// </summary>
        public TimeSpan TotalPeriodMax
        {
            // Seconds needed for 9999 frames at the precise rate, rounded half-to-even: at 20 fps,
            // 499.95 becomes 500 s.
            get
            {
                return TimeSpan.FromSeconds(Math.Round(GetMaxTimepointCount() / (double)this.Source.FPSPrecise, 0, MidpointRounding.ToEven));
            }
        }
        public TimeSpan TotalPeriod
        {
            get
            {
                return this.Source.TotalPeriod;
            }
            set
            {
                // A period is accepted only if 9999/seconds is at least FPSMin, that is, at most
                // 99,990 s. A longer value is dropped without any notification.
                if ((decimal)(GetMaxTimepointCount() / value.TotalSeconds) >= FPSMin)
                {
                    this.Source.TotalPeriod = value;
                    // MaxSystemFPS depends on the period, so the rates are recomputed before the
                    // dependent estimates are raised.
                    ChangeFPS_Main();

                    this.RaisePropertyChanged("FastIteration");
                    this.RaisePropertyChanged("EstimatedTimeOfOneTimeLapse");
                    this.RaisePropertyChanged("TotalImagesSize");
                    this.RaisePropertyChanged("TotalImagesNum");
                    this.RaisePropertyChanged("IsDataSizeOverStrage");

                    // This is evaluated after ChangeFPS_Main has cleared the suspend flag again.
                    bool exp = !this.isSusppendUpdateExposureTime
                        && this.TimelapseSelectType == ETimelapseSelectType.Fast
                        && !this.UseFPS;
                    this.SelectedIterationChanged(exp);
                }
            }
        }

        bool useFpsEnabled = true;
        public bool UseFPSEnabled
        {
            get
            {
                return useFpsEnabled;
            }
            set
            {
                // Can be true only when the camera permits FPS setting, whatever value is
                // assigned.
                useFpsEnabled = this.IsFPSSettingEnabled & value;
                RaisePropertyChanged("UseFPSEnabled");
            }
        }

        public bool UseFPS
        {
            get
            {
                return this.Source.UseFPS;
            }
            set
            {
                // The same gate as UseFPSEnabled applies. The recalculation then reconciles the
                // rate with the new mode.
                this.Source.UseFPS = this.IsFPSSettingEnabled & value;

                RaisePropertyChanged("UseFPS");
                ChangeFPS_Main();

            }
        }

        decimal maxDeviceFps = 20;
        decimal MaxDeviceFPS
        {
            get
            {
                return maxDeviceFps;
            }
            set
            {
                this.maxDeviceFps = value;
                // FPSMax derives from this through FPSPreciseMax, so its binding is refreshed.
                this.RaisePropertyChanged("FPSMax");
            }
        }

        public bool IsFPSSettingEnabled
        {
            get
            {
                // Counts as enabled while no channel is known.
                return (this.SourceChannel == null) || !SourceChannel.CameraSetting.Camera.IsFPSSettingDisabled;
            }
        }

        public string StrMaxFPS
        {
            get
            {
                // Gives "20" normally, or the fast ceiling rounded up to "100" when
                // GetCanFast100Timelaps holds.
                if (!GetCanFast100Timelaps()) return max_setting_fps.ToString();
                return ((int)Math.Ceiling(max_setting_fast_fps)).ToString();
            }
        }

        public string StrMinExposure
        {
            get => GetMinExposure().ToString();
        }

        /// <summary>
        /// Floors to the given number of decimal places, so 19.67 becomes 19.6 at one place. It
        /// returns 0 for zero, negatives, NaN and infinities, since !(val &gt; 0) is also true for
        /// NaN.
        /// </summary>
        private static decimal GetDecimalFloor(double val, double decimals = 1)
        {
            var dexD = Math.Pow(10, decimals);
            if (!(val > 0) || double.IsInfinity(val))
            {
                return 0;
            }
            return (decimal)(Math.Floor(val * dexD) / dexD);
        }

        decimal MaxSystemFPS
        {
            get
            {
                // 9999 divided by the period's seconds, so a 500 s period gives 19.998.
                return (decimal)(GetMaxTimepointCount() / TotalPeriod.TotalSeconds);
            }
        }

        public decimal FPSMin
        {
            get
            {
                return 0.1m;
            }
        }

        decimal decimalPlaces = 1;
        public decimal DecimalPlaces
        {
            get
            {
                return decimalPlaces;
            }
            set
            {
                decimalPlaces = value;
                RaisePropertyChanged("DecimalPlaces");
            }
        }

        decimal smallChange = 0.1m;
        public decimal SmallChange
        {
            get
            {
                return smallChange;
            }
            set
            {
                smallChange = value;
                RaisePropertyChanged("SmallChange");
            }
        }

        /// <summary>
        /// The precise rate may not exceed either the period limit or the device limit, whichever
        /// is lower.
        /// </summary>
        decimal FPSPreciseMax { get => (MaxSystemFPS <= MaxDeviceFPS) ? MaxSystemFPS : MaxDeviceFPS; }

        public decimal FPSMax
        {
            get
            {
                // The same ceiling, rounded with the rule of the current UseFPS mode.
                return CalcUIFPS(this.Source.UseFPS, (double)this.FPSPreciseMax);
            }
        }



        private void ChangeFpsOfDecimalPlacesAndSmallChange(decimal fps)
        {
            GetIsFPSFastZone(fps, out int decimalPlaces, out decimal smallChange);
            this.DecimalPlaces = decimalPlaces;
            this.SmallChange = smallChange;
        }

        /// <summary>
        /// The numeric spinner uses whole steps of 1 from 20 fps up and tenths below. The return
        /// value says whether the rate is in the whole-step zone.
        /// </summary>
        private bool GetIsFPSFastZone(decimal fps, out int decimalPlaces, out decimal smallChange)
        {
            // CalcロジックにないNumUpDown用の計算。
            bool isFast = fps >= max_setting_fps;
            if (isFast)
            {
                decimalPlaces = 0;
                smallChange = 1;
                return isFast;
            }
            decimalPlaces = 1;
            smallChange = 0.1m;
            return isFast;
        }

        public decimal FPS
        {
            get
            {
                return this.Source.FPS;
            }
            set
            {
                // The equality check and canChangeFPS stop the FPS notification raised by SetFPS
                // from re-entering this setter.
                if (this.Source.FPS != value && this.canChangeFPS)
                {
                    // The entered value is only a request. It is turned into a whole-ms exposure
                    // and back, so the stored rate is always 1000/n, capped at FPSPreciseMax.
                    var targert = GetNextExposureTime(value);
                    decimal nearyFPS = CalcNearyFPS(targert);
                    canChangeFPS = false;
                    //UI
                    this.Source.FPSPrecise = nearyFPS;
                    this.SetFPS(CalcUIFPS(this.Source.UseFPS, (double)nearyFPS));
                    canChangeFPS = true;
                    bool exp = !isSusppendUpdateExposureTime
                        && TimelapseSelectType == ETimelapseSelectType.Fast
                        && !UseFPS;
                    this.SelectedIterationChanged(exp);
                    HasFPSError = CheckFPSError();
                }
            }
        }

        /// <summary>
        /// Maps an entered rate to the exposure to apply, and makes each step move the exposure by
        /// at least 1 ms. Stepping down from 20 in whole steps enters 19; because the zone shifts
        /// to tenths, this becomes 19 + 1 − 0.1 = 19.9. Exposure is 50 at both 20 and 19.9, so the
        /// target becomes 51, and CalcNearyFPS(51) gives 19.607..., shown as 19.6.
        /// </summary>
        private int GetNextExposureTime(decimal nextInputValue)
        {
            decimal ckeckValue = nextInputValue;
            GetIsFPSFastZone(this.Source.FPSPrecise, out int decimalPlaces, out decimal smallChange);
            GetIsFPSFastZone(nextInputValue, out int nextDecimalPlaces, out decimal nextSmallChange);
            if (decimalPlaces < nextDecimalPlaces)
            {
                if (this.Source.FPSPrecise > nextInputValue)
                {
                    ckeckValue = nextInputValue + smallChange - nextSmallChange;
                }
                else
                {
                    ckeckValue = nextInputValue - smallChange + nextSmallChange;
                }
            }
            var befTargert = GetExposureTime(this.Source.FPSPrecise);
            var targert = GetExposureTime(ckeckValue);

            if (befTargert == targert && this.Source.FPS != ckeckValue)
            {
                // Subtracts one when the rate rises and adds one when it falls.
                targert = targert - ((this.Source.FPS < ckeckValue) ? 1 : 0) + ((this.Source.FPS > ckeckValue) ? 1 : 0);
            }

            return targert;
        }

        public int CycleTime
        {
            get
            {
                // The exposure in ms for the precise rate.
                return GetExposureTime(this.Source.FPSPrecise);
            }
        }

        /// <summary>
        /// 最大取込時間に対する測定が可能な回数
        /// </summary>
        public int FastIteration
        {
            get
            {
                return this.Source.FastIteration;
            }
        }

        public bool HasFPSError
        {
            get
            {
                return this.hasFPSError;
            }
            set
            {
                // The change is always raised, but UpdateCanExcute runs only when the error state
                // flips.
                var isErrorChanged = this.hasFPSError != value;
                this.hasFPSError = value;
                RaisePropertyChanged("HasFPSError");

                if (isErrorChanged)
                {
                    this.UpdateCanExcute();
                }
            }
        }

        /// <summary>
        /// 繰り返し時間
        /// </summary>
        public TimeSpan Interval
        {
            get
            {
                return this.Source.Interval;
            }
            set
            {
                this.Source.Interval = value;
                RaisePropertyChanged("Interval");
                // Durations and event times are recomputed whenever the base interval changes.
                UpdatePastTimes();
                RaisePropertyChanged("EstimatedTimeOfOneTimeLapse");
            }
        }

        /// <summary>
        /// 繰り返し回数
        /// </summary>
        public int Iteration
        {
            get
            {
                return this.Source.Iteration;
            }
            set
            {
                this.Source.Iteration = value;
                RaisePropertyChanged("Iteration");
                // Durations and the image estimates depend on the count. The callback gets false,
                // so no exposure update is requested.
                UpdatePastTimes();
                RaisePropertyChanged("TotalImagesSize");
                RaisePropertyChanged("TotalImagesNum");
                RaisePropertyChanged("IsDataSizeOverStrage");
                this.SelectedIterationChanged(false);
            }
        }

        /// <summary>
        /// 繰り返し回数の下限値
        /// 1回よりも前に戻ると、一時停止時に撮影済みの写真と測定業情報の整合性が取れなくなる
        /// </summary>
        public int Iteration_Min
        {
            get
            {
                // Reads the global measurement context cursor, so MeasurementStatus must be set
                // before this is bound.
                return (MeasurementStatus.Status == EMeasurementStatus.Paused) ? AppModel.CurrentInstance.MeasurementContextViewModel.FootPrintCursor.T + 1 : 1;
            }
        }

        TimeSpan durationSpan;

        /// <summary>
        /// 総測定時間
        /// </summary>
        public TimeSpan DurationSpan
        {
            get
            {
                return durationSpan;
            }
            set
            {
                this.durationSpan = value;
                RaisePropertyChanged("DurationSpan");
            }
        }

        public bool IsAutoFocusUnitMounted
        {
            get;
            set;
        }

        /// <summary>
        /// ソフトフォーカスの頻度
        /// </summary>
        public ESoftFocusFrequency SoftFocusFrequency
        {
            get
            {
                return this.Source.SoftFocusFrequency;
            }
            set
            {
                this.Source.SoftFocusFrequency = value;
            }
        }

        public StatusManager<EMeasurementStatus> MeasurementStatus
        {
            get
            {
                return measurementStatus;
            }
            set
            {
                this.measurementStatus = value;
                // Each assignment subscribes the handler on the new manager.
                this.measurementStatus.SatusChanged += MeasurementStatus_SatusChanged;
            }
        }

        private void MeasurementStatus_SatusChanged(object sender, SatusChangedEventArg<EMeasurementStatus> e)
        {
            //Status変更でタイムポイントも変更する
            this.RaisePropertyChanged("IsIdleAndPause");
            this.RaisePropertyChanged("IsIdle");
            this.RaisePropertyChanged("Iteration_Min");
            this.RaisePropertyChanged("IsEnabledEditInterval");

            // Going idle makes every event editable. Pausing locks the events whose trigger is at
            // or before the current cursor timepoint.
            if (this.measurementStatus.Status == EMeasurementStatus.Idle)
            {
                UnLockChangeIntervalEvent();
            }
            else if (this.measurementStatus.Status == EMeasurementStatus.Paused)
            {
                LockChangeIntervalEvent(AppModel.CurrentInstance.MeasurementContextViewModel.FootPrintCursor.T);
            }
        }

        public bool IsIdleAndPause
        {
            get
            {
                return this.measurementStatus.Status.IsIdleOrPaused();
            }
        }

        public bool IsIdle
        {
            get
            {
                return this.measurementStatus.Status == EMeasurementStatus.Idle;
            }
        }

        public bool IsEnabledEditInterval
        {
            get
            {
                // Intervals are editable when idle, or when paused with no change events.
                return this.measurementStatus.Status == EMeasurementStatus.Idle
                    || (this.measurementStatus.Status == EMeasurementStatus.Paused && this.ChangeIntervalEvents.Count == 0);
            }
        }

        StatusManager<EMeasurementStatus> measurementStatus;

        /// <summary>
        /// 総画像枚数
        /// </summary>
        public int TotalImagesNum
        {
            get
            {
                return EstimateIndexCalculater.GetTotalImagesNum(MeasurementSettingAlias.Target);
            }
        }

        /// <summary>
        /// 総保存容量
        /// </summary>
        public string TotalImagesSize
        {
            get
            {
                // Joins the two strings that SIValue.GetFormedText returns for the byte count.
                Tuple<string, string> tmp = SIValue.GetFormedText(EstimateIndexCalculater.GetTotalImagesSize_byte(MeasurementSettingAlias.Target));
                return tmp.Item1 + tmp.Item2;
            }
        }

        /// <summary>
        /// 推定計測時間
        /// </summary>
        public TimeSpan EstimatedTimeOfOneTimeLapse
        {
            get
            {
                return EstimateIndexCalculater.GetEstimatedTimeOfOneTimeLapse(MeasurementSettingAlias.Target, IsAutoFocusUnitMounted);
            }
        }

        /// <summary>
        /// データ容量がストレージ容量を超えている（True:超えている False:超えていない）
        /// </summary>
        public bool IsDataSizeOverStrage
        {
            get
            {
                return !EstimateIndexCalculater.IsEnoughStorageFree(MeasurementSettingAlias.Target, AppModel.CurrentInstance.Experiment);
            }
        }

        /// <summary>
        /// 推定時間算出指標（総測定時間、総保存容量）の更新
        /// </summary>
        public void UpdateEstimateIndexes()
        {
            // Shared by the update command; it refreshes the duration first, then the image count,
            // size, time and storage estimates.
            UpdatePastTimes();
            RaisePropertyChanged("TotalImagesNum");
            RaisePropertyChanged("TotalImagesSize");
            RaisePropertyChanged("EstimatedTimeOfOneTimeLapse");
            RaisePropertyChanged("IsDataSizeOverStrage");
        }

        void SetFPS(decimal value)
        {
            // The spinner precision is updated before the value, so the display uses the zone of
            // the new rate.
            this.ChangeFpsOfDecimalPlacesAndSmallChange(value);

            this.Source.FPS = value;
            RaisePropertyChanged("FPS");
            RaisePropertyChanged("IsFPSSettingEnabled");
            RaisePropertyChanged("TotalPeriodMax");
            RaisePropertyChanged("CycleTime");
            RaisePropertyChanged("FastIteration");
            RaisePropertyChanged("EstimatedTimeOfOneTimeLapse");
            RaisePropertyChanged("TotalImagesSize");
            RaisePropertyChanged("TotalImagesNum");
            RaisePropertyChanged("IsDataSizeOverStrage");
        }

        private decimal CalcNearyFPS(int exposure)
        {
            // 1000/exposure capped at FPSPreciseMax, so 51 ms gives 19.6078...
            decimal fps = 1000.0M / exposure;

            if (fps > FPSPreciseMax)
            {
                fps = FPSPreciseMax;
            }

            return fps;
        }

        ObservableCollection<ChangeIntervalEvent> changeIntervalEvents = new ObservableCollection<ChangeIntervalEvent>();

        public RelayCommand updateEstimateIndexesCommand;

        public ICommand UpdateEstimateIndexesCommand
        {
            get
            {
                if (this.updateEstimateIndexesCommand == null)
                {
                    // Created once on first read and reused afterwards.
                    this.updateEstimateIndexesCommand = new RelayCommand(this.UpdateEstimateIndexes);

                }
                return this.updateEstimateIndexesCommand;
            }
        }

        RelayCommand<ETimelapseSelectType> _TimelapseSwitchCommand;


        public RelayCommand<ETimelapseSelectType> TimelapseSwitchCommand
        {
            get
            {
                if (_TimelapseSwitchCommand == null)
                {
                    // Switching to Fast needs a channel whose method is not HoloMonitor; any other
                    // type can always be chosen.
                    _TimelapseSwitchCommand = new RelayCommand<ETimelapseSelectType>((p) => this.TimelapseSelectType = p, (p) => p != ETimelapseSelectType.Fast || (SourceChannel != null && SourceChannel.Method != MethodType.HoloMonitor));
                }

                return _TimelapseSwitchCommand;
            }
        }



        /// <summary>
        /// アイテムの再作成
        /// </summary>
        public void CreateChangeIntervalEvents()
        {

            // Wrappers are created in the setting's own list order, which keeps index positions
            // matched for SortChangeIntervalEventsByNumber. The durations are then recomputed.
            ChangeIntervalEvents.Clear();
            foreach (var item in this.Source.TimelapsEventList)
            {
                ChangeIntervalEvents.Add(new ChangeIntervalEvent(item));
            }
            UpdatePastTimes();
        }

        /// <summary>
        /// AddCommand allows adding only while the highest trigger is below this.
        /// </summary>
        const int MAX_TIMEPOINT_EVENT = 9999;

        public ObservableCollection<ChangeIntervalEvent> ChangeIntervalEvents
        {
            get
            {
                return changeIntervalEvents;
            }
            set
            {
                changeIntervalEvents = value;
            }
        }


        ChangeIntervalEvent ratestSender;

        /// <summary>
        /// Keeps the item subscriptions in step with membership, so edits to current items reach
        /// ChangeIntervalEvent_PropertyChanged.
        /// </summary>
        private void ChangeIntervalEvents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //始点終点の購読
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    (item as ChangeIntervalEvent).PropertyChanged -= ChangeIntervalEvent_PropertyChanged;

                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    (item as ChangeIntervalEvent).PropertyChanged += ChangeIntervalEvent_PropertyChanged;
                }
            }
        }

        private void ChangeIntervalEvent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PastTime is written by UpdatePastTimes itself, so reacting to it would recompute in
            // a loop.
            if (e.PropertyName != "PastTime")
            {
                // A trigger edit re-sorts the list. The sort is posted to the dispatcher so it
                // runs after the edit that raised it has finished. Any other change just
                // recomputes the times.
                if (e.PropertyName == "NumberTrigger" && ratestSender != (sender as ChangeIntervalEvent))
                {
                    Action UIAction = () =>
                    {
                        this.SortChangeIntervalEventsByNumber();
                    };
                    Application.Current.Dispatcher.BeginInvoke(UIAction);
                    return;
                }

                UpdatePastTimes();
            }
        }

        ChangeIntervalEvent selectedEvent;

        public ChangeIntervalEvent SelectedEvent
        {
            get
            {
                return this.selectedEvent;
            }
            set
            {
                this.selectedEvent = value;
                RaisePropertyChanged("SelectedEvent");
            }
        }

        public ICommand addCommand;
        public ICommand Add
        {
            get
            {
                if (this.addCommand == null)
                {
                    this.addCommand = new AddCommand(this);
                }

                return addCommand;
            }
        }

        public ICommand removeCommand;
        public ICommand Remove
        {
            get
            {
                if (this.removeCommand == null)
                {
                    this.removeCommand = new RemoveCommand(this);
                }

                return this.removeCommand;
            }
        }

        /// <summary>
        /// Returns the total duration and writes each event's PastTime. Without events the total is
        /// interval × iteration. For example, interval 10 s, iteration 5 and one event at trigger 3
        /// with 20 s: PastTime is 10×(3−1) = 20 s and the total is 20 + 20×(5−3+1) = 80 s.
        /// </summary>
        public static TimeSpan GetDucationAndUpdateChangeIntervalEventTime(TimeSpan interval, int iteration, IEnumerable<ChangeIntervalEvent> variableTimeList)
        {
            TimeSpan ret = new TimeSpan(interval.Ticks * iteration);

            if (variableTimeList.Count() > 0)
            {

                // Only the enumeration is ordered by trigger; the input collection keeps its
                // order.
                var tms = from variableTime in variableTimeList
                          orderby variableTime.NumberTrigger
                          select variableTime;
                var start = tms.First();

                // Counting starts at timepoint 1 with the base interval, unless the first event
                // sits at timepoint 1 and so replaces it from the start.
                var intervalTick = start.NumberTrigger > 1 ? interval.Ticks : start.Interval.Ticks;
                var befTimePoint = 1;

                long timeTick = 0;
                foreach (var item in tms)
                {
                    int dtuRange = item.NumberTrigger - befTimePoint;

                    timeTick = timeTick + (intervalTick * dtuRange);
                    item.PastTime = new TimeSpan(timeTick);

                    befTimePoint = item.NumberTrigger;
                    intervalTick = item.Interval.Ticks;
                    // Events past the iteration count still get a PastTime but leave the total as
                    // it was after the last event within the count.
                    if (befTimePoint <= iteration)
                    {
                        int dtuRange2 = iteration - befTimePoint + 1;
                        ret = new TimeSpan(timeTick + (intervalTick * dtuRange2));
                    }
                }
            }
            return ret;
        }

        public void UpdatePastTimes()
        {
            // The DurationSpan setter raises its change.
            this.DurationSpan = GetDucationAndUpdateChangeIntervalEventTime(this.Interval, this.Iteration, this.ChangeIntervalEvents);
        }

        private class AddCommand : ICommand
        {
            TimelapseConditionViewModel viewModel;

            public AddCommand(TimelapseConditionViewModel viewModel)
            {
                this.viewModel = viewModel;
                this.viewModel.PropertyChanged += ViewModel_Changed;

            }

            public bool CanExecute(object parameter)
            {
                // The highest trigger, or 0 when there are no events.
                int mexPiont = (this.viewModel != null && this.viewModel.ChangeIntervalEvents.Count > 0)
                                ? this.viewModel.ChangeIntervalEvents.Max((item) => { return item.NumberTrigger; }) : 0;

                // Allows at most 10 events.
                return this.viewModel.ChangeIntervalEvents.Count < 10 && mexPiont < MAX_TIMEPOINT_EVENT;
            }

            public event EventHandler CanExecuteChanged = (sender, arg) => { };

            private void ViewModel_Changed(object sender, EventArgs e)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }

            public void Execute(object parameter)
            {
                TimelapsEvent current = null;
                if (this.viewModel.Source.TimelapsEventList.Count() > 0)
                {
                    current = this.viewModel.Source.TimelapsEventList.Last();
                }

                //新規ポイント=最後のタイムポイント+1
                int setTimePoint = current != null ? current.NumberTrigger + 1 : 2;
                //インターバルは最後のタイムポイントのインターバルを採用
                TimeSpan interval = current != null ? current.ChangingInterval : this.viewModel.Source.Interval;

                // The new trigger is the last event's trigger + 1, or 2 when there are none, and
                // it copies the last interval. This relies on the setting list being in trigger
                // order, which SortChangeIntervalEventsByNumber maintains.
                var newItem = new TimelapsEvent() { ChangingInterval = interval, NumberTrigger = setTimePoint };

                //Sourceに登録
                this.viewModel.Source.TimelapsEventList.Add(newItem);
                //UIオブジェクトに登録
                this.viewModel.ChangeIntervalEvents.Add(new ChangeIntervalEvent(newItem));
                // Adding to ChangeIntervalEvents hooks the new wrapper through CollectionChanged
                // before the times are recomputed.
                this.viewModel.UpdatePastTimes();

            }
        }

        /// <summary>
        /// Sorts the events by trigger and makes triggers strictly increasing and within 2 to 9999,
        /// writing the same order into both lists.
        /// </summary>
        private void SortChangeIntervalEventsByNumber()

        {
            //タイムポイントでソート
            List<ChangeIntervalEvent> sorted = ChangeIntervalEvents.OrderBy(e =>
            {
                return e.NumberTrigger;
            }).ToList<ChangeIntervalEvent>();

            //ゼロから
            int idex = 0;

            // Starting at 1 forces the first trigger to be at least 2.
            int prevNumberTrigger = 1;
            foreach (var item in sorted)
            {
                // Duplicates are pushed up, so triggers 3, 3, 5 become 3, 4, 5.
                if (item.NumberTrigger <= prevNumberTrigger)
                {
                    item.NumberTrigger = prevNumberTrigger + 1;
                }
                // Writes by index into both lists, which assumes they have the same length and
                // positions.
                ChangeIntervalEvents[idex] = item;
                Source.TimelapsEventList[idex] = item.Source;
                idex++;
                prevNumberTrigger = item.NumberTrigger;
            }

            // The back pass caps triggers from the end downward. For example, 9999 and 10000
            // become 9998 and 9999: the last is set to 9999, and the one before, no longer below
            // it, drops to 9998.
            int maxSetting = 10000;
            for (var i = ChangeIntervalEvents.Count - 1; 0 <= i; i--)
            {
                if (ChangeIntervalEvents[i].NumberTrigger < maxSetting)
                {
                    break;
                }
                ChangeIntervalEvents[i].NumberTrigger = (maxSetting - 1);
                maxSetting = ChangeIntervalEvents[i].NumberTrigger;
            }

            UpdatePastTimes();
        }

        public void LockChangeIntervalEvent(int timePoint)
        {
            foreach (var item in ChangeIntervalEvents)
            {
                // Only events after the given timepoint stay editable; RemoveCommand then refuses
                // the locked ones.
                item.IsEditable = (item.NumberTrigger > timePoint);
            }
        }
        public void UnLockChangeIntervalEvent()
        {
            foreach (var item in ChangeIntervalEvents)
            {
                item.IsEditable = true;
            }
        }

        private class RemoveCommand : ICommand
        {
            TimelapseConditionViewModel viewModel;

            public RemoveCommand(TimelapseConditionViewModel viewModel)
            {
                this.viewModel = viewModel;
                this.viewModel.PropertyChanged += ViewModel_Changed;
            }

            public bool CanExecute(object parameter)
            {
                // Needs a selected event that is still editable.
                return (this.viewModel.ChangeIntervalEvents.Count() > 0 && !(this.viewModel.SelectedEvent == null || !this.viewModel.SelectedEvent.IsEditable));
            }

            public event EventHandler CanExecuteChanged = (sender, arg) => { };

            private void ViewModel_Changed(object sender, EventArgs e)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }

            public void Execute(object parameter)
            {
                if (this.viewModel.Source.TimelapsEventList.Count() > 0)
                {
                    // Removes the item from both the setting list and the wrapper list so they
                    // stay parallel, then recomputes the times even when nothing was removed.
                    this.viewModel.Source.TimelapsEventList.Remove(this.viewModel.SelectedEvent.Source);
                    this.viewModel.ChangeIntervalEvents.Remove(this.viewModel.SelectedEvent);
                }
                this.viewModel.UpdatePastTimes();
            }
        }
    }
}
