/*
 * Turns the grabber settings of a CameraParameter into a concrete IFrameGrabber. The interface
 * type picks a branch, the interface name picks the class inside it, and the whole CameraParameter
 * goes to that class's constructor. Camera Link offers two grabbers, while DCAM and AndorSDK3 each
 * accept one name.
 */
using System;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common
{
    /// <summary>
    /// Holds no state; each call to the static method builds a new grabber instance.
    /// </summary>
    internal class DeviceFactory
    {
        /// <summary>
        /// Picks the grabber from interface type and name together; a matching name under a
        /// different type is not accepted.
        /// </summary>
        internal static IFrameGrabber CreateGrabberDevice(CameraParameter param)
        {
            if (param.Grabber.DeviceInterfaceType == CameraProviderItems.DeviceInterfaceType.CameraLink)
            {
                // Within Camera Link, a name other than these two leaves the chain without
                // returning and reaches the throw.
                if (param.Grabber.DeviceInterfaceName == CameraProviderItems.DeviceInterfaceName.APX_3312)
                {
                    return new APX_3312(param);
                }
                else if (param.Grabber.DeviceInterfaceName == CameraProviderItems.DeviceInterfaceName.IPM5512_SCL)
                {
                    return new IPM5512_SCL(param);
                }
            }
            else if (param.Grabber.DeviceInterfaceType == CameraProviderItems.DeviceInterfaceType.DCAM)
            {
                if (param.Grabber.DeviceInterfaceName == CameraProviderItems.DeviceInterfaceName.DCAM)
                {
                    return new DcamGrabber(param);
                }
            }
            else if(param.Grabber.DeviceInterfaceType == CameraProviderItems.DeviceInterfaceType.AndorSDK3)
            {
                if (param.Grabber.DeviceInterfaceName == CameraProviderItems.DeviceInterfaceName.AndorSDK3)
                {
                    // Qualified with AndorSDK3 because the bare name FrameGrabber here resolves to
                    // the enclosing namespace.
                    return new AndorSDK3.FrameGrabber(param);
                }
            }

            // Reached for every unrecognised type or name combination, including known names
            // paired with the wrong type.
            throw new ArgumentOutOfRangeException(LocalizeResource.Properties.Resources.EXEC_DeviceFactory_CreateGrabberDevice);
        }
    }
}
