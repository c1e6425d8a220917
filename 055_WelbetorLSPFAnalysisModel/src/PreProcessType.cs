namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Positional from 0, so DeepImageResponse is what default(PreProcessType) yields.
    /// </summary>
    public enum PreProcessType
    {
        DeepImageResponse,
        DeepImageThreshold,
        DeepLearningTrainOnly,
        CommentFilter,
        PeakRemoval,
        DeepLearningOutResponse,
        DeepLearningOutThreshold,
        DeepLearningTrain,
        training_image_threshold,
        FlatField,
        ThresholdAcquisition,
    }
}
