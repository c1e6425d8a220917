/*
 * Holds one measurement job's inputs and recorded results, linked to the previous and next job,
 * and derives imaging-field geometry. MeasurementJobItems picks the analysis data source path and
 * measurement protocol, preferring paths set in the job setting over the previous job's results,
 * and combines purpose flags from its own and the next job's update mode. ImagingFieldInfo is
 * filled through its setters; Initialize then computes the pixel scale, field size, well size and
 * rectangle, and the refractive-index ratio.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
// Named in both the PF analysis model and ModelData; this file means the one below.
using AnalysisProtocol = Welbetor.LS.PFAnalysis.Model.AnalysisProtocol;
using PostProcess = Welbetor.LS.ICM.Models.ModelData.Schema.PostProcess;

namespace Welbetor.LS.ICM.Model.Models
{
    public class MeasurementJobItems
    {
        /// <summary>
        /// Created non-null so that a following job can read RecordingItems through
        /// PreviousMeasurementJobItems without a null check on it.
        /// </summary>
        public MeasurementJobResult RecordingItems { get; set; } = new MeasurementJobResult();

        #region input
        public MeasurementJobSetting Setting { get; set; }
        public string MeasurementProtocolPath { get; set; }
        public MeasurementProtocol MeasurementProtocol { get; set; }
        public string AnalysisProtocolPath { get; set; }
        public AnalysisProtocol AnalysisProtocol { get; set; }
        public PostProcess PostProcess { get; set; }

        #endregion

        #region imagingとdescribeModelで共有する情報
        public ImagingFieldInfo ImagingFieldInfo { get; set; }
        #endregion

        #region CVPPでは使わない情報
        /// <summary>
        /// Null for the first or last job, which the ?. and null checks in the methods below allow
        /// for.
        /// </summary>
        public MeasurementJobItems PreviousMeasurementJobItems { get; set; }
        public MeasurementJobItems NextMeasurementJobItems { get; set; }
        #endregion

        /// <summary>
        /// Example: if the previous job's FeatureData is "a" and the setting path is "b", the
        /// result is "b". An empty setting path gives "a". With no previous job and no path, the
        /// result is null.
        /// </summary>
        public string GetAnalysisDataSourcePath()
        {
            // Scenario検査の場合、AnalysisMethodで指定された場合は、このprotocol配下のdb内の結果を使用する
            var result = PreviousMeasurementJobItems?.RecordingItems.FeatureData;

            var source = Setting.UpdateProtocolOption.AnalyzedAreaParameter.AnalyzedAreaDataSourceParameter;
            if (!string.IsNullOrEmpty(source.AnalysisDataSourcePath))
            {
                result = source.AnalysisDataSourcePath;
            }

            return result;
        }

        public MeasurementProtocol GetMeasurementProtocolWhenAnalysisData()
        {
            // Scenario検査の場合、AnalyzedAreaDataSourceで指定されていない場合は、
            // このprotocol配下の結果を使用する（UI側で指定されていなくてもそうなる）
            var result = PreviousMeasurementJobItems?.RecordingItems.MeasurementProtocol;

            // AnalyzedAreaDataSourceで指定された場合は、そのdirの配下にあるprotocolを使用する。
            var source = Setting.UpdateProtocolOption.AnalyzedAreaParameter.AnalyzedAreaDataSourceParameter;
            // The explicit path is used only if that file exists. Its recorded protocol path is
            // resolved relative to the file's folder; otherwise the previous job's protocol, or
            // null, is returned.
            if (!string.IsNullOrEmpty(source.MeasurementDataSourcePath) &&
                System.IO.File.Exists(source.MeasurementDataSourcePath))
            {
                var imp = ImagingResult.Load(source.MeasurementDataSourcePath);
                result = MeasurementProtocol.Load(
                    System.IO.Path.Combine(
                        System.IO.Path.GetDirectoryName(source.MeasurementDataSourcePath),
                        imp.ResultInfo.ProtocolPath.Value));
            }

            return result;
        }

        internal void SaveProtocolForDebug(MeasurementProtocol protocol)
        {
            // Saves under the same file name as MeasurementProtocolPath, placed in the current
            // user's Desktop folder.
            var protocolFileName = System.IO.Path.GetFileName(this.MeasurementProtocolPath);
            protocol.Save(
                System.IO.Path.Combine(
                    System.Environment.GetFolderPath(
                        System.Environment.SpecialFolder.Desktop),
                    protocolFileName));
        }

        /// <summary>
        /// Flags are OR-ed: if both this job and the next one use AnalyzedArea mode, the result is
        /// Single, MeasureOfDetectedObject and DetectingObject together.
        /// </summary>
        internal TargetSearchProtocolValidator.MeasurementPurpose GetMeasurementPurpose()
        {
            var measurementPurpose = TargetSearchProtocolValidator.MeasurementPurpose.Single;
            if (this.Setting.UpdateProtocolOption.Mode == ProtocolUpdateMode.AnalyzedArea)
            {
                measurementPurpose |= TargetSearchProtocolValidator.MeasurementPurpose.MeasureOfDetectedObject;
            }

            if (this.NextMeasurementJobItems != null && this.NextMeasurementJobItems.Setting.UpdateProtocolOption.Mode == ProtocolUpdateMode.AnalyzedArea)
            {
                measurementPurpose |= TargetSearchProtocolValidator.MeasurementPurpose.DetectingObject;
            }

            return measurementPurpose;
        }
    }

    public class ImagingFieldInfo
    {
        public AttachmentProvider AttachmentProvider { get; set; }
        public SampleContainer SampleContainer { get; set; }

        public int CameraWidth { get; set; }
        public int CameraHeight { get; set; }

        public decimal CameraHorizontalPixelSize { get; set; }
        public decimal CameraVerticalPixelSize { get; set; }

        public decimal Mgnification { get; set; }
        public decimal MgnificationRatio { get; set; }

        public int MaxBinning { get; set; }
        public int Binning { get; set; }

        public StitchParameter StitchParameter { get; set; }

        public decimal LensImmersionRefractiveIndex { get; set; }

        public decimal MediumRefractiveIndex
        {
            get
            {
                // Falls back to water when SampleContainer is null or its index is null.
                return SampleContainer?.MediumRefractiveIndex ?? RefractiveIndexes.Water;
            }
        }

        public decimal XYStageResoluion{ get; set; }

        public Point3D MicronPerPixel { get; set; }

        public PointInt ImagingPixelSize { get; set; }

        public Point ImagingFieldSize { get; set; }

        public decimal WellWidth_um { get; set; }

        public decimal WellHeight_um { get; set; }

        public ShapeType WellShape { get; set; }

        public AnalyzedLocationController.RectangleArea WellMinRect { get; set; }

        public decimal ReflectiveIndexOfMortor { get; set; }

        /// <summary>
        /// Ports are tried in ascending Number order. The first camera whose Information is a
        /// suffix of the port's CameraParameterKey wins, and the result is null if none matches.
        /// </summary>
        public static CameraAccessor GetTargetCamera(CameraProvider cameraProvider, System.Collections.Generic.List<CameraPortInformation> cameraPortInfoList)
        {
            var orderedList = cameraPortInfoList.OrderBy(portInfo => portInfo.Number);
            CameraAccessor result = null;

            foreach (var item in orderedList)
            {
                foreach (var camera in cameraProvider.Cameras)
                {
                    if (item.CameraParameterKey.EndsWith(camera.Value.IProperty.Information))
                    {
                        result = camera.Value;
                        break;
                    }
                }

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Without a SampleContainer, every derived property is left as it was. Otherwise
        /// StitchParameter and AttachmentProvider must be set and Binning must be non-zero.
        /// </summary>
        public void Initialize()
        {
            if (SampleContainer == null) {
                return;
            }

            // 倍率、speedなどを考慮するので、ここで計算しない。
            // 内容はUnitConverter.GetMicronPerPixelを参照
            var unitConverter = new UnitConverter()
            {
                LensMagnification = (double)Mgnification,
                LensMagnificationCoefficient = (double)MgnificationRatio,
                VerticalCellSize = (double)CameraVerticalPixelSize,
                HorizontalCellSize = (double)CameraHorizontalPixelSize,
                HorizontalBinning = this.Binning,
                VerticalBinning = this.Binning,
                LensImmersionRefractiveIndex = (double)LensImmersionRefractiveIndex,
                MediumRefractiveIndex = (double)MediumRefractiveIndex,
                ZRange = 1.0,
            };

            MicronPerPixel = unitConverter.GetMicronPerPixel();

            // Percentages become fractions, so 20 gives 0.2; without stitching, 0.1 is used.
            var vRate = StitchParameter.IsStitchEnabled ?
                StitchParameter.NaX / 100 : 0.1M;

            var hRate = StitchParameter.IsStitchEnabled ?
                StitchParameter.NaY / 100 : 0.1M;

            var picWidth = CameraAperture.GetEffectivePixels(CameraWidth, MaxBinning, vRate);
            var picHeight = CameraAperture.GetEffectivePixels(CameraHeight, MaxBinning, hRate);

            // Integer division: 2000 effective pixels at binning 2 give 1000.
            ImagingPixelSize = new PointInt()
            {
                X = picWidth / Binning,
                Y = picHeight / Binning,
            };

            ImagingFieldSize = new Point()
            {
                X = ImagingPixelSize.X * MicronPerPixel.X,
                Y = ImagingPixelSize.Y * MicronPerPixel.Y
            };

            ShapeType shape;
            decimal width, height;
            shape = AttachmentProvider.GetWellSizeInfo(
                SampleContainer, out width, out height);
            // The well size from GetWellSizeInfo is scaled by 1000 into the _um properties, so 6.4
            // becomes 6400.
            WellWidth_um = width * 1000;
            WellHeight_um = height * 1000;
            WellShape = shape;
            // The rectangle is centred on the origin: a width of 6400 gives MinX -3200 and MaxX
            // 3200.
            WellMinRect = new AnalyzedLocationController.RectangleArea
            {
                MinX = WellWidth_um / -2,
                MaxX = WellWidth_um / 2,
                MinY = WellHeight_um / -2,
                MaxY = WellHeight_um / 2,
            };
            // The divisor is read straight from SampleContainer, not from the
            // MediumRefractiveIndex property with its water fallback; for example, 1.5 / 1.25
            // gives 1.2.
            ReflectiveIndexOfMortor = LensImmersionRefractiveIndex / SampleContainer.MediumRefractiveIndex;
        }
    }
}
