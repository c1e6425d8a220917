/*
 * Wraps an ICameraAccessor and exposes its geometry and dark-offset settings. The values are read
 * live from the wrapped camera or, when none is wrapped, taken from fields filled by the
 * constructor or the setters. Each value getter checks the camera field: with a camera it reads
 * the camera's value, stores it in the matching field and returns it; without one it returns the
 * stored field. The effective pixel counts go through CameraAperture with the camera's largest
 * available binning. The device pixel counts switch to the full sensor size while the calibration
 * callback returns true.
 */
using System;
using System.Linq;

using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    [Serializable]
    public class CameraAccessor : ICameraAccessor
    {
        /// <summary>
        /// Set only by the two-argument constructor; while it is null, every value property below
        /// falls back to its backing field.
        /// </summary>
        ICameraAccessor camera = null;

        /// <summary>
        /// Fallback values returned when no camera is wrapped. The getters overwrite them with the
        /// last value read from a wrapped camera, and the specification constructor overwrites most
        /// of them; the two sensor pixel fields keep 2000 unless set through their setters.
        /// </summary>
        int effectiveHorizontalPixels_pixel = 512;
        int effectiveVerticalPixels_pixel = 512;
        int deviceEffectiveHorizontalPixels_pixel = 512;
        int deviceEffectiveVerticalPixels_pixel = 512;
        decimal verticalCellSize_um = 16m;
        decimal horizonalCellSize_um = 16m;
        int sensorHorizontalPixels_size = 2000;
        int sensorVerticalPixels_size = 2000;
        int darkCharge_ADU = 2000;
        bool isFPSSettingDisabled = false;
        bool isFastTimelaps = false;
        CameraProviderItems.DarkOffsetType darkOffsetType = CameraProviderItems.DarkOffsetType.Fixed;
        bool isDisconnectAtPowerOff = false;
        /// <summary>
        /// The default callback reports no calibration, so a parameterless or specification-built
        /// accessor has IsExecCalibration false.
        /// </summary>
        Func<bool> GetCalibrationFunction =() =>{ return false;};

        public CameraAccessor()
        {
        }

        /// <summary>
        /// Live mode: every value getter reads through this camera, and the callback is evaluated
        /// on each IsExecCalibration read, so its answer can change between reads.
        /// </summary>
        public CameraAccessor(ICameraAccessor camera, Func<bool> getCalibrationFunction)
        {
            this.camera = camera;
            this.GetCalibrationFunction = getCalibrationFunction;
        }

        /// <summary>
        /// Offline mode: device geometry comes from the specification, dark settings from the
        /// property object, and the effective pixel counts from the separate arguments. The camera
        /// stays null, so the getters return these copies. The setters only write fields, so the
        /// order of these assignments does not matter.
        /// </summary>
        public CameraAccessor(CameraBaseSpecification specification, CameraBaseProperty property, int effectiveHorizontalPixels_pixel, int effectiveVerticalPixels_pixel)
        {
            this.EffectiveHorizontalPixels_pixel = effectiveHorizontalPixels_pixel;
            this.EffectiveVerticalPixels_pixel = effectiveVerticalPixels_pixel;
            this.DeviceEffectiveHorizontalPixels_pixel = specification.EffectiveHorizontalPixels_pixel;
            this.DeviceEffectiveVerticalPixels_pixel = specification.EffectiveVerticalPixels_pixel;
            this.HorizonalCellSize_um = specification.HorizonalCellSize_um;
            this.VerticalCellSize_um = specification.VerticalCellSize_um;
            this.DarkCharge_ADU = property.DarkCharge_ADU;
            this.IsFPSSettingDisabled = property.IsFPSSettingDisabled;
            this.IsFastTimelaps = property.IsFastTimelaps;
            this.DarkOffsetType = property.DarkOffsetType;
            this.IsDisconnectAtPowerOff = property.IsDisconnectAtPowerOff;
        }

        /// <summary>
        /// Passed straight to the wrapped camera, with no stored fallback, unlike the value
        /// properties below.
        /// </summary>
        public ICameraFunction IFunction
        {
            get
            {
                ICameraFunction ret = camera.IFunction;
                return (ret == null) ? null : ret;
            }
        }
        public ICameraProperty IProperty
        {
            get
            {
                ICameraProperty ret = camera.IProperty;
                return (ret == null) ? null : ret;
            }
        }
        public ICameraSequenceProvider ISequenceProvider
        {
            get
            {
                ICameraSequenceProvider ret = camera.ISequenceProvider;
                return (ret == null) ? null : ret;
            }
        }

        public int EffectiveHorizontalPixels_pixel
        { 
            get
            {
                // With a camera, the count comes from CameraAperture given the camera's effective
                // width and the largest entry in its AvailableBinnings; Max throws
                // InvalidOperationException if that collection is empty. The result is also kept
                // in the field.
                if (camera == null)
                    return this.effectiveHorizontalPixels_pixel;
                else
                    return this.effectiveHorizontalPixels_pixel =
                        CameraAperture.GetEffectiveHolizontalPixels_pixel(
                            camera.EffectiveHorizontalPixels_pixel,
                            camera.IProperty.AvailableBinnings.Max());
            }
            set
            {
                this.effectiveHorizontalPixels_pixel = value;
            }
        }
        public int EffectiveVerticalPixels_pixel
        {
            get
            {
                if (camera == null)
                    return this.effectiveVerticalPixels_pixel;
                else
                    return this.effectiveVerticalPixels_pixel =
                        CameraAperture.GetEffectiveVerticalPixels_pixel(
                            camera.EffectiveVerticalPixels_pixel,
                            camera.IProperty.AvailableBinnings.Max());
            }
            set
            {
                this.effectiveVerticalPixels_pixel = value;
            }
        }
        public int DeviceEffectiveHorizontalPixels_pixel
        {
            get
            {
                // During calibration the full sensor width is reported instead of the effective
                // width: a camera reporting 2000 sensor and 512 effective pixels gives 2000 while
                // the callback returns true and 512 otherwise.
                if (camera != null)
                    return this.deviceEffectiveHorizontalPixels_pixel = IsExecCalibration ? camera.SensorHorizontalPixels : camera.EffectiveHorizontalPixels_pixel;
                else
                    return this.deviceEffectiveHorizontalPixels_pixel;
            }
            set
            {
                this.deviceEffectiveHorizontalPixels_pixel = value;
            }
        }
        public int DeviceEffectiveVerticalPixels_pixel
        {
            get
            {
                if (camera != null)
                    return this.deviceEffectiveVerticalPixels_pixel = IsExecCalibration ? camera.SensorVerticalPixels : camera.EffectiveVerticalPixels_pixel;
                else
                    return this.deviceEffectiveVerticalPixels_pixel;
            }
            set
            {
                this.deviceEffectiveVerticalPixels_pixel = value;
            }
        }
        public decimal VerticalCellSize_um
        {
            get
            {
                if (camera == null)
                    return this.verticalCellSize_um;
                else
                    return this.verticalCellSize_um = camera.VerticalCellSize_um;
            }
            set
            {
                this.verticalCellSize_um = value;
            }
        }
        public decimal HorizonalCellSize_um
        {
            get
            {
                if (camera == null)
                    return this.horizonalCellSize_um;
                else
                    return this.horizonalCellSize_um = camera.HorizonalCellSize_um;
            }
            set
            {
                this.horizonalCellSize_um = value;
            }
        }
        public int SensorHorizontalPixels
        {
            get
            {
                if (camera == null)
                    return this.sensorHorizontalPixels_size;
                else
                    return this.sensorHorizontalPixels_size = camera.SensorHorizontalPixels;
            }
            set
            {
                this.sensorHorizontalPixels_size = value;
            }
        }
        public int SensorVerticalPixels
        {
            get
            {
                if (camera == null)
                    return this.sensorVerticalPixels_size;
                else
                    return this.sensorVerticalPixels_size = camera.SensorVerticalPixels;
            }
            set
            {
                this.sensorVerticalPixels_size = value;
            }
        }
        public int DarkCharge_ADU
        {
            get
            {
                if (camera == null)
                    return this.darkCharge_ADU;
                else
                    return this.darkCharge_ADU = camera.DarkCharge_ADU;
            }
            set
            {
                this.darkCharge_ADU = value;
            }
        }
        public bool IsFPSSettingDisabled
        {
            get
            {
                // Assigning through the property runs the setter, which writes the field, and the
                // assignment expression yields the camera's value, so the getter is not entered
                // again.
                if (camera == null)
                    return this.isFPSSettingDisabled;
                else
                    return IsFPSSettingDisabled = camera.IsFPSSettingDisabled;
            }
            set
            {
                this.isFPSSettingDisabled = value;
            }
        }
        public bool IsFastTimelaps
        {
            get
            {
                if (camera == null)
                    return this.isFastTimelaps;
                else
                    return IsFastTimelaps = camera.IsFastTimelaps;
            }
            set
            {
                this.isFastTimelaps = value;
            }
        }
        public CameraProviderItems.DarkOffsetType DarkOffsetType
        {
            get
            {
                if (camera == null)
                    return this.darkOffsetType;
                else
                    return DarkOffsetType = camera.DarkOffsetType;
            }
            set
            {
                this.darkOffsetType = value;
            }
        }
        public bool IsDisconnectAtPowerOff
        {
            get
            {
                if (camera == null)
                    return this.isDisconnectAtPowerOff;
                else
                    return IsDisconnectAtPowerOff = camera.IsDisconnectAtPowerOff;
            }
            set
            {
                this.isDisconnectAtPowerOff = value;
            }
        }
        public bool IsExecCalibration
        {
            // Invokes the callback on every read rather than caching its answer.
            get { return GetCalibrationFunction(); }
        }
        
        /// <summary>
        /// Declared with new, so it hides object.ToString instead of overriding it: calls through
        /// an object-typed reference, including string formatting, use the default object text.
        /// Returns null when no camera is wrapped, otherwise the wrapped camera's text.
        /// </summary>
        public new String ToString()
        {
            return (camera == null) ? null : camera.ToString();
        }
    }
}
