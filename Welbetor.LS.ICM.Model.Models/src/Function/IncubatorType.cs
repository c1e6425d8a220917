namespace Welbetor.LS.ICM.Model.Models.Function
{
    /// <summary>
    /// The enum classifying the types of incubator.
    /// </summary>
    public enum IncubatorType 
    {
        /// <summary>
        /// Stage Incubator SS2K which operates cover and the door in an automatically go-round operation to embed the variety of well plate and culture vessels
        /// </summary>
        StageIncubatorSS2K,

        /// <summary>
        /// lab equipment used for the cultivation of various cultivation vessels
        /// </summary>
        SampleRack

    }
}
