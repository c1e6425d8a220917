/*
 * An empty class whose parameterless constructor does nothing; it keeps no state.
 */
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class SelfCorrelationCalculator
    {
        public SelfCorrelationCalculator()
        {

        }
    }
}
