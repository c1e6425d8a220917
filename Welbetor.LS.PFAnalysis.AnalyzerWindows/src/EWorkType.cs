namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Values are distinct powers of two, so they combine as bits, e.g. Result | Work is 6.
    /// </summary>
    public enum EWorkType : int
    {
        ChannelSource = 1,
        Result = 2,
        Work = 4,
        LostReference = 8,
        NotSpecified = 16,
        ReferenceNone = 32,
        // Mask images of other detect settings (ImagingMethodViewModel counts them among the valid inputs).
        MaskImage = 64,
    }
}
