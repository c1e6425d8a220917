/*
 * Drives one camera channel through a DCAM-style SDK handle and reports frames to the caller
 * through the Callback delegate. CreateGrabberThread reads the camera's trigger mode and allocates
 * buffers. It then starts a background task that sleeps on autoNewItemEvent. GrabStart wakes that
 * task for one frame or for a live run, and GrabStop waits for the run to finish. GetLatestFrame
 * hands out buffer ids in rotation, and SuspendCapturing and ResumeCapturing free and re-arm the
 * device, restarting the task when the trigger mode has changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam {
    /// <summary>
    /// One instance owns one handle and at most one grabber task; its state is shared between the
    /// caller's thread and that task.
    /// </summary>
    internal class DcamChannel {
        #region Variables
        /// <summary>
        /// Invoked on the grabber task with DCAM_EVENT_VALUE codes (frame start, frame end,
        /// timeout, stop), so handlers run off the caller's thread.
        /// </summary>
        public CallBackDelegate Callback;
        public uint UlEvent;
        int nId;
        private Task grabberTask;
        private CancellationTokenSource grabberTaskCanceller;
        private bool islive;
        private bool isliveCancel;
        private bool isliveFinished;

        private readonly object syncObj = new object();
        private ManualResetEvent abortGrabEvent;
        private ManualResetEvent exitThreadEvent;
        private AutoResetEvent autoNewItemEvent;
        WaitHandle[] autoEventArray;
        /// <summary>
        /// Milliseconds passed to every DcamWait call; CreateGrabberThread sets it to 1000 only
        /// when isInit is true, so a restart from ResumeCapturing keeps a value set through
        /// SetGrabTimeOut.
        /// </summary>
        int nTimeOut; // ms
        int nInputNum;
        IntPtr pHandle;
        private bool bBufferReady;  // A buffer has been allocated
        private int bufcount; // Number of buffers allocated

        /// <summary>
        /// Frames already reported through Callback in the current run; GrabStart zeroes it, and
        /// the internal-trigger path compares it with the device's transfer count to detect
        /// overflow.
        /// </summary>
        private int capturedFrameCount; //number of frames which captured

        /// <summary>
        /// Buffer ids in rotation order; the queue exists only after ResetBufferQueue has run,
        /// which the constructor does not call.
        /// </summary>
        private Queue<int> readableBufferQueue;

        /// <summary>
        /// Trigger mode the running task was built for; ResumeCapturing compares it with the device
        /// mode to decide whether the task must be replaced.
        /// </summary>
        DCAM_TRIGMODE acqMode;
        /// <summary>
        /// IsLiveCancel and IsliveFinished take syncObj because GrabStop writes and polls them from
        /// the caller's thread while the grabber task reads and sets them.
        /// </summary>
        private bool IsLiveCancel {
            get {
                lock(syncObj) {
                    return isliveCancel;
                }
            }
            set {
                lock(syncObj) {
                    isliveCancel = value;
                }
            }
        }
        private bool IsliveFinished {
            get {
                lock(syncObj) {
                    return isliveFinished;
                }
            }
            set {
                lock(syncObj) {
                    isliveFinished = value;
                }
            }
        }
        private int cameraDeviceNumber { get; set; } = -1;
        #endregion
        #region Constructor
        /// <summary>
        /// Creates the three events, with index 0 of autoEventArray as the new-item event and index
        /// 1 as the exit event. That is the order in which WaitAny reports them to the grab loops.
        /// </summary>
        public DcamChannel(IntPtr pHandle, int nid, int bufcount, int iDevice) {
            this.pHandle = pHandle;
            nId = nid;
            autoNewItemEvent = new AutoResetEvent(false);
            exitThreadEvent = new ManualResetEvent(false);
            abortGrabEvent = new ManualResetEvent(false);
            autoEventArray = new WaitHandle[2];
            autoEventArray[0] = autoNewItemEvent;
            autoEventArray[1] = exitThreadEvent;
            this.bufcount = bufcount;
            ResetBuffer();
            // The device number is one-based and used only in log text and thread names: iDevice 0
            // becomes camera 1.
            cameraDeviceNumber = iDevice + 1;
        }
        #endregion

        #region Buffer
        /// <summary>
        /// Rebuilds the queue as 0..bufcount-1; with bufcount 3 it holds 0, 1, 2 in that order.
        /// </summary>
        public void ResetBufferQueue() {
            readableBufferQueue = new Queue<int>(Enumerable.Range(0, this.bufcount));
        }
        private void ResetBuffer() {
            this.capturedFrameCount = 0;
        }
        #endregion

        #region Grabber
        #region Interface
        /// <summary>
        /// Order matters here: the trigger mode chooses the thread body, StartCapturing must
        /// succeed, and only then does a task start. On any failure the method logs and returns,
        /// leaving no new task.
        /// </summary>
        public void CreateGrabberThread(bool isInit = true) {
            #region GrabTimeOut
            if(isInit) {
                nTimeOut = 1000;
            }

            #endregion      
            // Clears a leftover exit signal from ExitGrabberThread and any start request made
            // before this call, so the new task neither quits at once nor runs a grab nobody asked
            // for.
            exitThreadEvent.Reset();
            autoNewItemEvent.Reset();
            bool isGrabInternal = false;
            Action taskProcess = null;
            DCAM_TRIGMODE trig = DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE;

            // On a failed read the method returns before acqMode or the task are touched.
            if(!DcamSdk.DcamGetTriggerMode(pHandle, ref trig)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: CreateGrabberTherad() get trigger mode" });
                return;
            }

            #region GrabMode
            switch(trig) {
                case DCAM_TRIGMODE.DCAM_TRIGMODE_INTERNAL:
                    acqMode = trig;
                    isGrabInternal = true;
                    taskProcess = GrabThreadInternal;
                    break;
                case DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE:
                    acqMode = trig;
                    isGrabInternal = false;
                    taskProcess = GrabThread;
                    break;
                // For any other trigger mode no task is started, and acqMode keeps its
                // previous value.
                default:
                    Provider.Current.WriteLog(new TraceLog { Information = "Error: CreateGrabberThread() unsupported trigger mode" });
                    return;
            }
            #endregion
            // Software trigger passes false, so StartCapturing also starts the sequence capture
            // now; internal trigger passes true and defers that to AcquisitionStart inside each
            // run of GrabThreadInternal.
            if(!StartCapturing(isGrabInternal, bufcount)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: CreateGrabberThread() start capturing" });
                return;
            }
            grabberTaskCanceller = new CancellationTokenSource();//用來存取取消權杖
           
            // The token only stops the task from starting if it is cancelled first; a running loop
            // ends through exitThreadEvent, not the token.
            grabberTask = Task.Factory.StartNew(taskProcess, grabberTaskCanceller.Token);
        }
        
        /// <summary>
        /// Signals the task to leave its wait loop but does not wait for it; ResumeCapturing waits
        /// on grabberTask itself afterwards.
        /// </summary>
        public void ExitGrabberThread() {
            // stop grabbing process

            // set thread exit event
            abortGrabEvent.Set(); // abort if any
            exitThreadEvent.Set();

            // The source is disposed right after cancelling, so it must be replaced by
            // CreateGrabberThread before this method runs again.
            grabberTaskCanceller.Cancel();
            grabberTaskCanceller.Dispose();      
        }

        /// <summary>
        /// Single-frame grab: the range check accepts only nInputNum == 1, and any other count
        /// returns Fail without waking the task.
        /// </summary>
        public int GrabStart(int nInputNum) {
            islive = false;
            IsLiveCancel = false;
            IsliveFinished = false;
            ResetBuffer();
            this.nInputNum = nInputNum;
            if(0 < nInputNum && nInputNum < 2) {
                autoNewItemEvent.Set();
                return DCAMWrapper.FUNC_STATUS.Sucess;
            }
            else {
                return DCAMWrapper.FUNC_STATUS.Fail;
            }
        }

        /// <summary>
        /// Live grab: sets islive so GrabThreadInternal keeps capturing until GrabStop sets
        /// IsLiveCancel; the software-trigger thread still performs one trigger per wake.
        /// </summary>
        public int GrabStart() {
            islive = true;
            IsLiveCancel = false;
            IsliveFinished = false;
            ResetBuffer();
            autoNewItemEvent.Set();
            return DCAMWrapper.FUNC_STATUS.Sucess;
        }
        

        /// <summary>
        /// Only live mode needs waiting. GrabStop spins on IsliveFinished, which the grabber task
        /// sets after each run. Calling it from the grabber task itself would deadlock, which
        /// is why that case throws.
        /// </summary>
        public int GrabStop() {
            if (islive) {
                if (grabberTask?.IsCompleted ?? true) {
                    return DCAMWrapper.FUNC_STATUS.Sucess;
                }
                if (Task.CurrentId == grabberTask.Id){//CurrentId: 取得目前正在執行的工作
                    throw new InvalidOperationException(Resources.EXEC_DCAMWrapper_GrabStop);
                };
                IsLiveCancel = true;
                // IsliveFinished was cleared by GrabStart and is set by the task at the end of
                // every run, so this loop ends once the current run has returned to its wait.
                while (!IsliveFinished) {
                    Thread.Sleep(1);
                }
            }
            return DCAMWrapper.FUNC_STATUS.Sucess;
        }

        public int SetGrabTimeOut(int timeOut_ms) {
            nTimeOut = timeOut_ms;
            return DCAMWrapper.FUNC_STATUS.Sucess;
        }
        #endregion

        /// <summary>
        /// Rotates the queue: the head id is returned and moved to the tail. With ids 0, 1, 2
        /// successive calls give 0, 1, 2, 0. An empty queue makes Dequeue throw
        /// InvalidOperationException.
        /// </summary>
        public DCAMBUF_FRAME GetLatestFrame() {
            lock (((ICollection)readableBufferQueue).SyncRoot) {
                int readableBufferId = readableBufferQueue.Dequeue(); //Remove and return the object at the beginning of the Queue<T>.
                var bufferInfo = new DCAMBUF_FRAME(readableBufferId);
                readableBufferQueue.Enqueue(readableBufferId); // add the object to the end of the Queue<T>
                return bufferInfo;
            }
        }

        #region private methods
        /// <summary>
        /// Brings the device to a state where buffers can be allocated again. A BUSY device is
        /// idled and then treated as READY, and READY frees the frames. STABLE, UNSTABLE and other
        /// states need nothing and pass.
        /// </summary>
        private bool CheckStatus() {
            uint status = 0;
            if(!DcamSdk.DcamGetStatus(pHandle, ref status)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_getstatus()"});
                return false;
            }

            switch((DCAMCAP_STATUS)status) {
                case DCAMCAP_STATUS.BUSY:
                    if(!DcamSdk.DcamIdle(pHandle)) {
                        Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_idle()"});
                        return false;
                    }
                    goto case DCAMCAP_STATUS.READY;
                case DCAMCAP_STATUS.READY:
                    // READY while this instance has no allocation recorded fails the start,
                    // because the free call belongs to buffers allocated through PrepareCapturing.
                    if(!bBufferReady) {
                        Provider.Current.WriteLog(new TraceLog { Information = "Error: m_bBufferReady: " + bBufferReady});
                        return false;
                    }

                    if(!DcamSdk.DcamFreeFrame(pHandle)) {
                        Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_freeframe()"});
                        return false;
                    }
                    ResetBufferQueue();
                    bBufferReady = false;
                    break;

                case DCAMCAP_STATUS.STABLE:
                case DCAMCAP_STATUS.UNSTABLE:
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Fixes 16-bit pixels and allocates nInputNum frames on the device; callers pass bufcount,
        /// so the device buffer count matches the ids in readableBufferQueue.
        /// </summary>
        private bool PrepareCapturing(bool bSequence, int nInputNum) {
            // set m_bBufferReady true when allocating is finished.
            DCAM_DATATYPE type = DCAM_DATATYPE.DCAM_DATATYPE_UINT16;
            if(!DcamSdk.DcamSetDataType(pHandle,type)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_setdatatype()"});
                return false;
            }

            if(!DcamSdk.DcamAllocFrame(pHandle, nInputNum)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_allocframe()"});
                return false;
            }
            bBufferReady = true;
            return true;
        }

        /// <summary>
        /// Returns false at the first failed step, which may leave buffers allocated with
        /// bBufferReady set; the next CheckStatus frees them.
        /// </summary>
        private bool StartCapturing(bool bSequence, int nInputNum) {
            if(!CheckStatus()) {
                return false;
            }

            if(!PrepareCapturing(true,nInputNum)) {
                return false;
            }

            DCAM_DATATYPE type = DCAM_DATATYPE.DCAM_DATATYPE_UINT16;

            // Reads the type back, because only UINT16 data is accepted even after it was set.
            if(!DcamSdk.DcamGetDataType(pHandle, ref type) || type != DCAM_DATATYPE.DCAM_DATATYPE_UINT16) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: edatatype must be DCAM_DATATYPE_UINT16" });
                return false;
            }

            // Applies acqMode, which CreateGrabberThread has just set from the device's own mode.
            if(!DcamSdk.DcamSetTriggerMode(pHandle, acqMode)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_settriggermode()"});
                return false;
            }

            // start capturing
            if(!bSequence) {
                if(!AcquisitionStart())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a sequence capture and accepts it only if the status reads BUSY immediately
        /// afterwards.
        /// </summary>
        private bool AcquisitionStart() {
            
            if(!DcamSdk.DcamCapture(pHandle, DCAMCAP_START.SEQUENCE)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_capture()"});
                return false;
            }

            uint status = 0;
            if(!DcamSdk.DcamGetStatus(pHandle, ref status) || status != (uint)DCAMCAP_STATUS.BUSY) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: status must be BUSY"});
                return false;
            }

            return true;
        }
        #endregion

        #region Physical Capturing
        /// <summary>
        /// Same idle-then-free sequence as CheckStatus, but it frees frames without checking
        /// bBufferReady and reports Success for any other state.
        /// </summary>
        public int SuspendCapturing() {
            uint status = 0;
            // A failed status read is only logged; the switch then runs on the value status was
            // initialised with.
            if(!DcamSdk.DcamGetStatus(pHandle, ref status)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_getstatus()"});
            }

            switch((DCAMCAP_STATUS)status) {
                case DCAMCAP_STATUS.BUSY:
                    if(!DcamSdk.DcamIdle(pHandle)) {
                        Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_idle()"});
                        return DCAMWrapper.FUNC_STATUS.Fail;
                    }

                    goto case DCAMCAP_STATUS.READY;
                case DCAMCAP_STATUS.READY:
                    if(!DcamSdk.DcamFreeFrame(pHandle)) {
                        Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_freeframe()"});
                        return DCAMWrapper.FUNC_STATUS.Fail;
                    }
                    ResetBufferQueue();
                    bBufferReady = false;
                    break;
                default:
                    break;
            }

            return DCAMWrapper.FUNC_STATUS.Sucess;
        }

        /// <summary>
        /// A failed trigger-mode read or an unsupported mode jumps to Result and reports Success
        /// without touching the device or the task.
        /// </summary>
        public int ResumeCapturing() {
            DCAM_TRIGMODE trig = DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE;
            bool GrabInternal = false;
           
            if(DcamSdk.DcamGetTriggerMode(pHandle, ref trig)) {
                switch(trig) {
                    case DCAM_TRIGMODE.DCAM_TRIGMODE_INTERNAL:
                        GrabInternal = true;
                        break;
                    case DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE:
                        GrabInternal = false;
                        break;
                    default:
                        goto Result;
                }

                // A changed mode needs the other thread body, so the old task is cancelled,
                // stopped and awaited before a new one is built. IsLiveCancel first breaks any
                // live loop of GrabThreadInternal.
                if(acqMode != trig) {
                    IsLiveCancel = true;
                    ExitGrabberThread();
                    if(grabberTask != null) {
                        // Waiting here matters: CreateGrabberThread resets exitThreadEvent, and an
                        // old task that had not yet seen the exit signal would keep running beside
                        // the new one.
                        Task.WaitAny(grabberTask);
                    }
                    CreateGrabberThread(isInit: false);
                }
                else {
                    // Same mode: only the device is re-armed, through the same free, allocate and
                    // trigger setup as at creation, and the existing task keeps running.
                    if(!StartCapturing(GrabInternal, bufcount)) {
                        return DCAMWrapper.FUNC_STATUS.Fail;
                    }
                }
                acqMode = trig;
                return DCAMWrapper.FUNC_STATUS.Sucess;
            }
            Result:
             return DCAMWrapper.FUNC_STATUS.Sucess;
               
        }

        /// <summary>
        /// Software-trigger capture of one frame in two waits: frame start, then frame end. Each
        /// confirmed event is passed to Callback, and success counts one frame in
        /// capturedFrameCount.
        /// </summary>
        private bool CaptureFrame(ref uint dwEvent) {
            if(!DcamSdk.DcamWait(pHandle, ref dwEvent, (uint)nTimeOut)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_wait() DCAM_EVENT_VVALIDBEGIN return false " });
                return false;
            }

            WriteDcamEventToLog("", dwEvent, this.cameraDeviceNumber);
            // dwEvent now holds the events DcamWait returned, and the check needs every
            // VVALIDBEGIN bit to be present.
            if(GetEventStatus(dwEvent, (uint)DCAM_EVENT.DCAM_EVENT_VVALIDBEGIN)) {
                Callback(DCAM_EVENT_VALUE.VVALIDBEGIN_OCCURRED);
            }
            else {
                // A returned event without the frame-start bits is still treated as a full frame:
                // both callbacks fire and the frame is counted, without a second wait.
                Provider.Current.WriteLog(new TraceLog { Information = "DCAM_EVENT_VVALIDBEGIN has skipped" });
                Callback(DCAM_EVENT_VALUE.VVALIDBEGIN_OCCURRED);
                Callback(DCAM_EVENT_VALUE.FRAMEEND_OCCURRED);
                capturedFrameCount++;
                return true;
            }

            // Reuses dwEvent as the event value for the frame-end wait.
            dwEvent = DCAM_EVENT_VALUE.FRAMEEND_OCCURRED;
            if(!DcamSdk.DcamWait(pHandle, ref dwEvent, (uint)nTimeOut)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_wait() DCAM_EVENT.DCAM_EVENT_FRAMEEND return false" });
                return false;
            }
            WriteDcamEventToLog("", dwEvent, this.cameraDeviceNumber);
            if(GetEventStatus(dwEvent, (uint)DCAM_EVENT.DCAM_EVENT_FRAMEEND)) {
                Callback(DCAM_EVENT_VALUE.FRAMEEND_OCCURRED);
            }
            else {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: unpredictable eventType" });
                return false;
            }

            capturedFrameCount++; //for DCAM_EVENT_TIMEOUT buffer count issue
            return true;
        }

        /// <summary>
        /// Internal-trigger capture: waits for a frame end and reads the device's transfer info. It
        /// then calls Callback once per frame not yet reported, or flags an overflow. Returns false
        /// with isbufferoverflow false for a failed wait, missing frame-end bits or a failed
        /// transfer-info read.
        /// </summary>
        private bool CaptureFrameInternal(ref uint dwEvent, out bool isbufferoverflow, string name) {
            isbufferoverflow = false;
            
            if(!DcamSdk.DcamWait(pHandle, ref dwEvent, (uint)nTimeOut)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcamwait_start(DCAM_EVENT_FRAMEEND) return false " });
                return false;
            }

            WriteDcamEventToLog("", dwEvent, this.cameraDeviceNumber);
            if(!GetEventStatus(dwEvent, (uint)DCAM_EVENT.DCAM_EVENT_FRAMEEND)) {
                return false;
            }
            
            DCAMCAP_TRANSFERINFO transferInfo = new DCAMCAP_TRANSFERINFO(0);
            if(!DcamSdk.DcamCaptureTransferinfo(pHandle, ref transferInfo)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: dcamcap_transferinfo() return false "});
                return false;
            }
            // The first frame of a run skips the check because nothing has been reported yet.
            if(capturedFrameCount > 0) {
                // Overflow means more than bufcount frames arrived since the last report, so
                // buffers were reused before being read. With bufcount 3, 5 reported and
                // nFrameCount 9, 5+3=8 < 9 overflows; with nFrameCount 8 it does not.
                if((capturedFrameCount + bufcount) < transferInfo.nFrameCount) {
                    isbufferoverflow = true;
                    Provider.Current.WriteLog(new TraceLog { Information = "Error: Buffer overflow " });
                    return false;
                }
            }
            // Catches up one callback pair per frame: 5 reported and nFrameCount 7 gives two pairs
            // and leaves the count at 7.
            while(capturedFrameCount < transferInfo.nFrameCount) {
                Callback(DCAM_EVENT_VALUE.VVALIDBEGIN_OCCURRED); //BUFFER_VALIDVIDEOBEGIN
                Callback(DCAM_EVENT_VALUE.FRAMEEND_OCCURRED); //BUFFER_FRAMEEND
                capturedFrameCount++;
            }
            return true;
        }
        #endregion

        #region grab thraed process 
        /// <summary>
        /// Software-trigger thread body: each wake fires one trigger and captures one frame, then
        /// sets IsliveFinished whether it succeeded or not, and waits again until WaitAny returns
        /// DCAM_THREAD_COMMAND.EXIT.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        void GrabThread() {
            Thread.CurrentThread.Name = "DCAMGrabberThread: Ch " + nId.ToString() + " CameraNum " + this.cameraDeviceNumber.ToString();
            
            while(WaitHandle.WaitAny(autoEventArray) != DCAM_THREAD_COMMAND.EXIT) {
                // Declared inside the loop, so the lost-frame count starts from zero on every run.
                int lost_capture_counter = 0;
                uint dwEvent = DCAM_EVENT_VALUE.VVALIDBEGIN_TIMEOUT;
                
                if(!DcamSdk.DcamFireTrigger(pHandle)) {
                    Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_firetrigger()"});
                }
                else if(CaptureFrame(ref dwEvent)) {
                    IsliveFinished = true;
                    continue;
                }

                // Reached on a trigger or capture failure; the return value of GrabErrorHandling
                // is not used here, so every error ends the run the same way.
                GrabErrorHandling(dwEvent, ref lost_capture_counter);
                IsliveFinished = true;
            }
        }

        /// <summary>
        /// Internal-trigger thread body: each wake starts a sequence capture and reports frames
        /// until a stop condition. It then idles the device, marks the run finished and rebuilds
        /// the buffer queue. If AcquisitionStart fails, the run still ends with IsliveFinished set.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        void GrabThreadInternal() {
            Thread.CurrentThread.Name = "DCAMGrabberThreadInternal: Ch " + nId.ToString() + " CameraNum " + this.cameraDeviceNumber.ToString();

            while(WaitHandle.WaitAny(autoEventArray) != DCAM_THREAD_COMMAND.EXIT) {
                if(AcquisitionStart()) {
                    int lost_capture_counter = 0;
                    uint dwEvent = DCAM_EVENT_VALUE.FRAMEEND_OCCURRED;
                    // The loop stops when the handle is zero, when GrabStop asks for a cancel, on
                    // overflow, when GrabErrorHandling returns false, or after the frame of a
                    // single-frame grab. Timeout and lost-frame errors keep it running.
                    while(pHandle != IntPtr.Zero && !IsLiveCancel) {
                        bool isbufferoverflow;
                        if(!CaptureFrameInternal(ref dwEvent, out isbufferoverflow, Thread.CurrentThread.Name)) {
                            if(isbufferoverflow) { //image lost
                                ProviderBase<object>.WriteTraceLog("frame skipped in bufferoverflow");
                                Callback(DCAM_EVENT_VALUE.STOP);
                                break;
                            }
                            else {
                                if(GrabErrorHandling(dwEvent, ref lost_capture_counter)) {
                                    continue;
                                }
                                else {
                                    break;
                                }
                            }
                        }
                        // Reached only after a successful capture, so a single-frame grab ends
                        // once frames were delivered, possibly several from one catch-up call.
                        if(!islive) {
                            break;
                        }
                    }
                    // Idles the device after every run so the next AcquisitionStart finds it ready
                    // rather than BUSY.
                    if(!DcamSdk.DcamIdle(pHandle)) {
                        Provider.Current.WriteLog(new TraceLog { Information = "Error: dcam_idle()"});
                    }
                }

                // IsliveFinished releases a waiting GrabStop; the queue rebuild puts buffer ids
                // back to 0..bufcount-1 for the next run.
                IsliveFinished = true;
                ResetBufferQueue();
            }
        }

        /// <summary>
        /// Logs the event and the SDK's last error, then decides whether the caller should keep
        /// capturing. Timeout returns true after a TIMEOUT callback. Lost or missing frames also
        /// return true and add one to lostcounter. Abort, invalid handle and any other error return
        /// false.
        /// </summary>
        bool GrabErrorHandling(uint dwEvent, ref int lostcounter) {
            WriteDcamEventToLog("Error: ", dwEvent, this.cameraDeviceNumber);
            StringBuilder buf = new StringBuilder(256);
            DCAMERR error = DcamSdk.DcamGetLastError(pHandle, buf);
            Provider.Current.WriteLog(new TraceLog { Information = "Error: errCode: " + error.ToString() + ", errMessage: " + buf });
            if(error == (DCAMERR.TIMEOUT)) {
                Provider.Current.WriteLog(new TraceLog { Information = "Error: DCAMERR_TIMEOUT" });
                Callback(DCAM_EVENT_VALUE.TIMEOUT);

                return true; 
            }
            else if (error == DCAMERR.LOSTFRAME || error == DCAMERR.MISSINGFRAME_TROUBLE) 
                {
                    ++lostcounter;
                    Provider.Current.WriteLog(new TraceLog { Information = "Error: DCAMERR_LOSTFRAME | Error: DCAMERR_MISSINGFRAME_TROUBLE lostcount: "+ lostcounter });
                    // Lost frames are reported to the callback with the same TIMEOUT value as a
                    // real timeout.
                    Callback(DCAM_EVENT_VALUE.TIMEOUT);
                    return true;
                }
                else if(error == DCAMERR.ABORT || error == DCAMERR.INVALIDHANDLE) {
                return false;
            }
            Provider.Current.WriteLog(new TraceLog { Information = "Error: NOT ( DCAMERR_TIMEOUT || DCAMERR_LOSTFRAME || DCAMERR_ABORT || DCAMERR_INVALIDHANDLE )" });
             return false;
        }
        #endregion
        #endregion
        #region Common
        /// <summary>
        /// True only when every bit of dwEvent is set in src: mask 0b0110 with src 0b0111 is true,
        /// with src 0b0100 false.
        /// </summary>
        static bool GetEventStatus(uint src, uint dwEvent) {
            src &= dwEvent;
            if(src == dwEvent) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Converts the raw event to its DCAM_EVENT name for the log; a value with no matching
        /// member prints as a number.
        /// </summary>
        static void WriteDcamEventToLog(string infomation, uint dwEvent, int cameraNumber) {
            DCAM_EVENT dcamEvent = (DCAM_EVENT)Enum.ToObject(typeof(DCAM_EVENT), dwEvent);
            Provider.Current.WriteLog(new TraceLog { 
                Information = $"DCAM_EVENT NAME: {infomation}{dcamEvent} dwEventValue: {dwEvent} cameraNumber: {cameraNumber}" 
            });
        }
        #endregion
    }
}
