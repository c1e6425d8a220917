/*
 * Wraps a camera SDK, reached through AtCoreWrapper, as static calls that each return EErrorCode,
 * where any native result other than AT_SUCCESS becomes Failure. Init must run first so that
 * GetDeviceCount and Open can reach the cameras. Open walks the device indices and keeps the first
 * camera whose model text matches. It applies the start-up features, builds a Model.Device, starts
 * its grabber thread and stores it in Provider.Instance.DeviceDic under a new Guid. The later
 * calls use that Guid to find the device, then either read or write a named camera feature on its
 * native handle or pass the work to one of its channels. Close stops capture, releases the handle
 * and removes the entry, so the Guid is no longer found after that.
 */
using System;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Common;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3
{
    // Inside the namespace, so that it wins over the namespace Welbetor.LS.ICM.Model of the referenced model assemblies.
    using Model = Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model;
    /// <summary>
    /// All members are static, and the only state they share is Provider.Instance.DeviceDic, which
    /// Open fills, Close empties and every Guid-based call reads through GetDevice.
    /// </summary>
    internal class DeviceFunction
    {
        #region Device System Functions

        /// <summary>
        /// カメラライブラリの初期化
        /// </summary>
        /// <returns></returns>
        public static EErrorCode Init(bool useIPC)
        {
            // SetAtCore gets the useIPC choice before InitialiseLibrary runs, so the choice is
            // already in place when the library starts.
            AtCoreWrapper.CorrectATDebugLog();
            AtCoreWrapper.SetAtCore(useIPC);

            // The native error code is dropped here, and callers only see Failure.
            if (AtCoreWrapper.InitialiseLibrary() != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }
    
            return EErrorCode.Success;
        }

        /// <summary>
        /// Interfaceに接続されている認識系デバイス数を取得する
        /// </summary>
        /// <param name="nDevice"></param>
        /// <returns></returns>
        public static EErrorCode GetDeviceCount(out int nDevice)
        {

            // DeviceCount is a system-wide feature, so it is read with the system handle rather
            // than with a camera handle.
            if (AtCoreWrapper.GetInt((int)ATCORE_HANDLE.AT_HANDLE_SYSTEM, "DeviceCount", out nDevice) != (int)AT_ERROR.AT_SUCCESS)
            {
                // On failure nDevice is set back to 0, so a caller that ignores the result still
                // gets a count that is defined and does not overstate.
                nDevice = 0;
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// カメラ初期化設定反映
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        private static EErrorCode InitSetting(int handle, FeatureSettings extSettings)
        {
            // The features are written one by one, and the method returns at the first one that
            // fails. Any feature written before that failure stays changed on the camera.
            if (AtCoreWrapper.SetEnumString(handle, "ElectronicShutteringMode", extSettings.ElectronicShutteringMode) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.SetBool(handle, "SpuriousNoiseFilter", extSettings.SpuriousNoiseFilter) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // Trigger mode and cycle mode are fixed here whatever extSettings says, so a newly
            // opened camera starts in Software trigger mode, which GetAcquireMode reports as
            // PcTrigger.
            if (AtCoreWrapper.SetEnumString(handle, "TriggerMode", "Software") != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.SetEnumString(handle, "CycleMode", "Continuous") != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.SetEnumString(handle, "PixelReadoutRate", extSettings.PixelReadoutRate) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // sCMOS Preamplifier Gain
            if (AtCoreWrapper.SetEnumString(handle, "SimplePreAmpGainControl", extSettings.SimplePreAmpGainControl) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // The pixel encoding follows from the gain text. Only an exact match with the 16-bit
            // gain string keeps Mono16, and any other value, null included, gives Mono12.
            string pixel = "Mono16";
            if (extSettings.SimplePreAmpGainControl != "16-bit (low noise & high well capacity)")
            {
                pixel = "Mono12";
            }

            // PixelEncoding is written after the gain because the value to write depends on the
            // gain that was just set.
            if (AtCoreWrapper.SetEnumString(handle, "PixelEncoding", pixel) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.SetEnumString(handle, "FanSpeed", extSettings.FanSpeed) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }
            if (AtCoreWrapper.SetBool(handle, "SensorCooling", extSettings.SensorCooling) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// カメラをオープンする
        /// </summary>
        /// <param name="info"></param>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public static EErrorCode Open(string infoStr, ref Guid deviceID, FeatureSettings extSettings)
        {
            // opend counts matched cameras, and the loop condition stops the scan once it reaches
            // 1, so at most one camera is opened for each call.
            int opend = 0;
            // The indices run from 0 to Provider.Instance.DeviceCount - 1. If that count is 0, the
            // loop body never runs and the method returns Failure.
            for (int i = 0; i < Provider.Instance.DeviceCount && opend < 1; i++)
            {
                int handle = 0;
                // If any index fails to open, the whole method returns Failure straight away, even
                // when a later index would have matched.
                if (AtCoreWrapper.Open(ref handle, i) == (int)AT_ERROR.AT_SUCCESS)
                {
                    // infoStr must equal the full GetModelInfo text, trailing comma included. For
                    // example, four readable features give "M,C,I,S,", so "M,C,I,S" would not
                    // match.
                    if (infoStr == GetModelInfo(handle, ","))
                    {
                        // If the start-up settings fail, the matched handle is closed and the
                        // method returns before it is added to DeviceDic.
                        if (InitSetting(handle, extSettings) != EErrorCode.Success)
                        {
                            AtCoreWrapper.Close(handle);
                            return EErrorCode.Failure;
                        }

                        // The device is built only after the start-up settings succeed, so a
                        // camera that fails InitSetting never gets an entry in DeviceDic.
                        Model.Device device = new Model.Device(handle, extSettings.QueueBufferCount);
                        if (extSettings.IsExecTestPreview)
                        {
                            // The optional test preview runs on the handle before the grabber
                            // thread is created.
                            ExecTestPreview(device);
                        }
                        device.CreateGrabberThread();
                        // Each successful Open gets a new random Guid, so opening the same camera
                        // again gives a different id.
                        deviceID = GetDeviceID();
                        Provider.Instance.DeviceDic.Add(deviceID, device);
                        opend++;
                    }
                    else
                    {
                        // A handle whose model text does not match is closed again, so only the
                        // matched camera stays open.
                        AtCoreWrapper.Close(handle);
                    }
                }
                else
                {
                    return EErrorCode.Failure;
                }
            }

            // Success means exactly one camera matched and was registered. No match gives Failure,
            // with deviceID left as it was passed in.
            return opend > 0 ? EErrorCode.Success : EErrorCode.Failure;
        }

        /// <summary>
        /// デバイスを設定に近づける為のプレビュー実行
        /// </summary>
        /// <param name="device"></param>
        private static void ExecTestPreview(Model.Device device)
        {
            // The current exposure, binning and metadata values are saved, preview values are
            // applied, the preview runs, and the saved values are written back. A failed read or
            // write is only logged, and the sequence carries on.
            try
            {
                // 外部設定を退避する為のダミー
                double dummyExposure_s = 0;
                // GetEnumString fills this 256-character buffer with the current AOIBinning text,
                // so that it can be written back later.
                System.Text.StringBuilder dummyBinning = new System.Text.StringBuilder(256);
                bool dummyIsMetadata = false;

                // 外部設定を退避するパラメーター取得
                if (GetTestParameter(device, ref dummyExposure_s, dummyBinning, ref dummyIsMetadata) != EErrorCode.Success)
                {
                    ProviderBase<int>.WriteTraceLog("Error:TestGetParameter()");
                }


                // プレビュー用のパラメーター
                double exposure_s = 0.05f;
                // The preview uses 8x8 binning, with metadata off and a 0.05 s exposure set just
                // above.
                string binningStr = "8x8";
                bool isMetadata = false;

                // プレビュー用のパラメーターをセット
                if (SetTestParameter(device, exposure_s, binningStr, isMetadata) != EErrorCode.Success)
                {
                    ProviderBase<int>.WriteTraceLog("Error:TestSetParameter()");
                }

                // プレビュー実行
                device.TestPreview();

                // 外部設定を復帰する為のパラメーターをセットを外部パラメーターにする
                SetTestParameter(device, dummyExposure_s, dummyBinning.ToString(), dummyIsMetadata);
            }
            catch (Exception)
            {
                // Any exception is logged and swallowed, so Open still goes on to create the
                // grabber thread.
                ProviderBase<int>.WriteTraceLog("Error:TestPreview()");
            }
        }

        /// <summary>
        /// プレビュー用のパラメーター設定
        /// </summary>
        /// <param name="device"></param>
        /// <param name="exposure"></param>
        /// <param name="binningStr"></param>
        /// <param name="isMetadata"></param>
        /// <returns></returns>
        private static EErrorCode SetTestParameter(Model.Device device, double exposure_s, string binningStr, bool isMetadata)
        {
            // 露光時間設定
            if (AtCoreWrapper.SetFloat(device.handle, "ExposureTime", exposure_s) != (int)AT_ERROR.AT_SUCCESS)
            {
                // The three features are written in the order exposure, binning, metadata. The
                // first failure returns Failure and skips the trace log.
                return EErrorCode.Failure;
            }

            // Binning設定
            if (AtCoreWrapper.SetEnumString(device.handle, "AOIBinning", binningStr) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // メタデータ設定
            if (AtCoreWrapper.SetBool(device.handle, "MetadataEnable", isMetadata) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // The log line is written only when all three writes succeeded, and it records the
            // exposure and binning that were applied.
            ProviderBase<int>.WriteTraceLog("TestSetParameter() - ExposureTime:" + exposure_s.ToString() + ", AOIBinning:" + binningStr.ToString());
            return EErrorCode.Success;
        }

        /// <summary>
        /// プレビュー用のパラメーター取得
        /// </summary>
        /// <param name="device"></param>
        /// <param name="exposure_s"></param>
        /// <param name="binningStr"></param>
        /// <param name="isMatadata"></param>
        /// <returns></returns>
        private static EErrorCode GetTestParameter(Model.Device device, ref double exposure_s, System.Text.StringBuilder binningStr, ref bool isMatadata)
        {
            // 露光時間取得
            if (AtCoreWrapper.GetFloat(device.handle, "ExposureTime", ref exposure_s) != (int)AT_ERROR.AT_SUCCESS)
            {
                // The values come back through the ref parameters and the StringBuilder, and a
                // failed read returns before the later ones run.
                return EErrorCode.Failure;
            }

            // Binning取得
            if (AtCoreWrapper.GetEnumString(device.handle, "AOIBinning", binningStr) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // メタデータ取得
            if (AtCoreWrapper.GetBool(device.handle, "MetadataEnable", out isMatadata) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // On success, the logged values are the ones that ExecTestPreview will restore.
            ProviderBase<int>.WriteTraceLog("TestGetParameter() - ExposureTime:" + exposure_s.ToString() + ", AOIBinning:" + binningStr.ToString());
            return EErrorCode.Success;
        }

        /// <summary>
        /// デバイスIDの取得
        /// </summary>
        /// <returns></returns>
        private static Guid GetDeviceID()
        {
            // The id is random and has no link to the camera's serial number or its device index.
            return Guid.NewGuid();
        }

        /// <summary>
        /// カメラをクローズする
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static EErrorCode Close(Guid hDevice, int nChannelID)
        {
            // ハンドルの取得
            Model.Device device;
            // The result of GetDevice is not used. An unknown Guid shows up as a null device
            // instead.
            GetDevice(hDevice, out device);

            if (device == null)
            {
                // An id that is not in DeviceDic is logged with error id 0, reported as Failure,
                // and nothing is closed.
                WriteErrToTraceLog(0, "Close", "device count is zero.");
                return EErrorCode.Failure;
            }

            // Capture on the given channel is suspended and the grabber thread ended before the
            // native handle is closed. nChannelID must be a valid index into device.channel.
            device.channel[nChannelID].SuspendCapturing();
            device.ExitGrabberThread();

            // ボードクローズ
            if (AtCoreWrapper.Close(device.handle) != (int)AT_ERROR.AT_SUCCESS)
            {
                // If the native close fails, the entry stays in DeviceDic and the handle keeps its
                // value.
                return EErrorCode.Failure;
            }

            // The entry is removed only while the handle is non-zero, and the handle is then set
            // to 0, marking the device object as closed.
            if (device.handle != 0)
            {
                RemoveDevide(hDevice);
                ProviderBase<int>.WriteTraceLog("RemoveDevice Called");
            }

            device.handle = 0;

            return EErrorCode.Success;
        }

        /// <summary>
        /// キャッシュからデバイスを削除する
        /// </summary>
        /// <param name="key">削除するキャッシュのキー</param>
        /// <returns></returns>
        private static EErrorCode RemoveDevide(Guid key)
        {
            // Dictionary.Remove simply returns false for a missing key, so this always reports
            // Success.
            Provider.Instance.DeviceDic.Remove(key);
            return EErrorCode.Success;
        }

        /// <summary>
        /// デバイスを取得する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static EErrorCode GetDevice(Guid id, out Model.Device obj)
        {
            // This returns the device for a known id. For an unknown id it sets obj to null and
            // returns Failure. Most callers here ignore the return value and use obj directly.
            System.Collections.Generic.Dictionary<Guid, Model.Device> dic = Provider.Instance.DeviceDic;
            if (dic.ContainsKey(id))
            {
                dic.TryGetValue(id, out obj);
                return EErrorCode.Success;
            }
            else
            {
                obj = null;
                return EErrorCode.Failure;
            }
        }

        #endregion Device System Functions

        #region General callcack Functions

        /// <summary>
        /// 画像取り込みが終了したタイミングでcallbackする振る舞い
        /// WORD上限を超えるCxxxxに対応していない為、デバイス上で動作させるdll側では行わない
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <param name="dwEventMask"></param>
        /// <param name="fEventFunc"></param>
        /// <returns></returns>
        public static EErrorCode RegistCallback(Guid deviceID, int nChannelID, uint dwEventMask, CallBackDelegate fEventFunc)
        {
            // ハンドルの取得
            Model.Device device;
            // The device is found by Guid, and the delegate is then assigned to the chosen
            // channel's Callback.
            GetDevice(deviceID, out device);

            device.channel[nChannelID].Callback = fEventFunc;

            return EErrorCode.Success;
        }

        #endregion General callcack Functions

        /// <summary>
        /// カメラ情報の取得
        /// </summary>
        /// <param name="deviceHandle"></param>
        /// <param name="delimiterStr"></param>
        /// <returns></returns>
        public static string GetModelInfo(int deviceHandle, string delimiterStr)
        {
            // The four string features are joined in the order listed, each followed by
            // delimiterStr. A feature that fails to read is skipped, so the result gets shorter,
            // and if none can be read it is "".
            string modelInfo = "";

            System.Text.StringBuilder value = new System.Text.StringBuilder(256);
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>()
            {
                "CameraModel",
                "ControllerID",
                "InterfaceType",
                "SerialNumber"
            };

            foreach (string key in list)
            {
                // The buffer is reused, so it is cleared before each read to stop text from the
                // previous feature leaking into the next one.
                value.Clear();
                if (AtCoreWrapper.GetString(deviceHandle, key, value) == (int)AT_ERROR.AT_SUCCESS)
                {
                    modelInfo += (value.ToString() + delimiterStr);
                }
            }

            return modelInfo;
        }

        /// <summary>
        /// 画像ビット深度取得
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="bitDepth"></param>
        /// <returns></returns>
        public static EErrorCode GetImageBitDepth(Guid deviceID, ref int bitDepth)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            string depth = string.Empty;
            System.Text.StringBuilder ret = new System.Text.StringBuilder(256);

            // Get Bits
            if (AtCoreWrapper.GetEnumString(device.handle, "BitDepth", ret) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }
            depth = ret.ToString();

            // The BitDepth text is matched exactly against three values. Any other text returns
            // Failure and leaves bitDepth as the caller passed it.
            if (depth == "12 Bit")
            {
                bitDepth = 12;
            }
            else if (depth == "11 Bit")
            {
                bitDepth = 11;
            }
            else if (depth == "16 Bit")
            {
                bitDepth = 16;
            }
            else
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// センサー温度取得
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="temperature"></param>
        /// <returns></returns>
        public static EErrorCode GetSensorTemperature(Guid deviceID, ref decimal temperature)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            double temp = 0;
            // The reading is rounded to whole degrees by formatting it with "F0" and parsing the
            // text back. For example, 0.6 becomes "1" and -4.4 becomes "-4". Both steps use the
            // current culture.
            if (AtCoreWrapper.GetFloat(device.handle, "SensorTemperature", ref temp) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // 小数点なしでスーパーの仕様と揃える。(小数点以下はズレる)
            temperature = Convert.ToDecimal(temp.ToString("F0"));

            return EErrorCode.Success;
        }

        /// <summary>
        /// センサー冷却状態取得
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public static EErrorCode GetTemperatureStatus(Guid deviceID, ref string statusStr)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            System.Text.StringBuilder ret = new System.Text.StringBuilder(256);

            // Unlike most callers here, this method checks for a null device before using the
            // handle. statusStr is set only on success.
            if (device == null || AtCoreWrapper.GetEnumString(device.handle, "TemperatureStatus", ret) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            statusStr = ret.ToString();
            return EErrorCode.Success;
        }

        /// <summary>
        /// カメラシリアル番号取得
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static EErrorCode GetSerialNumber(Guid deviceID, ref string number)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            System.Text.StringBuilder ret = new System.Text.StringBuilder(256);

            // number is preset to "xxx", so on a failed read the caller gets that text rather than
            // its old value.
            number = "xxx";
            if (AtCoreWrapper.GetString(device.handle, "SerialNumber", ret) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            number = ret.ToString();

            return EErrorCode.Success;
        }

        /// <summary>
        /// Error情報をトレースログに書き込む
        /// </summary>
        /// <param name="errID"></param>
        /// <param name="apiname"></param>
        /// <param name="message"></param>
        private static void WriteErrToTraceLog(Int32 errID, string apiname, string message)
        {
            // The message follows the error id with no separator. For example, (0, "Close",
            // "device count is zero.") gives "ERROR: Close returns 0device count is zero."
            ProviderBase<int>.WriteTraceLog("ERROR: " + apiname + " returns " + errID.ToString() + message);
        }

        /// <summary>
        /// キャプチャ開始
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <param name="nInputNum"></param>
        /// <returns></returns>
        public static EErrorCode GrabStart(Guid deviceID, int nChannelID, int nInputNum)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // チャンネル設定
            Model.Channel channel = device.channel[nChannelID];

            // The device does the start for the channel. This overload passes nInputNum on to it,
            // and the other overload does not.
            return device.GrabStart(nChannelID, nInputNum);
        }

        /// <summary>
        /// キャプチャ開始
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static EErrorCode GrabStart(Guid deviceID, int nChannelID)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // チャンネル設定
            Model.Channel channel = device.channel[nChannelID];

            // This is the same lookup as the overload above, and it calls the device's GrabStart
            // with the channel only.
            return device.GrabStart(nChannelID);
        }

        /// <summary>
        /// キャプチャ停止
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static EErrorCode GrabStop(Guid deviceID, int nChannelID)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // チャンネル設定
            Model.Channel channel = device.channel[nChannelID];

            // Stopping is done by the device for the given channel, which is unlike Suspend and
            // Resume, which act on the channel object itself.
            return device.GrabStop(nChannelID);
        }

        /// <summary>
        /// 画像取り込み中断
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static EErrorCode SuspendCapturing(Guid deviceID, int nChannelID)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // チャンネル設定
            Model.Channel channel = device.channel[nChannelID];

            // The suspend goes straight to the channel, and its EErrorCode is returned unchanged.
            return channel.SuspendCapturing();
        }

        /// <summary>
        /// 画像取り込み再開
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static EErrorCode ResumeCapturing(Guid deviceID, int nChannelID)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // チャンネル設定
            Model.Channel channel = device.channel[nChannelID];

            // This mirrors SuspendCapturing and returns the channel's own result.
            return channel.ResumeCapturing();
        }

        /// <summary>
        /// 露光時間設定
        /// デバイス停止中のみ設定可能
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <param name="exposure_s"></param>
        /// <returns></returns>
        public static EErrorCode SetExposureTime(Guid deviceID, int nChannelID, double exposure_s)
        {
            // ハンドルの取得
            Model.Device device;
            // ExposureTime is given in seconds, which CalcGrabTimeOut relies on when it multiplies
            // the same feature by 1000 to get milliseconds.
            GetDevice(deviceID, out device);

            // 露光時間設定
            if (AtCoreWrapper.SetFloat(device.handle, "ExposureTime", exposure_s) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// 現在の設定に依存した、取得可能な最大フレームレートを取得
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public static EErrorCode GetMaxInterfaceTransferRate(Guid deviceID, ref double rate)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // This reads the current value of MaxInterfaceTransferRate, not an upper bound.
            if (AtCoreWrapper.GetFloat(device.handle, "MaxInterfaceTransferRate", ref rate) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// 現在の設定に依存した、取得可能な最大フレームレートを取得する
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="fps"></param>
        /// <returns></returns>
        public static EErrorCode GetMaxFPS(Guid deviceID, ref double fps)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // GetFloatMax returns the highest FrameRate the camera allows with its present
            // settings, not the rate currently set.
            if (AtCoreWrapper.GetFloatMax(device.handle, "FrameRate", ref fps) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// フレームレートを設定する
        /// デバイス停止中のみ設定可能
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="fps"></param>
        /// <returns></returns>
        public static EErrorCode SetFPS(Guid deviceID, double fps)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // The value goes straight to the FrameRate feature. The fps value read back by
            // CalcGrabTimeOut in free-running mode comes from this feature.
            if (AtCoreWrapper.SetFloat(device.handle, "FrameRate", fps) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// カメラ解像度を取得する
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static EErrorCode GetDataSize(Guid hDevice, out int width, out int height)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(hDevice, out device);

            height = int.MaxValue;
            width = int.MaxValue;
            // Height is read before width, and the first failing read returns Failure.
            if (AtCoreWrapper.GetInt(device.handle, "AOIHeight", out height) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.GetInt(device.handle, "AOIWidth", out width) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// 画像取り込み方式取得
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="acqMode"></param>
        /// <returns></returns>
        public static EErrorCode GetAcquireMode(Guid hDevice, ref ECameraAcquireMode? acqMode)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(hDevice, out device);

            System.Text.StringBuilder acqModeStr = new System.Text.StringBuilder(256);

            // トリガーモードを取得
            if (AtCoreWrapper.GetEnumString(device.handle, "TriggerMode", acqModeStr) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            string strAcqMode = acqModeStr.ToString();

            // Only two trigger-mode texts are known. Software maps to PcTrigger and Internal maps
            // to FreeRunning, and any other text sets acqMode to null and returns Failure.
            if (strAcqMode == "Software") // ソフトトリガーモード
            {
                acqMode = ECameraAcquireMode.PcTrigger;
            }
            else if (strAcqMode == "Internal")  // フレームレートモード
            {
                acqMode = ECameraAcquireMode.FreeRunning;

            }
            else
            {
                acqMode = null;
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// Overlape設定
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="isoverlap"></param>
        /// <returns></returns>
        public static EErrorCode SetOverlap(Guid hDevice, bool isoverlap)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(hDevice, out device);

            // OverLapを設定
            if (AtCoreWrapper.SetBool(device.handle, "Overlap", isoverlap) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // Success means the Overlap feature took the given value.
            return EErrorCode.Success;
        }

        /// <summary>
        /// 画像取り込み方式設定
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="acqMode"></param>
        /// <returns></returns>
        public static EErrorCode SetAcquireMode(Guid hDevice, ECameraAcquireMode acqMode)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(hDevice, out device);

            // モード選択
            string mode = string.Empty;
            // This is the reverse of the GetAcquireMode mapping. Any other enum value is rejected
            // before the camera is touched.
            switch (acqMode)
            {
                case ECameraAcquireMode.PcTrigger:
                    mode = "Software";
                    break;
                case ECameraAcquireMode.FreeRunning:
                    mode = "Internal";
                    break;
                default:
                    return EErrorCode.Failure;
            }

            // 取り込み開始停止設定方式を設定
            if (AtCoreWrapper.SetEnumString(device.handle, "TriggerMode", mode) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }
            
            return EErrorCode.Success;
        }

        /// <summary>
        /// カメラ解像度を設定する
        /// デバイス停止中のみ設定可能
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="aoi"></param>
        /// <returns></returns>
        public static EErrorCode SetAOI(Guid hDevice, CameraAOI aoi)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(hDevice, out device);

            // A null aoi, or one with UseAOI false, selects the full sensor, using the maximum
            // AOIHeight and AOIWidth the camera reports.
            bool useAOI = (aoi != null && aoi.UseAOI);

            long sensorH = long.MaxValue;
            long sensorW = long.MaxValue;
            // GetIntMax reads the highest value the feature accepts, and that value is used as the
            // full-sensor size.
            if (AtCoreWrapper.GetIntMax(device.handle, "AOIHeight", ref sensorH) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.GetIntMax(device.handle, "AOIWidth", ref sensorW) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // The maxima are read as long and narrowed to int for SetInt. The size is written
            // before the origin.
            int height = useAOI ? aoi.AoiHeight : (int)sensorH;
            int width = useAOI ? aoi.AoiWidth : (int)sensorW;

            // 解像度縦横設定
            if (AtCoreWrapper.SetInt(device.handle, "AOIHeight", height) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }
            if (AtCoreWrapper.SetInt(device.handle, "AOIWidth", width) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // 原点座標設定
            long sensorY = long.MaxValue;
            long sensorX = long.MaxValue;
            // The maxima for AOITop and AOILeft are read only after the new size has been set, so
            // they are the limits in force for that size.
            if (AtCoreWrapper.GetIntMax(device.handle, "AOITop", ref sensorY) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            if (AtCoreWrapper.GetIntMax(device.handle, "AOILeft", ref sensorX) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            // Without an AOI, the origin is set to those maximum values. With an AOI, the caller's
            // AoiTop and AoiLeft are written as they are.
            int y = useAOI ? aoi.AoiTop : (int)sensorY;
            int x = useAOI ? aoi.AoiLeft : (int)sensorX;
            if (AtCoreWrapper.SetInt(device.handle, "AOITop", y) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }
            if (AtCoreWrapper.SetInt(device.handle, "AOILeft", x) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// Zylaで要求するBinningのパラメータに変換して設定する
        /// 縦と横に対して、Zylaは同じ数値「1x1, 2x2, 3x3, 4x4, 8x8」をセットする必要がある
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="binning"></param>
        /// <returns></returns>
        public static EErrorCode SetBinning(Guid hDevice, int binning)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(hDevice, out device);

            string binningStr = string.Empty;
            // Only 1, 2, 3, 4 and 8 are accepted, each turned into an equal square pattern, so 4
            // gives "4x4". Any other value, 5 for example, returns Failure without a camera call.
            switch (binning)
            {
                case 1:
                    binningStr = "1x1";
                    break;
                case 2:
                    binningStr = "2x2";
                    break;
                case 3:
                    binningStr = "3x3";
                    break;
                case 4:
                    binningStr = "4x4";
                    break;
                case 8:
                    binningStr = "8x8";
                    break;
                default:
                    return EErrorCode.Failure;
            }

            if (AtCoreWrapper.SetEnumString(device.handle, "AOIBinning", binningStr) != (int)AT_ERROR.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// 画像取り込みタイムアウト時間計算
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <param name="timeOut_ms"></param>
        /// <returns></returns>
        public static EErrorCode CalcGrabTimeOut(Guid deviceID, int nChannelID, ref int timeOut_ms)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // 画像取り込み方式取得
            ECameraAcquireMode? acqMode = null;
            // GetAcquireMode looks the device up again by Guid and turns the TriggerMode text into
            // the enum used below.
            if (GetAcquireMode(deviceID, ref acqMode) == EErrorCode.Failure)
            {
                return EErrorCode.Failure;
            }

            if (acqMode != null)
            {
                switch (acqMode)
                {
                    // ソフトトリガー
                    case ECameraAcquireMode.PcTrigger:
                        // With a software trigger, the timeout is exposure plus readout plus a 1 s
                        // margin, in milliseconds, truncated to int. For example, exposure 0.05
                        // and readout 0.01 give (0.05 + 1.01) * 1000 = 1060 ms.
                        double sensorTiming = 0;
                        double exposure = 0;

                        if (AtCoreWrapper.GetFloat(device.handle, "ExposureTime", ref exposure) != (int)AT_ERROR.AT_SUCCESS)
                        {
                            return EErrorCode.Failure;
                        }

                        if (AtCoreWrapper.GetFloat(device.handle, "ReadoutTime", ref sensorTiming) != (int)AT_ERROR.AT_SUCCESS)
                        {
                            return EErrorCode.Failure;
                        }

                        // タイミングのズレを吸収するため余裕を持たせる
                        sensorTiming += 1;

                        // 露光 + ReadoutTime = 動作完了までの時間
                        timeOut_ms = (int)((exposure + sensorTiming) * 1000);
                        break;

                    // フリーラン
                    case ECameraAcquireMode.FreeRunning:
                        // フレームレートからタイムアウト時間を計算する
                        double frameDuration = 0;
                        double fps = 0;
                        // In free-running mode, the timeout is one frame period plus 1 s. For
                        // example, 20 fps gives (0.05 + 1) * 1000 = 1050 ms.
                        if (AtCoreWrapper.GetFloat(device.handle, "FrameRate", ref fps) != (int)AT_ERROR.AT_SUCCESS)
                        {
                            return EErrorCode.Failure;
                        }

                        frameDuration = 1 / fps;
                        frameDuration += 1; // あまり余裕を持たせるとチャンネルが開放されない可能性がある
                        timeOut_ms = (int)(frameDuration * 1000);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                return EErrorCode.Failure;
            }

            return EErrorCode.Success;
        }

        /// <summary>
        /// 画像取り込みタイムアウト時間設定
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static EErrorCode UpdateGrabTimeOut(Guid deviceID, int nChannelID)
        {
            // ハンドルの取得
            Model.Device device;
            GetDevice(deviceID, out device);

            // チャンネル設定
            Model.Channel channel = device.channel[nChannelID];

            int timeOut_ms = 0;

            // The timeout is worked out from the camera's current mode and timing, and it reaches
            // the channel only if that succeeds, so the channel keeps its old timeout on failure.
            if (CalcGrabTimeOut(deviceID, nChannelID, ref timeOut_ms) != EErrorCode.Success)
            {
                return EErrorCode.Failure;
            }

            return channel.SetGrabTimeOut(timeOut_ms);
        }

        /// <summary>
        /// 画像バッファをロックする
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="channelID"></param>
        /// <param name="pointer"></param>
        /// <returns></returns>
        public static EErrorCode LockData(Guid deviceID, int channelID, ref IntPtr pointer)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            // The channel fills pointer with its image buffer address, and this method returns
            // Success without looking at the outcome of that call.
            device.channel[channelID].LockData(ref pointer);

            return EErrorCode.Success;
        }

        /// <summary>
        /// 画像バッファのロックを解除する
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="channelID"></param>
        /// <returns></returns>
        public static EErrorCode UnLockData(Guid deviceID, int channelID)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            // This releases the channel's buffer and always returns Success.
            device.channel[channelID].UnLockData();

            return EErrorCode.Success;
        }

        /// <summary>
        /// メタデータが有効か取得する
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="channelID"></param>
        /// <returns></returns>
        public static EErrorCode GetIsMetaDataEnabled(Guid deviceID, int channelID, ref bool isEnabled)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            // This returns the channel's own IsMetadataEnabled value rather than reading the
            // MetadataEnable feature from the camera.
            isEnabled = device.channel[channelID].IsMetadataEnabled;

            return EErrorCode.Success;
        }

        /// <summary>
        /// 画像時刻を取得する
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="channelID"></param>
        /// <returns></returns>
        public static EErrorCode GetActualImageTimeStamp(Guid deviceID, int channelID, ref DateTime timestamp)
        {
            Model.Device device;
            GetDevice(deviceID, out device);

            // The timestamp is copied from the channel's ActualImageTimeStamp property, with no
            // camera call.
            timestamp = device.channel[channelID].ActualImageTimeStamp;

            return EErrorCode.Success;
        }
    }
}
