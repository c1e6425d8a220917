using Welbetor.LS.PFAnalysis.DataAccess.DB.Microscope;
using Welbetor.LS.PFAnalysis.DataAccess.DB.SlideCarrier;
using Welbetor.LS.PFAnalysis.ImageProcessor;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Microscope;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Has no state or members beyond the empty constructor.
    /// </summary>
    public class SelfCorrelationCalculator
    {
        public SelfCorrelationCalculator()
        {

        }
    }
}
