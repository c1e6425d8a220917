namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// State of the recognition setting.
    /// </summary>
    public enum RecognitionArea
    {
        /// <summary>
        /// One area 
        /// </summary>
        OneArea,

        /// <summary>
        /// Two areas
        /// </summary>
        TwoAreas,

        /// <summary>
        /// One area with holes
        /// </summary>
        OneAreaWithHole,

        /// <summary>
        /// Two areas with holes
        /// </summary>
        TwoAreasWithHole,
    }
}
