/*
 * Drives one blocking capture cycle on a camera: it waits for the camera to go idle, sets a
 * parameter, starts a capture, then waits for exposure and for a buffer event before reading the
 * image.
 */
using System.Threading;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    public class CameraInitializeCaptureForORCAFusion : CameraSequence, ICameraSequenceMethod
    {
        public CameraInitializeCaptureForORCAFusion() : base("CameraInitializeCaptureForORCAFusion", RequestTiming.None )
        {
        }

        public RequestTiming RequestTiming => ca;

        public void Exec(ICameraAccessor camera)
        {
            camera.IProperty.CaptureIdleEvent.WaitOne();
            var iCam = camera.IFunction;
            iCam.SetParameter(1000u, 0, 1);

            iCam.CaptureStart(1u);

            camera.IProperty.ExposureFinishEvent.WaitOne();

            // Returns once any one of the buffer's events is signalled; no wait here has a
            // timeout.
            WaitHandle.WaitAny(camera.IProperty.ImageBuffer.SyncEvents.AutoEventArray);
            camera.IProperty.ImageBuffer.GetImage();
        }
    }
}
