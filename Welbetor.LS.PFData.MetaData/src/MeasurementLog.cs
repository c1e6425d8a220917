/*
 * Maps measurement log entries between a SQLite table and objects. Static column definitions
 * describe each column once, GetTableStructure builds and caches the table schema from them, the
 * GetInstance overloads turn DataTable rows or DbDataReader records into MeasurementLog objects,
 * and GetColumnValue turns an object back into column values for writing. Reading and writing use
 * the same encodings: Time is stored as a string and parsed with DateTimeOffset.Parse, Type is
 * stored as the LogType name, and a missing WellID is stored as 0. The reader overload finds
 * columns through the cached schema field, so GetTableStructure must run before it. Equality and
 * hashing use only ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using System.Reflection;

namespace Welbetor.LS.PFData.MetaData
{
    public class MeasurementLog : IEquatable<MeasurementLog>
    {
        /// <summary>
        /// Column definitions shared by the schema builder, both readers and GetColumnValue, so a
        /// column name changed here changes it everywhere in this class.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CTime = new ColumnDefine("Time", typeof(DateTimeOffset));
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(string));
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        internal static readonly ColumnDefine CBlockID = new ColumnDefine("BlockID", typeof(int));
        internal static readonly ColumnDefine CFieldIndex = new ColumnDefine("FieldIndex", typeof(int));
        internal static readonly ColumnDefine CAreaIndex = new ColumnDefine("AreaIndex", typeof(int));
        /// <summary>
        /// The only definition given two name strings; readers and the schema key it by
        /// CTimePoint.Name.
        /// </summary>
        internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(int));
        internal static readonly ColumnDefine CZIndex = new ColumnDefine("ZIndex", typeof(int));
        internal static readonly ColumnDefine CCh = new ColumnDefine("Ch", typeof(int));
        internal static readonly ColumnDefine CX = new ColumnDefine("X", typeof(double));
        internal static readonly ColumnDefine CY = new ColumnDefine("Y", typeof(double));
        internal static readonly ColumnDefine CZ = new ColumnDefine("Z", typeof(double));
        internal static readonly ColumnDefine CMessage = new ColumnDefine("Message", typeof(string));
        internal static readonly ColumnDefine CDetailMessage = new ColumnDefine("DetailMessage", typeof(string));
        public const string Table_Name = "MeasurementLog";


        int id;
        DateTimeOffset time;
        LogType type;
        /// <summary>
        /// Nullable fields mirror the optional columns; null means the column held DBNull on read
        /// and is left out of GetColumnValue on write.
        /// </summary>
        int? wellID;
        int? blockID;
        int? fieldIndex;
        int? areaIndex;
        int? timePoint;
        int? zIndex;
        int? ch;
        double? x;
        double? y;
        double? z;
        string message;
        string detailmessage;
        /// <summary>
        /// Not read or written by any column mapping in this class; GetInstance leaves it null.
        /// </summary>
        Well well;

        public int ID 
        {
            get { return id; }
            set { id = value; }
        }
        public DateTimeOffset Time 
        {
            get { return time; }
            set { time = value; }
        }
        public LogType Type 
        {
            get { return type; }
            set { type = value; }
        }
        public int? WellID 
        {
            get { return wellID; }
            set { wellID = value; }
        }

        public int? BlockID 
        {
            get { return blockID; }
            set { blockID = value; }
        }

        public int? FieldIndex 
        {
            get { return fieldIndex; }
            set { fieldIndex = value; }
        }

        public int? AreaIndex 
        {
            get { return areaIndex; }
            set { areaIndex = value; }
        }

        public int? TimePoint 
        {
            get { return timePoint; }
            set { timePoint = value; }
        }
        public int? ZIndex 
        {
            get { return zIndex; }
            set { zIndex = value; }
        }
        public int? Ch 
        {
            get { return ch; }
            set { ch = value; }
        }
        public double? X 
        {
            get { return x; }
            set { x = value; }
        }
        public double? Y 
        {
            get { return y; }
            set { y = value; }
        }
        public double? Z 
        {
            get { return z; }
            set { z = value; }
        }
        public  string Message
        {
            get { return message; }
            set { message = value; }
        }
        public string  DetailMessage
        {
            get { return detailmessage; }
            set { detailmessage = value; }
        }

        public Well Well 
        {
            get { return well;}
            // Only code in this assembly can attach the Well.
            internal set { well = value; }
        }

        /// <summary>
        /// Schema cache filled by the first GetTableStructure call and returned unchanged
        /// afterwards; GetInstance(DbDataReader) reads this field directly.
        /// </summary>
        internal static TableStructure tableStructure;
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            // The table name comes from Table_Name, and every key in ColumnDic is a
            // ColumnDefine.Name, which the readers later use to find each value.
            TableStructure t = new TableStructure() { TableName = Table_Name };
            ColumnStructure primary = new ColumnStructure ()
            {
                ColumnName = CID.Name, 
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true, 
                IsIdentity = true, 
                IsNullValue = false, 
                IsPrimaryKey = true,
            };
            // The same ColumnStructure instance is registered as the primary key and as the ID
            // column.
            t.PrimaryKeyList.Add (primary);
            t.ColumnDic.Add (CID.Name, primary);

            t.ColumnDic.Add (CTime.Name, new ColumnStructure (CTime));
            t.ColumnDic.Add (CType.Name, new ColumnStructure (CType));
            t.ColumnDic.Add (CWellID.Name, new ColumnStructure (CWellID));
            // The columns built with a second argument of true are exactly the ones both readers
            // test for DBNull; Time, Type, WellID and Message are cast directly, so a database
            // null there makes the cast throw.
            t.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID, true));
            t.ColumnDic.Add(CFieldIndex.Name, new ColumnStructure(CFieldIndex, true));
            t.ColumnDic.Add(CAreaIndex.Name, new ColumnStructure(CAreaIndex, true));
            t.ColumnDic.Add(CTimePoint.Name, new ColumnStructure(CTimePoint, true));
            t.ColumnDic.Add(CZIndex.Name, new ColumnStructure(CZIndex, true));
            t.ColumnDic.Add(CCh.Name, new ColumnStructure(CCh, true));
            t.ColumnDic.Add(CX.Name, new ColumnStructure(CX, true));
            t.ColumnDic.Add(CY.Name, new ColumnStructure(CY, true));
            t.ColumnDic.Add(CZ.Name, new ColumnStructure(CZ, true));
            t.ColumnDic.Add(CMessage.Name, new ColumnStructure(CMessage));
            t.ColumnDic.Add(CDetailMessage.Name, new ColumnStructure(CDetailMessage, true));

            // Two indexes, over Type and over WellID.
            t.IndexList.Add(new IndexStructure("Index_MeasurementLog_Type", CType.Name, false));
            t.IndexList.Add(new IndexStructure("Index_MeasurementLog_Well", CWellID.Name, false));
            
            tableStructure = t;
            return t;
        }

        /// <summary>
        /// Converts every row of the table in order; a null table yields an empty list rather than
        /// null.
        /// </summary>
        internal static List<MeasurementLog> GetInstance(DataTable table)
        {
            List<MeasurementLog> list = new List<MeasurementLog>();

            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                MeasurementLog app = GetInstance(row);
                if (app != null)
                {
                    list.Add(app);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds one log from a row with the columns named by the C* definitions; a null row
        /// yields null, which the list overload skips.
        /// </summary>
        internal static MeasurementLog GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // SQLite integers arrive boxed as long, and an unboxing cast must match the boxed type
            // exactly, so each integer is unboxed as long before narrowing to int.
            MeasurementLog multipoint = new MeasurementLog()
            {
                ID = (int)(long)row[CID.Name],
                Time = DateTimeOffset.Parse((string)row[CTime.Name]),
            };
            // Enum.Parse needs the stored text to match a LogType member name, as written by
            // GetColumnValue; any other text throws.
            multipoint.Type = (LogType)Enum.Parse(typeof(LogType), (string)row[CType.Name]);
            // 0 in WellID stands for no well: a stored 0 becomes null, any other value such as 7
            // becomes 7.
            multipoint.WellID = ((long)row[CWellID.Name] == 0) ? (int?)null : (int)(long)row[CWellID.Name];
            multipoint.Message = (string)row[CMessage.Name];

            // Each optional column is assigned only when it is not DBNull, so the property
            // otherwise keeps its default of null.
            if (!(row[CBlockID.Name] is DBNull))
            {
                multipoint.BlockID = (int)(long)row[CBlockID.Name];
            }

            if (!(row[CFieldIndex.Name] is DBNull))
            {
                multipoint.FieldIndex = (int)(long)row[CFieldIndex.Name];
            }

            if (!(row[CAreaIndex.Name] is DBNull))
            {
                multipoint.AreaIndex = (int)(long)row[CAreaIndex.Name];
            }

            if (!(row[CTimePoint.Name] is DBNull))
            {
                multipoint.TimePoint = (int)(long)row[CTimePoint.Name];
            }

            if (!(row[CZIndex.Name] is DBNull))
            {
                multipoint.ZIndex = (int)(long)row[CZIndex.Name];
            }

            if (!(row[CCh.Name] is DBNull))
            {
                multipoint.Ch = (int)(long)row[CCh.Name];
            }

            if (!(row[CX.Name] is DBNull))
            {
                multipoint.X = (double)row[CX.Name];
            }

            if (!(row[CY.Name] is DBNull))
            {
                multipoint.Y = (double)row[CY.Name];
            }

            if (!(row[CZ.Name] is DBNull))
            {
                multipoint.Z = (double)row[CZ.Name];
            }

            if (!(row[CDetailMessage.Name] is DBNull))
            {
                multipoint.DetailMessage = (string)row[CDetailMessage.Name];
            }

            return multipoint;
        }

        /// <summary>
        /// Streams the reader to the end, building one log per record; a null reader yields an
        /// empty list.
        /// </summary>
        internal static List<MeasurementLog> GetInstance(DbDataReader reader)
        {
            List<MeasurementLog> list = new List<MeasurementLog>();

            if (reader == null)
            {
                return list;
            }

            // Passes the cached tableStructure field, not GetTableStructure(), so the cache must
            // already be filled for the column-to-index map to be built from the schema.
            Dictionary<string, int> columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                // A fresh array per record, sized to the map's entry count, receives the record's
                // values in reader order.
                Object[] values = new Object[columnToIndexDic.Count];
                reader.GetValues(values);
                MeasurementLog app = GetInstance(values, columnToIndexDic);
                if (app != null)
                {
                    list.Add(app);
                }
            }

            return list;
        }

        /// <summary>
        /// Same mapping as the DataRow overload, but each value is located through the
        /// column-name-to-position map.
        /// </summary>
        internal static MeasurementLog GetInstance(Object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }

            MeasurementLog multipoint = new MeasurementLog()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                Time = DateTimeOffset.Parse((string)values[columnToIndexDic[CTime.Name]]),
            };
            multipoint.Type = (LogType)Enum.Parse(typeof(LogType), (string)values[columnToIndexDic[CType.Name]]);
            // Same 0-means-no-well rule as the DataRow overload.
            multipoint.WellID = ((long)values[columnToIndexDic[CWellID.Name]] == 0) ? (int?)null : (int)(long)values[columnToIndexDic[CWellID.Name]];
            multipoint.Message = (string)values[columnToIndexDic[CMessage.Name]];

            // Tests null as well as DBNull, so an array slot left empty is treated like a database
            // null.
            Object v;
            v = values[columnToIndexDic[CBlockID.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.BlockID = (int)(long)v;
            }
            v = values[columnToIndexDic[CFieldIndex.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.FieldIndex = (int)(long)v;
            }
            v = values[columnToIndexDic[CAreaIndex.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.AreaIndex = (int)(long)v;
            }
            v = values[columnToIndexDic[CTimePoint.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.TimePoint = (int)(long)v;
            }
            v = values[columnToIndexDic[CZIndex.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.ZIndex = (int)(long)v;
            }
            v = values[columnToIndexDic[CCh.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Ch = (int)(long)v;
            }
            v = values[columnToIndexDic[CX.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.X = (double)v;
            }
            v = values[columnToIndexDic[CY.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Y = (double)v;
            }
            v = values[columnToIndexDic[CZ.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Z = (double)v;
            }
            v = values[columnToIndexDic[CDetailMessage.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.DetailMessage = (string)v;
            }
            return multipoint;
        }

        /// <summary>
        /// Builds the column values to write; optional fields that are null produce no entry, while
        /// Time, Type, WellID and Message always produce one.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> columnValues = new List<IColumnValue>();
            // An ID of 0 or less supplies no ID column, leaving it to the auto-increment primary
            // key declared in GetTableStructure.
            if (this.ID > 0)
            {
                columnValues.Add(CID.ToColumnValue(id));
            }
            columnValues.Add(CTime.ToColumnValue(time));
            columnValues.Add(CType.ToColumnValue(type.ToString()));
            // Null is written as 0, which the readers turn back into null; a WellID explicitly set
            // to 0 therefore also reads back as null.
            columnValues.Add(CWellID.ToColumnValue(wellID.HasValue ? wellID.Value : 0));
            columnValues.Add(CMessage.ToColumnValue(message));
            if (this.blockID != null)
            {
                columnValues.Add(CBlockID.ToColumnValue(blockID));
            }
            if (this.fieldIndex != null)
            {
                columnValues.Add(CFieldIndex.ToColumnValue(fieldIndex));
            }
            if (this.areaIndex != null)
            {
                columnValues.Add(CAreaIndex.ToColumnValue(areaIndex));
            }
            if (this.timePoint != null)
            {
                columnValues.Add(CTimePoint.ToColumnValue(timePoint));
            }
            if (this.zIndex != null)
            {
                columnValues.Add(CZIndex.ToColumnValue(zIndex));
            }
            if (this.ch != null)
            {
                columnValues.Add(CCh.ToColumnValue(ch));
            }
            if (this.x != null)
            {
                columnValues.Add(CX.ToColumnValue(x));
            }
            if (this.y != null)
            {
                columnValues.Add(CY.ToColumnValue(y));
            }
            if (this.z != null)
            {
                columnValues.Add(CZ.ToColumnValue(z));
            }
            if (this.detailmessage != null)
            {
                columnValues.Add(CDetailMessage.ToColumnValue(detailmessage));
            }
            return columnValues;
        }
        /// <summary>
        /// Lists every readable public instance property as Name=value pairs by reflection, then
        /// the type's full name, so a new property appears without edits; null values print as
        /// empty text after the equals sign.
        /// </summary>
        public override string ToString()
        {
            Type type = this.GetType();

            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo info in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.CanRead)
                {
                    sb.Append(info.Name + "=" + info.GetValue(this) + ", ");
                }
            }

            sb.Append(type.FullName);
            return sb.ToString();
        }
        #region Equals and HashCode override

        /// <summary>
        /// Hashes only ID, matching Equals, so logs with the same ID land in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Any object that is not a MeasurementLog, including null, is unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return obj is MeasurementLog && this.Equals ((MeasurementLog)obj);
        }

        /// <summary>
        /// Compares only ID, so two unsaved logs that both still have ID 0 count as equal.
        /// </summary>
        public bool Equals(MeasurementLog other)
        {
            return this.ID == other.ID;
        }

        #endregion
    }
}
