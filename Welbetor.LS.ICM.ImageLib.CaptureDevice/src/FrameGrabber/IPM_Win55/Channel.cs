/*
 * Drives one channel of a frame grabber through a dedicated high-priority thread. The thread
 * sleeps until GrabStart signals a request, then arms the driver's frame-start and frame-end
 * notifications, starts the grabber and a manual trigger, and reports progress through callback
 * with 1 for started and 2 for finished. In continuous mode it repeats until cancelled, and each
 * session ends with GrabStop. nId selects which of the two driver call sets (A for 0, B for 1) the
 * cancel paths use. IpmMemory holds the pinned user-memory table handed to the driver.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Welbetor.LS.ICM.FrameWorkService;
using System.Security.Permissions;
using static Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55.IPM_Win55;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55
{
  internal class Channel
  {
    private const int GRAB_TIMEOUT_MS = 1000;
    private const int WAIT_EVENT_TIMEOUT_MS = 1000;

    public CallBackDelegate callback = null;
    public uint ulEvent = new uint();
    public bool isOpen = false;
    public IPMCAMCONFIG camConfig;
    public IPMFRAMEINFO frameInfo;
    public IPMCLPAR clPar = new IPMCLPAR();
    public int nId = new int();

    public IPMCAMCONFIG camConfigDefault = new IPMCAMCONFIG();
    public IPMFRAMEINFO frameInfoDefault = new IPMFRAMEINFO();

    private Thread grabberThread;
    private ManualResetEvent frameStartEvent = null;
    private ManualResetEvent frameEndEvent = null;
    private ManualResetEvent exitThreadEvent = null;
    private AutoResetEvent autoNewItemEvent = null;
    private WaitHandle[] autoEventArray = null;

    private int nTimeOut = 0;
    private int nWaitEventTimeOut = 0;

    private int nInputNum = 0;
    private bool grabCancelFlg = false;
    private bool isContinue = false;
    private IntPtr pHandle;

    private IpmMemory memory;

    /// <summary>
    /// Starts with a 640x480 camera of one byte (8 bits) per pixel. The frame and image sizes are
    /// copied from camConfig, so both describe the full sensor area.
    /// </summary>
    public Channel(IntPtr pHandle, IpmMemory memory)
    {

      this.pHandle = pHandle;
      this.memory = memory;
      camConfig = new IPMCAMCONFIG();
      frameInfo = new IPMFRAMEINFO();
      clPar = new IPMCLPAR();

      autoNewItemEvent = new AutoResetEvent(false);
      exitThreadEvent = new ManualResetEvent(false);

      // The order matters: GrabThread treats WaitAny returning 1 as the exit request. If both
      // events are set, WaitAny reports the lower index, so a pending grab is served before the
      // exit.
      autoEventArray = new WaitHandle[2];
      autoEventArray[0] = autoNewItemEvent;
      autoEventArray[1] = exitThreadEvent;

      frameEndEvent = new ManualResetEvent(false);
      frameStartEvent = new ManualResetEvent(false);

      //デフォルト値設定
      camConfig.HCNT = 640;
      camConfig.VCNT = 480;
      camConfig.DCLK = 6;
      camConfig.DPOS = 3;
      camConfig.OCLK = 6;
      camConfig.AORL = 1;
      camConfig.VMODE = 1;
      frameInfo.XSIZE = camConfig.HCNT;
      frameInfo.YSIZE = camConfig.VCNT;
      frameInfo.PIXBYTE = 1;
      frameInfo.PIXBIT = 8;
      frameInfo.XIMAGE = camConfig.HCNT;
      frameInfo .YIMAGE = camConfig.VCNT;

    }

    /// <summary>
    /// Resets both timeouts to 1000 ms. A value from SetGrabTimeOut that was set before this call
    /// is overwritten, so call SetGrabTimeOut afterwards.
    /// </summary>
    public void CreateGrabberThread()
    {
      nTimeOut = GRAB_TIMEOUT_MS;
      nWaitEventTimeOut = WAIT_EVENT_TIMEOUT_MS;
      exitThreadEvent.Reset();
      autoNewItemEvent.Reset();
      grabberThread = new Thread(new ThreadStart(GrabThread));
      grabberThread.Name = "IPMGrabberThread: Ch" + nId;
      grabberThread.Priority = ThreadPriority.Highest;
      grabberThread.Start();
    }

    /// <summary>
    /// The thread sees the exit event only while idle in WaitAny or at the end of an inner pass. A
    /// grab still in progress can take longer than the 1000 ms Join, and Join then returns without
    /// the thread having ended.
    /// </summary>
    public void ExitGrabberThread()
    {

      grabCancelFlg = true;
      exitThreadEvent.Set();
      grabberThread.Join(GRAB_TIMEOUT_MS);
      
    }

    /// <summary>
    /// Values 0 and 1 request a single pass and values above 1 request continuous passes. A
    /// negative value returns 0 and leaves the thread idle; otherwise 1 is returned. For example, 3
    /// makes each pass ask the driver for 3 frames with a grab timeout of 3 × nTimeOut.
    /// </summary>
    public int GrabStart(int nInputNum)
    {

      this.nInputNum = nInputNum;
      if (0 <= nInputNum && nInputNum <= 1)
      {
        isContinue = false;
      }
      else if (nInputNum > 1)
      {
        isContinue = true;
      }
      else
      {
        return 0;
      }
      grabCancelFlg = false;

      autoNewItemEvent.Set();

      return 1;
    }
    /// <summary>
    /// Continuous grabbing of one frame per pass, repeated until GrabStop or exit.
    /// </summary>
    public int GrabStart()
    {

      this.nInputNum = 1;
      isContinue = true;
      grabCancelFlg = false;
      autoNewItemEvent.Set();
      return 1;
    }
    /// <summary>
    /// Adds a fixed 1000 ms margin. For example, 500 gives 1500 ms for both the driver timeout per
    /// frame and each event wait.
    /// </summary>
    public int SetGrabTimeOut(int timeOut_ms)
    {
      nTimeOut = timeOut_ms + GRAB_TIMEOUT_MS;
      nWaitEventTimeOut = timeOut_ms + WAIT_EVENT_TIMEOUT_MS;
      return 1;

    }

    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    private unsafe void GrabThread()
    {

      uint count = 0;
      try
      {

        while (true)
        {
          // Blocks with no timeout until either a grab request or the exit event arrives.
          if (WaitHandle.WaitAny(autoEventArray) == 1)
            break;

          while (true)
          {
            frameStartEvent.Reset();
            var state = new byte[1];
            // Each Overlapped carries the handle of its event and a completion callback that sets
            // the same event. The driver reports back through these, and the events are reset
            // first so that an earlier pass cannot satisfy the waits.
            var overlapped1 = new Overlapped(0, 0, frameStartEvent.SafeWaitHandle.DangerousGetHandle(), null);
            var iocb1 = new IOCompletionCallback(FrameStartEventStateChangeCallback);
            var nativeOverlapped1 = overlapped1.Pack(iocb1, state);

            frameEndEvent.Reset();
            var overlapped2 = new Overlapped(0, 0, frameEndEvent.SafeWaitHandle.DangerousGetHandle(), null);
            var iocb2 = new IOCompletionCallback(FrameEndEventStateChangeCallback);
            var nativeOverlapped2 = overlapped2.Pack(iocb2, state);

            var frameInfoTable = frameInfo;
            var userMemory = memory.memoryTable;
            bool settled = false;

            // Arms the frame-start notification before the grabber starts, so the start of the
            // first frame is not missed.
            if (mgSetLineIntWaitEvent(pHandle, nativeOverlapped1) != 0)
            {
              Provider.Current.WriteLog(new TraceLog { Information = "IPM GrabThread Error in SetLineIntWaitEvent" });
              grabCancelFlg = false;
            }
            else
            {
              Thread.Sleep(2);
              if (mgGrabberStart(
                  pHandle,
                  ref frameInfoTable,
                  ref userMemory,
                  nativeOverlapped2,
                  0,
                  1,
                  (uint)nInputNum,
                  (uint)(nTimeOut * nInputNum),
                  System.IntPtr.Zero) != 0)
              {
                Provider.Current.WriteLog(new TraceLog { Information = "IPM GrabThread Error in GrabberStart" });
                grabCancelFlg = false;
              }
              else if (mgStartManualTrigger(pHandle, 1, 0) != 0)
              {
                Provider.Current.WriteLog(new TraceLog { Information = "IPM GrabThread Error in manualTrigger" });
                grabCancelFlg = false;
              }
              else
              {
                // On a start timeout the thread still waits for the end event. A grab that
                // finishes still reports 1 before 2, so listeners get both notices in order.
                bool start = frameStartEvent.WaitOne(nWaitEventTimeOut, grabCancelFlg);
                if (start)
                {
                  callback(1); // notify started
                }
                else
                {
                  Provider.Current.WriteLog(new TraceLog { Information = "IPM GrabThread Error in frameStartEvent.Wait" });
                  grabCancelFlg = false;
                  // even if failed to find rising edge, we shall go down the exposure process.
                }

                bool end = frameEndEvent.WaitOne(nWaitEventTimeOut, grabCancelFlg);
                if (end== false)
                { 
                  Provider.Current.WriteLog(new TraceLog { Information = "IPM GrabThread Error in frameEndEvent.Wait" });
                  grabCancelFlg = false;
                }
                else
                {
                  // A pass counts as settled only when both the start and the end were seen. Every
                  // other outcome cancels the driver's pending waits before the overlapped
                  // structures are freed.
                  settled = start;
                  if (start== false)
                  {
                    callback(1);
                  }
                  callback(2); // notify finished

                  count++;
                }
              }
            }

            if (!settled)
              CancelDriverWaits();
            Overlapped.Unpack(nativeOverlapped1);
            Overlapped.Free(nativeOverlapped1);
            Overlapped.Unpack(nativeOverlapped2);
            Overlapped.Free(nativeOverlapped2);
            // The inner loop stops after one pass unless isContinue is set, and earlier on a
            // cancel or exit request. GrabStop then marks the channel as stopped until the next
            // GrabStart.
            if (grabCancelFlg || isContinue == false || exitThreadEvent.WaitOne(0))
              break;
          } // end of while(true)

          GrabStop();
        }//end of while(true)

      }
      catch (Exception e)
      {

        Provider.Current.WriteLog(new HandledException { Information = "IPM GrabThread Exception", InnerException = e });

      }
    }
    /// <summary>
    /// Same cancel calls as GrabStop, but with results ignored and without changing the flags. Any
    /// nId other than 0 or 1 does nothing.
    /// </summary>
    private void CancelDriverWaits()
    {
      if (nId == 0)
      {
        mgGrabberCancel(pHandle);
        mgCancelLineIntWaitEvent(pHandle);
      }
      else if (nId == 1)
      {
        mgGrabberCancelB(pHandle);
        mgCancelLineIntWaitEventB(pHandle);
      }
    }
    /// <summary>
    /// Clearing isContinue and setting grabCancelFlg makes a running inner loop end after its
    /// current pass. Returns 1 only when both driver cancels succeed for channel 0 or 1. It returns
    /// 0 on the first failure or for any other nId.
    /// </summary>
    public int GrabStop()
    {
      isContinue = false;
      grabCancelFlg = true;
      if (nId == 0)
      {
        // FG A
        if (mgGrabberCancel(pHandle) != 0)
        {
          return 0;
        }
        if (mgCancelLineIntWaitEvent(pHandle) != 0)
        {
          return 0;
        }
      }
      else if (nId == 1)
      {
        // FG B
        if (mgGrabberCancelB(pHandle) != 0)
        {
          return 0;
        }
        if (mgCancelLineIntWaitEventB(pHandle) != 0)
        {
          return 0;
        }
      }
      else
      {
        return 0;
      }
      return 1;
    }
    /// <summary>
    /// Completion callback for the frame-start overlapped; it releases the thread's wait on
    /// frameStartEvent.
    /// </summary>
    [ComVisible(true)]
    unsafe public void FrameStartEventStateChangeCallback(
        uint errorCode,
        uint bytesTransferred,
        NativeOverlapped* overlapped)
    {
      frameStartEvent.Set();

    }
    /// <summary>
    /// Completion callback for the frame-end overlapped; it releases the thread's wait on
    /// frameEndEvent.
    /// </summary>
    [ComVisible(true)]
    unsafe public void FrameEndEventStateChangeCallback(
        uint errorCode,
        uint bytesTransferred,
        NativeOverlapped* overlapped)
    {


      frameEndEvent.Set();


    }
  }
  /// <summary>
  /// Holds the user-memory table passed by reference to the grabber on each pass, together with the
  /// image buffer pointer and allocation size. The constructor pins the table through GcHandle.
  /// </summary>
  class IpmMemory
  {
    public IPMUSERMEMORY memoryTable;
    public IntPtr pImgBuf;
    public GCHandle GcHandle;
    public uint dwAllocSize;

    public IpmMemory()
    {
      memoryTable = new IPMUSERMEMORY();
      GcHandle = GCHandle.Alloc(memoryTable, GCHandleType.Pinned);

    }
  }
}
