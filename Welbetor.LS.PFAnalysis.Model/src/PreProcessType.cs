/*
 * Three pre-processing kinds numbered 0 to 2, with DeepImageResponse as the default value.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum PreProcessType
    {
        DeepImageResponse,
        DeepImageThreshold,
        DeepLearningTrainOnly,
    }
}
