namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    public enum ZStackTargetType
    {
        All,
        Range,
        // Names DeepImageResponseProvider uses: all slices, and a range with a step.
        NORMAL = All,
        SELECTION = Range,
    }

    /// <summary>
    /// Positional; TwoD is 0 and Slice 2, so insertion renumbers later members.
    /// </summary>
    public enum ZTargetEnum
    {
        TwoD,
        ThreeD,
        Slice,
        Abusolute = 3,
    }
}
