/*
 * Builds a CameraAccessor for the camera named in a CameraParameter. For each model handled
 * inline, a fixed default specification (sensor size, cell size, gain type, binnings) and a
 * default property set (binning, frame transfer time, bit depth, zoom, dark-frame and flat-field
 * values) are written into param.Camera. A model-specific provider is then constructed from param
 * and serves as both the IFunction and the IProperty. Names not handled inline are looked up in a
 * table of creator objects, which supply the function, the property and a list of sequence methods
 * themselves. The chosen pair is wrapped in a Camera, handed to a CameraAccessor with the caller's
 * callback, and any collected sequences are registered on that accessor.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.C4742_80_12AG;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ImagEM;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Dummy;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    public class CameraFactory
    {
        /// <summary>
        /// Checks the six explicit names in order, then the creator table, and throws if nothing
        /// matches. For the explicit names, param.Camera is modified in place before the provider
        /// is built. The function callback is only forwarded to the accessor.
        /// </summary>
        public static CameraAccessor CreateInstance(CameraParameter param, Func<bool> function)
        {
            IFunction cameraFunction;
            IProperty property;
            // Only the creator-table path can add to this list, so for the explicitly handled
            // models it stays empty and no sequences are registered on the accessor.
            List<ICameraSequenceMethod> sequences = new List<ICameraSequenceMethod>();

            // Rebuilt on every call and consulted only after every explicit name comparison fails,
            // so a name handled by an explicit branch never reaches its creator.
            Dictionary<CameraName, ICameraCrator> creater = new Dictionary<CameraName, ICameraCrator>();
            creater.Add(CameraName.ORCA_Flash_40, new Camera.Hamamatsu.OrcaFlash4_CameraCreator());
            creater.Add(CameraName.ORCA_Fusion, new Camera.Hamamatsu.OrcaFusion_CameraCreator());

            if (param.Camera.Name == CameraName.C9100_13)
            {
                // C9100_13 gets a 512 x 512 (0x200) sensor with 16 µm cells and binnings 1, 2 and
                // 4.
                CameraParameter.CameraInfo info = param.Camera;
                CameraParameter.CameraInfo info2 = param.Camera;
                CameraBaseSpecification specDefault = new CameraBaseSpecification();
                specDefault.EffectiveHorizontalPixels_pixel = 0x200;
                specDefault.EffectiveVerticalPixels_pixel = 0x200;
                specDefault.SensorHorizontalPixels = 0x200;
                specDefault.SensorVerticalPixels = 0x200;
                specDefault.HorizonalCellSize_um = 16M;
                specDefault.VerticalCellSize_um = 16M;
                specDefault.GainType = CameraParameter.ECameraGainType.Percent;
                specDefault.AvailableBinnings = new int[] { 1, 2, 4 };
                // The same specification is written as both the default and the current spec of
                // param.Camera.
                info2.SpecDefault = specDefault = specDefault;
                info.Spec = specDefault;
                CameraParameter.CameraInfo info3 = param.Camera;
                CameraParameter.CameraInfo info4 = param.Camera;
                CameraBaseProperty property2 = new CameraBaseProperty();
                property2.Binning = 1;
                // 0x88b8 is 35000 µs.
                property2.FrameTranceferTime_us = 0x88b8;
                property2.BitDepth = 0x10;
                property2.OpticalZooms = 1.0M;
                property2.ExposureTimesForDarkFrameAcquisition_ms = 100;
                // Eleven gain steps, 0 to 100 in steps of 10, are listed for dark-frame
                // acquisition.
                property2.GainValueForDarkFrameAcquisition_percent = new int[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
                property2.DarkCharge_ADU = 0x7d0;
                // 0x2710 is 10000 ADU.
                property2.ThreshLimitForFlatFieldCalibration_ADU = 0x2710;
                info4.PropertyDefault = property2 = property2;
                info3.Property = property2;
                // The defaults are already set on param when it is passed to the provider's
                // constructor, and that one provider object serves as both function and property.
                ImagEM provider = new ImagEM(param);
                cameraFunction = provider;
                property = provider;
            }
            else if (param.Camera.Name == CameraName.C9100_14)
            {
                // C9100_14 also uses ImagEM but with a 1024 x 1024 sensor (0x400) and 13 µm cells.
                CameraParameter.CameraInfo info5 = param.Camera;
                CameraParameter.CameraInfo info6 = param.Camera;
                CameraBaseSpecification specification2 = new CameraBaseSpecification();
                specification2.EffectiveHorizontalPixels_pixel = 0x400;
                specification2.EffectiveVerticalPixels_pixel = 0x400;
                specification2.SensorHorizontalPixels = 0x400;
                specification2.SensorVerticalPixels = 0x400;
                specification2.HorizonalCellSize_um = 13M;
                specification2.VerticalCellSize_um = 13M;
                specification2.GainType = CameraParameter.ECameraGainType.Percent;
                specification2.AvailableBinnings = new int[] { 1, 2, 4 };
                info6.SpecDefault = specification2 = specification2;
                info5.Spec = specification2;
                CameraParameter.CameraInfo info7 = param.Camera;
                CameraParameter.CameraInfo info8 = param.Camera;
                CameraBaseProperty property3 = new CameraBaseProperty();
                property3.Binning = 1;
                // 0x19e10 is 106000 µs, three times the C9100_13 value of 35000 µs.
                property3.FrameTranceferTime_us = 0x19e10;
                property3.BitDepth = 0x10;
                // 1.7 zoom, where every other inline branch uses 1.0.
                property3.OpticalZooms = 1.7M;
                property3.ExposureTimesForDarkFrameAcquisition_ms = 100;
                property3.GainValueForDarkFrameAcquisition_percent = new int[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
                property3.DarkCharge_ADU = 2000;
                property3.ThreshLimitForFlatFieldCalibration_ADU = 0x2710;
                info8.PropertyDefault = property3 = property3;
                info7.Property = property3;
                ImagEM imagEMX2 = new ImagEM(param);
                cameraFunction = imagEMX2;
                property = imagEMX2;
            }
            else if (param.Camera.Name == CameraName.ORCA)
            {
                // ORCA is served by the Dummy provider, with a 2000 x 2000 sensor (0x7d0), 6.5 µm
                // cells and binnings up to 8.
                CameraParameter.CameraInfo info9 = param.Camera;
                CameraParameter.CameraInfo info10 = param.Camera;
                CameraBaseSpecification specification3 = new CameraBaseSpecification();
                specification3.EffectiveHorizontalPixels_pixel = 0x7d0;
                specification3.EffectiveVerticalPixels_pixel = 0x7d0;
                specification3.SensorHorizontalPixels = 0x7d0;
                specification3.SensorVerticalPixels = 0x7d0;
                specification3.HorizonalCellSize_um = new decimal(6.5);
                specification3.VerticalCellSize_um = new decimal(6.5);
                specification3.GainType = CameraParameter.ECameraGainType.Percent;
                specification3.AvailableBinnings = new int[] { 1, 2, 4, 8 };
                info10.SpecDefault = specification3 = specification3;
                info9.Spec = specification3;
                CameraParameter.CameraInfo info11 = param.Camera;
                CameraParameter.CameraInfo info12 = param.Camera;
                CameraBaseProperty property4 = new CameraBaseProperty();
                property4.Binning = 1;
                property4.FrameTranceferTime_us = 0x2710;
                property4.BitDepth = 0x10;
                property4.OpticalZooms = 1.0M;
                property4.ExposureTimesForDarkFrameAcquisition_ms = 100;
                // A one-element int array, so the only dark-frame gain is 0.
                property4.GainValueForDarkFrameAcquisition_percent = new int[1];
                property4.DarkCharge_ADU = 100;
                property4.ThreshLimitForFlatFieldCalibration_ADU = 0x2710;
                // Of the inline branches, only ORCA and DUMMY set this flag; the others leave
                // whatever CameraBaseProperty starts with.
                property4.IsFastTimelaps = true;
                info12.PropertyDefault = property4 = property4;
                info11.Property = property4;
                Dummy dummy = new Dummy(param);
                cameraFunction = dummy;
                property = dummy;
            }
            else if (param.Camera.Name == CameraName.DUMMY)
            {
                // DUMMY reuses the C9100_13 geometry (512 x 512, 16 µm, binnings 1, 2, 4), but
                // pairs it with the Dummy provider, a single dark-frame gain of 0 and fast
                // timelapse enabled.
                CameraParameter.CameraInfo info13 = param.Camera;
                CameraParameter.CameraInfo info14 = param.Camera;
                CameraBaseSpecification specification4 = new CameraBaseSpecification();
                specification4.EffectiveHorizontalPixels_pixel = 0x200;
                specification4.EffectiveVerticalPixels_pixel = 0x200;
                specification4.SensorHorizontalPixels = 0x200;
                specification4.SensorVerticalPixels = 0x200;
                specification4.HorizonalCellSize_um = 16M;
                specification4.VerticalCellSize_um = 16M;
                specification4.GainType = CameraParameter.ECameraGainType.Percent;
                specification4.AvailableBinnings = new int[] { 1, 2, 4 };
                info14.SpecDefault = specification4 = specification4;
                info13.Spec = specification4;
                CameraParameter.CameraInfo info15 = param.Camera;
                CameraParameter.CameraInfo info16 = param.Camera;
                CameraBaseProperty property5 = new CameraBaseProperty();
                property5.Binning = 1;
                property5.FrameTranceferTime_us = 0x2710;
                property5.BitDepth = 0x10;
                property5.OpticalZooms = 1.0M;
                property5.ExposureTimesForDarkFrameAcquisition_ms = 100;
                property5.GainValueForDarkFrameAcquisition_percent = new int[1];
                property5.DarkCharge_ADU = 0x7d0;
                property5.ThreshLimitForFlatFieldCalibration_ADU = 0x2710;
                property5.IsFastTimelaps = true;
                info16.PropertyDefault = property5 = property5;
                info15.Property = property5;
                Dummy dummy2 = new Dummy(param);
                cameraFunction = dummy2;
                property = dummy2;
            }
            else if (param.Camera.Name == CameraName.C4742_80_12AG)
            {
                // The only non-square inline sensor: 1024 wide (0x400) by 1344 high (0x540), with
                // 6.45 µm cells.
                CameraParameter.CameraInfo info17 = param.Camera;
                CameraParameter.CameraInfo info18 = param.Camera;
                CameraBaseSpecification specification5 = new CameraBaseSpecification();
                specification5.EffectiveHorizontalPixels_pixel = 0x400;
                specification5.EffectiveVerticalPixels_pixel = 0x540;
                specification5.SensorHorizontalPixels = 0x400;
                specification5.SensorVerticalPixels = 0x540;
                specification5.HorizonalCellSize_um = new decimal(6.45);
                specification5.VerticalCellSize_um = new decimal(6.45);
                specification5.GainType = CameraParameter.ECameraGainType.Percent;
                specification5.AvailableBinnings = new int[] { 1, 2, 4 };
                info18.SpecDefault = specification5 = specification5;
                info17.Spec = specification5;
                CameraParameter.CameraInfo info19 = param.Camera;
                CameraParameter.CameraInfo info20 = param.Camera;
                CameraBaseProperty property6 = new CameraBaseProperty();
                property6.Binning = 1;
                // 0x1d4c0 is 120000 µs.
                property6.FrameTranceferTime_us = 0x1d4c0;
                property6.BitDepth = 0x10;
                property6.OpticalZooms = 1.0M;
                property6.ExposureTimesForDarkFrameAcquisition_ms = 100;
                property6.GainValueForDarkFrameAcquisition_percent = new int[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
                // Dark charge 300 and flat-field threshold 500 ADU, well below the 2000 and 10000
                // ADU used for the C9100 models.
                property6.DarkCharge_ADU = 300;
                property6.ThreshLimitForFlatFieldCalibration_ADU = 500;
                info20.PropertyDefault = property6 = property6;
                info19.Property = property6;
                C4742_80_12AG c4742 = new C4742_80_12AG(param);
                cameraFunction = c4742;
                property = c4742;
            }
            else if (param.Camera.Name == CameraName.Zyla_55)
            {
                // Zyla_55 uses a 2560 x 2160 sensor (0xa00 x 0x870) and binnings up to 8.
                CameraParameter.CameraInfo info21 = param.Camera;
                CameraParameter.CameraInfo info22 = param.Camera;
                CameraBaseSpecification specification6 = new CameraBaseSpecification();
                specification6.EffectiveHorizontalPixels_pixel = 0xa00;
                specification6.EffectiveVerticalPixels_pixel = 0x870;
                specification6.SensorHorizontalPixels = 0xa00;
                specification6.SensorVerticalPixels = 0x870;
                specification6.HorizonalCellSize_um = new decimal(6.5);
                specification6.VerticalCellSize_um = new decimal(6.5);
                // The only inline branch with Select gain instead of Percent; its dark-frame gain
                // is therefore given as a string list.
                specification6.GainType = CameraParameter.ECameraGainType.Select;
                specification6.AvailableBinnings = new int[] { 1, 2, 4, 8 };
                info22.SpecDefault = specification6 = specification6;
                info21.Spec = specification6;
                CameraParameter.CameraInfo info23 = param.Camera;
                CameraParameter.CameraInfo info24 = param.Camera;
                CameraBaseProperty property7 = new CameraBaseProperty();
                property7.Binning = 1;
                // 0x30d40 is 200000 µs, the longest frame transfer time of the inline branches.
                property7.FrameTranceferTime_us = 0x30d40;
                property7.BitDepth = 0x10;
                property7.OpticalZooms = 1.0M;
                property7.ExposureTimesForDarkFrameAcquisition_ms = 100;
                // A single-entry string list takes the place of the integer percent list used by
                // the other branches.
                property7.GainSelectForDarkFrameAcquisition_percent = new string[] { "" };
                property7.DarkCharge_ADU = 100;
                property7.ThreshLimitForFlatFieldCalibration_ADU = 500;
                info24.PropertyDefault = property7 = property7;
                info23.Property = property7;
                Zyla zyla = new Zyla(param);
                cameraFunction = zyla;
                property = zyla;
            }

            //Orca 対応
            else if (creater.ContainsKey(param.Camera.Name))
            {
                // The creator fills cameraFunction and property through out parameters and may
                // append to sequences by ref.
                creater[param.Camera.Name].Create(param, out cameraFunction, out property, ref sequences);
            }
            else
            {
                // The exception message is a localized format string with the unrecognized camera
                // name inserted.
                throw new ArgumentOutOfRangeException(string.Format(Resources.EXEC_CameraFactory_NameError, param.Camera.Name.ToString()));
            }


            // The callback goes to the CameraAccessor, while the Camera itself receives only
            // param, the function and the property.
            CameraAccessor accessor = new CameraAccessor(new Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Camera(param, cameraFunction, property), function);
            // Adds the creator-supplied sequences, if any, to the accessor's sequence provider.
            accessor.ISequenceProvider.List.AddRange(sequences);
            return accessor;
        }
    }
}
