/*
 * Wraps one camera's device interfaces as capture commands: opening and closing, starting and
 * stopping exposures, and applying exposure, gain, binning, AOI, mode and frame-rate settings.
 * Every setter compares the requested value with the copy cached in the shared CameraProperty and
 * only calls the device when the value differs and the camera is not closed. Open registers
 * CallBack with the grabber, which then drives a capture from the device's thread. It signals the
 * exposure event, copies each frame into the image buffer until the requested count is reached,
 * and then stops. CaptureStart must follow Open, and Close releases the wait handles so that any
 * waiting threads resume.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    /// <summary>
    ///  カメラ制御コマンドを実装するクラス
    /// </summary>
    public class CameraFunction : ICameraFunction
    {
        #region Public Enum
        /// <summary>
        /// カメラ通知イベント
        /// </summary>
        public enum EVENT_VALUE : long
        {
            /// <summary>
            /// Event codes the grabber passes to CallBack as a uint; CallBack switches on these
            /// four values.
            /// </summary>
            GRABSTART = 1,
            FRAMEEND = 2,
            LOSTFRAME = 3,
            FRAMESKIP = 4
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// カメラパラメータ
        /// </summary>
        private CameraParameter camParam;
        /// <summary>
        /// カメラ使用プロパティ
        /// </summary> 
        private CameraProperty camProp;
        /// <summary>
        /// Stopwatchクラスのインスタンス
        /// </summary>
        private Stopwatch stopWatch = new Stopwatch();
        #endregion

        #region Public Properties
        /// <summary>
        /// 撮像終了回数
        /// </summary>
        public uint GrabEndNumber { get; set; }
        /// <summary>
        /// 現在の撮像回数
        /// </summary>
        public uint CurrentNumber { get; set; }
        #endregion

        #region Public Constructor
        /// <summary>
        /// カメラファンクションクラスの新しいインスタンスを生成する
        /// </summary>
        /// <param name="cProp">カメラプロパティ</param>
        public CameraFunction(CameraProperty cProp)
        {
            // CameraProperty is shared state: cached settings, wait handles and the image buffer
            // all live there, so other holders of the same object see every change made here.
            this.camProp = cProp;
            // Kept separately so that Reset can hand the parameter set to the provider after
            // Close.
            this.camParam = cProp.CamParam;
        }
        #endregion

        #region Destructor
        /// <summary>
        /// デストラクタ
        /// </summary> 
        ~CameraFunction()
        {
            // Runs only if Close was never called, because Close suppresses finalization.
            Close();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 撮像オープン
        /// </summary> 
        public void Open()
        {
            try
            {
                // If opening the device or registering the callback throws, the catch closes
                // everything already opened and rethrows the original exception, so the status is
                // never left at OK after a failed open.
                camProp.IFunc.Open();
                // From here on, CallBack runs on the grabber's thread for every device event.
                camProp.IProp.IGrabber.RegistCallback(CallBack);
                camProp.Status = ECameraStatus.OK;
            }
            catch
            {
                Close();
                throw;
            }
        }
        /// <summary>
        /// 撮像クローズ
        /// </summary> 
        public void Close()
        {
            // 撮像中の場合は撮像終了する
            if (camProp.AcquireMode == ECameraAcquireMode.FreeRunning
                && camProp.Status != ECameraStatus.CLOSED)
            {
                // In the other acquire modes no capture is stopped here.
                camProp.IFunc.CaptureStop();
            }
            // Set before the grabber is closed, so setters and CaptureStart, which check IsClosed,
            // refuse new work from this point on.
            camProp.Status = ECameraStatus.CLOSED;
            // グラバークローズ
            if (camProp.IProp.IGrabber != null)
            {
                // Releases the buffer's consumer thread, and then the two capture events, so that
                // no thread waiting on them is left blocked after the grabber is gone.
                camProp.ImageBuffer.SyncEvents.ExitThreadEvent.Set();
                camProp.IProp.IGrabber.Close();
                camProp.ExposureFinishEvent.Set();
                camProp.CaptureIdleEvent.Set();
            }
            camProp.IFunc.Close();
            // Close can run more than once (from the finalizer, from Reset or from the LOSTFRAME
            // handler), and finalization is suppressed once it has completed.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 撮像のステータスの取得
        /// </summary>
        /// <returns>カメラステータス</returns>
        public ECameraStatus GetStatus()
        {
            // Reports CLOSED from the cached state first; otherwise it returns the device-side
            // status, which CallBack sets to ERROR on FRAMESKIP even while this object's own
            // status stays OK.
            if (camProp.IsClosed)
            {
                return ECameraStatus.CLOSED;
            }
            return camProp.IProp.Status;
        }
        /// <summary>
        /// 撮像のリセット
        /// </summary>
        /// <param name="function">Close前に実行したい処理</param>
        /// <returns>CameraAccessor</returns> 
        public CameraAccessor Reset(Func<bool> function)
        {
            // closeしないときつい
            Close();
            // The camera is closed first; the provider then builds a new accessor from the same
            // parameter set and runs the supplied function.
            return CameraProvider.Instace.ResetCamera(camParam, function);
        }
        /// <summary>
        /// 指定回数露光開始
        /// </summary>
        /// <param name="number">撮像回数</param>
        public void CaptureStart(uint number)
        {
            // A count of 0 or a closed camera makes this call do nothing, and no error is raised.
            if (0 < number && !camProp.IsClosed)
            {
                // The stopwatch starts at capture start, so each elapsed time CallBack logs is
                // measured from here.
                stopWatch.Reset();
                stopWatch.Start();

                CurrentNumber = 0;
                GrabEndNumber = number;
                // Both events are unsignaled until the device reports: GRABSTART sets the exposure
                // event, and CaptureStop sets the idle event.
                camProp.ExposureFinishEvent.Reset();
                camProp.CaptureIdleEvent.Reset();

                // Emptied before the device starts, so the buffer holds only frames from this
                // capture.
                camProp.ImageBuffer.Clear();
                camProp.IFunc.CaptureStart(number);
            }
        }
        /// <summary>
        /// 露光開始
        /// </summary>
        public void CaptureStart()
        {
            if (!camProp.IsClosed)
            {
                stopWatch.Reset();
                stopWatch.Start();

                CurrentNumber = 0;
                // A count of 0 puts CallBack in unlimited mode: every frame is enqueued, and the
                // capture runs until CaptureStop or Close.
                GrabEndNumber = 0;
                camProp.ExposureFinishEvent.Reset();
                camProp.CaptureIdleEvent.Reset();

                camProp.ImageBuffer.Clear();
                camProp.IFunc.CaptureStart();
            }
        }
        /// <summary>
        /// 露光停止
        /// </summary>
        public void CaptureStop()
        {
            // No closed-state check is made here, so this call reaches the device whatever the
            // status is.
            camProp.IFunc.CaptureStop();

            // Marks the capture as idle for threads waiting on the manual-reset event; it stays
            // signaled until the next CaptureStart.
            camProp.CaptureIdleEvent.Set();
        }
        /// <summary>
        /// 露光時間を設定
        /// </summary>
        /// <param name="exposureTime_um">露光時間[μs]</param>
        public void SetExposureTime_us(uint exposureTime_um)
        {
            // The cache is updated only after the device call returns, so if the device throws,
            // the old value stays cached and the same value will be sent again next time.
            if (ModifiedExposureTime(exposureTime_um) && !camProp.IsClosed)
            {
                camProp.IFunc.SetExposureTime_us(exposureTime_um);
                camProp.ExposureTime_us = exposureTime_um;
            }
        }
        /// <summary>
        /// ゲインを設定
        /// </summary>
        /// <param name="percent">ゲイン</param>
        public void SetGain(int percent)
        {
            // Accepts 0 to 100 inclusive; the range is checked before the closed state, so 101
            // throws even on a closed camera, while 50 with 50 already cached makes no device
            // call.
            if (0 > percent || percent > 100)
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_CameraFunc_Gain + percent.ToString());
            }

            if (ModifiedGain(percent) && !camProp.IsClosed)
            {
                camProp.IFunc.SetGain(percent);
                camProp.Gain = percent;
            }

        }
        /// <summary>
        /// ビニングを設定
        /// </summary>
        /// <param name="binning">ビニング値</param>
        public void SetBinning(int binning)
        {
            // Only the smallest and largest available values bound the check. With available
            // values {1, 2, 8}, a binning of 4 passes this test. If the list is empty, Min throws
            // InvalidOperationException.
            if (camProp.AvailableBinnings.Min() > binning || binning > camProp.AvailableBinnings.Max())
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_CameraFunc_Binning + binning.ToString());
            }

            if (ModifiedBinning(binning) && !camProp.IsClosed)
            {
                camProp.IFunc.SetBinning(binning);
                camProp.Binning = binning;
            }
        }
        /// <summary>
        /// 撮像モードを設定する
        /// </summary>
        /// <param name="acqMode">撮像モード</param>
        public void SetAcquireMode(ECameraAcquireMode acqMode)
        {
            // Mode changes are skipped when unchanged, just like the other settings.
            if (ModifiedAcquireMode(acqMode) && !camProp.IsClosed)
            {
                camProp.IFunc.SetAcquireMode(acqMode);
                camProp.AcquireMode = acqMode;
            }
        }
        /// <summary>
        /// 撮像モードが動画時のフレームレートを設定する
        /// </summary>
        /// <param name="fps">フレームレート</param>
        public void SetFPS(double? fps)
        {
            // Nullable comparison: null against a cached null counts as unchanged, while null
            // against a number counts as a change and is sent to the device.
            if (ModifiedFPS(fps) && !camProp.IsClosed)
            {
                camProp.IFunc.SetFPS(fps);
                camProp.FPS = fps;
            }
        }
        /// <summary>
        /// 撮像モードが動画時, AOI(撮像範囲)で動作可能なFPS（通信レートの限界）を取得する
        /// </summary>
        /// <param name="fps">FPS理論値</param>
        public void GetMaxFPS(ref double fps)
        {
            // The result is written into the caller's variable by the device layer; nothing is
            // cached here.
            camProp.IFunc.GetMaxFPS(ref fps);
        }
        /// <summary>
        /// ビニング値とAOI値を変更する
        /// </summary>
        /// <param name="binning">ビニング値</param>
        /// <param name="aoi">撮像範囲</param>
        public void SetBinningAOI(int binning, CameraAOI aoi)
        {
            if (camProp.AvailableBinnings.Min() > binning || binning > camProp.AvailableBinnings.Max())
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_CameraFunc_Binning + binning.ToString());
            }

            // If either value differs, both values are sent together and both cached values are
            // replaced.
            if ((ModifiedBinning(binning) || ModifiedAOI(aoi)) && !camProp.IsClosed)
            {
                camProp.IFunc.SetBinningAOI(binning, aoi);
                camProp.Binning = binning;
                camProp.AOI = aoi;
            }
        }
        /// <summary>
        ///露光時間, ゲイン, ビニングを設定する
        /// </summary>
        /// <param name="ulExposure">露光時間</param>
        /// <param name="gain_percent">ゲイン</param>
        /// <param name="binning">ビニング値</param>
        public void SetParameter(uint ulExposure, int gain_percent, int binning)
        {
            // モードの変更は静止画にしかしないので、それ以前にstopする
            SetAcquireMode(ECameraAcquireMode.PcTrigger);

            // Each call below skips unchanged values. An out-of-range gain or binning throws only
            // after the mode and exposure have already been applied.
            SetExposureTime_us(ulExposure);

            SetGain(gain_percent);

            SetBinning(binning);
        }
        /// <summary>
        /// FOVScanで使用する取込みパラメータをまとめて変更する
        /// </summary>
        /// <param name="ulExposure">露光時間</param>
        /// <param name="gain_percent">ゲイン</param>
        /// <param name="binning">ビニング値</param>
        /// <param name="mode">動作モード</param>
        /// <param name="fps">フレームレート, 動作モードがスナップ時は, null</param>
        /// <param name="aoi">AOI（撮像範囲）</param>
        public void SetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode mode, double? fps, CameraAOI aoi)
        {
            // フレームモードを先頭においているのは、変更に時間がかかるため
            SetAcquireMode(mode);

            SetExposureTime_us(ulExposure);

            SetGain(gain_percent);

            // The device property decides whether binning and AOI go to the device in one call;
            // otherwise the AOI is neither sent nor cached.
            if (camProp.IProp.IsBinningAOIEnabled)
            {
                SetBinningAOI(binning, aoi);
            }
            else
            {
                SetBinning(binning);
            }

            // FPS is applied last, after the mode, binning and AOI it depends on are in place.
            SetFPS(fps);
        }
        /// <summary>
        /// 指定したカメラ設定値がカメラへ設定可能かどうかを検証する
        /// </summary>
        /// <param name="ulExposure">露光時間</param>
        /// <param name="gain_percent">ゲイン</param>
        /// <param name="binning">ビニング値</param>
        /// <param name="mode">動作モード</param>
        /// <param name="fps">フレームレート, 動作モードがスナップ時は, null</param>
        /// <param name="aoi">AOI（撮像範囲）</param>
        /// <returns>指定したカメラ設定値をカメラへ設定できる場合は, true</returns>
        public bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi)
        {
            // Only the device layer is asked; no cached value is compared and no setting is
            // changed.
            return camProp.IFunc.CanSetParameter(ulExposure, gain_percent, binning, mode, fps, aoi);
        }
        /// <summary>
        /// カメラ温度状態を取得する
        /// </summary>
        /// <param name="info">カメラの冷却状態情報文字列</param>
        /// <param name="status">カメラ温度ステータス</param>
        public void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status)
        {
            // Both values are written into the caller's variables by the device layer.
            camProp.IFunc.GetTemperatureStatus(ref info, ref status);
        }
        /// <summary>
        /// コールバック
        /// </summary>
        /// <param name="ulEvent">Event</param>
        public delegate void CallBackDelegate(uint ulEvent);
        #endregion

        #region private Method
        /// <summary>
        /// 露光時間の変更を確認する
        /// </summary>
        /// <param name="exposureTime_um">露光時間[μs]</param>
        /// <returns>処理結果、「true：変更あり」「false：変更なし」</returns>
        private bool ModifiedExposureTime(uint exposureTime_um)
        {
            // Compares with the cached value, not with a value read from the device.
            if (camProp.ExposureTime_us != exposureTime_um)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ゲインの変更を確認する
        /// </summary>
        /// <param name="gain">ゲイン</param>
        /// <returns>処理結果、「true：変更あり」「false：変更なし」</returns>
        private bool ModifiedGain(int gain)
        {
            if (camProp.Gain != gain)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ビニングの変更を確認する
        /// </summary>
        /// <param name="binning">ビニング値</param>
        /// <returns>処理結果、「true：変更あり」「false：変更なし」</returns>
        private bool ModifiedBinning(int binning)
        {
            if (camProp.Binning != binning)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 撮像モードの変更を確認する
        /// </summary>
        /// <param name="mode">撮像モード</param>
        /// <returns>処理結果、「true：変更あり」「false：変更なし」</returns>
        private bool ModifiedAcquireMode(ECameraAcquireMode mode)
        {
            if (camProp.AcquireMode != mode)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 撮像モードが動画時のスキャンの周波数（Hz）の変更を確認する
        /// </summary>
        /// <param name="fps">スキャンの周波数（Hz）</param>
        /// <returns>処理結果、「true：変更あり」「false：変更なし」</returns>
        private bool ModifiedFPS(double? fps)
        {
            if (camProp.FPS != fps)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 撮像範囲の変更を確認する
        /// </summary>
        /// <param name="aoi">撮像範囲</param>
        /// <returns>処理結果、「true：変更あり」「false：変更なし」</returns>
        private bool ModifiedAOI(CameraAOI aoi)
        {
            // Two nulls count as equal. Null against a non-null AOI counts as a change. Otherwise
            // all five fields are compared, so one differing field, such as AoiWidth 640 against
            // 512, is enough to report a change.
            if (camProp.AOI == null && aoi == null)
            {
                return false;
            }
            else if (
                (camProp.AOI == null && aoi != null) ||
                (camProp.AOI != null && aoi == null))
            {
                return true;
            }
            else if (camProp.AOI.UseAOI != aoi.UseAOI
                || camProp.AOI.AoiHeight != aoi.AoiHeight
                || camProp.AOI.AoiLeft != aoi.AoiLeft
                || camProp.AOI.AoiTop != aoi.AoiTop
                || camProp.AOI.AoiWidth != aoi.AoiWidth)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// カメラ通知イベント
        /// </summary>
        /// <param name="ulEvent">通知イベント</param>
        void CallBack(uint ulEvent)
        {
            // Runs on the grabber's thread, not on the thread that started the capture.
            switch (ulEvent)
            {
                case (uint)EVENT_VALUE.GRABSTART:

                    // Raised only once per thread, and only the first change is logged.
                    if (Thread.CurrentThread.Priority != ThreadPriority.Highest)
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.Highest;
                        Provider.Current.WriteLog(new TraceLog { Information = "***** in Callback This Thread Priority: " + Thread.CurrentThread.Priority.ToString() }); //tempTrace
                    }

                    // ExposureFinishEvent is an auto-reset event, so each GRABSTART releases one
                    // waiting thread.
                    camProp.ExposureFinishEvent.Set();

                    // The stopwatch is paused only while the elapsed time is read and then
                    // resumed, so it keeps measuring time since CaptureStart.
                    stopWatch.Stop();
                    Provider.Current.WriteLog(new TraceLog { Information = "***** in Callback GRABSTART Begin: " + stopWatch.ElapsedMilliseconds.ToString() }); //tempTrace
                    stopWatch.Start();

                    break;

                case (uint)EVENT_VALUE.FRAMEEND:

                    // Timing is logged only in counted mode.
                    if (GrabEndNumber >= 1)
                    {
                        stopWatch.Stop();
                        Provider.Current.WriteLog(new TraceLog { Information = "***** in Callback FRAMEEND Begin:" + stopWatch.ElapsedMilliseconds.ToString() }); //tempTrace
                        stopWatch.Start();
                    }

                    // 終了回数が指定されていれば, ある回数分このイベントが上がるのとバッファをセットする
                    if (GrabEndNumber >= 1 && CurrentNumber < GrabEndNumber)
                    {
                        // With number = 3, the first three FRAMEEND events are enqueued. After the
                        // third, CurrentNumber is 3, which is at least GrabEndNumber, so the
                        // capture is stopped.
                        Enqueue();
                        stopWatch.Stop();
                        Provider.Current.WriteLog(new TraceLog { Information = "***** ImageCopyAndEnqueue: SetImageEnd:" + stopWatch.ElapsedMilliseconds.ToString() }); //tempTrace

                        CurrentNumber++;

                        // 撮像終了回数まで来たら終了通知へ
                        if (CurrentNumber >= GrabEndNumber)
                        {
                            CaptureStop();
                            Provider.Current.WriteLog(new TraceLog { Information = "***** Grab Stopped End Callback" }); //tempTrace
                            break;
                        }
                    }
                    // 終了通知が上がっていてOverフレームが連続で通知された場合
                    else if (GrabEndNumber >= 1 && CurrentNumber >= GrabEndNumber)
                    {
                        CaptureStop();
                        Provider.Current.WriteLog(new TraceLog { Information = "***** Grab Stopped End OverCalled Callback" }); //tempTrace
                        break;
                    }
                    // フレーム終了が通知されたらbarrierを上げて終了まで待機 終了回数が指定されていない場合は通信切断まで待機を行う
                    // 終了回数が指定されていなければOverフレーム通知のためにバリアを上げること,ただし揚げるのは撮像終了回数が0回の場合だけ
                    else if (GrabEndNumber < 1)
                    {
                        // Unlimited mode: each frame is buffered, and nothing stops the capture
                        // from here.
                        Enqueue();
                        break;
                    }

                    break;

                case (uint)EVENT_VALUE.LOSTFRAME:

                    // After this event, the capture is torn down completely, not just stopped.
                    Provider.Current.WriteLog(new TraceLog { Information = "***** Grab Stopped Error LOSTFRAME" }); //tempTrace

                    // Close内から呼ばれるとThreadPoolの関係で停止するので, ThreadPool外でClose()してもらう
                    ThreadPool.QueueUserWorkItem(
                    obj =>
                    {
                        Close();
                    }
                    );

                    break;

                case (uint)EVENT_VALUE.FRAMESKIP:

                    // Only the device-side status is marked; capture continues and later frames
                    // are still handled.
                    camProp.IProp.Status = ECameraStatus.ERROR;
                    Provider.Current.WriteLog(new TraceLog { Information = "***** Grab Error FRAMESKIP" }); //tempTrace

                    break;
            }
        }
        /// <summary>
        /// 画像をバッファに送る。
        /// コピー処理を伴うため、LOSTFRAMEしやすい状態である、Error処理を行う
        /// </summary>
        private void Enqueue()
        {
            // The grabber's data is locked while the frame is copied into the buffer, and unlocked
            // on both branches afterwards.
            Images.YCVImage image;

            //-- #20191216-001:public YCVImage LockData()からpublic bool LockData(out YCVImage image)に変更
            camProp.IProp.IGrabber.LockData(out image);

            if (image != null)
            {
                camProp.ImageBuffer.SetImage(ref image);
            }
            else
            {
                // With no image available, the buffer's exit event is signaled instead of storing
                // a frame.
                camProp.ImageBuffer.SyncEvents.ExitThreadEvent.Set();
            }

            camProp.IProp.IGrabber.UnLockData();

        }
        #endregion

        #region Public ToString Method
        /// <summary>
        /// 文字列に変換する
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Serial number is empty when closed, since Information reads it through SerialNumber.
            return camProp.Information + "Status: " +
            camProp.Status.ToString();
        }
        #endregion
    }
    #region CameraUtility
    /// <summary>
    /// カメラ操作で使用するユーティリティ
    /// </summary>
    public static class CameraUtility
    {
        /// <summary>
        /// 設備に存在するカメラの台数（UNIT_ID=0+INSPEC+MAINTENANCEで使用されているカメラ数, NotUseの場合も台数に含む）
        /// </summary> 
        public static int equipmentConfigCameraCount { get; set; } //NotUseカメラ表示対応
    }
    #endregion
}
