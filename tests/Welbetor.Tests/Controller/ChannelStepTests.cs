using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Xunit;
using ModelChannel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.Tests
{
    /// <summary>
    /// The channel step's OK (ProtocolProvider.SetChannel hands the edited setting to
    /// AnalysisProtocolUtility.UpdateProtocolInChannel).
    /// </summary>
    public class ChannelStepTests
    {
        [Fact]
        public void TwoChannelsSetTo2D_AnalyseTheWholeZStack()
        {
            var channels = new ChannelSetting { ZTarget = ZTargetEnum.TwoD };
            channels.Add(new ModelChannel { Number = 1, ReferenceChannel = 1 });
            channels.Add(new ModelChannel { Number = 2, ReferenceChannel = 2 });
            var range = new AnalysisRangeSetting();
            range.AnalysisZStack.ZStackTarget = ZStackTargetType.Range;
            // The range and step are set away from the whole-stack values so that the reset below
            // is visible.
            range.AnalysisZStack.ZStackRange = new MinMax<int> { Min = 2, Max = 3 };
            range.AnalysisZStack.Step = 2;
            var protocol = new AnalysisProtocol { ChannelSetting = channels, AnalysisRangeSetting = range, ImagingAnalysisProtocol = new ImagingAnalysisProtocol() };

            // The block is a 3D stack from Z 1 to 5. With both channels set to 2D, the range 2–3
            // and step 2 give way to the whole stack, with no range and a step of 1.
            AnalysisProtocolUtility.UpdateProtocolInChannel(ref protocol, null, new MeasurementBlock { Type = MeasurementBlockType.ThreeD_Same_Z, ZMin = 1, ZMax = 5 }, true, false, out string message);

            Assert.Equal(ZStackTargetType.All, protocol.AnalysisRangeSetting.AnalysisZStack.ZStackTarget);
            Assert.Null(protocol.AnalysisRangeSetting.AnalysisZStack.ZStackRange);
            Assert.Equal(1, protocol.AnalysisRangeSetting.AnalysisZStack.Step);
        }
    }
}
