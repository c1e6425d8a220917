using System;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Xunit;

namespace Welbetor.Tests
{
    public class DummyCameraTests
    {
        [Fact]
        public void DummyCamera_OpensCapturesOneFrameOfTheBinnedSizeAndCloses()
        {
            var param = CameraParameterFactory.CreateDummyCameraParameter();
            CameraAccessor camera = CameraFactory.CreateInstance(param, () => true);
            // (Mono cannot make the frame's description: the frame comes blank without one.)
            BlankFrames.Wrap(camera);

            camera.IFunction.Open();
            // The third argument is the binning; 2 is among the dummy camera's binnings.
            camera.IFunction.SetParameter(1000, 0, 2);
            camera.IFunction.CaptureStart(1);

            // The idle event is set once the requested frame is done. The 10-second limit keeps a
            // capture that never ends from hanging the run.
            Assert.True(camera.IProperty.CaptureIdleEvent.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.Equal(1, camera.IProperty.ImageBuffer.GetQueueCount());
            var image = camera.IProperty.ImageBuffer.GetImage();
            // The dummy camera's sensor is 512 x 512; binning 2 halves both sides.
            Assert.Equal(256, image.Width);
            Assert.Equal(256, image.Height);
            // Data holds one element per pixel: 256 * 256 = 65536.
            Assert.Equal(256 * 256, image.Data.Length);

            camera.IFunction.Close();
            Assert.Equal(ECameraStatus.CLOSED, camera.IFunction.GetStatus());
        }
    }
}
