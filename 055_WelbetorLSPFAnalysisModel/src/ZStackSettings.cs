namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    public enum ZStackTargetType
    {
        All,
        Range,
    }

    /// <summary>
    /// Positional; TwoD is 0 and Slice 2, so insertion renumbers later members.
    /// </summary>
    public enum ZTargetEnum
    {
        TwoD,
        ThreeD,
        Slice,
    }
}
