using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55
{
    /// <summary>
    /// Makes the IPM_Win55 grabber of a camera parameter.
    /// </summary>
    internal class IPM_Win55DeviceProvider
    {
        static object syncRoot = new object();

        static volatile IPM_Win55DeviceProvider instance = null;

        public static IPM_Win55DeviceProvider Instace
        {
            get
            {
                // Double-checked lock: the inner check keeps two threads that passed the outer one
                // from both creating an instance, and volatile makes other threads see the
                // instance fully built.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new IPM_Win55DeviceProvider();
                        }
                    }
                }
                return instance;
            }
        }

        public IFrameGrabber CreateGrabberDevice(CameraParameter param)
        {
            return DeviceFactory.CreateGrabberDevice(param);
        }
    }
}
