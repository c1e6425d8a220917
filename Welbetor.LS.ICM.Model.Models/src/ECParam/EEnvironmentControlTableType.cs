namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    /// <summary>
    /// Table types of EnvironmentControlParameter.EnvironmentControlTableType (an int), the two that
    /// EnvironmentControlParameterAbstractComparer2 names. No file gives their numbers; 0, 1 and 2
    /// are the default and the incubator tables that EnvironmentControlParameter reads, so these
    /// take numbers apart from those.
    /// </summary>
    public static class EEnvironmentControlTableType
    {
        public const int AutoSelect = 3;
        public const int Customize = 4;
    }
}
