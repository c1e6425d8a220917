using System.Windows;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The 3D volume view's rule for ribbon tab changes (Image3DLayoutHelper over the ribbon tab
    /// indexes): moving between the protocol and view tabs keeps the render window, leaving them
    /// hides it, coming back shows it.
    /// </summary>
    public class VolumeViewTabTests
    {
        private static readonly DependencyProperty RibbonIndex =
            DependencyProperty.Register("TestRibbonIndex", typeof(int), typeof(VolumeViewTabTests));

        private static DependencyPropertyChangedEventArgs Change(TabHomeViewEnum from, TabHomeViewEnum to) =>
            new DependencyPropertyChangedEventArgs(RibbonIndex, (int)from, (int)to);

        [Fact]
        public void RibbonTabChange_BetweenProtocolAndView_IsIgnored_OthersHideOrShow()
        {
            Assert.True(Image3DLayoutHelper.IsViewChangeFromProtocolToView(Change(TabHomeViewEnum.Protocol, TabHomeViewEnum.View)));
            Assert.True(Image3DLayoutHelper.IsViewChangeFromViewToProtocol(Change(TabHomeViewEnum.View, TabHomeViewEnum.Protocol)));

            // Leaving the view tab for the data tab hides the window; coming back shows it.
            Assert.True(Image3DLayoutHelper.WasOlderTabAProtocolOrViewTab(Change(TabHomeViewEnum.View, TabHomeViewEnum.Data)));
            Assert.False(Image3DLayoutHelper.WasOlderTabAProtocolOrViewTab(Change(TabHomeViewEnum.Data, TabHomeViewEnum.Protocol)));
            Assert.True(Image3DLayoutHelper.IsNewTabProtocolOrView(Change(TabHomeViewEnum.Data, TabHomeViewEnum.Protocol)));
            Assert.False(Image3DLayoutHelper.IsNewTabProtocolOrView(Change(TabHomeViewEnum.View, TabHomeViewEnum.Batch)));
        }
    }
}
