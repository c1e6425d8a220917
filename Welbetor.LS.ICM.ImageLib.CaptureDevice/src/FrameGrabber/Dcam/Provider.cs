using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// The DCAM grabber driver: initialises the SDK once (in process or through the grabber host,
    /// as the camera file says), runs every SDK call on one executor thread and makes the grabber
    /// of a configured camera when that camera is connected.
    /// </summary>
    class Provider : ProviderBase<DCAMERR>
    {
        private static object syncRoot = new object();
        private static volatile Provider instance;

        public enum DcamStatus
        {
            Idle,
            Init
        }

        public DcamStatus Status { get; private set; }

        /// <summary>
        /// The log provider, which the files of this namespace reach as Provider.Current.
        /// </summary>
        public static FrameWorkService.Provider Current => FrameWorkService.Provider.Current;

        public Dictionary<Guid, DcamDevice> DeviceDic;

        public static Provider Instance
        {
            get
            {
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

        Provider() : base()
        {
            name = "Dcam";
            DeviceDic = new Dictionary<Guid, DcamDevice>();
            Status = DcamStatus.Init;

            // Same executor as the Andor driver: func runs only when canExecute allows it, a
            // failed DCAM result is logged, and areOut is always set to release the caller.
            FunctionExecutor = new FunctionExecutor<DCAMERR>(name)
            {
                DoWork = (canExecute, func, areOut) =>
                {
                    try
                    {
                        if (canExecute())
                        {
                            var res = func();
                            if (res.Failed())
                            {
                                WriteTraceLog("Exception: Method 'DoWork()' in Dcam-function executor returns error. #Method: " + func.Method.ToString() + ", #Error Code: " + res.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FrameWorkService.Provider.Current.WriteLog(new HandledException() { Information = "Dcam-function executor", InnerException = ex });
                    }
                    finally
                    {
                        areOut.Set();
                    }
                },
                DefaultCanExecute = () => Status == DcamStatus.Idle
            };

            FunctionExecutor.Start();
        }

        public static void Abort()
        {
            if (instance != null)
            {
                // As in the Andor driver, the SDK is released before the executor stops, because
                // the release still runs on the executor.
                if (instance.Status == DcamStatus.Idle)
                {
                    DcamSdk.DcamUninit();
                }
                instance.FunctionExecutor.Abort();
                instance = null;
            }
        }

        public void Dispose()
        {
            foreach (var api in DcamSdk.dcamAPIDic.Values.Distinct().ToList())
            {
                api.Dispose();
            }
            DcamSdk.dcamAPIDic.Clear();
        }

        private bool Init(bool isIPC, int maxImageByte)
        {
            if (Status == DcamStatus.Init)
            {
                if (!DcamWrapper.Init(ref deviceCount, isIPC, maxImageByte))
                {
                    return false;
                }
                Status = DcamStatus.Idle;
            }
            return true;
        }

        public IFrameGrabber CreateGrabberDevice(CameraParameter param)
        {
            var setting = new ParameterParser<OrcaFlash4Parameter>().Initialize(param).OrcaFeatureSettings;
            int maxImageByte = param.Camera.Spec.SensorHorizontalPixels * param.Camera.Spec.SensorVerticalPixels * sizeof(ushort);
            if (!Init(setting.InterprocessCommunication ?? false, maxImageByte))
            {
                Abort();
                return null;
            }

            for (int i = 0; i < deviceCount; i++)
            {
                if (param.Grabber.Dcam.information == DcamWrapper.GetModelInfo(i, ","))
                {
                    return Common.DeviceFactory.CreateGrabberDevice(param);
                }
            }

            throw new ArgumentOutOfRangeException(string.Format(LocalizeResource.Properties.Resources.COMMON_ERR_cantfind2, param.Grabber.Name, param.Grabber.Dcam.information));
        }

        /// <summary>
        /// Model information ("vendor,model,camera id,bus,") of every connected camera.
        /// </summary>
        public List<string> GetDcamModelInfomation(bool isIPC)
        {
            var info = new List<string>();
            if (Init(isIPC, 0))
            {
                for (int i = 0; i < deviceCount; i++)
                {
                    info.Add(DcamWrapper.GetModelInfo(i, ","));
                }
            }
            return info;
        }
    }
}
