namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    public enum ZStackTargetType
    {
        All,
        Range,
        // Further targets: the average of the slices, one layer, and the view's stack.
        Average = 2,
        SingleLayer = 3,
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
        Active = 5,
        Static,
        ZSelect,
        Z_Stack,
        ZMAX,
        Layers,
        Whole = 16,
        // Targets the analyzer's views name (021).
        ByMethodPreview = 17,
        COMPOSITEZ_LAYER = 18,
        ChannelGroup = 19,
        Middle = 23,
        Height = 24,
        Depth = 25,
        StackEach = 26,
        On = 27,
        INTENSITY = 28,
        TotalFocus = 29,
        EachZ = 30,
        Top = 31,
        ZTarget_FarGolgi = 32,
        ZTarget_FarMitochondria = 33,
        ZTarget_FarOrganelle = 34,
    }
}
