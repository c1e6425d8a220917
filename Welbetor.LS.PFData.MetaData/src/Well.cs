/*
 * Maps well-plate metadata between objects and database tables read through ADO.NET. Well is
 * stored as one row per well, with one column per field. SampleContainer and MetaDBInfo are stored
 * as Name/Type/Value rows, one per property, and are read back by passing each stored value to a
 * private setter named after the key plus DB. Each class's GetTableStructure builds its schema
 * once and caches it in a static field, and the reader-based Well loader reads that field
 * directly, so the schema must be built first. GetColumnValue and GetDBInsertValue leave out
 * optional values that were never set, so the getters' defaults apply when the data is read back,
 * and SampleContainer loads its wells lazily through a delegate and gives any well lacking a
 * medium or refractive index its own values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// One row of the Well table: a grid position plus optional location and medium values. The
    /// nullable backing fields record whether a value was ever set, which GetColumnValue relies on
    /// to leave unset columns out, while the public getters hide that by returning defaults.
    /// </summary>
    public class Well : IEquatable<Well>
    {
        private int id;        
        private int column;

        private int row;

        /// <summary>
        /// Null means no location was loaded or set; LocationX then reads 0, so through the
        /// property a well at 0 and a well with no location look the same.
        /// </summary>
        private double? locationX;

        private double? locationY;

        private string medium;

        /// <summary>
        /// Stays null when the row has no value; SampleContainer.WellList later fills it from the
        /// container's refractive index.
        /// </summary>
        private double? mediumRefractiveIndex;

        public const string Table_Name = "Well";


        public int ID { get => id; set => id = value; }
        public int Column { get => column; set => column = value; }
        public int Row { get => row; set => row = value; }

        /// <summary>
        /// Setting any value, including 0, makes the backing field non-null, so GetColumnValue will
        /// then write the column.
        /// </summary>
        public double LocationX
        {
            get           {   return locationX ?? 0;            }
            set           {   locationX = value;           }
        }

        public double LocationY
        {
            get { return locationY ?? 0; }
            set { locationY = value; }
        }

        public string Medium { get => medium; set => medium = value; }


        public double? MediumRefractiveIndex { get => mediumRefractiveIndex; set => mediumRefractiveIndex = value; }

        /// <summary>
        /// Uses only Column and Row, matching Equals. Because the parts are XORed, mirrored
        /// positions share a hash: column 2, row 3 and column 3, row 2 both give 2 ^ 3 = 1, since
        /// an int hashes to itself.
        /// </summary>
        public override int GetHashCode()
        {
            return ((Column.GetHashCode() ^ Row.GetHashCode()));
        }


        /// <summary>
        /// Any non-Well object, including null, gives false before the typed overload is reached.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Well && Equals((Well)obj);
        }

        public bool Equals(Well other)
        {
            // Two wells count as equal when they share the same column and row. Wells with
            // different IDs at the same position are therefore equal. Passing
            // null throws because other is dereferenced without a check.
            return Column == other.Column && Row == other.Row;
        }



        /// <summary>
        /// Column names and .NET types for the Well table, shared by the schema builder, both
        /// readers and GetColumnValue, so a column name is defined only here.
        /// </summary>
        internal readonly static ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal readonly static ColumnDefine CColumn = new ColumnDefine("Column", typeof(int));
        internal readonly static ColumnDefine CRow = new ColumnDefine("Row", typeof(int));
        internal readonly static ColumnDefine CLocationX = new ColumnDefine("LocationX", typeof(double));
        internal readonly static ColumnDefine CLocationY = new ColumnDefine("LocationY", typeof(double));
        internal readonly static ColumnDefine CMedium = new ColumnDefine("Medium", typeof(string));
        internal readonly static ColumnDefine CMediumRefractiveIndex = new ColumnDefine("MediumRefractiveIndex", typeof(double));
        /// <summary>
        /// Schema cache filled by the first GetTableStructure call; the reader-based GetInstance
        /// reads this field directly, not through the method.
        /// </summary>
        internal static TableStructure tableStructure;
        /// <summary>
        /// Builds the Well table description on the first call and returns the same instance
        /// afterwards. ID is the auto-increment primary key, and the location and medium columns
        /// are marked nullable to match the optional fields.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null) return tableStructure;
            var structure = new TableStructure();
            structure.TableName = Table_Name;

            var cid = new ColumnStructure();
            cid.ColumnName = CID.Name;
            cid.ColumnType = CID.DBStructureType;
            cid.IsAutoIncrement = true;
            cid.IsIdentity = true;
            cid.IsNullValue = false;
            cid.IsPrimaryKey = true;            
            structure.PrimaryKeyList.Add(cid);
            structure.ColumnDic.Add(CID.Name, cid);

            var cColumn = new ColumnStructure();
            cColumn.ColumnName = CColumn.Name;
            cColumn.ColumnType = CColumn.DBStructureType;
            structure.ColumnDic.Add(CColumn.Name, cColumn);

            var cRow = new ColumnStructure();
            cRow.ColumnName = CRow.Name;
            cRow.ColumnType = CRow.DBStructureType;
            structure.ColumnDic.Add(CRow.Name, cRow);

            var cLocationX = new ColumnStructure();
            cLocationX.ColumnName = CLocationX.Name;
            cLocationX.ColumnType = CLocationX.DBStructureType;
            cLocationX.IsNullValue = true;
            structure.ColumnDic.Add(CLocationX.Name, cLocationX);

            var cLocationY = new ColumnStructure();
            cLocationY.ColumnName = CLocationY.Name;
            cLocationY.ColumnType = CLocationY.DBStructureType;
            cLocationY.IsNullValue = true;
            structure.ColumnDic.Add(CLocationY.Name, cLocationY);

            var cMedium = new ColumnStructure();
            cMedium.ColumnName = CMedium.Name;
            cMedium.ColumnType = CMedium.DBStructureType;
            cMedium.IsNullValue = true;
            structure.ColumnDic.Add(CMedium.Name, cMedium);

            var cMediumRefractiveIndex = new ColumnStructure();
            cMediumRefractiveIndex.ColumnName = CMediumRefractiveIndex.Name;
            cMediumRefractiveIndex.ColumnType = CMediumRefractiveIndex.DBStructureType;
            cMediumRefractiveIndex.IsNullValue = true;
            structure.ColumnDic.Add(CMediumRefractiveIndex.Name, cMediumRefractiveIndex);

            tableStructure = structure;
            return structure;
        }

        /// <summary>
        /// A null table yields an empty list rather than null, so callers can enumerate the result
        /// directly.
        /// </summary>
        internal static List<Well> GetInstance(DataTable table)
        {
            var ret = new List<Well>();
            if (table == null) return ret;
            foreach (DataRow row in table.Rows)
            {
                var newObj = GetInstance(row);
                if (newObj != null) ret.Add(newObj);
            }

            return ret;
        }
        /// <summary>
        /// Integer cells are unboxed as long before narrowing to int, so the DataTable must hold
        /// them as Int64; a cell holding a boxed Int32 would make the unbox throw
        /// InvalidCastException. DBNull in an optional column leaves that field null.
        /// </summary>
        internal static Well GetInstance(DataRow row)
        {
            if (row == null) return null;
            var ret = new Well();
            ret.ID = (int)((long)row[CID.Name]);
            ret.Column = (int)((long)row[CColumn.Name]);
            ret.Row = (int)((long)row[CRow.Name]);
            // When present, the optional numeric cells must already be boxed doubles, because they
            // are cast directly rather than converted.
            if (!(row[CLocationX.Name] is DBNull))
             ret.LocationX = (double)row[CLocationX.Name];
            if (!(row[CLocationY.Name] is DBNull))
                ret.LocationY = (double)row[CLocationY.Name];
            if (!(row[CMedium.Name] is DBNull))
                ret.Medium = (string)row[CMedium.Name];
            if (!(row[CMediumRefractiveIndex.Name] is DBNull))
                ret.MediumRefractiveIndex = (double)row[CMediumRefractiveIndex.Name];
            return ret;
            
        }


        /// <summary>
        /// Reads rows from an open reader. The column-to-index map is built from the static
        /// tableStructure, so GetTableStructure must have run before this call. Each row gets a new
        /// array sized to the map, and GetValues fills it up to that length, so every mapped index
        /// must fall inside it.
        /// </summary>
        internal static List<Well> GetInstance(DbDataReader reader)
        {
            var ret = new List<Well>();
            if (reader == null) return ret;            

            var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);            

            while (reader.Read())
            {
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                var newObj = GetInstance(values, columnToIndexDic);
                if (newObj != null) ret.Add(newObj);
            }

            return ret;
        }
        internal static Well GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null) return null;
            var ret = new Well();
            // A column missing from the map throws KeyNotFoundException. The three required
            // columns must be present and hold Int64 values for the unbox to succeed.
            ret.ID = (int)((long)values[columnToIndexDic[CID.Name]]);
            ret.Column = (int)((long)values[columnToIndexDic[CColumn.Name]]);
            ret.Row = (int)((long)values[columnToIndexDic[CRow.Name]]);
            var valLocationX = values[columnToIndexDic[CLocationX.Name]];
            if (!(valLocationX is DBNull) && valLocationX != null)
                ret.LocationX = Convert.ToDouble(valLocationX);
            var valLocationY = values[columnToIndexDic[CLocationY.Name]];
            if (!(valLocationY is DBNull) && valLocationY != null)
                ret.LocationY = Convert.ToDouble(valLocationY);
            var valMedium = values[columnToIndexDic[CMedium.Name]];
            if (!(valMedium is DBNull) && valMedium != null)
                ret.Medium = (string)valMedium;
            var valMediumRefractiveIndex = values[columnToIndexDic[CMediumRefractiveIndex.Name]];
            if (!(valMediumRefractiveIndex is DBNull) && valMediumRefractiveIndex != null)
                ret.MediumRefractiveIndex = (double)valMediumRefractiveIndex;
            return ret;

        }



        /// <summary>
        /// Builds the column values used to write this well. ID is included only when positive, so
        /// a new well with ID 0 leaves the database to assign the auto-increment key. Optional
        /// columns are tested on the backing fields, not the properties, so an unset location is
        /// left out rather than written as 0.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();
            if (ID>0) ret.Add(CID.ToColumnValue(id));
            ret.Add(CColumn.ToColumnValue(column));
            ret.Add(CRow.ToColumnValue(row));
            if (locationX.HasValue) ret.Add(CLocationX.ToColumnValue(locationX));
            if (locationY.HasValue) ret.Add(CLocationY.ToColumnValue(locationY));
            if (medium != null) ret.Add(CMedium.ToColumnValue(medium));
            if (mediumRefractiveIndex.HasValue) ret.Add(CMediumRefractiveIndex.ToColumnValue(mediumRefractiveIndex));
            return ret;
        }

        /// <summary>
        /// Uses reflection to list each readable public instance property as Name=value, then
        /// appends the full type name. Null values print as nothing, so a well with no medium shows
        /// "Medium=, ". The order follows what GetProperties returns.
        /// </summary>
        public override string ToString()
        {
            var type = this.GetType();
            var strBld = new StringBuilder();
            var propList = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach(var prop in propList)
            {
                if (prop.CanRead)
                {
                    strBld.Append($"{prop.Name}={prop.GetValue(this)}, ");
                }
            }
            strBld.Append($"{type.FullName}");
            return strBld.ToString();
        }

    }


    /// <summary>
    /// Plate-level settings stored as one Name/Type/Value row per property instead of one column
    /// each. Each public property has a private setter ending in DB that takes the stored value as
    /// a string. GetInstance finds these setters by name through reflection, so every stored key
    /// needs a setter with exactly that name plus DB.
    /// </summary>
    public class SampleContainer
    {
        private int well;
 
        private int column;

        private int row;

        /// <summary>
        /// Nullable backing fields separate "never set" from a value. The getters return 1, or
        /// ShapeType.Round for the shape, when the field is null, and GetDBInsertValue writes only
        /// the fields that are non-null.
        /// </summary>
        private int? holderColumn;

        private int? holderRow;

        private double? wellWidth;

        private double? wellHeight;

        private ShapeType? shape;

        /// <summary>
        /// Medium and MediumRefractiveIndex start at Water and 1.33 and are always written by
        /// GetDBInsertValue. They are also the fallback for wells that carry no values of their
        /// own.
        /// </summary>
        private string medium = "Water";

        private double mediumRefractiveIndex = 1.33;

        private string bottomMaterial;

        private string name;

        private string productName;

        private string type;

        private string manufacturer;

        private string holderName;

        /// <summary>
        /// Loader for the well list. It must be assigned before WellList is first read; WellList
        /// calls it once and then clears it.
        /// </summary>
        internal Func<List<Well>> GetWellListFunc;

        public const string Table_Name = "SampleContainer";

        /// <summary>
        /// Drops the loader delegate at finalization. WellList suppresses this finalizer once it
        /// has cleared the delegate itself.
        /// </summary>
        ~SampleContainer()
        {
            GetWellListFunc = null;
        }
        /// <summary>
        /// ウェルの個数 
        /// </summary>
        public int Well { get => well; set => well = value; }
        /// <summary>
        /// A value that does not parse leaves Well unchanged, which is 0 on a freshly created
        /// object, instead of throwing. The other numeric DB setters follow the same rule.
        /// </summary>
        private string WellDB
        {
            set
            {
                if(int.TryParse(value,out int well))
                {
                    this.Well = well;
                }
            }
        }
        /// <summary>
        /// 列数 
        /// </summary>
        public int Column
        {
            get => column;
            set => column = value;
        }
        private string ColumnDB
        {
            set
            {
                if (int.TryParse(value, out int parseValue))
                {
                    this.Column = parseValue;
                }
            }
        }
        
        /// <summary>
        /// 行数 
        /// </summary>
        public int Row { get => row; set => row = value; }
        private string RowDB
        {
            set
            {
                if (int.TryParse(value, out int parseValue))
                {
                    this.Row = parseValue;
                }
            }
        }

        /// <summary>
        /// ホルダーの列方向の個数 （有効な測定箇所の横方向）
        /// </summary>
        public int HolderColumn { get => holderColumn ?? 1; set => holderColumn = value; }
        private string HolderColumnDB
        {
            set
            {
                if (int.TryParse(value, out int parseValue))
                {
                    this.HolderColumn = parseValue;
                }
            }
        }
        /// <summary>
        /// ホルダーの行方向の個数 (有効な測定箇所の縦方向)
        /// </summary>
        public int HolderRow { get => holderRow ?? 1; set => holderRow = value; }
        private string HolderRowDB
        {
            set
            {
                if (int.TryParse(value, out int parseValue))
                {
                    this.HolderRow = parseValue;
                }
            }
        }

        /// <summary>
        /// ウェル１つの横幅[mm]
        /// </summary>
        public double WellWidth { get => wellWidth ?? 1; set => wellWidth = value; }
        private string WellWidthDB
        {
            set
            {
                if (double.TryParse(value, out double parseValue))
                {
                    this.WellWidth = parseValue;
                }
            }
        }

        /// <summary>
        /// ウェル１つの高さ[mm]
        /// </summary>
        public double WellHeight { get => wellHeight ?? 1; set => wellHeight = value; }
        private string WellHeightDB
        {
            set
            {
                if (double.TryParse(value, out double parseValue))
                {
                    this.WellHeight = parseValue;
                }
            }
        }

        /// <summary>
        /// ウェルの形状(Roud|Rectangle)
        /// </summary>
        public ShapeType Shape { get => shape ?? ShapeType.Round; set => shape = value; }
        /// <summary>
        /// Only a non-null text that Enum.TryParse accepts changes the shape; otherwise the field
        /// stays null and the getter keeps returning Round. GetDBInsertValue stores the enum name,
        /// such as Round, which this setter reads back.
        /// </summary>
        private string ShapeDB
        {
            set
            {
                if (value != null && Enum.TryParse(value, out ShapeType parseValue))
                {
                    this.Shape = parseValue;
                }
            }
        }

        /// <summary>
        /// 試料の媒体名(デフォルト Water)
        /// </summary>
        public string Medium { get => medium; set => medium = value; }
        /// <summary>
        /// The stored text is taken as is, so a stored value replaces the Water default even when
        /// it is empty.
        /// </summary>
        private string MediumDB
        {
            set
            {
                this.Medium = value;
            }
        }

        /// <summary>
        /// 試料の屈折率値（デフォルト 1.33)
        /// </summary>
        public double MediumRefractiveIndex { get => mediumRefractiveIndex; set => mediumRefractiveIndex = value; }
        /// <summary>
        /// An unparseable value keeps 1.33. double.TryParse here uses the current culture's number
        /// format.
        /// </summary>
        private string MediumRefractiveIndexDB
        {
            set
            {
                if (double.TryParse(value, out double parseValue))
                {
                    this.MediumRefractiveIndex = parseValue;
                }
            }
        }

        /// <summary>
        /// ウェルプレート底材
        /// </summary>
        public string BottomMaterial { get => bottomMaterial; set => bottomMaterial = value; }
        private string BottomMaterialDB
        {
            set
            {
                this.BottomMaterial = value;
            }
        }

        /// <summary>
        /// ウェルプレート名
        /// </summary>
        public string Name { get => name; set => name = value; }
        private string NameDB
        {
            set
            {
                this.Name = value;
            }
        }

        /// <summary>
        /// ウエルプレート商品（改良版）
        /// </summary>
        public string ProductName { get => productName; set => productName = value; }
        private string ProductNameDB
        {
            set
            {
                productName = value;
            }
        }
        /// <summary>
        /// ウェルプレートの種類
        /// </summary>
        public string Type { get => type; set => type = value; }
        private string TypeDB
        {
            set
            {
                this.Type = value;
            }
        }

        /// <summary>
        /// ウエルプレートの製造者
        /// </summary>
        public string Manufacturer { get => manufacturer; set => manufacturer = value; }
        private string ManufacturerDB
        {
            set
            {
                this.Manufacturer = value;
            }
        }


        /// <summary>
        /// Both caches are built on first access and never rebuilt.
        /// </summary>
        private List<Well> wellList;
        private Dictionary<int, Well> wellDic;

        /// <summary>
        /// On the first read this calls the loader, so GetWellListFunc must be set by then, and the
        /// loader must return a list rather than null. Each loaded well that has no medium or
        /// refractive index of its own takes the container's value, so later readers see a value
        /// for every well.
        /// </summary>
        public List<Well> WellList {
            get {

                if (wellList == null)
                {
                    wellList = GetWellListFunc();

                    foreach (Well well in wellList)
                    {                        
                        // Only a null medium is replaced; an empty string from the database is
                        // kept.
                        if (well.Medium == null)
                        {
                            well.Medium = this.medium;
                        }

                        if (!well.MediumRefractiveIndex.HasValue)
                        {
                            well.MediumRefractiveIndex = this.mediumRefractiveIndex;
                        }

                    }

                    // The loader is needed only once, so it is released here, and the finalizer,
                    // whose only job was to release it, is suppressed.
                    GetWellListFunc = null;
                    GC.SuppressFinalize(this);
                    
                }
                return wellList;
            }
        }

        /// <summary>
        /// Indexes WellList by Well.ID. Dictionary.Add throws ArgumentException when two wells
        /// share an ID, so IDs must be unique here even though Equals compares positions instead.
        /// </summary>
        internal Dictionary<int, Well> WellDic
        {
            get
            {
                if (wellDic == null)
                {
                    wellDic = new Dictionary<int, Well>();
                    foreach (var well in this.WellList)
                    {
                        wellDic.Add(well.ID, well);
                    }
                }
                return wellDic;
            }
        }


        /// <summary>
        /// ホルダーの名称
        /// </summary>
        public string HolderName { get => holderName; set => holderName = value; }
        private string HolderNameDB
        {
            set
            {
                this.HolderName = value;
            }
        }

        /// <summary>
        /// Column layout of the key-value table: Name holds the property key, Type a .NET type name
        /// and Value the stored value.
        /// </summary>
        internal readonly static ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal readonly static ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        internal readonly static ColumnDefine CType = new ColumnDefine("Type", typeof(Type),typeof(string));
        internal readonly static ColumnDefine CValue = new ColumnDefine("Value", typeof(string));
        internal static TableStructure tableStructure;
        /// <summary>
        /// Builds the key-value schema once and caches it in the static field. ID is the
        /// auto-increment primary key.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null) return tableStructure;
            var structure = new TableStructure();


            structure.TableName = Table_Name;

            var cid = new ColumnStructure();
            cid.ColumnName = CID.Name;
            cid.ColumnType = CID.DBStructureType;
            cid.IsAutoIncrement = true;
            cid.IsIdentity = true;
            cid.IsNullValue = false;
            cid.IsPrimaryKey = true;
            structure.PrimaryKeyList.Add(cid);
            structure.ColumnDic.Add(CID.Name, cid);

            var cName = new ColumnStructure();
            cName.ColumnName = CName.Name;
            cName.ColumnType = CName.DBStructureType;
            structure.ColumnDic.Add(CName.Name, cName);

            var cType = new ColumnStructure();
            cType.ColumnName = CType.Name;
            cType.ColumnType = CType.DBStructureType;
            structure.ColumnDic.Add(CType.Name, cType);

            var cValue = new ColumnStructure();
            cValue.ColumnName = CValue.Name;
            cValue.ColumnType = CValue.DBStructureType;
            structure.ColumnDic.Add(CValue.Name, cValue);

            tableStructure = structure;
            return structure;
        }

        /// <summary>
        /// Starts from a container with its defaults and applies each row by calling the private
        /// setter named Name + "DB". If a name has no such setter, GetProperty returns null and the
        /// call throws NullReferenceException. The setter receives the raw cell, so the Value cell
        /// must be a string. Keys absent from the table keep their defaults, and a later row with
        /// the same key overwrites an earlier one.
        /// </summary>
        internal static SampleContainer GetInstance(DataTable table)
        {
            if (table == null) return null;
            object newObj = new SampleContainer();
            var type = newObj.GetType();

            foreach (DataRow row in table.Rows)
            {
                string name = (string)row[CName.Name];
                var typeName = (string)row[CType.Name];
                var value = row[CValue.Name];

                type.GetProperty(name + "DB", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(newObj, value);
            }

            return (SampleContainer)newObj;
        }



        /// <summary>
        /// Flattens the settings into four arrays keyed by the table's column names, with one
        /// element per stored property and every array the same length. Each key has a fixed ID
        /// from 1 to 16, so a property always lands on the same row ID. Well, Column, Row, Medium
        /// and MediumRefractiveIndex are always included, and the rest only when their backing
        /// field is non-null. For example, with only Well = 96, Column = 12 and Row = 8 set, the
        /// arrays hold IDs 1, 2, 3, 9 and 10.
        /// </summary>
        internal Dictionary<string, Array> GetDBInsertValue()
        {
            List<int> idList = new List<int>();
            List<string> nameList = new List<string>();
            List<string> typeList = new List<string>();            
            List<object> valList = new List<object>();

            // The Type column receives FullName strings such as System.Int32, System.Double and
            // System.String.
            var strTypeName = typeof(string).FullName;
            var intTypeName = typeof(int).FullName;
            var dblTypeName = typeof(double).FullName;

            idList.Add(1);
            nameList.Add("Well");
            typeList.Add(intTypeName);
            valList.Add(this.Well);

            idList.Add(2);
            nameList.Add("Column");
            typeList.Add(intTypeName);
            valList.Add(this.Column);
            
            idList.Add(3);
            nameList.Add("Row");
            typeList.Add(intTypeName);
            valList.Add(this.Row);

            // Testing the backing field instead of the property keeps an unset holder count out of
            // the table, because the property reports 1 either way.
            if (holderColumn != null)
            {                
                idList.Add(4);
                nameList.Add("HolderColumn");
                typeList.Add(intTypeName);
                valList.Add(this.HolderColumn);
            }

            if (holderRow != null)
            {                
                idList.Add(5);
                nameList.Add("HolderRow");
                typeList.Add(intTypeName);
                valList.Add(this.HolderRow);
            }

            if (wellWidth != null)
            {                
                idList.Add(6);
                nameList.Add("WellWidth");
                typeList.Add(dblTypeName);
                valList.Add(this.WellWidth);
            }

            if (wellHeight != null)
            {                
                idList.Add(7);
                nameList.Add("WellHeight");
                typeList.Add(dblTypeName);
                valList.Add(this.WellHeight);
            }

            // The shape is stored by its enum name, for example Round, which ShapeDB parses back.
            if (shape != null)
            {                
                idList.Add(8);
                nameList.Add("Shape");
                typeList.Add(strTypeName);
                valList.Add(this.Shape.ToString());
            }

            idList.Add(9);
            nameList.Add("Medium");
            typeList.Add(strTypeName);
            valList.Add(this.Medium);


            idList.Add(10);
            nameList.Add("MediumRefractiveIndex");
            typeList.Add(dblTypeName);
            valList.Add(this.MediumRefractiveIndex);
            if (bottomMaterial != null)
            {                
                idList.Add(11);
                nameList.Add("BottomMaterial");
                typeList.Add(strTypeName);
                valList.Add(this.BottomMaterial);
            }

            if (name != null)
            {                
                idList.Add(12);
                nameList.Add("Name");
                typeList.Add(strTypeName);
                valList.Add(this.Name);
            }

            if (productName != null)
            {                
                idList.Add(13);
                nameList.Add("ProductName");
                typeList.Add(strTypeName);
                valList.Add(this.ProductName);
            }

            if (type != null)
            {

                idList.Add(14);
                nameList.Add("Type");
                typeList.Add(strTypeName);
                valList.Add(this.Type);
            }

            if (manufacturer != null)
            {                
                idList.Add(15);
                nameList.Add("Manufacturer");
                typeList.Add(strTypeName);
                valList.Add(this.Manufacturer);
            }
            if (holderName != null)
            {
                idList.Add(16);
                nameList.Add("HolderName");
                typeList.Add(strTypeName);
                valList.Add(this.HolderName);
            }
            var ret = new Dictionary<string, Array>();
            ret.Add(CID.Name, idList.ToArray());
            ret.Add(CName.Name, nameList.ToArray());
            ret.Add(CType.Name, typeList.ToArray());
            ret.Add(CValue.Name, valList.ToArray());

            return ret;
        }

    }
    
    /// <summary>
    /// エンティティの列と１対１に関連したKey-Value値を追加
    /// </summary>
    public class MetaDBInfo
    {
  
        /// <summary>
        /// Conversion details stored in the same key-value layout as SampleContainer. Each field
        /// has a private DB setter, which GetInstance reaches by the Name + "DB" convention.
        /// </summary>
        private string convertorName;
        private string convertorVersion;
        private DateTimeOffset convertDate;
        private string convertUser;
        private string metaDataID;
        private string convertMachineIP;
        private string convertFolder;
        private string measurementDataHash;
        private int baseFolderUpperCount;

        public const string Table_Name = "MetaDBInfo";


        public string ConvertorName { get => convertorName; set => convertorName = value; }
        private string ConvertorNameDB
        {
            set
            {
                ConvertorName = value;
            }
        }
        public string ConvertorVersion { get => convertorVersion; set => convertorVersion = value; }
        private string ConvertorVersionDB
        {
            set
            {
                this.ConvertorVersion = value;
            }
        }
        public DateTimeOffset ConvertDate { get => convertDate; set => convertDate = value; }
        /// <summary>
        /// DateTimeOffset.Parse throws FormatException for text it cannot read and
        /// ArgumentNullException for null, so a bad stored date stops the whole load instead of
        /// being skipped.
        /// </summary>
        private string ConvertDateDB
        {
            set
            {

                this.ConvertDate = DateTimeOffset.Parse(value);
            }
        }
        public string ConvertUser { get => convertUser; set => convertUser = value; }
        private string ConvertUserDB
        {
            set
            {
                this.ConvertUser = value;
            }
        }
        public string MetaDataID { get => metaDataID; set => metaDataID = value; }
        private string MetaDataIDDB
        {
            set
            {
                this.MetaDataID = value;
            }
        }
        public string ConvertMachineIP { get => convertMachineIP; set => convertMachineIP = value; }
        private string ConvertMachineIPDB
        {
            set
            {
                this.ConvertMachineIP = value;
            }
        }
        public string ConvertFolder { get => convertFolder; set => convertFolder = value; }
        private string ConvertFolderDB
        {
            set
            {
                this.ConvertFolder = value;
            }
        }
        public string MeasurementDataHash { get => measurementDataHash; set => measurementDataHash = value; }
        private string MeasurementDataHashDB
        {
            set
            {
                this.MeasurementDataHash = value;
            }
        }

        public int BaseFolderUpperCount { get => baseFolderUpperCount; set => baseFolderUpperCount = value; }
        /// <summary>
        /// int.Parse throws on null or non-numeric text, so a BaseFolderUpperCount row must hold a
        /// valid integer.
        /// </summary>
        private string BaseFolderUpperCountDB
        {
            set => BaseFolderUpperCount = int.Parse(value);
        }

        internal readonly static ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal readonly static ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        internal readonly static ColumnDefine CType = new ColumnDefine("Type", typeof(Type), typeof(string));
        internal readonly static ColumnDefine CValue = new ColumnDefine("Value", typeof(string));
        internal static TableStructure tableStructure;
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null) return tableStructure;
            var structure = new TableStructure();


            structure.TableName = Table_Name;

            var cid = new ColumnStructure();
            cid.ColumnName = CID.Name;
            cid.ColumnType = CID.DBStructureType;
            cid.IsAutoIncrement = true;
            cid.IsIdentity = true;
            cid.IsNullValue = false;
            cid.IsPrimaryKey = true;
            structure.PrimaryKeyList.Add(cid);
            structure.ColumnDic.Add(CID.Name, cid);

            var cName = new ColumnStructure();
            cName.ColumnName = CName.Name;
            cName.ColumnType = CName.DBStructureType;
            structure.ColumnDic.Add(CName.Name, cName);

            var cType = new ColumnStructure();
            cType.ColumnName = CType.Name;
            cType.ColumnType = CType.DBStructureType;
            structure.ColumnDic.Add(CType.Name, cType);

            var cValue = new ColumnStructure();
            cValue.ColumnName = CValue.Name;
            cValue.ColumnType = CValue.DBStructureType;
            structure.ColumnDic.Add(CValue.Name, cValue);

            tableStructure = structure;
            return structure;
        }

        /// <summary>
        /// Loads through the same reflection pattern as SampleContainer.GetInstance: each row's
        /// Name selects a private setter, and a name without one throws. Keys that are not present
        /// keep their default values; for example, ConvertDate stays DateTimeOffset.MinValue and
        /// BaseFolderUpperCount stays 0.
        /// </summary>
        internal static MetaDBInfo GetInstance(DataTable table)
        {
            if (table == null) return null;
            object newObj = new MetaDBInfo();
            var type = newObj.GetType();

            foreach (DataRow row in table.Rows)
            {
                string name = (string)row[CName.Name];
                var typeName = (string)row[CType.Name];
                var value = row[CValue.Name];

                type.GetProperty(name + "DB", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(newObj, value);
            }

            return (MetaDBInfo)newObj;
        }



        /// <summary>
        /// Builds the same four arrays as SampleContainer.GetDBInsertValue, with fixed IDs 1 to 9.
        /// String entries are written only when they are non-null.
        /// </summary>
        internal Dictionary<string, Array> GetDBInsertValue()
        {
            List<int> idList = new List<int>();
            List<string> nameList = new List<string>();
            List<string> typeList = new List<string>();
            List<object> valList = new List<object>();

            var intTypeName = typeof(int).FullName;
            var strTypeName = typeof(string).FullName;
            var dateTimeOffsetTypeName = typeof(DateTimeOffset).FullName;
            if (ConvertorName != null)
            {
                idList.Add(1);
                nameList.Add("ConvertorName");
                typeList.Add(strTypeName);
                valList.Add(this.ConvertorName);
            }

            if (ConvertorVersion != null)
            {
                idList.Add(2);
                nameList.Add("ConvertorVersion");
                typeList.Add(strTypeName);
                valList.Add(this.ConvertorVersion);
            }

            // A DateTimeOffset never equals null, so the date is always written, as
            // DateTimeOffset.MinValue when it was never set.
            if (ConvertDate != null)
            {
                idList.Add(3);
                nameList.Add("ConvertDate");
                typeList.Add(dateTimeOffsetTypeName);
                valList.Add(this.ConvertDate);
            }
            if (this.ConvertUser != null)
            {
                idList.Add(4);
                nameList.Add("ConvertUser");
                typeList.Add(strTypeName);
                valList.Add(this.ConvertUser);
            }
            if (this.MetaDataID != null)
            {
                idList.Add(5);
                nameList.Add("MetaDataID");
                typeList.Add(strTypeName);
                valList.Add(this.MetaDataID);
            }
            if (ConvertMachineIP != null)
            {
                idList.Add(6);
                nameList.Add("ConvertMachineIP");
                typeList.Add(strTypeName);
                valList.Add(this.ConvertMachineIP);
            }
            if (ConvertFolder != null)
            {
                idList.Add(7);
                nameList.Add("ConvertFolder");
                typeList.Add(strTypeName);
                valList.Add(this.ConvertFolder);
            }
            if (MeasurementDataHash != null)
            {
                idList.Add(8);
                nameList.Add("MeasurementDataHash");
                typeList.Add(strTypeName);
                valList.Add(this.MeasurementDataHash);
            }
            // BaseFolderUpperCount is an int with no unset state, so it is always written, as 0 by
            // default.
            idList.Add(9);
            nameList.Add("BaseFolderUpperCount");
            typeList.Add(intTypeName);
            valList.Add(this.BaseFolderUpperCount);
            
            var ret = new Dictionary<string, Array>();
            ret.Add(CID.Name, idList.ToArray());
            ret.Add(CName.Name, nameList.ToArray());
            ret.Add(CType.Name, typeList.ToArray());
            ret.Add(CValue.Name, valList.ToArray());

            return ret;
        }
    }
}
