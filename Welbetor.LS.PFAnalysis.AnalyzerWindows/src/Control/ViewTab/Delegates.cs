/*
 * Declares two parameterless notification delegates, one for cropping and one for clipping.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public delegate void CroppingNotify();
       
    public delegate void ClippingNotify();
}
