using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using YImage = Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ステッチに関するメソッド群
    /// </summary>
    public class StitchHelper
    {
        /// <summary>
        /// The stitcher
        /// </summary>
        /// <value>
        /// The stitcher.
        /// </value>
        public YImage.Stitcher Stitcher { get; set; }

        /// <summary>
        /// マージする
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="ac">The ac.</param>
        /// <param name="isTrimOfDeviceSize">if set to <c>true</c> [is trim of device size].</param>
        public void Merge(YImage.ImageDescription description, Channel ac, bool isTrimOfDeviceSize)
        {
            CameraAccessor cam = ac.CameraSetting.Camera;
            Merge(description, ac, cam.EffectiveHorizontalPixels_pixel, cam.EffectiveVerticalPixels_pixel, isTrimOfDeviceSize);
        }

        /// <summary>
        /// マージする
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="ac">The ac.</param>
        /// <param name="effectiveWidth">Width of the effective.</param>
        /// <param name="effectiveHeight">Height of the effective.</param>
        /// <param name="isTrimOfDeviceSize">if set to <c>true</c> [is trim of device size].</param>
        public static void Merge(YImage.ImageDescription description, Channel ac, int effectiveWidth, int effectiveHeight, bool isTrimOfDeviceSize)
        {
            CameraAccessor cam = ac.CameraSetting.Camera;
            // A sensor no bigger than the effective area leaves nothing to crop, so that case and
            // calibration runs both clear the ROI instead.
            int differenceWidth = cam.SensorHorizontalPixels - effectiveWidth;
            int differenceHeight = cam.SensorVerticalPixels - effectiveHeight;
            if ((differenceWidth == 0 && differenceHeight == 0)
                || (cam.IsExecCalibration))
            {
                CancelStitchParameter(description);
                return;
            }

            // フィルタホイールに応じた画像シフト量を設定
            int bin = ac.CameraSetting.Binning;
            int wheelIndex = (int)ac.Emission.FilterWheelIndex;
            var flatFieldCorrection = new FlatFieldCorrection();
            description.ImageShiftX = flatFieldCorrection.GetImageShiftX(wheelIndex);
            description.ImageShiftY = flatFieldCorrection.GetImageShiftY(wheelIndex);

            // The shifts must be stored on description first, because RoiSetting reads them back
            // from it.
            RoiSetting(ac.CameraSetting.Camera, bin, isTrimOfDeviceSize, effectiveWidth, effectiveHeight, ref description);
        }

        /// <summary>
        /// ROIを設定する
        /// </summary>
        /// <param name="cam">The cam.</param>
        /// <param name="binning">The binning.</param>
        /// <param name="isTrimOfDeviceSize">if set to <c>true</c> [is trim of device size].</param>
        /// <param name="effectiveWidth">Width of the effective.</param>
        /// <param name="effectiveHeight">Height of the effective.</param>
        /// <param name="description">The description.</param>
        private static void RoiSetting(CameraAccessor cam, int binning, bool isTrimOfDeviceSize, int effectiveWidth, int effectiveHeight, ref YImage.ImageDescription description)
        {
            int sensorWidth = cam.SensorHorizontalPixels;
            int sensorHeight = cam.SensorVerticalPixels;
            int deviceEffectiveWidth = cam.DeviceEffectiveHorizontalPixels_pixel;
            int deviceEffectiveHeight = cam.DeviceEffectiveVerticalPixels_pixel;
            int shiftX = description.ImageShiftX;
            int shiftY = description.ImageShiftY;

            int roiWidth = isTrimOfDeviceSize ? deviceEffectiveWidth : effectiveWidth;
            int roiHeight = isTrimOfDeviceSize ? deviceEffectiveHeight : effectiveHeight;

            description.IsRoiEnabled = true;
            // Centres the ROI on the sensor, then moves it by the filter shift, all in binned
            // pixels. Example: sensor 2048, ROI 1920, bin 2, shift 10 gives 32 + 5 = 37.
            description.RoiRectX = ((sensorWidth - roiWidth) / binning / 2) + shiftX / binning;
            description.RoiRectY = ((sensorHeight - roiHeight) / binning / 2) + shiftY / binning;
            description.RoiRectWidth = roiWidth / binning;
            description.RoiRectHeight = roiHeight / binning;

            // Only nonzero when trimming to the device size leaves a wider ROI than the effective
            // area; in that case a centred view window marks the effective part inside it.
            int differenceWidth = roiWidth - effectiveWidth;
            int differenceHeight = roiHeight - effectiveHeight;
            if (differenceWidth == 0 && differenceHeight == 0)
            {
                description.IsRoiViewEnabled = false;
                description.RoiViewX = 0;
                description.RoiViewY = 0;
                description.RoiViewWidth = 0;
                description.RoiViewHeight = 0;
                return;
            }

            description.IsRoiViewEnabled = true;
            // Example: device ROI 2000, effective 1920, bin 2 gives a view offset of 20 and a
            // width of 960.
            description.RoiViewX = differenceWidth / binning / 2;
            description.RoiViewY = differenceHeight / binning / 2;
            description.RoiViewWidth = effectiveWidth / binning;
            description.RoiViewHeight = effectiveHeight / binning;
        }

        /// <summary>
        /// ステッチ画像を作成する
        /// </summary>
        /// <param name="originalImage">The original image.</param>
        /// <param name="ch">The ch.</param>
        /// <param name="isWriteImageFile">if set to <c>true</c> [is write image file].</param>
        /// <param name="isWritingStitchedImage">if set to <c>true</c> [is writing stitched image].</param>
        /// <returns>ステッチ画像</returns>
        public YImage.YCVImage CreateStitchedImage(YImage.YCVImage originalImage, Channel ch, bool isWriteImageFile, bool isWritingStitchedImage)
        {
            // Trim to the device size only when a single image is written to file, not a stitched
            // one.
            bool isTrimOfDeviceSize = isWriteImageFile && !isWritingStitchedImage;
            this.Merge(originalImage.Description, ch, isTrimOfDeviceSize);
            YImage.YCVImage stitchedImage = this.Stitcher.Stitch(originalImage);

            // After stitching, the ROI is reset from the view window so the result holds only the
            // view area.
            stitchedImage.Description.UpdateROIFromROIView();
            return stitchedImage;
        }

        /// <summary>
        /// ステッチ画像を作成する
        /// </summary>
        /// <param name="originalImage">The original image.</param>
        /// <param name="cameraSetting">The camera setting.</param>
        /// <param name="isWriteImageFile">if set to <c>true</c> [is write image file].</param>
        /// <param name="isWritingStitchedImage">if set to <c>true</c> [is writing stitched image].</param>
        /// <param name="filterWheelIndex">Index of the filter wheel.</param>
        /// <param name="description">The description.</param>
        /// <returns>ステッチ画像</returns>
        public YImage.YCVImage CreateStitchedImage(YImage.YCVImage originalImage, CameraSetting cameraSetting, bool isWriteImageFile, bool isWritingStitchedImage, int filterWheelIndex, YImage.ImageDescription description)
        {
            bool isTrimOfDeviceSize = isWriteImageFile && !isWritingStitchedImage;
            CameraAccessor cam = cameraSetting.Camera;
            int effectiveWidth = cam.EffectiveHorizontalPixels_pixel;
            int effectiveHeight = cam.EffectiveVerticalPixels_pixel;
            int differenceWidth = cam.SensorHorizontalPixels - effectiveWidth;
            int differenceHeight = cam.SensorVerticalPixels - effectiveHeight;
            if ((differenceWidth == 0 && differenceHeight == 0)
                || (cam.IsExecCalibration))
            {
                // This path clears the original's description and not the passed-in one, and
                // returns the input unstitched.
                CancelStitchParameter(originalImage.Description);
                return originalImage;
            }

            int bin = cameraSetting.Binning;

            // フィルタホイールに応じた画像シフト量を設定
            var flatFieldCorrection = new FlatFieldCorrection();
            description.ImageShiftX = flatFieldCorrection.GetImageShiftX(filterWheelIndex);
            description.ImageShiftY = flatFieldCorrection.GetImageShiftY(filterWheelIndex);

            RoiSetting(cameraSetting.Camera, bin, isTrimOfDeviceSize, effectiveWidth, effectiveHeight, ref description);
            // The supplied description replaces the image's own before stitching, so the ROI set
            // on it takes effect.
            originalImage.Description = description;
            YImage.YCVImage stitchedImage = this.Stitcher.Stitch(originalImage);

            stitchedImage.Description.UpdateROIFromROIView();
            return stitchedImage;
        }

        /// <summary>
        /// ステッチパラメータをキャンセルする
        /// </summary>
        /// <param name="description">The description.</param>
        public static void CancelStitchParameter(YImage.ImageDescription description)
        {
            description.IsRoiEnabled = false;
            description.RoiRectX = 0;
            description.RoiRectY = 0;
            description.RoiRectWidth = 0;
            description.RoiRectHeight = 0;

            description.IsRoiViewEnabled = false;
            description.RoiViewX = 0;
            description.RoiViewY = 0;
            description.RoiViewWidth = 0;
            description.RoiViewHeight = 0;
        }

        /// <summary>
        /// カメラ絞りを設定する
        /// </summary>
        /// <param name="param">The parameter.</param>
        public static void SetCameraAperature(StitchParameter param)
        {
            if (param.IsStitchEnabled == true)
            {
                // NaX and NaY are held as hundredths, so 85 becomes 0.85m; with stitching off both
                // are set to 1.0.
                CameraAperture.HolizontalNA = param.NaX / 100m;
                CameraAperture.VerticalNA = param.NaY / 100m;
            }
            else
            {
                CameraAperture.HolizontalNA = 1.0m;
                CameraAperture.VerticalNA = 1.0m;
            }
        }
    }
}
