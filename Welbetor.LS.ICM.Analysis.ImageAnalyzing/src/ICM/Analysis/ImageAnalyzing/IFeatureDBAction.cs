/*
 * A database step: set DB and InputParameter, then call Execution.
 */
using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public interface IFeatureDBAction
    {
        FeatureDB DB { get; set; }
        object[] InputParameter { get; set; }
        void Execution();
    }
}
