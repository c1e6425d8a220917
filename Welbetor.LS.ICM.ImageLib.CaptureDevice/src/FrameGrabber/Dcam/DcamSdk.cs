using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam.Properties;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Static facade over one or more IDcamAPI instances. dcamAPIDic is keyed both by camera index
    /// (0, 1, ...) before open and by device handle after open, so an index and a handle must never
    /// collide as keys.
    /// </summary>
    internal static class DcamSdk
    {       
        /// <summary>
        /// Returns the Executor to perform functions on dcam
        /// </summary>
        private static FunctionExecutor<DCAMERR> Executor => Provider.Instance.FunctionExecutor;

        /// <summary>
        /// Last error per device handle, read by DcamGetLastError and by the getters that check it
        /// after DcamGetPropValue; a handle missing here makes those lookups throw.
        /// </summary>
        private static Dictionary<IntPtr, DCAMERR> Results { get; set; } = new Dictionary<IntPtr, DCAMERR>();

        /// <summary>
        /// One wait handler per open handle, created in DcamOpen and disposed in DcamClose;
        /// DcamWait throws for a handle that was never opened.
        /// </summary>
        private static Dictionary<IntPtr, DcamWaitHandler> WaitHandels { get; set; } = new Dictionary<IntPtr, DcamWaitHandler>();

        /// <summary>
        /// Set by DcamInit to the larger of the SDK count and the configured count, and used by
        /// DcamRestart to walk the per-camera instances.
        /// </summary>
        private static int CameraDeviceCount { get; set; } = 0;

        internal static int GetCameraDeviceCount()
        {
            return CameraDeviceCount;
        }

        /// <summary>
        /// Initialize Dcam
        /// </summary>
        public static Boolean DcamInit(ref Int32 iDeviceCount, bool isIPC, int maxImageByte)
        {
            // NONE is the starting value, so if the executor never runs the delegate the result
            // reports failure rather than success.
            DCAMERR result = DCAMERR.NONE;
            DCAMAPI_INIT param = new DCAMAPI_INIT(0);

            // Must run before the SDK init call, since it creates or restarts the entry instance
            // at key 0 that the next line dereferences.
            bool isCreatedEntryApi = InitDcamAPI(isIPC, maxImageByte);
            Executor.Invoke(() => Provider.Instance.Status == Provider.DcamStatus.Init, () => result = dcamAPIDic[(IntPtr)0].DcamAPI_Init(ref param));

            // The configured count is a floor: with 1 detected camera and 2 configured, 2 is
            // reported so the configured devices still get slots.
            iDeviceCount = param.iDeviceCount < CameraUtility.equipmentConfigCameraCount ? CameraUtility.equipmentConfigCameraCount : param.iDeviceCount;
            CameraDeviceCount = iDeviceCount;
            //create entry preocess when multi camera
            if (iDeviceCount > 1)
            {
                // Extra instances are only added on the first init; on a restart the keys 1..n-1
                // already exist and adding them again would throw.
                if (isCreatedEntryApi)
                {
                    dcamAPIDic.TryGetValue((IntPtr)0, out var api);
                    CreateMultiDcamAPI(isIPC, maxImageByte, iDeviceCount, api);
                }
            }

            return result.Success();
        }
        /// <summary>
        /// Generates the Dcam API Instance
        /// </summary>
        /// <param name="isIPC"></param>
        /// <param name="maxImageByte"></param>
        private static bool InitDcamAPI(bool isIPC, int maxImageByte)
        {
            bool createdEntry = false;

            // An empty dictionary means first use; otherwise the existing instances are reused and
            // only reconnected.
            if (dcamAPIDic.Count == 0)
            {
                // Probes the real camera count with a temporary in-process SDK session that is
                // closed again before the chosen instance is built.
                int deviceCount = GetDcamCameraRealCount();

                //Write log when mismatch between actual device information and Equipment configuration file.
                if (deviceCount != CameraUtility.equipmentConfigCameraCount)
                {
                    FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.TraceLog
                    {
                        Information = "Recognized cameras is different from the EquipmentConfiguration file. DCAM: " + deviceCount + " EquipmentConfiguration: " + CameraUtility.equipmentConfigCameraCount
                    });

                    //If the actual device count is smaller than the Equipment configuration, use the Equipment configuration count.
                    if (deviceCount < CameraUtility.equipmentConfigCameraCount)
                    {
                        // The configured count wins when fewer cameras are found, so the helper
                        // process is sized for every configured camera.
                        deviceCount = CameraUtility.equipmentConfigCameraCount;
                    }
                }

                IDcamAPI api = isIPC
                        ? (IDcamAPI)new DcamAPIIPC(maxImageByte, deviceCount)
                        : new DcamAPILib();

                // Key 0 is the entry instance; every other per-camera instance is built from it.
                dcamAPIDic.Add((IntPtr)0, api);
                createdEntry = true;
            }
            else
            {
                DcamRestart();
            }

            return createdEntry;
        }

        /// <summary>
        /// Returns 0 when the SDK init fails, which makes the configured count win in InitDcamAPI.
        /// </summary>
        private static int GetDcamCameraRealCount()
        {
            DCAMAPI_INIT param = new DCAMAPI_INIT(0);
            DcamAPILib dcamAPILib = new DcamAPILib();
            int deviceCount = 0;

            DCAMERR result = dcamAPILib.DcamAPI_Init(ref param);
            if (DCAMERR.SUCCESS == result)
            {
                deviceCount = param.iDeviceCount;
                // Uninit only after a successful init; the probe session must be closed before the
                // real instance initializes the SDK again.
                dcamAPILib.DcamAPI_Uninit();
            }
            return deviceCount;
        }

        private static void CreateMultiDcamAPI(bool isIPC, int maxImageByte, int cameraCount, IDcamAPI dcamAPI)
        {
            // Starts at 1 because index 0 is the entry instance. In-process mode shares one
            // instance for all cameras; IPC mode creates one helper client per camera bound to the
            // entry.
            for (int i = 1; i < cameraCount; i++)
            {
                IDcamAPI api = isIPC
                    ? new DcamAPIIPC(maxImageByte, (DcamAPIIPC)dcamAPI, i)
                    : dcamAPI;

                dcamAPIDic.Add((IntPtr)i, api);
            }
        }

        private static void DcamRestart()
        {
            // Nothing to restart before the first init.
            if (!dcamAPIDic.TryGetValue((IntPtr)0, out var entryApi))
            {
                return;
            }

            // Restart only when the entry lost its connection; the per-camera instances are
            // restarted after the entry because they attach to it.
            if (!entryApi.IsConnect())
            {
                //RestartEntryApi
                entryApi.Restart(null);

                //RestartMultiApi
                for (int i = 1; i < CameraDeviceCount; i++)
                {
                    // Stops at the first missing index, leaving any later instances unrestarted.
                    if (!dcamAPIDic.TryGetValue((IntPtr)i, out var multiApi))
                    {
                        return;
                    }

                    multiApi.Restart(entryApi);
                }
            }
        }

        /// <summary>
        /// Uninitialize Dcam and release all allocated resources.
        /// </summary>
        public static Boolean DcamUninit()
        {
            DCAMERR result = DCAMERR.NONE;
            Executor.Invoke(() => result = dcamAPIDic[(IntPtr)0].DcamAPI_Uninit());
            return result.Success();
        }

        public static Boolean DcamUninit2()
        {
            // Calls the entry instance directly, bypassing the executor; throws a
            // NullReferenceException if init never ran.
            dcamAPIDic.TryGetValue((IntPtr)0, out var api);
            return api.DcamAPI_Uninit().Success();
        }

        /// <summary>
        /// The API instances, keyed by camera index and by opened device handle.
        /// </summary>
        internal static Dictionary<IntPtr, IDcamAPI> dcamAPIDic { get; private set; } = new Dictionary<IntPtr, IDcamAPI>();

        /// <summary>
        /// Opens a device with the specified index, and returns the handle of the device.<br/>
        /// Lengthy processes related to initialization of device may be performed during this function transaction.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="iCamera">Sets the index of the device to be opened.</param>
        /// <returns></returns>
        public static bool DcamOpen(ref IntPtr handle, int iCamera)
        {
            DCAMERR result = DCAMERR.NONE;
            DCAMDEV_OPEN param = new DCAMDEV_OPEN(iCamera);
            // The handle is added as a second key for the same instance, so later calls can find
            // the instance by handle; a failed open adds nothing.
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue((IntPtr)iCamera, out var api);
                result = api.DcamDev_Open(ref param);
                if (result.Success())
                {
                    dcamAPIDic.Add(param.hdcam, api);
                }

                return result;
            });
            // On failure the caller's handle is left unchanged and no Results entry is created.
            if (result.Failed()) return false;

            handle = param.hdcam;

            Executor.Invoke(() =>
            {
                // The wait handler is created for the new handle; its construction error becomes
                // the first recorded result for this handle.
                WaitHandels[param.hdcam] = new DcamWaitHandler(param.hdcam);
                return result = WaitHandels[param.hdcam].LastError;
            });
            Results[handle] = result;

            return result.Success();
        }

        /// <summary>
        /// Closes a device.<br/>
        /// When this function returns with succeeded, the handle is discarded. 
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        public static bool DcamClose(IntPtr handle)
        {
            DCAMERR result = DCAMERR.NONE;
            Executor.Invoke(() =>
            {
                // Indexing throws KeyNotFoundException for a handle that was never opened, so
                // closing twice fails before reaching the SDK.
                WaitHandels[handle]?.Dispose();
                dcamAPIDic.TryGetValue(handle, out var api);

                result = api.DcamDev_Close(handle);

                return result;
            });

            // Bookkeeping is removed even when the SDK close fails, so the handle cannot be used
            // afterwards.
            WaitHandels.Remove(handle);

            // Don't overwrite the results of other methods.
            Results.Remove(handle);

            dcamAPIDic.Remove(handle);

            return result.Success();
        }

        /// <summary>
        /// Allocates memory but insufficient allocation or allocation failure may occur.
        /// </summary>
        /// <remark>
        /// In connection with DCAMCAP_STARTOPTION_FORCE_FREERUN,
        /// Even if you do not support Global Reset shutter,
        /// However, if there is an insufficient memory, you can capture
        /// if you call DcamAllocFrame() by specifying the value of 1 in the 2nd parameter.
        /// </remark>
        /// <param name="handle">The handle of the device</param>
        /// <param name="framecount">Allocates the specified number of buffers.</param>
        public static bool DcamAllocFrame(IntPtr handle, int framecount)
        {
            DCAMERR result = DCAMERR.NONE;
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamBuf_Alloc(handle, framecount);
            });
            // The assignment records this call's result as the device's last error before the
            // success check.
            return (Results[handle] = result).Success();
        }

        /// <summary>
        /// Frees all allocated buffers.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        public static bool DcamFreeFrame(IntPtr handle)
        {
            DCAMERR result = DCAMERR.NONE;
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamBuf_Release(handle, (int)DCAMBUF_ATTACHKIND.FRAME);
            });
            return (Results[handle] = result).Success();
        }

        /// <summary>
        /// Obtains the latest image data buffer, and then locks it so that it is not overwritten by the newly captured data.
        /// Remark: Typically, first of all, obtain the image buffer by using DcamDev_Wait (via DCAMERR) with the event DCAMWAIT_CAPEVENT_FRAMEREADY specified.<br/>
        /// If DCAMERR returns successfully, the image buffer is successfully obtained here. When all data has been obtained, unlock the buffer using DcamBuf_UnlockFrame.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="frame">A pointer to the locked DCAMBUF_FRAME structure</param>
        /// <returns></returns>
        public static bool DcamLockFrame(IntPtr handle, ref DCAMBUF_FRAME frame)
        {
            // Lock, copy, transfer info and fire trigger run outside the executor.
            dcamAPIDic.TryGetValue(handle, out var api);
            return (Results[handle] = api.DcamBuf_LockFrame(handle, ref frame)).Success();
        }

        /// <summary>
        /// Copies frame
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="frame">A pointer to the copied DCAMBUF_FRAME structure</param>
        public static bool DcamCopyFrame(IntPtr handle, ref DCAMBUF_FRAME frame)
        {
            dcamAPIDic.TryGetValue(handle, out var api);
            return (Results[handle] = api.DcamBuf_CopyFrame(handle, ref frame)).Success();
        }

        /// <summary>
        /// Obtaines the transfer count and the frame count in progress in hardware.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="param">Pointer to DCAMCAP_TRANSFERINFO structure</param>
        public static bool DcamCaptureTransferinfo(IntPtr handle, ref DCAMCAP_TRANSFERINFO param)
        {
            dcamAPIDic.TryGetValue(handle, out var api);
            return (Results[handle] = api.DcamCap_TransferInfo(handle, ref param)).Success();
        }

        /// <summary>
        /// Sets exposure time
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="value">Exposure time</param>
        public static bool DcamSetExposureTime(IntPtr handle, double value)
        {
            return DcamSetPropValue(handle, DCAMIDPROP.EXPOSURETIME, value).Success();
        }

        /// <summary>
        /// Getsexposure time
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="value">Exposure time</param>
        public static bool DcamGetExposureTime(IntPtr handle, ref double value)
        {
            return DcamGetPropValue(handle, DCAMIDPROP.EXPOSURETIME, ref value).Success();
        }

        /// <summary>
        /// Sets trigger mode
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="mode">Trigger mode value</param>
        public static bool DcamSetTriggerMode(IntPtr handle, DCAM_TRIGMODE mode)
        {
            // Maps the legacy mode to a TRIGGERSOURCE value, then passes it as a double because
            // every property value is a double.
            double val = (int)(DcamApi4Extentions.Convert(mode));
            return DcamSetPropValue(handle, DCAMIDPROP.TRIGGERSOURCE, val).Success();
        }

        /// <summary>
        /// Getsetrigger mode
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="mode">Trigger mode value</param>
        public static bool DcamGetTriggerMode(IntPtr handle, ref DCAM_TRIGMODE mode)
        {
            double value = 0.0;
            DcamGetPropValue(handle, DCAMIDPROP.TRIGGERSOURCE, ref value);
            // DcamGetPropValue records its result in Results, which is why the check reads it from
            // there.
            if (Results[handle].Failed())
            {
                return false;
            }

            mode = DcamApi4Extentions.Convert((DCAMPROP.TRIGGERSOURCE)Enum.ToObject(typeof(DCAMPROP.TRIGGERSOURCE), (int)value));
            return true;
        }

        /// <summary>
        /// Sets binning
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="binning">binning value</param>
        public static bool DcamSetBinning(IntPtr handle, Int32 binning)
        {
            return DcamSetPropValue(handle, DCAMIDPROP.BINNING, binning).Success();
        }

        /// <summary>
        /// Sets ROI
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="use">Rectangle mode</param>
        /// <param name="hPos">The starting position of the horizontal axis</param>
        /// <param name="vPos">The starting position of the vertical axis</param>
        /// <param name="width">Horizontal size</param>
        /// <param name="height">Vertical size</param>
        public static bool DcamSetROI(IntPtr handle, bool use, UInt32 hPos, UInt32 vPos, UInt32 width, UInt32 height)
        {
            DCAMERR result = DCAMERR.NONE;

            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);

                // SUBARRAYMODE 1 turns the sub-array off first, so the position and size can be
                // set without being checked against the current region; with use false the region
                // stays off.
                result = api.DcamProp_SetValue(handle, (int)DCAMIDPROP.SUBARRAYMODE, 1);

                if (!use || result.Failed())
                {
                    return result;
                }

                // All four values are sent even if an earlier one fails; the first failure found
                // is reported.
                DCAMERR[] results = { api.DcamProp_SetValue(handle, (int)DCAMIDPROP.SUBARRAYHPOS, hPos),
                    api.DcamProp_SetValue(handle, (int)DCAMIDPROP.SUBARRAYVPOS, vPos),
                    api.DcamProp_SetValue(handle, (int)DCAMIDPROP.SUBARRAYHSIZE, width),
                    api.DcamProp_SetValue(handle, (int)DCAMIDPROP.SUBARRAYVSIZE, height) };

                // FirstOrDefault returns default(DCAMERR) when nothing failed, so the following
                // Success check depends on that default counting as success.
                result = results.FirstOrDefault(x => x.Failed());

                if (result.Success())
                {
                    // SUBARRAYMODE 2 turns the region on only after all four values were accepted.
                    result = api.DcamProp_SetValue(handle, (int)DCAMIDPROP.SUBARRAYMODE, 2);
                }

                return result;
            });

            return (Results[handle] = result).Success();
        }

        /// <summary>
        /// Sets read out speed
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="speed">read out speed value</param>
        public static bool DcamSetReadOutSpeed(IntPtr handle, Int32 speed)
        {
            return DcamSetPropValue(handle, DCAMIDPROP.READOUTSPEED, speed).Success();
        }

        /// <summary>
        /// Gets last error message of the specified device.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="sBuf">TheDCAMERR error code enumeration value displayed as a character string</param>
        public static DCAMERR DcamGetLastError(IntPtr handle, StringBuilder sBuf)
        {
            sBuf.Append(Results[handle].ToString());
            return Results[handle];
        }

        /// <summary>
        /// Gets last error message of the specified device.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        public static DCAMERR DcamGetLastError(IntPtr handle)
        {
            return Results[handle];
        }

        /// <summary>
        /// Gets status of Dcam
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="status">The status value of Dcam</param>
        public static bool DcamGetStatus(IntPtr handle, ref UInt32 status)
        {
            DCAMERR result = DCAMERR.NONE;
            DCAMCAP_STATUS captureStatus = DCAMCAP_STATUS.ERROR;
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamCap_Status(handle, ref captureStatus);
            });
            // status stays ERROR when the call fails, since captureStatus is only written on success.
            status = (UInt32)captureStatus;
            return (Results[handle] = result).Success();
        }

        /// <summary>
        /// Stops the acquisition operation. After use, always execute this function.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        public static bool DcamIdle(IntPtr handle)
        {
            DCAMERR result = DCAMERR.NONE;

            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamCap_Stop(handle);
            });

            return (Results[handle] = result).Success();
        }

        /// <summary>
        /// Sets data type of output data format
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="type">enum value of data type of output data format</param>
        public static bool DcamSetDataType(IntPtr handle, DCAM_DATATYPE type)
        {
            DCAM_PIXELTYPE value = DcamApi4Extentions.Convert(type);
            return DcamSetPropValue(handle, DCAMIDPROP.IMAGE_PIXELTYPE, (UInt32)(int)value).Success();
        }

        /// <summary>
        /// Gets data size of output data format
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="size">DCAM_SIZE structure</param>
        public static bool DcamGetDataSize(IntPtr handle, ref DCAM_SIZE size)
        {
            double width = 0;
            double height = 0;

            DcamGetPropValue(handle, DCAMIDPROP.IMAGE_WIDTH, ref width);
            if (Results[handle].Failed())
            {
                return false;
            }

            DcamGetPropValue(handle, DCAMIDPROP.IMAGE_HEIGHT, ref height);
            if (Results[handle].Failed())
            {
                return false;
            }

            // The properties come back as doubles; the cast drops any fraction, giving the width
            // and height in pixels.
            size = new DCAM_SIZE { cx = (int)width, cy = (int)height };
            return true;
        }

        /// <summary>
        /// Gets data type of output data format
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="type">enum value of data type of output data format</param>
        public static bool DcamGetDataType(IntPtr handle, ref DCAM_DATATYPE type)
        {
            double value = 0.0;
            // Reads BUFFER_PIXELTYPE, while DcamSetDataType writes IMAGE_PIXELTYPE, so a value
            // read back may differ from the one set.
            DcamGetPropValue(handle, DCAMIDPROP.BUFFER_PIXELTYPE, ref value);
            if (Results[handle].Failed())
            {
                return false;
            }

            type = DcamApi4Extentions.Convert((DCAM_PIXELTYPE)Enum.ToObject(typeof(DCAM_PIXELTYPE), (int)value));

            return true;
        }

        /// <summary>
        /// Starts the acquisition operation.<br/>
        /// Specifies the starting method of camera and the acquiring method of image data, and starts the image acquisition.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        public static bool DcamCapture(IntPtr handle, DCAMCAP_START mode)
        {
            DCAMERR result = DCAMERR.NONE;
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamCap_Start(handle, (int)mode);
            });
            return (Results[handle] = result).Success();
        }


        //---------------------------------------------------------------------------------------------------------
        // Changes from DCAM START
        //---------------------------------------------------------------------------------------------------------

        /// <summary>
        /// Fires a software trigger on the device.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        public static bool DcamFireTrigger(IntPtr handle)
        {
            dcamAPIDic.TryGetValue(handle, out var api);
            return (Results[handle] = api.DcamCap_Firetrigger(handle, 0)).Success();
        }

        /// <summary>
        /// Sample DcamWait
        /// </summary>
        /// <param name="dwEvent">An event to wait for</param>
        /// <param name="timeout">Timeout, in milliseconds</param>
        /// <returns>detected event</returns>
        public static bool DcamWait(IntPtr handle, ref uint dwEvent, uint timeout)
        {
            // The timeout is in milliseconds; the event mask goes in through dwEvent and the event
            // that occurred comes back out through it.
            var waitHandle = WaitHandels[handle];

            waitHandle.Timeout = (int)timeout;
            dwEvent = (uint)(waitHandle.Start((DCAM_EVENT)dwEvent));

            return (Results[handle] = waitHandle.LastError).Success();
        }
        //---------------------------------------------------------------------------------------------------------
        // Changes from DCAM END
        //---------------------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets camera vendor model information
        /// </summary>
        /// <param name="deviceIndex">The index of the device</param>
        /// <param name="id">DCAMIDSTR index (DCAMIDSTR_**)</param>
        /// <param name="sBuf">StringBuilder for storing the identified string</param>
        public static bool DcamGetModelInfo(Int32 deviceIndex, Int32 id, StringBuilder sBuf)
        {
            // A device index is treated as a handle key, which works before open because
            // dcamAPIDic also holds per-index entries.
            return DcamGetModelInfo((IntPtr)deviceIndex, id, sBuf);
        }

        /// <summary>
        /// Gets camera vendor model information
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="id">DCAMIDSTR index (DCAMIDSTR_**)</param>
        /// <param name="sBuf">StringBuilder for storing the identified string</param>
        public static bool DcamGetModelInfo(IntPtr handle, Int32 id, StringBuilder sBuf)
        {
            DCAMERR result = DCAMERR.NONE;
            string text = string.Empty;
            DCAMIDSTR strobj = (DCAMIDSTR)Enum.ToObject(typeof(DCAMIDSTR), id);
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.GetString(strobj, handle, ref text);
            });
            // The buffer is cleared and refilled even on failure, leaving it empty or holding the
            // text returned.
            sBuf.Clear();
            sBuf.Append(text);
            // No Results entry is written, so an index key with no entry in Results does not throw
            // here.
            return result.Success();
        }

        /// <summary>
        /// Getsa property value.<br/><br/>
        /// When this function is called immediately after DcamDev_Open, it returns the value in the initial state (the same value as when DcamProp_SetValue was called).<br/>
        /// Note that such a state does not include the device information that has not been called with DcamProp_SetValue.<br/>
        /// Except for packed data formats, lower 4bits of the 16bit data format is fixed to zero.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="iProp">ID of the property</param>
        /// <param name="value">the value of the property</param>
        public static DCAMERR DcamGetPropValue(IntPtr handle, DCAMIDPROP iProp, ref double value)
        {
            DCAMERR result = DCAMERR.NONE;
            double buf = 0;

            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                result = api.DcamProp_GetValue(handle, (int)iProp, ref buf);
                return result;
            });

            // Copied through a local because a ref parameter cannot be captured by the lambda.
            value = buf;

            return Results[handle] = result;
        }

        /// <summary>
        /// Setsta property value.<br/>
        /// Except for packed data formats, lower 4bits of the 16bit data format is fixed to zero.
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="iProp">ID of the property</param>
        /// <param name="value">the value of the property</param>
        public static DCAMERR DcamSetPropValue(IntPtr handle, DCAMIDPROP iProp, double value)
        {
            DCAMERR result = DCAMERR.NONE;
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamProp_SetValue(handle, (int)iProp, value);
            });
            return Results[handle] = result;
        }

        /// <summary>
        /// Gets the attribute information about a property (value range information).
        /// </summary>
        /// <param name="handle">The handle of the device</param>
        /// <param name="attr">the value attribute about a property ID</param>
        public static DCAMERR DcamGetAttributeValue(IntPtr handle, ref DCAMPROP_ATTR attr)
        {
            DCAMERR result = DCAMERR.NONE;
            // Copied in and out for the same reason; the caller fills attr with the property ID
            // before the call.
            DCAMPROP_ATTR param = attr;
            Executor.Invoke(() =>
            {
                dcamAPIDic.TryGetValue(handle, out var api);
                return result = api.DcamProp_GetAttr(handle, ref param);
            });
            attr = param;
            return Results[handle] = result;
        }
    }
}
