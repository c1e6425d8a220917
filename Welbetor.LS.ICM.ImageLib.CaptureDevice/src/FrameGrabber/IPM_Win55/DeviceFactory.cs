/*
 * Chooses the grabber object for a camera parameter set. When the grabber entry names Camera Link
 * and IPM5512_SCL, it returns a new IPM5512_SCL built from the whole parameter set; otherwise it
 * throws ArgumentOutOfRangeException carrying a localized resource message.
 */
using System;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2;
using Welbetor.LS.ICM.LocalizeResource.Properties;


namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.IPM_Win55
{
    /// <summary>
    /// Only a PCIe Camera Link grabber with the PointGreaY interface is supported; any other
    /// pairing is rejected.
    /// </summary>
    class DeviceFactory
    {
        internal static IPM5512_SCL CreateGrabberDevice(CameraParameter param)
        {
            // Both tests must hold, so the right interface name on another interface type is
            // rejected too.
            if (param.Grabber.DeviceInterfaceType == DeviceInterfaceType.CameraLink &&
                param.Grabber.DeviceInterfaceName == DeviceInterfaceName.IPM5512_SCL)
            {
                return new IPM5512_SCL(param);
            }
            else
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_DeviceFactory_CreateGrabberDevice);
            }
        }
    }
}
