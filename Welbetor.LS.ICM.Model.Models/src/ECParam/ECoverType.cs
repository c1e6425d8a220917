namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    /// <summary>
    /// Cover types selectable in the environment-control parameters.
    /// </summary>
    public enum ECoverType
    {
        White,
        BlueWhite,
        CQ1,
        SS2000,
        CQ,
        // The CQV incubator's cover (EnvironmentControlParameter.IsCQVIncubator names it CQ).
        CQV = CQ
    }
}
