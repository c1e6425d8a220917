using System.Xml.Serialization;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFusion
{
    /// <summary>
    /// Hamamatsu Orca-Fusion
    /// </summary>
    /// <seealso cref="CaptureDevice.Camera.Hamamatsu.OrcaFlash4.OrcaFlash4" />
    internal class OrcaFusion : CaptureDevice.Camera.Hamamatsu.OrcaFlash4.OrcaFlash4, IProperty, IFunction
    {
        /// <summary>
        /// This value is passed to the grabber as the readout speed after every open.
        /// </summary>
        private const int READ_OUT_SPEED_FAST = 3;
      
        /// <summary>
        /// Initializes a new instance of the <see cref="OrcaFusion"/> class.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <param name="subarray">The subarray.</param>
        /// <param name="device">The device specification.</param>
        public OrcaFusion(CameraParameter param, SubArray subarray,
            DeviceSpec device)
            : base(param, subarray, device)
        {
        }

        /// <summary>
        /// Opens the camera.
        /// </summary>
        public new void Open()
        {
            // The base open must finish first, because the grabber cast below relies on IGrabber
            // already being created as a DcamGrabber.
            base.Open();
            ((DcamGrabber)IGrabber).SuspendCapturing();
            ((DcamGrabber)IGrabber).SetReadOutSpeed(READ_OUT_SPEED_FAST);
            ((DcamGrabber)IGrabber).ResumeCapturing();
        }

       
    }
}
