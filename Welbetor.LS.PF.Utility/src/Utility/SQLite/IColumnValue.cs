using System;

namespace Welbetor.LS.Utility.SQLite
{
    /// <summary>
    /// A column and its value as used to build SQL: ColumnValue for writing, SelectColumnValue for
    /// conditions.
    /// </summary>
    public interface IColumnValue : ICloneable
    {
        string Table { get; set; }

        string Column { get; set; }

        /// <summary>
        /// An expression column is written as it is, without brackets around the names.
        /// </summary>
        bool IsExpression { get; }

        Type Type { get; set; }

        object Value { get; set; }
    }
}
