/*
 * Defines a struct for one row of a statistics table keyed by well group and time point, together
 * with the static helpers that describe that table and rebuild rows from query results. Each row
 * keeps its column values in a dictionary keyed by column name, and the typed properties read and
 * write that dictionary through the names held in the static ColumnDefine fields.
 * GetTableStructure builds the physical layout, while GetTableInfo and GetColumnsInfo build the
 * matching metadata. The GetInstance overloads turn a DataTable or a DbDataReader into a list of
 * structs, attaching the ReagentInfo looked up by each row's WellGroupID. After the copy, each row
 * also gets four derived elapsed-time values, in seconds, minutes, hours and days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data.Common;
using System.Data;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFAnalysis.Data;
using Welbetor.LS.PFAnalysis.Model.Entity;
using Welbetor.LS.BaseFunction;
using System.Text.RegularExpressions;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    // 建pf data表中子表的struct
    // 建的子表的表名为：父表的表名+ 固定后缀
    // 子表的字段不会变化，用户无法修改
    // 之后的软件版本可能会增加字段
    // 子表的主键和外键列无法改变，会使用固定命名：ID(主键)
    // 此时的软件版本不支持
    /// <summary>
    /// Well Group Of Time 统计
    /// </summary>
    public struct GroupTimeSTAData : IEquatable<GroupTimeSTAData>, IFeatureData
    {
        #region 物理表列名
        //统计表的ID
        internal static readonly ColumnDefine CID = new ColumnDefine(@"ID", typeof(long));
        //ID对应的寄生ID
        internal static readonly ColumnDefine CWellGroupID = new ColumnDefine(@"WellGroupID", typeof(int));
        //采集时间点ID
        internal static readonly ColumnDefine CTimePoint = new ColumnDefine(@"TimePoint", @"Timepoint", typeof(int));
        //采集时间
        internal static readonly ColumnDefine CDateTime = new ColumnDefine(@"DateTime", typeof(DateTimeOffset));
        //ET 10->000.010.000-> Seconds = et/1000
        internal static readonly ColumnDefine CElapsdTime = new ColumnDefine(@"ElapsedTime", typeof(long));
        // Description
        internal static readonly ColumnDefine CDescription = new ColumnDefine(@"Description", typeof(string));

        // 为了支持SQLite的Group By功能，强行加入这四列
        internal static readonly ColumnDefine CElapsdTimeSeconds = new ColumnDefine(@"ElapsedTimeSeconds", @"ElapsedTime", typeof(double));
        internal static readonly ColumnDefine CElapsdTimeMinutes = new ColumnDefine(@"ElapsedTimeMinites", @"ElapsedTime", typeof(double));
        internal static readonly ColumnDefine CElapsdTimeHours = new ColumnDefine(@"ElapsedTimeHours", @"ElapsedTime", typeof(double));
        internal static readonly ColumnDefine CElapsdTimeDays = new ColumnDefine(@"ElapsedTimeDays", @"ElapsedTime", typeof(double));
        #endregion 物理表列名

        /// <summary>
        /// Kept outside the dictionary. The GetInstance overloads set it from the lookup passed in,
        /// and it stays null when the row's WellGroupID has no entry there. Of its members, only
        /// DoseAmount and WellSeries take part in Equals.
        /// </summary>
        public ReagentInfo ReagentInfo;
        #region ITableData 接口成员

        /// <summary>
        /// Holds every column value by name, including the extra columns beyond the fixed ones. A
        /// default struct has this null, so every property throws until it is set. Because the
        /// dictionary is a reference, copies of the struct share it, and a setter called on one
        /// copy changes what the others read.
        /// </summary>
        private Dictionary<string, object> dataDic;
        public Dictionary<string, object> DataDic
        {
            get { return this.dataDic; }
            set { this.dataDic = value; }
        }
        
        #endregion ITableData 接口成员

        #region 表属性
        // 隐藏列，一定存在，不需要检查是否存在
        public long ID            // 统计表的ID
        {
            // The fallback 0 applies only when the key is missing. A key stored with null, which
            // is how DBNull is loaded, is still cast to long.
            get
            {
                if (!dataDic.ContainsKey(CID.Name))
                    return 0;

                return (long)dataDic[CID.Name];
            }
            set
            {
                dataDic[CID.Name] = value;
            }
        }

        public int WellGroupID      // WellID
        {
            get
            {
                if (!dataDic.ContainsKey(CWellGroupID.Name))
                    return 0;

                return (int)dataDic[CWellGroupID.Name];
            }
            set
            {
                dataDic[CWellGroupID.Name] = value;
            }
        }

        public int TimePoint        // TimePoint
        {
            get
            {
                if (!dataDic.ContainsKey(CTimePoint.Name))
                    return 0;

                return (int)dataDic[CTimePoint.Name];
            }
            set
            {
                dataDic[CTimePoint.Name] = value;
            }
        }

        /// <summary>
        /// A missing key yields DateTimeOffset.MinValue, the only non-zero fallback among the
        /// value-type properties.
        /// </summary>
        public DateTimeOffset DateTime    // DateTime
        {
            get
            {
                if (!dataDic.ContainsKey(CDateTime.Name))
                    return DateTimeOffset.MinValue;

                return (DateTimeOffset)dataDic[CDateTime.Name];
            }
            set
            {
                dataDic[CDateTime.Name] = value;
            }
        }

        /// <summary>
        /// This is the raw elapsed time, in the unit ms that GetColumnsInfo assigns. The derived
        /// seconds-to-days keys are computed from it when a row is loaded, not when this setter
        /// runs.
        /// </summary>
        public long ElapsdTime      // ElapsdTime
        {
            get
            {
                if (!dataDic.ContainsKey(CElapsdTime.Name))
                    return 0;

                return (long)dataDic[CElapsdTime.Name];
            }
            set
            {
                dataDic[CElapsdTime.Name] = value;
            }
        }

        public string Description   // Description
        {
            get
            {
                if (!dataDic.ContainsKey(CDescription.Name))
                    return null;

                return (string)dataDic[CDescription.Name];
            }
            set
            {
                dataDic[CDescription.Name] = value;
            }
        }

        #endregion 表属性

        #region IRealTimeFeatureData 接口成员

        public override int GetHashCode()
        {
            // Values that are equal share ID and TimePoint. The middle term hashes the static
            // WellGroupID ColumnDefine, which is the same for every instance, so values that are
            // equal always hash alike.
            return this.ID.GetHashCode() ^ CWellGroupID.GetHashCode() ^ this.TimePoint.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is GroupTimeSTAData
                && this.Equals((GroupTimeSTAData)obj);
        }

        public bool Equals(GroupTimeSTAData other)
        {
            // Equality needs ID, WellGroupID and TimePoint to match, and the ReagentInfo values to
            // agree. If either ReagentInfo is null, both must be null, compared by reference.
            // Otherwise only DoseAmount and WellSeries are compared, so two distinct ReagentInfo
            // objects with the same dose and series count as equal.
            if (this.ID == other.ID
                && this.WellGroupID == other.WellGroupID
                && this.TimePoint == other.TimePoint
                && ((object)this.ReagentInfo == null || (object)other.ReagentInfo == null
                    ? (object)this.ReagentInfo == (object)other.ReagentInfo
                    : this.ReagentInfo.DoseAmount == other.ReagentInfo.DoseAmount
                      && this.ReagentInfo.WellSeries == other.ReagentInfo.WellSeries))
            {
                return true;
            }
            else return false;
        }

        #endregion IRealTimeFeatureData 接口成员

        public const string PreSuffix_Table_Name = @"WellGroupTimeDataStatistics";
        /// <summary>
        /// Builds the name as node name, then the optional gate name, then the fixed suffix. For
        /// example, node "N1" with gate "G2" gives "N1G2WellGroupTimeDataStatistics", and a null
        /// gate gives "N1WellGroupTimeDataStatistics".
        /// </summary>
        internal static string Table_Name(string targetNodeName, string gateName)
        {
            if (gateName == null)
                return targetNodeName + PreSuffix_Table_Name;
            else
                return targetNodeName + gateName + PreSuffix_Table_Name;
        }
        /// <summary>
        /// Unlike Table_Name, the gate text goes after the fixed caption text. Caption "Plate" with
        /// gate "G2" gives "PlateDoseSeriesStatisticsG2".
        /// </summary>
        public static string Caption_Name(string tableCaption, string gateName)
        {
            if (gateName == null)
                return tableCaption + @"DoseSeriesStatistics";
            else
                return tableCaption + @"DoseSeriesStatistics" + gateName;
        }
        internal const string Table_Version = @"1.0";
        public static string GetTimePointColmunName()
        {
            return CTimePoint.Name;
        }
        public static string GetWellGroupIDColmunName()
        {
            return CWellGroupID.Name;
        }

        /// <summary>
        /// Includes the four derived elapsed-time names, which GetTableStructure does not create as
        /// physical columns. They exist only as dictionary keys that GetInstance adds after
        /// loading.
        /// </summary>
        public static List<string> GetColumnNames() // 得到所有列名，每次表结构相同
        {
            return new List<string>() { CID.Name, CWellGroupID.Name, CTimePoint.Name, CDateTime.Name, CElapsdTime.Name
                                        , CElapsdTimeSeconds.Name, CElapsdTimeMinutes.Name, CElapsdTimeHours.Name, CElapsdTimeDays.Name
                                        , CDescription.Name };
        }
        public static List<string> GetColumnNamesZero() // 时间为0
        {
            return new List<string>() { CID.Name, CWellGroupID.Name, CDescription.Name };
        }
        /// <summary>
        /// Holds only the time-related names, both stored and derived, and leaves out ID,
        /// WellGroupID and Description.
        /// </summary>
        public static List<string> GetColumnNamesAverage() // 平均值
        {
            return new List<string>() { CTimePoint.Name, CDateTime.Name, CElapsdTime.Name
                                        , CElapsdTimeSeconds.Name, CElapsdTimeMinutes.Name, CElapsdTimeHours.Name, CElapsdTimeDays.Name };
        }
        /// <summary>
        /// Lays out the fixed columns first, with ID as the auto-incrementing primary key. Each
        /// extra column from addColumnList then follows with its name, type and caption, and every
        /// one of them allows null. The method ends with three indexes.
        /// </summary>
        internal static TableStructure GetTableStructure(string targetNodeName, string gateName, List<ColumnInfo> addColumnList)
        {
            TableStructure tableStructure = new TableStructure
            {
                TableName = Table_Name(targetNodeName, gateName),
            };
            //ID
            ColumnStructure cStructID = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            // The same ColumnStructure object is registered both as the primary key and as an
            // ordinary column entry.
            tableStructure.PrimaryKeyList.Add(cStructID);
            tableStructure.ColumnDic.Add(CID.Name, cStructID);

            //WellID
            tableStructure.ColumnDic.Add(CWellGroupID.Name, new ColumnStructure
            {
                ColumnName = CWellGroupID.Name,
                ColumnType = CWellGroupID.DBStructureType,
            });
            //TimePoint
            tableStructure.ColumnDic.Add(CTimePoint.Name, new ColumnStructure
            {
                ColumnName = CTimePoint.Name,
                ColumnType = CTimePoint.DBStructureType,
            });
            //Timestamp
            tableStructure.ColumnDic.Add(CDateTime.Name, new ColumnStructure
            {
                ColumnName = CDateTime.Name,
                ColumnType = CDateTime.DBStructureType,
                IsNullValue = true,
            });
            //et
            tableStructure.ColumnDic.Add(CElapsdTime.Name, new ColumnStructure
            {
                ColumnName = CElapsdTime.Name,
                ColumnType = CElapsdTime.DBStructureType,
                IsNullValue = true,
            });
            // Description
            tableStructure.ColumnDic.Add(CDescription.Name, new ColumnStructure
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = @"",
            });
            //在这里取消了时间和信号值的默认值设置，因为在实时统计的过程中，两者都不存在，统计是被动的，且数据是按照表来的（check one time every period, TimePoint!=0）
                foreach (ColumnInfo colInfo in addColumnList)
            {
                ColumnStructure colstru = new ColumnStructure
                {
                    ColumnName = colInfo.Name,
                    ColumnType = colInfo.Type,
                    CaptionName = colInfo.Caption,
                    IsNullValue = true,
                };
                tableStructure.ColumnDic.Add(colInfo.Name, colstru);
            }
            // Index names embed the table name, so every node and gate combination gets distinct
            // index names. The third index covers WellGroupID and TimePoint together.
            tableStructure.IndexList.Add(new IndexStructure(@"Index_" + tableStructure.TableName + @"_Well", CWellGroupID.Name, false));
            tableStructure.IndexList.Add(new IndexStructure(@"Index_" + tableStructure.TableName + @"_Time", CTimePoint.Name, false));
            tableStructure.IndexList.Add(new IndexStructure(@"Index_" + tableStructure.TableName + @"_Well_Time", new string[] { CWellGroupID.Name, CTimePoint.Name }, false));
            return tableStructure;
        }
        /// <summary>
        /// The table name is built from gateName, but the caption is built from gateCaption, so
        /// callers supply both. A null gateName gives the ungated table name.
        /// </summary>
        internal static TableInfo GetTableInfo(string tableCaption, string sourceName, string gateName, string gateCaption)
        {
            TableInfo tableInfo = new TableInfo
            {
                Name = Table_Name(sourceName, gateName),
                SourceName = sourceName,
                Caption = Caption_Name(tableCaption, gateCaption),
                Version = Table_Version,
                OriginalType = EOriginalTableType.WellGroupTimeDataStatistics,
                GateName = gateName,
                GateCaption = gateCaption, // 保证报告中唯一性，Caption在最上层显示可能会重复，报告中导出会添加序号等区分；报告导出的另一种方式是导出到一张表会造成数据重复等问题（比如多个序列显示同一个条目）。
                Type = ETableType.DataTable
            };
            return tableInfo;
        }
        /// <summary>
        /// Returns metadata for the six fixed columns, followed by the extra ones. The extra
        /// ColumnInfo objects are the caller's own instances, so their TableID is overwritten here.
        /// The derived elapsed-time columns are not listed.
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<ColumnInfo> addColumnList)
        {
            var lst = new List<ColumnInfo>
            {
                new ColumnInfo{ TableID = tableID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary =true, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = tableID, Name = CWellGroupID.Name, Caption = CWellGroupID.Caption, Type = CWellGroupID.DataType, IsPrimary =false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = tableID, Name = CDateTime.Name, Caption = CDateTime.Caption, Type = CDateTime.DataType, IsPrimary =false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = tableID, Name = CTimePoint.Name, Caption = CTimePoint.Caption, Type = CTimePoint.DataType, IsPrimary =false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = tableID, Name = CElapsdTime.Name, Caption = CElapsdTime.Caption, Type = CElapsdTime.DataType, IsPrimary =false, IsFeature = false, DataFlags = EDataFlags.Fixed, Unit = "ms" },
                new ColumnInfo{ TableID = tableID, Name = CDescription.Name, Caption = CDescription.Caption, Type = CDescription.DataType, IsPrimary =false, IsFeature = false, DataFlags = EDataFlags.Fixed },
            };
            foreach (ColumnInfo colInfo in addColumnList)
            {
                colInfo.TableID = tableID;
                lst.Add(colInfo);
            }
            return lst;
        }

        /// <summary>
        /// Builds one struct per row, and a null table gives an empty list. An ID missing from
        /// wellGroupIDKeyDic leaves ReagentInfo null instead of failing.
        /// </summary>
        internal static List<GroupTimeSTAData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList, Dictionary<int, ReagentInfo> wellGroupIDKeyDic)
        {
            List<GroupTimeSTAData> result = new List<GroupTimeSTAData>();
            if(table == null)
            {
                return result;
            }

            foreach(DataRow row in table.Rows)
            {
                // The column is read as a boxed long and narrowed to int. A DBNull or any boxed
                // type other than long here throws InvalidCastException.
                int wellgrpID = (int)(long)row[CWellGroupID.Name];
                ReagentInfo iwellgrp = wellGroupIDKeyDic.ContainsKey(wellgrpID) ? wellGroupIDKeyDic[wellgrpID] : null;
                GroupTimeSTAData? elem = GetInstance(row, columnInfoList, iwellgrp);
                if (elem != null)
                {
                    result.Add(elem.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// 通过数据库中的数据形成一个整体的Struct数据
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        internal static GroupTimeSTAData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, ReagentInfo reagentInfo)
        {
            // Copies into a fresh dictionary only those listed columns that the row's table
            // actually has. A listed column missing from the query leaves its key absent, so the
            // matching property getter returns its fallback.
            if (row == null)
            {
                return null;
            }

            GroupTimeSTAData info = new GroupTimeSTAData();
            info.dataDic = new Dictionary<string, object>();
            info.ReagentInfo = reagentInfo;

            foreach (ColumnInfo colInfo in columnInfoList)
            {
                if (row.Table.Columns.Contains(colInfo.Name))
                {
                    object v = row[colInfo.Name];
                    // Conversion order: DBNull becomes null, and a value already of the declared
                    // type is kept. DateTimeOffset and enum columns are parsed from their stored
                    // text, and anything else goes through Convert.ChangeType. A value that is not
                    // a string and reaches the DateTimeOffset or enum branch fails the string
                    // cast.
                    if (v is DBNull)
                    {
                        info.dataDic.Add(colInfo.Name, null);
                    }
                    else if (v.GetType() == colInfo.Type)
                    {
                        info.dataDic.Add(colInfo.Name, v);
                    }
                    else if (colInfo.Type == typeof(DateTimeOffset))
                    {
                        info.dataDic.Add(colInfo.Name, DateTimeOffset.Parse((string)v));
                    }
                    else if (colInfo.Type.IsEnum)
                    {
                        info.dataDic.Add(colInfo.Name, Enum.Parse(colInfo.Type, (string)v));
                    }
                    else
                    {
                        info.dataDic.Add(colInfo.Name, Convert.ChangeType(v, colInfo.Type));
                    }
                }
            }
            // ElapsedTime must be present, or indexing throws KeyNotFoundException, and it must be
            // non-null, or the conversion to long throws. The division runs on long values, so the
            // seconds are whole: 90500 ms gives 90 seconds, then 1.5 minutes, 0.025 hours and
            // about 0.00104 days.
            double es = (long)Convert.ChangeType(info.dataDic[CElapsdTime.Name], CElapsdTime.DataType) / 1000;
            double em = es / 60.0;
            double eh = em / 60.0;
            double ed = eh / 24.0;
            // These keys are added with Add. If a listed column already carries one of these
            // derived names, the call throws ArgumentException.
            info.DataDic.Add(CElapsdTimeSeconds.Name, es);
            info.DataDic.Add(CElapsdTimeMinutes.Name, em);
            info.DataDic.Add(CElapsdTimeHours.Name, eh);
            info.DataDic.Add(CElapsdTimeDays.Name, ed);
            return info;
        }
        /// <summary>
        /// Reads to the end of the reader, building one struct per record, and a null reader gives
        /// an empty list. ColumnInfo.GetIndexToColumnDic runs once before the loop, and its keys
        /// are then used as positions into each record's value array.
        /// </summary>
        internal static List<GroupTimeSTAData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList, Dictionary<int, ReagentInfo> wellInfoIDKeyDic)
        {
            List<GroupTimeSTAData> result = new List<GroupTimeSTAData>();
            if (reader == null)
            {
                return result;
            }

            var indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            // 获取WellID的序号
            int? indexOfWellID = null;
            // If several mapped entries carry the WellGroupID name, the last one found is used. If
            // none does, every row gets a null ReagentInfo.
            foreach (var v in indexToColumnDic)
            {
                if (v.Value.Name == CWellGroupID.Name)
                {
                    indexOfWellID = v.Key;
                }
            }

            while (reader.Read())
            {
                object[] values = new object[indexToColumnDic.Count];
                reader.GetValues(values);

                ReagentInfo wellInfo = null;
                if (indexOfWellID != null)
                {
                    // The value is unboxed as long and then narrowed to int, so a DBNull here
                    // throws InvalidCastException.
                    int wellID = (int)(long)values[indexOfWellID.Value];
                    wellInfo = wellInfoIDKeyDic.ContainsKey(wellID) ? wellInfoIDKeyDic[wellID] : null;
                }
                GroupTimeSTAData? elem = GetInstance(values, indexToColumnDic, wellInfo);
                if (elem != null)
                {
                    result.Add(elem.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// 通过数据库中的数据形成一个整体的Struct数据
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        internal static GroupTimeSTAData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, ReagentInfo reagentInfo)
        {
            // Works like the DataRow overload, but takes the values by position. Only mapped
            // columns are visited, and a null element is treated the same as DBNull.
            if (values == null)
            {
                return null;
            }
            
            GroupTimeSTAData info = new GroupTimeSTAData();
            info.dataDic = new Dictionary<string, object>();

            info.ReagentInfo = reagentInfo;
            foreach (var kv in indexToColumnDic)
            {
                ColumnInfo colInfo = kv.Value;
                int index = kv.Key;
                object v = values[index];
                if (v is DBNull || v == null)
                {
                    info.dataDic.Add(colInfo.Name, null);
                }
                else if (v.GetType() == colInfo.Type)
                {
                    info.dataDic.Add(colInfo.Name, v);
                }
                else if (colInfo.Type == typeof(DateTimeOffset))
                {
                    info.dataDic.Add(colInfo.Name, DateTimeOffset.Parse((string)v));
                }
                else if (colInfo.Type.IsEnum)
                {
                    info.dataDic.Add(colInfo.Name, Enum.Parse(colInfo.Type, (string)v));
                }
                else
                {
                    info.dataDic.Add(colInfo.Name, Convert.ChangeType(v, colInfo.Type));
                }
            }
            // Uses the same derivation and the same whole-second division as the DataRow overload,
            // so ElapsedTime must again be mapped and non-null.
            double es = (long)Convert.ChangeType(info.dataDic[CElapsdTime.Name], CElapsdTime.DataType) / 1000;
            double em = es / 60.0;
            double eh = em / 60.0;
            double ed = eh / 24.0;
            info.DataDic.Add(CElapsdTimeSeconds.Name, es);
            info.DataDic.Add(CElapsdTimeMinutes.Name, em);
            info.DataDic.Add(CElapsdTimeHours.Name, eh);
            info.DataDic.Add(CElapsdTimeDays.Name, ed);
            return info;
        }

        /// <summary>
        /// Writes every readable public instance property as a name=value pair, followed by the
        /// full type name. DataDic prints as its type name, not its contents, and the ReagentInfo
        /// field is left out. A struct whose dictionary was never set makes the property reads
        /// fail.
        /// </summary>
        public override string ToString()
        {
            Type t = this.GetType();

            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.CanRead)
                {
                    sb.Append(pi.Name + @"=" + pi.GetValue(this) + @", ");
                }
            }
            sb.Append(t.FullName);
            return sb.ToString();
        }
    }
}
