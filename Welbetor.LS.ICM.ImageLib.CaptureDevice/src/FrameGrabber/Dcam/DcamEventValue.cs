namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Events the DCAM channel reports through its callback; the values are those CameraFunction
    /// handles (1 grab start, 2 frame end, 3 lost frame, 4 frame skip).
    /// </summary>
    internal static class DCAM_EVENT_VALUE
    {
        public const uint VVALIDBEGIN_OCCURRED = 1;
        public const uint FRAMEEND_OCCURRED = 2;
        public const uint STOP = 3;
        public const uint TIMEOUT = 4;
        /// <summary>
        /// No event: the start value before a wait reports one.
        /// </summary>
        public const uint VVALIDBEGIN_TIMEOUT = 0;
    }

    /// <summary>
    /// Indexes of the channel's wait handles: 0 new grab request, 1 exit.
    /// </summary>
    internal static class DCAM_THREAD_COMMAND
    {
        public const int EXIT = 1;
    }
}

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Results of the channel functions, as DcamWrapper returns them (1 success, 0 failure).
    /// </summary>
    internal static class DCAMWrapper
    {
        internal static class FUNC_STATUS
        {
            public const int Sucess = 1;
            public const int Fail = 0;
        }
    }
}
