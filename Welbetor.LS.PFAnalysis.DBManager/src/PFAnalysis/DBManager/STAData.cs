/*
 * Defines a struct for one row of a per-well tracking statistics table, along with the static
 * helpers that describe that table and rebuild rows from query results. Row values live in a
 * dictionary keyed by column name, which the typed properties read and write through the names
 * held in the static ColumnDefine fields. GetTableStructure builds the physical layout from ID,
 * WellID, Description and any extra columns, while GetTableInfo and GetColumnsInfo build the
 * matching metadata. The GetInstance overloads turn a DataTable or a DbDataReader into structs,
 * each carrying the WellInfo looked up by the row's WellID.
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

namespace Welbetor.LS.PFAnalysis.DBManager
{
    // 建pf data表中子表的struct
    // 建的子表的表名为：父表的表名+ 固定后缀
    // 子表的字段不会变化，用户无法修改
    // 之后的软件版本可能会增加字段
    // 子表的主键和外键列无法改变，会使用固定命名：ID(主键)
    // 此时的软件版本不支持
    /// <summary>
    /// 实时统计
    /// </summary>
    public struct STAData : IEquatable<STAData>, IFeatureData
    {
        #region 物理表列名
        //统计表的ID
        internal static readonly ColumnDefine CID = new ColumnDefine(@"ID", typeof(long));
        //WellID
        internal static readonly ColumnDefine CWellID = new ColumnDefine(@"WellID", typeof(int));
        // Description
        internal static readonly ColumnDefine CDescription = new ColumnDefine(@"Description", typeof(string));

        #endregion 物理表列名

        /// <summary>
        /// The GetInstance overloads set this from the lookup passed in, and it is null when the
        /// WellID has no entry there. It is not stored in the dictionary and takes no part in
        /// equality or hashing.
        /// </summary>
        public WellInfo WellInfo;
        #region ITableData 接口成员

        /// <summary>
        /// Holds every column value by name, including the extra columns. A default struct has this
        /// null, so the properties throw until it is set. Copies of the struct share the one
        /// dictionary, so a setter called on a copy changes what the others read.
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
            // The fallback 0 applies only to a missing key. A key loaded from DBNull holds null
            // and is still cast to long.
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

        public int WellID      // WellID
        {
            get
            {
                if (!dataDic.ContainsKey(CWellID.Name))
                    return 0;

                return (int)dataDic[CWellID.Name];
            }
            set
            {
                dataDic[CWellID.Name] = value;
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
            // Hashes exactly the two fields that Equals compares, so values that are equal always
            // hash alike.
            return this.ID.GetHashCode() ^ this.WellID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is STAData
                && this.Equals((STAData)obj);
        }

        public bool Equals(STAData other)
        {
            // CWellInfo 不能放入到这里，因为比较次数特别多，引起GC
            return this.ID == other.ID
                && this.WellID == other.WellID;
        }

        #endregion IRealTimeFeatureData 接口成员

        public const string PreSuffix_Table_Name = @"WellDataStatistics";
        internal const string Table_Version = @"1.0";
        /// <summary>
        /// For example, node "N1" gives "N1WellDataStatistics". This table has no gate part, so
        /// there is one table per node.
        /// </summary>
        public static string Table_Name(string targetNodeName)
        {
            return targetNodeName + PreSuffix_Table_Name;
        }
        public static string Caption_Name(string tableCaption)
        {
            return tableCaption + @"TrackingStatistics";
        }
        public static string GetIDColmunName()
        {
            return CID.Name;
        }
        public static string GetWellIDColmunName()
        {
            return CWellID.Name;
        }
        /// <summary>
        /// Returns the same three names as GetColumnNamesZero, because this table has no time
        /// columns.
        /// </summary>
        public static List<string> GetColumnNames() // 得到所有列名，每次表结构相同
        {
            return new List<string>() { CID.Name, CWellID.Name, CDescription.Name };
        }
        public static List<string> GetColumnNamesZero() // 时间为0
        {
            return new List<string>() { CID.Name, CWellID.Name,CDescription.Name };
        }

        /// <summary>
        /// Returns an empty list, because the fixed columns here include none of the time columns.
        /// </summary>
        public static List<string> GetColumnNamesAverage() // 平均值  
        {
            return new List<string>() { };
        }

        /// <summary>
        /// The fixed columns are ID, the auto-incrementing primary key, followed by WellID and
        /// Description. Each extra column from addColumnList then follows with its own name, type
        /// and caption, and every extra column allows null.
        /// </summary>
        internal static TableStructure GetTableStructure(string targetNodeName, List<ColumnInfo> addColumnList)
        {
            TableStructure tableStructure = new TableStructure
            {
                TableName = Table_Name(targetNodeName),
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
            tableStructure.PrimaryKeyList.Add(cStructID);
            tableStructure.ColumnDic.Add(CID.Name, cStructID);

            //WellID
            tableStructure.ColumnDic.Add(CWellID.Name, new ColumnStructure
            {
                ColumnName = CWellID.Name,
                ColumnType = CWellID.DBStructureType,
            });
            // Description
            tableStructure.ColumnDic.Add(CDescription.Name, new ColumnStructure
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = @"",
            });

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
            //索引暂时只加了一个，但是可以有多个
            tableStructure.IndexList.Add(new IndexStructure(@"Index_" + tableStructure.TableName + @"_Well", CWellID.Name, false));
            return tableStructure;
        }
        /// <summary>
        /// GateName and GateCaption are always null here, matching Table_Name, which takes no gate.
        /// </summary>
        internal static TableInfo GetTableInfo(string tableCaption, string sourceName)
        {
            TableInfo tableInfo = new TableInfo
            {
                Name = Table_Name(sourceName),
                SourceName = sourceName,
                Caption = Caption_Name(tableCaption),
                Version = Table_Version,
                OriginalType = EOriginalTableType.WellDataStatistics,
                GateName = null,
                GateCaption = null, // 保证报告中唯一性，Caption在最上层显示可能会重复，报告中导出会添加序号等区分；报告导出的另一种方式是导出到一张表会造成数据重复等问题（比如多个序列显示同一个条目）。
                Type = ETableType.DataTable
            };
            return tableInfo;
        }
        /// <summary>
        /// The extra ColumnInfo objects are the caller's own instances. Their TableID is
        /// overwritten, and they are appended after the three fixed entries.
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<ColumnInfo> addColumnList)
        {
            var lst = new List<ColumnInfo>
            {
                new ColumnInfo{ TableID = tableID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary =true, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = tableID, Name = CWellID.Name, Caption = CWellID.Caption, Type = CWellID.DataType, IsPrimary =false, IsFeature = false, DataFlags = EDataFlags.Fixed },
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
        /// A null table gives an empty list. An ID missing from wellInfoIDKeyDic leaves WellInfo
        /// null instead of failing.
        /// </summary>
        internal static List<STAData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList, Dictionary<int, WellInfo> wellInfoIDKeyDic)
        {
            List<STAData> result = new List<STAData>();
            if(table == null)
            {
                return result;
            }

            foreach(DataRow row in table.Rows)
            {
                // The column is read as a boxed long and narrowed to int. A DBNull or any other
                // boxed type here throws InvalidCastException.
                int wellID = (int)(long)row[CWellID.Name];
                WellInfo iwell = wellInfoIDKeyDic.ContainsKey(wellID) ? wellInfoIDKeyDic[wellID] : null;
                STAData? elem = GetInstance(row, columnInfoList, iwell);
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
        internal static STAData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, WellInfo wellInfo)
        {
            // Copies only those listed columns that the row's table has, so any others keep their
            // keys absent. Conversion order: DBNull becomes null, and a value already of the
            // declared type is kept. DateTimeOffset and enum columns are parsed from text, and the
            // rest go through Convert.ChangeType. Nothing is derived after the copy.
            if (row == null)
            {
                return null;
            }
            STAData info = new STAData
            {
                dataDic = new Dictionary<string, object>(),
            };
            info.WellInfo = wellInfo;
            foreach (ColumnInfo colInfo in columnInfoList)
            {
                if (row.Table.Columns.Contains(colInfo.Name))
                {
                    object v = row[colInfo.Name];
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
            return info;
        }
        /// <summary>
        /// Reads to the end of the reader, and a null reader gives an empty list. The map from
        /// ordinal to column is built once before the loop.
        /// </summary>
        internal static List<STAData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList, Dictionary<int, WellInfo> wellInfoIDKeyDic)
        {
            List<STAData> result = new List<STAData>();
            if (reader == null)
            {
                return result;
            }

            var indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            // 获取WellID的序号
            int? indexOfWellID = null;
            // If several mapped entries carry the WellID name, the last one is used. If none does,
            // every row's WellInfo stays null.
            foreach (var v in indexToColumnDic)
            {
                if (v.Value.Name == CWellID.Name)
                {
                    indexOfWellID = v.Key;
                }
            }

            while (reader.Read())
            {
                // The array holds every field of the reader, so any mapped ordinal can be
                // indexed.
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);

                WellInfo wellInfo = null;
                if (indexOfWellID != null)
                {
                    // The value is unboxed as long and then narrowed to int, so a DBNull here
                    // throws InvalidCastException.
                    int wellID = (int)(long)values[indexOfWellID.Value];
                    wellInfo = wellInfoIDKeyDic.ContainsKey(wellID) ? wellInfoIDKeyDic[wellID] : null; ;
                }
                STAData? elem = GetInstance(values, indexToColumnDic, wellInfo);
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
        internal static STAData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, WellInfo wellInfo)
        {
            // Visits only the mapped positions, and treats a null element the same as DBNull. If
            // the same column name appears twice in the map, dataDic.Add throws ArgumentException.
            if (values == null)
            {
                return null;
            }

            STAData info = new STAData
            {
                dataDic = new Dictionary<string, object>(),
            };

            info.WellInfo = wellInfo;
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
            return info;
        }

        /// <summary>
        /// Writes the readable public instance properties (DataDic, ID, WellID and Description) as
        /// name=value pairs, followed by the full type name. The WellInfo field is not included. A
        /// struct whose dictionary was never set makes the property reads fail.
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
