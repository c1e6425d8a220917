/*
 * Maps three kinds of analysis results (gate trees, link trees and region sets), plus field
 * locations, to SQLite rows and back, and gives tracking objects a fixed-size binary record.
 * GateResult, LinkResult and DetectResult have the same shape: an ID, a location ID, a name and a
 * payload that is stored as a byte blob. Their cached GetTableStructure defines the table,
 * GetInstance rebuilds objects from loaded rows, and GetColumnValue yields the values to write.
 * Location adds nullable time and Z coordinates, equality by ID or coordinates, and reading from a
 * DbDataReader. Location's GetTableStructure must run before GetColumnToIndexDic, which reads the
 * cached structure.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using Welbetor.LS.Utility;
using SQLite=Welbetor.LS.Utility.SQLite;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// One row of the GateResult table: a named GateTree attached to a location ID, with an
    /// optional cached serialized form of the tree.
    /// </summary>
    public class GateResult
    {
        public GateResult()
        {       
        }
        int id = 0;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        int locationID = 0;
        public int LocationID
        {
            get { return locationID; }
            set { locationID = value; }
        }
        string name = null;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Cache of data's serialized bytes; while it is null, GetColumnValue serializes data at
        /// write time instead.
        /// </summary>
        byte[] binary = null;
        GateTree data = null;
        public GateTree Data
        {
            get { return data; }
            // Assigning a new tree clears the cache, so a blob from the previous tree is never
            // written for the new one.
            set { data = value; binary = null; }
        }   
        /// <summary>
        /// Takes a snapshot of the current tree; if the tree is later changed in place, the stale
        /// bytes stay in use until ResetBinary or a new Data assignment clears them.
        /// </summary>
        internal void BinaryFromGate()
        {
            binary = data.ToBinary();
        }

        internal void ResetBinary()
        {
            binary = null;
        }
        public const string Table_Name = "GateResult";
        internal static readonly SQLite.ColumnDefine CID = new SQLite.ColumnDefine("ID", typeof(int));
        internal static readonly SQLite.ColumnDefine CLocationID = new SQLite.ColumnDefine("LocationID", typeof(int));
        internal static readonly SQLite.ColumnDefine CName = new SQLite.ColumnDefine("Name", typeof(string));
        internal static readonly SQLite.ColumnDefine CBinary = new SQLite.ColumnDefine("Binary", typeof(object));
        /// <summary>
        /// Shared per type and filled lazily by the first GetTableStructure call; later calls
        /// return this same instance.
        /// </summary>
        internal static SQLite.TableStructure tableStructure = null;
        /// <summary>
        /// The first call builds the schema: ID as the auto-increment primary key, then LocationID,
        /// Name and the Binary blob, plus one index on LocationID and one on LocationID with Name.
        /// The result is cached, so every later call returns the same object.
        /// </summary>
        internal static SQLite.TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }
            var ti = new SQLite.TableStructure() { TableName = Table_Name };

            // The ID column is set up field by field, not through the single-definition
            // constructor, so that it can be marked identity, auto-increment, non-null and primary
            // key.
            var cs = new SQLite.ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            ti.PrimaryKeyList.Add(cs);
            ti.ColumnDic.Add(CID.Name, cs);

            ti.ColumnDic.Add(CLocationID.Name, new SQLite.ColumnStructure(CLocationID));
            ti.ColumnDic.Add(CName.Name, new SQLite.ColumnStructure(CName));

            ti.ColumnDic.Add(CBinary.Name, new SQLite.ColumnStructure(CBinary));

            ti.IndexList.Add(new SQLite.IndexStructure("Index_Gate_Location", new string[] { CLocationID.Name }, false));
            ti.IndexList.Add(new SQLite.IndexStructure("Index_Gate_NameLoc", new string[] { CLocationID.Name, CName.Name }, false));
            tableStructure = ti;
            return tableStructure;
        }
        /// <summary>
        /// Returns an empty list, never null, for a null or empty table. Rows are split into index
        /// ranges and converted in parallel. Within one range the rows keep their order, but ranges
        /// append in whatever order they finish, so the list order need not follow the table order.
        /// </summary>
        internal static List<GateResult> GetInstance(DataTable table)
        {
            object lockObj = new object();
            List<GateResult> list = new List<GateResult>();
            if (table == null || table.Rows.Count == 0)
            {
                return list;
            }


            // Partitioner.Create(0, n) hands each worker a contiguous [Item1, Item2) block of row
            // indices, which costs less than one delegate call per row.
            Parallel.ForEach(Partitioner.Create(0, table.Rows.Count), (rowIndex, loopState) =>
            {
                for (int i = rowIndex.Item1; i < rowIndex.Item2; i++)
                {
                    var gr = GateResult.GetInstance(table.Rows[i]);
                    if (gr != null)
                    {
                        // List<T> is not safe for concurrent writes, so adds go one at a time
                        // under lockObj. Because the lock object is local, it only serializes the
                        // workers of this call.
                        lock (lockObj)
                        {
                            list.Add(gr);
                        }
                    }
                }
            });

            return list;
        }
        /// <summary>
        /// Returns null only for a null row. SQLite hands integers back as long, so each value is
        /// unboxed as long and then narrowed to int; unboxing straight to int would throw
        /// InvalidCastException. Name must be a string and Binary must be a byte[], or the cast
        /// throws. Assigning Data through the initializer leaves the blob cache empty.
        /// </summary>
        internal static GateResult GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            var d = new GateResult()
            {
              
                ID = (int)(long)row[CID.Name],
                LocationID = (int)(long)row[CLocationID.Name],
                Name = (string)row[CName.Name],
                Data = GateTree.FromBinary((byte[])row[CBinary.Name])
            };
            return d;
        }
        /// <summary>
        /// ID is included only when positive. A new object (ID 0) therefore lets the database
        /// assign the auto-increment key, while a loaded object writes its own ID. Example:
        /// LocationID 5, Name "g", ID 0 gives three values: LocationID, Name and Binary.
        /// </summary>
        internal List<SQLite.IColumnValue> GetColumnValue()
        {
            List<SQLite.IColumnValue> cvlist = new List<SQLite.IColumnValue>();
            if (ID > 0)
            {
                cvlist.Add(CID.ToColumnValue(this.id));
            }
            cvlist.Add(CLocationID.ToColumnValue(this.locationID));
            cvlist.Add(CName.ToColumnValue(this.name));
            // Uses the cached bytes when BinaryFromGate has filled them. Otherwise it serializes
            // the tree now without keeping the result, so repeated calls serialize each time.
            cvlist.Add(CBinary.ToColumnValue(binary != null ? binary : data.ToBinary()));
            return cvlist;
        }
        /// <summary>
        /// Lists every readable public property as Name=Value, then the type's full name, e.g.
        /// "ID=3, LocationID=1, Name=..., Data=..., Welbetor.LS.PFAnalysis.Region.GateResult".
        /// </summary>
        public override string ToString()
        {
            var ts = GetType();
            StringBuilder sb = new StringBuilder();
            // Reflection lists public instance properties in no guaranteed order, so the order of
            // the pairs in the text should not be relied on.
            foreach (var item in ts.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if(item.CanRead)
                {
                    // A null property value adds nothing after "=", because string concatenation
                    // treats null as empty.
                    sb.Append(item.Name + "=" + item.GetValue(this) +", ");
                }

            }
            sb.Append(ts.FullName);
            return sb.ToString();
        }
    }
    /// <summary>
    /// One row of the LinkResult table, holding a named LinkTrees payload for a location. Its
    /// storage layout and its load and save rules match GateResult, with its own table and index
    /// names.
    /// </summary>
    public class LinkResult
    {
        public LinkResult()
        {
        }
        int id = 0;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        int locationID = 0;
        public int LocationID
        {
            get { return locationID; }
            set { locationID = value; }
        }
        string name = null;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Serialized LinkTrees bytes, reused on write until Data is reassigned or ResetBinary
        /// runs.
        /// </summary>
        byte[] binary = null;
        LinkTrees data = null;
        public LinkTrees Data
        {
            get { return data; }
            set { data = value; binary = null; }
        }
        /// <summary>
        /// Snapshot of the current link trees; changes made to them in place afterwards are not
        /// seen until the cache is reset.
        /// </summary>
        internal void BinaryFromLink()
        {
            binary = data.ToBinary();
        }

        internal void ResetBinary()
        {
            binary = null;
        }
        public const string Table_Name = "LinkResult";
        internal static readonly SQLite.ColumnDefine CID = new SQLite.ColumnDefine("ID", typeof(int));
        internal static readonly SQLite.ColumnDefine CLocationID = new SQLite.ColumnDefine("LocationID", typeof(int));
        internal static readonly SQLite.ColumnDefine CName = new SQLite.ColumnDefine("Name", typeof(string));
        internal static readonly SQLite.ColumnDefine CBinary = new SQLite.ColumnDefine("Binary", typeof(object));
        internal static SQLite.TableStructure tableStructure = null;
        /// <summary>
        /// Same column set as GateResult: auto-increment ID key, LocationID, Name and Binary,
        /// indexed by location and by location with name.
        /// </summary>
        internal static SQLite.TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }
            var ti = new SQLite.TableStructure() { TableName = Table_Name };

            var cs = new SQLite.ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            ti.PrimaryKeyList.Add(cs);
            ti.ColumnDic.Add(CID.Name, cs);

            ti.ColumnDic.Add(CLocationID.Name, new SQLite.ColumnStructure(CLocationID));
            ti.ColumnDic.Add(CName.Name, new SQLite.ColumnStructure(CName));

            ti.ColumnDic.Add(CBinary.Name, new SQLite.ColumnStructure(CBinary));

            ti.IndexList.Add(new SQLite.IndexStructure("Index_Link_Location", new string[] { CLocationID.Name }, false));
            ti.IndexList.Add(new SQLite.IndexStructure("Index_Link_NameLoc", new string[] { CLocationID.Name, CName.Name }, false));
            tableStructure = ti;
            return tableStructure;
        }
        /// <summary>
        /// Parallel conversion into an unordered list; a null or empty table yields an empty list.
        /// </summary>
        internal static List<LinkResult> GetInstance(DataTable table)
        {
            object lockObj = new object();
            List<LinkResult> list = new List<LinkResult>();
            if (table == null || table.Rows.Count == 0)
            {
                return list;
            }


            Parallel.ForEach(Partitioner.Create(0, table.Rows.Count), (rowIndex, loopState) =>
            {
                for (int i = rowIndex.Item1; i < rowIndex.Item2; i++)
                {
                    var lr = LinkResult.GetInstance(table.Rows[i]);
                    if (lr != null)
                    {
                        // Adds from concurrent range workers are serialized on a lock local to
                        // this call.
                        lock (lockObj)
                        {
                            list.Add(lr);
                        }
                    }
                }
            });

            return list;
        }
        /// <summary>
        /// Integer columns arrive as long and are unboxed as long before narrowing to int; the blob
        /// is turned back into LinkTrees.
        /// </summary>
        internal static LinkResult GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            var d = new LinkResult()
            {

                ID = (int)(long)row[CID.Name],
                LocationID = (int)(long)row[CLocationID.Name],
                Name = (string)row[CName.Name],
                Data = LinkTrees.FromBinary((byte[])row[CBinary.Name])
            };
            return d;
        }
        /// <summary>
        /// The ID is sent only when it is positive, so an unsaved row gets a database-assigned key.
        /// The blob comes from the cache, or from fresh serialization when the cache is empty.
        /// </summary>
        internal List<SQLite.IColumnValue> GetColumnValue()
        {
            List<SQLite.IColumnValue> cvlist = new List<SQLite.IColumnValue>();
            if (ID > 0)
            {
                cvlist.Add(CID.ToColumnValue(this.id));
            }
            cvlist.Add(CLocationID.ToColumnValue(this.locationID));
            cvlist.Add(CName.ToColumnValue(this.name));
            cvlist.Add(CBinary.ToColumnValue(binary != null ? binary : data.ToBinary()));
            return cvlist;
        }
        public override string ToString()
        {
            var ts = GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var item in ts.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (item.CanRead)
                {
                    sb.Append(item.Name + "=" + item.GetValue(this) + ", ");
                }

            }
            sb.Append(ts.FullName);
            return sb.ToString();
        }
    }

    /// <summary>
    /// One row of the DetectResult table, holding a named YRegions payload for a location, with the
    /// same load and save rules as the other result classes.
    /// </summary>
    public class DetectResult
    {
        public DetectResult()
        {
        }
        int id = 0;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        int locationID = 0;
        public int LocationID
        {
            get { return locationID; }
            set { locationID = value; }
        }
        string name = null;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Serialized YRegions bytes, cleared whenever Data is assigned.
        /// </summary>
        byte[] binary = null;
        YRegions data = null;
        public YRegions Data
        {
            get { return data; }
            set { data = value; binary = null; }
        }
        /// <summary>
        /// Snapshot of the current regions, used by GetColumnValue until it is reset.
        /// </summary>
        internal void BinaryFromRegion()
        {
            binary = data.ToBinary();
        }

        internal void ResetBinary()
        {
            binary = null;
        }
        public const string Table_Name = "DetectResult";
        internal static readonly SQLite.ColumnDefine CID = new SQLite.ColumnDefine("ID", typeof(int));
        internal static readonly SQLite.ColumnDefine CLocationID = new SQLite.ColumnDefine("LocationID", typeof(int));
        internal static readonly SQLite.ColumnDefine CName = new SQLite.ColumnDefine("Name", typeof(string));
        internal static readonly SQLite.ColumnDefine CBinary = new SQLite.ColumnDefine("Binary", typeof(object));
        internal static SQLite.TableStructure tableStructure = null;
        /// <summary>
        /// Builds and caches the DetectResult schema. Unlike the gate and link tables, it has only
        /// one index, on LocationID, and none on location with name.
        /// </summary>
        internal static SQLite.TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }
            var ti = new SQLite.TableStructure() { TableName = Table_Name };

            var cs = new SQLite.ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            ti.PrimaryKeyList.Add(cs);
            ti.ColumnDic.Add(CID.Name, cs);

            ti.ColumnDic.Add(CLocationID.Name, new SQLite.ColumnStructure(CLocationID));
            ti.ColumnDic.Add(CName.Name, new SQLite.ColumnStructure(CName));

            ti.ColumnDic.Add(CBinary.Name, new SQLite.ColumnStructure(CBinary));

            ti.IndexList.Add(new SQLite.IndexStructure("Index_Detect_Location", new string[] { CLocationID.Name }, false));

            tableStructure = ti;
            return tableStructure;
        }
        /// <summary>
        /// Rows are converted in parallel ranges; the result order depends on when each range
        /// finishes, and a null or empty table yields an empty list.
        /// </summary>
        internal static List<DetectResult> GetInstance(DataTable table)
        {
            object lockObj = new object();
            List<DetectResult> list = new List<DetectResult>();
            if (table == null || table.Rows.Count == 0)
            {
                return list;
            }


            Parallel.ForEach(Partitioner.Create(0, table.Rows.Count), (rowIndex, loopState) =>
            {
                for (int i = rowIndex.Item1; i < rowIndex.Item2; i++)
                {
                    var lr = DetectResult.GetInstance(table.Rows[i]);
                    if (lr != null)
                    {
                        lock (lockObj)
                        {
                            list.Add(lr);
                        }
                    }
                }
            });

            return list;
        }
        /// <summary>
        /// Null row gives null. Otherwise the long-typed integer columns are narrowed to int and
        /// the blob is rebuilt as YRegions.
        /// </summary>
        internal static DetectResult GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            var d = new DetectResult()
            {

                ID = (int)(long)row[CID.Name],
                LocationID = (int)(long)row[CLocationID.Name],
                Name = (string)row[CName.Name],
                Data = YRegions.FromBinary((byte[])row[CBinary.Name])
            };
            return d;
        }
        /// <summary>
        /// A positive ID is written, so an existing row keeps its key; a zero ID is left out so the
        /// database assigns one.
        /// </summary>
        internal List<SQLite.IColumnValue> GetColumnValue()
        {
            List<SQLite.IColumnValue> cvlist = new List<SQLite.IColumnValue>();
            if (ID > 0)
            {
                cvlist.Add(CID.ToColumnValue(this.id));
            }
            cvlist.Add(CLocationID.ToColumnValue(this.locationID));
            cvlist.Add(CName.ToColumnValue(this.name));
            cvlist.Add(CBinary.ToColumnValue(binary != null ? binary : data.ToBinary()));
            return cvlist;
        }
        public override string ToString()
        {
            var ts = GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var item in ts.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (item.CanRead)
                {
                    sb.Append(item.Name + "=" + item.GetValue(this) + ", ");
                }

            }
            sb.Append(ts.FullName);
            return sb.ToString();
        }
    }
    /// <summary>
    /// A position in the analysed data: column, row and field index, plus an optional time point
    /// and Z index. It is stored in the Location table and compared by ID or by coordinates.
    /// </summary>
    public class Location : IEquatable<Location>
    {
        public Location()
        {
        }
        int id = 0;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        int column = 0;
        public int Column
        {
            get { return column; }
            set { column = value; }
        }

        int row = 0;
        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        int fieldIndex = 0;
        public int FieldIndex
        {
            get { return fieldIndex; }
            set { fieldIndex = value; }
        }

        /// <summary>
        /// Null means the location has no time coordinate; it is stored as a database NULL.
        /// </summary>
        int? timePoint = null;
        public int? TimePoint
        {
            get { return timePoint; }
            set { timePoint = value; }
        }

        /// <summary>
        /// Null means no Z coordinate, read from and written as a database NULL.
        /// </summary>
        int? zIndex = null;
        public int? ZIndex
        {
            get { return zIndex; }
            set { zIndex = value; }
        }

        /// <summary>
        /// XOR of the coordinates; the ID is not used. For int values GetHashCode is the value
        /// itself, so Column 1, Row 2, FieldIndex 3 hashes to 1^2^3 = 0. A null TimePoint or ZIndex
        /// adds nothing to the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int re = column.GetHashCode() ^ row.GetHashCode() ^ fieldIndex;
            if (timePoint.HasValue)
            {
                re = re ^ timePoint.GetHashCode();
            }
            if (zIndex.HasValue)
            {
                re = re ^ zIndex.GetHashCode();
            }
            return re;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a Location, null included, compares unequal.
            return obj is Location && Equals((Location)obj);
        }
        /// <summary>
        /// Two locations match when this one has a non-zero ID equal to the other's ID, whatever
        /// their coordinates. Otherwise every coordinate must match, where null equals only null.
        /// Example: ID 0 (1,1,0) equals ID 7 (1,1,0) through the coordinate check, since an ID of 0
        /// never matches.
        /// </summary>
        public bool Equals(Location other)
        {
            if (this.id != 0 && this.id == other.id)
            {             
                    return true;            
            }

            if (this.column == other.column && this.row == other.row && this.fieldIndex == other.fieldIndex
                && this.timePoint == other.timePoint && this.zIndex == other.zIndex)
            {
                return true;
            }
            return false;
        }
        public const string Table_Name = "Location";
        internal static readonly SQLite.ColumnDefine CID = new SQLite.ColumnDefine("ID", typeof(int));
        internal static readonly SQLite.ColumnDefine CColumn = new SQLite.ColumnDefine("Column", typeof(int));
        internal static readonly SQLite.ColumnDefine CRow = new SQLite.ColumnDefine("Row", typeof(int));
        internal static readonly SQLite.ColumnDefine CFieldIndex = new SQLite.ColumnDefine("FieldIndex", typeof(int));
        internal static readonly SQLite.ColumnDefine CTimePoint = new SQLite.ColumnDefine("TimePoint", "Timepoint", typeof(int));
        internal static readonly SQLite.ColumnDefine CZIndex = new SQLite.ColumnDefine("ZIndex", typeof(int));

        internal static SQLite.TableStructure tableStructure = null;
        /// <summary>
        /// Builds and caches the Location schema: auto-increment ID key, Column, Row, FieldIndex,
        /// then TimePoint and ZIndex, which loading treats as possibly DBNull. A single index
        /// covers Column, Row and FieldIndex in that order.
        /// </summary>
        internal static SQLite.TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }
            var ti = new SQLite.TableStructure() { TableName = Table_Name };

            var cs = new SQLite.ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            ti.PrimaryKeyList.Add(cs);
            ti.ColumnDic.Add(CID.Name, cs);

            ti.ColumnDic.Add(CColumn.Name, new SQLite.ColumnStructure(CColumn));
            ti.ColumnDic.Add(CRow.Name, new SQLite.ColumnStructure(CRow));
            ti.ColumnDic.Add(CFieldIndex.Name, new SQLite.ColumnStructure(CFieldIndex));

            ti.ColumnDic.Add(CTimePoint.Name, new SQLite.ColumnStructure(CTimePoint, true));
            ti.ColumnDic.Add(CZIndex.Name, new SQLite.ColumnStructure(CZIndex, true));

            ti.IndexList.Add(new SQLite.IndexStructure("Index_Location_Field", new string[] { CColumn.Name, CRow.Name, CFieldIndex.Name }, false));
            tableStructure = ti;
            return tableStructure;
        }

        /// <summary>
        /// Converts rows one after another, so the list keeps the table's row order; a null table
        /// yields an empty list.
        /// </summary>
        internal static List<Location> GetInstance(DataTable table)
        {
            List<Location> list = new List<Location>();
            if (table == null)
            {
                return list;
            }
            foreach (var item in table.Rows)
            {
                var r = GetInstance((DataRow)item);
                if (r != null)
                {
                    list.Add(r);
                }
            }

            return list;
        }
        /// <summary>
        /// Integer columns are unboxed as long, then narrowed to int. TimePoint and ZIndex stay
        /// null when the column holds DBNull.
        /// </summary>
        internal static Location GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            var d = new Location()
            {               
                ID = (int)(long)row[CID.Name],
                Column = (int)(long)row[CColumn.Name],
                Row = (int)(long)row[CRow.Name],
                FieldIndex = (int)(long)row[CFieldIndex.Name]
            };
            if (!(row[CTimePoint.Name] is DBNull))
            {
                d.TimePoint = (int)(long)row[CTimePoint.Name];
            }
            if (!(row[CZIndex.Name] is DBNull))
            {
                d.ZIndex = (int)(long)row[CZIndex.Name];
            }
            return d;
        }
        /// <summary>
        /// Builds the column-to-ordinal map once, then copies each row into an array and converts
        /// it. It reads until the reader is exhausted and leaves closing the reader to the caller.
        /// </summary>
        internal static List<Location> GetInstance(DbDataReader reader)
        {
            List<Location> list = new List<Location>();
            if (reader == null)
            {
                return list;
            }

            var dic = GetColumnToIndexDic(reader);
            while (reader.Read())
            {
                // The array is sized to the reader's field count, so every mapped ordinal has a
                // slot even when the result set holds extra columns.
                object[] rowValues = new object[reader.FieldCount];
                reader.GetValues(rowValues);
                var lo = GetInstance(rowValues, dic);
                if (lo != null)
                {
                    list.Add(lo);
                }
            }
            return list;
        }
        /// <summary>
        /// Looks up each column's position by name through the map, so a column that is missing
        /// from it throws KeyNotFoundException. TimePoint and ZIndex stay null for both DBNull and
        /// a null array entry.
        /// </summary>
        internal static Location GetInstance(Object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            var d = new Location()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                Column = (int)(long)values[columnToIndexDic[CColumn.Name]],
                Row = (int)(long)values[columnToIndexDic[CRow.Name]],
                FieldIndex = (int)(long)values[columnToIndexDic[CFieldIndex.Name]]
            };
            var timePointValue = values[columnToIndexDic[CTimePoint.Name]];
            if (!(timePointValue is DBNull) && timePointValue != null)
            {
                d.TimePoint = (int)(long)timePointValue;
            }
            var zIndexValue = values[columnToIndexDic[CZIndex.Name]];
            if (!(zIndexValue is DBNull) && zIndexValue != null)
            {
                d.ZIndex = (int)(long)zIndexValue;
            }
            return d;
        }


        /// <summary>
        /// Maps each schema column name to its ordinal in the reader's result set. It reads the
        /// cached tableStructure directly, so GetTableStructure must have run before this is
        /// called. Only non-negative ordinals are kept.
        /// </summary>
        public static Dictionary<string, int> GetColumnToIndexDic(DbDataReader reader)
        {
            Dictionary<string, int> re = new Dictionary<string, int>();
            foreach (var item in tableStructure.ColumnDic.Values)
            {
                int index = reader.GetOrdinal(item.ColumnName);
                if (index > -1)
                {
                    re.Add(item.ColumnName, index);
                }
            }
            return re;
        }

        /// <summary>
        /// ID is included only when positive. TimePoint and ZIndex are included only when set, so
        /// an insert without them leaves those columns to the database default.
        /// </summary>
        internal List<SQLite.IColumnValue> GetColumnValue()
        {
            List<SQLite.IColumnValue> cvlist = new List<SQLite.IColumnValue>();
            if (ID > 0)
            {
                cvlist.Add(CID.ToColumnValue(this.id));
            }
            cvlist.Add(CColumn.ToColumnValue(this.column));
            cvlist.Add(CRow.ToColumnValue(this.row));
            cvlist.Add(CFieldIndex.ToColumnValue(this.fieldIndex));
            if (timePoint.HasValue)
            {
                cvlist.Add(CTimePoint.ToColumnValue(this.timePoint));
            }
            if (zIndex.HasValue)
            {
                cvlist.Add(CZIndex.ToColumnValue(this.zIndex));
            }

            return cvlist;
        }

        /// <summary>
        /// Lists each readable public property as Name=Value, then the type's full name; a null
        /// TimePoint or ZIndex appears with nothing after "=".
        /// </summary>
        public override string ToString()
        {
            var ts = GetType();
            StringBuilder sb = new StringBuilder();
            foreach (var item in ts.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (item.CanRead)
                {
                    sb.Append(item.Name + "=" + item.GetValue(this) + ", ");
                }

            }           
            sb.Append(ts.FullName);
            return sb.ToString();
        }
    }
    /// <summary>
    /// State of one tracked object at one time point: the link-tree ID, the center coordinates and
    /// a feature-data ID, with a fixed 44-byte binary form.
    /// </summary>
    public class TrackingTimeObject
    {
        int timePoint = 0;
        public int TimePoint
        {
            get { return timePoint; }
            set { timePoint = value; }
        }

        long linkTreeID = 0;
        public long LinkTreeID
        {
            get { return linkTreeID; }
            set { linkTreeID = value; }
        }
       
        double centerX;
        public double CenterX
        {
            get { return centerX; }
            set { centerX = value; }
        }
        double centerY;
        public double CenterY
        {
            get { return centerY; }
            set { centerY = value; }
        }
        double centerZ;
        public double CenterZ
        {
            get { return centerZ; }
            set { centerZ = value; }
        }
        long featureDataID;
        public long FeatureDataID
        {
            get { return featureDataID; }
            set { featureDataID = value; }
        }

        /// <summary>
        /// FeatureDataID is left out of this text even though it is part of the binary record.
        /// </summary>
        public override string ToString()
        {
            return "Timepoint:" + timePoint + ", LinkTreeID:" + linkTreeID +
                ", X:" + centerX + ", Y:" + centerY + ", Z:" + centerZ;
        }

        /// <summary>
        /// Reads one record in this order: int32 time point, int64 link-tree ID, three doubles for
        /// X, Y and Z, and int64 feature ID, 4 + 8 + 24 + 8 = 44 bytes. The reader is opened with
        /// leaveOpen true, so disposing it leaves the stream open and positioned after the record,
        /// ready for the next one. A short stream throws EndOfStreamException.
        /// </summary>
        internal static TrackingTimeObject GetInstanceFromBinary(System.IO.Stream stream, Encoding encoding)
        {
            TrackingTimeObject track = new TrackingTimeObject();

            System.IO.BinaryReader stmReader = new System.IO.BinaryReader(stream, encoding, true);
          
            track.TimePoint = stmReader.ReadInt32();
            track.LinkTreeID = stmReader.ReadInt64();
            track.CenterX = stmReader.ReadDouble();
            track.CenterY = stmReader.ReadDouble();
            track.CenterZ = stmReader.ReadDouble();
            track.FeatureDataID = stmReader.ReadInt64();

            stmReader.Dispose();
            return track;
        }

        internal void SetStream(System.IO.Stream stream, Encoding encoding)
        {
            // leaveOpen is true, so disposing the writer below flushes it but leaves the caller's
            // stream open for further records.
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream, encoding, true);

            // Write(byte[]) emits the raw bytes with no length prefix, so the six fields form the
            // same 44-byte sequence that GetInstanceFromBinary reads, in the same order.
            writer.Write(BitConverter.GetBytes(this.timePoint));
            writer.Write(BitConverter.GetBytes(this.linkTreeID));
            writer.Write(BitConverter.GetBytes(this.CenterX));
            writer.Write(BitConverter.GetBytes(this.centerY));
            writer.Write(BitConverter.GetBytes(this.centerZ));
            writer.Write(BitConverter.GetBytes(this.featureDataID));
            // Pushes buffered bytes to the stream before the writer is released, so they are in
            // the stream when this method returns.
            writer.Flush();

            writer.Dispose();
        }
    }
}
