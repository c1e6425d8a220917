/*
 * Turns a camera configuration into an IFrameGrabber by testing its grabber name against five
 * known names in order and letting the matching driver's provider build the device; an unmatched
 * name throws instead of returning null.
 */
using System;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    /// <summary>
    /// Picks the frame grabber driver from the grabber name in the configuration; each branch hands
    /// the whole configuration to that driver's provider.
    /// </summary>
    static class FrameGrabberProvider
    {
        /// <summary>
        /// The configuration must not be null, because its Grabber name is read before anything
        /// else.
        /// </summary>
        public static IFrameGrabber CreateFrameGrabber(CameraParameter param)
        {
            if (param.Grabber.Name == GrabberName.AcapLib2)
            {
                // AcapLib2, IPM_Win55, DCAM and AndorSDK3 devices come from a shared provider
                // instance, while the dummy grabber comes from a static method.
                return AcapLib2DeviceProvider.Instace.CreateGrabberDevice(param);
            }
            else if (param.Grabber.Name == GrabberName.DUMMY)
            {
                return DummyDeviceProvider.CreateDevice(param);
            }

            //IPM_Win5.5
            else if (param.Grabber.Name == GrabberName.IPM_Win55)
            {
                return IPM_Win55DeviceProvider.Instace.CreateGrabberDevice(param);
            }

            //DCAM
            else if(param.Grabber.Name == GrabberName.DCAM)
            {
                // This DCAM provider and the AndorSDK3 one below are the ones CameraProvider
                // aborts at shutdown, and the DCAM one is also disposed there.
                return FrameGrabber.Dcam.Provider.Instance.CreateGrabberDevice(param);
            }

            //Andor SDK3
            else if (param.Grabber.Name == GrabberName.AndorSDK3)
            {
                return FrameGrabber.AndorSDK3.GrabberDevice.Provider.Instance.CreateGrabberDevice(param);
            }

            else
            {
                // Any grabber name without a branch here is rejected.
                throw new ArgumentOutOfRangeException(Resources.EXEC_FrameGrabbed_cantFind);
            }


        }
    }
}
