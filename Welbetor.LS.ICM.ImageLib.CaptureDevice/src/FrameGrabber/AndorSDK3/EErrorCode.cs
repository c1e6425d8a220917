namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3
{
    /// <summary>
    /// Error NO
    /// </summary>
    internal enum EErrorCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0x0000, /* No error */
        /// <summary>
        /// 失敗
        /// </summary>
        Failure = 0x0001,
    }
}
