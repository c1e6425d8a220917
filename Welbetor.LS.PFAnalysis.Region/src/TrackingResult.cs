/*
 * Represents one tracking result at a location given by Column, Row, FieldIndex and an optional
 * ZIndex, with a TrackingObjects payload, and maps it to and from a table row. The payload is
 * stored as bytes: the Data setter drops any cached bytes, BinaryFromTracking fills the cache, and
 * GetColumnValue uses the cache or serializes on demand. GetInstance converts a whole DataTable
 * into a list in parallel, or a single DataRow into one object, deserializing the payload with
 * TrackingObjects.FromBinary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.Region
{
    public class TrackingResult
    {
        #region Properties

        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        private int id;

        public int Column
        {
            get { return this.column; }
            set { this.column = value; }
        }
        private int column;

        public int Row
        {
            get { return this.row; }
            set { this.row = value; }
        }
        private int row;

        public int FieldIndex
        {
            get { return this.fieldIndex; }
            set { this.fieldIndex = value; }
        }
        private int fieldIndex;

        public int? ZIndex
        {
            get { return this.zIndex; }
            set { this.zIndex = value; }
        }
        private int? zIndex = null;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private string name;

        /// <summary>
        /// Assigning a new payload clears the cached bytes so that bytes of the previous payload
        /// are not written by GetColumnValue.
        /// </summary>
        public TrackingObjects Data
        {
            get { return this.data; }
            set
            {
                this.data = value;
                this.binary = null;
            }
        }
        /// <summary>
        /// Serialized form of data, or null when it has to be produced again.
        /// </summary>
        private byte[] binary;
        private TrackingObjects data;

        /// <summary>
        /// Precomputes the bytes for a later GetColumnValue; Data must be set first, since
        /// data.ToBinary() is called on it directly.
        /// </summary>
        internal void BinaryFromTracking()
        {
            this.binary = this.data.ToBinary();
        }

        /// <summary>
        /// Drops the cached bytes; the next GetColumnValue then serializes data again.
        /// </summary>
        internal void ResetBinary()
        {
            this.binary = null;
        }
        #endregion

        #region TableStructureDefine

        public const string Table_Name = "TrackingResult";

        internal static readonly ColumnDefine
            CID = new ColumnDefine("ID", typeof(int)),
            CColumn = new ColumnDefine("Column", typeof(int)),
            CRow = new ColumnDefine("Row", typeof(int)),
            CFieldIndex = new ColumnDefine("FieldIndex", typeof(int)),
            CZIndex = new ColumnDefine("ZIndex", typeof(int)),
            CName = new ColumnDefine("Name", typeof(string)),
            CBinary = new ColumnDefine("Binary", typeof(object));

        internal static TableStructure tableStructure = null;

        /// <summary>
        /// Built once and cached. ID is the auto-increment primary key, ZIndex is created through
        /// the two-argument ColumnStructure constructor, and the Index_Tracking_Location index
        /// covers Column, Row and FieldIndex.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
                return tableStructure;

            TableStructure table = new TableStructure() { TableName = Table_Name };

            ColumnStructure columnId = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(columnId);
            table.ColumnDic.Add(CID.Name, columnId);

            table.ColumnDic.Add(CColumn.Name, new ColumnStructure(CColumn));
            table.ColumnDic.Add(CRow.Name, new ColumnStructure(CRow));
            table.ColumnDic.Add(CFieldIndex.Name, new ColumnStructure(CFieldIndex));
            table.ColumnDic.Add(CZIndex.Name, new ColumnStructure(CZIndex, true));
            table.ColumnDic.Add(CName.Name, new ColumnStructure(CName));
            table.ColumnDic.Add(CBinary.Name, new ColumnStructure(CBinary));
            table.IndexList.Add(new IndexStructure("Index_Tracking_Location", new string[] { CColumn.Name, CRow.Name, CFieldIndex.Name }, false));
            tableStructure = table;
            return table;
        }

        /// <summary>
        /// Always returns a list, empty for a null or row-less table, while the single-row overload
        /// returns null for a null row. Row indexes are split into ranges processed in parallel,
        /// and each converted row is appended under lockObj because List&lt;T&gt; does not support
        /// concurrent adds. The resulting order therefore need not match the table's row order.
        /// </summary>
        internal static List<TrackingResult> GetInstance(System.Data.DataTable table)
        {
            object lockObj = new object();
            List<TrackingResult> list = new List<TrackingResult>();

            if (table == null || table.Rows.Count == 0)
                return list;



            // Each tuple is a half-open range, Item1 inclusive to Item2 exclusive, so one task
            // loops over many rows instead of one delegate call per row.
            var rangePartitioner = Partitioner.Create(0, table.Rows.Count);

            Parallel.ForEach(rangePartitioner, (rowIndex, loopState) =>
            {
                for (int i = rowIndex.Item1; i < rowIndex.Item2; i++)
                {
                    TrackingResult t = GetInstance(table.Rows[i]);
                    if (t != null)
                        lock (lockObj)
                            list.Add(t);
                }

            });

            return list;
        }

        /// <summary>
        /// Integer cells are unboxed as long and then narrowed to int; unboxing needs the exact
        /// boxed type, so these cells must hold Int64 values or the cast throws. Only ZIndex is
        /// checked for DBNull; the other columns must not be null.
        /// </summary>
        internal static TrackingResult GetInstance(System.Data.DataRow row)
        {
            if (row == null)
                return null;

            TrackingResult tracking = new TrackingResult()
            {
                ID = (int)(long)row[CID.Name],
                Column = (int)(long)row[CColumn.Name],
                Row = (int)(long)row[CRow.Name],
                FieldIndex = (int)(long)row[CFieldIndex.Name],
                Name = (string)row[CName.Name],
                Data = TrackingObjects.FromBinary((byte[])row[CBinary.Name])

            };

            if (!(row[CZIndex.Name] is DBNull))
                tracking.ZIndex = (int)(long)row[CZIndex.Name];

            return tracking;
        }



        #endregion

        #region TableProcession

        /// <summary>
        /// ID is left out when not positive so the auto-increment column assigns one on insert, and
        /// ZIndex is left out when null. Binary is taken from the cache when BinaryFromTracking ran
        /// after the last Data assignment, otherwise data is serialized here, so Data must not be
        /// null.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> list = new List<IColumnValue>();
            if (this.ID > 0)
                list.Add(CID.ToColumnValue(this.id));
            list.Add(CColumn.ToColumnValue(this.column));
            list.Add(CRow.ToColumnValue(this.row));
            list.Add(CFieldIndex.ToColumnValue(this.fieldIndex));
            list.Add(CName.ToColumnValue(this.name));
            list.Add(CBinary.ToColumnValue(this.binary != null ? this.binary : this.data.ToBinary()));
            if (this.zIndex.HasValue)
                list.Add(CZIndex.ToColumnValue(this.zIndex));
            return list;
        }

        #endregion

        #region VoidObjectSection

        /// <summary>
        /// Appends each readable public instance property as Name=value followed by ", " and ends
        /// with the full type name, e.g. "ID=3, Column=1, Row=2, ...
        /// Welbetor.LS.PFAnalysis.Region.TrackingResult". Property order is whatever reflection
        /// returns, and Data is printed through its own ToString.
        /// </summary>
        public override string ToString()
        {
            var instanceType = GetType();
            StringBuilder builder = new StringBuilder();
            foreach (var item in (instanceType).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (item.CanRead)
                    builder.Append(item.Name + "=" + item.GetValue(this) + ", ");
            }
            builder.Append(instanceType.FullName);
            return builder.ToString();
        }

        #endregion
    }
}
