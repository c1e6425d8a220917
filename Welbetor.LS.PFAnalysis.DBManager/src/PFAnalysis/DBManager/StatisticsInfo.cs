/*
 * Describes a fixed info table whose rows each hold an auto-increment ID, a GroupFunctionType and
 * a description, and converts between those rows and StatisticsInfo objects. The table has the
 * constant ID 9 and one constant name used as name, source name and caption, which GetTableInfo
 * and GetColumnsInfo share. The GroupFunctionType column holds the enum member's name as text and
 * is parsed back with Enum.Parse on read. GetInstance builds objects from a DataTable, a DataRow
 * or a DbDataReader, and GetColumnValue produces the values for writing, leaving out an ID that is
 * not yet assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using System.Reflection;
using System.Data.Common;

using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    #region StatisticsInfo...
    /// <summary>
    /// Info
    /// </summary>
    public class StatisticsInfo : IEquatable<StatisticsInfo>
    {
        #region Table name

        /// <summary>
        /// Table name static constant member
        /// </summary>
        public const string Table_Name = "StatisticsInfo";
        /// <summary>
        /// Table version static constant member
        /// </summary>
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Table ID static constant member
        /// </summary>
        internal const int Table_ID = 9;

        #endregion

        #region Column define

        /// <summary>
        /// Define column
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        /// <summary>
        /// Define column
        /// </summary>
        internal static readonly ColumnDefine CGroupFunctionType = new ColumnDefine("GroupFunctionType", typeof(GroupFunctionType), typeof(string));
        /// <summary>
        /// Define column
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        #endregion

        #region Built-in parameter

        /// <summary>
        /// ID
        /// </summary>
        private int id;
        /// <summary>
        /// GroupFunction
        /// </summary>
        private GroupFunctionType groupFunction;
        /// <summary>
        /// Description
        /// </summary>
        private string description;

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// GroupFunction
        /// </summary>
        public GroupFunctionType GroupFunction
        {
            get
            {
                return groupFunction;
            }
            set
            {
                groupFunction = value;
            }
        }
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        #endregion

        #region Function...

        /// <summary>
        /// HashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Combines the same two members that Equals compares; Description does not affect the
            // hash.
            return this.ID.GetHashCode() ^
                this.GroupFunction.GetHashCode();
        }

        /// <summary>
        /// 相等 / Equal
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a StatisticsInfo, including null, is unequal.
            return ((obj is StatisticsInfo) && this.Equals((StatisticsInfo)obj));
        }

        /// <summary>
        /// 相等 / Equal
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(StatisticsInfo other)
        {
            // Description is ignored, so two infos with the same ID and GroupFunction are equal
            // even if their text differs; other must not be null, since its id field is read
            // directly.
            return (this.id == other.id) &&
                (this.GroupFunction == other.GroupFunction);
        }

        #endregion

        #region Table data convert...

        /// <summary>
        /// 取得DB Table Strucure / Obtain the DB Table Strucure
        /// </summary>
        /// <returns></returns>
        internal static TableStructure GetTableStructure()
        {
            // The name is a constant and there are no caller-supplied columns or indexes, unlike
            // the per-node data tables.
            var result = new TableStructure()
            {
                TableName = StatisticsInfo.Table_Name
            };
            //
            ColumnStructure col;
            //
            col = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            // ID is the auto-increment primary key; the same object is registered as key and as
            // column.
            result.PrimaryKeyList.Add(col);
            result.ColumnDic.Add(CID.Name, col);
            //
            result.ColumnDic.Add(CGroupFunctionType.Name, new ColumnStructure()
            {
                ColumnName = CGroupFunctionType.Name,
                ColumnType = CGroupFunctionType.DBStructureType
            });
            // Description defaults to an empty string; GetColumnValue leaves Description out when
            // it is null, so such an insert relies on this default.
            result.ColumnDic.Add(CDescription.Name, new ColumnStructure()
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = ""
            });
            //
            return result;
        }

        /// <summary>
        /// 取得Table資訊 / Get the Table info
        /// </summary>
        /// <returns></returns>
        internal static TableInfo GetTableInfo()
        {
            // Name, SourceName and Caption are all the constant table name, and Table_ID matches
            // the TableID stamped on each column in GetColumnsInfo.
            return new TableInfo()
            {
                ID = StatisticsInfo.Table_ID,
                Name = StatisticsInfo.Table_Name,
                SourceName = StatisticsInfo.Table_Name,
                Caption = StatisticsInfo.Table_Name,
                Version = StatisticsInfo.Table_Version,
                OriginalType = EOriginalTableType.StatisticsInfo,
                Type = ETableType.InfoTable
            };
        }

        /// <summary>
        /// 取得ColumnInfo / Get the ColumnInfo
        /// </summary>
        /// <returns></returns>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // Every column carries the constant Table_ID; the GroupFunctionType entry takes its
            // DataType, the same type GetInstance passes to Enum.Parse.
            var result = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = StatisticsInfo.Table_ID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType,
                    IsPrimary = true, IsFeature = false, DataFlags = EDataFlags.Fixed
                },
                //
                new ColumnInfo()
                {
                    TableID = StatisticsInfo.Table_ID, Name = CGroupFunctionType.Name, Caption = CGroupFunctionType.Caption, Type = CGroupFunctionType.DataType,
                    IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = StatisticsInfo.Table_ID, Name = CDescription.Name, Caption = CDescription.Caption, Type = CDescription.DataType,
                    IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed
                }

            };
            return result;
        }

        /// <summary>
        /// Instance
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        internal static List<StatisticsInfo> GetInstance(System.Data.DataTable table)
        {
            var list = new List<StatisticsInfo>();
            // A null table gives an empty list rather than null.
            if (table == null) { return list; }
            foreach (DataRow row in table.Rows)
            {
                StatisticsInfo info = GetInstance(row);
                if (info != null)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// 依照Row取得Info object / Obtain the Info object on basis of Row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        internal static StatisticsInfo GetInstance(DataRow row)
        {
            // All three cells must be non-null: ID is unboxed as long then narrowed to int,
            // GroupFunctionType must be text naming an enum member, and Description must be a
            // string, since DBNull fails each cast.
            if (row == null) { return null; }
            //
            return new StatisticsInfo()
            {
                ID = (int)(long)row[CID.Name],
                GroupFunction = (GroupFunctionType)Enum.Parse(CGroupFunctionType.DataType, (string)row[CGroupFunctionType.Name]),
                Description = (string)row[CDescription.Name]
            };
        }

        /// <summary>
        /// 從指定的Reader讀取取得All Info object / Obtain the All Info object read from specified Reader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal static List<StatisticsInfo> GetInstance(DbDataReader reader)
        {
            var list = new List<StatisticsInfo>();
            if (reader == null) { return list; }
            // Column positions are looked up once by name from this table's own column list and
            // reused for every row.
            Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, StatisticsInfo.GetColumnsInfo());
            while (reader.Read())
            {
                // values has one slot per mapped column and is indexed through the name-to-ordinal
                // map.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                StatisticsInfo info = GetInstance(values, columnToIndexDic);
                if (info != null)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// Get the info
        /// Values, ColumnToIndexDic
        /// </summary>
        /// <param name="values"></param>
        /// <param name="columnToIndexDic"></param>
        /// <returns></returns>
        internal static StatisticsInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // Reads the same three cells as the DataRow overload, at the looked-up positions and
            // with the same rules; a name missing from columnToIndexDic makes the dictionary
            // indexer throw KeyNotFoundException.
            if (values == null) { return null; }
            //
            return new StatisticsInfo()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                GroupFunction = (GroupFunctionType)Enum.Parse(CGroupFunctionType.DataType, (string)values[columnToIndexDic[CGroupFunctionType.Name]]),
                Description = (string)values[columnToIndexDic[CDescription.Name]]
            };
        }

        /// <summary>
        /// 取得Column Value / Obtain the column Value
        /// </summary>
        /// <returns></returns>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> result = new List<IColumnValue>();
            // ID is sent only when positive, so a new info with ID 0 leaves it to the
            // auto-increment column; e.g. ID 0 with a null Description yields a list with only the
            // GroupFunctionType value.
            if (this.ID > 0)
            {
                result.Add(CID.ToColumnValue(this.id));
            }
            // The enum is written as its member name, the same text form Enum.Parse reads back.
            result.Add(CGroupFunctionType.ToColumnValue(this.GroupFunction.ToString()));
            if (this.Description != null)
            {
                result.Add(CDescription.ToColumnValue(this.description));
            }
            return result;
        }

        #endregion

        #region Overrides...

        /// <summary>
        /// 文字列化 / Convert to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            Type type = this.GetType();
            StringBuilder sb = new StringBuilder();
            // Lists ID, GroupFunction and Description as Name=value pairs, then the type's full
            // name.
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.CanRead)
                {
                    sb.Append(prop.Name + "=" + prop.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }

        #endregion
    }
    #endregion
}
