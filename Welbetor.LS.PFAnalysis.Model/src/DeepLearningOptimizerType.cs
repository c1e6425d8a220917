namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Optimizerの種類
    /// </summary>
    public enum DeepLearningOptimizerType
    {
        /// <summary>
        /// MomentumSGD
        /// </summary>
        MomentumSGD,
        /// <summary>
        /// AdaGrad
        /// </summary>
        AdaGrad,
        Stable,
        VeryFast,
    }
}
