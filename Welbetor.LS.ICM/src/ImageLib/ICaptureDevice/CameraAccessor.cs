/*
 * Supplies camera geometry and dark level, either from a wrapped live accessor or, when none is
 * wrapped, from values stored locally. Each numeric getter reads from the wrapped accessor if
 * there is one and writes the result into its backing field before returning it, so the field
 * holds the last value seen. Without a wrapped accessor the getter returns the field. The field
 * starts at the defaults below or at what the specification constructor copied in. Effective pixel
 * counts are the device counts reduced by the static aperture factors in CameraAperture, then
 * rounded down to a multiple of the largest binning.
 */
using Welbetor.LS.ICM.ImageLib.ICameraAccess;
using System;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    [Serializable]
    public class CameraAccessor : ICameraAccessor
    {
        /// <summary>
        /// Leaves no camera wrapped, so every getter returns the field defaults until a setter
        /// changes them.
        /// </summary>
        public CameraAccessor()
        {
        }

        /// <summary>
        /// Wraps a live accessor. From then on the getters mirror it, and a setter only changes the
        /// cached field, which the next read overwrites.
        /// </summary>
        public CameraAccessor(ICameraAccessor camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Builds an offline accessor from stored data. The effective counts come from the
        /// arguments as given, while device counts, cell sizes and dark charge come from the
        /// specification and property objects.
        /// </summary>
        public CameraAccessor(CameraBaseSpecification specification, CameraBaseProperty  property, int effectiveHorizontalPixels_pixel, int effectiveVerticalPixels_pixel)
        {
            EffectiveHorizontalPixels_pixel = effectiveHorizontalPixels_pixel;
            EffectiveVerticalPixels_pixel = effectiveVerticalPixels_pixel;
            DeviceEffectiveHorizontalPixels_pixel = specification.EffectiveHorizontalPixels_pixel;
            DeviceEffectiveVerticalPixels_pixel = specification.EffectiveVerticalPixels_pixel;
            HorizonalCellSize_um = specification.HorizonalCellSize_um;
            VerticalCellSize_um = specification.VerticalCellSize_um;
            DarkCharge_ADU = property.DarkCharge_ADU;            
        }

        #region ICameraAccessor メンバ

#region 下記プロパティを選択する
        /// <summary>
        /// Both interface getters return null when no camera is wrapped.
        /// </summary>
        public ICameraFunction IFunction
        {
            get { return camera?.IFunction; }
        }

        public ICameraProperty IProperty
        {
            get { return camera?.IProperty; }
        }

        public int EffectiveHorizontalPixels_pixel
        {
            // Example: device width 2048, HolizontalNA 0.9 and largest binning 4 give 2048 × 0.9 =
            // 1843.2, rounded to 1843, then cut to 1840, the nearest lower multiple of 4.
            get { return camera == null ? effectiveHorizontalPixels_pixel  : effectiveHorizontalPixels_pixel = CameraAperture.GetEffectiveHolizontalPixels_pixel( camera.EffectiveHorizontalPixels_pixel, camera.IProperty.AvailableBinnings.Max()); }
            set { effectiveHorizontalPixels_pixel = value; }
        }

        public int EffectiveVerticalPixels_pixel
        {
            get { return camera == null ? effectiveVerticalPixels_pixel  : effectiveVerticalPixels_pixel = CameraAperture.GetEffectiveVerticalPixels_pixel(camera.EffectiveVerticalPixels_pixel, camera.IProperty.AvailableBinnings.Max()); }
            set { effectiveVerticalPixels_pixel = value; }
        }

        public int DeviceEffectiveHorizontalPixels_pixel
        {
            // Raw device width with no aperture or binning reduction, unlike
            // EffectiveHorizontalPixels_pixel.
            get { return camera == null ? deviceEffectiveHorizontalPixels_pixel : deviceEffectiveHorizontalPixels_pixel = camera.EffectiveHorizontalPixels_pixel; }
            set { deviceEffectiveHorizontalPixels_pixel = value; }
        }

        public int DeviceEffectiveVerticalPixels_pixel
        {
            get { return camera == null ? deviceEffectiveVerticalPixels_pixel : deviceEffectiveVerticalPixels_pixel = camera.EffectiveVerticalPixels_pixel; }
            set { deviceEffectiveVerticalPixels_pixel = value; }
        }

        public decimal VerticalCellSize_um
        {
            get { return camera == null ? verticalCellSize_um : verticalCellSize_um = camera.VerticalCellSize_um; }
            set { verticalCellSize_um = value; }
        }

        public decimal HorizonalCellSize_um
        {
            get { return camera == null ? horizonalCellSize_um : horizonalCellSize_um = camera.HorizonalCellSize_um; }
            set { horizonalCellSize_um = value; }
        }

        public int DarkCharge_ADU
        {
            get { return camera == null ? darkCharge_ADU : darkCharge_ADU = camera.DarkCharge_ADU; }
            set { darkCharge_ADU = value; }
        }
#endregion

        public override string ToString()
        {
            // Returns null rather than a type name when nothing is wrapped.
            return camera == null ? null : camera.ToString();
        }
#endregion

        private ICameraAccessor camera;

        /// <summary>
        /// Defaults seen by the parameterless constructor.
        /// </summary>
        private int    effectiveHorizontalPixels_pixel      = 512;
        private int    effectiveVerticalPixels_pixel        = 512;
        private int    deviceEffectiveHorizontalPixels_pixel = 512;
        private int    deviceEffectiveVerticalPixels_pixel   = 512;
        private decimal verticalCellSize_um   = 16;
        private decimal horizonalCellSize_um = 16;
        private int    darkCharge_ADU        = 2000;
    }
}
