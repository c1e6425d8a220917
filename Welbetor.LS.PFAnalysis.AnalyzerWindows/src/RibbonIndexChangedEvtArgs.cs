/*
 * Carries one integer value for a ribbon index change.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RibbonIndexChangedEvtArgs
    {
        #region Auto-Implemented Properties (1)

        public int Value { get; set; }

        #endregion Auto-Implemented Properties
    }
}
