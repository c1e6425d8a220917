/*
 * Keeps one process-wide provider whose FunctionExecutor is the queue that every AtCoreWrapper
 * call runs on. Status gates that queue. By default a queued call runs only while Status is Idle,
 * so the SDK is initialised while Status is Init and Status is then switched to Idle. Only after
 * that are devices counted, opened and matched. CreateGrabberDevice and GetModelInfomation each
 * perform this first-time setup. Abort finalises the SDK, stops the executor and clears the
 * singleton, so the next Instance access builds a fresh provider that starts again in Init.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice
{
    /// <summary>
    /// Andor device を管理するClass
    /// Fetch関数の排他を行う(Fetch → CompleteAcquisitionは1セット)
    /// 1つDLLに対し、複数の呼び出しを行わない
    /// </summary>
    class Provider : ProviderBase<int>
    {
        /// <summary>
        /// Lock object used only to guard creation of the singleton in Instance.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Volatile so the unlocked first check in Instance reads the latest reference; Abort sets
        /// it back to null.
        /// </summary>
        private static volatile Provider instance;

        /// <summary>
        /// Device state
        /// </summary>
        public enum AndorStatus
        {
            /// <summary>
            /// The executor's default check lets queued calls run only in this state.
            /// </summary>
            Idle,   //0
            /// <summary>
            /// State set by the constructor; while it holds, only calls given their own check
            /// (InitialiseLibrary) are run.
            /// </summary>
            Init    //1
        }

        /// <summary>
        /// Andor Status management property
        /// </summary>
        public AndorStatus Status { get; private set; }

        /// <summary>
        /// Andor の Device情報  Guidを Keyにしたもの
        /// </summary>
        public Dictionary<Guid, Device> DeviceDic;

        /// <summary>
        /// Andor Error code 表示活用用の Dictionary
        /// </summary>
        public Dictionary<int, string> ErrorCodeDic;

        /// <summary>
        /// 開放処理
        /// </summary>
        public static void Abort()
        {
            // FinaliseLibrary goes through this instance's executor with the default Idle check.
            // If Status is still Init, for example after a failed first initialisation, the
            // finalise call is skipped and only disposal and executor shutdown happen.
            if (instance != null)
            {
                AtCoreWrapper.FinaliseLibrary();

                Exception ex = null;
                // Dispose is called directly, not through the executor. Its exception is returned
                // rather than thrown, so the executor is still aborted and the singleton cleared
                // below.
                AtCoreWrapper.TryDispose(out ex);

                if (ex != null)
                {
                    FrameWorkService.Provider.Current.WriteLog(new TraceLog() { Information = ex.Message });
                }

                instance.FunctionExecutor.Abort();
                // Cleared after the executor is aborted, so the next Instance access constructs a
                // new provider in the Init state with a new executor.
                instance = null;
            }
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static Provider Instance
        {
            get
            {
                // Double-checked: the unlocked test skips the lock once the provider exists, and
                // the second test under the lock stops two threads that both saw null from each
                // building a provider.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new Provider();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        Provider() : base()
        {
            name = "Andor";
            DeviceDic = new Dictionary<Guid, Device>();
            ErrorCodeDic = AtErrorCodes.CreateErrorCodeDic();

            // Statusを Init に変更しておく
            Status = AndorStatus.Init;

            // Each queued call runs through DoWork. canExecute decides whether func runs at all,
            // and a return other than CONNECTED is logged with the method, code and looked-up
            // text. Exceptions are logged instead of propagated, and areOut is set in finally, so
            // the waiter is released even for a skipped or throwing call.
            FunctionExecutor = new FunctionExecutor<int>(name)
            {
                DoWork = (canExecute, func, areOut) =>
                {
                    try
                    {
                        if (canExecute())
                        {
                            var res = func();

                            if (res != AtErrorCodes.CONNECTED)
                            {
                                // Stays empty when the code is not in ErrorCodeDic; the
                                // ContainsKey guard keeps TryGetValue from replacing it with null.
                                string errorinfo = string.Empty;

                                if (ErrorCodeDic.ContainsKey(res))
                                {
                                    ErrorCodeDic.TryGetValue(res, out errorinfo);
                                }
                                WriteTraceLog("Exception: Method 'DoWork()' in Andor-function executor returns error. " +
                                    "#Method: " + func.Method.ToString() +
                                    ", #Error Code: " + res.ToString() +
                                    ", #Error Infomation: " + errorinfo);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FrameWorkService.Provider.Current.WriteLog(new HandledException() { Information = "Andor-function executor", InnerException = ex });
                    }
                    finally
                    {
                        areOut.Set();
                    }
                },
                DefaultCanExecute = () =>
                {
                    // Idle状態なら可能とする
                    return Status == AndorStatus.Idle;
                }
            };

            FunctionExecutor.Start();
        }

        /// <summary>
        /// パラメータのモデル情報に一致するデバイスが接続されていないか確認する
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool IsEmpty(CameraParameter param)
        {
            // Returns true unless some device's model info equals the configured information
            // string. A match does not stop the loop, so every opened handle is still closed.
            // Devices that fail to open are skipped, and with deviceCount 0 the result is true.
            bool re = true;

            for (int i = 0; i < deviceCount; i++)
            {
                int handle = 0;

                if(AtCoreWrapper.Open(ref handle, i) == AtErrorCodes.CONNECTED)
                {
                    if (param.Grabber.AndorSDK3.information == DeviceFunction.GetModelInfo(handle, ","))
                    {
                        re = false;
                    }

                    AtCoreWrapper.Close(handle);
                }
            }
            return re;
        }

        /// <summary>
        /// Interface Method ファイバーカメラのデバイスを作成する
        /// </summary>
        /// <param name="param">デバイスに設定するパラメータ</param>
        /// <returns></returns>
        public IFrameGrabber CreateGrabberDevice(CameraParameter param)
        {
            // 初めての時のみ初期化処理を実行する
            if (Status == AndorStatus.Init)
            {
                // The interprocess-communication flag from Parameter.Initialize(param) is passed
                // to Init; on failure the whole provider is torn down and null returned.
                if (DeviceFunction.Init(Parameter.Initialize(param).FeatureSettings.InterprocessCommunication) != AtErrorCodes.CONNECTED)
                {
                    Abort();
                    return null;
                }
                // ドライバーの初期化終了後、Statusを Idle に変更する。
                // こうしておかないと、初期化直後のFactory実行でエラーになる
                Status = AndorStatus.Idle;

                // 接続カメラ数を更新
                if (DeviceFunction.GetDeviceCount(out deviceCount) != AtErrorCodes.CONNECTED)
                {
                    // Counting happens only after Status is Idle, because wrapper calls using the
                    // default check are skipped while it is Init. The count is refreshed here only
                    // on the first call; later calls reuse the stored deviceCount.
                    Abort();
                    return null;
                }
            }

            // A matching device yields a grabber from DeviceFactory. Otherwise the provider is
            // aborted before the exception is thrown, so the next call starts again from Init.
            if (!IsEmpty(param))
            {
                return DeviceFactory.CreateGrabberDevice(param);
            }
            else
            {
                Abort();
                throw new ArgumentOutOfRangeException(string.Format(LocalizeResource.Properties.Resources.COMMON_ERR_cantfind2, param.Grabber.Name, param.Grabber.AndorSDK3.information));
            }
        }

        /// <summary>
        /// モデル名の取得
        /// </summary>
        /// <returns></returns>
        public List<string> GetModelInfomation()
        {
            var info = new List<string>();

            // 初めての時のみ初期化処理を実行する
            if (Status == AndorStatus.Init)
            {
                // On Init(false) failure the empty list is returned without Abort, leaving Status
                // at Init so the next call retries initialisation.
                if (DeviceFunction.Init(false) != AtErrorCodes.CONNECTED)
                {
                    return info;
                }
                // ドライバーの初期化終了後、Statusを Idle に変更する。
                Status = AndorStatus.Idle;
            }

            // Unlike CreateGrabberDevice, the count is refreshed on every call. Devices that fail
            // to open are skipped, so the list can be shorter than deviceCount, and it stays empty
            // when counting fails.
            if (DeviceFunction.GetDeviceCount(out deviceCount) == AtErrorCodes.CONNECTED)
            {
                for (int i = 0; i < deviceCount; i++)
                {
                    int handle = 0;

                    if (AtCoreWrapper.Open(ref handle, i) == AtErrorCodes.CONNECTED)
                    {
                        info.Add(DeviceFunction.GetModelInfo(handle, ","));

                        AtCoreWrapper.Close(handle);
                    }
                }
            }

            return info;
        }
    }
}
