/*
 * Drives an ImagEM camera by text commands over a serial port, while a frame grabber handles image
 * capture. Open must run first: it creates the grabber and port, sends the initialize command, and
 * reads the firmware version into the shared CommandMisc so that later queries can depend on it.
 * It then sends a start-up list chosen by camera name and reads the cooling type. Setters send
 * commands through CommandMisc and then adjust the grabber, and property getters query the camera
 * through StatusCommand, which uses the same CommandMisc. Close marks the camera closed and closes
 * the port; the finalizer calls it as well.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using VBOP = Welbetor.LS.ICM.FrameWorkService;
using VBDLL = Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ImagEM
{
    /// <summary>
    /// ImagEM カメラを制御します。
    /// </summary>
    internal class ImagEM : IFunction, IProperty
    {
        #region メンバ (private)

        private VBDLL.SerialCommunication _serialPort;
        private CameraParameter _camParam;
        private IFrameGrabber _grabber;
        /// <summary>
        /// Shared with StatusCommand; it carries the firmware version once Open has read it.
        /// </summary>
        private CommandMisc _commandMisc;
        private StatusCommand _statusCommand;
        private Parameter _param;
        /// <summary>
        /// Last gain sent, on the 0 to 255 scale computed in SetGain; it starts at 0 and decides
        /// how long SetGain waits.
        /// </summary>
        private int _gain;
        /// <summary>
        /// Read once in Open; before that it holds the enum default, ForcedAir.
        /// </summary>
        private CoolingMethod _cooling;
        /// <summary>
        /// Cached camera status: Open sets OK at its end, Close sets CLOSED, and each read of
        /// Status overwrites it from the camera.
        /// </summary>
        private ECameraStatus _status;
        private string _serialNumber = "xxx";

        #endregion

        #region コンストラクタ (public)

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="param">カメラパラメータ</param>
        public ImagEM(CameraParameter param)
        {
            _camParam = param;
            // The command parameter set is derived here, before Open uses its serial settings and
            // commands.
            _param = Parameter.Initialize(_camParam);
        }

        ~ImagEM()
        {
            // Closes the serial port if it is still open when the object is finalized.
            Close();
        }

        #endregion

        #region メソッド (public)

        /// <summary>
        /// カメラを開き、起動コマンドを送信します。
        /// </summary>
        public void Open()
        {
            try
            {
                _grabber = FrameGrabberProvider.CreateFrameGrabber(_camParam);
                _serialPort = Item.SerialPortUtil.CreateSerialPort(_camParam,
                    _param.CameraLinkSetting.ComSetting.BaudRate,
                    _param.CameraLinkSetting.ComSetting.NewLine,
                    _param.CameraLinkSetting.ComSetting.Parity,
                    _param.CameraLinkSetting.ComSetting.DataBits,
                    _param.CameraLinkSetting.ComSetting.StopBitsStr,
                    _param.CameraLinkSetting.ComSetting.ReadTimeOut,
                    _param.CameraLinkSetting.ComSetting.WriteTimeOut);
                // The retry count from the serial settings is handed to CommandMisc along with the
                // current status.
                _commandMisc = new CommandMisc(_status, (uint)_param.CameraLinkSetting.ComSetting.RetryValue);
                _commandMisc.SendCommand(_serialPort, _param.OtherSettingCommands.INItialize);
                _statusCommand = new StatusCommand(_commandMisc);
                // The parsed firmware version is stored on the shared CommandMisc, where the
                // start-up list builders below and GetEMGainWaningStatus read it, so this step
                // must precede both.
                _commandMisc.FirmVer = _statusCommand.GetFirmVersion(_serialPort);

                List<string> startUpCommands;
                // Only the C9100_13 name selects its own list; every other camera name, not just
                // C9100_14, gets the C9100_14 list.
                if (_camParam.Camera.Name == CameraProviderItems.CameraName.C9100_13)
                {
                    startUpCommands = Command.GenC9100_13StartUpCommandList(_commandMisc.FirmVer, _param);
                }
                else
                {
                    startUpCommands = Command.GenC9100_14StartUpCommandList(_commandMisc.FirmVer, _param);
                }
                _commandMisc.SendStartUpCommand(_serialPort, startUpCommands);
                _cooling = _statusCommand.GetCoolingType(_serialPort);
                // The status becomes OK only after every step above has succeeded.
                _status = ECameraStatus.OK;
            }
            catch (Exception e)
            {
                // Any failure closes the port before the exception is passed on, so a failed Open
                // leaves the status CLOSED.
                Close();
                throw e;
            }
        }

        /// <summary>
        /// カメラを閉じます。
        /// </summary>
        public void Close()
        {
            _status = ECameraStatus.CLOSED;
            // Only the serial port is closed; the grabber and command objects are kept, and a
            // second call does no more than set the status again.
            if (_serialPort != null && _serialPort.IsOpened)
            {
                _serialPort.ClosePort();
            }
        }

        /// <summary>
        /// 指定枚数の取り込みを開始します。
        /// </summary>
        public void CaptureStart(uint number)
        {
            _grabber.GrabStart(number);
        }

        /// <summary>
        /// 取り込みを停止します。
        /// </summary>
        public void CaptureStop()
        {
            _grabber.GrabStop();
        }

        /// <summary>
        /// 取り込みを開始します。
        /// </summary>
        public void CaptureStart()
        {
            _grabber.GrabStart();
        }

        /// <summary>
        /// 露光時間、ゲイン、ビニングを設定します。
        /// </summary>
        public void SetParameter(uint ulExposure, int gain_percent, int binning)
        {
            // Applies exposure, gain and binning in that order; binning always ends with a 60 ms
            // wait and a gain change adds 30 or 300 ms.
            SetExposureTime_us(ulExposure);
            SetGain(gain_percent);
            SetBinning(binning);
        }

        /// <summary>
        /// 露光時間を設定します。
        /// </summary>
        public void SetExposureTime_us(uint exposureTime_um)
        {
            // With uint.MaxValue as the cycle, any non-negative transfer time leaves the trigger
            // cycle at uint.MaxValue in SetPcTriggerParameter.
            SetPcTriggerParameter(uint.MaxValue, exposureTime_um);
        }

        /// <summary>
        /// PCトリガーの周期と露光時間を設定します。
        /// </summary>
        public void SetPcTriggerParameter(uint cycle_um, uint exposureTime_um)
        {
            // Adding in ulong keeps the sum from wrapping: a cycle of 100000 plus a transfer time
            // of 33000 gives 133000, while uint.MaxValue plus any positive time is clamped back to
            // uint.MaxValue.
            ulong cycle = (ulong)cycle_um + (ulong)_camParam.Camera.Property.FrameTranceferTime_us;
            if (cycle > uint.MaxValue)
            {
                cycle = uint.MaxValue;
            }

            // Exposure is sent in seconds with five decimals: 20000 µs becomes 0.02, written as
            // "AET 0.02000".
            _commandMisc.SendCommand(_serialPort, "AET " + string.Format("{0:0.00000}", exposureTime_um / 1e6));
            // The grab timeout is the exposure in whole milliseconds, so 20000 µs gives 20 ms and
            // any exposure under 1000 µs gives 0.
            _grabber.GrabTimeOut_ms = (int)(exposureTime_um / 1000u);
            // The grabber trigger uses the summed cycle and the pulse width from the ImagEM
            // specification.
            _grabber.SetExternalTriggerParameter((uint)cycle, _param.ImagEMBaseSpecification.ExternalTriggerPulseWidth_us, 0);
        }

        /// <summary>
        /// ゲインを設定します。
        /// </summary>
        public void SetGain(int gain_percent)
        {
            // Percent is scaled to 0 to 255 with integer division: 50% gives 12750 / 100 = 127,
            // and 100% gives 255.
            int gain = 255 * gain_percent / 100;
            _commandMisc.SendCommand(_serialPort, "EMG " + gain.ToString());
            // The wait is 300 ms when the gain rises and 30 ms when it falls, and there is none
            // when it is unchanged; since _gain starts at 0, the first non-zero setting waits 300
            // ms.
            if (_gain < gain)
            {
                System.Threading.Thread.Sleep(300);
            }
            else if (_gain > gain)
            {
                System.Threading.Thread.Sleep(30);
            }
            _gain = gain;
        }

        /// <summary>
        /// ビニングを設定します。
        /// </summary>
        public void SetBinning(int binning)
        {
            // Binning of 1 or less selects scan mode N and anything larger selects S; the binning
            // value itself is then sent unchanged.
            if (binning <= 1)
            {
                _commandMisc.SendCommand(_serialPort, "SMD N");
            }
            else
            {
                _commandMisc.SendCommand(_serialPort, "SMD S");
            }
            _commandMisc.SendCommand(_serialPort, "SPX " + binning.ToString());
            // The grabber learns the new binning only after both commands and this wait.
            System.Threading.Thread.Sleep(60);
            _grabber.ChangeFrameInfo((uint)binning);
        }

        /// <summary>
        /// 温度状態を取得します。
        /// </summary>
        public void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status)
        {
            // Always reports no information and an Undefined status without querying the camera.
            info = string.Empty;
            status = ECameraTemperatureStatus.Undefined;
        }

        /// <summary>
        /// 指定パラメータが設定可能か判定します。
        /// </summary>
        public bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi)
        {
            // True only when mode, fps and AOI are all absent; exposure, gain and binning are not
            // checked, so any values of them pass.
            bool canSet = false;
            if (!mode.HasValue && !fps.HasValue && aoi == null)
            {
                canSet = true;
            }
            return canSet;
        }

        // Mode, fps and AOI cannot be set on this camera (see CanSetParameter).
        public void SetAcquireMode(ECameraAcquireMode acqMode)
        {
        }

        public void SetFPS(double? fps)
        {
        }

        /// <summary>
        /// fps is left as the caller passed it.
        /// </summary>
        public void GetMaxFPS(ref double fps)
        {
        }

        public void SetBinningAOI(int binning, CameraAOI aoi)
        {
            // Binning with an AOI is refused outright, in line with IsBinningAOIEnabled returning
            // false.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The gain is set in percent; there are no named gain settings.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> AvailableGainDetails
        {
            // A new empty dictionary is returned on each read.
            get { return new System.Collections.Generic.Dictionary<int, string>(); }
        }

        #endregion

        #region プロパティ (public)

        /// <summary>
        /// 実測冷却温度を取得します。
        /// </summary>
        public decimal? ActualCoolingTemp_degC
        {
            get
            {
                // Returns 0 whenever the query throws or the reply does not parse, and never null
                // despite the nullable type.
                decimal temp = default(decimal);
                try
                {
                    string response = _statusCommand.GetActualCoolingTemp(_serialPort);
                    // A reply longer than four characters loses its first four, so a 9-character
                    // reply keeps its last 5; a reply of four or fewer characters is parsed whole.
                    if (response.Length > 4)
                    {
                        response = response.Substring(4, response.Length - 4);
                    }
                    decimal.TryParse(response, out temp);
                }
                catch
                {
                    return temp;
                }
                return temp;
            }
        }

        /// <summary>
        /// 温度安定度を取得します。
        /// </summary>
        public decimal? TempStability_degC
        {
            get
            {
                // Both cooling methods return the same specified stability; decimal.MinValue comes
                // back only for a cooling value outside the two enum members.
                decimal stability = decimal.MinValue;
                if (Equals(_cooling, CoolingMethod.ForcedAir))
                {
                    stability = _param.ImagEMBaseSpecification.TempStability_degC;
                }
                else if (Equals(_cooling, CoolingMethod.Water))
                {
                    stability = _param.ImagEMBaseSpecification.TempStability_degC;
                }
                return stability;
            }
        }

        /// <summary>
        /// 設定冷却温度を取得します。
        /// </summary>
        public decimal? SettingCoolingTemp_degC
        {
            get
            {
                // Same parsing as ActualCoolingTemp_degC, applied to the set-temperature query: a
                // longer reply loses its first four characters and any failure gives 0.
                decimal temp = default(decimal);
                try
                {
                    string response = _statusCommand.GetActualSettingTemp(_serialPort);
                    if (response.Length > 4)
                    {
                        response = response.Substring(4, response.Length - 4);
                    }
                    decimal.TryParse(response, out temp);
                }
                catch
                {
                    return temp;
                }
                return temp;
            }
        }

        /// <summary>
        /// フレームの高さを取得します。
        /// </summary>
        public int FrameHeight_pixel
        {
            get
            {
                return _grabber.FrameHeight;
            }
        }

        /// <summary>
        /// フレームの幅を取得します。
        /// </summary>
        public int FrameWidth_pixel
        {
            get
            {
                return _grabber.FrameWidth;
            }
        }

        /// <summary>
        /// シリアル番号を取得します。
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
        }

        /// <summary>
        /// フレームグラバーを取得します。
        /// </summary>
        public IFrameGrabber IGrabber
        {
            get
            {
                return _grabber;
            }
        }

        /// <summary>
        /// カメラのステータスを取得、設定します。
        /// </summary>
        public ECameraStatus Status
        {
            get
            {
                // Each read queries the camera twice with a retry count of 3 and caches the result
                // in _status.
                try
                {
                    string mode = _statusCommand.GetCameraMode(_serialPort, 3);
                    // A gain warning reply of "EMW P" wins over the camera mode; otherwise only a
                    // mode reply of exactly "AMD E" counts as OK, and any other reply is ERROR.
                    if (_statusCommand.GetEMGainWaningStatus(_serialPort, 3).CompareTo("EMW P") == 0)
                    {
                        _status = ECameraStatus.GAIN_PROTECTED;
                    }
                    else if (mode.CompareTo("AMD E") == 0)
                    {
                        _status = ECameraStatus.OK;
                    }
                    else
                    {
                        _status = ECameraStatus.ERROR;
                    }
                }
                catch (Exception e)
                {
                    // On an exception the status becomes ERROR and ErrorHandlring then logs and
                    // rethrows, so the getter throws instead of returning; this also happens on
                    // reads before Open, while the status command object is still null.
                    _status = ECameraStatus.ERROR;
                    ErrorHandlring("Exception in GetStatus", e);
                }
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// 撮像素子の種類を取得します。
        /// </summary>
        public EImagingDevice ImagingDevice
        {
            get
            {
                return EImagingDevice.EMCCD;
            }
        }

        /// <summary>
        /// ビニングAOIが有効かを取得します。
        /// </summary>
        public bool IsBinningAOIEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 高速タイムラプスに対応しているかを取得します。
        /// </summary>
        public bool IsFastTimelaps
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region メソッド (private)

        /// <summary>
        /// 例外をログに出力して再送出します。
        /// </summary>
        private void ErrorHandlring(string message, Exception ex)
        {
            // The exception is wrapped with the message for the log and then rethrown, so this
            // method never returns normally.
            VBOP.Provider.Current.WriteLog(new VBOP.HandledException() { Information = message, InnerException = ex });
            throw ex;
        }

        #endregion

        /// <summary>
        /// 冷却方式
        /// </summary>
        public enum CoolingMethod : int
        {
            /// <summary>
            /// ForcedAir is 0, so it is also the value held before Open reads the cooling type.
            /// </summary>
            ForcedAir = 0,
            Water = 1,
        }
    }
}
