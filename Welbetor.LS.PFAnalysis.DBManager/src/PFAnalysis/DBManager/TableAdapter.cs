// Written for this assembly: FeatureDataBase.ObjectData.cs imports Welbetor.LS.PFAnalysis.DBManager.TableAdapter
// and builds its select conditions from a column name with these two extensions; no folder of
// the repo held them.
using System;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager.TableAdapter
{
    /// <summary>
    /// Select conditions built from a column name.
    /// </summary>
    internal static class SelectConditionExtension
    {
        /// <summary>
        /// Condition on the column with the given value, e.g. a list of IDs with ConditionEnum.IN.
        /// </summary>
        internal static IColumnValue ToSingleSelectCondition(this string column, object value, Type type, SelectColumnValue.ConditionEnum condition)
        {
            return new SelectColumnValue(column, value, type, condition);
        }

        /// <summary>
        /// Condition on the column against the values a sub select on a related table returns.
        /// </summary>
        internal static IColumnValue ToSingleSelectRelationCondition(this string column, RelationCondition relation, Type type, SelectColumnValue.ConditionEnum condition)
        {
            return new SelectColumnValue(column, relation, type, condition);
        }
    }
}
