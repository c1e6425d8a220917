namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Event for indicating that the configuration is ready for the ConnectViewWindow.
    /// </summary>
    internal class ConfigReadyEvent
    {
    }
}
