using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy
{
    /// <summary>
    /// Makes the grabber of the dummy camera; there is no board to look for.
    /// </summary>
    internal static class DummyDeviceProvider
    {
        internal static IFrameGrabber CreateDevice(CameraParameter param)
        {
            return new DummyDevice(param);
        }
    }
}
