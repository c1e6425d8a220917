using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// データベースアクセサー。
    /// </summary>
    class DatabaseAccessor : Welbetor.LS.Utility.SQLite.BasicSQLite
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DatabaseAccessor()
        {
        }

    }
}
