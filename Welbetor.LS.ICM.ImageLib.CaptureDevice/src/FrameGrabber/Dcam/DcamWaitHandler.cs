using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// The DCAM wait handle of one opened device: Start waits (up to Timeout ms) for one of the
    /// given events and returns the event that happened; LastError holds the result of the last
    /// call.
    /// </summary>
    internal class DcamWaitHandler : IDisposable
    {
        private readonly IDcamAPI api;
        private IntPtr hwait;

        public DcamWaitHandler(IntPtr hdcam)
        {
            this.api = DcamSdk.dcamAPIDic[hdcam];
            var param = new DCAMWAIT_OPEN { size = Marshal.SizeOf(typeof(DCAMWAIT_OPEN)), hdcam = hdcam };
            this.LastError = this.api.DcamWait_Open(ref param);
            this.hwait = param.hwait;
        }

        public DCAMERR LastError { get; private set; }

        public int Timeout { get; set; }

        public DCAM_EVENT Start(DCAM_EVENT eventMask)
        {
            var param = new DCAMWAIT_START { size = Marshal.SizeOf(typeof(DCAMWAIT_START)), eventmask = (int)eventMask, timeout = this.Timeout };
            this.LastError = this.api.DcamWait_Start(this.hwait, ref param);
            return (DCAM_EVENT)param.eventhappened;
        }

        public void Dispose()
        {
            if (this.hwait != IntPtr.Zero)
            {
                this.api.DcamWait_Close(this.hwait);
                this.hwait = IntPtr.Zero;
            }
        }
    }
}
