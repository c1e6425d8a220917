namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Written for the build (no part holds it): the caption length limit EditLinkSettingNodeViewModel passes to
    /// ProtocolProvider.CheckCaption; the limit that check takes by default (039 AnalysisProtocolNameManager.CaptionMaxLengthOfChannel).
    /// </summary>
    public static class AnalyzerWindowCommons
    {
        public const int CaptionMaxLength = Welbetor.LS.PFAnalysis.Controller.AnalysisProtocolNameManager.CaptionMaxLengthOfChannel;
    }
}
