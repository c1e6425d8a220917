/*
 * Drives one acquisition channel of an Andor SDK3 camera. It reads the trigger mode, has an
 * IDataManageable allocate the frame buffers, and runs a background task that waits for filled
 * buffers, copies each frame into a ushort array and reports progress through Callback.
 * CreateGrabberThread must run first: it picks GrabThread for Software trigger or
 * GrabThreadInternal for Internal trigger and starts the task. The task then sleeps until
 * GrabStart signals autoNewItemEvent or ExitGrabberThread signals exitThreadEvent. GrapStop and
 * the live flags, guarded by syncObj, let a caller thread cancel the task and wait for it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
using System.Runtime.InteropServices;


namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    internal class Channel
    {
        /// <summary>
        /// 録画/停止等のコールバック
        /// </summary>
        public CallBackDelegate Callback;

        private int nId;
        private int handle;
        private Task grabberTask;
        private CancellationTokenSource grabberTaskCanceller;
        private ManualResetEvent abortGrabEvent;
        private ManualResetEvent exitThreadEvent;
        private AutoResetEvent autoNewItemEvent;
        /// <summary>
        /// Index 0 wakes the task for a grab and index 1 tells it to exit; both grab loops treat a
        /// WaitAny result of 1 as the end of the task.
        /// </summary>
        private WaitHandle[] autoEventArray;
        /// <summary>
        /// Used by every WaitBuffer call in the grab loops. CreateGrabberThread resets it to 1000
        /// ms only when isInit is true, so a value from SetGrabTimeOut survives a rebuild started
        /// by ResumeCapturing.
        /// </summary>
        private uint timeOut_ms;
        private int nInputNum;
        private int imageWidth, imageHeight;
        private int aoiStride;
        /// <summary>
        /// True for continuous grabbing started by GrabStart() and false for the single frame of
        /// GrabStart(int).
        /// </summary>
        private bool islive;
        private bool isliveCancel;
        private bool isliveFinished;
        /// <summary>
        /// Trigger mode the current task was built for, "Software" or "Internal"; ResumeCapturing
        /// compares it with the camera's present mode.
        /// </summary>
        private string acqMode;
        private bool isMetadataEnabled;
        /// <summary>
        /// Ticks per second of the camera timestamp clock, read at each AcquisitionStart while
        /// metadata is on.
        /// </summary>
        private int TimeStampClockFrecuency;
        /// <summary>
        /// Clock value read right after the reset; DoAfterGrabed rejects frames whose clock is
        /// smaller than this.
        /// </summary>
        private Int64 timeStampClockAfterReseted;
        /// <summary>
        /// Wall-clock time taken at the reset; each frame time is this value plus clock ticks
        /// converted to seconds.
        /// </summary>
        private DateTime CameraClockResetDate = DateTime.MinValue;
        private DateTime actualImageTimeStamp;
        private object syncObj = new object();

        private int imageSize;
        /// <summary>
        /// Latest copied frame, width*height pixels row by row without stride padding; DataUtil
        /// assigns a new array on every frame.
        /// </summary>
        private ushort[] actuaImageData;
        private IDataManageable datamanager;
        /// <summary>
        /// Number of frame buffers handed to the camera; the constructor argument overwrites this
        /// default.
        /// </summary>
        private int bufcount = 5; //確保するバッファ数


        /// <summary>
        /// Attempts per frame before a grab loop gives up; each attempt after the first rebuilds
        /// the buffers.
        /// </summary>
        private const int MaxTryTriggerCount = 3;


        /// <summary>
        /// The events created here are replaced by CreateGrabberThread, except abortGrabEvent. The
        /// data manager is chosen once: the IPC variant maps buffers shared through memory-mapped
        /// files, and the other allocates them in this process.
        /// </summary>
        public Channel(int handle, int nid, int bufcount)
        {
            this.handle = handle;
            nId = nid;

            autoNewItemEvent = new AutoResetEvent(false);
            exitThreadEvent = new ManualResetEvent(false);
            abortGrabEvent = new ManualResetEvent(false);

            autoEventArray = new WaitHandle[2];
            autoEventArray[0] = autoNewItemEvent;
            autoEventArray[1] = exitThreadEvent;

            if (AtCoreWrapper.IsIPC)
            {
                datamanager = new DataManagerIPC();
            }
            else
            {
                datamanager = new DataManager(true);
            }

            this.bufcount = bufcount;
        }

        public void CreateGrabberThread(bool isInit = true)
        {
            if (isInit)
            {
                timeOut_ms = 1000;
            }

            // Waits for the old task only when it has already been told to exit and this call does
            // not come from that task. ResumeCapturing can run inside the grab loop, and a task
            // waiting on itself would never return.
            if (grabberTask != null && exitThreadEvent.WaitOne(0) && Task.CurrentId != grabberTask.Id)
            {
                try
                {
                    // A fault in the old task surfaces as an AggregateException; it is ignored so
                    // that a new task can still start.
                    grabberTask.Wait();
                }
                catch (AggregateException)
                {
                }
            }

            // Fresh signals for the new task so it neither exits nor grabs at once; a previous
            // task keeps its own signals.
            exitThreadEvent = new ManualResetEvent(false);
            autoNewItemEvent = new AutoResetEvent(false);
            autoEventArray = new WaitHandle[] { autoNewItemEvent, exitThreadEvent };

            Action grabThread;

            System.Text.StringBuilder triggerType = new System.Text.StringBuilder(256);
            if (AtCoreWrapper.GetEnumString(handle, "TriggerMode", triggerType) != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: CreateGrabberThread() get trigger mode");
                return;
            }

            // Software trigger grabs each frame on demand with a SoftwareTrigger command and no
            // metadata. Internal trigger lets the camera run freely, starts acquisition for each
            // grab, and turns metadata on so frames carry a timestamp. Any other mode returns
            // without starting a task.
            string ttype = triggerType.ToString();
            bool bSequence = false;
            bool enableMetadata = false;
            if (ttype == "Software")
            {
                acqMode = ttype;
                bSequence = false;
                enableMetadata = false;

                grabThread = GrabThread;
            }
            else if (ttype == "Internal")
            {
                acqMode = ttype;
                bSequence = true;
                enableMetadata = true;

                grabThread = GrabThreadInternal;
            }
            else
            {
                ProviderBase<int>.WriteTraceLog("Error: CreateGrabberThread() get trigger mode");
                return;
            }

            // Enable Metadata for getting timestamp in Internal mode
            if (AtCoreWrapper.SetBool(handle, "MetadataEnable", enableMetadata) != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: MetadataEnable set");
            }

            // The value actually in force is read back because the set may fail; AcquisitionStart
            // and DoAfterGrabed follow this value, not the requested one. Failures are only
            // logged.
            if (AtCoreWrapper.GetBool(handle, "MetadataEnable", out isMetadataEnabled) != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: MetadataEnable get");
            }

            // Must come after the metadata setting: for Software trigger, StartCapturing calls
            // AcquisitionStart right away, and that reads IsMetadataEnabled.
            if (StartCapturing(bSequence, 1) == false)
            {
                ProviderBase<int>.WriteTraceLog("Error: CreateGrabberThread() start capturing");
                return;
            }

            // A fresh token source replaces the one that ExitGrabberThread disposed.
            grabberTaskCanceller = new CancellationTokenSource();
            grabberTask = Task.Factory.StartNew(grabThread, grabberTaskCanceller.Token);
        }

        /// <summary>
        /// Setting exitThreadEvent makes WaitAny in the grab loop return 1, which ends the task the
        /// next time it waits; a task busy with a grab finishes that grab first. Cancelling the
        /// token only stops a task that has not begun running. Because the token source is disposed
        /// here, the next call must follow a CreateGrabberThread.
        /// </summary>
        public void ExitGrabberThread()
        {
            abortGrabEvent.Set();
            exitThreadEvent.Set();
            grabberTaskCanceller.Cancel();
            grabberTaskCanceller.Dispose();
        }

        /// <summary>
        /// Requests one frame. Only nInputNum 1 passes the range check; 0 or 2 returns Failure
        /// without waking the task. The flags are reset before the Set so the task sees the new
        /// values when it wakes.
        /// </summary>
        public EErrorCode GrabStart(int nInputNum)
        {
            islive = false;
            IsLiveCancel = false;
            IsliveFinished = false;
            this.nInputNum = nInputNum;
            if (0 < nInputNum && nInputNum < (int)2)
            {
                autoNewItemEvent.Set();
                return EErrorCode.Success;
            }
            return EErrorCode.Failure;
        }

        /// <summary>
        /// Locked because the grab task and the caller thread read and write these flags at the
        /// same time.
        /// </summary>
        private bool IsLiveCancel
        {
            get { lock (syncObj) { return isliveCancel; } }
            set { lock (syncObj) { isliveCancel = value; } }
        }

        private bool IsliveFinished
        {
            get { lock (syncObj) { return isliveFinished; } }
            set { lock (syncObj) { isliveFinished = value; } }
        }

        /// <summary>
        /// Requests continuous grabbing. With Internal trigger, the task keeps reading frames until
        /// GrapStop sets the cancel flag; with Software trigger, each Set still yields a single
        /// frame.
        /// </summary>
        public EErrorCode GrabStart()
        {
            islive = true;
            IsLiveCancel = false;
            IsliveFinished = false;
            autoNewItemEvent.Set();
            return EErrorCode.Success;
        }

        /// <summary>
        /// Blocks until the grab thread reports it has finished, or until the grab task has
        /// completed.
        /// </summary>
        public EErrorCode GrapStop()
        {
            // Only live grabbing waits; a single-frame grab returns at once. The loop polls every
            // millisecond and also ends once the task has completed, so a task that has already
            // exited does not hold the caller.
            if (islive)
            {
                IsLiveCancel = true;

                while (IsliveFinished == false && grabberTask != null && !grabberTask.IsCompleted)
                {
                    Thread.Sleep(1);
                }
            }
            return EErrorCode.Success;
        }

        public EErrorCode SetGrabTimeOut(int arg_ms)
        {
            timeOut_ms = (uint)arg_ms;
            return EErrorCode.Success;
        }

        /// <summary>
        /// Reads the frame geometry from the camera, then hands a fresh set of buffers to the
        /// camera. Only 2 bytes per pixel is accepted, because frames are copied into ushort. When
        /// bSequence is true (Internal trigger), acquisition stays stopped because
        /// GrabThreadInternal starts it for each grab; when false, acquisition starts here.
        /// </summary>
        private bool StartCapturing(bool bSequence, int nInputNum)
        {
            int tmp;
            if (AtCoreWrapper.GetInt(handle, "ImageSizeBytes", out tmp) != AtCoreWrapper.AT_SUCCESS)
            {
                return false;
            }
            imageSize = tmp;

            if (AtCoreWrapper.GetInt(handle, "AOIWidth", out imageWidth) != AtCoreWrapper.AT_SUCCESS)
            {
                return false;
            }

            if (AtCoreWrapper.GetInt(handle, "AOIHeight", out imageHeight) != AtCoreWrapper.AT_SUCCESS)
            {
                return false;
            }

            if (AtCoreWrapper.GetInt(handle, "AOIStride", out aoiStride) != AtCoreWrapper.AT_SUCCESS)
            {
                return false;
            }

            double BytesPerPixel = 0;
            if (AtCoreWrapper.GetFloat(handle, "BytesPerPixel", ref BytesPerPixel) != AtCoreWrapper.AT_SUCCESS)
            {
                return false;
            }

            if ((int)BytesPerPixel != 2)
            {
                return false;
            }

            // Sized width*height, so a 640x480 AOI gives 307200 elements; the stride padding and
            // metadata in the imageSize-byte raw buffer are not copied.
            actuaImageData = new ushort[imageWidth * imageHeight];

            if (datamanager.CreateBuffers(handle, imageSize, this.bufcount) == false)
            {
                ProviderBase<int>.WriteTraceLog("Error: CreateBuffers");
                return false;
            }


            if (bSequence == false)
            {
                if (!AcquisitionStart())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With metadata on, it resets the camera timestamp clock and pairs the clock value just
        /// after the reset with the current wall-clock time, so later frame clocks can be mapped to
        /// DateTime. Any SDK failure returns false before acquisition starts.
        /// </summary>
        private bool AcquisitionStart()
        {
            if (IsMetadataEnabled)
            {
                TimeStampClockFrecuency = 0;
                if (AtCoreWrapper.GetInt(handle, "TimestampClockFrequency", out TimeStampClockFrecuency) != AtCoreWrapper.AT_SUCCESS)
                {
                    ProviderBase<int>.WriteTraceLog("Error: AcuisitionStart get TimestampClockFrequency");
                    return false;
                }

                if (AtCoreWrapper.Command(handle, "TimestampClockReset") != AtCoreWrapper.AT_SUCCESS)
                {
                    ProviderBase<int>.WriteTraceLog("Error: AcuisitionStart get TimestampClockReset");
                    return false;
                }

                timeStampClockAfterReseted = 0;
                if (AtCoreWrapper.GetInt64(handle, "TimestampClock", out timeStampClockAfterReseted) != AtCoreWrapper.AT_SUCCESS)
                {
                    ProviderBase<int>.WriteTraceLog("Error: AcuisitionStart get TimestampClock");
                    return false;
                }

                actualImageTimeStamp = DateTime.MinValue;

                CameraClockResetDate = DateTime.Now;
            }

            if (AtCoreWrapper.Command(handle, "AcquisitionStart") != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: AcuisitionStart");
                return false;
            }

            // Each call therefore costs at least 100 ms, including every retry in the grab loops.
            Thread.Sleep(100);

            return true;
        }

        /// <summary>
        /// Stops acquisition, flushes the queued buffers and frees them; after this, the data
        /// manager's Checker is null until StartCapturing runs again. In Internal mode the stop is
        /// skipped here, because GrabThreadInternal issues AcquisitionStop itself before calling
        /// this method.
        /// </summary>
        public EErrorCode SuspendCapturing()
        {
            if (acqMode != "Internal")
            {
                if (AtCoreWrapper.Command(handle, "AcquisitionStop") != AtCoreWrapper.AT_SUCCESS)
                {
                    return EErrorCode.Failure;
                }
            }

            if (AtCoreWrapper.Flush(handle) != AtCoreWrapper.AT_SUCCESS)
            {
                return EErrorCode.Failure;
            }

            datamanager.DeleteBuffers();
            return EErrorCode.Success;
        }


        public bool IsMetadataEnabled
        {
            get { return isMetadataEnabled; }
        }

        public DateTime ActualImageTimeStamp
        {
            get { return actualImageTimeStamp; }
        }


        /// <summary>
        /// Rebuilds capture after SuspendCapturing. If the camera's trigger mode no longer matches
        /// acqMode, the task is torn down and recreated with the current timeout kept. Otherwise
        /// only the buffers are recreated, and for Software trigger acquisition restarts. An
        /// unknown mode or a failed read returns Failure.
        /// </summary>
        public EErrorCode ResumeCapturing()
        {
            System.Text.StringBuilder type = new System.Text.StringBuilder(256);
            if (AtCoreWrapper.GetEnumString(handle, "TriggerMode", type) == AtCoreWrapper.AT_SUCCESS)
            {
                string triggerType = type.ToString();
                bool bInternal = false;

                if (triggerType == "Software")
                {
                    bInternal = false;
                }
                else if (triggerType == "Internal")
                {
                    bInternal = true;
                }
                else
                {
                    return EErrorCode.Failure;
                }

                if (acqMode != triggerType)
                {
                    // Re-create GrabberThread As Something has occured
                    IsLiveCancel = true;
                    // The cancel flag set just before makes a running Internal-trigger burst in
                    // the old task stop at its next check.
                    ExitGrabberThread();
                    CreateGrabberThread(false);
                }
                else if (!StartCapturing(bInternal, 1))
                {
                    return EErrorCode.Failure;
                }
                acqMode = triggerType;


                return EErrorCode.Success;
            }

            return EErrorCode.Failure;
        }

        /// <summary>
        /// Task body for Internal trigger. Each wake starts acquisition and reads frames until
        /// cancelled, or after one frame when not live; it then stops acquisition, sets
        /// IsliveFinished and waits again. A failed trigger cycle ends only the burst, so the task
        /// stays alive for the next GrabStart; a failed frame check ends the task.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, UnmanagedCode = true)]
        private void GrabThreadInternal()
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "AndorSDK3 GrabberThread: Ch " + nId.ToString();
            }
            // The events are captured once, so this task keeps listening to the signals it started
            // with even after CreateGrabberThread swaps in new ones.
            WaitHandle[] events = autoEventArray;
            int nWait;
            while ((nWait = WaitHandle.WaitAny(events)) != (int)1)
            {
                bool isAcquiring = AcquisitionStart();

                while (isAcquiring && !IsLiveCancel)
                {
                    long BufferAddr = 0;
                    int BufferSize = 0;
                    int result = int.MinValue;

                    // Retry trace: on a timeout, the loop stops acquisition and frees the buffers.
                    // The next pass restarts acquisition and calls ResumeCapturing to rebuild the
                    // buffers, which also recreates the task if the trigger mode changed. After
                    // three timeouts, result is still not success and the burst ends.
                    for (int iterTry = 0; iterTry < MaxTryTriggerCount; ++iterTry)
                    {
                        BufferAddr = 0;
                        BufferSize = 0;
                        result = int.MinValue;

                        if (iterTry > 0)
                        {
                            if (!AcquisitionStart())
                            {
                                isAcquiring = false;
                                break;
                            }

                            ResumeCapturing();

                            ProviderBase<int>.WriteTraceLog("InternalTrigger Retry Count " + iterTry .ToString());
                        }


                        result = AtCoreWrapper.WaitBuffer(handle, out BufferAddr, ref BufferSize, timeOut_ms);
                        if (result == AtCoreWrapper.AT_SUCCESS)
                        {
                            break;
                        }

                        if (AtCoreWrapper.Command(handle, "AcquisitionStop") != AtCoreWrapper.AT_SUCCESS)
                        {
                            ProviderBase<int>.WriteTraceLog("Error: AcuisitionStop");
                            isAcquiring = false;
                            break;
                        }

                        SuspendCapturing();
                    }

                    if (!isAcquiring)
                    {
                        break;
                    }

                    if (result != AtCoreWrapper.AT_SUCCESS)
                    {
                        ProviderBase<int>.WriteTraceLog("Error: Wait Buffer");
                        isAcquiring = false;
                        break;
                    }

                    if (!DoAfterGrabed(BufferAddr, BufferSize))
                    {
                        return;
                    }

                    // A single-frame grab takes exactly one frame per GrabStart(int).
                    if (!islive)
                    {
                        break;
                    }
                }

                if (isAcquiring)
                {
                    if (AtCoreWrapper.Command(handle, "AcquisitionStop") != AtCoreWrapper.AT_SUCCESS)
                    {
                        ProviderBase<int>.WriteTraceLog("Error: AcuisitionStop");
                    }
                }

                IsliveFinished = true;
            }
        }

        /// <summary>
        /// Task body for Software trigger: each wake sends one SoftwareTrigger and waits for its
        /// buffer, retrying up to three times with ResumeCapturing rebuilding buffers between
        /// tries. Unlike the Internal loop, a failed trigger, wait or frame check returns and ends
        /// the task, so a later GrabStart has nothing to wake until CreateGrabberThread runs again.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, UnmanagedCode = true)]
        private void GrabThread()
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "AndorSDK3 GrabberThread: Ch " + nId.ToString();
            }
            WaitHandle[] events = autoEventArray;
            int nWait;
            while ((nWait = WaitHandle.WaitAny(events)) != (int)1)
            {
                long BufferAddr = 0;
                int BufferSize = 0;
                int result = int.MinValue;
                for (int iterTry = 0; iterTry < MaxTryTriggerCount; ++iterTry)
                {
                    BufferAddr = 0;
                    BufferSize = 0;
                    result = int.MinValue;

                    if (iterTry > 0)
                    {
                        ResumeCapturing();

                        ProviderBase<int>.WriteTraceLog("SoftwareTrigger Retry Count " + iterTry.ToString());
                    }

                    if (AtCoreWrapper.Command(handle, "SoftwareTrigger") != AtCoreWrapper.AT_SUCCESS)
                    {
                        ProviderBase<int>.WriteTraceLog("Error: SoftwareTrigger");
                        return;
                    }

                    result = AtCoreWrapper.WaitBuffer(handle, out BufferAddr, ref BufferSize, timeOut_ms);
                    if (result == AtCoreWrapper.AT_SUCCESS)
                    {
                        break;
                    }

                    SuspendCapturing();
                }

                if (result != AtCoreWrapper.AT_SUCCESS)
                {
                    ProviderBase<int>.WriteTraceLog("Error: Wait Buffer");
                    return;
                }

                if (!DoAfterGrabed(BufferAddr, BufferSize))
                {
                    return;
                }

                // Set after every frame, so GrapStop in live mode returns once the current frame
                // is done.
                IsliveFinished = true;
            }
        }

        /// <summary>
        /// Handles one returned buffer. It checks that the buffer is the oldest queued one, queues
        /// it again at once so the camera keeps a full set, and rotates the checker to match the
        /// new queue order. It then copies the frame and converts its timestamp, returning false on
        /// any mismatch so the caller stops.
        /// </summary>
        private bool DoAfterGrabed(long addr, int bufSize)
        {
            // Buffers come back in the order they were queued; an address other than the checker's
            // first means the two orders have drifted apart, and the list of queued addresses is
            // logged.
            if (datamanager.Checker.IsFirstData(addr) == false)
            {
                ProviderBase<int>.WriteTraceLog(
                    "Error: Check data #Current Addr: " + addr.ToString() + 
                    " #Checker Dump: " + String.Join(",", datamanager.Checker.Dump));

                return false;
            }

            Callback(1);


            if (AtCoreWrapper.QueueBuffer(handle, addr, bufSize) != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: QueueBuffer");
                return false;
            }

            // The rotation mirrors the requeue: with queue order [A, B, C], returning A and
            // queueing it again gives [B, C, A].
            datamanager.Checker.MoveFirstToLast();

            Int64 timeStampClock = 0;

            if (datamanager.GetActualImage(addr, bufSize, imageWidth, imageHeight, aoiStride,
                                            ref actuaImageData, IsMetadataEnabled, ref timeStampClock) == false)
            {
                ProviderBase<int>.WriteTraceLog("Error: buffer pointer incorrect from AT_WaitBuffer");
                return false;
            }

            double actualTime;
            if (IsMetadataEnabled == true)
            {
                // A clock below the value read after the reset cannot be placed after
                // CameraClockResetDate.
                if (timeStampClock < timeStampClockAfterReseted)
                {
                    ProviderBase<int>.WriteTraceLog("Error: timestampClock less than timeStampClockAfterReseted");
                    return false;
                }

                // タイムスタンプ時間は小数点第三位までの値のみ必要 誤差次第では変わるかもしれない
                actualTime = Math.Round((double)timeStampClock / (double)TimeStampClockFrecuency, 3, MidpointRounding.AwayFromZero);
                actualImageTimeStamp = CameraClockResetDate + TimeSpan.FromSeconds(actualTime);
            }

            Callback(2);

            return true;
        }

        /// <summary>
        /// テストプレビュー用の関数 一回のみ評価関数を呼び出す
        /// </summary>
        public void ExecTestPreview()
        {
            // Runs one Software-trigger cycle outside the grab task, using a local 5000 ms timeout
            // that hides the field of the same name. It checks and requeues the returned buffer
            // but copies no image and calls no Callback, then frees the buffers through
            // SuspendCapturing. A StartCapturing failure is only logged, and the trigger is still
            // sent.
            ProviderBase<int>.WriteTraceLog("TestPreviewRun() - Start");
            const uint timeOut_ms = 5000;

            if (StartCapturing(false, 1) == false)
            {
                ProviderBase<int>.WriteTraceLog("Error: StartCapturing");
            }

            long BufferAddr = 0;
            int BufferSize = 0;
            int result = int.MinValue;
            for (int iterTry = 0; iterTry < MaxTryTriggerCount; ++iterTry)
            {
                if (AtCoreWrapper.Command(handle, "SoftwareTrigger") != AtCoreWrapper.AT_SUCCESS)
                {
                    ProviderBase<int>.WriteTraceLog("Error: SoftwareTrigger");
                    return;
                }

                BufferAddr = 0;
                BufferSize = 0;
                result = int.MinValue;

                result = AtCoreWrapper.WaitBuffer(handle, out BufferAddr, ref BufferSize, timeOut_ms);
                if (result == AtCoreWrapper.AT_SUCCESS)
                {
                    break;
                }
                SuspendCapturing();
            }
            if (result != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: Wait Buffer");
                return;
            }

            if (datamanager.Checker.IsFirstData(BufferAddr) == false)
            {
                ProviderBase<int>.WriteTraceLog(
                    "Error: Check data #Current Addr: " + BufferAddr.ToString() +
                    " #Checker Dump: " + String.Join(",", datamanager.Checker.Dump));
                return;
            }

            if (AtCoreWrapper.QueueBuffer(handle, BufferAddr, BufferSize) != AtCoreWrapper.AT_SUCCESS)
            {
                ProviderBase<int>.WriteTraceLog("Error: QueueBuffer");
                return;
            }

            SuspendCapturing();

            ProviderBase<int>.WriteTraceLog("TestPreviewRun() - End");
        }

        /// <summary>
        /// Handle of the pinned frame array; LockData and UnLockData must be called in pairs.
        /// </summary>
        private GCHandle gch;

        /// <summary>
        /// Pins the current frame array and returns the address of its first pixel. DataUtil
        /// assigns a new array on every frame, so the pointer keeps showing the frame that was
        /// current at lock time, and that array stays pinned until UnLockData.
        /// </summary>
        public void LockData(ref IntPtr ptr)
        {
            gch = GCHandle.Alloc(actuaImageData, GCHandleType.Pinned);
            ptr = Marshal.UnsafeAddrOfPinnedArrayElement(actuaImageData, 0);
        }

        public void UnLockData()
        {
            // The IsAllocated check stops a second free, or a free before any lock.
            if (gch != null && gch.IsAllocated == true)
            {
                gch.Free();
            }
        }
    }
}
