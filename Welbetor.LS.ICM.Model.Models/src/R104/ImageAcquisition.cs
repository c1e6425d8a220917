/*
 * Captures images for one measurement. Exposure, gain, binning and acquisition mode are pushed to
 * each channel's camera by a thread-pool job. Exposure is then started, the transfer loop waits
 * for frames in the camera ring buffers, and each frame goes to a processing worker with one
 * thread, which rotates, corrects, combines or stitches it and passes it to an ImageDeliverer.
 * BeginSetCameraParameter must run first for a channel, because it starts the parameter job and
 * also creates the controller that the public EndSetCameraParameter, ExposureStart and
 * TransferStart forward to. Repeated and live capture are steered by delegates the caller
 * installs, and ResetSequentialAcquisitionSetting restores the single-shot defaults. When a
 * transfer fails, the camera statuses decide whether the cameras are stopped, an alarm is raised,
 * or the cameras are reset and the capture repeated with a higher retry count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;

using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Model.Models.Analysis;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

using Welbetor.LS.ICM.FrameWorkService;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using System.Runtime;
using ECameraGainType = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraParameter.ECameraGainType;

namespace Welbetor.LS.ICM.Model.Models.R104
{
    /// <summary>
    /// State shared between calls: acqPrmSetter holds the latest parameter job, controller holds
    /// the mode-specific object, isResumed marks a pass that follows a retry or camera reset, and
    /// ImageTemporaryStack holds frames waiting to be combined into a DPC image.
    /// </summary>
    public class ImageAcquisition : IDisposable
    {
        #region const
        /// <summary>
        /// Wait limit in milliseconds for the parameter job's done event and for a camera's
        /// capture-idle event.
        /// </summary>
        private const int TIMEOUT_MS = 10000;

        /// <summary>
        /// Byte multiples used to turn byte counts into kilobytes and gigabytes for the memory
        /// estimate and its log lines.
        /// </summary>
        private const int KibSize = 1024;
        private const int MibSize = 1048576;
        private const int GibSize = 1073741824;

        /// <summary>
        /// Floor for MaxLiveQueueCount; UpdateMaxLiveQueueCount never stores a smaller value.
        /// </summary>
        private const int DEFAULT_MAX_LIVE_QUEUE_COUNT = 3;

        /// <summary>
        /// Factor applied to the deliverer's UI queue count to get MaxLiveQueueCount. For example,
        /// a count of 2 gives 6.
        /// </summary>
        private const int LIVE_QUEUE_MAGIN_RATE = 3;
        /// <summary>
        /// Share of the ring-buffer count used as the writer queue threshold. For example, 384
        /// buffers give ceil(268.8) = 269.
        /// </summary>
        private const double LIVE_WRITER_QUEUE_MAGIN_RATIO = 0.7;
        /// <summary>
        /// A failure is marked retryable only while retryCount is below this value. Attempts with
        /// counts 0, 1 and 2 may retry; count 3 may not.
        /// </summary>
        private const int FASTTIME_RETRY_COUNT = 3;

        /// <summary>
        /// Fraction of the available physical memory that the live ring-buffer estimate may claim.
        /// </summary>
        private const double memoryRatioOfUsingLiveBuffer = 0.8;
        #endregion


        #region メンバ
        /// <summary>
        /// Receives every processed frame. It also owns the writer queue, the alignment queue and
        /// the task waits used here.
        /// </summary>
        private ImageDeliverer deliverer;
        public ImageDeliverer Deliverer { get { return this.deliverer; } }

        /// <summary>
        /// Read from the current measurement on every access, so a change of measurement takes
        /// effect without rebuilding this object.
        /// </summary>
        private FlatFieldCorrection FlatFieldCorrector
        {
            get
            {
                return this.experiment.CurrentMeasurement.FlatFieldCorrector;
            }
        }

        private MeasurementContextViewModel context;

        private Experiment experiment;

        private SettingProvider setting;

        public StitchHelper Stitcher { get; set; }

        private IAcquisitionControllable controller;

        private EAcquisitionMode acquisitionMode;

        private AcquisitionParamSetter acqPrmSetter;

        public Action OnLightSourcePower;

        public Action OffLightSourcePower;

        /// <summary>
        /// The default answer is false, so the sequential loop and live transfer stop after one
        /// frame set until the caller installs a real check. The argument is true when asked inside
        /// the transfer wait, before a frame arrives, and false after frames were queued.
        /// </summary>
        public Func<bool, bool> CanNextAcquisitionExecuteFunc = delegate { return false; };
        public bool CanNextAcquisitionExecute(bool beforeAcuisition = false)
        {
            return this.CanNextAcquisitionExecuteFunc(beforeAcuisition);
        }

        /// <summary>
        /// Given a camera's current queued frame count, tells the live wait whether capture may
        /// stop. The default never stops on count.
        /// </summary>
        public Func<int, bool> IsEnoughToAcquireed = (a) => false;

        /// <summary>
        /// Receives each per-channel clone of the cursor just before that channel's frame is queued
        /// for processing.
        /// </summary>
        public Action<FootPrintCursor> SetFootPrintCursor = delegate { };

        /// <summary>
        /// Moves on to the next acquisition. The first argument is true, with the per-field image
        /// count, when a retry rolls back the current field; the normal loops pass false and 0.
        /// </summary>
        public Action<bool, int> ExecuteNextAcquisition = delegate { };

        /// <summary>
        /// Raised at the start of a live transfer pass, but not on a pass that follows a retry or
        /// reset.
        /// </summary>
        public event Action BeginAcqireFieldImage = delegate { };

        /// <summary>
        /// Raised by LiveAcqisitionEnd with trace logging suppressed.
        /// </summary>
        public event Action EndAcquireFieldImage = delegate { };

        /// <summary>
        /// Set by AcquisitionExit and cleared by ResetSequentialAcquisitionSetting. While it is
        /// set, a bad camera status in EndSetCameraParameterOrg does not throw and no camera reset
        /// is attempted.
        /// </summary>
        private bool isAcquisitionExit;

        /// <summary>
        /// One event per camera port number from the equipment configuration.
        /// BeginSetCameraParameter resets it, the parameter job sets it, and
        /// EndSetCameraParameterOrg waits on it. A channel whose camera number is missing from the
        /// configuration causes a KeyNotFoundException.
        /// </summary>
        private Dictionary<int, ManualResetEvent> doneEvent;

        /// <summary>
        /// Time of the previous non-live transfer, used for the minimum imaging time. It starts at
        /// construction, so the first measured gap includes setup time.
        /// </summary>
        private DateTime lastImageTransferTime = DateTime.Now;

        /// <summary>
        /// DPC source frames keyed by their cursor, kept until one field has enough of them to
        /// combine.
        /// </summary>
        private readonly ConcurrentDictionary<FootPrintCursor, YCVImage> ImageTemporaryStack
            = new ConcurrentDictionary<FootPrintCursor, YCVImage>();

        /// <summary>
        /// Fed after each exposure pass; a rate is logged only when CalcFrameRate reports one.
        /// </summary>
        private FrameRateCounter frameRateCounter = new FrameRateCounter();

        /// <summary>
        /// Callbackデリゲートを、ライブ画像取得時に作成するかの判別フラグ
        /// </summary>
        private bool isResumed = false;

        /// <summary>
        /// Combines the collected frames into one DPC image. If it is unset,
        /// PrepareImageForDelivering ends with a null image.
        /// </summary>
        public Func<IEnumerable<YCVImage>, DPCParameter, YCVImage> CreateDPCImage { get; set; }

        public EAcquisitionMode AcquisitionMode
        {
            get { return this.acquisitionMode; }
            set { this.acquisitionMode = value; }
        }

        /// <summary>
        /// CLASS名を取得する。
        /// </summary>
        private string Name { get { return typeof(ImageAcquisition).Name; } }

        /// <summary>
        /// True only when flat-field correction and its geometric part are both switched on in the
        /// current imaging protocol.
        /// </summary>
        private bool DoGeometricCorrection
        {
            get { return this.experiment.CurrentImagingProtocol.FlatFieldCorrectSetting.DoCorrection && this.experiment.CurrentImagingProtocol.FlatFieldCorrectSetting.DoGeometricCorrection; }
        }

        public bool IsAcquisitionExit { get { return this.isAcquisitionExit; } }
        #endregion


        #region public method
        public ImageAcquisition(
                    MeasurementContextViewModel context,
                    Experiment experiment,
                    SettingProvider setting,
                    EquipmentProvider equipment)
        {
            this.context = context;
            this.experiment = experiment;
            this.setting = setting;

            // The stitch helper is public and may be replaced later; SetCorrectionImages and
            // CreateStitchedImageAndDarkImage use whatever instance is current.
            this.Stitcher = new StitchHelper
            {
                Stitcher = new Stitcher()
            };

            this.deliverer = new ImageDeliverer(context, experiment, setting);
          
            // Events are created unsignalled, one per configured camera, so a wait before any
            // parameter job would time out rather than pass.
            this.doneEvent = new Dictionary<int, ManualResetEvent>();
            foreach (var cam in equipment.Config.CameraPortInfos)
            {
                this.doneEvent.Add(cam.Number, new ManualResetEvent(false));
            }
        }

        /// <summary>
        /// 連続取得抜けフラグ
        /// </summary>
        public void AcquisitionExit() { this.isAcquisitionExit = true; }

        /// <summary>
        /// Restores the defaults for single acquisition. The next-acquisition and buffer checks go
        /// back to false, the exit flag is cleared, and DPC frames still waiting in the stack are
        /// discarded.
        /// </summary>
        public void ResetSequentialAcquisitionSetting()
        {
            this.CanNextAcquisitionExecuteFunc = (a) => false;
            this.IsEnoughToAcquireed = (a) => false;
            this.isAcquisitionExit = false;
            this.ExecuteNextAcquisition = (a, b) => { };
            this.BeginAcqireFieldImage = () => { };
            this.EndAcquireFieldImage = () => { };
            this.SetFootPrintCursor = (FootPrintCursor f) => { return; };
            // With Snap restored, the next BeginSetCameraParameter builds a SingleAcquisition
            // unless it is probing the live frame rate.
            this.AcquisitionMode = EAcquisitionMode.Snap;

            this.Deliverer.ResetDelivParam();
            this.ImageTemporaryStack.Clear();
        }
        #endregion

        /// <summary>
        /// Applies full flat-field and shading correction when the protocol and per-method settings
        /// allow it, after refreshing the reference frames for the lens and crop state. Otherwise
        /// it refreshes only the dark frame and subtracts dark, unless dark values are added back
        /// elsewhere (IsAddingDarkValue). The result may be a different object, so callers must use
        /// the return value.
        /// </summary>
        private YCVImage DoImageCorrection(Channel ch, YCVImage originalImage)
        {
            var fc = this.experiment.CurrentImagingProtocol.FlatFieldCorrectSetting;

            var imageCorrectionSetting = this.FlatFieldCorrector.ImageCorrectionSetting.GetImageCorrectionMethodSetting(ch.Method);

            if (FlatFieldCorrection.CorrctionCanExecute(fc, imageCorrectionSetting))
            {
                var obj = this.experiment.CurrentMeasurement.ImagingProtocol.SelectedObjectiveLens;
                
                this.FlatFieldCorrector.UpdateFrame(ch, obj, fc, this.IsCameraCropEnabled);

                //flat-field & shading
                originalImage = this.FlatFieldCorrector.GetFlatFieldCorrentionImage(ch, obj, fc, originalImage);
            }
            else
            {
                this.FlatFieldCorrector.UpdateDarkFrame(ch, this.IsCameraCropEnabled);

                if ((this.FlatFieldCorrector.IsAddingDarkValue == false))
                {
                    // The channel's base intensity offset is truncated to int when it is passed to
                    // dark subtraction.
                    double offset = SourceImageInfoCreator.GetBaseIntensityImageOffset( ch );

                    //dark
                    originalImage = this.FlatFieldCorrector.GetDarkCorrentionImage(ch, originalImage, (int)offset);
                }
            }

            return originalImage;
        }

        public void BeginSetCameraParameter(Channel ch, bool isgetLiveMaxFps = false)
        {
            // Resetting first keeps EndSetCameraParameterOrg from seeing the signal of a previous
            // run for the same camera.
            this.doneEvent[ch.CameraSetting.Number].Reset();

            var timelapsSetting = this.experiment.CurrentImagingProtocol.TimelapsSetting;
            double? fps = null;

            // Soft focus forces a single snap. A max-FPS probe then forces Live regardless of
            // either.
            var acqMode = this.context.FootPrintCursor.IsSoftFocus ? EAcquisitionMode.Snap : this.AcquisitionMode;
            acqMode = isgetLiveMaxFps ? EAcquisitionMode.Live : acqMode;

            ECameraAcquireMode? camAcqMode = null;
            switch (acqMode)
            {
                case EAcquisitionMode.Snap:
                case EAcquisitionMode.SnapLoop:
                    camAcqMode = ECameraAcquireMode.FramePart;
                    break;
                case EAcquisitionMode.Live:
                    camAcqMode = ECameraAcquireMode.Live;
                    if (timelapsSetting.UseFPS)
                    {
                        // While probing, the lowest nonzero rate is requested instead of the
                        // protocol's FPS.
                        fps = isgetLiveMaxFps ? 0.01 : (double)timelapsSetting.FPS; // FPSに0は設定できない。
                    }
                    else
                    {
                        fps = null;
                        // ライブ画像取得で必要最低限のFPSに戻して取得は可能だが
                        // ライブ画像を使用するいくつかの項目でおかしくなる可能性があるので、特に何も処理しない
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }


            // The AOI stays null here, so the parameter job runs without a crop region and records
            // none.
            CameraAOI aoi = null;

            this.acqPrmSetter = new AcquisitionParamSetter(
                ch,
                this.doneEvent[ch.CameraSetting.Number],
                camAcqMode,
                fps,
                aoi
                );
            // Normally the job runs on the thread pool, so several channels can be configured in
            // parallel and EndSetCameraParameterOrg waits later. The probe runs it inline, so the
            // event is already set when this returns.
            if (isgetLiveMaxFps == false)
            {
                ThreadPool.QueueUserWorkItem(this.acqPrmSetter.ThreadPoolCallback);
            }
            else
            {
                this.acqPrmSetter.ThreadPoolCallback(null);
            }

            // The controller is replaced on every call. With several channels, the mode of the
            // last call decides which controller the forwarding methods use.
            this.controller = CreateImgAcqChild(this, acqMode);
        }

        /// <summary>
        /// Snap maps to SingleAcquisition, and SnapLoop and Live map to SequentialAcquisition. Any
        /// other mode throws.
        /// </summary>
        private static IAcquisitionControllable CreateImgAcqChild(ImageAcquisition parent, EAcquisitionMode mode)
        {
            switch (mode)
            {
                case EAcquisitionMode.Snap:
                    return new SingleAcquisition(parent, mode);
                case EAcquisitionMode.SnapLoop:
                case EAcquisitionMode.Live:
                    return new SequentialAcquisition(parent, mode);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Forwards to the controller, so BeginSetCameraParameter must have run before; otherwise
        /// the controller is null.
        /// </summary>
        public void EndSetCameraParameter(Channel ch)
        {
            this.controller.EndSetCameraParameter(ch);
            
        }

        public void ExposureStart(List<Channel> ch, int retryCount = 0)
        {
            this.controller.ExposureStart(ch, retryCount);
        }

        public void TransferStart(List<Channel> ch, int retryCount = 0)
        {
            this.controller.TransferStart(ch, retryCount);
        }

        /// <summary>
        /// Waits for the parameter job, then checks the camera status, then waits for the camera to
        /// go idle. Each failure throws an ImageAcquisitionException that the handler below
        /// catches.
        /// </summary>
        public void EndSetCameraParameterOrg(Channel ch)
        {
            try
            {
                if (!this.doneEvent[ch.CameraSetting.Number].WaitOne(TIMEOUT_MS))
                {
                    throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_TimeOut_doneEvent);
                }

                var camera = ch.CameraSetting.Camera;

                // A bad status is ignored once AcquisitionExit has been called, so the loop can
                // end without raising.
                if (camera.IFunction.GetStatus() != ECameraStatus.OK)
                {
                    if (!this.IsAcquisitionExit)
                        throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_CameraStatus + this.acqPrmSetter.Status.ToString());
                }

                if (!camera.IProperty.CaptureIdleEvent.WaitOne(TIMEOUT_MS))
                {
                    throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_TimeOut_CaptureIdleEvent);
                }
            }
            catch (ImageAcquisitionException ex)
            {
                FrameWorkService.Provider.Current.WriteLog(new HandledException { Information = Name + " EndSetCameraParameter", InnerException = ex });

                // Recovery runs only when the parameter job itself reported a non-OK status. A
                // timeout with an OK job status is only logged, and the method returns normally.
                // Recovery resets every camera and repeats Begin and End for this channel, with
                // End going through the controller.
                if (this.acqPrmSetter.Status != ECameraStatus.OK)
                {
                    if (!this.IsAcquisitionExit)
                    {
                        this.ResumeCamera(ch.CameraSetting.Camera);
                        this.BeginSetCameraParameter(ch);
                        this.EndSetCameraParameter(ch);
                    }
                }
            }
        }

        public void ExposureStartOrg(List<Channel> chs, EAcquisitionMode mode)
        {

            Stopwatch sw = Stopwatch.StartNew();

            // Every camera is started before any is waited on, so exposures overlap. Snap and
            // SnapLoop capture one frame each, and Live captures continuously.
            foreach (var ch in chs)
            {
                var camera = ch.CameraSetting.Camera;

                switch (mode)
                {
                    case EAcquisitionMode.Snap:
                    case EAcquisitionMode.SnapLoop:
                        camera.IFunction.CaptureStart(1);
                        break;
                    case EAcquisitionMode.Live:
                        camera.IFunction.CaptureStart();
                        break;
                    default:
                        // Other modes start nothing, but the second loop still waits on their
                        // exposure event.
                        continue;
                }

            }

            foreach (var ch in chs)
            {
                var camera = ch.CameraSetting.Camera;
                // The timeout is the exposure in milliseconds plus 10240 ms. For example, 50,000
                // µs gives 50 + 10240 = 10290 ms.
                var timeout = TimeSpan.FromMilliseconds(camera.IProperty.ExposureTime_us / 1000 + 10 * KibSize);

                string result = "";
                // A timeout is only logged here; the transfer step then finds the missing frame
                // and raises the error.
                if (camera.IProperty.ExposureFinishEvent.WaitOne(timeout))
                {
                    result = "ExposureFinish";
                }
                else
                {
                    result = "ExposureTimeout";
                }


                Provider.Current.WriteLog(new TraceLog { Information = string.Format("{0} {1} Elapsed {2}ms Channel{3} Camera{4}",
                    Name, result, sw.ElapsedMilliseconds, ch.Number, ch.CameraSetting.Number) });
            }

            sw.Stop();

            float fmr = 0;
            if (this.frameRateCounter.CalcFrameRate(ref fmr))
            {
                Provider.Current.WriteLog(new TraceLog { Information = $"{Name} {fmr.ToString("0.00")} FPS" });
            }
        }

        /// <summary>
        /// Repeats parameter check, exposure and transfer once per field until
        /// CanNextAcquisitionExecute(false) returns false. The trace-log suppression flag is
        /// restored in finally even when an exception escapes.
        /// </summary>
        public void StartSequentialAcquisition(List<Channel> chs, EAcquisitionMode mode, int retryCount = 0)
        {
            var timestamp = 0;
            bool oldTraceLogSuppressesTraceLog = Provider.Current.SuppressesTraceLog;
            try
            {
                Provider.Current.SuppressesTraceLog = true;

                timestamp = Environment.TickCount;
                var frameCount = 0;

                for (;;)
                {
                    chs.ForEach(ch =>
                    {
                        this.EndSetCameraParameterOrg(ch);
                    });

                    this.ExposureStartOrg(chs, mode);
                    this.TransferStartOrg(chs, mode, retryCount);

                    //
                    //  FPS リミッタ
                    //
                    frameCount++;
                    if (this.setting.System.SequentialAcquisitionParameter.IsFPSLimitterEnabled &&
                        this.CanNextAcquisitionExecute(false))
                    {
                        // The target time is the start tick plus frameCount / limit seconds. For
                        // example, with a 5 FPS limit and frame 3, the loop waits until 600 ms
                        // after the start, sleeping 1 ms per check.
                        var nextTimestamp =  (int)( (double)frameCount / (double)this.setting.System.SequentialAcquisitionParameter.FpsLimitterSetting * 1000.0 + (double)timestamp );
                        while( nextTimestamp >= Environment.TickCount )
                        {
                            Thread.Sleep(1);
                        }
                    }

                    // The deliverer is waited on before the condition is checked, so a new field
                    // is not started while the previous one still blocks it.
                    this.deliverer.WaitForNextFieldMeasurementPossible();
                    if (!this.CanNextAcquisitionExecute(false))
                    {
                        break;
                    }

                    this.ExecuteNextAcquisition(false, 0);
                }
            }
            finally
            {
                Provider.Current.SuppressesTraceLog = oldTraceLogSuppressesTraceLog;
            }
        }

        /// <summary>
        /// UpdateMaxLiveQueueCount runs once per channel and each call overwrites the live limits,
        /// so the last channel's camera setting decides them. Transfer makes only one pass here;
        /// TransferStartOrgCore loops internally while frames keep coming.
        /// </summary>
        public void StartLiveAcquisition(List<Channel> chs, EAcquisitionMode mode, int retryCount = 0)
        {
            chs.ForEach(ch =>
            {
                this.UpdateMaxLiveQueueCount(ch.CameraSetting);
            });

            bool oldTraceLogSuppressesTraceLog = Provider.Current.SuppressesTraceLog;
            try
            {
                Provider.Current.SuppressesTraceLog = true;

                chs.ForEach(ch =>
                {
                    this.EndSetCameraParameterOrg(ch);
                });

                this.ExposureStartOrg(chs, mode);
                this.TransferStartOrg(chs, mode, retryCount);
            }
            finally
            {
                Provider.Current.SuppressesTraceLog = oldTraceLogSuppressesTraceLog;
            }
        }

        public void LiveAcqisitionEnd()
        {
            bool oldTraceLogSuppressesTraceLog = Provider.Current.SuppressesTraceLog;
            try
            {
                Provider.Current.SuppressesTraceLog = true;
                this.EndAcquireFieldImage();
            }
            finally
            {
                Provider.Current.SuppressesTraceLog = oldTraceLogSuppressesTraceLog;
            }
        }

        /// <summary>
        /// Runs the transfer loop, logs it if it took over 1 ms, and applies the minimum imaging
        /// time. Exceptions thrown inside the ImageAcquisitionException handler are not caught by
        /// the later general handler and go straight to the caller.
        /// </summary>
        public void TransferStartOrg(List<Channel> chs, EAcquisitionMode mode, int retryCount)
        {
            try
            {
                //
                //  capture loop
                //
                var sw = Stopwatch.StartNew();
                TransferStartOrgCore(chs, mode, retryCount);
                sw.Stop();

                if (sw.Elapsed > TimeSpan.FromMilliseconds(1))
                {
                    Provider.Current.WriteLog(new TraceLog { Information = this.Name + " TransferLoop Elapsed " + sw.ElapsedMilliseconds.ToString() + "ms" });
                }

                //
                //  wait random
                //
                this.WaitAfterTransfer(chs, mode);
            }
            catch (ImageAcquisitionException ex)
            {
                // The query is lazy: each use (the join for the log, each Any check and the final
                // log) calls GetStatus again, so the checks read the current status each time.
                var statuses = chs.Select(ch => ($"Camera{ch.CameraSetting.Number}", ch.CameraSetting.Camera.IFunction.GetStatus()));
                var traceLog = new HandledException
                {
                    Information = $"{Name} TransferStart, mode:{mode}, status:{string.Join(",", statuses)}, retry:{ex.Retry}",
                    InnerException = ex
                };
                Provider.Current.WriteLog(traceLog);

                // Cameras already in IncorrectSetting are left alone and the others are stopped.
                // No retry follows and nothing is rethrown, so the method returns normally.
                if (statuses.Any(item => item.Item2 == ECameraStatus.IncorrectSetting))
                {
                    foreach (var ch in chs.Where(ch => ch.CameraSetting.Camera.IFunction.GetStatus() != ECameraStatus.IncorrectSetting))
                    {
                        ch.CameraSetting.Camera.IFunction.CaptureStop();
                    }

                    // Live中設定NGエラー
                    // IncorrectSettingでは、CameraStopされていないため、このままハンドリング対象外にすると
                    // カメラが次回使えなくなる可能性があるため、停止処理を呼び、再取得は行われなくする。

                    this.OffLightSourcePower();
                }
                else if (statuses.Any(item => item.Item2 == ECameraStatus.FrameCleaning))
                {
                    // For FrameCleaning only the alarm is raised; the cameras are not stopped here
                    // and nothing is rethrown.
                    Provider.Current.RaiseAlarm(AlarmDefines.ImageAcquisitionCaptureError);
                }
                else
                {
                    if (ex.Retry)
                    {
                        FootPrintCursor f;
                        int overallCount;
                        int oneFieldCount;
                        int retryNext;

                        // Retry path: stop and drain everything, remove the images already indexed
                        // for this field, step the caller back by that field's images, then expose
                        // and transfer again with the count raised by one.
                        try
                        {
                            //
                            // Control stop
                            //
                            this.ForceStopLiveAcquisition(chs);


                            //
                            // Retry preparation
                            //
                            f = this.deliverer.MeasurementContextViewModel.FootPrintCursor.Clone() as FootPrintCursor;
                            // overallCount is filled by the deliverer with the number of removed
                            // index elements for the cloned field cursor.
                            overallCount = 0;
                            this.deliverer.DeleteImageIndexElementsOfSpecifiedOneField(f, ref overallCount);

                            // Clears the writer cancel flag that ForceStopLiveAcquisition just
                            // set, so the repeated capture can be written.
                            this.deliverer.SetImageDelivForImageWriterDoCancelParam(false);
                            this.deliverer.MeasurementContextViewModel.FootPrintCursor.ResetTimepoint();

                            // Integer division across channels. For example, 12 removed images
                            // over 3 channels give 4 per field.
                            oneFieldCount = overallCount / chs.Count;
                            this.ExecuteNextAcquisition(true, oneFieldCount);

                            // A true value suppresses BeginAcqireFieldImage on the repeated pass.
                            // The transfer loop clears it again at its start.
                            this.isResumed = true;

                            this.OnLightSourcePower();


                            //
                            //   retry
                            //
                            retryNext = ex.RetryCount + 1;
                            // These calls go through the controller, and a failure inside them is
                            // handled by a nested TransferStartOrg, so repeated retries nest until
                            // the count reaches FASTTIME_RETRY_COUNT.
                            this.ExposureStart(chs, retryNext);
                            this.TransferStart(chs, retryNext);
                        }
                        catch (Exception e)
                        {
                            // If the retry itself fails, the resume mark is dropped, everything is
                            // stopped again, and the error goes to the caller.
                            this.isResumed = false;

                            this.ForceStopLiveAcquisition(chs);

                            Provider.Current.WriteLog(new TraceLog { Information = "ResumeException" + e.Message });

                            throw e;
                        }

                        // A retry that completes counts as handled; nothing is rethrown.
                        return;
                    }

                    // Live capture without a retry allowance is stopped and the error is wrapped
                    // for the caller.
                    if (mode == EAcquisitionMode.Live)
                    {
                        this.ForceStopLiveAcquisition(chs);

                        throw GetAcquisitionError(Resources.ImageAcquisition_LiveAcquisitionError, ex);
                    }

                    // Snap and SnapLoop recovery: stop, reset every camera, reapply parameters,
                    // light the sample only during exposure, then transfer with the count raised
                    // by one.
                    chs.ForEach(ch => { ch.CameraSetting.Camera.IFunction.CaptureStop(); });

                    //
                    //  カメラ取得を再開する
                    //
                    chs.ForEach(ch => ResumeCamera(ch.CameraSetting.Camera));
                    this.isResumed = true;

                    //
                    //  カメラ設定
                    //
                    chs.ForEach(ch => this.BeginSetCameraParameter(ch));
                    chs.ForEach(ch => this.EndSetCameraParameter(ch));
                    this.OnLightSourcePower();

                    //
                    //  再取得
                    //
                    int resumeRetryNext = ex.RetryCount + 1;
                    this.ExposureStart(chs, resumeRetryNext);
                    this.OffLightSourcePower();
                    this.TransferStart(chs, resumeRetryNext);

                    Provider.Current.WriteLog(new TraceLog { Information = this.Name + " " + string.Join(",", statuses) + " Handler Executed" });
                }
            }
            catch (Exception ex)
            {
                // Any other error is logged. In Live mode the cameras are stopped and the light is
                // switched off before the wrapped error is thrown.
                Provider.Current.WriteLog(new HandledException { Information = Name + " TransferStart, mode" + mode.ToString(), InnerException = ex });

                if (mode == EAcquisitionMode.Live)
                {
                    chs.ForEach(ch => ch.CameraSetting.Camera.IFunction.CaptureStop());
                    this.OffLightSourcePower();
                }

                throw GetAcquisitionError(Resources.ImageAcquisition_AcquisitionError, ex);
            }
        }

        /// <summary>
        /// Capture is stopped before the buffers are cleared, so no frame is added after the clear.
        /// The writer is then told to cancel, and the wait may rethrow a pending worker exception.
        /// </summary>
        void ForceStopLiveAcquisition(List<Channel> chs)
        {
            chs.ForEach(ch =>
            {
                ch.CameraSetting.Camera.IFunction.CaptureStop();
            });
            OffLightSourcePower();

            chs.ForEach(ch =>
            {
                ch.CameraSetting.Camera.IProperty.ImageBuffer.Clear();
            });

            this.deliverer.SetImageDelivForImageWriterDoCancelParam(true);
            WaitTaskCompletion();
        }

        /// <summary>
        /// RiseErrorException passes through unchanged. Other errors become a new Exception whose
        /// message is the given text, a line break, and the inner message; an empty inner message
        /// adds nothing.
        /// </summary>
        private Exception GetAcquisitionError(string message, Exception ex)
        {
            // イベント通知とかで RiseErrorException がすでにスローされてくるかもしれないのでそのときは気にしない
            if (ex is RiseErrorException)
            {
                return ex;
            }

            // Inner Exceptionにすると、エラーメッセージに反映されないため、Messageに格納。
            var builder = new StringBuilder();
            builder.Append(message);

            if (!string.IsNullOrEmpty(ex.Message))
            {
                builder.AppendLine();
                builder.Append(ex.Message);
            }

            return new Exception(builder.ToString(), ex);
        }

        private void TransferStartOrgCore(List<Channel> chs, EAcquisitionMode mode, int retryCount)
        {
            //
            // isResumedがfalseは、最初取得時に実行される状態のみになる。
            //
            if( mode == EAcquisitionMode.Live && this.isResumed == false )
            {
                // Raised only on a first live pass. A pass that follows a retry has isResumed set,
                // and the flag is cleared just below.
                this.BeginAcqireFieldImage();
            }

            //
            // Captureを止めたカメラを記録するための変数
            //
            Dictionary<int, bool> stopedCameraDic = new Dictionary<int, bool>();
            // Keyed by channel number; two channels with the same number would make Add throw.
            foreach (var ch in chs)
            {
                stopedCameraDic.Add(ch.Number, false);
            }

            for (;;)
            {
                // Throws once every camera has been stopped, because no further frame can arrive.
                CheckCameraStatus(mode,retryCount,stopedCameraDic);

                // Retryした際に有効になる。
                // isResumedのreset方法が不明なため、最初に一度falseにおとしておく
                this.isResumed = false;

                // Waits for each running camera's buffer signal. It may stop cameras and mark them
                // in stopedCameraDic.
                WaitCameraImageTransfer(chs, mode, retryCount, stopedCameraDic);

                // モノクロ BinningギャルLive時にBuffer溢れ対策
                // キューイングされたフレームのうち、画像カウントが少ないカメラ分だけキューイングするようにする
                List<int> queueCountList = chs.Select(ch => ch.CameraSetting.Camera.IProperty.ImageBuffer.GetQueueCount()).ToList();
                // Min and Max throw on an empty channel list, so chs must hold at least one
                // channel.
                var minQueue = queueCountList.Min();
                var maxQueue = queueCountList.Max();

                if ( mode == EAcquisitionMode.Live)
                {
                    // In Live, a camera with no frame yet sends the loop back to wait, because
                    // frame sets are only taken whole.
                    if (minQueue < 1)
                    {
                        continue;
                    }

                    // Overflow needs both a camera queue above MaxLiveQueueCount and a writer
                    // backlog above the threshold. The plain Exception reaches TransferStartOrg's
                    // general handler, so it stops live capture and is not retried.
                    if( maxQueue > MaxLiveQueueCount && this.Deliverer.ImageWriterReadyQueueCount > this.ThresholdLiveWriterQueueCount )
                    {
                        throw new Exception(string.Format(Resources.EXEC_ImageAcquisition_Buffer, MaxLiveQueueCount, Deliverer.ImageWriterReadyQueueCount)
                                            + Environment.NewLine + Resources.EXEC_ImageAcquisition_Transfer_MaxLiveQueCount_IF);
                    }

                }
                else
                {
                    // Outside Live, a camera without a frame after the wait is an error.
                    if (minQueue < 1)
                    {
                        throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_Transfer_QueCount);
                    }
                }

                bool needNextAcuisition = false;
                // Takes at most the smallest queue count, so every camera contributes one frame
                // per set. For example, queues of 2 and 5 give two sets, and three frames stay
                // queued on the second camera.
                for (int i = 0; i < minQueue; i++)
                {
                    // 1fame毎にmeasurementContextViewModel.FootPrintCursorを取得する。
                    // ディープコピーしたcursorをImageDelivererに渡すことで、
                    // measurementContextViewModel.FootPrintCursorの更新が反映されないようにしています。
                    AddImageToProcessingQueue(chs, mode);

                    if (mode == EAcquisitionMode.Live)
                    {
                        // A skipped frame on any camera aborts the pass; it is retryable while
                        // retryCount is below FASTTIME_RETRY_COUNT.
                        if (chs.Exists((ch) => { return ch.CameraSetting.Camera.IFunction.GetStatus() == ECameraStatus.FRAMESKIP; }))
                        {
                            bool retry = retryCount < FASTTIME_RETRY_COUNT;
                            throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_FRAMESKIP, retry, retryCount);
                        }

                        // When the caller wants more, the next acquisition is started and the next
                        // queued frame set is taken. If all sets are used, the outer loop waits
                        // for new frames.
                        if (this.CanNextAcquisitionExecute(false))
                        {
                            this.ExecuteNextAcquisition(false, 0);
                            needNextAcuisition = true;
                            continue;
                        }
                        else
                        {
                            // No further acquisition is wanted, so every camera is stopped and
                            // marked.
                            chs.ForEach(ch => { ch.CameraSetting.Camera.IFunction.CaptureStop(); stopedCameraDic[ch.Number] = true; });
                        }
                        
                    }

                    // Snap and SnapLoop take only one frame set per call.
                    needNextAcuisition = false;
                    break;
                }

                if (!needNextAcuisition)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// An empty dictionary never throws. The retry flag is set only in Live with retries left.
        /// </summary>
        private void CheckCameraStatus(EAcquisitionMode mode, int retryCount, Dictionary<int,bool> stopedCameraDic)
        {
            // 全カメラのCaptureが停止済みか調べる
            if (stopedCameraDic.Count > 0 && stopedCameraDic.Values.All(item => item))
            {
                bool retry = mode == EAcquisitionMode.Live && retryCount < FASTTIME_RETRY_COUNT;
                throw new ImageAcquisitionException(this.Name + " TransferLoop all stopped capture camera", retry, retryCount);
            }

        }

        private void WaitCameraImageTransfer(List<Channel> chs, EAcquisitionMode mode, int retryCount, Dictionary<int,bool> stopedCameraDic)
        {
            // カメラデバイスの終了を待つ
            foreach (var ch in chs)
            {
                // Cameras already stopped are skipped. Trace logging is forced on just for this
                // note and then restored to its previous state.
                if (stopedCameraDic[ch.Number])
                {
                    var oldTraceLogSuppressesTraceLog = Provider.Current.SuppressesTraceLog;
                    Provider.Current.SuppressesTraceLog = false;
                    Provider.Current.WriteTraceLog(this.Name + " TransferLoop skip stopped capture camera " + ch.CameraSetting.Key);
                    Provider.Current.SuppressesTraceLog = oldTraceLogSuppressesTraceLog;
                    continue;
                }

                var camera = ch.CameraSetting.Camera;
                // The base timeout is the transfer time in ms plus 10 s. For example, 50,000 µs
                // gives 10050 ms, and Live outside a resumed pass gives 30050 ms.
                var timeout = TimeSpan.FromMilliseconds(camera.IProperty.FrameTranceferTime_us / 1000 + 10000);
                

                if (mode == EAcquisitionMode.Live)
                {
                    // RetryしたLive取得時のターゲットカメラ待機時間はExpose時間が長すぎるので
                    // 設定せずに使用する
                    // 必要以上に待機するようだと、Retry後の取得でFastTimeになる可能性がでてくる
                    if (!isResumed)
                    {
                        timeout = TimeSpan.FromMilliseconds(camera.IProperty.FrameTranceferTime_us / 1000 + 30000);
                    }

                    // Stops capture before waiting when no further acquisition is allowed or
                    // enough frames are queued. The wait below still runs, so the remaining frame
                    // or the stop signal is picked up.
                    if ( !CanNextAcquisitionExecute(true) || IsEnoughToAcquireed(camera.IProperty.ImageBuffer.GetQueueCount()) )
                    {
                        // 次の取得のために撮像を止める（前提）
                        camera.IFunction.CaptureStop();
                        stopedCameraDic[ch.Number] = true;
                    }
                }

                // WaitAny returns the index of the signalled handle, or WaitHandle.WaitTimeout.
                // Index 0 lets the loop move on to the next camera; other unexpected indices fall
                // through the same way.
                var index = WaitHandle.WaitAny(camera.IProperty.ImageBuffer.SyncEvents.AutoEventArray, timeout);
                // 撮像が止められていて、且つ、Timeoutではない場合は、ループを抜ける
                if (index == 1)
                {
                    if (mode != EAcquisitionMode.Live)
                    {
                        // Outside Live this leaves the loop, so cameras after this one are not
                        // waited on in this pass.
                        break;
                    }
                    else
                    {
                        // In Live the camera is stopped and the light switched off, and the method
                        // returns without waiting on the remaining cameras.
                        camera.IFunction.CaptureStop();
                        stopedCameraDic[ch.Number] = true;
                        this.OffLightSourcePower();

                        return;

                    }
                }
                else if (index == 0x102)  // 0x102 == 258 => TIMEOUT
                {
                    bool retry = mode == EAcquisitionMode.Live && retryCount < FASTTIME_RETRY_COUNT;
                    throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_Transfer_WaitTime, retry, retryCount);
                }
            }

        }

        /// <summary>
        /// Channel order must match the cursor's Cs and CurrentChannels lists, because the position
        /// in chs selects the entries for each frame.
        /// </summary>
        private void AddImageToProcessingQueue(List<Channel> chs, EAcquisitionMode mode)
        {

            // 1fame毎にmeasurementContextViewModel.FootPrintCursorを取得する。
            // ディープコピーしたcursorをImageDelivererに渡すことで、
            // measurementContextViewModel.FootPrintCursorの更新が反映されないようにしています。
            foreach ((int Index, Channel ch) in chs.Select((ch1, Index) => (Index, ch1)))
            {
                var image = ch.CameraSetting.Camera.IProperty.ImageBuffer.GetImage();
                FootPrintCursor cursor = this.deliverer.MeasurementContextViewModel.FootPrintCursor.Clone() as FootPrintCursor;
                cursor.C = cursor.Cs[Index];
                cursor.CurrentChannel = cursor.CurrentChannels[Index];

                // UIのカレントcursorを、カレントChのcursorに書き換えている
                // このつど、仮FrameIdも設定されているが、次回処理に対して、
                // 正しく加算されないので
                // ProcessingWorker内で後から更新を行う
                this.SetFootPrintCursor(cursor);

                // DPC source frames are not queued for alignment here; PrepareImageForDelivering
                // queues one cursor per finished DPC image.
                if (!IsCreateDPCImage(cursor, this.context))
                {
                    this.deliverer.alignmentQueue.Enqueue(cursor);
                }

                // A failure from an earlier frame is raised before any more work is queued.
                this.ThrowWorkerException();
                // Each lambda captures that iteration's own image, channel and cursor, so frames
                // do not share variables once on the worker.
                this.ProccesingWorker.EnqueueTask(
                    () => this.DoProcessingWork(image, ch, cursor, mode));
            }
        }

        private void WaitAfterTransfer(List<Channel> chs, EAcquisitionMode mode)
        {
            // Live capture and an empty channel list skip the timing step entirely.
            if (mode == EAcquisitionMode.Live || chs.Count == 0)
            {
                return;
            }

            //
            //  経過時間チェック
            //
            var now = DateTime.Now;
            // Milliseconds since the previous transfer; storing now first makes the next call
            // measure from this one.
            var diff = (int)(now - this.lastImageTransferTime).TotalMilliseconds;
            this.lastImageTransferTime = now;

            //
            //  取得タイミング調整 (最小取得時間)
            //
            var minImagingTimeParam = this.setting.System.AcquisitionParameter.MinImagingTimeParameter;

            var waitCount = 0;
            if (minImagingTimeParam.MinImagingTime > 0)
            {
                var minWaitSec = minImagingTimeParam.MinImagingTime;

                //
                // 取得画像サイズ比例で取得時間を短縮
                //  2x2 → 1/4
                //  4x4 → 1/16
                //
                if (minImagingTimeParam.IsEnableImageSize)
                {
                    // The smallest binning among the channels is used, which gives the longest
                    // wait.
                    var binning = chs.Min(ch => ch.CameraSetting.Binning);
                    minWaitSec = minImagingTimeParam.MinImagingTime / (binning * binning);
                }

                // The wait is the base time plus the base time times the ratio for each extra
                // channel, minus time already spent. For example, 400 with binning 2 gives 100;
                // with ratio 0.5 and 3 channels that gives 100 + 100 × 0.5 × 2 = 200, and with 150
                // ms elapsed the wait is 50 ms.
                waitCount = (int)((decimal)minWaitSec + ((decimal)minWaitSec * minImagingTimeParam.ImageCountRatio * (chs.Count - 1)) - (decimal)diff);
                if (waitCount > 0)
                {
                    System.Threading.Thread.Sleep(waitCount);
                }
            }
            
            // Logged only when the debug menu is enabled.
            if (this.setting.User.DebugParameter.HasDebugMenuShow)
            {
                //
                //  ログ
                //
                Provider.Current.WriteLog(new TraceLog
                {
                    ClassName = typeof(ImageAcquisition).Name,
                    MethodName = MethodBase.GetCurrentMethod().Name,
                    Information = string.Format("Elapsed:{0}[ms], Wait:{1}[ms]", diff, waitCount > 0 ? waitCount : 0) //  単位を統一するため、waitCountは負の時は０を設定する。
                });
            }
        }

        /// <summary>
        /// ライブ画像取得設定時に上限値をセットする。
        /// 転送ループ(TransferStartOrgCore)で
        /// キューイング済数の閾値として参照される
        /// </summary>
        private int MaxLiveQueueCount { get; set; } = DEFAULT_MAX_LIVE_QUEUE_COUNT;

        /// <summary>
        /// ライブ画像取得設定時に、画像バッファキュー数の閾値を計算した値を設定。
        /// (バッファキュー数と乗算され、閾値未満)
        /// 転送ループ（TransferStartOrgCore）内で参照される値
        /// </summary>
        private int ThresholdLiveWriterQueueCount { get; set; } = 0;

        /// <summary>
        /// Frees memory, then sizes the live queue limit, the writer ring buffer and the writer
        /// backlog threshold from the available memory and the frame size. StartLiveAcquisition
        /// calls it before any frame is captured.
        /// </summary>
        private void UpdateMaxLiveQueueCount(CameraSetting aqs)
        {
            //
            //  GC関連の処理（メモリ開放、シーケンシャル撮像に充てるメモリサイズの見積り）を行います
            //  GC関連は、画像タイプなどで設定が異なるので、撮影ノードより、先に設定する必要がある
            //
            double beforeReleaseGC = System.GC.GetTotalMemory(false) / (double)GibSize;
            // The GC mode comes from the system setting and the camera product name; heap sizes
            // before and after are logged in GB.
            string ReleaseGCResult = this.ReleaseMemory(aqs, this.setting.System.SequentialAcquisitionParameter.FastTimeGCMode);
            double afterReleaseGC = System.GC.GetTotalMemory(false) / (double)GibSize;
            Provider.Current.WriteLog(new TraceLog { Information = string.Format("{0} before:{1:G3}GB, after:{2:G3}GB", ReleaseGCResult, beforeReleaseGC, afterReleaseGC) });

            //
            //  取得環境の算定
            //
            double availMem = this.GetAvailableMemoryKBytes();
            // The deliverer's UI queue count for this camera setting drives MaxLiveQueueCount;
            // results of 3 or less fall back to DEFAULT_MAX_LIVE_QUEUE_COUNT.
            var LiveQueCUentForDelivering = this.Deliverer.SetUIDelivParam(aqs);
            this.MaxLiveQueueCount = (LiveQueCUentForDelivering * LIVE_QUEUE_MAGIN_RATE) > DEFAULT_MAX_LIVE_QUEUE_COUNT ?
                (LiveQueCUentForDelivering * LIVE_QUEUE_MAGIN_RATE) : DEFAULT_MAX_LIVE_QUEUE_COUNT;

            var protocol = this.experiment.CurrentImagingProtocol;
            // The frame size uses the bit depth of the first enabled channel; First throws if no
            // channel is enabled.
            double dataSize = EstimateIndexCalculater.GetImageDataSize_byte(aqs, IsCameraCropEnabled, protocol.EnabledChannels.First().ViewSetting.BitDepth);

            //
            //  リングバッファのMax個数を求める
            //
            int maxRingBufCount = (int)((availMem * memoryRatioOfUsingLiveBuffer) / (dataSize / (double)KibSize)) - this.MaxLiveQueueCount;
            int minRingBufCount = 10;
            maxRingBufCount = maxRingBufCount > minRingBufCount ? maxRingBufCount : minRingBufCount;

            this.Deliverer.SetImageDelivForImageWriterRecParam(maxRingBufCount);
            // At the floor of 10 the threshold equals the buffer count; above it, the 0.7 ratio
            // applies.
            this.ThresholdLiveWriterQueueCount = maxRingBufCount > minRingBufCount ? (int)Math.Ceiling(maxRingBufCount * LIVE_WRITER_QUEUE_MAGIN_RATIO) : maxRingBufCount;

            Provider.Current.WriteLog(new TraceLog { Information = string.Format("Update {0}:{1}, {2}:{3}, AvailableMemory: {4}KB",
                                                                                        nameof(this.MaxLiveQueueCount), this.MaxLiveQueueCount,
                                                                                        nameof(this.ThresholdLiveWriterQueueCount), this.ThresholdLiveWriterQueueCount,
                                                                                        availMem) });
        }

        /// <summary>
        /// 取得可能メモリのKBytes数を取得する。
        /// </summary>
        /// <returns>取得可能メモリ量 (KB)</returns>
        private double GetAvailableMemoryKBytes()
        {
            // Returns free physical memory in KB via the VisualBasic ComputerInfo class. A failure
            // leaves the 100 MB default and is logged.
            Microsoft.VisualBasic.Devices.ComputerInfo compInfo;

            // Evaluated as a constant: 100 × 1,048,576 / 1024 = 102,400 KB.
            const double MinAvailableMem = 100 * MibSize / KibSize; // 取得に失敗した場合は、100MB固定とする

            double availableMem = MinAvailableMem;
            try
            {
                compInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
                availableMem = compInfo.AvailablePhysicalMemory / (double)KibSize;
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException { Information = MethodBase.GetCurrentMethod().Name, InnerException = ex });
                Provider.Current.WriteLog(new TraceLog { Information = MethodBase.GetCurrentMethod().Name + " use default memory size " + MinAvailableMem + "KB" });
            }

            if (!Environment.Is64BitProcess)
            {
                // A 32-bit process is also capped at 2 GB minus its private memory. For example,
                // 1,500,000 KB private gives a cap of 2,097,152 − 1,500,000 = 597,152 KB.
                var privateMem = Process.GetCurrentProcess().PrivateMemorySize64 / (double)KibSize;
                var limitMem = 2.0 * GibSize / KibSize - privateMem;
                availableMem = availableMem < limitMem ? availableMem : limitMem;
            }

            return availableMem;
        }

        private string ReleaseMemory(CameraSetting aqs, FastTimeGCMode mode)
        {
            // Returns the localized description of what was done, for the caller's log line.
            if (mode == FastTimeGCMode.None)
            {
                return Resources.ImageAcquisition_ReleaseAction_NoAction;
            }

            // Any mode not listed below keeps this no-action fallback.
            Func<string> releaseAction = ()=> Resources.ImageAcquisition_ReleaseAction_NoAction;

            if (mode == FastTimeGCMode.NormalCollection)
            {
                //
                //  強制的に一般GCとする
                //
                releaseAction = this.ReleaseMemoryNormalGC;
            }
            else if (mode == FastTimeGCMode.LOHCompaction)
            {
                //
                //  強制的にLOH圧縮GCとする
                //
                releaseAction = this.ReleaseMemoryLOHCompaction;
            }
            else if (mode == FastTimeGCMode.Default)
            {
                //
                //  デフォルトのGCを使う(カメラにより異なる)
                //
                if (aqs.CameraConnectionInfo.ProductName == CameraProviderItems.CameraName.VN_101.ToString())
                {
                    //
                    //  VN101カメラの場合は一般GCとする
                    //
                    releaseAction = this.ReleaseMemoryNormalGC;
                }
                else
                {
                    //
                    //  VN101カメラ以外の場合はLargeObjectHeapの圧縮GCとする
                    //
                    releaseAction = this.ReleaseMemoryLOHCompaction;
                }
            }

            // Runs the chosen collection synchronously on the calling thread before the memory
            // figures are read again.
            return releaseAction();
        }

        private string ReleaseMemoryNormalGC()
        {
            // The second collection reclaims objects whose finalizers ran during the wait.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            return Resources.ImageAcquisition_ReleaseMemory_ForceNormalGC;
        }

        private string ReleaseMemoryLOHCompaction()
        {
            // CompactOnce is reset after the next full blocking collection, so it is set again
            // before the second collection to compact once more.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            System.GC.Collect();

            return Resources.ImageAcquisition_ReleaseMemory_ForceLOHCompactionGC;
        }

        #region Processing Worker
        BlockingTaskWorker proccesingWorker;
        private BlockingTaskWorker ProccesingWorker
        {
            // Created on first use, including from Dispose if no frame was ever processed.
            get
            {
                if (this.proccesingWorker == null)
                {
                    // One thread keeps frames processed in queue order; the deliverer has its own
                    // workers.
                    int threadCount = 1;    // DelivererにWorker作成したため、ここを1のままにしておかないと、
                                            // 転送だけ増えてしまい、装置落ちする。

                    this.proccesingWorker = new BlockingTaskWorker(threadCount) { Name = "ProccesingWorker" };
                    // Wait and enqueue times are logged only when they exceed 1 ms.
                    this.proccesingWorker.WaitCompleted = span =>
                        {
                            if (span > TimeSpan.FromMilliseconds(1))
                            {
                                LogHelper.WriteTotalMillisecondsToTraceLog(this.Name, this.proccesingWorker.Name + " Wait Completion Elapsed", span, true);
                            }
                        };
                    this.proccesingWorker.EnqueueCompleted = span =>
                        {
                            if (span > TimeSpan.FromMilliseconds(1))
                            {
                                LogHelper.WriteTotalMillisecondsToTraceLog(this.Name, this.proccesingWorker.Name + " Wait Enqueue Elapsed", span, true);
                            }
                        };
                }
                return this.proccesingWorker;
            }
        }
        /// <summary>
        /// The pending worker exception is popped here and rethrown. The frames queued before it
        /// was seen may fail too; their exceptions are dropped with it, so no later wait or run
        /// rethrows them.
        /// </summary>
        private void ThrowWorkerException()
        {
            var ex = this.ProccesingWorker.PopException();
            if (ex != null)
            {
                this.ProccesingWorker.WaitTaskCompletion();
                while (this.ProccesingWorker.PopException() != null) { }
                throw ex;
            }
        }
        #endregion
        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // The worker is stopped before the deliverer it feeds. Event dispose errors are
            // ignored, and doneEvent is nulled so the loop is skipped on a later call.
            this.ProccesingWorker.Dispose();
            this.Deliverer.Dispose();
            if (this.doneEvent != null)
            {
                foreach (var d in this.doneEvent)
                {
                    try { d.Value.Dispose(); }
                    catch { }
                }
                this.doneEvent = null;
            }
        }

        #region Wait Task
        /// <summary>
        /// 全ての現在処理が完了するまで待つ。
        /// </summary>
        public void WaitTaskCompletion()
        {
            this.WaitTaskCompletion(ImageDeliverer.EWaitTaskMode.UI_Analyzer_Writer, null);
        }

        public void WaitTaskCompletionForSoftFocus(ImageDeliverer.EWaitTaskMode mode = ImageDeliverer.EWaitTaskMode.UI_Analyzer_Writer)
        {
            this.WaitTaskCompletion(mode, null);
        }

        /// <summary>
        /// 全ての現在処理が完了するまで待つ。
        /// </summary>
        public void WaitTaskCompletion(Action<BlockingTaskWorkerCompletionEventArg> postProcess)
        {
            WaitTaskCompletion(ImageDeliverer.EWaitTaskMode.UI_Analyzer_Writer, postProcess);
        }


        private void WaitTaskCompletion(ImageDeliverer.EWaitTaskMode mode = ImageDeliverer.EWaitTaskMode.UI_Analyzer_Writer,
                                        Action<BlockingTaskWorkerCompletionEventArg> postProcess = null)
        {
            // The worker is drained and its pending error rethrown before the deliverer is waited
            // on, so the deliverer's wait covers every frame the worker has handed over.
            this.ProccesingWorker.WaitTaskCompletion();
            this.ThrowWorkerException();

            this.deliverer.WaitTaskCompletion(mode, postProcess);
        }
        #endregion

        #region Image coorection and delivering
        /// <summary>
        /// Do coorection and deliver.
        /// </summary>
        /// <param name="originalImage">Target image.</param>
        /// <param name="ch">Caputure channel.</param>
        /// <param name="cursor">Cursor.</param>
        /// <param name="acqMode"></param>
        private void DoProcessingWork(YCVImage originalImage, Channel ch,
                                      FootPrintCursor cursor, EAcquisitionMode acqMode)
        {
            Stopwatch sw = Stopwatch.StartNew();

            // The dark-cache key is taken before rotation, so it uses the frame's width and height
            // as captured.
            var lastDarkImageKey = new Tuple<string, int, int, int>(
                                            this.FlatFieldCorrector.GetDarkImageFileName(ch),
                                            (int)ch.CameraSetting.Binning,
                                            originalImage.Width, originalImage.Height);

            if (acqMode != EAcquisitionMode.Live)
            {
                // Outside Live, rotation and correction run here on the worker thread, before
                // delivery.
                originalImage.RotateFlip(ChannelCamportInfoWrap.GetCamPortImageRotation(ch).ToRotateFlipType());
                originalImage = this.DoImageCorrection(ch, originalImage);

                // Returns false while a DPC field still lacks frames; nothing is delivered then.
                bool isDeliverable = PrepareImageForDelivering(ref originalImage, cursor);
                if (!isDeliverable)
                {
                    return;
                }

                var prevDarkImage = this.GetDarkImage(lastDarkImageKey);
                // Both packages start with the same image and dark image objects; stitching below
                // may replace either image.
                var imagePackage = new DelivererDataPackage(DelivererColabo.None) { Image = originalImage, DarkImage = prevDarkImage };

                // Image coorection and delivering.
                var imagePackageForNextAlignment = new DelivererDataPackage(DelivererColabo.None) { Image = originalImage, DarkImage = prevDarkImage };
                // Stitching is skipped when a camera crop is active.
                if ((this.setting.StitchParameter.IsStitchEnabled) && !this.IsCameraCropEnabled)
                {
                    SetCorrectionImages(imagePackage, imagePackageForNextAlignment, originalImage, prevDarkImage, ch, this.setting.StitchParameter.CanSaveTrimedImage);
                }

                this.deliverer.DeliverNewImage(imagePackage, imagePackageForNextAlignment, cursor);
            }
            else
            {
                //
                //  ライブ画像取得
                //

                cursor.IsLiveAcquisition = true;

                // In Live the rotation, correction and dark lookup are packed into an action
                // stored on the writer package. This method does not run it.
                var doRotateAndCorrection = new Action<DelivererDataPackage>(p =>
                {
                    p.Image.RotateFlip(ChannelCamportInfoWrap.GetCamPortImageRotation(ch).ToRotateFlipType());
                    p.Image = this.DoImageCorrection(ch, p.Image);
                    p.DarkImage = this.GetDarkImage(lastDarkImageKey);

                    p.IsRotateAndCorrectionCompleted = true;
                });

                // The view package starts with the uncorrected frame.
                var imagePackageForView = new DelivererDataPackage(DelivererColabo.None) { Image = originalImage };
                var imageForWriter = new DelivererDataPackage(DelivererColabo.Correct_Rotate_Clipping) { Image = originalImage, DoRotateAndCorrection = doRotateAndCorrection, IsRotateAndCorrectionCompleted = false };
                var imageForWriterSecondsAction = new Action<DelivererDataPackage, DelivererDataPackage, YCVImage, YCVImage>
                (
                    (DelivererDataPackage forView, DelivererDataPackage forWriter, YCVImage imageCorrected, YCVImage darkCorrected) =>
                    {
                        // Statistics are computed over the whole pixel array, starting from the
                        // extreme values so the first pixel replaces both.
                        var calcStatistics = new Action<YCVImage>(img =>
                        {
                            ushort min = ushort.MaxValue, max = ushort.MinValue;
                            ImageHistogramMaker.CalcMinMax(img.data, 0, img.data.Length, ref min, ref max);

                            img.Description.MinIntensity = min;
                            img.Description.MaxIntensity = max;
                        });

                        // The first trimming pass stitches, if enabled, and fills statistics for
                        // both packages, marking both as done.
                        if (forWriter.IsTrimmingCompleted == false)
                        {
                            if ((this.setting.StitchParameter.IsStitchEnabled) && !this.IsCameraCropEnabled)
                            {
                                SetCorrectionImages(forView, forWriter, imageCorrected, darkCorrected, ch, this.setting.StitchParameter.CanSaveTrimedImage);
                            }

                            calcStatistics(forWriter.Image);
                            forWriter.IsTrimmingCompleted = true;

                            if (forView != null)
                            {
                                calcStatistics(forView.Image);
                                forView.IsTrimmingCompleted = true;
                            }
                        }

                        if (forView != null)
                        {
                            // Reached only when the writer was trimmed earlier without the view.
                            // The view is then either stitched from its own image or takes the
                            // writer's image and dark image.
                            if (forView.IsTrimmingCompleted == false)
                            {
                                if (this.setting.StitchParameter.IsEnabledROIWithWriteImage && !this.IsCameraCropEnabled)
                                {
                                    forView.Image = CreateStitchedImageAndDarkImage(forView.Image, forView.DarkImage, ch, false, out var stitchedDarkImage);
                                    forView.DarkImage = stitchedDarkImage;
                                }
                                else
                                {
                                    forView.SetImage(forWriter.Image, forWriter.DarkImage); // Imageが参照渡しされているので一度Imageに入れて統計求めると、スケーリングに反映されてしまう
                                }

                                calcStatistics(forView.Image);
                                forView.IsTrimmingCompleted = true;
                            }
                        }
                    }
                );
                imageForWriter.DoRotateAndCorrection = doRotateAndCorrection;
                imageForWriter.IsRotateAndCorrectionCompleted = false;
                imageForWriter.DoTrimming = imageForWriterSecondsAction;
                imageForWriter.IsTrimmingCompleted = false;
                // Lets the writer package push its image to the view package.
                imageForWriter.SyncImage = imagePackageForView.SetImage;
                imagePackageForView.IsTrimmingCompleted = false;

                this.deliverer.DeliverNewImage(imagePackageForView, imageForWriter, cursor);
            }

            sw.Stop();
            // In Live this time covers only building the packages; otherwise it includes
            // correction and stitching.
            Provider.Current.WriteLog(new TraceLog { Information = this.Name + " Image Processing Elapsed " + sw.ElapsedMilliseconds.ToString() + "ms" });
        }

        private YCVImage GetDarkImage(Tuple<string, int, int, int> key)
        {
            // A cached dark image is returned only when dark values are added back and the cache
            // holds this exact key; otherwise null.
            if (this.FlatFieldCorrector.IsAddingDarkValue && this.FlatFieldCorrector.HasDarkImageCache(key))
            {
                return this.FlatFieldCorrector.GetDarkImageCache(key);
            }

            return null;
        }

        private bool IsCreateDPCImage(FootPrintCursor cursor, MeasurementContextViewModel context)
        {
            // DPC frames are CE bright-field frames outside sample search and outside soft focus.
            return cursor.CurrentChannel.Method == MethodType.CEBrightField
                && context.RecordingMode.Status != ERecordingMode.SampleSearch
                && !cursor.IsSoftFocus;
        }

        /// <summary>
        /// DPC画像作成対象の場合、
        /// image を参照渡し、cursor のポインタ情報を書き換える。
        /// 内部でImageTemporaryStackを参照し、加算処理を行う。
        /// </summary>
        /// <param name="image"></param>
        /// <param name="cursor"></param>
        /// <returns>UIへの通知やセレクション処理を実行対象とする場合、true</returns>
        private bool PrepareImageForDelivering(ref YCVImage image, FootPrintCursor cursor)
        {
            if (IsCreateDPCImage(cursor, this.context) == false)
            {
                return true;
            }

            // The frame is stored under its cursor until a full set exists for the same field.
            this.ImageTemporaryStack.TryAdd(cursor, image);

            var dpcParam = cursor.CurrentChannel.DPCParameter;
            // Multi mode needs ZStep + 1 frames, other modes need 2. For example, ZStep 4 needs 5
            // frames.
            var requiredCount = (dpcParam.DPCMode == DPCModeType.Multi) ? dpcParam.DPCMultiParameter.ZStep + 1 : 2;
            var images1 = this.ImageTemporaryStack
                .Where(img => img.Key.ToString() == cursor.ToString()) // 前フィールドとのズレを修正しないとCreateされないので、既に実施済みだが一応残しておく
                .OrderBy(img => img.Key.S) // ストリームの取得順番を保証できないので
                .ThenBy(img => img.Key.CurrentZPosition.Value_um) // ストリームの取得順番を保証できないので
                .ToList();
            // Too few frames yet: the frame stays stored and is not delivered.
            if (images1.Count() < requiredCount)
            {
                return false; // Add Channel
            }

            var t = new StringBuilder();
            t.Append($"CEBF:{cursor}");
            foreach (var im in images1)
            {
                t.Append($", S={im.Key.S},Z_RefBottom={im.Key.CurrentZPosition.Value_um}");
            }
            Provider.Current.WriteTraceLog(t.ToString());

            var images = images1.Select(x => x.Value).ToList();
            // The frames are passed in S order, then by Z position, and the combined image
            // replaces the caller's image through the ref parameter.
            image = this.CreateDPCImage?.Invoke(images, dpcParam);

            // ReferZPosition分ずらす
            var zPos = images1.Max(x => x.Key.CurrentZPosition.Value_um) - cursor.CurrentChannel.DPCParameter.DeltaZ;
            // The combined image is placed DeltaZ below the highest source Z. For example, 10 and
            // 12 µm with DeltaZ 1 give 11 µm.
            cursor.CurrentZPosition = new ZPosition() { Value_um = zPos };

            // Used frames are removed so the next field starts empty.
            foreach (var im in images1)
            {
                this.ImageTemporaryStack.TryRemove(im.Key, out var _);
            }

            this.deliverer.alignmentQueue.Enqueue(cursor);

            return true; // DPC画像作成時、一度で終了する。
        }

        private bool IsCameraCropEnabled
        {
            // Reads the AOI recorded by the last parameter job, so BeginSetCameraParameter must
            // have run; AOI is null when the full parameter set was not applied.
            get { return this.acqPrmSetter.AOI != null && this.acqPrmSetter.AOI.UseAOI; }
        }

        private bool isSensorSizeSameAsEffectiveSize(CameraAccessor camera)
        {
            bool beSameValue = true;

            // With a null camera both sides are null, so the method returns true.
            if (camera?.SensorHorizontalPixels != camera?.EffectiveHorizontalPixels_pixel)
                beSameValue = false;

            if (camera?.SensorVerticalPixels != camera?.EffectiveVerticalPixels_pixel)
                beSameValue = false;

            return beSameValue;
        }

        private bool IsCreateCorrectedImage
        {
            get { return this.setting.StitchParameter.IsRunCalibration; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="imageForView"></param>
        /// <param name="imageForWriter"></param>
        /// <param name="originalImage"></param>
        /// <param name="originalDarkImage"></param>
        /// <param name="ch"></param>
        /// <param name="isSelectStitchedWriterImageEnable"></param>
        private void SetCorrectionImages(DelivererDataPackage imageForView, DelivererDataPackage imageForWriter,
                                        YCVImage originalImage, YCVImage originalDarkImage, Channel ch, bool isSelectStitchedWriterImageEnable)
        {
            // Builds the stitched view and writer images. Without calibration, a present view or
            // the stitched-writer option stitches here and returns. Otherwise, a sensor whose size
            // matches or a calibration run only merges stitch data into the writer description;
            // any other case stitches the writer image.
            bool CanWriteStitchedImageMode = this.setting.StitchParameter.IsWritingStitchedImageEnabled;

            //  Image寸法がImageセンサーの有効範囲素子数と一致しない場合、補正画像を作成しない
            //  （正しい補正にならないため）
            //  例： Corajl2248、ISP10、VNXE02
            var isAvailableCorrectedImage = this.isSensorSizeSameAsEffectiveSize(ch.CameraSetting.Camera);

            if ((imageForView != null) || isSelectStitchedWriterImageEnable)
            {
                if (!IsCreateCorrectedImage)
                {
                    //
                    //  補正画像を作成しない場合は、Analyzer、Writerの両方ともここでスティッチ処理を行う
                    //

                    YCVImage stitchedDarkImage = null;

                    if (imageForView != null)
                    {
                        imageForView.Image = CreateStitchedImageAndDarkImage(originalImage, originalDarkImage, ch, false, out stitchedDarkImage);
                        imageForView.DarkImage = stitchedDarkImage;
                    }

                    if ((isSelectStitchedWriterImageEnable) || 
                        (!this.setting.StitchParameter.IsEnabledROIWithWriteImage && !isAvailableCorrectedImage))
                    {
                        // Reuses the view's stitched dark image when one was made, which was built
                        // with the write-file flag off.
                        if ((stitchedDarkImage == null) && (originalDarkImage != null))
                        {
                            stitchedDarkImage = this.Stitcher.CreateStitchedImage(originalDarkImage, ch, false, CanWriteStitchedImageMode);
                        }

                        // The writer image is stitched with the write-file flag on.
                        imageForWriter.Image = this.Stitcher.CreateStitchedImage(originalImage, ch, true, CanWriteStitchedImageMode);
                        imageForWriter.DarkImage = stitchedDarkImage;
                    }
                    else if (!isAvailableCorrectedImage)
                    {
                        // With matching ROI settings and a sensor size mismatch, the writer image
                        // and its dark image are stitched together here.
                        YCVImage writerStitchedDarkImage = null;
                        imageForWriter.Image = CreateStitchedImageAndDarkImage(originalImage, originalDarkImage, ch, true, out writerStitchedDarkImage);
                        imageForWriter.DarkImage = writerStitchedDarkImage;
                    }
                    // The writer image records whether ROI applies to written images.
                    imageForWriter.Image.Description.IsRoiEnabled = this.setting.StitchParameter.IsEnabledROIWithWriteImage;
                    return;
                }
            }

            if (isAvailableCorrectedImage || IsCreateCorrectedImage )
            {
                // Only the description is merged; the writer keeps its unstitched image.
                this.Stitcher.Merge(imageForWriter.Image.Description, ch, !CanWriteStitchedImageMode); //逆の値をわたす
                return;
            }

            YCVImage stitchDarkImage = null;
            imageForWriter.Image = CreateStitchedImageAndDarkImage(originalImage, originalDarkImage, ch, true, out stitchDarkImage);
            imageForWriter.DarkImage = stitchDarkImage;
            imageForWriter.Image.Description.IsRoiEnabled = this.setting.StitchParameter.IsEnabledROIWithWriteImage;
        }

        /// <summary>
        /// Stitches the image and, when one exists, its dark image with the same flags; the out
        /// value is null otherwise.
        /// </summary>
        private YCVImage CreateStitchedImageAndDarkImage(YCVImage originalImage, YCVImage originalDarkImage, Channel ch, bool isWriteImageFile, out YCVImage stitchedDarkImage)
        {
            bool CanWriteStitchedImageMode = this.setting.StitchParameter.IsWritingStitchedImageEnabled;

            YCVImage stitchedImage = this.Stitcher.CreateStitchedImage(originalImage, ch, isWriteImageFile, CanWriteStitchedImageMode);

            if (originalDarkImage != null)
            {
                // The lock serializes stitching of the shared dark image object across callers
                // that lock it too.
                lock (originalDarkImage) // 画像変化中のリソースを複製しているためロックが必要
                {
                    stitchedDarkImage = this.Stitcher.CreateStitchedImage(originalDarkImage, ch, isWriteImageFile, CanWriteStitchedImageMode);
                }
            }
            else
            {
                stitchedDarkImage = null;
            }

            return stitchedImage;
        }

        private void ResumeCamera(ICameraAccessor camera)
        {
            // Closes and aborts every camera, not only this one, then resets this camera and
            // reassigns cameras to all channels.
            CameraAssignManager.Current.CloseAllCamera();
            CameraAssignManager.Current.AbortDeviceInterface(false);

            camera.IFunction.Reset(() => this.setting.StitchParameter.IsRunCalibration);

            CameraAssignManager.Current.AssignCameraToEachChannel(null); // assignSequenceを再作成する
        }
        #endregion
        public void CopyFlatFieldCorrectionImagesToCurrentRecordingItemsFolder(DirectoryInfo srcDir,
                                                                               out Dictionary<int,string> darkPathResult,
                                                                               out Dictionary<int, string> shadingPathResult)
        {
            darkPathResult = new Dictionary<int, string>();
            shadingPathResult = new Dictionary<int, string>();

            try
            {
                // Copies the shading light images and dark images used by the current protocol
                // into a Calibration folder, and reports their source paths by channel number.
                var m = this.experiment.CurrentMeasurement;
                var calibDir = new DirectoryInfo(Path.Combine(experiment.CurrentMeasurement.RecordingItemsFolderName, "Calibration"));
                if (!calibDir.Exists) calibDir.Create();

                var chs = new List<Channel>();
                // Clones of main and sub-item channels are used, so the protocol's channel objects
                // are not changed.
                foreach (Channel ch in m.ImagingProtocol.Protocol.ChannelList) chs.Add((Channel)ch.Clone());
                foreach (MeasurementSettingSubItem sub in m.ImagingProtocol.Protocol.MeasurementSettingSubItems)
                {
                    foreach (Channel subCh in sub.Channels) chs.Add((Channel)subCh.Clone());
                }

                // Distinct keeps one entry per channel number through ChQueryForLight equality,
                // which keeps the Add below from meeting a duplicate key.
                var srcChsForShading = chs.Where(ch => ch.IsEnabled && this.FlatFieldCorrector.ImageCorrectionSetting.GetImageCorrectionMethodSetting(ch.Method).IsEnableShading)
                                          .Select(ch => new ChQueryForLight { Channel = ch })
                                          .Distinct()
                                          .ToList();
                var srcFilesForShading = new List<FileInfo>();
                foreach (ChQueryForLight q in srcChsForShading)
                {
                    var lightFi = this.FlatFieldCorrector.CreateLightImageFileInfo(q.Channel, this.experiment.CurrentMeasurement.ImagingProtocol.Protocol.ObjectiveList[q.Channel.ObjectiveIndex]);
                    srcFilesForShading.Add(lightFi);

                    shadingPathResult.Add(q.Channel.Number, lightFi.FullName); 
                }

                // Distinct merges binning-1 channels with equal exposure and gain, so only the
                // first of them appears in darkPathResult.
                var srcChsForDark = chs.Where(ch => ch.IsEnabled)
                                       .Select(ch => new ChQueryForDark { Channel = ch })
                                       .Distinct()
                                       .ToList();
                foreach (ChQueryForDark q in srcChsForDark)
                {
                    var darkImg = this.FlatFieldCorrector.GetDarkImage(q.Channel, false);
                    // Channels without a dark image are left out of the result.
                    if (darkImg == null) continue;

                    var darkPath = darkImg.Description.FileNameFullPath;
                    // Dark image files join the same copy list as the light images.
                    srcFilesForShading.Add(new FileInfo(darkPath));

                    darkPathResult.Add(q.Channel.Number, darkPath);
                }

                foreach (var srcFi in srcFilesForShading)
                {
                    if (srcFi.Exists)
                    {
                        // Only existing files are copied, and a file of the same name in the
                        // folder is overwritten.
                        srcFi.CopyTo(Path.Combine(calibDir.FullName, srcFi.Name), true);
                    }
                }
            }
            catch
            {
                // Any failure is ignored; the output dictionaries keep whatever was added before
                // it.
                ;
            }            
        }

        /// <summary>
        /// One parameter job for one channel: it applies the settings to the camera, stores the
        /// resulting status and AOI, and signals the done event.
        /// </summary>
        private class AcquisitionParamSetter
        {
            private ManualResetEvent doneEvent;
            private Channel channel;
            private ECameraStatus status;
            private ECameraAcquireMode? acqmode;
            private double? fps;
            private CameraAOI aoi;

            public ECameraStatus Status { get { return status; } set { this.status = value; } }

            /// <summary>
            /// Set to the requested AOI only when the full parameter set was applied, and to null
            /// otherwise.
            /// </summary>
            public CameraAOI AOI { get { return aoi; } private set { this.aoi = value; } }

            public AcquisitionParamSetter(Channel ch, ManualResetEvent doneEvent, ECameraAcquireMode? acqmode, double? fps, CameraAOI aoi)
            {
                this.channel = ch;
                this.doneEvent = doneEvent;
                this.acqmode = acqmode;
                this.fps = fps;
                this.aoi = aoi;
            }

            public void ThreadPoolCallback(object threadContext)
            {
                // The status is stored before the event is set, so a waiter reads this run's
                // status.
                this.status = this.Execute();
                this.doneEvent.Set();
            }

            private ECameraStatus Execute()
            {
                var camera = this.channel.CameraSetting.Camera;
                // Busy stays the result if GetStatus itself fails.
                var status = ECameraStatus.Busy;

                try
                {
                    status = camera.IFunction.GetStatus();
                    if (status != ECameraStatus.OK)
                    {
                        throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_CameraStatus + status.ToString());
                    }

                    if (!camera.IProperty.CaptureIdleEvent.WaitOne(TIMEOUT_MS))
                    {
                        throw new ImageAcquisitionException(Resources.EXEC_ImageAcquisition_TimeOut_AQ_CaptureIdleEvent);
                    }

                    // Exposure is taken in ms and converted to µs. For example, 20.5 ms gives
                    // 20,500 µs.
                    uint exposureTime_us = (uint)(this.channel.LightSource.Exposure * 1000);

                    // Percent gain uses its value and Index gain uses its index; any other type
                    // throws and ends in the handler below.
                    int gainValue = int.MinValue;
                    if (this.channel.CameraSetting.Gain.Type == ECameraGainType.Percent)
                    {
                        gainValue = this.channel.CameraSetting.Gain.Value;
                    }
                    else if (this.channel.CameraSetting.Gain.Type == ECameraGainType.Index)
                    {
                        gainValue = this.channel.CameraSetting.Gain.Index.Value;
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(Resources.EXEC_ImageAcquisition_GainType, this.channel.CameraSetting.Gain.Type.ToString()));
                    }

                    int binningValue = channel.CameraSetting.Binning; // Binningは縦横2つの数字だが、縦横の値は1つだけ指定すればいい

                    // The full set with mode, FPS and AOI is used only when the camera accepts it
                    // and a mode was given; otherwise only exposure, gain and binning are set.
                    if (camera.IFunction.CanSetParameter(exposureTime_us, gainValue, binningValue, this.acqmode, this.fps, this.aoi) && this.acqmode.HasValue)
                    {
                        this.AOI = this.aoi;
                        camera.IFunction.SetParameter(exposureTime_us, gainValue, binningValue, this.acqmode.Value, this.fps, this.aoi);
                    }
                    else
                    {
                        this.AOI = null;
                        camera.IFunction.SetParameter(exposureTime_us, gainValue, binningValue);
                    }
                }
                catch (Exception ex)
                {
                    Provider.Current.WriteLog(new HandledException { Information = "AcquisitionParamSetter Execute", InnerException = ex });
                    // A failure after a good status check is reported as Busy, so
                    // EndSetCameraParameterOrg sees a non-OK status and can recover.
                    if (status == ECameraStatus.OK)
                    {
                        status = ECameraStatus.Busy;
                    }
                }

                return status;
            }

        }

        #region CopyFlatFieldCorrectionImagesToCurrentRecordingItemsFolder
        /// <summary>
        /// Equal when the channel numbers match, so Distinct keeps one shading entry per channel
        /// number.
        /// </summary>
        private class ChQueryForLight : IEquatable<ChQueryForLight>
        {
            public Channel Channel { get; set; }

            public bool Equals(ChQueryForLight other)
            {
                if (other == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, other))
                {
                    return true;
                }

                if (this.Channel.Number == other.Channel.Number)
                {
                    return true;
                }

                return false;
            }

            public override int GetHashCode()
            {
                return this.Channel.Number.GetHashCode();
            }
        }

        private class ChQueryForDark : IEquatable<ChQueryForDark>
        {
            public Channel Channel { get; set; }

            public bool Equals(ChQueryForDark other)
            {
                if (other == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, other))
                {
                    return true;
                }

                // Channels count as equal only when exposure and gain text match and this
                // channel's binning is 1.
                if (this.Channel.LightSource.Exposure == other.Channel.LightSource.Exposure &&
                    this.Channel.CameraSetting.Gain.ToString() == other.Channel.CameraSetting.Gain.ToString() &&
                    this.Channel.CameraSetting.Binning == 1)
                {
                    return true;
                }

                return false;
            }

            public override int GetHashCode()
            {
                var hashA = this.Channel.LightSource.Exposure.GetHashCode();
                var hashB = this.Channel.CameraSetting.Gain.GetHashCode();
                var hashC = this.Channel.CameraSetting.Binning.GetHashCode();
                // The hash combines exposure, gain and binning, so Distinct compares only entries
                // whose combined hash matches.
                return hashA ^ hashB ^ hashC;
            }
        }
        #endregion
    }
}
