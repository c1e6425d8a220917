namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// It defines type of analysis region.
    /// </summary>
    public enum RegionAnalysisType
    {

        /// <summary>
        /// Polygon.
        /// </summary>
        Polygon = 1,

        /// <summary>
        /// Rectangle.
        /// </summary>
        Rectangle,

        /// <summary>
        /// Ellipse.
        /// </summary>
        Ellipse,
        Area,
        Shift,
    }
}
