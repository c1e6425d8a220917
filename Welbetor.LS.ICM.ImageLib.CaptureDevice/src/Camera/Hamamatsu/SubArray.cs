using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Item;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu
{
    /// <summary>
    /// The sensor window (subarray) of a Hamamatsu sCMOS camera, in sensor pixels; positions and
    /// sizes keep to their steps and limits. The AOI of the image is the window divided by the
    /// binning.
    /// </summary>
    internal class SubArray
    {
        public NumericSetting<int> HPos { get; set; }
        public NumericSetting<int> HSize { get; set; }
        public NumericSetting<int> VPos { get; set; }
        public NumericSetting<int> VSize { get; set; }
        public NumericSetting<bool> IsEnabled { get; set; }

        public CameraAOI ConvertToSticherAOI(int binning)
        {
            return new CameraAOI
            {
                UseAOI = IsEnabled.Value,
                AoiLeft = HPos.Value / binning,
                AoiTop = VPos.Value / binning,
                AoiWidth = HSize.Value / binning,
                AoiHeight = VSize.Value / binning,
            };
        }

        public void SetValue(int binning, CameraAOI aoi)
        {
            IsEnabled.Value = aoi.UseAOI;
            Set(HPos, aoi.AoiLeft * binning, false);
            Set(VPos, aoi.AoiTop * binning, false);
            Set(HSize, aoi.AoiWidth * binning, true);
            Set(VSize, aoi.AoiHeight * binning, true);
        }

        /// <summary>
        /// Widens the window by margin binned pixels on each side, within the sensor.
        /// </summary>
        public void ExpandMargin(int binning, int margin)
        {
            int m = margin * binning;
            Set(HSize, HSize.Value + 2 * m, true);
            Set(VSize, VSize.Value + 2 * m, true);
            Set(HPos, HPos.Value - m, false);
            Set(VPos, VPos.Value - m, false);
            Set(HPos, System.Math.Min(HPos.Value, HSize.Max.Value - HSize.Value), false);
            Set(VPos, System.Math.Min(VPos.Value, VSize.Max.Value - VSize.Value), false);
        }

        private static void Set(NumericSetting<int> setting, int value, bool upper)
        {
            setting.Value = value;
            setting.AdjustTo(upper);
        }
    }
}
