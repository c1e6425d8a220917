namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Tells which kind of credentials an account uses.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Windowsアカウント
        /// </summary>
        Windows,
        /// <summary>
        /// データベースアカウント
        /// </summary>
        Database
    }

}
