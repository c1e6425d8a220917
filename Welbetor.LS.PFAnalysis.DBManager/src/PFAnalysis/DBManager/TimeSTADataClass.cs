/*
 * Describes two database tables, a per-well time statistics table and a well information table,
 * and turns their rows into in-memory values. For each table, GetTableStructure builds the column,
 * primary-key and index layout, while GetTableInfo and GetColumnsInfo build the matching metadata
 * records. The GetInstance list overloads read a DataTable or a DbDataReader, look up each row's
 * WellInfo by well ID in a dictionary the caller supplies, and hand each row to a per-row
 * overload. TimeSTAData keeps its values in a dictionary keyed by column name, and both of its
 * per-row loaders add four elapsed-time columns derived from the stored millisecond value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// One row of the time statistics table. Values live in dataDic under their column names, so
    /// columns passed in through addColumnList are read the same way as the fixed ones. Equality
    /// and hashing use only ID, WellID and TimePoint.
    /// </summary>
    public struct TimeSTAData : IEquatable<TimeSTAData>, IFeatureData
    {
        #region Column
        /// <summary>
        /// The Name of each definition is both the table column name and the dataDic key, so
        /// renaming one changes the schema and the lookup key together.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(long));

        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));

        internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(int));

        internal static readonly ColumnDefine CDateTime = new ColumnDefine("DateTime", typeof(DateTimeOffset));

        internal static readonly ColumnDefine CElapsdTime = new ColumnDefine("ElapsedTime", typeof(long));

        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
        #endregion

        #region Other Column
        /// <summary>
        /// These four columns are absent from GetTableStructure. GetInstance computes them from
        /// ElapsedTime on every load and stores them in dataDic under these names.
        /// </summary>
        internal static readonly ColumnDefine CElapsdTimeSeconds = new ColumnDefine("ElapsedTimeSeconds", "ElapsedTime", typeof(double));

        internal static readonly ColumnDefine CElapsdTimeMinutes = new ColumnDefine("ElapsedTimeMinites", "ElapsedTime", typeof(double));

        internal static readonly ColumnDefine CElapsdTimeHours = new ColumnDefine("ElapsedTimeHours", "ElapsedTime", typeof(double));

        internal static readonly ColumnDefine CElapsdTimeDays = new ColumnDefine("ElapsedTimeDays", "ElapsedTime", typeof(double));
        #endregion

        /// <summary>
        /// This is a public field, not a property, so the reflection in ToString does not print it.
        /// GetInstance sets it from the caller's lookup, and it stays null when the row's well ID
        /// has no entry there.
        /// </summary>
        public WellInfo WellInfo;
        /// <summary>
        /// key:ColumnName, value:Value
        /// </summary>
        private Dictionary<string, object> dataDic;
        #region External
        /// <summary>
        /// Because TimeSTAData is a struct, its copies share this one dictionary reference. A
        /// property setter called on one copy therefore changes the values that every copy sees.
        /// </summary>
        public Dictionary<string, object> DataDic { get => dataDic; set => dataDic = value; }

        /// <summary>
        /// A missing key yields 0. A key that holds null, which GetInstance stores for DBNull,
        /// makes the unboxing cast throw, and so does a boxed value of any type other than long.
        /// The other value-type properties below follow the same rule with their own types.
        /// </summary>
        public long ID
        {
            get
            {
                if (!dataDic.ContainsKey(CID.Name))
                    return 0;
                return (long)dataDic[CID.Name];
            }
            set => dataDic[CID.Name] = value;
        }

        public int WellID
        {
            get
            {
                if (!dataDic.ContainsKey(CWellID.Name))
                    return 0;
                return (int)dataDic[CWellID.Name];
            }
            set => dataDic[CWellID.Name] = value;
        }

        public int TimePoint
        {
            get
            {
                if (!dataDic.ContainsKey(CTimePoint.Name))
                    return 0;
                return (int)dataDic[CTimePoint.Name];
            }
            set => dataDic[CTimePoint.Name] = value;
        }

        /// <summary>
        /// A missing key yields DateTimeOffset.MinValue rather than 0.
        /// </summary>
        public DateTimeOffset DateTime
        {
            get
            {
                if (!dataDic.ContainsKey(CDateTime.Name))
                    return DateTimeOffset.MinValue;
                return (DateTimeOffset)dataDic[CDateTime.Name];
            }
            set => dataDic[CDateTime.Name] = value;
        }

        public long ElapsdTime
        {
            get
            {
                if (!dataDic.ContainsKey(CElapsdTime.Name))
                    return 0;
                return (long)dataDic[CElapsdTime.Name];
            }
            set => dataDic[CElapsdTime.Name] = value;
        }

        /// <summary>
        /// Returns null both when the key is missing and when the stored value is null, since a
        /// string cast accepts null.
        /// </summary>
        public string Description
        {
            get
            {
                if (!dataDic.ContainsKey(CDescription.Name))
                    return null;
                return (string)dataDic[CDescription.Name];
            }
            set => dataDic[CDescription.Name] = value;
        }
        #endregion


        #region equal
        public override int GetHashCode()
        {
            // XOR of the three key hashes keeps this consistent with Equals, but reordered values
            // collide. For example, ID 1, WellID 2, TimePoint 3 gives 1^2^3 = 0, the same as ID 3,
            // WellID 2, TimePoint 1.
            return ID.GetHashCode() ^ WellID.GetHashCode() ^ TimePoint.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is TimeSTAData && Equals((TimeSTAData)obj);
        }

        public bool Equals(TimeSTAData other)
        {
            // DataDic contents and WellInfo are ignored, so two rows with the same keys but
            // different statistics compare equal.
            return ID == other.ID && WellID == other.WellID && TimePoint == other.TimePoint;
        }
        #endregion

        #region noMetadata
        public const string PreSuffix_Table_Name = "WellTimeDataStatistics";
        internal const string Table_Version = "1.0";

        /// <summary>
        /// The gate name goes between the node name and the suffix. For example, node "N" with gate
        /// "G" gives "NGWellTimeDataStatistics", and a null gate gives "NWellTimeDataStatistics".
        /// </summary>
        public static string Table_Name(string targetNodeName, string gateName)
        {
            if (gateName == null)
                return targetNodeName + PreSuffix_Table_Name;
            else
                return targetNodeName + gateName + PreSuffix_Table_Name;
        }

        /// <summary>
        /// Unlike Table_Name, the gate part comes after the "Statistics" word. For example, caption
        /// "C" with gate "G" gives "CStatisticsG".
        /// </summary>
        public static string Caption_Name(string tableCaption , string gateName)
        {
            if (gateName == null)
                return tableCaption + "Statistics";
            else
                return tableCaption + "Statistics" + gateName;
        }

        public static string GetTimePointColmunName()
        {
            return CTimePoint.Name;
        }
        #endregion

        #region static method
        #region Column util
        public static string GetDateTimeColmunName()
        {
            return CDateTime.Name;
        }


        public static string GetElapsdTimeColmunName()
        {
            return CElapsdTime.Name;
        }

        public static string GetWellIDColmunName()
        {
            return CWellID.Name;
        }
        #endregion


        /// <summary>
        /// Lists all ten names, including the four derived elapsed-time columns that are absent
        /// from the stored table.
        /// </summary>
        public static List<string> GetColumnNames()
        {
            return new List<string>()
            {
                CID.Name,
                CWellID.Name,
                CTimePoint.Name,
                CDateTime.Name,
                CElapsdTime.Name,
                CElapsdTimeSeconds.Name,
                CElapsdTimeMinutes.Name,
                CElapsdTimeHours.Name,
                CElapsdTimeDays.Name,
                CDescription.Name
            };
        }

        /// <summary>
        /// Together with GetColumnNamesAverage, this splits the ten names of GetColumnNames into
        /// two lists with no overlap. Identifier and text columns go here; time columns go there.
        /// </summary>
        public static List<string> GetColumnNamesZero()
        {
            return new List<string>()
            {
                CID.Name,
                CWellID.Name,
                CDescription.Name
            };
        }

        public static List<string> GetColumnNamesAverage()
        {
            return new List<string>()
            {
                CTimePoint.Name,
                CDateTime.Name,
                CElapsdTime.Name,
                CElapsdTimeSeconds.Name,
                CElapsdTimeMinutes.Name,
                CElapsdTimeHours.Name,
                CElapsdTimeDays.Name
            };
        }

        /// <summary>
        /// Builds the storage layout for one node and gate pair. The table name comes from
        /// Table_Name, so it matches GetTableInfo when targetNodeName equals its sourceName. The
        /// derived elapsed-time columns are never stored.
        /// </summary>
        internal static TableStructure GetTableStructure(string targetNodeName,string gateName, List<ColumnInfo> addColumnList)
        {
            // tableへのstructure登録
            TableStructure table = new TableStructure()
            {
                TableName = Table_Name(targetNodeName, gateName)
            };
            // ID is the only primary key and is auto-incremented. This is why
            // WellInfo.GetColumnValue-style writers can leave an ID out.
            ColumnStructure columnIDStructure = new ColumnStructure() { ColumnName = TimeSTAData.CID.Name, ColumnType = TimeSTAData.CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(columnIDStructure);
            table.ColumnDic.Add(TimeSTAData.CID.Name, columnIDStructure);
            table.ColumnDic.Add(TimeSTAData.CWellID.Name, new ColumnStructure() { ColumnName = TimeSTAData.CWellID.Name, ColumnType = TimeSTAData.CWellID.DBStructureType });
            table.ColumnDic.Add(TimeSTAData.CTimePoint.Name, new ColumnStructure() { ColumnName = TimeSTAData.CTimePoint.Name, ColumnType = TimeSTAData.CTimePoint.DBStructureType });
            // DateTime and ElapsedTime are marked nullable. WellID and TimePoint leave IsNullValue
            // at its default.
            table.ColumnDic.Add(TimeSTAData.CDateTime.Name, new ColumnStructure() { ColumnName = TimeSTAData.CDateTime.Name, ColumnType = TimeSTAData.CDateTime.DBStructureType, IsNullValue = true });
            table.ColumnDic.Add(TimeSTAData.CElapsdTime.Name, new ColumnStructure() { ColumnName = TimeSTAData.CElapsdTime.Name, ColumnType = TimeSTAData.CElapsdTime.DBStructureType, IsNullValue = true });
            table.ColumnDic.Add(TimeSTAData.CDescription.Name, new ColumnStructure() { ColumnName = TimeSTAData.CDescription.Name, ColumnType = TimeSTAData.CDescription.DBStructureType, DefaultValue = "" });
            // Each added column is stored as nullable and carries its caption into the structure.
            // A name that repeats a fixed column collides with its existing ColumnDic entry.
            foreach (ColumnInfo columnInfo in addColumnList)
            {
                ColumnStructure columnStructure = new ColumnStructure() { ColumnName = columnInfo.Name, ColumnType = columnInfo.Type, CaptionName = columnInfo.Caption, IsNullValue = true };
                table.ColumnDic.Add(columnInfo.Name, columnStructure);
            }

            // table index Sample 
            table.IndexList.Add(new IndexStructure($"Index_{table.TableName}_Well", TimeSTAData.CWellID.Name, false));
            // Index names embed the table name, so every node and gate table gets its own distinct
            // index names. The composite index covers lookups by well and time point together.
            table.IndexList.Add(new IndexStructure($"Index_{table.TableName}_Time", TimeSTAData.CTimePoint.Name, false));
            table.IndexList.Add(new IndexStructure($"Index_{table.TableName}_Well_Time", new string[] { TimeSTAData.CWellID.Name, TimeSTAData.CTimePoint.Name }, false));

            return table;
        }

        /// <summary>
        /// The table Name uses gateName, but the Caption uses gateCaption through Caption_Name, so
        /// the two can differ.
        /// </summary>
        internal static TableInfo GetTableInfo(string tableCaption, string sourceName, string gateName, string gateCaption)
        {
            TableInfo tableInfo = new TableInfo()
            {
                Name = Table_Name(sourceName, gateName),
                SourceName = sourceName,
                Caption = Caption_Name(tableCaption, gateCaption),
                Version = Table_Version,
                OriginalType = EOriginalTableType.WellTimeDataStatistics,
                GateName = gateName,
                GateCaption = gateCaption,
                Type = ETableType.DataTable
            };
            return tableInfo;
        }

        /// <summary>
        /// Returns the six fixed columns first and the caller's added columns after them. The
        /// ElapsedTime unit "ms" is why GetInstance divides by 1000 to get seconds.
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<ColumnInfo> addColumnList)
        {
            List<ColumnInfo> columnInfoList = new List<ColumnInfo>()
            {
                new ColumnInfo() { TableID = tableID, Name = TimeSTAData.CID.Name, Caption = TimeSTAData.CID.Caption, Type = TimeSTAData.CID.DataType ,IsPrimary = true,  IsFeature = false, DataFlags = EDataFlags.Fixed},
                new ColumnInfo() { TableID = tableID, Name = TimeSTAData.CWellID.Name, Caption = TimeSTAData.CWellID.Caption, Type = TimeSTAData.CWellID.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo() { TableID = tableID, Name = TimeSTAData.CDateTime.Name, Caption = TimeSTAData.CDateTime.Caption, Type = TimeSTAData.CDateTime.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo() { TableID = tableID, Name = TimeSTAData.CTimePoint.Name, Caption = TimeSTAData.CTimePoint.Caption, Type = TimeSTAData.CTimePoint.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo() { TableID = tableID, Name = TimeSTAData.CElapsdTime.Name, Caption = TimeSTAData.CElapsdTime.Caption, Type = TimeSTAData.CElapsdTime.DataType ,IsPrimary = false,  IsFeature = false, DataFlags = EDataFlags.Fixed, Unit = "ms" },
                new ColumnInfo() { TableID = tableID, Name = TimeSTAData.CDescription.Name, Caption = TimeSTAData.CDescription.Caption, Type = TimeSTAData.CDescription.DataType ,IsPrimary = false,  IsFeature = false, DataFlags = EDataFlags.Fixed },
            };
            foreach (ColumnInfo columnInfo in addColumnList)
            {
                // ColumnInfo must be a reference type for this assignment inside foreach to
                // compile, so the caller's own objects get their TableID overwritten here.
                columnInfo.TableID = tableID;
                columnInfoList.Add(columnInfo);
            }
            return columnInfoList;
        }

        /// <summary>
        /// Describes the four columns GetInstance computes. All four share ID -1, carry units s, m,
        /// h and d, and show three decimal places.
        /// </summary>
        public static List<ColumnInfo> GetOtherElapsedTimeColumnInfo(int tableID)
        {
            int otherElapsedColumnID = -1;
            return new List<ColumnInfo>
            {
                new ColumnInfo() { ID = otherElapsedColumnID, TableID = tableID, Name = TimeSTAData.CElapsdTimeSeconds.Name, Caption = TimeSTAData.CElapsdTimeSeconds.Caption, Type = TimeSTAData.CElapsdTimeSeconds.DataType , IsPrimary = false,  IsFeature = false, DataFlags = EDataFlags.Fixed, Unit = "s", DecimalPlaces=3 },
                new ColumnInfo() { ID = otherElapsedColumnID, TableID = tableID, Name = TimeSTAData.CElapsdTimeMinutes.Name, Caption = TimeSTAData.CElapsdTimeMinutes.Caption, Type = TimeSTAData.CElapsdTimeMinutes.DataType , IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed, Unit = "m", DecimalPlaces=3 },
                new ColumnInfo() { ID = otherElapsedColumnID, TableID = tableID, Name = TimeSTAData.CElapsdTimeHours.Name, Caption = TimeSTAData.CElapsdTimeHours.Caption, Type = TimeSTAData.CElapsdTimeHours.DataType , IsPrimary = false,  IsFeature = false, DataFlags = EDataFlags.Fixed, Unit = "h", DecimalPlaces=3 },
                new ColumnInfo() { ID = otherElapsedColumnID, TableID = tableID, Name = TimeSTAData.CElapsdTimeDays.Name, Caption = TimeSTAData.CElapsdTimeDays.Caption, Type = TimeSTAData.CElapsdTimeDays.DataType , IsPrimary = false,  IsFeature = false, DataFlags = EDataFlags.Fixed, Unit = "d", DecimalPlaces=3 },
            };
        }

        internal static List<TimeSTAData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList, Dictionary<int, WellInfo> wellInfoIDKeyDic)
        {
            List<TimeSTAData> timeSTADataList = new List<TimeSTAData>();

            if (table == null)
                return timeSTADataList;

            foreach (DataRow row in table.Rows)
            {
                // The WellID value must arrive as a boxed long. A DBNull or any other boxed type
                // throws InvalidCastException before the row is read.
                int wellID = (int)(long)row[CWellID.Name];
                WellInfo wellInfo = wellInfoIDKeyDic.ContainsKey(wellID) ? wellInfoIDKeyDic[wellID] : null;
                // The per-row overload returns null only for a null row, which Rows never yields,
                // so in practice every row is added.
                TimeSTAData? timeSTAData = GetInstance(row, columnInfoList, wellInfo);
                if (timeSTAData != null)
                    timeSTADataList.Add(timeSTAData.Value);
            }

            return timeSTADataList;
        }

        /// <summary>
        /// Copies only the columns named in columnInfoList that also exist in the row's table. Each
        /// value is converted to the ColumnInfo type, then the derived elapsed-time values are
        /// added.
        /// </summary>
        internal static TimeSTAData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, WellInfo wellInfo)
        {
            if (row == null)
                return null;
            TimeSTAData data = new TimeSTAData()
            {
                dataDic = new Dictionary<string, object>()
            };

            // 1. wellInfo
            data.WellInfo = wellInfo;

            // 2. DataDic
            foreach (ColumnInfo columnInfo in columnInfoList)
            {
                if (row.Table.Columns.Contains(columnInfo.Name))
                {
                    object value = row[columnInfo.Name];
                    // The conversion order matters. DBNull becomes null. A value already of the
                    // target type is kept as is. DateTimeOffset and enum targets are parsed from a
                    // string, and any other value goes through Convert.ChangeType. A non-string
                    // value bound for a DateTimeOffset or enum column throws InvalidCastException
                    // at the string cast.
                    if (value is DBNull)
                        data.dataDic.Add(columnInfo.Name, null);
                    else if (value.GetType() == columnInfo.Type)
                        data.dataDic.Add(columnInfo.Name, value);
                    else if (columnInfo.Type == typeof(DateTimeOffset))
                        data.dataDic.Add(columnInfo.Name, DateTimeOffset.Parse((string)value));
                    else if (columnInfo.Type.IsEnum)
                        data.dataDic.Add(columnInfo.Name, Enum.Parse(columnInfo.Type, (string)value));
                    else
                        data.dataDic.Add(columnInfo.Name, Convert.ChangeType(value, columnInfo.Type));
                }
            }

            // ElapsedTime must be among the copied columns, or the dictionary indexer throws
            // KeyNotFoundException. A null value also throws, because Convert.ChangeType cannot
            // turn null into a value type. For example, 5400000 ms gives 5400 s, 90 min, 1.5 h and
            // 0.0625 d.
            double elapsedTimeSeconds = (long)Convert.ChangeType(data.dataDic[CElapsdTime.Name], CElapsdTime.DataType) / 1000.0;
            double elapsedTimeMinutes = elapsedTimeSeconds / 60;
            double elapsedTimeHours = elapsedTimeMinutes / 60;
            double elapsedTimeDays = elapsedTimeHours / 24;

            // Add throws ArgumentException if columnInfoList already put one of these derived
            // names into the dictionary, such as an entry from GetOtherElapsedTimeColumnInfo that
            // matches a column in the row.
            data.DataDic.Add(CElapsdTimeSeconds.Name, elapsedTimeSeconds);
            data.DataDic.Add(CElapsdTimeMinutes.Name, elapsedTimeMinutes);
            data.DataDic.Add(CElapsdTimeHours.Name, elapsedTimeHours);
            data.DataDic.Add(CElapsdTimeDays.Name, elapsedTimeDays);

            return data;
        }

        internal static List<TimeSTAData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList, Dictionary<int, WellInfo> wellInfoIDKeyDic)
        {

            List<TimeSTAData> timeSTADataList = new List<TimeSTAData>();


            if (reader == null)
                return timeSTADataList;

            // Despite its variable name, this maps reader ordinals to ColumnInfo. The scan for the
            // WellID ordinal keeps the last match, and it stays null when the reader has no WellID
            // column.
            Dictionary<int, ColumnInfo> columnToIndexDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);
            int? widIndex = null;
            foreach (KeyValuePair<int, ColumnInfo> pair in columnToIndexDic)
            {
                if (pair.Value.Name == CWellID.Name)
                {
                    widIndex = pair.Key;
                }
            }

            while (reader.Read())
            {
                // GetValues fills the array from ordinal 0 up to its length. Every ordinal key in
                // the map must therefore be below the map's count, meaning the mapped columns have
                // to be the reader's leading columns.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                WellInfo wellInfo = null;
                if (widIndex != null)
                {
                    // As in the DataTable overload, the well ID must be a boxed long. When there
                    // is no WellID column, wellInfo stays null.
                    int wellID = (int)(long)values[widIndex.Value];
                    wellInfo = wellInfoIDKeyDic.ContainsKey(wellID) ? wellInfoIDKeyDic[wellID] : null;
                }

                TimeSTAData? timeSTAData = GetInstance(values, columnToIndexDic, wellInfo);
                if (timeSTAData != null)
                    timeSTADataList.Add(timeSTAData.Value);
            }

            return timeSTADataList;
        }

        /// <summary>
        /// Differs from the DataRow overload by treating a plain null value like DBNull, and by
        /// reading every mapped column, since the map holds only columns present in the reader.
        /// </summary>
        internal static TimeSTAData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, WellInfo wellInfo)
        {
            if (values == null)
                return null;
            TimeSTAData data = new TimeSTAData()
            {
                dataDic = new Dictionary<string, object>()
            };

            // 1. wellInfo
            data.WellInfo = wellInfo;

            // 2. DataDic
            foreach (KeyValuePair<int, ColumnInfo> pair in indexToColumnDic)
            {
                ColumnInfo columnInfo = pair.Value;
                object value = values[pair.Key];
                if (value is DBNull || value == null)
                    data.dataDic.Add(columnInfo.Name, null);
                else if (value.GetType() == columnInfo.Type)
                    data.dataDic.Add(columnInfo.Name, value);
                else if (columnInfo.Type == typeof(DateTimeOffset))
                    data.dataDic.Add(columnInfo.Name, DateTimeOffset.Parse((string)value));
                else if (columnInfo.Type.IsEnum)
                    data.dataDic.Add(columnInfo.Name, Enum.Parse(columnInfo.Type, (string)value));
                else
                    data.dataDic.Add(columnInfo.Name, Convert.ChangeType(value, columnInfo.Type));
            }

            // The same elapsed-time derivation and preconditions apply as in the DataRow overload:
            // ElapsedTime must be mapped and non-null.
            double elapsedTimeSeconds = (long)Convert.ChangeType(data.dataDic[CElapsdTime.Name], CElapsdTime.DataType) / 1000.0;
            double elapsedTimeMinutes = elapsedTimeSeconds / 60;
            double elapsedTimeHours = elapsedTimeMinutes / 60;
            double elapsedTimeDays = elapsedTimeHours / 24;

            data.DataDic.Add(CElapsdTimeSeconds.Name, elapsedTimeSeconds);
            data.DataDic.Add(CElapsdTimeMinutes.Name, elapsedTimeMinutes);
            data.DataDic.Add(CElapsdTimeHours.Name, elapsedTimeHours);
            data.DataDic.Add(CElapsdTimeDays.Name, elapsedTimeDays);

            return data;
        }
        #endregion

        #region override
        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列化した本インスタンスの情報</returns>
        public override string ToString()
        {
            // Prints each readable public instance property as "Name=value, " and then the full
            // type name. DataDic prints through its own ToString, and the WellInfo field is left
            // out. Reading a property throws here when dataDic is null.
            Type t = this.GetType();
            var s = new System.Text.StringBuilder();
            foreach (var pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pi.CanRead)
                    s.Append($"{pi.Name}={pi.GetValue(this)}" + ", ");
            }
            s.Append(t.FullName);
            return s.ToString();
        }
        #endregion
    }

    /// <summary>
    /// WellInfo
    /// </summary>
    public class WellInfo : IEquatable<WellInfo>
    {
        #region Column
        /// <summary>
        /// Unlike TimeSTAData.CID, this ID is declared as int.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));

        internal static readonly ColumnDefine CMeasurementID = new ColumnDefine("MeasurementID", typeof(int));

        internal static readonly ColumnDefine CColumn = new ColumnDefine("Column", typeof(int));

        internal static readonly ColumnDefine CRow = new ColumnDefine("Row", typeof(int));

        internal static readonly ColumnDefine CCaption = new ColumnDefine("Caption", typeof(string));

        internal static readonly ColumnDefine CColumnCaption = new ColumnDefine("ColumnCaption", typeof(string));

        internal static readonly ColumnDefine CRowCaption = new ColumnDefine("RowCaption", typeof(string));

        internal static readonly ColumnDefine CContainerID = new ColumnDefine("ContainerID", typeof(int));

        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
        #endregion

        #region member
        /// <summary>
        /// Backing fields for the properties below. Equality, GetColumnValue and the hash read
        /// these fields directly.
        /// </summary>
        private int id;

        private int measurementID;

        private int column;

        private int row;

        private string caption;

        private string columnCaption;

        private string rowCaption;

        private int containerID;

        private string description;
        #endregion

        public const string Table_Name = "WellInfo";
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Used both as the TableInfo ID and as the TableID of every ColumnInfo in GetColumnsInfo.
        /// </summary>
        internal const int Table_ID = 6;

        #region external
        public int ID
        {
            get => id;
            set => id = value;
        }

        public int MeasurementID
        {
            get => measurementID;
            set => measurementID = value;
        }

        public int Column
        {
            get => column;
            set => column = value;
        }

        public int Row
        {
            get => row;
            set => row = value;
        }

        public string Caption
        {
            get => caption;
            set => caption = value;
        }

        public string ColumnCaption
        {
            get => columnCaption;
            set => columnCaption = value;
        }

        public string RowCaption
        {
            get => rowCaption;
            set => rowCaption = value;
        }

        public int ContainerID
        {
            get => containerID;
            set => containerID = value;
        }

        public string Description
        {
            get => description;
            set => description = value;
        }
        #endregion

        #region equal
        public override int GetHashCode()
        {
            // Only the identity and position fields take part. Captions, ContainerID and
            // Description do not, matching Equals.
            return id.GetHashCode() ^ measurementID.GetHashCode() ^ column.GetHashCode() ^ row.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Returns false for null, because the type test fails before the typed overload runs.
            return obj is WellInfo && Equals((WellInfo)obj);
        }

        public bool Equals(WellInfo other)
        {
            // Dereferences other, so this overload must not receive null.
            return id == other.id && measurementID == other.measurementID && column == other.column && row == other.row;
        }
        #endregion


        #region static method
        /// <summary>
        /// Same pattern as the TimeSTAData layout, but with a fixed table name and no added
        /// columns. ID is an auto-increment primary key, and Description defaults to an empty
        /// string.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            // tableへのstructure登録
            TableStructure table = new TableStructure()
            {
                TableName = Table_Name
            };
            ColumnStructure columnIDStructure = new ColumnStructure() { ColumnName = WellInfo.CID.Name, ColumnType = WellInfo.CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(columnIDStructure);
            table.ColumnDic.Add(WellInfo.CID.Name, columnIDStructure);
            table.ColumnDic.Add(WellInfo.CMeasurementID.Name, new ColumnStructure() { ColumnName = WellInfo.CMeasurementID.Name, ColumnType = WellInfo.CMeasurementID.DBStructureType });
            table.ColumnDic.Add(WellInfo.CColumn.Name, new ColumnStructure() { ColumnName = WellInfo.CColumn.Name, ColumnType = WellInfo.CColumn.DBStructureType });
            table.ColumnDic.Add(WellInfo.CRow.Name, new ColumnStructure() { ColumnName = WellInfo.CRow.Name, ColumnType = WellInfo.CRow.DBStructureType });
            table.ColumnDic.Add(WellInfo.CCaption.Name, new ColumnStructure() { ColumnName = WellInfo.CCaption.Name, ColumnType = WellInfo.CCaption.DBStructureType });
            table.ColumnDic.Add(WellInfo.CColumnCaption.Name, new ColumnStructure() { ColumnName = WellInfo.CColumnCaption.Name, ColumnType = WellInfo.CColumnCaption.DBStructureType });
            table.ColumnDic.Add(WellInfo.CRowCaption.Name, new ColumnStructure() { ColumnName = WellInfo.CRowCaption.Name, ColumnType = WellInfo.CRowCaption.DBStructureType });
            table.ColumnDic.Add(WellInfo.CContainerID.Name, new ColumnStructure() { ColumnName = WellInfo.CContainerID.Name, ColumnType = WellInfo.CContainerID.DBStructureType });
            table.ColumnDic.Add(WellInfo.CDescription.Name, new ColumnStructure() { ColumnName = WellInfo.CDescription.Name, ColumnType = WellInfo.CDescription.DBStructureType, DefaultValue = "" });

            // table index Sample 
            table.IndexList.Add(new IndexStructure("Index_WellInfo_Measurement", WellInfo.CMeasurementID.Name, false));
            // The composite index orders Column, Row, then MeasurementID. The index name is fixed,
            // since this table has one instance.
            table.IndexList.Add(new IndexStructure("Index_WellInfo_Well", new string[] { WellInfo.CColumn.Name, WellInfo.CRow.Name, WellInfo.CMeasurementID.Name }, false));

            return table;
        }

        internal static TableInfo GetTableInfo()
        {
            // Name, SourceName and Caption are all the same constant, and no gate fields are set.
            TableInfo tableInfo = new TableInfo()
            {
                ID = Table_ID,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.WellInfo,
                Type = ETableType.InfoTable
            };
            return tableInfo;
        }

        internal static List<ColumnInfo> GetColumnsInfo()
        {
            List<ColumnInfo> columnInfoList = new List<ColumnInfo>()
            {
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CID.Name, Caption = WellInfo.CID.Caption, Type = WellInfo.CID.DataType, IsPrimary = true,  IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CMeasurementID.Name, Caption = WellInfo.CMeasurementID.Caption, Type = WellInfo.CMeasurementID.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CColumn.Name, Caption = WellInfo.CColumn.Caption, Type = WellInfo.CColumn.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CRow.Name, Caption = WellInfo.CRow.Caption, Type = WellInfo.CRow.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CCaption.Name, Caption = WellInfo.CCaption.Caption, Type = WellInfo.CCaption.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CColumnCaption.Name, Caption = WellInfo.CColumnCaption.Caption, Type = WellInfo.CColumnCaption.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CRowCaption.Name, Caption = WellInfo.CRowCaption.Caption, Type = WellInfo.CRowCaption.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CContainerID.Name, Caption = WellInfo.CContainerID.Caption, Type = WellInfo.CContainerID.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = WellInfo.CDescription.Name, Caption = WellInfo.CDescription.Caption, Type = WellInfo.CDescription.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
            };
            return columnInfoList;
        }

        internal static List<WellInfo> GetInstance(DataTable table)
        {
            List<WellInfo> wellInfoList = new List<WellInfo>();

            if (table == null)
                return wellInfoList;

            foreach (object obj in table.Rows)
            {
                // Rows enumerates as object, so each item is cast to DataRow. The null check only
                // filters the per-row overload's null return.
                WellInfo wellInfo = GetInstance((DataRow)obj);
                if (wellInfo != null)
                    wellInfoList.Add(wellInfo);
            }

            return wellInfoList;
        }

        /// <summary>
        /// Integer columns must arrive as boxed long and string columns as string. A DBNull in any
        /// of them throws InvalidCastException.
        /// </summary>
        internal static WellInfo GetInstance(DataRow row)
        {
            if (row == null)
                return null;
            return new WellInfo
            {
                ID = (int)(long)row[CID.Name],
                MeasurementID = (int)(long)row[CMeasurementID.Name],
                Column = (int)(long)row[CColumn.Name],
                Row = (int)(long)row[CRow.Name],
                Caption = (string)row[CCaption.Name],
                ContainerID = (int)(long)row[CContainerID.Name],
                Description = (string)row[CDescription.Name]
            };
        }

        internal static List<WellInfo> GetInstance(DbDataReader reader)
        {
            List<WellInfo> wellInfoList = new List<WellInfo>();


            if (reader == null)
                return wellInfoList;

            // Maps the nine column names from GetColumnsInfo to reader ordinals for the per-row
            // overload.
            Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, WellInfo.GetColumnsInfo());

            while (reader.Read())
            {
                // As in TimeSTAData, GetValues fills from ordinal 0, so every mapped ordinal must
                // be below the map's count for the lookups to land in the array.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                WellInfo wellInfo = GetInstance(values, columnToIndexDic);
                if (wellInfo != null)
                    wellInfoList.Add(wellInfo);
            }

            return wellInfoList;
        }

        /// <summary>
        /// All nine names must be in columnToIndexDic, or the dictionary indexer throws
        /// KeyNotFoundException. Integer values must be boxed long, and a DBNull in a string column
        /// fails its cast.
        /// </summary>
        internal static WellInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
                return null;
            return new WellInfo
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                MeasurementID = (int)(long)values[columnToIndexDic[CMeasurementID.Name]],
                Column = (int)(long)values[columnToIndexDic[CColumn.Name]],
                Row = (int)(long)values[columnToIndexDic[CRow.Name]],
                Caption = (string)values[columnToIndexDic[CCaption.Name]],
                ColumnCaption = (string)values[columnToIndexDic[CColumnCaption.Name]],
                RowCaption = (string)values[columnToIndexDic[CRowCaption.Name]],
                ContainerID = (int)(long)values[columnToIndexDic[CContainerID.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };
        }
        /// <summary>
        /// Builds the column values to write for this well. ID is included only when positive, so a
        /// new well with ID 0 leaves it to the auto-increment key from GetTableStructure.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> columnValues = new List<IColumnValue>();
            if (ID > 0)
                columnValues.Add(WellInfo.CID.ToColumnValue(id));

            columnValues.Add(WellInfo.CMeasurementID.ToColumnValue(measurementID));
            columnValues.Add(WellInfo.CColumn.ToColumnValue(column));
            columnValues.Add(WellInfo.CRow.ToColumnValue(row));
            columnValues.Add(WellInfo.CCaption.ToColumnValue(caption));
            columnValues.Add(WellInfo.CColumnCaption.ToColumnValue(columnCaption));
            columnValues.Add(WellInfo.CRowCaption.ToColumnValue(rowCaption));
            columnValues.Add(WellInfo.CContainerID.ToColumnValue(containerID));
            // Description is sent only when non-null. GetTableStructure gives that column a
            // DefaultValue of an empty string. The captions, by contrast, are sent even when null.
            if (description != null)
                columnValues.Add(WellInfo.CDescription.ToColumnValue(description));

            return columnValues;
        }
        #endregion

        #region Override

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列化した本インスタンスの情報</returns>
        public override string ToString()
        {
            // Same reflection output as TimeSTAData.ToString: readable public instance properties
            // as "Name=value, ", followed by the full type name.
            Type t = this.GetType();
            var s = new System.Text.StringBuilder();
            foreach (var pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pi.CanRead)
                    s.Append($"{pi.Name}={pi.GetValue(this)}" + ", ");
            }
            s.Append(t.FullName);
            return s.ToString();
        }
        #endregion
    }

    /// <summary>
    /// データのフラグ情報
    /// </summary>
    public enum EDataFlags
    {
        /// <summary>
        /// 固定
        /// </summary>
        Fixed = 0,
        /// <summary>
        /// 再計算可能
        /// </summary>
        Recalc = 1,
        /// <summary>
        /// 手動設定
        /// </summary>
        Manual
    }
}
