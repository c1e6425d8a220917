/*
 * Maps rows of a per-node well-group statistics table to GroupSTAData values and describes that
 * table's schema. Each value keeps its columns in a name-keyed dictionary, so the fixed columns
 * (ID, WellGroupID, Description) and any caller-supplied extra columns are stored the same way,
 * and the typed properties read and write entries of it. GetTableStructure and GetColumnsInfo
 * build the schema and column metadata from the fixed columns plus an added-column list. The
 * GetInstance overloads read a DataTable or DbDataReader back, convert each cell to its ColumnInfo
 * type and attach the ReagentInfo found for the row's WellGroupID. Table names are formed by
 * putting a node name in front of a fixed suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using System.Reflection;
using System.Data.Common;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    #region GroupSTAData...
    /// <summary>
    /// Model of WellGroup data statistics table
    /// </summary>
    public struct GroupSTAData : IEquatable<GroupSTAData>, IFeatureData
    {
        /// <summary>
        /// Define column
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(long));
        /// <summary>
        /// Define column
        /// </summary>
        internal static readonly ColumnDefine CWellGroupID = new ColumnDefine("WellGroupID", typeof(int));
        /// <summary>
        /// Define column
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        /// <summary>
        /// Reagent info
        /// </summary>
        public ReagentInfo ReagentInfo;

        /// <summary>
        /// Store column information
        /// </summary>
        private Dictionary<string, object> dataDic;

        #region Table name

        /// <summary>
        /// Table name suffix static constant member
        /// </summary>
        public const string PreSuffix_Table_Name = "WellGroupDataStatistics";
        /// <summary>
        /// Table version static constant member
        /// </summary>
        internal const string Table_Version = "1.0";

        /// <summary>
        /// Table name
        /// </summary>
        /// <param name="targetNodeName"></param>
        /// <returns></returns>
        public static string Table_Name(string targetNodeName)
        {
            // The node name is a plain prefix with no separator: "Node1" yields
            // "Node1WellGroupDataStatistics", so each node gets its own table.
            return targetNodeName + PreSuffix_Table_Name;
        }

        /// <summary>
        /// Table caption name
        /// </summary>
        /// <param name="tableCaption"></param>
        /// <returns></returns>
        public static string Caption_Name(string tableCaption)
        {
            // The caption uses a different suffix from the table name, so a caption built here
            // never equals the table name built from the same text.
            return tableCaption + "DoseSeriesTrackingStatistics";
        }

        #endregion

        #region Dynamic parameter

        /// <summary>
        /// Data dictionary
        /// </summary>
        public Dictionary<string, object> DataDic
        {
            get
            {
                return dataDic;
            }
            set
            {
                // GroupSTAData is a struct but the dictionary is a reference, so copies of a value
                // share one dictionary and a property set on any copy is seen by all of them; a
                // default-constructed value has no dictionary until one is assigned here or by
                // GetInstance, and every property below reads it directly.
                dataDic = value;
            }
        }

        #endregion

        #region Built-in parameter

        /// <summary>
        /// ID
        /// </summary>
        public long ID
        {
            get
            {
                // A missing ID entry reads as 0; a present entry must hold a boxed long, since
                // unboxing to any other type throws.
                if (!dataDic.ContainsKey(CID.Name))
                {
                    return 0;
                }
                return (long)dataDic[CID.Name];
            }
            set
            {
                // Setting adds or overwrites the entry, so after a set the getter no longer falls
                // back to 0.
                dataDic[CID.Name] = value;
            }
        }

        /// <summary>
        /// WellGroupID
        /// </summary>
        public int WellGroupID
        {
            get
            {
                if (!dataDic.ContainsKey(CWellGroupID.Name) )
                {
                    return 0;
                }
                // The entry must be a boxed int; GetInstance converts each cell to its ColumnInfo
                // type before it is stored, so the stored type follows that ColumnInfo.
                return (int)dataDic[CWellGroupID.Name];
            }
            set
            {
                dataDic[CWellGroupID.Name] = value;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                if (!dataDic.ContainsKey(CDescription.Name) )
                {
                    // An absent Description reads as null, where the numeric properties fall back
                    // to 0.
                    return null;
                }
                return (string)dataDic[CDescription.Name];
            }
            set
            {
                dataDic[CDescription.Name] = value;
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
            // Hashes only the two keys that Equals compares, so equal values hash alike; e.g. ID 5
            // and WellGroupID 3 give 5 ^ 3 = 6, as do ID 3 and WellGroupID 5.
            return this.ID.GetHashCode() ^
                this.WellGroupID.GetHashCode();
        }

        /// <summary>
        /// 相等 / Equal
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A boxed GroupSTAData is unboxed and compared by key; any other object, including
            // null, gives false.
            return ((obj is GroupSTAData) && this.Equals((GroupSTAData)obj));
        }

        /// <summary>
        /// 相等 / Equal
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(GroupSTAData other)
        {
            // Description, ReagentInfo and extra columns are ignored, so two rows with the same ID
            // and WellGroupID are equal even if their statistics differ.
            return (this.ID == other.ID) &&
                (this.WellGroupID == other.WellGroupID);
        }

        /// <summary>
        /// Include column name
        /// </summary>
        /// <returns></returns>
        public static string GetWellGroupIDColmunName()
        {
            return GroupSTAData.CWellGroupID.Name;
        }

        /// <summary>
        /// 取得決定資料的ColumnName / Obtain the ColumnName to determine the information
        /// </summary>
        /// <returns></returns>
        public static List<string> GetColumnNames()
        {
            // Each call returns a new list, so callers may change it without affecting later
            // calls.
            return new List<string>() { CID.Name, CWellGroupID.Name, CDescription.Name };
        }

        /// <summary>
        /// 取得決定資料的ColumnName / Obtain the ColumnName to determine the information
        /// </summary>
        /// <returns></returns>
        public static List<string> GetColumnNamesZero()
        {
            // Returns the same three names as GetColumnNames.
            return new List<string>() { CID.Name, CWellGroupID.Name, CDescription.Name };
        }

        /// <summary>
        /// 取得ColumnName
        /// </summary>
        /// <returns></returns>
        public static List<string> GetColumnNamesAverage()
        {
            // No fixed column is listed for averaging, so the list is empty.
            return new List<string>();
        }

        #endregion

        #region Table data convert...

        /// <summary>
        /// 取得DB Table Strucure / Obtain the DB Table Strucure
        /// </summary>
        /// <param name="targetNodeName"></param>
        /// <param name="addColumnList"></param>
        /// <returns></returns>
        internal static TableStructure GetTableStructure(string targetNodeName, List<ColumnInfo> addColumnList)
        {
            // Builds the schema as fixed columns, then caller columns, then an index on
            // WellGroupID; addColumnList must not be null, though it may be empty.
            var result = new TableStructure()
            {
                TableName = GroupSTAData.Table_Name(targetNodeName)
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
            // The same ColumnStructure object is registered both as the primary key and as an
            // entry of ColumnDic.
            result.PrimaryKeyList.Add(col);
            result.ColumnDic.Add(CID.Name, col);
            //
            result.ColumnDic.Add(CWellGroupID.Name, new ColumnStructure()
            {
                ColumnName = GroupSTAData.CWellGroupID.Name,
                ColumnType = GroupSTAData.CWellGroupID.DBStructureType
            });
            // Description gets an empty-string default, while WellGroupID has none.
            result.ColumnDic.Add(CDescription.Name, new ColumnStructure()
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = ""
            });
            //
            foreach (var column in addColumnList)
            {
                // Added columns are nullable and carry their caption, unlike the fixed ones.
                col = new ColumnStructure()
                {
                    ColumnName = column.Name,
                    ColumnType = column.Type,
                    CaptionName = column.Caption,
                    IsNullValue = true
                };
                result.ColumnDic.Add(column.Name, col);
            }
            //
            result.IndexList.Add(new IndexStructure("Index_" + result.TableName + "_Well", CWellGroupID.Name, false));
            //
            return result;
        }

        /// <summary>
        /// 取得Table資訊 / Get the Table info
        /// </summary>
        /// <param name="tableCaption"></param>
        /// <param name="sourceName"></param>
        /// <returns></returns>
        internal static TableInfo GetTableInfo(string tableCaption, string sourceName)
        {
            // Name is built from sourceName and Caption from tableCaption, so the two arguments
            // play different roles; the table ID is not set here.
            return new TableInfo()
            {
                Name = GroupSTAData.Table_Name(sourceName),
                SourceName = sourceName,
                Caption = GroupSTAData.Caption_Name(tableCaption),
                Version = GroupSTAData.Table_Version,
                OriginalType = EOriginalTableType.WellGroupDataStatistics,
                GateName = null,
                GateCaption = null,
                Type = ETableType.DataTable
            };
        }

        /// <summary>
        /// 取得ColumnInfo / Get the ColumnInfo
        /// </summary>
        /// <param name="tableID"></param>
        /// <param name="addColumnList"></param>
        /// <returns></returns>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<ColumnInfo> addColumnList)
        {
            // The three fixed columns come first, all marked Fixed and not features; only ID is
            // primary.
            var result = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = tableID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType,
                    IsPrimary = true, IsFeature = false, DataFlags = EDataFlags.Fixed
                },
                //
                new ColumnInfo()
                {
                    TableID = tableID, Name = CWellGroupID.Name, Caption = CWellGroupID.Caption, Type = CWellGroupID.DataType,
                    IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = tableID, Name = CDescription.Name, Caption = CDescription.Caption, Type = CDescription.DataType,
                    IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed
                }

            };
            foreach (var column in addColumnList)
            {
                // ColumnInfo is a class here, so this stamps tableID onto the caller's objects,
                // and the same instances end up in both the input list and the result.
                column.TableID = tableID;
                result.Add(column);
            }
            return result;
        }

        /// <summary>
        /// Instance
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnInfoList"></param>
        /// <param name="wellGroupIDKeyDic"></param>
        /// <returns></returns>
        internal static List<GroupSTAData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList, Dictionary<int, ReagentInfo> wellGroupIDKeyDic)
        {
            var list = new List<GroupSTAData>();
            // A null table gives an empty list rather than null.
            if (table == null) { return list; }
            foreach (DataRow row in table.Rows)
            {
                // WellGroupID arrives as a boxed long and is narrowed to int; each row must have a
                // non-null value there, since unboxing DBNull throws.
                int wellID = (int)(long)row[CWellGroupID.Name];
                // Groups with no entry in wellGroupIDKeyDic get a null ReagentInfo rather than
                // being skipped.
                ReagentInfo reagentInfo = wellGroupIDKeyDic.ContainsKey(wellID) ? wellGroupIDKeyDic[wellID] : null;
                // The row overload returns null only for a null row, so each enumerated row yields
                // one value.
                GroupSTAData? wella = GroupSTAData.GetInstance(row, columnInfoList, reagentInfo);
                if (wella != null) { list.Add(wella.Value); }
            }
            return list;
        }

        /// <summary>
        /// Instance
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnInfoList"></param>
        /// <param name="reagentInfo"></param>
        /// <returns></returns>
        internal static GroupSTAData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, ReagentInfo reagentInfo)
        {
            if (row == null) { return null; }
            //
            GroupSTAData result = new GroupSTAData()
            {
                dataDic = new Dictionary<string, object>()
            };
            result.ReagentInfo = reagentInfo;
            // Only columns listed in columnInfoList and present in the table are copied; others
            // are left out of the dictionary, so their getters fall back to 0 or null. A name
            // listed twice makes Dictionary.Add throw.
            foreach (var column in columnInfoList)
            {
                if (row.Table.Columns.Contains(column.Name))
                {
                    object value = row[column.Name];
                    // DBNull becomes a null entry, so the key is present but holds null.
                    if (value is DBNull)
                    {
                        result.dataDic.Add(column.Name, null);
                        continue;
                    }
                    // The first matching case wins: a value already of the column's type is kept,
                    // DateTimeOffset and enums are parsed from their text, and anything else goes
                    // through Convert.ChangeType, e.g. a long 42 for an int column becomes int 42.
                    if (value.GetType() == column.Type)
                    {
                        result.dataDic.Add(column.Name, value);
                    }
                    else if (column.Type == typeof(DateTimeOffset))
                    {
                        result.dataDic.Add(column.Name, DateTimeOffset.Parse((string)value));
                    }
                    else if(column.Type.IsEnum)
                    {
                        result.dataDic.Add(column.Name, Enum.Parse(column.Type, (string)value));
                    }
                    else
                    {
                        result.dataDic.Add(column.Name, Convert.ChangeType(value, column.Type));
                    }
                }
                else
                {
                    continue;
                }
            }
            //
            return result;
        }

        /// <summary>
        /// 從指定的Reader讀取取得All Data / Get the All Data read by the specified Reader
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnInfoList"></param>
        /// <param name="wellInfoIDKeyDic"></param>
        /// <returns></returns>
        internal static List<GroupSTAData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList, Dictionary<int, ReagentInfo> wellInfoIDKeyDic)
        {
            var list = new List<GroupSTAData>();
            if (reader == null) { return list; }
            // The ordinal-to-column map is built once before any row is read and reused for every
            // row.
            Dictionary<int, ColumnInfo> indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);
            int? index = null;
            // Finds the ordinal of WellGroupID; if no mapped column has that name, index stays
            // null and every value gets a null ReagentInfo.
            foreach (var kvp in indexToColumnDic)
            {
                if (kvp.Value.Name == CWellGroupID.Name)
                {
                    index = kvp.Key;
                }
            }
            while (reader.Read())
            {
                // One slot per mapped column; cells are then picked out by the map's ordinal keys.
                object[] values = new object[indexToColumnDic.Count];
                reader.GetValues(values);
                ReagentInfo reagentInfo = null;
                if (index != null)
                {
                    // As in the DataTable overload, the group ID must be a non-null 64-bit value,
                    // narrowed to int for the lookup.
                    int wellID = (int)(long)values[index.Value];
                    reagentInfo = wellInfoIDKeyDic.ContainsKey(wellID) ? wellInfoIDKeyDic[wellID] : null;
                }
                //
                GroupSTAData? data = GetInstance(values, indexToColumnDic, reagentInfo);
                if (data != null)
                {
                    list.Add(data.Value);
                }
            }
            //
            return list;
        }

        /// <summary>
        /// Values, IndexToColumnDic, ReagentInfo
        /// </summary>
        /// <param name="values"></param>
        /// <param name="indexToColumnDic"></param>
        /// <param name="reagentInfo"></param>
        /// <returns></returns>
        internal static GroupSTAData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, ReagentInfo reagentInfo)
        {
            if (values == null) { return null; }
            //
            GroupSTAData result = new GroupSTAData()
            {
                dataDic = new Dictionary<string, object>()
            };
            result.ReagentInfo = reagentInfo;
            foreach (var kvp in indexToColumnDic)
            {
                ColumnInfo column = kvp.Value;
                object value = values[kvp.Key];
                // Unlike the DataRow overload, a plain null also counts as empty, and there is no
                // presence check: each map entry is read from values by its key.
                if (value is DBNull || value == null)
                {
                    result.dataDic.Add(column.Name, null);
                    continue;
                }
                // Same conversion order as the DataRow overload: exact type, then DateTimeOffset,
                // then enum, then Convert.ChangeType.
                if (value.GetType() == column.Type)
                {
                    result.dataDic.Add(column.Name, value);
                }
                else if (column.Type == typeof(DateTimeOffset))
                {
                    result.dataDic.Add(column.Name, DateTimeOffset.Parse((string)value));
                }
                else if (column.Type.IsEnum)
                {
                    result.dataDic.Add(column.Name, Enum.Parse(column.Type, (string)value));
                }
                else
                {
                    result.dataDic.Add(column.Name, Convert.ChangeType(value, column.Type));
                }
            }
            //
            return result;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// 文字列化 / Convert to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            Type type = this.GetType();
            StringBuilder sb = new StringBuilder();
            // Lists each readable public instance property as Name=value, then the type's full
            // name; the ReagentInfo field is not a property and is not shown, and DataDic prints
            // as its type name rather than its contents.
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
