/*
 * Maps rows of the MeasurementWell table to objects and back. GetTableStructure describes the
 * columns once and caches the description in a static field. The GetInstance overloads build
 * instances from a DataTable, a DataRow, a DbDataReader or a value array, and GetColumnValue turns
 * an instance into column values for writing. The DbDataReader overload reads the cached field
 * directly, and only GetTableStructure assigns that field. Identity is the pair of BlockID and
 * WellID, not the ID key, and every loaded instance keeps its loaded FieldCount in BaseFieldCount.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// One row of the table; the static column definitions below hold the column names that every
    /// read and write looks up, so a column is renamed in one place.
    /// </summary>
    [Serializable]
    public class MeasurementWell : IEquatable<MeasurementWell>
    {
        //--- 定数
        public    const string   Table_Name = "MeasurementWell";
        
        //--- 内部オブジェクト
        internal readonly static ColumnDefine  CID              = new ColumnDefine("ID"             , typeof(int));
        internal readonly static ColumnDefine  CWellID          = new ColumnDefine("WellID"         , typeof(int));
        internal readonly static ColumnDefine  CBlockID        = new ColumnDefine("BlockID"         , typeof(int));
        internal readonly static ColumnDefine  CFieldCount      = new ColumnDefine("FieldCount"     , typeof(int));
        internal readonly static ColumnDefine  CAreaCount       = new ColumnDefine("AreaCount"      , typeof(int));
        internal readonly static ColumnDefine  CZCount          = new ColumnDefine("ZCount"         , typeof(int));
        internal readonly static ColumnDefine  CTimePointCount  = new ColumnDefine("TimePointCount"  , "TimepointCount", typeof(int));
        /// <summary>
        /// Cached table description: null until GetTableStructure first runs, then returned by it
        /// and read by the DbDataReader overload of GetInstance.
        /// </summary>
        internal static TableStructure         tableStructure;

        //--- メンバ変数
        private int  id;
        public  int  ID { get { return id;} set { id = value; } }

        private int  wellID;
        public  int  WellID { get { return wellID; } set { wellID = value; } }

        private int  blockID;
        public  int  BlockID { get { return blockID; } set { blockID = value; } }

        private int  fieldCount;
        public  int  FieldCount { get { return fieldCount; } set { fieldCount = value; } }

        private int  areaCount;
        public  int  AreaCount { get { return areaCount; } set { areaCount = value; } }

        /// <summary>
        /// Nullable to match the column that allows NULL: a DBNull read leaves it null, and while
        /// null GetColumnValue adds no entry for it.
        /// </summary>
        private int? zCount;
        public  int? ZCount { get { return zCount; } set { zCount = value; } }

        /// <summary>
        /// Same null handling as zCount, on its own nullable column.
        /// </summary>
        private int? timePointCount;
        public  int? TimePointCount { get { return timePointCount; } set { timePointCount = value; } }

        #region 入力支援用
        /// <summary>
        /// Settable only inside the assembly and not touched by the loaders or GetColumnValue, so
        /// it is never read from or written to the table.
        /// </summary>
        private Well well;
        public  Well Well { get { return well; } internal set { well = value; } }

        /// <summary>
        /// Both row loaders copy FieldCount into this field, so it keeps the loaded value even if
        /// FieldCount changes later; GetColumnValue does not write it back.
        /// </summary>
        private int baseFieldCount;
        /// <summary>
        /// 領域設定前の FieldCount を返します。
        /// </summary>
        public int BaseFieldCount { get { return baseFieldCount; } internal set { baseFieldCount = value; } }
        #endregion

        /// <summary>
        /// ハッシュ値を返します。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XOR of the same two fields Equals compares, so equal objects hash alike; for BlockID
            // 3 and WellID 5 the hash is 3 ^ 5 = 6, whatever the ID.
            return this.BlockID.GetHashCode() ^ this.WellID.GetHashCode();
        }

        /// <summary>
        /// 比較します。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null or any other type gives false; otherwise the typed overload decides.
            return (obj is MeasurementWell) ? Equals((MeasurementWell)obj) : false;
        }

        /// <summary>
        /// 比較します。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(MeasurementWell other)
        {
            // Two instances with different IDs but the same BlockID and WellID count as equal, so
            // a set or dictionary keeps only one of them.
            return this.blockID == other.blockID
                && this.  wellID == other.  wellID;
        }

        /// <summary>
        /// テーブル構造を返します。
        /// </summary>
        /// <returns>TableStructure</returns>
        internal static TableStructure GetTableStructure()
        {
            // After the first call the cached description is returned, so the columns below are
            // assembled only once.
            if (tableStructure != null)
            {
                return tableStructure;
            }
            TableStructure structure = new TableStructure()
            {
                TableName = Table_Name,
            };
            // ID is the sole primary key and is auto-incremented, which is why GetColumnValue
            // leaves it out while ID is 0 or less.
            ColumnStructure columnID = new ColumnStructure()
            {
                ColumnName      = CID.Name,
                ColumnType      = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity      = true,
                IsNullValue     = false,
                IsPrimaryKey    = true,
            };
            structure.PrimaryKeyList.Add(columnID);
            structure.ColumnDic.Add( CID.Name, columnID );
            structure.ColumnDic.Add( CWellID.Name, new ColumnStructure() { ColumnName = CWellID.Name, ColumnType = CWellID.DBStructureType } );
            structure.ColumnDic.Add( CBlockID.Name, new ColumnStructure() { ColumnName = CBlockID.Name, ColumnType = CBlockID.DBStructureType } );
            structure.ColumnDic.Add( CFieldCount.Name, new ColumnStructure() { ColumnName = CFieldCount.Name, ColumnType = CFieldCount.DBStructureType } );
            structure.ColumnDic.Add( CAreaCount.Name, new ColumnStructure() { ColumnName = CAreaCount.Name, ColumnType = CAreaCount.DBStructureType } );
            // ZCount and TimePointCount are the only columns marked nullable, matching the int?
            // fields and the DBNull checks in the loaders.
            structure.ColumnDic.Add( CZCount.Name, new ColumnStructure() { ColumnName = CZCount.Name, ColumnType = CZCount.DBStructureType, IsNullValue=true } );
            structure.ColumnDic.Add( CTimePointCount.Name, new ColumnStructure() { ColumnName = CTimePointCount.Name, ColumnType = CTimePointCount.DBStructureType, IsNullValue=true } );

            // The one index on this table covers BlockID; ID is covered by the primary key.
            structure.IndexList.Add(new IndexStructure("Index_MeasurementWell_BlockID", CBlockID.Name, false));

            tableStructure = structure;
            return structure;
        }

        /// <summary>
        /// DataTable から new されたリストを返します。
        /// </summary>
        /// <param name="table"></param>
        /// <returns>new されたリスト</returns>
        internal static List<MeasurementWell> GetInstance(DataTable table)
        {
            List<MeasurementWell> list = new List<MeasurementWell>();

            // A null table gives an empty list rather than null, so callers can iterate the result
            // directly.
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                MeasurementWell data = MeasurementWell.GetInstance(row);
                // The DataRow overload returns null only for a null row, and a table's Rows
                // collection holds no null rows, so every row is added.
                if (data != null)
                {
                    list.Add(data);
                }
            }

            return list;
        }

        /// <summary>
        /// DataRow から new されたインスタンスを返します。
        /// </summary>
        /// <param name="row"></param>
        /// <returns>new されたインスタンス</returns>
        internal static MeasurementWell GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            MeasurementWell data = new MeasurementWell();
            // Integer columns must arrive boxed as long: each is unboxed to long, then narrowed to
            // int without an overflow check, so 4294967297 becomes 1, and a value boxed as another
            // type throws InvalidCastException.
            data.ID           =                    (int)((long)( row[ CID.         Name  ] ));
            data.WellID       =                    (int)((long)( row[ CWellID.     Name  ] ));
            data.BlockID      =                    (int)((long)( row[ CBlockID.    Name  ] ));
            data.FieldCount   =                    (int)((long)( row[ CFieldCount. Name  ] ));
            data.AreaCount    =                    (int)((long)( row[ CAreaCount.  Name  ] ));
            // Keeps the FieldCount exactly as loaded, before any later change.
            data.BaseFieldCount = data.FieldCount;
            // Only ZCount and TimePointCount are checked for DBNull and stay null when the column
            // is NULL; the columns above are unboxed unchecked, so a NULL there throws.
            if (!(row[CZCount.Name] is DBNull))
            {
                data.ZCount         =                (int)((long)( row[ CZCount.     Name  ] ));
            }
            if (!(row[CTimePointCount.Name] is DBNull))
            {
                data.TimePointCount =                (int)((long)( row[ CTimePointCount.Name ] ));
            }
            return data;
        }

        /// <summary>
        /// DbDataReader から new されたリストを返します。
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>new されたリスト</returns>
        internal static List<MeasurementWell> GetInstance(DbDataReader reader)
        {
            List<MeasurementWell> list = new List<MeasurementWell>();

            // A null reader gives an empty list.
            if (reader == null)
            {
                return list;
            }

            // As used below, the dictionary gives each column name its position in the value
            // array, built from the cached table description and the reader.
            var dic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
            while (reader.Read())
            {
                // The array is sized to the number of mapped columns; GetValues fills only that
                // many leading columns, so every mapped position must be below dic.Count.
                object[] values = new object[dic.Count];
                reader.GetValues(values);

                MeasurementWell data = MeasurementWell.GetInstance(values, dic);
                if (data != null)
                {
                    list.Add(data);
                }
            }

            return list;
        }

        /// <summary>
        /// 配列から new された MeasurementWell を返します。
        /// </summary>
        /// <param name="values"></param>
        /// <param name="columnToIndexDic"></param>
        /// <returns></returns>
        internal static MeasurementWell GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            MeasurementWell data = new MeasurementWell();
            // Same long-to-int unboxing as the DataRow overload, but each column is found through
            // the dictionary; a name missing from it throws KeyNotFoundException.
            data.ID               =                  (int)(long)values[ columnToIndexDic[ CID.Name ] ];
            data.WellID           =                  (int)(long)values[ columnToIndexDic[ CWellID.Name ] ];
            data.BlockID          =                  (int)(long)values[ columnToIndexDic[ CBlockID.Name ] ];
            data.FieldCount       =                  (int)(long)values[ columnToIndexDic[ CFieldCount.Name ] ];
            data.AreaCount        =                  (int)(long)values[ columnToIndexDic[ CAreaCount.Name ] ];
            data.BaseFieldCount   = data.FieldCount;
            object value;
            // Assigns the entry and tests it in one expression; a null entry is treated like
            // DBNull and leaves the property null.
            if (!((value = values[ columnToIndexDic[ CZCount.Name ] ] ) is DBNull) && value != null)
            {
                data.ZCount         =                       (int)(long)value;
            }
            if (!((value = values[ columnToIndexDic[ CTimePointCount.Name ] ] ) is DBNull) && value != null)
            {
                data.TimePointCount =                       (int)(long)value;
            }
            return data;
        }

        /// <summary>
        /// IColumnValue のリストを返します。
        /// </summary>
        /// <returns></returns>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> clmValues = new List<IColumnValue>();
            // An ID of 0 or less marks a row not yet stored, so the key is omitted and the
            // auto-increment column supplies it; a positive ID is written as is.
            if (ID > 0)
            {
                clmValues.Add(CID.ToColumnValue(id));
            }
            clmValues.Add(CWellID.          ToColumnValue(wellID));
            clmValues.Add(CBlockID.         ToColumnValue(blockID));
            clmValues.Add(CFieldCount.      ToColumnValue(fieldCount));
            clmValues.Add(CAreaCount.       ToColumnValue(areaCount));
            // Unset counts add no entry, so the list holds 4 to 7 values; a new row with only
            // ZCount set yields 5.
            if (zCount != null)
            {
                clmValues.Add(CZCount.      ToColumnValue(zCount.Value));
            }
            if (timePointCount != null)
            {
                clmValues.Add(CTimePointCount.ToColumnValue(timePointCount.Value));
            }
            return clmValues;
        }

        /// <summary>
        /// String を返します。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var type = this.GetType();
            var sb   = new StringBuilder();
            // Lists every public readable instance property, Well and BaseFieldCount included, as
            // Name=value pairs; a null value prints as empty text, and the type's full name ends
            // the string.
            foreach (var prop in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (prop.CanRead)
                {
                    sb.Append(prop.Name + "=" + prop.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }
}
