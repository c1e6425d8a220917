using System.Reflection;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.Tests
{
    /// <summary>
    /// Mono has no WPF, so it cannot make the ImageDescription (its PixelFormat is WPF's) that the
    /// dummy camera's frames carry: the tests that run the dummy camera wrap its grabber so that
    /// the frame comes blank and without one. The rest (exposure, callbacks, binning) is the dummy's.
    /// </summary>
    class BlankFrames : IFrameGrabber
    {
        readonly IFrameGrabber dummy;

        BlankFrames(IFrameGrabber dummy) { this.dummy = dummy; }

        public static void Wrap(ICameraAccessor camera)
        {
            var device = ((CameraProperty)camera.IProperty).IProp;
            var field = device.GetType().GetField("grabber", BindingFlags.NonPublic | BindingFlags.Instance);
            if (!(field.GetValue(device) is BlankFrames))
            {
                field.SetValue(device, new BlankFrames((IFrameGrabber)field.GetValue(device)));
            }
        }

        public void LockData(out YCVImage image)
        {
            image = new YCVImage { Width = this.FrameWidth, Height = this.FrameHeight, Data = new ushort[this.FrameWidth * this.FrameHeight] };
        }

        public int FrameWidth => this.dummy.FrameWidth;
        public int FrameHeight => this.dummy.FrameHeight;
        public int GrabTimeOut_ms { get => this.dummy.GrabTimeOut_ms; set => this.dummy.GrabTimeOut_ms = value; }
        public void SetExternalTriggerParameter(uint ulExpCycle, uint ulExposure, int level) => this.dummy.SetExternalTriggerParameter(ulExpCycle, ulExposure, level);
        public void ChangeFrameInfo(uint reductionRatio) => this.dummy.ChangeFrameInfo(reductionRatio);
        public void GrabStart(uint nInputNum) => this.dummy.GrabStart(nInputNum);
        public void GrabStart() => this.dummy.GrabStart();
        public void GrabStop() => this.dummy.GrabStop();
        public void Close() => this.dummy.Close();
        public void RegistCallback(CameraFunction.CallBackDelegate fEventFunc) => this.dummy.RegistCallback(fEventFunc);
        public void UnLockData() => this.dummy.UnLockData();
        public void SuspendCapturing() => this.dummy.SuspendCapturing();
        public void ResumeCapturing() => this.dummy.ResumeCapturing();
    }
}
