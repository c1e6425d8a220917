/*
 * Presents one camera through ICameraAccessor. The constructor builds a CameraProperty from the
 * parameter and the two passed-in interfaces, then wraps it in a CameraFunction, so both share one
 * property object. The spec and setting values are read through camParam on every access. They
 * therefore follow whatever Spec and Property the CameraParameter holds at that moment, such as
 * those ParameterParser.Initialize assigns.
 */
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera
{
    public class Camera : ICameraAccessor
    {
        private CameraParameter camParam;
        public ICameraSequenceProvider ISequenceProvider { get; private set; } = new CameraSequencePrivider();
        public Camera(CameraParameter param, IFunction iF, IProperty iP)
        {
            camParam = param;
            var cp = new CameraProperty(param, iF, iP);
            IProperty = cp;
            IFunction = new CameraFunction(cp);
        }
        public ICameraFunction IFunction { get; private set; }
        public ICameraProperty IProperty { get; private set; }
        public int EffectiveHorizontalPixels_pixel { get => camParam.Camera.Spec.EffectiveHorizontalPixels_pixel; }
        public int EffectiveVerticalPixels_pixel { get => camParam.Camera.Spec.EffectiveVerticalPixels_pixel; }
        /// <summary>
        /// Cell size as seen through the optics is the sensor cell size divided by the optical
        /// zoom. For example, 6.5 um at zoom 2 gives 3.25 um. A zoom of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public decimal HorizonalCellSize_um { get => camParam.Camera.Spec.HorizonalCellSize_um / camParam.Camera.Property.OpticalZooms; }
        public decimal VerticalCellSize_um { get => camParam.Camera.Spec.VerticalCellSize_um / camParam.Camera.Property.OpticalZooms; }
        public int DarkCharge_ADU { get => camParam.Camera.Property.DarkCharge_ADU; }
        public bool IsFPSSettingDisabled { get => camParam.Camera.Property.IsFPSSettingDisabled; }
        public bool IsFastTimelaps { get => camParam.Camera.Property.IsFastTimelaps; }
        public bool IsDisconnectAtPowerOff { get => camParam.Camera.Property.IsDisconnectAtPowerOff; }
        public DarkOffsetType DarkOffsetType { get => camParam.Camera.Property.DarkOffsetType; }
        public int SensorHorizontalPixels { get => camParam.Camera.Spec.SensorHorizontalPixels; }
        public int SensorVerticalPixels { get => camParam.Camera.Spec.SensorVerticalPixels; }
    }
}
