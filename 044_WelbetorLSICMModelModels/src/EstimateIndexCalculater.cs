using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Estimates of image sizes for buffers and result files, and the free space margins kept on
    /// the drives. Written from its callers (SettingProvider, ImageAcquisition,
    /// MeasurementResultMaker); no part holds it.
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
