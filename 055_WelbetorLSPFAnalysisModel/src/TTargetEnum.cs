namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// None is 0 and the default; Registration is 1.
    /// </summary>
    public enum TTargetEnum
    {
        None,
        Registration,
        /// <summary>
        /// Correction is the name the providers use for Registration (IsTReg).
        /// </summary>
        Correction = Registration,
        Absolute = 2,
        Tile = 3,
    }
}
