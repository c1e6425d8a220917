namespace Welbetor.LS.PFAnalysis.Model
{
    public enum ParameterTarget
    {
        Z,
        Field,
        Timepoint,
    }

    /// <summary>
    /// None is 0, so an unset ProjectionType field reads as None.
    /// </summary>
    public enum ProjectionType
    {
        None,
        MaxIP,
        MinIP,
        AveIP,
        MedianIP,
        SumIP,
        DPC,
        Advance,
    }
}
