namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Legends direction type
    /// </summary>
    public enum ELegendsDirection
    {
        /// <summary>
        /// Unshowed
        /// </summary>
        None,

        /// <summary>
        /// Show on Left
        /// </summary>
        Left,

        /// <summary>
        /// Show on Right
        /// </summary>
        Right,

        /// <summary>
        /// Show on Top
        /// </summary>
        Top,

        /// <summary>
        /// Show on Bottom
        /// </summary>
        Bottom
    }
}
