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
        Average = 2,
        SingleLayer = 3,
        ALL = All,
        PartialRange = Range,
        WholeRange = All,
        View = 4,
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
        MIP,
        // Names other parts use for the same targets.
        Channel = TwoD,
        TwoDimentionalGray = TwoD,
        TwoDimentionalBinary = TwoD,
        FirstFrame = TwoD,
        NoZ = TwoD,
        Z = ThreeD,
        Both = ThreeD,
        ThreeDimentionalGray = ThreeD,
        All = ThreeD,
        Z_Slice = Slice,
        Slectable = Slice,
        ZProjection = MIP,
        Active = 5,
        Static,
        ZSelect,
        Z_Stack,
        BEST,
        NONE,
        ZMAX,
        Layers,
        SlicesOnly,
        Original,
        T,
        ZSlice = Slice,
        Whole = 16,
    }
}
