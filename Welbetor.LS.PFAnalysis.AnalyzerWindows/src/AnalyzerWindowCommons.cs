namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The caption length limit EditLinkSettingNodeViewModel passes to
    /// ProtocolProvider.CheckCaption; the limit that check takes by default (AnalysisProtocolNameManager.CaptionMaxLengthOfChannel).
    /// </summary>
    public static class AnalyzerWindowCommons
    {
        public const int CaptionMaxLength = Welbetor.LS.PFAnalysis.Controller.AnalysisProtocolNameManager.CaptionMaxLengthOfChannel;
    }
}
