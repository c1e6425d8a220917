namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Show condition.
    /// </summary>
    public enum ShowMode
    {
        /// <summary>
        /// Mode : Lattice display.
        /// </summary>
        Lattice= 0,

        /// <summary>
        /// Mode : Horizontal display.
        /// </summary>
        HorizontalStack,

        /// <summary>
        /// Mode : Vertical display.
        /// </summary>
        VerticalStack,

        /// <summary> Mode : Margeing display. </summary>
        Marge
    }
}
