using System;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Estimates of image sizes for buffers and result files, and the free space margins kept on
    /// the drives. Written from its callers (SettingProvider, ImageAcquisition,
    /// MeasurementResultMaker, TimelapseConditionViewModel); no part holds it.
    /// </summary>
    public static class EstimateIndexCalculater
    {
        /// <summary>Bytes kept free on the system drive.</summary>
        public static double FreeMarginSystemDrive { get; set; }

        /// <summary>Bytes kept free on the data drive.</summary>
        public static double FreeMarginDataDrive { get; set; }

        /// <summary>
        /// Bytes of one image in memory: the camera's pixels after binning times the bytes per
        /// pixel (1 up to 8 bits, else 2). With the camera crop the aperture-limited effective area
        /// is used, otherwise the device's effective area.
        /// </summary>
        public static double GetImageDataSize_byte(CameraSetting cameraSetting, bool isCameraCropEnabled, int bitDepth)
        {
            return GetPixelCount(cameraSetting, isCameraCropEnabled) * GetBytesPerPixel(bitDepth);
        }

        /// <summary>
        /// Bytes of the pixel data of one image file; a stitched image is written with the
        /// aperture-limited effective area.
        /// </summary>
        public static int GetImageFileSize_byte(CameraSetting cameraSetting, bool isWritingStitchedImageEnabled, int bitDepth)
        {
            return (int)(GetPixelCount(cameraSetting, isWritingStitchedImageEnabled) * GetBytesPerPixel(bitDepth));
        }

        /// <summary>
        /// Images one measurement takes: the target fields (ImagingProtocol.GetTotalField) times
        /// the slices of every enabled channel (ImagingProtocol.GetChannelZSliceNum) times the
        /// time points (TimelapsSetting.SelectedIteration). Sub-item settings are not counted.
        /// </summary>
        public static int GetTotalImagesNum(ImagingProtocol protocol)
        {
            int imagesPerField = protocol.EnabledChannels.Sum(ch => ImagingProtocol.GetChannelZSliceNum(ch, protocol.ZSetting));
            return ImagingProtocol.GetTotalField(protocol) * imagesPerField * protocol.TimelapsSetting.SelectedIteration;
        }

        /// <summary>
        /// Bytes of all image files of one measurement: the image count times the file size of
        /// the first enabled channel's image (as MeasurementResultMaker counts it); 0 without an
        /// enabled channel.
        /// </summary>
        public static double GetTotalImagesSize_byte(ImagingProtocol protocol)
        {
            var ch = protocol.EnabledChannels.FirstOrDefault();
            if (ch == null)
            {
                return 0;
            }
            int imageSize_byte = GetImageFileSize_byte(ch.CameraSetting, protocol.Wells.StitchParameter.IsWritingStitchedImageEnabled, ch.ViewSetting.BitDepth);
            return (double)imageSize_byte * GetTotalImagesNum(protocol);
        }

        /// <summary>
        /// Whether the drive of the experiment folder has the measurement's image files free
        /// beyond FreeMarginDataDrive; false when the drive is not found.
        /// </summary>
        public static bool IsEnoughStorageFree(ImagingProtocol protocol, Experiment experiment)
        {
            double? free = experiment.GetDiskFreeByte();
            if (free == null)
            {
                return false;
            }
            return free.Value - FreeMarginDataDrive >= GetTotalImagesSize_byte(protocol);
        }

        /// <summary>
        /// Time of one time point as far as the protocol gives it: the exposure [ms] of every
        /// enabled channel times its slices, for every target field. Stage moves, focusing (by
        /// the AF unit or soft focus) and image transfer are not counted: no durations for them
        /// are held, so isAutoFocusUnitMounted changes nothing yet.
        /// </summary>
        public static TimeSpan GetEstimatedTimeOfOneTimeLapse(ImagingProtocol protocol, bool isAutoFocusUnitMounted)
        {
            double exposurePerField_ms = protocol.EnabledChannels.Sum(ch => (double)ch.LightSource.Exposure * ImagingProtocol.GetChannelZSliceNum(ch, protocol.ZSetting));
            return TimeSpan.FromMilliseconds(exposurePerField_ms * ImagingProtocol.GetTotalField(protocol));
        }

        private static double GetPixelCount(CameraSetting cameraSetting, bool isEffectiveArea)
        {
            var camera = cameraSetting.Camera;
            int binning = cameraSetting.Binning;
            int width = isEffectiveArea ? camera.EffectiveHorizontalPixels_pixel : camera.DeviceEffectiveHorizontalPixels_pixel;
            int height = isEffectiveArea ? camera.EffectiveVerticalPixels_pixel : camera.DeviceEffectiveVerticalPixels_pixel;
            return (double)(width / binning) * (height / binning);
        }

        private static int GetBytesPerPixel(int bitDepth)
        {
            return bitDepth <= 8 ? 1 : 2;
        }
    }
}
