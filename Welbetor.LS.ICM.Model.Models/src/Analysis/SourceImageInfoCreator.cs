/*
 * Builds per-channel dark-offset settings for analysis, keyed by channel number, for every enabled
 * channel of the protocol. The three Create overloads differ in where the offset comes from: the
 * flat-field correction's dark image, calibration data stored with an imaging result, or the
 * camera's dark charge alone. The first two also record the dark image path when that file exists
 * and a scale from FlatFieldCorrection.GetDarkImageScale. GetBaseIntensityImageOffset is the
 * shared fallback when no dark image is available.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.Analysis
{
    public class SourceImageInfoCreator
    {
        public Dictionary<int, SourceImageInfo> Create(FlatFieldCorrection flatFieldCorrection, ProtocolProvider protocolProvider)
        {
            var dic = new Dictionary<int, SourceImageInfo>();

            foreach (Channel ch in protocolProvider.Imaging.Protocol.EnabledChannels)
            {
                var scale = 1d;
                string darkRef = string.Empty;
                var darkOffset = GetDarkMeanValueCQ(ch, flatFieldCorrection, ref darkRef, ref scale, protocolProvider.Imaging.Protocol.Wells.StitchParameter.CanStitchImage);

                var sourceImageInfo = new SourceImageInfo()
                {
                    BaseIntensityImageOffsetRefAddr = darkRef,
                    BaseIntensityImageOffset = darkOffset,
                    BaseIntensityImageScaleSize = scale,
                    AnalysisImageConvertor = new AnalysisImageConvertor()
                };
                // Add throws if two enabled channels share a number.
                dic.Add(ch.Number, sourceImageInfo);
            }
            return dic;
        }


        private double GetDarkMeanValueCQ(Channel ch, FlatFieldCorrection flatFieldCorrection, ref string darkPath, ref double scale, bool useCrop)
        {
            // With dark-value addition off, the offset is 0, the path stays empty and the scale
            // stays 1.
            if (!flatFieldCorrection.IsAddingDarkValue)
            {
                return 0;
            }

            var darkYCVImage = flatFieldCorrection.GetDarkImage(ch,false, useCrop);
            if(darkYCVImage is null)
            {
                // Without a dark image, the camera-derived offset is used, and the path stays
                // empty and the scale stays 1.
                return GetBaseIntensityImageOffset(ch);
            }
            darkPath = darkYCVImage.Description.FileNameFullPath;
            // The path is cleared when the file is absent, but the offset still comes from the
            // loaded image's mean.
            if (!File.Exists(darkPath))
            {
                darkPath = string.Empty;
            }
            // The scale is fetched only when a dark image exists.
            scale = FlatFieldCorrection.GetDarkImageScale(ch);
            return (double)darkYCVImage.Mean;
        }


        /// <summary>
        /// データベース登録分を有して、画像偏差補正を作成します。
        /// </summary>
        public Dictionary<int, SourceImageInfo> Create(string path, ImagingResult result, ProtocolProvider protocolProvider)
        {
            var dic = new Dictionary<int, SourceImageInfo>();
            foreach (Channel ch in protocolProvider.Imaging.Protocol.EnabledChannels)
            {
                var scale = 1d;
                string darkRef = string.Empty;
                var darkOffset = GetDarkMeanValueHDD(path,ch, result, ref darkRef, ref scale);

                var sourceImageInfo = new SourceImageInfo()
                {
                    BaseIntensityImageOffsetRefAddr = darkRef,
                    BaseIntensityImageOffset = darkOffset,
                    BaseIntensityImageScaleSize = scale,
                    AnalysisImageConvertor = new AnalysisImageConvertor()
                };
                dic.Add(ch.Number, sourceImageInfo);
            }
            return dic;
        }

        /// <summary>
        /// ダーク画像取得
        /// </summary>
        private double GetDarkMeanValueHDD(string path, Channel ch, ImagingResult result, ref string darkPath, ref double scale)
        {
            // Expects one calibration entry per enabled channel; SingleOrDefault throws if there
            // are several.
            var resulttionAssays = result.CalibrationInfoList.SingleOrDefault(item => item.Ch == ch.Number);

            //抽出
            darkPath = Path.Combine(path, resulttionAssays.DarkPath);

            if (!File.Exists(darkPath))
            {
                darkPath = string.Empty;
            }
            //DB 登録した平均値を利用して、差分補正値を作成します。 
            double sourceImageOffset;
            // The offset comes from the stored value first, then from the camera when there is no
            // dark file, then from the mean of the dark TIFF. The scale is set in every case, even
            // when the offset comes from the database.
            if (resulttionAssays.BaseIntensityOffset != null)
            {
                sourceImageOffset = (double)resulttionAssays.BaseIntensityOffset;
            }
            else if (string.IsNullOrEmpty(darkPath))
            {
                // If the file was missing, darkPath is empty at this point, so the camera-derived
                // offset is used instead.
                sourceImageOffset = GetBaseIntensityImageOffset(ch);
            }
            else
            {
                var darkYCVImage = ImageLib.Images.YCVImageLoader.LoadFromStandardTiffFile(new FileInfo(darkPath));
                sourceImageOffset = darkYCVImage.Mean;
            }

            //比率操作：ダーク画像の平均値を出すときに行わなくていいので最後に計算
            scale = FlatFieldCorrection.GetDarkImageScale(ch);

            return sourceImageOffset;
        }


        /// <summary>
        ///  測定時暗電流補正
        /// </summary>
        public Dictionary<int, SourceImageInfo> Create(ProtocolProvider protocolProvider, bool isAddingDarkValue = true)
        {
            var dic = new Dictionary<int, SourceImageInfo>();
            foreach (Channel ch in protocolProvider.Imaging.Protocol.EnabledChannels)
            {
                var sourceImageInfo = new SourceImageInfo()
                {
                    BaseIntensityImageOffset = (isAddingDarkValue == true) ? GetBaseIntensityImageOffset(ch) : 0,
                    AnalysisImageConvertor = new AnalysisImageConvertor()
                };
                dic.Add(ch.Number, sourceImageInfo);
            }

            return dic;
        }

        /// <summary>
        /// 測定時暗電流補正
        /// これは補正値に用いるのみ。 ダーク画像そのものではない。
        /// </summary>
        public static double GetBaseIntensityImageOffset(Channel ch)
        {
            var darkOffsetIntensity = ch.CameraSetting.Camera.DarkCharge_ADU;

            //	bin加算方式の場合は、加算した分だけ加算しておきます。
            if (ch.CameraSetting.Camera.DarkOffsetType == ImageLib.ICaptureDevice.CameraProviderItems.DarkOffsetType.Add)
            {
                // Additive binning sums the dark charge of Binning² pixels, so 100 ADU at binning
                // 2 gives 400.
                darkOffsetIntensity = darkOffsetIntensity * ch.CameraSetting.Binning * ch.CameraSetting.Binning;
            }

            return (double)darkOffsetIntensity;
        }


    }
}
