namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    /// <summary>
    /// Both enums are positional from 0; Individual and All are their defaults.
    /// </summary>
    public enum TimePointType
    {
        Individual,
        Each,
        Total,
        MergeAndOutputAllTimePoints = Total,
    }
    public enum TimePointTargetType
    {
        All,
        Range,
        Selection,
        // Names DeepImageResponseProvider uses: the full range, and the listed time points.
        NORMAL = All,
        SITUATION2 = Selection,
        Select = Selection,
        CustomValues = Selection,
        PartialRange = Range,
        WholeRange = All,
    }
}
