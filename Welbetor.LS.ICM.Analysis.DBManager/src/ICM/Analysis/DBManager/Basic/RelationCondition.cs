/*
 * Describes a condition on a related table: the table name, the column that relates to it, a list
 * of IColumnValue conditions and the ColumnConnectionEnum value joining them. It is a mutable
 * struct, so copies made by plain assignment share the same conditions list. Clone instead builds
 * a new list and clones each condition through its own Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Welbetor.LS.ICM.Analysis.DBManager.Basic.BasicSQLite;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Relation Column Condition Structure
    /// Use Updata or Delete
    /// </summary>
    internal struct RelationCondition:ICloneable
    {
        #region 変数

        /// <summary>
        /// Relation Table Name
        /// </summary>
        private string tableName;
        /// <summary>
        /// Transform Column Relation Table Column
        /// </summary>
        private string relationColumn;
        /// <summary>
        /// Relation Table Update Condition
        /// </summary>
        private List<IColumnValue> conditions;
        /// <summary>
        /// Condition Connecter
        /// </summary>
        private ColumnConnectionEnum connection;
        #endregion

        #region property 

        /// <summary>
        /// Relation Table Name
        /// </summary>
        internal string TableName
        {
            get
            {
                return tableName;
            }

            set
            {
                tableName = value;
            }
        }

        /// <summary>
        /// Transform Column Relation Table Column
        /// </summary>
        internal string RelationColumn
        {
            get
            {
                return relationColumn;
            }

            set
            {
                relationColumn = value;
            }
        }

        /// <summary>
        /// Relation Table Update Condition
        /// </summary>
        internal List<IColumnValue> Conditions
        {
            get
            {
                return conditions;
            }

            set
            {
                conditions = value;
            }
        }

        /// <summary>
        /// Condition Connecter
        /// </summary>
        internal ColumnConnectionEnum Connection
        {
            get
            {
                return connection;
            }

            set
            {
                connection = value;
            }
        }

        #endregion

        public object Clone()
        {
            // The conditions field is set directly to a fresh list so the copy never shares the
            // source's list. The loop below reads this.Conditions, so calling Clone on a default
            // instance whose list is still null throws NullReferenceException.
            RelationCondition sender = new RelationCondition()
            {
                TableName = TableName,
                RelationColumn = RelationColumn,
                conditions = new List<IColumnValue>(),

                Connection = connection,


            };
            foreach (IColumnValue cv in this.Conditions)
            {
                // Each element is cloned through IColumnValue, so a ColumnValue or
                // SelectColumnValue element gets its own copy of its value wherever that value is
                // ICloneable.
                sender.Conditions.Add((IColumnValue)cv.Clone());
            }
            return sender;
        }

        public override string ToString()
        {
            Type type = this.GetType();
            // Reflection here asks for public instance properties only, and every property of this
            // struct is internal. The loop therefore finds none, and the result is just the type's
            // full name.
            System.Reflection.PropertyInfo[] info = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            StringBuilder builder = new StringBuilder();
            foreach (var i in info)
            {
                if (i.CanRead)
                {
                    builder.Append(i.Name + "=" + i.GetValue(this)?.ToString() + ", ");

                }
            }
            builder.Append(type.FullName);
            return builder.ToString();
        }
    }
}
