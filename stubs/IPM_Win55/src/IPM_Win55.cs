// Stand-in for the IPM_Win55 frame grabber library: the structures and entry points that the
// grabber code calls. No board is present: opening fails and every call returns an error code
// (non-zero), as the driver does without a board.
using System;
using System.Threading;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55
{
    public static class IPM_Win55
    {
        private const int ErrorNoBoard = 1;

        public struct IPMCAMCONFIG
        {
            public uint HCNT;
            public uint VCNT;
            public uint DCLK;
            public uint DPOS;
            public uint OCLK;
            public uint AORL;
            public uint VMODE;
        }

        public struct IPMFRAMEINFO
        {
            public uint XSIZE;
            public uint YSIZE;
            public uint PIXBYTE;
            public uint PIXBIT;
            public uint XIMAGE;
            public uint YIMAGE;
        }

        public struct IPMCLPAR
        {
        }

        public struct IPMUSERMEMORY
        {
            public IntPtr pMemory;
            public uint dwSize;
        }

        public static IntPtr mgOpen(int boardNo) { return IntPtr.Zero; }
        public static int mgClose(IntPtr handle) { return ErrorNoBoard; }
        public static int mgSetCameraConfig(IntPtr handle, ref IPMCAMCONFIG config) { return ErrorNoBoard; }
        public static unsafe int mgSetLineIntWaitEvent(IntPtr handle, NativeOverlapped* overlapped) { return ErrorNoBoard; }
        public static unsafe int mgGrabberStart(IntPtr handle, ref IPMFRAMEINFO frameInfo, ref IPMUSERMEMORY userMemory, NativeOverlapped* overlapped, uint mode, uint bank, uint count, uint timeout, IntPtr reserved) { return ErrorNoBoard; }
        public static int mgStartManualTrigger(IntPtr handle, uint trigger, uint mode) { return ErrorNoBoard; }
        public static int mgGrabberCancel(IntPtr handle) { return ErrorNoBoard; }
        public static int mgCancelLineIntWaitEvent(IntPtr handle) { return ErrorNoBoard; }
        public static int mgGrabberCancelB(IntPtr handle) { return ErrorNoBoard; }
        public static int mgCancelLineIntWaitEventB(IntPtr handle) { return ErrorNoBoard; }
    }
}
