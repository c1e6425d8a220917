using System;
using System.IO;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Xunit;
using ZylaParameter = Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla.Parameter;
using ParameterParser = Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ParameterParser<Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla.Parameter>;

namespace Welbetor.Tests
{
    /// <summary>
    /// Rules the capture-device layer holds to: it refuses a grabber it has no driver for, refuses
    /// a binning the camera lacks, and replaces a camera settings file that is missing or of
    /// another file version.
    /// </summary>
    public class CaptureDeviceRuleTests
    {
        [Fact]
        public void GrabberWithoutADriver_IsRejected()
        {
            var param = CameraParameterFactory.CreateDummyCameraParameter();
            param.Grabber.Name = CameraProviderItems.GrabberName.Sapera;

            // CreateInstance throws for this grabber before any camera exists, so there is nothing
            // to close.
            Assert.Throws<ArgumentOutOfRangeException>(() => CameraFactory.CreateInstance(param, () => true));
        }

        [Fact]
        public void BinningOutsideTheCamerasRange_IsRejectedAndNotApplied()
        {
            var camera = CameraFactory.CreateInstance(CameraParameterFactory.CreateDummyCameraParameter(), () => true);
            camera.IFunction.Open();
            try
            {
                // The dummy camera offers binning 1, 2 and 4.
                Assert.Throws<ArgumentOutOfRangeException>(() => camera.IFunction.SetParameter(1000, 0, 8));
                // A rejected value leaves the binning as it was, 1 on a newly opened dummy camera.
                Assert.Equal(1, camera.IProperty.Binning);
            }
            finally
            {
                // Close is in finally so a failed assertion still closes the camera.
                camera.IFunction.Close();
            }
        }

        // A camera settings file that is missing or of another file version is replaced by the
        // defaults; a current one is read back with its feature settings.
        [Fact]
        public void CameraSettingsFile_IsWrittenFromDefaultsAndReadBack_AndAnOutdatedOneIsReplaced()
        {
            // A new folder on each run, so a settings file left by an earlier run is never read
            // back as current.
            string dir = Path.Combine(Path.GetTempPath(), "camfile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var param = CameraParameterFactory.CreateDummyCameraParameter(dir, "Zyla.xml");
            // These defaults are what Initialize writes when it has to create the file.
            param.Camera.SpecDefault = new CameraBaseSpecification { EffectiveHorizontalPixels_pixel = 2560, AvailableBinnings = new[] { 1, 2 } };
            param.Camera.PropertyDefault = new CameraBaseProperty { Binning = 1 };

            // The file does not exist yet, so Initialize writes it from the defaults.
            var written = new ParameterParser().Initialize(param);
            Assert.True(File.Exists(param.Camera.CamIniFile));
            written.FeatureSettings.FanSpeed = "Low";
            new ParameterParser().Save(param.Camera.CamIniFile, written);

            // A new parser each time, so the values come from the file on disk.
            var read = new ParameterParser().Initialize(param);
            Assert.Equal("Low", read.FeatureSettings.FanSpeed);
            // Initialize also fills the passed parameter's Spec.
            Assert.Equal(2560, param.Camera.Spec.EffectiveHorizontalPixels_pixel);

            // Any version other than FixedFileVersion counts as outdated.
            read.FileInformation.Version = "1999-01-01";
            new ParameterParser().Save(param.Camera.CamIniFile, read);
            var replaced = new ParameterParser().Initialize(param);
            // The replaced file carries ZylaParameter's default fan speed, not the saved "Low".
            Assert.Equal(new ZylaParameter().FeatureSettings.FanSpeed, replaced.FeatureSettings.FanSpeed);
            Assert.Equal(replaced.FixedFileVersion, replaced.FileInformation.Version);
        }
    }
}
