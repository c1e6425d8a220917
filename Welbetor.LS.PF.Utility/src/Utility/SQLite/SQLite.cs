/*
 * Describes SQLite tables and the values used to build queries: column definitions, column and
 * index structures, table layouts, values to write or compare, conditions on related tables,
 * operation results and a protected string holder. A ColumnDefine turns a value into a
 * ColumnValue, or turns null into an IS NULL condition. RelationCondition groups such conditions
 * for another table. The Clone methods copy any ICloneable value they hold, so a copy can be
 * changed without touching the original.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Welbetor.LS.Utility.SQLite
{
    /// <summary>
    /// Describes a column with two types: DataType, and DBStructureType, which is the one
    /// ToColumnValue and ColumnStructure pass on. Constructors that omit the caption use the name,
    /// and those that take one type use it for both type fields.
    /// </summary>
    public struct ColumnDefine
    {
        public ColumnDefine(string name, Type type)
        {
            this.name = name;
            this.caption = name;
            this.dataType = type;
            this.dbStructureType = type;
        }

        public ColumnDefine(string name, string caption, Type type)
        {
            this.name = name;
            this.caption = caption;
            this.dataType = type;
            this.dbStructureType = type;
        }

        public ColumnDefine(string name, Type dataType, Type dbStructureType)
        {
            this.name = name;
            this.caption = name;
            this.dataType = dataType;
            this.dbStructureType = dbStructureType;
        }

        public ColumnDefine(string name, string caption, Type dataType, Type dbStructureType)
        {
            this.name = name;
            this.caption = caption;
            this.dataType = dataType;
            this.dbStructureType = dbStructureType;
        }

        private string name;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private string caption;

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        private Type dbStructureType;

        public Type DBStructureType
        {
            get { return this.dbStructureType; }
            set { this.dbStructureType = value; }
        }

        private Type dataType;

        public Type DataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }


        /// <summary>
        /// Builds a write value or a condition for this column; both carry DBStructureType, not
        /// DataType.
        /// </summary>
        public IColumnValue ToColumnValue(object value)
        {
            // Null becomes a condition rather than a value holding null: ToColumnValue(null) for
            // column "Age" gives a SelectColumnValue for "Age" with condition IsNull.
            if (value == null)
            {
                return new SelectColumnValue(this.name, this.dbStructureType, SelectColumnValue.ConditionEnum.IsNull);
            }
            return new ColumnValue(this.name, value, this.dbStructureType);
        }

        /// <summary>
        /// Lists every public readable property as "Name=value, " and ends with the full type name,
        /// for example "Name=ID, Caption=ID, ..., Welbetor.LS.Utility.SQLite.ColumnDefine".
        /// Reflection does not guarantee the order of the properties.
        /// </summary>
        public override string ToString()
        {
            var type = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead)
                {
                    sb.Append(property.Name + "=" + property.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }

    /// <summary>
    /// One column of a table. The constructors that take a definition copy only its name and
    /// DBStructureType, leaving the caption, ID, key, identity and default fields at their
    /// defaults.
    /// </summary>
    public class ColumnStructure
    {
        public ColumnStructure()
        {
        }

        public ColumnStructure(ColumnDefine define)
            : this(define, false)
        {
        }

        public ColumnStructure(ColumnDefine define, bool isNullValue)
        {
            this.columnName = define.Name;
            this.columnType = define.DBStructureType;
            this.isNullValue = isNullValue;
        }



        /// <summary>
        /// Column position; TableStructure.ColumnList sorts by it.
        /// </summary>
        private int id;

        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        private string columnName;

        public string ColumnName
        {
            get { return this.columnName; }
            set { this.columnName = value; }
        }
        private Type columnType;

        public Type ColumnType
        {
            get { return this.columnType; }
            set { this.columnType = value; }
        }
        private bool isPrimaryKey;

        public bool IsPrimaryKey
        {
            get { return this.isPrimaryKey; }
            set { this.isPrimaryKey = value; }
        }
        private string captionName;

        public string CaptionName
        {
            get { return this.captionName; }
            set { this.captionName = value; }
        }
        private bool isNullValue;

        public bool IsNullValue
        {
            get { return this.isNullValue; }
            set { this.isNullValue = value; }
        }
        /// <summary>
        /// Identity columns are left out of TableStructure.ColumnNonIndexList.
        /// </summary>
        private bool isIdentity;

        public bool IsIdentity
        {
            get { return this.isIdentity; }
            set { this.isIdentity = value; }
        }
        private bool isAutoIncrement;

        public bool IsAutoIncrement
        {
            get { return this.isAutoIncrement; }
            set { this.isAutoIncrement = value; }
        }
        /// <summary>
        /// Has no setter; only the DefaultValue setter changes it.
        /// </summary>
        private bool isDefaultValue;

        public bool IsDefaultValue
        {
            get { return this.isDefaultValue; }
        }
        private string defaultValue;

        public string DefaultValue
        {
            set
            {
                // Any non-null string, even an empty one, marks a default as present; assigning
                // null clears both fields.
                this.isDefaultValue = value != null;
                this.defaultValue = value;
            }
            get
            {
                return this.defaultValue;
            }
        }

    }

    /// <summary>
    /// A table and column pair. Its ToString lists every readable property by reflection, like the
    /// other types here.
    /// </summary>
    public class ConnectionValue : ICloneable
    {
        string table;

        public string Table
        {
            get { return this.table; }
            set { this.table = value; }
        }
        string column;

        public string Column
        {
            get { return this.column; }
            set { this.column = value; }
        }

        public object Clone()
        {
            // A shallow copy is enough because both fields are immutable strings.
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            var type = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead)
                {
                    sb.Append(property.Name + "=" + property.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }

    }

    /// <summary>
    /// A column value to write, with an optional table qualifier and an IsExpression flag.
    /// Assigning the struct copies its fields, but a reference-type Value stays shared until Clone
    /// is used.
    /// </summary>
    public struct ColumnValue : IColumnValue, ICloneable
    {
        /// <summary>
        /// Every constructor starts Table as null and IsExpression as false; set them afterwards
        /// through the properties.
        /// </summary>
        public ColumnValue(string column, object value, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            this.isExpression = false;
            this.table = null;
        }

        public ColumnValue(string column, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = null;
            this.isExpression = false;
            this.table = null;
        }
        public ColumnValue(string column, object value)
        {
            this.column = column;
            this.value = value;
            // The type is taken from the value itself, so this overload needs a non-null value.
            this.type = value.GetType();
            this.isExpression = false;
            this.table = null;
        }



        string table;

        public string Table
        {
            get { return this.table; }
            set { this.table = value; }
        }
        string column;

        public string Column
        {
            get { return this.column; }
            set { this.column = value; }
        }
        object value;

        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        private Type type;

        public Type Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        bool isExpression;

        public bool IsExpression
        {
            get { return this.isExpression; }
            set { this.isExpression = value; }
        }

        public object Clone()
        {
            // A Value that implements ICloneable is cloned; any other value is copied by
            // reference.
            return new ColumnValue(this.Column, this.Type) { IsExpression = this.isExpression, Table = this.table, Value = this.Value is ICloneable ? (Value as ICloneable).Clone() : this.Value };
        }

        public override string ToString()
        {
            // GetValue on this boxes the struct, so the properties are read from a copy.
            var type = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead)
                {
                    sb.Append(property.Name + "=" + property.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }

    /// <summary>
    /// An index over one or more columns, optionally unique; the parameterless constructor leaves
    /// Name null.
    /// </summary>
    public class IndexStructure
    {
        public IndexStructure()
        {
        }

        public IndexStructure(string name, string column, bool isUnique = false)
        {
            // The property initializer has already run, so the column is in the list before
            // GetDefaultName reads it.
            this.TargetColumnName.Add(column);
            // A null or empty name is replaced by a default built from the columns.
            this.Name = name == null || name == "" ? this.GetDefaultName() : name;
            this.IsUnique = isUnique;
        }

        public IndexStructure(string name, string[] column, bool isUnique = false)
        {
            this.TargetColumnName.AddRange(column);
            this.Name = name == null || name == "" ? this.GetDefaultName() : name;
            this.IsUnique = isUnique;
        }

        public string Name { get; set; }

        public bool IsUnique { get; set; }

        public List<string> TargetColumnName { get; set; } = new List<string>();

        /// <summary>
        /// Joins the column names with no separator: "Code" and "Date" give "Index_CodeDate".
        /// </summary>
        private string GetDefaultName()
        {
            String defaultName = "Index_";
            foreach (var item in this.TargetColumnName)
            {
                defaultName += item;
            }
            return defaultName;
        }
    }

    /// <summary>
    /// A condition on another table: the table name, the column that links it, the conditions on
    /// its columns, and a Connection value.
    /// </summary>
    public struct RelationCondition : ICloneable
    {
        string tableName;

        public string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }
        string relationColumn;

        public string RelationColumn
        {
            get { return this.relationColumn; }
            set { this.relationColumn = value; }
        }

        List<IColumnValue> conditions;

        public List<IColumnValue> Conditions
        {
            get { return this.conditions; }
            set { this.conditions = value; }
        }
        BasicSQLite.ColumnConnectionEnum connection;

        public BasicSQLite.ColumnConnectionEnum Connection
        {
            get { return this.connection; }
            set { this.connection = value; }
        }

        public object Clone()
        {
            // The copy gets a new, empty list; Conditions on the original must be non-null, or the
            // loop below throws.
            var relCon = new RelationCondition() { TableName = this.TableName, RelationColumn = this.RelationColumn, conditions = new List<IColumnValue>(), Connection = this.connection };
            foreach (var con in this.Conditions)
            {
                // Each condition is cloned, so changing a value in the copy leaves the original
                // untouched.
                relCon.Conditions.Add((IColumnValue)con.Clone());
            }
            return relCon;



        }

        public override string ToString()
        {
            var type = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead)
                {
                    sb.Append(property.Name + "=" + property.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }

    /// <summary>
    /// The outcome of a database call: a success flag, start and return times, any exception and,
    /// when set, an ID that was assigned automatically.
    /// </summary>
    public struct ResultObj
    {
        /// <summary>
        /// Chaining to this() zero-fills every field first, so ReturnTime stays at its default and
        /// AutoSetID stays null.
        /// </summary>
        public ResultObj(bool result, DateTimeOffset startTime)
            : this()
        {
            this.result = result;
            this.startTime = startTime;
        }
        public ResultObj(bool result, DateTimeOffset startTime, Exception ex)
            : this(result, startTime)
        {
            this.Exception = ex;
        }

        DateTimeOffset startTime;

        public DateTimeOffset StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }
        DateTimeOffset returnTime;

        public DateTimeOffset ReturnTime
        {
            get { return this.returnTime; }
            set { this.returnTime = value; }
        }
        bool result;

        public bool Result
        {
            get { return this.result; }
            set { this.result = value; }
        }
        Exception exception;

        public Exception Exception
        {
            get { return this.exception; }
            set { this.exception = value; }
        }

        long? autoSetID;

        public long? AutoSetID
        {
            get { return this.autoSetID; }
            set { this.autoSetID = value; }
        }



        /// <summary>
        /// Each read builds a new failed result with both times set to now and an
        /// ArgumentNullException for the missing database.
        /// </summary>
        public static ResultObj NothingDatabase
        {
            get
            {
                return new ResultObj() { StartTime = DateTimeOffset.Now, Result = false, ReturnTime = DateTimeOffset.Now, Exception = new ArgumentNullException("Nothing Database") };
            }
        }
    }

    /// <summary>
    /// Holds text in a SecureString. The finalizer and Dispose both dispose it, and Dispose stops
    /// the finalizer from running again.
    /// </summary>
    public class SecureStringValue : IDisposable
    {
        SecureString secureValue = new SecureString();

        ~SecureStringValue()
        {
            this.Dispose();
        }

        public SecureString SecureValue
        {
            get { return this.secureValue; }
            set { this.secureValue = value; }
        }

        public void SetSecureString(string value)
        {
            // Clearing first makes each call replace the old content instead of adding to it;
            // value must not be null.
            this.secureValue.Clear();

            foreach (var chr in value)
            {
                this.secureValue.AppendChar(chr);
            }
        }

        /// <summary>
        /// Returns the plain text as a managed string; an empty SecureString gives an empty string.
        /// </summary>
        public string RestoreSecureString()
        {
            IntPtr ptr = IntPtr.Zero;
            string str = "";
            try
            {
                // Sized from the SecureString's length, so exactly its characters are copied,
                // without the terminating null of the unmanaged copy.
                char[] buf = new char[this.secureValue.Length];

                // 構築した文字列の格納先のポインタ用のIntPtr構造体の取得
                ptr = Marshal.SecureStringToCoTaskMemUnicode(this.secureValue);

                // IntPtr構造体を用いて、SecureString構造体内の文字列をcharに配列に格納
                Marshal.Copy(ptr, buf, 0, buf.Length);

                // 文字列配列を文字列に変換
                str = new string(buf);
            }
            finally
            {
                // 構築した文字列の格納先のアンマネージドなメモリを解放する。
                if (ptr != IntPtr.Zero)
                {
                    // Zeroes the unmanaged copy before freeing it, so the plain text is not left
                    // in that memory.
                    Marshal.ZeroFreeCoTaskMemUnicode(ptr);
                }
            }

            return str;
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            this.secureValue.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion

    }

    /// <summary>
    /// A column value paired with a comparison, with the same optional table qualifier and
    /// expression flag as ColumnValue.
    /// </summary>
    public class SelectColumnValue : IColumnValue, ICloneable
    {
        [Serializable]
        public enum ConditionEnum
        {
            Equal,
            Over,
            OverOrEqual,
            Less,
            LessOrEqual,
            Like,
            StartWith,
            EndWith,
            /// <summary>
            /// Equal through EndWith are 0 to 7. NotEqual is pinned at 9, so IN is 10, WildCard 11,
            /// IsNull 12 and IsNotNull 13, and no member has the value 8.
            /// </summary>
            NotEqual = 9,
            IN,
            WildCard,
            IsNull,
            IsNotNull,
        }

        public SelectColumnValue(string column, object value, Type type, ConditionEnum condition)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            this.Condition = condition;
            this.Table = null;
        }

        /// <summary>
        /// Without a condition argument, the comparison is Equal.
        /// </summary>
        public SelectColumnValue(string column, object value, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            this.Condition = ConditionEnum.Equal;
            this.Table = null;
        }

        public SelectColumnValue(string column, Type type, ConditionEnum condition)
        {
            this.column = column;
            this.type = type;
            this.value = null;
            this.Condition = condition;
            this.Table = null;
        }

        /// <summary>
        /// Internal, so only this assembly can create a value-less Equal condition.
        /// </summary>
        internal SelectColumnValue(string column, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = null;
            this.Condition = ConditionEnum.Equal;
            this.Table = null;
        }

        /// <summary>
        /// The only constructor that takes a table qualifier; the others leave Table null until it
        /// is assigned.
        /// </summary>
        public SelectColumnValue(string column, object value, Type type, ConditionEnum condition, string table)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            this.Condition = condition;
            this.Table = table;
        }


        private ConditionEnum condition;

        string table;

        public string Table
        {
            get { return this.table; }
            set { this.table = value; }
        }
        string column;

        public string Column
        {
            get { return this.column; }
            set { this.column = value; }
        }
        object value;

        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        private Type type;

        public Type Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        bool isExpression;

        public bool IsExpression
        {
            get { return this.isExpression; }
            set { this.isExpression = value; }
        }


        public ConditionEnum Condition
        {
            get { return this.condition; }
            set { this.condition = value; }
        }

        public object Clone()
        {
            // Uses the same cloning rule as ColumnValue.Clone: ICloneable values are copied,
            // others are shared.
            return new SelectColumnValue(this.Column, this.Type, this.Condition) { IsExpression = this.IsExpression, Table = this.table, Value = this.Value is ICloneable ? (Value as ICloneable).Clone() : this.Value };
        }
        public override string ToString()
        {
            var type = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead)
                {
                    sb.Append(property.Name + "=" + property.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }

    /// <summary>
    /// A table's layout: its columns keyed by name, its indexes and its primary keys, plus two
    /// views of the columns built from the dictionary.
    /// </summary>
    public class TableStructure
    {
        string tableName;

        public string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }

        Dictionary<string, ColumnStructure> columnDic = new Dictionary<string, ColumnStructure>();

        public Dictionary<string, ColumnStructure> ColumnDic
        {
            get { return this.columnDic; }
            set { this.columnDic = value; }
        }

        public List<ColumnStructure> ColumnList
        {
            get
            {
                // Rebuilt and sorted by ID on every read, so it always matches ColumnDic.
                return this.columnDic.Values.OrderBy(col => col.ID).ToList();
            }
        }

        List<ColumnStructure> columnNonIndexList;

        public List<ColumnStructure> ColumnNonIndexList
        {
            get
            {
                // Built once from ColumnDic on the first read and then cached, so columns added
                // later, or a replacement ColumnDic, do not appear in it.
                if (this.columnNonIndexList == null)
                {
                    this.columnNonIndexList = new List<ColumnStructure>();
                    foreach (var item in this.columnDic.Values)
                    {
                        if (!item.IsIdentity)
                            this.columnNonIndexList.Add(item);
                    }
                }
                return this.columnNonIndexList;
            }
        }

        /// <summary>
        /// Kept separately; nothing here fills it from ColumnStructure.IsPrimaryKey.
        /// </summary>
        List<ColumnStructure> primaryKeyList = new List<ColumnStructure>();

        public List<ColumnStructure> PrimaryKeyList
        {
            get { return this.primaryKeyList; }
            set { this.primaryKeyList = value; }
        }
        List<IndexStructure> indexList = new List<IndexStructure>();

        public List<IndexStructure> IndexList
        {
            get { return this.indexList; }
            set { this.indexList = value; }
        }

    }
}
