namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    /// <summary>
    /// Environment control table types, passed as int (EnvironmentControllerGetterArgments,
    /// EnvironmentControlParameter.EnvironmentControlTableType). Written from its caller (the
    /// engineering tool); only the default is named: table type 1, the one the incubator tables use
    /// and EnvironmentControllerProvidor takes for a cover of an unknown attachment.
    /// </summary>
    public enum EnvironControlTableType
    {
        Default = 1,
    }
}
