namespace Welbetor.LS.PFAnalysis.Model
{
    using System.ComponentModel;

    /// <summary>
    /// View mode of region.
    /// </summary>
    public enum RegionViewModeType
    {
        /// <summary>
        /// Object type.
        /// </summary>
        [Description("Object")]
        Object,
        /// <summary>
        /// ID number.
        /// </summary>
        [Description("ID")]
        ID,
        /// <summary>
        /// Gate information.
        /// </summary>
        [Description("Gate")]
        Gate,
        AnalysisResultViewMode,
        TrackViewMode,
        GateViewMode,
        Selected,
    }
}
