namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The layout tabs of the machine-learning region windows: one, two or four image views
    /// (AssembleMLCommonRegionWindow maps SelectedIndex 0, 1, 2 to them).
    /// What AssembleMLCommonRegionViewModel compares SelectedIndex with.
    /// </summary>
    public enum ClassifyTabType
    {
        Single = 0,
        DoubleMLComon = 1,
        QuadrupleMLCommon = 2,
    }
}
