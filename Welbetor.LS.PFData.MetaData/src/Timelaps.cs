/*
 * Holds one row of the "Timelaps" table, which is tied to a block by BlockID and carries a time
 * point value, an interval and a FromSetting flag, and converts that row to and from the database.
 * GetTableStructure builds and caches the table description. The DataTable, DataRow and
 * DbDataReader forms of GetInstance read rows into instances, and GetColumnValue produces the
 * values for writing. The static ColumnDefine fields supply the column names for all of these, and
 * every column other than the key is required. Equality and hashing use ID only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.Utility;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// Timelapsのメタ情報クラス
    /// </summary>
    public class Timelaps : IEquatable<Timelaps>
    {
        #region - Fields -
        
        #region - subfield -

        /// <summary>
        /// Column names shared by the schema, the readers and the writer; "Timepoint" here is
        /// spelled with a lower-case p, unlike the Name used for the image table's time point
        /// column.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CBlockID = new ColumnDefine("BlockID", typeof(int));
        internal static readonly ColumnDefine CTimepoint = new ColumnDefine("Timepoint", typeof(int));
        /// <summary>
        /// Interval is read back as a long tick count and FromSetting as a decimal compared with
        /// zero.
        /// </summary>
        internal static readonly ColumnDefine CInterval = new ColumnDefine("Interval", typeof(TimeSpan));
        internal static readonly ColumnDefine CFromSetting = new ColumnDefine("FromSetting", typeof(bool));

        #endregion
        
        /// <summary>
        /// テーブル名
        /// </summary>
        public const string Table_Name = "Timelaps";

        /// <summary>
        /// ID
        /// </summary>
        private int id;
        
        /// <summary>
        /// ブロックID
        /// </summary>
        private int blockID;
        
        /// <summary>
        /// タイムポイント数
        /// </summary>
        private int timepoint;

        /// <summary>
        /// 撮像間隔
        /// </summary>
        private TimeSpan interval;

        /// <summary>
        /// 設定から取得したか
        /// </summary>
        private bool fromSetting;

        /// <summary>
        /// テーブル構造
        /// </summary>
        internal static TableStructure tableStructure;     

        #endregion

        #region - Property -

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// BlockID
        /// </summary>
        public int BlockID
        {
            get { return this.blockID; }
            set { this.blockID = value; }
        }

        /// <summary>
        /// Timepoint
        /// </summary>
        public int Timepoint
        {
            get { return this.timepoint; }
            set { this.timepoint = value; }
        }

        /// <summary>
        /// 撮像間隔
        /// </summary>
        public TimeSpan Interval
        {
            get { return this.interval; }
            set { this.interval = value; }
        }

        /// <summary>
        /// 設定から取得したか
        /// </summary>
        public bool FromSetting
        {
            get { return this.fromSetting; }
            set { this.fromSetting = value; }
        }

        #endregion

        #region - Public Method -

        /// <summary>
        /// このインスタンスのハッシュ関数です
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Hashes on ID to match Equals; unsaved instances with ID 0 all share one hash and
            // compare equal.
            return this.ID.GetHashCode() ;
        }

        /// <summary>
        /// 同値比較を行います
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object obj)
        {
            // A null or non-Timelaps argument returns false before the typed overload runs.
            return (obj is Timelaps && this.Equals((Timelaps)obj));
        }

        /// <summary>
        /// 同値比較を行います
        /// </summary>
        /// <param name="other">比較対象</param>
        /// <returns>比較結果</returns>
        public bool Equals(Timelaps other)
        {
            // Only ID is compared; a null other is dereferenced and throws.
            return (
                this.ID == other.ID);
        }

        #endregion

        #region - Internal Method -
        
        /// <summary>
        /// Built once and cached in tableStructure, like the image table's description; the reader
        /// form of GetInstance passes the cached field directly, so this must be called first. No
        /// indexes are declared for this table.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            TableStructure table = new TableStructure()
            {
                TableName = Table_Name,
            };
            // A hand-built auto-increment primary key, which lets GetColumnValue leave ID out for
            // new rows.
            ColumnStructure primaryKye = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            table.PrimaryKeyList.Add(primaryKye);
            table.ColumnDic.Add(CID.Name, primaryKye);
            table.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID));
            table.ColumnDic.Add(CTimepoint.Name, new ColumnStructure(CTimepoint));
            table.ColumnDic.Add(CInterval.Name, new ColumnStructure(CInterval));
            table.ColumnDic.Add(CFromSetting.Name, new ColumnStructure(CFromSetting));

            tableStructure = table;
            return table;
        }

        /// <summary>
        /// A null table gives an empty list; each row goes through the DataRow overload.
        /// </summary>
        internal static List<Timelaps> GetInstance(DataTable table)
        {
            List<Timelaps> rtnList = new List<Timelaps>();

            if (null == table)
            {
                return rtnList;
            }

            foreach (object row in table.Rows)
            {
                Timelaps target = GetInstance((DataRow)row);
                if (null != target)
                {
                    rtnList.Add(target);
                }
            }

            return rtnList;
        }

        internal static Timelaps GetInstance(DataRow row)
        {
            if (null == row)
            {
                return null;
            }

            // Every column is required: DBNull, or a value not boxed as long (the integers and
            // Interval) or as decimal (FromSetting), throws InvalidCastException. For example, an
            // Interval of 36000000000 ticks is one hour, and any FromSetting above 0 is true.
            Timelaps rtn = new Timelaps()
            {
                ID = (int)(long)row[CID.Name],
                BlockID = (int)(long)row[CBlockID.Name],
                Timepoint = (int)(long)row[CTimepoint.Name],
                Interval = new TimeSpan((long)row[CInterval.Name]),
                FromSetting = ((decimal)row[CFromSetting.Name] > 0),
            };


            return rtn;
        }

        internal static List<Timelaps> GetInstance(DbDataReader reader)
        {
            List<Timelaps> rtnList = new List<Timelaps>();

            if (null == reader)
            {
                return rtnList;
            }

            // Uses the cached tableStructure as it is, so GetTableStructure must already have run.
            Dictionary<string, int> columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(Timelaps.tableStructure, reader);

            while (reader.Read())
            {
                // A fresh array for each row, sized to the dictionary's count.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                Timelaps target = GetInstance(values, columnToIndexDic);
                if (null != target)
                {
                    rtnList.Add(target);
                }
            }

            return rtnList;
        }

        internal static Timelaps GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (null == values)
            {
                return null;
            }

            // The same exact casts as the DataRow form, located through columnToIndexDic; a null
            // slot left by GetValues also throws, since no column here is optional.
            Timelaps rtn = new Timelaps()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                BlockID = (int)(long)values[columnToIndexDic[CBlockID.Name]],
                Timepoint = (int)(long)values[columnToIndexDic[CTimepoint.Name]],
                Interval = new TimeSpan((long)values[columnToIndexDic[CInterval.Name]]),
                FromSetting = ((decimal)values[columnToIndexDic[CFromSetting.Name]] > 0),
            };

            return rtn;
        }

        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> rtn = new List<IColumnValue>();                  

            // ID is sent only when positive, so new rows with ID 0 get their key from the
            // auto-increment column.
            if (this.ID > 0)
            {
                rtn.Add(CID.ToColumnValue(this.id));
            }

            rtn.Add(CBlockID.ToColumnValue(this.blockID));
            rtn.Add(CTimepoint.ToColumnValue(this.timepoint));
            // The readers expect these two to come back as a long tick count and a decimal
            // respectively.
            rtn.Add(CInterval.ToColumnValue(this.interval));
            rtn.Add(CFromSetting.ToColumnValue(this.fromSetting));
            
            return rtn;
        }
        
        #endregion

        #region - Protected Method -


        #endregion

        #region - Private Method -

        #region - Object -

        #region - Override -

        /// <summary>
        /// ToString映像
        /// </summary>
        public override string ToString()
        {
            var nType = this.GetType();
            var nProperties = nType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            StringBuilder bild = new StringBuilder();

            foreach (var nProp in nProperties)
            {
                // Every public property here has a plain getter that cannot throw, so nothing is
                // skipped.
                if (nProp.CanRead)
                {
                    bild.Append(nProp.Name + "=" + nProp.GetValue(this) + ", ");
                }
            }
            // クラス名を最後に付ける、ログorエラー記録を見やすくするため
            bild.Append(nType.FullName);
            return bild.ToString();
        }
        #endregion


        #endregion

        #endregion
    }
}
