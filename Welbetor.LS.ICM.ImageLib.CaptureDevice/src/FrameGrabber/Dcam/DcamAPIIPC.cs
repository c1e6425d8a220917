/*
 * Forwards each DCAM camera call to a separate FrameGrabber.exe process over a named-pipe service
 * proxy, and brings frame pixels back through a memory-mapped file rather than in the call's
 * return value. The first constructor launches the process with one GUID-based endpoint per
 * camera, connects to the endpoint at its own camera index, creates its shared memory and sends
 * the mapping name with OpenBuffer. Later instances reuse the first instance's endpoint list and
 * connect to their own index. The cached init result and device count feed IsConnect, which also
 * checks that the process exists and the service answers KeepAlive. Teardown runs in a fixed
 * order: CloseBuffer on the server, abort the proxy, kill the process, then release the mapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Util.Service;
using Welbetor.LS.ICM.WindowsAPI;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    public class DcamAPIIPC : IDcamAPI, IDcamAPIServiceBase, IDisposable
    {
        /// <summary>
        /// Set only when this instance launches the grabber itself, in the first constructor or in
        /// Restart without an argument; instances built from another instance keep null here.
        /// </summary>
        private Process process;
        /// <summary>
        /// Index into addressList that selects this instance's endpoint; 0 for the first
        /// constructor, camNum for the second.
        /// </summary>
        private int cameraNumber { get; set; } = -1;
        private ServiceProxyManager<IDcamAPIService> manager;

        /// <summary>
        /// GUID name of this instance's mapping, sent to the server through OpenBuffer; null until
        /// CreateBuffer succeeds and again after DeleteBuffer.
        /// </summary>
        private string shareMemoryName;
        private MemoryMappedFile mmf;
        private MemoryMappedViewAccessor view;

        /// <summary>
        /// Null until DcamAPI_Init runs and again after StartServer, and IsConnect skips the check
        /// while it is null.
        /// </summary>
        private bool? isSuccessDcamAPI_Init;
        /// <summary>
        /// Device count reported by a successful DcamAPI_Init; null means unknown, and IsConnect
        /// then skips the count check.
        /// </summary>
        private int? cameraCount;
        /// <summary>
        /// One pipe address per camera, filled by StartServer in camera order and indexed by
        /// cameraNumber.
        /// </summary>
        private List<string> addressList = new List<string>();
        /// <summary>
        /// Address of the pinned view, which is the source of the pixel copy in DcamBuf_LockFrame
        /// and DcamBuf_CopyFrame; zero when no mapping exists.
        /// </summary>
        private IntPtr sharePointer = IntPtr.Zero;

        /// <summary>
        /// count must be at least 1, because StartServer adds no address for 0 and addressList[0]
        /// then throws; maxImageByte must cover rowbytes * height of the largest frame, since that
        /// many bytes are copied out of the mapping.
        /// </summary>
        public DcamAPIIPC(int maxImageByte, int count)
        {
            cameraNumber = 0;
            this.StartServer(count);
            this.ServiceProxyConnect(addressList[cameraNumber]);
            this.CreateBuffer(maxImageByte);
            // Needs CreateBuffer first so shareMemoryName is set when the name is sent.
            this.DcamAPI.OpenBuffer(shareMemoryName);
        }

        /// <summary>
        /// With camNum 0 or less the body is skipped, so the instance gets no proxy and no shared
        /// memory.
        /// </summary>
        public DcamAPIIPC(int maxImageByte, DcamAPIIPC firstDcamAPI, int camNum = 0)
        {
            if (0 < camNum)
            {
                cameraNumber = camNum;
                // The list is shared by reference, not copied, so Restart without an argument on
                // either instance clears the address list of both.
                this.DcamAPIIPCProxyManagerClone(firstDcamAPI);
                this.ServiceProxyConnect(addressList[cameraNumber]);
                // Each instance creates its own mapping under a new GUID, so frames of different
                // cameras land in separate memory.
                this.CreateBuffer(maxImageByte);
                this.DcamAPI.OpenBuffer(shareMemoryName);
            }
        }

        /// <summary>
        /// Reads manager.ServiceProxy on every call, so after Restart replaces manager, the
        /// forwarded calls reach the new proxy.
        /// </summary>
        private IDcamAPIService DcamAPI => manager.ServiceProxy;

        /// <summary>
        /// Copying the cached init state lets IsConnect on the new instance apply the same success
        /// and count checks as the source.
        /// </summary>
        private void DcamAPIIPCProxyManagerClone(DcamAPIIPC dcamAPI)
        {
            this.addressList = dcamAPI.addressList;
            this.isSuccessDcamAPI_Init = dcamAPI.isSuccessDcamAPI_Init;
            this.cameraCount = dcamAPI.cameraCount;
        }
        /// <summary>
        /// Returns the live list, not a copy, so changes by a caller or by Restart show through.
        /// </summary>
        public List<string> GetAddressList()
        {
            return this.addressList;
        }
        #region Ipc桥接代理

        /// <summary>
        /// The count is cached only on success. Example: success with iDeviceCount 0 stores 0, and
        /// IsConnect then returns false.
        /// </summary>
        public DCAMERR DcamAPI_Init(ref DCAMAPI_INIT param)
        {
            DCAMERR result = DcamAPI.DcamAPI_Init(ref param);
            isSuccessDcamAPI_Init = result.Success();
            if (isSuccessDcamAPI_Init.Value)
            {
                cameraCount = param.iDeviceCount;
            }
            return result;
        }

        public DCAMERR DcamAPI_Uninit()
        {
            return DcamAPI.DcamAPI_Uninit();
        }

        public DCAMERR DcamDev_Open(ref DCAMDEV_OPEN param)
        {
            return DcamAPI.DcamDev_Open(ref param);
        }

        public DCAMERR DcamDev_Close(IntPtr h)
        {
            return DcamAPI.DcamDev_Close(h);
        }

        public DCAMERR DcamDev_GetString(IntPtr h, ref DCAMDEV_STRING param)
        {
            return DcamAPI.DcamDev_GetString(h, ref param);
        }

        public DCAMERR DcamDev_ShowPanel(IntPtr h, int iKind)
        {
            return DcamAPI.DcamDev_ShowPanel(h, iKind);
        }

        public DCAMERR DcamDev_GetCapability(IntPtr h, ref DCAMDEV_CAPABILITY param)
        {
            return this.DcamAPI.DcamDev_GetCapability(h, ref param);
        }

        public DCAMERR DcamBuf_Alloc(IntPtr h, int framecount)
        {
            return DcamAPI.DcamBuf_Alloc(h, framecount);
        }

        public DCAMERR DcamBuf_Release(IntPtr h, int iKind)
        {
            return DcamAPI.DcamBuf_Release(h, iKind);
        }

        /// <summary>
        /// The caller's buf is saved before the call and put back afterwards, so the caller always
        /// gets its own pointer whatever the proxy returned. On success rowbytes * height bytes are
        /// copied from the shared view into it; for example, rowbytes 4096 and height 2048 copy
        /// 8,388,608 bytes, which both the caller's buffer and the mapping must hold.
        /// </summary>
        public DCAMERR DcamBuf_LockFrame(IntPtr h, ref DCAMBUF_FRAME pFrame)
        {
            IntPtr buf = pFrame.buf;
            DCAMERR res = DcamAPI.DcamBuf_LockFrame(h, ref pFrame);
            if (res.Success())
            {
                WinAPI.memmove(buf, this.sharePointer, (uint)(pFrame.rowbytes * pFrame.height));
            }
            pFrame.buf = buf;
            return res;
        }

        public DCAMERR DcamBuf_Attach(IntPtr h, ref DCAMBUF_ATTACH param)
        {
            return DcamAPI.DcamBuf_Attach(h, ref param);
        }

        /// <summary>
        /// Same save, copy and restore steps as DcamBuf_LockFrame, with the same size rule for the
        /// caller's buffer and the mapping.
        /// </summary>
        public DCAMERR DcamBuf_CopyFrame(IntPtr h, ref DCAMBUF_FRAME pFrame)
        {
            IntPtr buf = pFrame.buf;
            DCAMERR res = DcamAPI.DcamBuf_CopyFrame(h, ref pFrame);
            if (res.Success())
            {
                WinAPI.memmove(buf, this.sharePointer, (uint)(pFrame.rowbytes * pFrame.height));
            }
            pFrame.buf = buf;
            return res;
        }

        public DCAMERR DcamBuf_CopyMetadata(IntPtr h, ref DCAM_METADATAHDR hdr)
        {
            return DcamAPI.DcamBuf_CopyMetadata(h, ref hdr);
        }

        public DCAMERR DcamCap_Start(IntPtr h, int mode)
        {
            return DcamAPI.DcamCap_Start(h, mode);
        }

        public DCAMERR DcamCap_Stop(IntPtr h)
        {
            return DcamAPI.DcamCap_Stop(h);
        }

        public DCAMERR DcamCap_Status(IntPtr h, ref DCAMCAP_STATUS pStatus)
        {
            return DcamAPI.DcamCap_Status(h, ref pStatus);
        }

        public DCAMERR DcamCap_TransferInfo(IntPtr h, ref DCAMCAP_TRANSFERINFO param)
        {
            return DcamAPI.DcamCap_TransferInfo(h, ref param);
        }

        public DCAMERR DcamCap_Firetrigger(IntPtr h, int iKind)
        {
            return DcamAPI.DcamCap_Firetrigger(h, iKind);
        }

        public DCAMERR DcamCap_Record(IntPtr h, IntPtr hdcamrec)
        {
            return DcamAPI.DcamCap_Record(h, hdcamrec);
        }

        public DCAMERR DcamWait_Open(ref DCAMWAIT_OPEN param)
        {
            return DcamAPI.DcamWait_Open(ref param);
        }

        public DCAMERR DcamWait_Close(IntPtr hWait)
        {
            return DcamAPI.DcamWait_Close(hWait);
        }

        public DCAMERR DcamWait_Start(IntPtr hWait, ref DCAMWAIT_START param)
        {
            return DcamAPI.DcamWait_Start(hWait, ref param);
        }

        public DCAMERR DcamWait_Abort(IntPtr hWait)
        {
            return DcamAPI.DcamWait_Abort(hWait);
        }

        public DCAMERR DcamRec_OpenA(ref DCAMREC_OPEN param)
        {
            return DcamAPI.DcamRec_OpenA(ref param);
        }

        public DCAMERR DcamRec_Status(IntPtr hdcamrec, ref DCAMREC_STATUS param)
        {
            return DcamAPI.DcamRec_Status(hdcamrec, ref param);
        }

        public DCAMERR DcamRec_Close(IntPtr hdcamrec)
        {
            return DcamAPI.DcamRec_Close(hdcamrec);
        }

        public DCAMERR DcamRec_LockFrame(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame)
        {
            return DcamAPI.DcamRec_LockFrame(hdcamrec, ref pFrame);
        }

        public DCAMERR DcamRec_CopyFrame(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame)
        {
            return DcamAPI.DcamRec_CopyFrame(hdcamrec, ref pFrame);
        }

        public DCAMERR DcamRec_WriteMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr)
        {
            return DcamAPI.DcamRec_WriteMetadata(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_LockMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr)
        {
            return DcamAPI.DcamRec_LockMetadata(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_CopyMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr)
        {
            return DcamAPI.DcamRec_CopyMetadata(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_LockMetadataBlock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr)
        {
            return DcamAPI.DcamRec_LockMetadataBlock(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_CopyMetadataBlock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr)
        {
            return DcamAPI.DcamRec_CopyMetadataBlock(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_Pause(IntPtr hdcamrec)
        {
            return DcamAPI.DcamRec_Pause(hdcamrec);
        }

        public DCAMERR DcamRec_Resume(IntPtr hdcamrec)
        {
            return DcamAPI.DcamRec_Resume(hdcamrec);
        }

        public DCAMERR DcamProp_GetAttr(IntPtr h, ref DCAMPROP_ATTR param)
        {
            return DcamAPI.DcamProp_GetAttr(h, ref param);
        }

        public DCAMERR DcamProp_GetValue(IntPtr h, int iProp, ref double pValue)
        {
            return DcamAPI.DcamProp_GetValue(h, iProp, ref pValue);
        }

        public DCAMERR DcamProp_SetValue(IntPtr h, int iProp, double fValue)
        {
            return DcamAPI.DcamProp_SetValue(h, iProp, fValue);
        }

        public DCAMERR DcamProp_SetGetValue(IntPtr h, int iProp, ref double pValue, int option)
        {
            return DcamAPI.DcamProp_SetGetValue(h, iProp, ref pValue, option);
        }

        public DCAMERR DcamProp_QueryValue(IntPtr h, int iProp, ref double pValue, int option)
        {
            return DcamAPI.DcamProp_QueryValue(h, iProp, ref pValue, option);
        }

        public DCAMERR DcamProp_GetNextId(IntPtr h, ref DCAMIDPROP iProp, int option)
        {
            return DcamAPI.DcamProp_GetNextId(h, ref iProp, option);
        }

        public DCAMERR DcamProp_GetName(IntPtr h, int iProp, StringBuilder text, int textbytes)
        {
            return DcamAPI.DcamProp_GetName(h, iProp, text, textbytes);
        }

        public DCAMERR DcamProp_GetValueText(IntPtr h, ref DCAMPROP_VALUETEXT param)
        {
            return DcamAPI.DcamProp_GetValueText(h, ref param);
        }

        /// <summary>
        /// Sent to the service whole, where the in-process class builds the string locally.
        /// </summary>
        public DCAMERR GetString(DCAMIDSTR id, IntPtr hdcam, ref string str)
        {
            return DcamAPI.GetString(id, hdcam, ref str);
        }

        #endregion Ipc桥接代理

        /// <summary>
        /// Returns false when no process was launched or its id no longer exists, since
        /// GetProcessById throws ArgumentException then. Otherwise the KeepAlive answer is ANDed
        /// with the cached init success and with count &gt; 0, where those are known. An exception
        /// from the service leaves the result false.
        /// </summary>
        public bool IsConnect()
        {
            bool result = false;
            try
            {
                if (this.process == null)
                {
                    return result;
                }
                Process.GetProcessById(this.process.Id);
            }
            catch (ArgumentException)
            {
                return result;
            }
            try
            {
                result = DcamAPI.KeepAlive();
                if (this.isSuccessDcamAPI_Init != null)
                {
                    result &= this.isSuccessDcamAPI_Init.Value;
                }
                if (this.cameraCount != null)
                {
                    result &= (this.cameraCount.Value > 0);
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Without an argument, this relaunches the grabber with the last known camera count. With
        /// an argument, it adopts the addresses of the given instance, which must be a DcamAPIIPC,
        /// so that it reattaches to a process another instance already restarted. The shared memory
        /// stays in place, and its name is sent again through OpenBuffer.
        /// </summary>
        public void Restart(IDcamAPI DcamAPI = null)
        {
            // Runs first so CloseBuffer still reaches the old server before its proxy is aborted.
            this.DisposeServer();
            if (DcamAPI == null)
            {
                this.Disconnect();
                this.addressList.Clear();
                // Read before StartServer clears cameraCount. If Init never succeeded, this is 0,
                // StartServer launches nothing, and the emptied addressList makes the index below
                // throw.
                int value = this.cameraCount.GetValueOrDefault();
                this.StartServer(value);
            }
            else
            {
                this.DcamAPIIPCProxyManagerClone((DcamAPIIPC)DcamAPI);
            }
            // cameraNumber is unchanged, so the instance reconnects to the same camera index. The
            // mapping is not recreated, and its existing name is sent again.
            this.ServiceProxyConnect(this.addressList[this.cameraNumber]);
            this.DcamAPI.OpenBuffer(shareMemoryName);
        }

        private void StartServer(int equipmentConfigCameraCount)
        {
            // A count of 0 launches no process and adds no address.
            if (equipmentConfigCameraCount == 0)
            {
                return;
            }
            // The new process has not been initialised yet, so the cached state is cleared and
            // IsConnect skips those checks until DcamAPI_Init runs again.
            isSuccessDcamAPI_Init = null;
            cameraCount = null;
            string address = "net.pipe://localhost/DCAM-API";
            string arguments = address + " ";
            List<string> list = new List<string>();
            for (int i = 0; i < equipmentConfigCameraCount; i++)
            {
                list.Add(Guid.NewGuid().ToString());
                addressList.Add(address + "/" + list[i]);
                arguments = arguments + list[i] + " ";
            }
            arguments += CameraProviderItems.GrabberName.DCAM.ToString();
            string appStartupFolder = FolderUtil.GetAppStartupFolder();
            string fileName = Path.Combine(appStartupFolder, "FrameGrabber.exe");
            ProcessLauncher processLauncher = new ProcessLauncher
            {
                ErrorAct = delegate (Exception ex)
                {
                    ProviderBase<DCAMERR>.WriteTraceLog("Error: " + ex.Message);
                }
            };
            // If the launch fails, the error goes to the trace log and process is not set, but the
            // addresses have already been added.
            if (processLauncher.TryLaunch(fileName, arguments, ProcessPriorityClass.RealTime))
            {
                this.process = processLauncher.Process;
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Builds a new manager without disposing any previous one; Restart calls DisposeServer
        /// before it reaches this point.
        /// </summary>
        public void ServiceProxyConnect(string address)
        {
            this.manager = new ServiceProxyManager<IDcamAPIService>
            {
                Address = address,
                BindingMode = BindingCreator.BindingMode.NetNamedPipe,
                ErrorAct = delegate (Exception ex)
                {
                    ProviderBase<DCAMERR>.WriteTraceLog("Error: " + ex.Message);
                }
            };
            // When the manager invokes this handler, it pings the service through FunctionExecutor
            // and logs which camera index answered.
            this.manager.KeepAliveAct = delegate ()
            {
                Provider.Instance.FunctionExecutor.Invoke(delegate ()
                {
                    this.DcamAPI.KeepAlive();
                    FrameWorkService.Provider.Current.WriteLog(new TraceLog
                    {
                        Information = "Camera Number Alive1: " + this.cameraNumber.ToString()
                    });
                    return DCAMERR.SUCCESS;
                });
            };
            // Called after Address, binding and both handlers are set, so the connection uses
            // them.
            this.manager.Connect();
        }

        /// <summary>
        /// Kills the process only if it is still running, disposes the Process object and clears
        /// the field. Exceptions are swallowed so that Dispose and Restart can go on.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                Process process = this.process;
                if (process != null)
                {
                    using (process)
                    {
                        if (!process.HasExited)
                        {
                            process.Kill();
                        }
                    }
                    this.process = null;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Two separate try blocks let the proxy be aborted and disposed even when CloseBuffer
        /// fails. With manager null afterwards, a second call does nothing.
        /// </summary>
        private void DisposeServer()
        {
            try
            {
                if (this.manager != null)
                {
                    this.DcamAPI.CloseBuffer();
                }
            }
            catch
            {
            }
            try
            {
                if (this.manager != null)
                {
                    this.manager.AbortServiceProxy();
                    this.manager.Dispose();
                    this.manager = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true without doing anything when a mapping already exists or size is 0; in the
        /// latter case sharePointer stays zero. On any failure the partial state is undone and
        /// false is returned, a result the constructors do not check.
        /// </summary>
        private unsafe bool CreateBuffer(int size)
        {
            bool result = true;
            if (this.shareMemoryName != null || size == 0)
            {
                return result;
            }
            try
            {
                this.shareMemoryName = Guid.NewGuid().ToString();
                this.mmf = MemoryMappedFile.CreateNew(this.shareMemoryName, (long)size);
                this.view = this.mmf.CreateViewAccessor();
                byte* ptr = null;
                // AcquirePointer holds the view handle until DeleteBuffer calls ReleasePointer, so
                // the raw address stays valid in between.
                this.view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);
                this.sharePointer = new IntPtr((void*)ptr);
            }
            catch
            {
                result = false;
                this.DeleteBuffer();
            }
            return result;
        }

        /// <summary>
        /// Releases the pointer before disposing the view, with each step in its own try so one
        /// failure does not stop the rest. Clearing the name lets CreateBuffer build a new mapping.
        /// </summary>
        private void DeleteBuffer()
        {
            if (this.view != null)
            {
                try
                {
                    this.view.SafeMemoryMappedViewHandle.ReleasePointer();
                    this.sharePointer = IntPtr.Zero;
                }
                catch
                {
                }
                try
                {
                    this.view.Dispose();
                    this.view = null;
                }
                catch
                {
                }
            }
            if (this.mmf != null)
            {
                try
                {
                    this.mmf.Dispose();
                    this.mmf = null;
                }
                catch
                {
                }
            }
            this.shareMemoryName = null;
        }

        /// <summary>
        /// The mapping is released last, after the server has been told to close it and the process
        /// has been killed.
        /// </summary>
        public void Dispose()
        {
            this.DisposeServer();
            this.Disconnect();
            this.DeleteBuffer();
        }
    }
}
