using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;
using IcmFeatureDB = Welbetor.LS.ICM.Analysis.DBManager.FeatureDB;

namespace Welbetor.Tests
{
    /// <summary>
    /// The instrument's on-line analysis of the default measurement protocol (the first start's,
    /// AnalysisProtocolProvider.GetDefaultAnalysisProtocol). The analysis protocol's constructor
    /// builds its view settings and the analyser's method tables load ImageProcessor, both holding
    /// WPF types Mono lacks: so the protocol is the provider's default parts on an instance made
    /// without its constructor (object DObj1 and link tree LTree, the names the provider gives),
    /// and ImageAnalyzer.Initialize's steps that need no WPF run here in its order.
    /// </summary>
    public class IcmDefaultAnalysisTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "icmdef-" + Guid.NewGuid().ToString("N"));
        private IcmFeatureDB db;

        public void Dispose()
        {
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private static MeasurementProtocol DefaultProtocol()
        {
            var analysis = (AnalysisProtocol)FormatterServices.GetUninitializedObject(typeof(AnalysisProtocol));
            analysis.DoAnalyze = true;
            analysis.CorrectionSetteing = CorrectionSetteing.GenDefault();
            analysis.AnalysisSequenceSetting = AnalysisSequenceSetting.GenDefault();
            analysis.ObjectDetectSettingList = new List<ObjectDetectSetting> { AnalysisProtocolProvider.GetDefaultObjectDetectSetting("DObj1", "DObj1", 1) };
            analysis.ObjectLinkSetting = AnalysisProtocolProvider.GetDefaultObjectLinkSetting("LTree", "LTree", analysis.ObjectDetectSettingList[0]);
            analysis.FeatureSetting = AnalysisProtocolProvider.GetDefaultFeatureSetting(analysis.ObjectLinkSetting.Name, NodeType.Link);
            var imaging = new ImagingProtocol { ChannelList = new ChannelList() };
            imaging.ChannelList.Add(MeasurementListTests.LaserChannel(1, 1, 2));
            imaging.ChannelList.Add(MeasurementListTests.LaserChannel(2, 2, 5));
            return new MeasurementProtocol { ImagingProtocol = imaging, AnalysisProtocol = analysis };
        }

        [Fact]
        public void TheDefaultProtocolsAnalysisInitializes()
        {
            var protocol = DefaultProtocol();
            var analysis = protocol.AnalysisProtocol;

            // ProtocolConverter.ConvertMeasurementProtocol's feature step: the raw optical values
            // become the ICM intensity methods on each channel; the detection result, the median
            // and the mode have no ICM method and give no column.
            var convert = typeof(ProtocolConverter).GetMethod("ConvertListFeatureInfo", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(List<FeatureInfo>), typeof(ObjectLinkSetting), typeof(MeasurementProtocol) }, null);
            analysis.FeatureSetting.FeatureList = (List<FeatureInfo>)convert.Invoke(null, new object[] { analysis.FeatureSetting.FeatureList, analysis.ObjectLinkSetting, protocol });
            Assert.Equal(new[] { "MinIntensity1", "MinIntensity2", "MaxIntensity1", "MaxIntensity2", "MeanIntensity1", "MeanIntensity2", "SdvIntensity1", "SdvIntensity2" },
                analysis.FeatureSetting.FeatureList.Select(f => f.FeatureType + f.TargetChannel));

            // FeatureDB.Initialize makes the link tree's object table with those columns.
            db = IcmFeatureDB.Create(Path.Combine(folder, "Feature.fdb"));
            var init = db.Initialize(analysis);
            Assert.True(init.Result, init.Exception?.ToString());
            var table = db.GetTableInfo().Single(t => t.SourceName == "LTree");
            Assert.Equal(8, db.GetColumnInfo(table.Name, true).Count(c => c.FeatureType != null && c.FeatureType.EndsWith("Intensity")));

            // The channel check of the default Z target (all slices) takes each channel the
            // features read. (The detection's channel comes from the method tables, which need WPF.)
            var features = (AnalysisProtocol)FormatterServices.GetUninitializedObject(typeof(AnalysisProtocol));
            features.AnalysisSequenceSetting = analysis.AnalysisSequenceSetting;
            features.FeatureSetting = analysis.FeatureSetting;
            var checks = AnalysisProtocolValidator.GetChannelCheckFunctionDic(new MeasurementProtocol { ImagingProtocol = protocol.ImagingProtocol, AnalysisProtocol = features });
            Assert.Equal(new[] { 1, 2 }, checks.Keys.OrderBy(k => k));
            var stack = new ImageStack<YCVImage> { { 1, new YCVImage() } };
            Assert.True(checks[1].Item1(stack, checks[1].Item2));
        }

        /// <summary>
        /// Measured without the flat-field correction (DoCorrection false) and with the analysis
        /// correction of a new protocol (None), the analyser converts each channel's image as it is:
        /// that row of the convertor table named no method.
        /// </summary>
        [Fact]
        public void WithoutCorrectionTheImagesAreConvertedAsTheyAre()
        {
            var protocol = DefaultProtocol();
            protocol.ImagingProtocol.FlatFieldCorrectSetting.DoCorrection = false;
            Func<ImageStack<YCVImage>, IImageData> plain = stack => null, corrected = stack => null;
            var methods = new Dictionary<string, Delegate>
            {
                { DetectionMethodName.ConvertYCVImageToIImageData.ToString(), plain },
                { DetectionMethodName.ConvertCorrectedImage.ToString(), corrected },
                { DetectionMethodName.ReleaseIImageData.ToString(), new Action<IImageData>(image => { }) },
            };
            // ImageAnalyzer.Initialize's preprocess step (the compiler is internal to the analyser).
            var compiler = typeof(ProtocolConverter).Assembly.GetType("Welbetor.LS.ICM.Analysis.ImageAnalyzing.ImageAnalyzerProtocolCompiler");
            var args = new object[] { protocol, new Dictionary<int, Dictionary<string, Delegate>> { { 1, methods } }, new HashSet<int> { 1 }, new List<IUpdateObjectDicAction>() };
            compiler.GetMethod("InterpretYCVImageToIImageDataConvertor").Invoke(Activator.CreateInstance(compiler, new Dictionary<int, ImageAnalyzingMethods>(), null), args);

            Assert.Same(plain, ((IImageProcessorAction)((List<IUpdateObjectDicAction>)args[3]).Single()).Function);
        }
    }
}
