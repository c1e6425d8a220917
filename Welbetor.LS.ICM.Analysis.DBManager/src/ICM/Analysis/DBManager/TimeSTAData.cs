/*
 * Holds one row of the WellTimeDataStatistics table as a dictionary from column name to value,
 * with typed properties over the six fixed columns and room for extra columns that the caller
 * supplies. The static members describe the table three ways. GetTableStructure gives the physical
 * schema with indexes, GetTableInfo gives the table metadata, and GetColumnsInfo gives the column
 * metadata; the structure and column lists are both extended by addColumnList. The GetInstance
 * overloads read rows from a DataTable or a DbDataReader, convert each value to its ColumnInfo
 * type and attach the WellInfo found under the row's WellID. Equality and hashing use only ID,
 * WellID and TimePoint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Data.Common;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// 時系列統計情報
    /// </summary>
    public struct TimeSTAData : IEquatable<TimeSTAData>
    {
        #region 定数
        /// <summary>
        /// テーブル名
        /// </summary>
        public const string Table_Name = "WellTimeDataStatistics";
        /// <summary>
        /// テーブルバージョン
        /// </summary>
        internal const string Table_Version = "1.0";

        /// <summary>
        /// ID
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(long));
        /// <summary>
        /// WellID
        /// </summary>
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        /// <summary>
        /// TimePoint
        /// </summary>
        internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", typeof(int));
        /// <summary>
        /// DateTime
        /// </summary>
        internal static readonly ColumnDefine CDateTime = new ColumnDefine("DateTime", typeof(DateTimeOffset));
        /// <summary>
        /// ElapsdTime
        /// </summary>
        internal static readonly ColumnDefine CElapsdTime = new ColumnDefine("ElapsdTime", typeof(int));
        /// <summary>
        /// 備考
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
        #endregion

        /// <summary>
        /// Well情報
        /// </summary>
        public WellInfo WellInfo;

        /// <summary>
        /// Backing store for every column value, fixed and added, keyed by column name. TimeSTAData
        /// is a struct and this field is a reference, so copies of one value share the same
        /// dictionary, and a setter called on a copy changes what the original reads too. It is
        /// null in a default-constructed struct; only the GetInstance overloads fill it, and every
        /// property getter and setter dereferences it.
        /// </summary>
        private Dictionary<string, object> dataDic;
        /// <summary>
        /// データ
        /// </summary>
        public Dictionary<string, object> DataDic
        {
            get { return dataDic; }
            set { dataDic = value; }
        }
        /// <summary>
        /// ID
        /// </summary>
        public long ID
        {
            // Returns 0 when the key is absent. The stored object must be exactly a boxed long,
            // because an unboxing cast does not convert between numeric types; GetInstance stores
            // values as the type declared in ColumnInfo, which GetColumnsInfo takes from CID.
            get
            {
                if (!dataDic.ContainsKey(CID.Name))
                {
                    return 0;
                }
                return (long)dataDic[CID.Name];
            }
            set
            {
                // Adds the key when it is missing, so from then on the getter reads the stored
                // value instead of the 0 default.
                dataDic[CID.Name] = value;
            }
        }
        /// <summary>
        /// WellID
        /// </summary>
        public int WellID
        {
            get
            {
                // Same pattern as ID: an absent key gives 0, and a present value must be a boxed
                // int.
                if (!dataDic.ContainsKey(CWellID.Name))
                {
                    return 0;
                }
                return (int)dataDic[CWellID.Name];
            }
            set
            {
                dataDic[CWellID.Name] = value;
            }
        }
        /// <summary>
        /// TimePoint
        /// </summary>
        public int TimePoint
        {
            get
            {
                if (!dataDic.ContainsKey(CTimePoint.Name))
                {
                    return 0;
                }
                return (int)dataDic[CTimePoint.Name];
            }
            set
            {
                dataDic[CTimePoint.Name] = value;
            }
        }
        /// <summary>
        /// DateTime
        /// </summary>
        public DateTimeOffset DateTime
        {
            get
            {
                if (!dataDic.ContainsKey(CDateTime.Name))
                {
                    // MinValue marks a missing DateTime. The column itself is nullable in
                    // GetTableStructure.
                    return DateTimeOffset.MinValue;
                }
                return (DateTimeOffset)dataDic[CDateTime.Name];
            }
            set
            {
                dataDic[CDateTime.Name] = value;
            }
        }
        /// <summary>
        /// TimeElapsed
        /// </summary>
        public int ElapsdTime
        {
            get
            {
                if (!dataDic.ContainsKey(CElapsdTime.Name))
                {
                    return 0;
                }
                return (int)dataDic[CElapsdTime.Name];
            }
            set
            {
                dataDic[CElapsdTime.Name] = value;
            }
        }
        /// <summary>
        /// 備考
        /// </summary>
        public string Description
        {
            get
            {
                if (!dataDic.ContainsKey(CDescription.Name))
                {
                    // A missing key and a stored database NULL both come back as null here.
                    return null;
                }
                return (string)dataDic[CDescription.Name];
            }
            set
            {
                dataDic[CDescription.Name] = value;
            }
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the same three fields that Equals compares, so equal values hash alike.
            // Example: ID 5, WellID 3, TimePoint 3 gives 5 ^ 3 ^ 3 = 5, because the equal WellID
            // and TimePoint cancel each other out. WellInfo and the other columns play no part.
            return ID.GetHashCode()
                ^ WellID.GetHashCode()
                ^ TimePoint.GetHashCode()
                ;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override bool Equals(Object obj)
        {
            // The is test rejects null and other types before the unboxing cast.
            return (obj is TimeSTAData && this.Equals((TimeSTAData)obj));
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool Equals(TimeSTAData other)
        {
            // Compares through the property getters, so a missing key counts as 0 on both sides.
            return ID == other.ID
                && WellID == other.WellID
                && TimePoint == other.TimePoint
                ;
        }

        internal static TableStructure GetTableStructure(List<ColumnInfo> addColumnList)
        {
            // Builds the physical schema in this order: the fixed columns, then one nullable
            // column per entry of addColumnList, then the indexes.
            TableStructure table = new TableStructure { TableName = Table_Name };

            // ID is the only primary key and is declared as an identity, auto-increment, non-null
            // column. The same object is added to both PrimaryKeyList and ColumnDic.
            ColumnStructure cID = new ColumnStructure { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(cID);
            table.ColumnDic.Add(CID.Name, cID);
            table.ColumnDic.Add(CWellID.Name, new ColumnStructure() { ColumnName = CWellID.Name, ColumnType = CWellID.DBStructureType });
            table.ColumnDic.Add(CTimePoint.Name, new ColumnStructure() { ColumnName = CTimePoint.Name, ColumnType = CTimePoint.DBStructureType });
            // DateTime and ElapsdTime allow NULL, while Description gets an empty-string default.
            table.ColumnDic.Add(CDateTime.Name, new ColumnStructure() { ColumnName = CDateTime.Name, ColumnType = CDateTime.DBStructureType, IsNullValue = true });
            table.ColumnDic.Add(CElapsdTime.Name, new ColumnStructure() { ColumnName = CElapsdTime.Name, ColumnType = CElapsdTime.DBStructureType, IsNullValue = true });
            table.ColumnDic.Add(CDescription.Name, new ColumnStructure() { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, DefaultValue = "" });

            // Each added column takes its name, type and caption from its ColumnInfo and always
            // allows NULL.
            foreach (var column in addColumnList)
            {
                ColumnStructure c = new ColumnStructure() { ColumnName = column.Name, ColumnType = column.Type, CaptionName = column.Caption, IsNullValue = true };
                table.ColumnDic.Add(column.Name, c);
            }

            // Three indexes are built: WellID alone, TimePoint alone, and WellID with TimePoint
            // together.
            table.IndexList.Add(new IndexStructure("Index_WellTimeDataStatistics_Well", CWellID.Name));
            table.IndexList.Add(new IndexStructure("Index_WellTimeDataStatistics_Time", CTimePoint.Name));
            table.IndexList.Add(new IndexStructure("Index_WellTimeDataStatistics_Well_Time", CWellID.Name, CTimePoint.Name));

            return table;
        }

        /// <summary>
        /// Metadata for this table. No ID is set here; GetColumnsInfo receives the table ID as a
        /// parameter instead.
        /// </summary>
        internal static TableInfo GetTableInfo()
        {
            TableInfo info = new TableInfo()
            {
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.WellTimeDataStatistics,

                Type = ETableType.DataTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false,
            };
            return info;
        }

        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<ColumnInfo> addColumnList)
        {
            // All fixed columns carry the Fixed flag and are not features, and ID is the only
            // primary column. ElapsdTime is given the unit ms. This list puts DateTime before
            // TimePoint, which is a different order from GetTableStructure.
            List<ColumnInfo> ret = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CWellID.Name,
                    Caption = CWellID.Caption,
                    Type = CWellID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CDateTime.Name,
                    Caption = CDateTime.Caption,
                    Type = CDateTime.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CTimePoint.Name,
                    Caption = CTimePoint.Caption,
                    Type = CTimePoint.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CElapsdTime.Name,
                    Caption = CElapsdTime.Caption,
                    Type = CElapsdTime.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                    Unit = "ms",
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CDescription.Name,
                    Caption = CDescription.Caption,
                    Type = CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };
            // ColumnInfo must be a class, since a foreach variable of struct type could not be
            // assigned. Setting TableID here therefore changes the caller's objects, and those
            // same instances end up in the returned list.
            foreach (var column in addColumnList)
            {
                column.TableID = tableID;
                ret.Add(column);
            }
            return ret;
        }

        internal static List<TimeSTAData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList, Dictionary<int,WellInfo> wellInfoIDKeyDic)
        {
            List<TimeSTAData> ret = new List<TimeSTAData>();
            // A null table yields an empty list rather than null.
            if (table == null)
            {
                return ret;
            }
            foreach (DataRow row in table.Rows)
            {
                // WellID must come back from the table as a boxed long; it is unboxed to long and
                // then narrowed to int. A DBNull here would make the cast throw.
                int wellid = (int)(long)row[CWellID.Name];
                // A well that is missing from the dictionary leaves WellInfo null instead of
                // failing.
                WellInfo wellInfo = wellInfoIDKeyDic.ContainsKey(wellid) ? wellInfoIDKeyDic[wellid] : null;
                // The single-row overload returns null only for a null row, so every row of the
                // table is added.
                TimeSTAData? v = GetInstance(row, columnInfoList, wellInfo);
                if (v != null)
                {
                    ret.Add(v.Value);
                }
            }
            return ret;
        }

        internal static TimeSTAData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, WellInfo wellInfo)
        {
            if (row == null)
            {
                return null;
            }

            // Starts from a fresh dictionary so the property getters have a store to read.
            TimeSTAData v = new TimeSTAData();
            v.dataDic = new Dictionary<string, object>();
            v.WellInfo = wellInfo;
            foreach (ColumnInfo c in columnInfoList)
            {
                // Only columns present in both columnInfoList and the row's table are copied. Any
                // other column stays absent from DataDic, and its property returns the default.
                if (row.Table.Columns.Contains(c.Name))
                {
                    // Conversion order: DBNull becomes null; a value already of the declared type
                    // is kept; DateTimeOffset and enum columns are parsed from their string form;
                    // anything else goes through Convert.ChangeType. Example: a column declared
                    // int that holds a boxed long 7 reaches ChangeType and is stored as int 7,
                    // which the WellID getter can unbox. A duplicate name in columnInfoList makes
                    // Dictionary.Add throw, and failures from Parse or ChangeType propagate to the
                    // caller.
                    object o = row[c.Name];
                    if (o is DBNull)
                    {
                        v.dataDic.Add(c.Name, null);
                    }
                    else if (o.GetType() == c.Type)
                    {
                        v.dataDic.Add(c.Name, o);
                    }
                    else if (c.Type == typeof(DateTimeOffset))
                    {
                        v.dataDic.Add(c.Name, DateTimeOffset.Parse((string)o));
                    }
                    else if (c.Type.IsEnum)
                    {
                        v.dataDic.Add(c.Name, Enum.Parse(c.Type, (string)o));
                    }
                    else
                    {
                        v.dataDic.Add(c.Name, Convert.ChangeType(o, c.Type));
                    }
                }
            }
            return v;
        }

        internal static List<TimeSTAData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList, Dictionary<int, WellInfo> wellInfoIDKeyDic)
        {
            List<TimeSTAData> ret = new List<TimeSTAData>();
            if (reader == null)
            {
                return ret;
            }

            // Maps reader ordinals to ColumnInfo. Only the mapped columns are read and converted.
            var indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            // Remembers which ordinal holds WellID. If several entries match, the last one wins;
            // if none matches, every row gets a null WellInfo.
            int? iWell = null;
            foreach (var item in indexToColumnDic)
            {
                if (item.Value.Name == CWellID.Name)
                {
                    iWell = item.Key;
                }
            }

            while (reader.Read())
            {
                // GetValues fills at most values.Length fields starting at ordinal 0. Every mapped
                // ordinal must therefore be below the map's Count, or the index lookups go out of
                // range.
                object[] values = new object[indexToColumnDic.Count];
                reader.GetValues(values);
                WellInfo wellInfo = null;
                if (iWell != null)
                {
                    // Uses the same long-to-int unboxing as the DataTable path.
                    int wellid = (int)(long)values[iWell.Value];
                    wellInfo = wellInfoIDKeyDic.ContainsKey(wellid) ? wellInfoIDKeyDic[wellid] : null;
                }

                TimeSTAData? v = GetInstance(values, indexToColumnDic, wellInfo);
                if (v != null)
                {
                    ret.Add(v.Value);
                }
            }
            return ret;
        }

        internal static TimeSTAData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, WellInfo wellInfo)
        {
            if (values == null)
            {
                return null;
            }

            TimeSTAData v = new TimeSTAData();
            v.dataDic = new Dictionary<string, object>();
            v.WellInfo = wellInfo;
            foreach (var item in indexToColumnDic)
            {
                ColumnInfo c = item.Value;
                object o = values[item.Key];
                // Unlike the DataRow overload, a plain null is treated here like DBNull. The
                // remaining branches follow the same conversion order as that overload.
                if (o is DBNull || o == null)
                {
                    v.dataDic.Add(c.Name, null);
                }
                else if (o.GetType() == c.Type)
                {
                    v.dataDic.Add(c.Name, o);
                }
                else if (c.Type == typeof(DateTimeOffset))
                {
                    v.dataDic.Add(c.Name, DateTimeOffset.Parse((string)o));
                }
                else if (c.Type.IsEnum)
                {
                    v.dataDic.Add(c.Name, Enum.Parse(c.Type, (string)o));
                }
                else
                {
                    v.dataDic.Add(c.Name, Convert.ChangeType(o, c.Type));
                }
            }
            return v;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override string ToString()
        {
            // Lists every readable public instance property as Name=value, then the type's full
            // name. The public WellInfo field is not a property and is left out, DataDic prints as
            // the dictionary's type name, and null values print as nothing after the equals sign.
            // Reading the properties needs DataDic to be set.
            Type type = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (p.CanRead)
                {
                    sb.Append(p.Name + "=" + p.GetValue(this)?.ToString() + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }
}
