/*
 * Builds the run summary from a finished imaging run. Header fields come from the machine info,
 * the file info, the result timings and the plate product's size. Create then adds one sample
 * plate entry, one channel entry per protocol and setting channel pair, and an image-AF entry when
 * soft focus is on. Each channel entry takes its pixel size and pixel counts from the result's
 * per-channel info and calibration info, and it takes its original pixel counts from the camera
 * aperture when stitched images are written. The AF entry goes through the same channel builder
 * and is then rescaled by the binning ratio. All helpers are static and share no state, so Create
 * is the only entry point.
 */
using System;
using System.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Channel = Welbetor.LS.ICM.Models.ModelData.Schema.Channel;
using ChannelList = Welbetor.LS.ICM.Models.ModelData.Schema.ChannelList;
using ChannelInfo = Welbetor.LS.ICM.Models.ModelData.Schema.ChannelInfo;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
    /// <summary>
    /// Builds the run summary: the plate, one channel entry per measured channel plus an optional
    /// image-AF channel, counts and a completion status.
    /// </summary>
    class MeasurementDetailCreator
    {
        /// <summary>
        /// TimePointCount and FieldCount are the dimension maxima taken directly, while ZCount goes
        /// through GetZCount, which can replace Z.Max with 1. BeginTime and EndTime are converted
        /// from their offsets to the local time zone of the machine running this code.
        /// </summary>
        public static MeasurementDetail Create(string measurementFolderName, string releaseNumber, MeasurementProtocol protocol, ImagingResult result, string mesFileName, MeasurementSetting mes, string wpiFileName, WellPlate wpi, string wppFileName, WellPlateProduct wpp)
        {
            // Title comes from the measurement folder name, and the operator is the last updating
            // user, falling back to the creator.
            var measurementDetail = new MeasurementDetail
            {
                Version = 1.0m,
                TargetSystem = GetTargetSystem(result.MachineInfo),
                ReleaseNumber = releaseNumber,
                OperatorName = GetOperatorName(result.FileInformation),
                Title = measurementFolderName,
                Application = "",
                BeginTime = result.ResultInfo.BeginTime.LocalDateTime,
                EndTime = result.ResultInfo.EndTime.LocalDateTime,
                MeasurementSettingFileName = mesFileName,
                ColumnCount = wpp.Columns,
                RowCount = wpp.Rows,
                TimePointCount = result.ImageDataInfo.DimensionsInfo.T.Max,
                FieldCount = result.ImageDataInfo.DimensionsInfo.F.Max,
                ZCount = GetZCount(result.ImageDataInfo.DimensionsInfo, mes),
                Status = GetStatus(result.ResultInfo.Result)
            };

            var mesWpi = CreateMeasurementSamplePlate(wpiFileName, wppFileName, wpi);
            // The summary gets exactly one plate entry.
            measurementDetail.MeasurementSamplePlate.Add(mesWpi);

            // Each pair holds the protocol channel as Item1 and the setting channel as Item2.
            var pairCh = MeasurementSettingCreator.CreateMeasurementChPair(protocol.ImagingProtocol.ChannelList, mes.ChannelList);

            foreach (var pair in pairCh)
            {
                // The setting channel's Ch number becomes the output channel number, while the
                // protocol channel supplies the camera, emission and lookup number used to find
                // the result info.
                var mesCh = CreateMeasurementChannel(pair.Item2.Ch, pair.Item1, result);
                measurementDetail.MeasurementChannel.Add(mesCh);
            }

            var focusSetting = protocol.ImagingProtocol.FocusSetting;
            if (focusSetting.IsSoftFocusEnabled)
            {
                // The AF entry is always appended after every measured channel, and its Ch is the
                // index returned for the image-AF channel in the setting list.
                var mesCh = CreateImageAFMeasurementChannel(MeasurementSettingCreator.GetImageAFChIndex(mes.ChannelList), protocol.ImagingProtocol.ChannelList, focusSetting, result);
                measurementDetail.MeasurementChannel.Add(mesCh);
            }

            return measurementDetail;
        }

        private static string GetTargetSystem(MachineInfo info)
        {
            // String concatenation turns a null part into an empty string, so the separator is
            // always present; for example, product "P" with a null serial gives "P_".
            return info.ProductID + "_" + info.SerialNumber;
        }

        private static string GetOperatorName(FileInformation info)
        {
            // A null or empty last-update user falls back to the creator, which is returned as is
            // even when it is empty too.
            if (!string.IsNullOrEmpty(info.LastUpdateUser))
            {
                return info.LastUpdateUser;
            }

            return info.CreateUser;
        }

        /// <summary>
        /// Aborted gives 0, normal completion and warnings give 1&lt;&lt;24 (16777216), errors give
        /// 1&lt;&lt;28 (268435456), and anything else gives null.
        /// </summary>
        private static int? GetStatus(EMeasurementResult result)
        {
            // Stays null for any enum value not listed below, so the Status attribute is left
            // unset for it.
            int? status = null;

            switch (result)
            {
                case EMeasurementResult.Aborted:
                    status = 0;
                    break;
                case EMeasurementResult.Completed:
                case EMeasurementResult.Stopped:
                    status = 1 << 24;
                    break;
                case EMeasurementResult.UnexpectedAbort:
                    status = 1 << 28;
                    break;
                default:
                    break;
            }

            return status;
        }

        /// <summary>
        /// Reports Z.Max only when some 3D acquire action has no image processing, meaning it keeps
        /// raw slices. Projection-only runs report 1.
        /// </summary>
        private static int GetZCount(DimensionsInfo info, MeasurementSetting mes)
        {
            var hasZStack = false;

            // Every timeline and every action is checked, and a single 3D acquire action without
            // image processing is enough. Example: a run with one projecting 3D action and one 3D
            // action with empty processing reports Z.Max.
            foreach (var tl in mes.Timelapse.Timeline)
            {
                foreach (var action in tl.ActionList.ActionItem)
                {
                    if (action is IActionAcquire3D && string.IsNullOrEmpty((action as IActionAcquire3D).ImageProcessing))
                    {
                        hasZStack = true;
                        // This break leaves only the inner loop; the outer loop keeps scanning the
                        // remaining timelines without changing the result.
                        break;
                    }
                }
            }

            if (!hasZStack)
            {
                return 1;
            }

            return info.Z.Max;
        }

        private static MeasurementSamplePlate CreateMeasurementSamplePlate(string wpiFileName, string wppFileName, WellPlate wpi)
        {
            // The plate name comes from the well plate, while both file names are passed through
            // unchanged.
            var plate = new MeasurementSamplePlate
            {
                Name = wpi.Name,
                WellPlateFileName = wpiFileName,
                WellPlateProductFileName = wppFileName
            };

            return plate;
        }

        private static MeasurementChannel CreateMeasurementChannel(int mesChNumber, Channel ch, ImagingResult result)
        {
            // Single throws unless the result holds exactly one info entry for this channel, and
            // the same applies to calibration.
            var chInfo = result.ChannelInfoList.Single(item => item.Ch == ch.Number);
            var calibInfo = result.CalibrationInfoList.Single(item => item.Ch == ch.Number);

            // Pixel size is divided by the magnification calibration ratio; for example, 6.5 with
            // a ratio of 20 gives 0.325. InputLevel is the largest value the bit depth can hold:
            // bit depth 12 gives 2^12 − 1 = 4095.
            var chResult = new MeasurementChannel
            {
                Ch = mesChNumber,
                HorizontalPixelDimension = (double)(chInfo.HorizontalPixelSize / calibInfo.MagnificationCalibrateRatio),
                VerticalPixelDimension = (double)(chInfo.VerticalPixelSize / calibInfo.MagnificationCalibrateRatio),
                CameraNumber = ch.CameraSetting.Number,
                InputBitDepth = ch.CameraSetting.Camera.IProperty.BitDepth,
                InputLevel = (int)(Math.Pow(2, ch.CameraSetting.Camera.IProperty.BitDepth) - 1),
                HorizontalPixels = chInfo.PixelWidth,
                VerticalPixels = chInfo.PixelHeight,
                FilterWheelPosition = ch.Emission.FilterWheelIndex,
                FilterPosition = ch.Emission.FilterWheelPosition,
                ShadingCorrectionSource = "",
                ObjectiveMagnificationRatio = (double)calibInfo.MagnificationCalibrateRatio
            };

            // These can be larger than HorizontalPixels and VerticalPixels when stitched images
            // are written.
            GetOriginalPixels(result, ch, chInfo, out int? originalHorizontalPixels, out int? originalVerticalPixels);
            chResult.OriginalHorizontalPixels = originalHorizontalPixels;
            chResult.OriginalVerticalPixels = originalVerticalPixels;

            return chResult;
        }

        private static MeasurementChannel CreateImageAFMeasurementChannel(int chIndex, ChannelList chSetting, FocusSetting focusSetting, ImagingResult result)
        {
            // The image-AF channel reuses the settings of the channel chosen by the soft-focus
            // method, but with its own binning.
            var afCh = focusSetting.SFParameter.GetSFMethodParameter(chSetting, out Channel afChSetting);

            // The entry is first built as an ordinary channel from the AF setting channel, so its
            // size and pixel counts still reflect the imaging binning until the lines below
            // rescale them.
            var chResult = CreateMeasurementChannel(chIndex, afChSetting, result);

            // Ratio of AF binning to imaging binning. Example: 4 over 2 gives 2, which doubles
            // pixel size and halves the pixel counts.
            var binning = (double)afCh.Binning / afChSetting.CameraSetting.Binning;

            // A coarser AF binning makes each pixel cover more sample, so the pixel size grows by
            // the ratio.
            chResult.HorizontalPixelDimension *= binning;
            chResult.VerticalPixelDimension *= binning;

            // オリジナルのピクセル数を計算し直す
            chResult.OriginalHorizontalPixels = (int)(chResult.OriginalHorizontalPixels / binning);
            chResult.OriginalVerticalPixels = (int)(chResult.OriginalVerticalPixels / binning);

            //オリジナルのピクセル数からピクセル数を再計算
            chResult.HorizontalPixels = chResult.OriginalHorizontalPixels;
            // The AF entry's pixel counts are replaced by the rescaled originals, so its counts
            // and original counts end up equal.
            chResult.VerticalPixels = chResult.OriginalVerticalPixels;

            return chResult;
        }

        /// <summary>
        /// ステッチの有無、ステッチありになった理由などからオリジナルのピクセル数を取得する
        /// </summary>
        private static void GetOriginalPixels(ImagingResult result, Channel settingCh, ChannelInfo resultCh, out int? originalHorizontalPixels, out int? originalVerticalPixels)
        {
            // Both stitch flags must be set; stitching without writing stitched images uses the
            // channel's own pixel size.
            var stitchParameter = result.CameraApertureResults.StitchParameter;

            //ステッチした画像がある場合は、画像のサイズが大きい
            if (stitchParameter.IsStitchEnabled && stitchParameter.IsWritingStitchedImageEnabled)
            {
                // Single throws unless exactly one aperture matches the channel's camera.
                var cameraAperture = result.CameraApertureResults.Single(item => item.CameraNumber == resultCh.CameraNumber);
                // The aperture size is divided by the imaging binning of the setting channel. For
                // example, 4096 with a binning of 2 gives 2048.
                originalHorizontalPixels = cameraAperture.HorizontalPixels / settingCh.CameraSetting.Binning;
                originalVerticalPixels = cameraAperture.VerticalPixels / settingCh.CameraSetting.Binning;
            }
            else
            {
                // Without stitched images, the original counts equal the channel's reported pixel
                // counts.
                originalHorizontalPixels = resultCh.PixelWidth;
                originalVerticalPixels = resultCh.PixelHeight;
            }
        }

    }
}
