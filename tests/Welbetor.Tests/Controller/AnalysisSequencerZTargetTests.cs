using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Where the analysis sequencer puts a field's results in Z. The analyser it starts (031's
    /// ImageAnalyzer, which builds an ImageProcessor with WPF's Point3D) cannot run under Mono, so
    /// this runs the sequencer's Z list and the image loader it hands the analyser.
    /// </summary>
    public class AnalysisSequencerZTargetTests
    {
        [Fact]
        public void TwoDResultsStandAtSlice1_ThreeDResultsSpanTheRange_SliceResultsAtTheirSlice()
        {
            var block = new MeasurementBlock { ZMin = 1, ZMax = 5, TMin = 1, TMax = 1 };

            // A 2D protocol's channels are projections, so its analysis reads slice 1 alone.
            Assert.Equal(new[] { 1 }, AnalysisSequencer.GetZList(block, new AnalysisZStack(), ZTargetEnum.TwoD, out int step));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, AnalysisSequencer.GetZList(block, new AnalysisZStack(), ZTargetEnum.ThreeD, out step));

            // The loader's field parameter holds the Z that the field's objects and regions are
            // stored at: none for a 3D stack, the slice for a slice protocol.
            Assert.Null(LoadedFieldZ(block, ZTargetEnum.ThreeD, 1));
            Assert.Equal(3, LoadedFieldZ(block, ZTargetEnum.Slice, 3));
        }

        private static int? LoadedFieldZ(MeasurementBlock block, ZTargetEnum target, int zIndex)
        {
            var sequencer = new AnalysisSequencer();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(AnalysisSequencer).GetField("protocol", flags).SetValue(sequencer, new AnalysisProtocol { ChannelSetting = new ChannelSetting { ZTarget = target } });
            typeof(AnalysisSequencer).GetField("measurementBlock", flags).SetValue(sequencer, block);
            typeof(AnalysisSequencer).GetField("imageCreator", flags).SetValue(sequencer, new VirtualChannelCreator(false));
            typeof(AnalysisSequencer).GetField("imageAnalyzer", flags).SetValue(sequencer, FormatterServices.GetUninitializedObject(typeof(ImageAnalyzer)));
            // The loader the analyser calls per field (ImageAnalyzer.Param.imageLoader).
            var loader = (Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Welbetor.LS.PFAnalysis.Image.NumericImageStack, OneFieldAnalysisParameter>>)
                Delegate.CreateDelegate(typeof(Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, Tuple<bool, Welbetor.LS.PFAnalysis.Image.NumericImageStack, OneFieldAnalysisParameter>>), sequencer, "GetImage");
            return loader(1, 1, 1, new List<int> { 1 }, new ChannelSetting(), new Tuple<int, int, int>(1, 5, 1), zIndex).Item3.ZIndex;
        }
    }
}
