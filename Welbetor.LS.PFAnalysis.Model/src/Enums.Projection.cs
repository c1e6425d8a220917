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
        /// <summary>
        /// Projections the controller's ImageProjector names but has no projector for.
        /// </summary>
        WhiteAfterBlack,
        DPCOverwrite,
        /// <summary>
        /// Extended depth of field and OPCI projections, named by the controller's tile and
        /// virtual channel code.
        /// </summary>
        EDF,
        OPCI,
    }
}
