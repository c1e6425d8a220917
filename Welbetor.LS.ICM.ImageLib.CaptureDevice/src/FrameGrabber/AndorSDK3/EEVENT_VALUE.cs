namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3
{
    /// <summary>
    /// These values are bit flags like the grabber's events, with 1 for grab start and 2 for frame
    /// end.
    /// </summary>
    enum EEVENT_VALUE : long
    {
        ANDOR_INT_GRABSTART = 1L,               /* Grab Start Interrupt */
        ANDOR_INT_FRAMEEND = 2L,               /* Frame End Interrupt */
    }
}
