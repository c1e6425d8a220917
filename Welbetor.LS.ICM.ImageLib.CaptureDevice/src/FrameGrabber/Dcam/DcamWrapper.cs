/*
 * Keeps a registry of opened cameras keyed by Guid and passes each camera operation on to DcamSdk
 * or to the DcamDevice channel objects. Init is called first and passes nDevice by ref to
 * DcamInit. Open then scans the device indices for one whose comma-joined model info equals the
 * caller's string. It opens that camera, sets software trigger and builds a DcamDevice with
 * FrameCount buffers, starting its grabber thread. The device is stored under a fresh Guid in
 * Provider.Instance.DeviceDic, and its index is stored in cameraNumberDic. Later calls look that
 * Guid up through GetDcamDevice, and Close stops capture, closes the handle and removes the
 * DeviceDic entry.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// DCAM SDKのラッパークラス
    /// </summary>
    static class DcamWrapper
    {
        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="nDevice">接続されているデバイスの数</param>
        /// <returns></returns>
        public static bool Init(ref int nDevice, bool isIPC, int maxImageByte = 0)
        {
            bool initialized = DcamSdk.DcamInit(ref nDevice, isIPC, maxImageByte);
            // No device is open yet at this point, so the last error is read with a zero handle.
            if (!initialized)
            {
                // 失敗しているのでログ記録
                WriteDcamErrToTraceLog(IntPtr.Zero, "dcamapi_init()", null);
            }

            return initialized;
        }

        /// <summary>
        /// デバイスの情報を取得する
        /// </summary>>
        /// <returns></returns>
        public static string GetModelInfo(int iDevice, string delimiterStr)
        {
            // One 256-capacity buffer is reused for four fixed ids, and each result is read with
            // ToString before the next call overwrites it. Every piece is followed by
            // delimiterStr, so with "," the result has the form "A,B,C,D," with a trailing comma.
            // Open compares against exactly this form, so changing the id order or the delimiter
            // changes which device Open matches.
            StringBuilder strBuil = new StringBuilder(256);
            DcamSdk.DcamGetModelInfo(iDevice, 0x04000103, strBuil);
            string infoStr = strBuil.ToString() + delimiterStr;
            DcamSdk.DcamGetModelInfo(iDevice, 0x04000104, strBuil);
            infoStr += strBuil.ToString() + delimiterStr;
            DcamSdk.DcamGetModelInfo(iDevice, 0x04000102, strBuil);
            infoStr += strBuil.ToString() + delimiterStr;
            DcamSdk.DcamGetModelInfo(iDevice, 0x04000101, strBuil);
            infoStr += strBuil.ToString() + delimiterStr;

            return infoStr;
        }

        public static string GetCameraID(Guid deviceID)
        {
            // The bool result is ignored here, so an unknown deviceID leaves deviceObj null and
            // the member access on the next line throws NullReferenceException.
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            StringBuilder strBuil = new StringBuilder(256);
            DcamSdk.DcamGetModelInfo(deviceObj.pHandle, 0x04000102, strBuil);
            // The text is split on spaces and colons and empty pieces are dropped. For example,
            // "Name: 1234" gives ["Name", "1234"] and the method returns "1234".
            var temp = strBuil.ToString().Split(' ', ':').Where(item => item != "").ToList();
            // With zero or one token there is no separate value after a label, so an empty string
            // is returned.
            if (temp.Count <= 1)
            {
                return "";
            }

            return temp.Last();
        }

        internal static int GetCameraNumber(Guid deviceID)
        {
            // This returns the SDK device index recorded at Open, or -1 for a Guid that Open never
            // registered. Close removes only the DeviceDic entry, so the index stays here after a
            // close.
            if (!cameraNumberDic.TryGetValue(deviceID, out int number))
            {
                number = -1;
            }

            return number;
        }

        /// <summary>
        /// デバイス情報から合致するデバイスをオープンする
        /// </summary>
        public static int Open(string infoStr, ref Guid deviceID)
        {
            // The scan stops at the first index whose info string matches and opens. If DcamOpen
            // fails for a matching index, the failure is logged and the scan continues, so a later
            // device with identical info can still be opened.
            for (int i = 0; i < Provider.Instance.DeviceCount; ++i)
            {
                // デバイスのオープン
                if (infoStr.CompareTo(GetModelInfo(i, ",")) == 0)
                {
                    IntPtr hdcam = IntPtr.Zero;
                    // hdcam is filled by ref only when DcamOpen succeeds.
                    if (DcamSdk.DcamOpen(ref hdcam, i) == true)
                    {
                        // When software trigger cannot be set, the handle is closed before
                        // returning, so no open handle is left without a DcamDevice to own it.
                        if (!InitSetting(hdcam))
                        {
                            DcamSdk.DcamClose(hdcam);
                            return -1;
                        }

                        // FrameCount is read at this moment, so changing it later affects only
                        // devices opened afterwards. The index i is handed to the device and its
                        // channels.
                        DcamDevice device = new DcamDevice(hdcam, FrameCount, i);
                        // キャプチャ用スレッド立ち上げ
                        device.CreateGrabberThread();

                        // A new Guid is made on every Open, so opening the same camera twice
                        // yields two different IDs.
                        deviceID = GetDeviceID();
                        Provider.Instance.DeviceDic.Add(deviceID, device);
                        // Both dictionaries are keyed by the same Guid, which lets GetCameraNumber
                        // map an ID back to the SDK index.
                        cameraNumberDic.Add(deviceID, i);

                        // Open reports success as 0 and failure as -1, unlike the 1/0 convention
                        // of most methods in this class.
                        return 0;
                    }
                    else
                    {
                        // 失敗ログ保存
                        WriteDcamErrToTraceLog(IntPtr.Zero, "dcam_open", "index is " + i.ToString());
                    }
                }
            }

            // This is reached when no index matched, or when every matching index failed to open.
            return -1;
        }

        /// <summary>
        /// カメラの初期設定を行う
        /// </summary>
        /// <param name="phandle"></param>
        /// <returns></returns>
        private static bool InitSetting(IntPtr phandle)
        {
            // The result is true only when the camera accepted software trigger mode; any other
            // outcome makes Open reject the device.
            bool ret = false;

            // トリガモードの変更
            if (DcamSdk.DcamSetTriggerMode(phandle, DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// デバイスのGuidもらう処理。
        /// 今はOpenのたびにGUIDを発行している。
        /// </summary>
        /// <returns></returns>
        private static Guid GetDeviceID()
        {
            // Each call returns a new random Guid, so IDs are not tied to the hardware and do not
            // survive a restart.
            return Guid.NewGuid();
        }

        /// <summary>
        /// デバイスをクローズする
        /// </summary>
        public static int Close(Guid deviceID, int nChannelID)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // An unregistered Guid, including one already closed, is logged and reported as 0
            // without any SDK call.
            if (deviceObj == null)
            {
                // With errID 0 the text becomes "ERROR: Close returns 0device count is zero."
                // because the message is appended with no separator.
                WriteErrToTraceLog(0, "Close", "device count is zero.");
                return 0;
            }

            // Capture on the requested channel is suspended first. The parameterless
            // ExitGrabberThread then stops the thread of channel 0 only.
            deviceObj.channel[nChannelID].SuspendCapturing();
            deviceObj.ExitGrabberThread();

            bool closed = DcamSdk.DcamClose(deviceObj.pHandle);
            // If the SDK close fails, the method returns 0 with the grabber thread already exited
            // and the device still registered.
            if (!closed)
            {
                return 0;
            }

            // This check runs before pHandle is cleared, so on a successful close the registry
            // entry is removed.
            if (deviceObj.pHandle != IntPtr.Zero)
            {
                RemoveDcamDevide(deviceID);
                ProviderBase<DCAMERR>.WriteTraceLog("RemoveDevice Called");
            }

            // The handle is zeroed so that the DcamDevice object no longer refers to a closed
            // handle.
            deviceObj.pHandle = IntPtr.Zero;

            return 1;
        }

        /// <summary>
        /// デバイスGuidから消去する処理。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static int RemoveDcamDevide(Guid key)
        {
            // Dictionary.Remove returns false for a missing key, but that result is discarded and
            // 1 is always returned.
            Provider.Instance.DeviceDic.Remove(key);
            return 1;
        }

        /// <summary>
        /// デバイスGuid から Dcamデバイスを参照できる処理。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static bool GetDcamDevice(Guid id, out DcamDevice obj)
        {
            // When the Guid is absent, obj is set to null and false is returned. Callers in this
            // class discard the bool.
            return (Provider.Instance.DeviceDic.TryGetValue(id, out obj));
        }

        /// <summary>
        /// コールバック関数を登録する
        /// </summary>
        /// <param name="nChannelID">キャプチャ可能なチャンネル</param>
        /// <param name="dwEventMask">コールバックを呼び出すきっかけ</param>
        /// <param name="fEventFunc">コールバック関数</param>
        public static int RegistCallback(Guid deviceID, int nChannelID, uint dwEventMask, CallBackDelegate fEventFunc)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The mask and delegate are only stored on the channel object; nothing is registered
            // with the SDK here.
            deviceObj.channel[nChannelID].UlEvent = dwEventMask;
            deviceObj.channel[nChannelID].Callback = fEventFunc;

            return 1;
        }

        /// <summary>
        /// 画像データをロックする
        /// </summary>
        /// <param name="frame">フレーム情報</param>
        /// <returns>1:正常 0?:失敗</returns>
        public static int LockData(Guid deviceID, ref DCAMBUF_FRAME frame)
        {
            // Passes the SDK result through as 1 or 0. Many wrappers below return 1 whatever the
            // SDK call reports, so their return value does not show whether the SDK succeeded.
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            return DcamSdk.DcamLockFrame(deviceObj.pHandle, ref frame) ? 1 : 0;
        }

        /// <summary>
        /// 画像データをコピーする
        /// </summary>
        /// <param name="frame">フレーム情報</param>
        /// <returns>1:正常 0;失敗</returns>
        public static int CopyData(Guid deviceID, ref DCAMBUF_FRAME frame)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // DcamCopyFrame's bool result is mapped to 1 or 0.
            return DcamSdk.DcamCopyFrame(deviceObj.pHandle, ref frame) ? 1 : 0;
        }

        /// <summary>
        /// キャプチャの状態を取得する
        /// </summary>
        /// <param name="param">転送情報</param>
        /// <returns>1:正常 0;失敗</returns>
        public static int CaptureTransferinfo(Guid deviceID, ref DCAMCAP_TRANSFERINFO param)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The SDK fills param by ref, but its result is discarded.
            DcamSdk.DcamCaptureTransferinfo(deviceObj.pHandle, ref param);

            return 1;
        }

        /// <summary>
        /// 露光時間を設定する
        /// </summary>
        /// <param name="exposure_s">1フレームの露光時間（秒）</param>
        public static int SetExposureTime(Guid deviceID, double exposure_s)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The exposure is in seconds, and it is applied to the device handle as a whole, not
            // to one channel.
            DcamSdk.DcamSetExposureTime(deviceObj.pHandle, exposure_s);

            return 1;
        }

        /// <summary>
        /// 露光時間を取得する
        /// </summary>
        /// <param name="exposure_s">1フレームの露光時間（秒）</param>
        public static int GetExposureTime(Guid deviceID, ref double exposure_s)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // exposure_s keeps the caller's value unless the SDK writes to it.
            DcamSdk.DcamGetExposureTime(deviceObj.pHandle, ref exposure_s);

            return 1;
        }

        /// <summary>
        /// Grab画像取得タイムアウト時間を設定する
        /// </summary>
        /// <param name="nChannelID">チャンネル</param>
        /// <param name="timeOut_ms">タイムアウト時間</param>
        public static int SetGrabTimeOut(Guid deviceID, int nChannelID, int timeOut_ms)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The timeout is held by the channel object, and no SDK call is made here.
            deviceObj.channel[nChannelID].SetGrabTimeOut(timeOut_ms);

            return 1;
        }

        /// <summary>
        /// トリガモードを設定する
        /// </summary>
        /// <param name="nChannelID">チャンネル</param>
        /// <param name="mode">トリガモード</param>
        public static int SetTriggerMode(Guid deviceID, int nChannelID, DCAM_TRIGMODE mode)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            DcamChannel channel = deviceObj.channel[nChannelID];

            // The trigger mode is set on the device handle, so it applies to every channel of that
            // device.
            if (DcamSdk.DcamSetTriggerMode(deviceObj.pHandle, mode) == false)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// 1フレームの読み出し時間を取得する
        /// </summary>
        /// <param name="readOutTime_s">読み出し時間（秒）</param>
        public static int GetFrameReadOutTime_s(Guid deviceID, ref double readOutTime_s)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The readout time is read through the generic property call with TIMING_READOUTTIME
            // and written into readOutTime_s.
            DcamSdk.DcamGetPropValue(deviceObj.pHandle, DCAMIDPROP.TIMING_READOUTTIME, ref readOutTime_s);

            return 1;
        }

        /// <summary>
        /// 最新のフレームを取得する
        /// </summary>
        /// <param name="channel">チャンネル</param>
        /// <param name="frame">フレーム情報</param>
        internal static int GetLatestFrame(Guid deviceID, int channel, out DCAMBUF_FRAME frame)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The frame comes from the channel's own record of its latest frame, through
            // DcamDevice.GetLatestFrame, and not from a direct SDK query.
            frame = deviceObj.GetLatestFrame(channel);

            return 1;
        }

        /// <summary>
        /// ゲインを設定する
        /// </summary>
        public static int SetGain(Guid deviceID, int nChannelID, float gain)
        {
            return 0;
        }

        /// <summary>
        /// ビニングを設定する
        /// </summary>
        public static int SetBinning(Guid deviceID, int binning)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The binning value is passed through to the SDK unchanged.
            DcamSdk.DcamSetBinning(deviceObj.pHandle, binning);

            return 1;
        }

        /// <summary>
        /// AOIを設定する
        /// </summary>
        public static int SetAOI(Guid deviceID, CameraAOI aoi)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The int AOI fields are cast to uint. In an unchecked context a negative value wraps,
            // for example -1 becomes 4294967295. UseAOI is passed so the SDK can enable or disable
            // the region.
            DcamSdk.DcamSetROI(deviceObj.pHandle, aoi.UseAOI, (uint)aoi.AoiLeft, (uint)aoi.AoiTop, (uint)aoi.AoiWidth, (uint)aoi.AoiHeight);

            return 1;
        }

        /// <summary>
        /// 読み出し速度を設定する
        /// </summary>
        public static int SetReadOutSpeed(Guid deviceID, int speed)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            DcamSdk.DcamSetReadOutSpeed(deviceObj.pHandle, speed);

            return 1;
        }

        /// <summary>
        /// 取得モードに応じてトリガモードを設定する
        /// </summary>
        public static int SetAcquireMode(Guid deviceID, ECameraAcquireMode acqMode)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The initial value is overwritten by every case that does not throw.
            DCAM_TRIGMODE mode = DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE;
            switch (acqMode)
            {
                // PcTrigger maps to software trigger and FreeRunning maps to internal trigger.
                case ECameraAcquireMode.PcTrigger:
                    mode = DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE;
                    break;
                case ECameraAcquireMode.FreeRunning:
                    mode = DCAM_TRIGMODE.DCAM_TRIGMODE_INTERNAL;
                    break;
                default:
                    // Any other enum value throws before the SDK is called, so the trigger mode
                    // stays as it was.
                    throw new ArgumentOutOfRangeException(nameof(acqMode));
            }

            if (DcamSdk.DcamSetTriggerMode(deviceObj.pHandle, mode) == false)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// 画像取得中の場合に中断する
        /// </summary>
        /// <param name="nChannelID">チャンネル</param>
        public static int SuspendCapturing(Guid deviceID, int nChannelID)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // Only a channel result of exactly 1 counts as success; any other value is reported as
            // 0.
            if (deviceObj.channel[nChannelID].SuspendCapturing() == 1)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 画像取得中の場合に中断後に再開する
        /// </summary>
        /// <param name="nChannelID">チャンネル</param>
        public static int ResumeCapturing(Guid deviceID, int nChannelID)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            // The same 1-only rule applies when capture is resumed on the channel.
            if (deviceObj.channel[nChannelID].ResumeCapturing() == 1)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// エラーログ処理
        /// </summary>
        /// <param name="errID"></param>
        /// <param name="apiname"></param>
        /// <param name="message"></param>
        private static void WriteErrToTraceLog(int errID, string apiname, string message)
        {
            // For errID 5, apiname "X" and message " m", the text is "ERROR: X returns 5 m".
            string text = "ERROR: " + apiname + " returns " + errID.ToString() + message;
            ProviderBase<DCAMERR>.WriteTraceLog(text);
        }

        /// <summary>
        /// 連続キャプチャスタートを行う
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <param name="nInputNum"></param>
        /// <returns></returns>
        public static int GrabStart(Guid deviceID, int nChannelID, int nInputNum)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            DcamChannel channel = deviceObj.channel[nChannelID];
            // The call goes through DcamDevice, which picks the channel by nChannelID and passes
            // nInputNum to it.
            if (deviceObj.GrabStart(nChannelID, nInputNum) == 1)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 連続キャプチャスタートを行う
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="nChannelID"></param>
        /// <returns></returns>
        public static int GrabStart(Guid deviceID, int nChannelID)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            DcamChannel channel = deviceObj.channel[nChannelID];
            if (deviceObj.GrabStart(nChannelID) == 1)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 連続キャプチャストップを行う
        /// </summary>
        /// <returns></returns>
        public static int GrabStop(Guid deviceID, int nChannelID)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);
            DcamChannel channel = deviceObj.channel[nChannelID];

            // As with the start methods, only a result of exactly 1 is reported as success.
            if (deviceObj.GrabStop(nChannelID) == 1)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 失敗ログ処理
        /// </summary>
        /// <param name="pHandle"></param>
        /// <param name="apiname"></param>
        /// <param name="message"></param>
        public static void WriteDcamErrToTraceLog(IntPtr pHandle, string apiname, string message)
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            // The last error is read for the given handle; IntPtr.Zero is passed when no device is
            // open.
            DCAMERR errID = DcamSdk.DcamGetLastError(pHandle, stringBuilder);

            // The log goes through the FrameWorkService provider, not the ProviderBase trace log
            // used by WriteErrToTraceLog.
            Welbetor.LS.ICM.FrameWorkService.Provider provider = Welbetor.LS.ICM.FrameWorkService.Provider.Current;
            Welbetor.LS.ICM.FrameWorkService.TraceLog tLog = new Welbetor.LS.ICM.FrameWorkService.TraceLog();
            // "{0, 8:X8}" prints the code as eight upper-case hex digits, so the value 255 appears
            // as "0x000000FF". The message follows with no separator, and a null message adds
            // nothing.
            tLog.Information = "failure: " + apiname + " returns 0x" + string.Format("{0, 8:X8}", (int)errID) + message;
            provider.WriteLog(tLog);
        }

        /// <summary>
        /// カメラのデータサイズを取得する
        /// </summary>
        /// <param name="deviceID">対象のデバイスあたり</param>
        /// <param name="size">取得するカメラのデータサイズ情報</param>
        public static void GetDataSize(Guid deviceID, ref DCAM_SIZE size)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // The size structure is filled by ref and no status is returned, so the caller cannot
            // tell whether it was updated.
            DcamSdk.DcamGetDataSize(deviceObj.pHandle, ref size);
        }

        /// <summary>
        /// カメラのデータタイプを取得する
        /// </summary>
        /// <param name="deviceID">対象のデバイスあたり</param>
        /// <param name="type">取得するカメラのデータハタイプ</param>
        public static void GetDataType(Guid deviceID, ref DCAM_DATATYPE type)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // type is filled by ref and no status is returned.
            DcamSdk.DcamGetDataType(deviceObj.pHandle, ref type);
        }

        /// <summary>
        /// プロパティの値を取得する
        /// </summary>
        /// <param name="property">プロパティID</param>
        /// <param name="pValue">プロパティの値</param>
        public static void GetPropertyValue(Guid deviceID, DCAMIDPROP property, ref double pValue)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // The property is read for the whole device handle, and pValue keeps its prior value
            // unless the SDK writes to it.
            DcamSdk.DcamGetPropValue(deviceObj.pHandle, property, ref pValue);
        }

        /// <summary>
        /// プロパティの値を設定する
        /// </summary>
        /// <param name="property">プロパティID</param>
        /// <param name="fValue">プロパティの値</param>
        public static void SetPropertyValue(Guid deviceID, DCAMIDPROP property, double fValue)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // The SDK result is not returned, so a rejected value goes unnoticed by the caller.
            DcamSdk.DcamSetPropValue(deviceObj.pHandle, property, fValue);
        }

        /// <summary>
        /// プロパティの属性を取得する
        /// </summary>
        /// <param name="attr">プロパティ属性</param>
        public static void GetAttributeValue(Guid deviceID, ref DCAMPROP_ATTR attr)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // attr is passed both in and out, so the caller chooses the property through the
            // fields it sets before the call.
            DcamSdk.DcamGetAttributeValue(deviceObj.pHandle, ref attr);
        }

        public static void ResetBufferQueue(Guid deviceID)
        {
            GetDcamDevice(deviceID, out DcamDevice deviceObj);

            // Every channel of the device is reset, not just one selected channel.
            foreach (var channelObj in deviceObj.channel)
            {
                channelObj.ResetBufferQueue();
            }
        }

        /// <summary>
        /// Frame number of buffer 
        /// </summary>
        public static int FrameCount { get; set; } = 10;

        ///<summary>
        ///デバイスIdから　デバイス番号　を返す辞書
        ///</summary>
        private static Dictionary<Guid, int> cameraNumberDic = new Dictionary<Guid, int>();
    }
}
