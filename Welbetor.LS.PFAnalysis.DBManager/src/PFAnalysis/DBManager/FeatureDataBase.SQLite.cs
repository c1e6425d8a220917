// Written for this assembly: the FeatureDataBase pieces call Select without the orderbyList
// argument that PFUtility's BasicSQLite.Select takes; these forward to it with no ordering. The
// statistics SQL needs the STDEV and MEDIAN aggregates, registered before the first connection.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal partial class FeatureDataBase : BasicSQLite
    {
        static FeatureDataBase()
        {
            SQLiteStatisticsFunctions.Register();
        }

        /// <summary>
        /// Select of the listed columns (all with an empty list) under the where condition.
        /// </summary>
        public bool Select(string tableName, out DataTable table, List<string> selectList, string whereStr = null)
        {
            return base.Select(tableName, out table, selectList, whereStr, null);
        }

        /// <summary>
        /// Select of the listed columns (all with an empty list) under the where condition, read
        /// through a data reader.
        /// </summary>
        public DbDataReader Select(string tableName, List<string> selectList, string whereStr = null)
        {
            return base.Select(tableName, selectList, whereStr, null);
        }
    }
}
