/*
 * An empty class whose only member is a constructor that does nothing.
 */
namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class PhaseQuantitativeMeasurement
    {
        public PhaseQuantitativeMeasurement()
        {

        }
    }
}
