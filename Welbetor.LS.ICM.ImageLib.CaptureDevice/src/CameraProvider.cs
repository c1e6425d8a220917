/*
 * Keeps one process-wide registry of cameras keyed by CameraParameter and hands out a
 * CameraAccessor for each key. A new entry is built by CameraFactory, opened, and run through its
 * sequences timed for RequestTiming.Opened before it is stored. GetCamera reuses an existing entry
 * and resets it when its status is not OK. The registry is reached through the lazily created
 * singleton Instace, and shutdown aborts the frame-grabber device interfaces and disposes the DCAM
 * provider.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    public class CameraProvider : IDisposable
    {
        static object syncRoot = new Object();
        /// <summary>
        /// The field is volatile so the double-checked lock in Instace reads a fully published
        /// instance.
        /// </summary>
        static volatile CameraProvider instance;
        /// <summary>
        /// Key equality comes from CameraParameterComparer rather than from CameraParameter itself.
        /// </summary>
        Dictionary<CameraParameter, CameraAccessor> cameras;

        CameraProvider()
        {
            var comparer = new CameraParameterComparer();
            cameras = new Dictionary<CameraParameter, CameraAccessor>(comparer);
        }

        /// <summary>
        /// Throws for a null param and for a param already registered. The entry is added only
        /// after Open and the Opened sequences finish, so if either throws nothing is registered.
        /// </summary>
        public CameraAccessor CreateCamera(CameraParameter param, Func<bool> function)
        {
            CameraAccessor camera = null;

            if (param == null)
            {
                throw new ArgumentNullException("param", Resources.EXEC_CameraProvider_null);
            }

            if (!cameras.ContainsKey(param))
            {
                camera = CameraFactory.CreateInstance(param, function);
                camera.IFunction.Open();

                // 定期シーケンスを実行する。
                camera.ISequenceProvider.ExecAll(camera, rt => rt == RequestTiming.Opened);

                cameras.Add(param, camera);

                return camera;
            }
            else
            {
                throw new ArgumentException(Resources.EXEC_CameraProvider_CemeraAlreadyExists, "param");
            }
        }

        /// <summary>
        /// 全カメラをクローズする.
        /// </summary>
        public void CloseAllCamera()
        {
            foreach (CameraAccessor camera in this.cameras.Values)
            {
                camera.IFunction.Close();
            }
        }

        /// <summary>
        /// カメラをリセットする。
        /// </summary>
        public CameraAccessor ResetCamera(CameraParameter param, Func<bool> function)
        {
            // Removing a key that is absent does nothing, so GetCamera always misses here and
            // builds, opens and registers a fresh accessor.
            this.cameras.Remove(param);
            return this.GetCamera(param, function);
        }

        public void CleanupAllCamera()
        {
            // The entries are cleared before disposal, so any later GetCamera call builds new
            // cameras.
            cameras.Clear();
            this.Dispose();
        }

        /// <summary>
        /// カメラインスタンスを取得する。
        /// </summary>
        /// <param name="param">カメラを指定するパラメータ。</param>
        /// <param name="function">ToastEventに登録するFunc</param>
        /// <returns></returns>
        public CameraAccessor GetCamera(CameraParameter param, Func<bool> function)
        {
            CameraAccessor accessor = null;

            // On a miss, the camera is created through the singleton's CreateCamera. On a hit
            // whose status is anything other than OK, the caller gets the accessor returned by
            // Reset.
            if (!cameras.TryGetValue(param, out accessor))
            {
                // カメラのインスタンスが存在しない場合は、コンストラクトを実行する。
                accessor = CameraProvider.Instace.CreateCamera(param, function);
            }
            else
            {
                //カメラの状態がOpenになっていない場合はリセットを実行する。
                if (accessor.IFunction.GetStatus() != ECameraStatus.OK)
                {
                    accessor = accessor.IFunction.Reset(function);
                }
            }

            return accessor;
        }

        /// <summary>
        /// 登録したデバイス インターフェースDLLの関数を呼び出します。
        /// </summary>
        public void AbortDeviceInterface()
        {
            // Dcam
            FrameGrabber.Dcam.Provider.Abort();

            // AndorSDK3
            FrameGrabber.AndorSDK3.GrabberDevice.Provider.Abort();
        }

        public static CameraProvider Instace
        {
            get
            {
                if (instance == null)
                {
                    // Re-checking inside the lock stops two threads that both saw null from each
                    // constructing a provider.
                    lock (syncRoot)
                    {   
                        if (instance == null)
                        {
                            instance = new CameraProvider();   
                        }
                        
                    }
                }

                return instance;
            }
        }

        public Dictionary<CameraParameter, CameraAccessor> Cameras
        {
            get { return cameras; }
        }

        public void Dispose()
        {
            // Both device interfaces are aborted before the DCAM provider is disposed.
            this.AbortDeviceInterface();

            // DCAMは最後の終了処理をしないとアクセス違反が発生する可能性がある
            FrameGrabber.Dcam.Provider.Instance.Dispose();
        }
    }
}
