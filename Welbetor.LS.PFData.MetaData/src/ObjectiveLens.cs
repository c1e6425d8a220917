/*
 * Holds the settings of one objective lens as stored in the ObjectiveLens table and converts them
 * to and from database rows. GetTableStructure builds the column description once and caches it in
 * a static field, which the DbDataReader loader reads directly. The other loaders take a
 * DataTable, a DataRow or a value array and return a list, a dictionary keyed by ID, or a single
 * instance. GetColumnValue goes the other way and produces column values for writing, with the
 * immersion kind stored as the name of its enum member. Equality and hashing use only ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml.Serialization;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// Field initializers give a new lens magnification 1, ratio 1, Dry immersion and refractive
    /// index 1. The loaders overwrite all four from the row, while Name, Manufacturer, NA,
    /// WorkingDistance and FN stay null unless the row holds values.
    /// </summary>
    [Serializable]
    public class ObjectiveLens : IEquatable<ObjectiveLens>
    {
        //--- 定数
        public const string   Table_Name = "ObjectiveLens";

        //--- 内部オブジェクト
        internal readonly static ColumnDefine CID                         = new ColumnDefine("ID", typeof(int));
        internal readonly static ColumnDefine CName                       = new ColumnDefine("Name", typeof(string));
        internal readonly static ColumnDefine CManufacturer               = new ColumnDefine("Manufacturer", typeof(string));
        internal readonly static ColumnDefine CMagnification              = new ColumnDefine("Magnification", typeof(double));
        internal readonly static ColumnDefine CMagnificationRatio         = new ColumnDefine("MagnificationRatio", typeof(double));
        /// <summary>
        /// A string column, though the property is ImmersionType: GetColumnValue writes the member
        /// name and the loaders parse it back.
        /// </summary>
        internal readonly static ColumnDefine CImmersion                  = new ColumnDefine("Immersion", typeof(string));
        internal readonly static ColumnDefine CImmersionRefractiveIndex   = new ColumnDefine("ImmersionRefractiveIndex",typeof(double));
        internal readonly static ColumnDefine CNA                         = new ColumnDefine("NA", typeof(double));
        internal readonly static ColumnDefine CWorkingDistance            = new ColumnDefine("WorkingDistance",typeof(double));
        internal readonly static ColumnDefine CFN                         = new ColumnDefine("FN",typeof(double));
        /// <summary>
        /// Cached table description: null until GetTableStructure first runs, then reused by it and
        /// read by the DbDataReader overload of GetInstance.
        /// </summary>
        internal static TableStructure               tableStructure;

        //--- メンバ変数
        private int    id;
        public  int    ID { get { return id;} set { id = value; } }

        /// <summary>
        /// May be null; a null name adds no column value on write, and a NULL column leaves it null
        /// on read.
        /// </summary>
        private string name;
        public  string Name { get { return name;} set { name = value; } }

        private string manufacturer;
        /// <summary>
        /// Same null handling as name.
        /// </summary>
        public  string Manufacturer { get { return manufacturer; } set { manufacturer = value; } }

        private double magnification = 1;
        public  double Magnification { get { return magnification; } set { magnification = value; } }

        private double magnificationRatio = 1;
        public  double MagnificationRatio { get { return magnificationRatio; } set { magnificationRatio = value; } }

        private ImmersionType immersion = ImmersionType.Dry;
        public  ImmersionType Immersion { get { return immersion; } set { immersion = value; } }

        private double immersionRefractiveIndex = 1;
        public  double ImmersionRefractiveIndex { get { return immersionRefractiveIndex; } set { immersionRefractiveIndex = value; } }

        /// <summary>
        /// Nullable like workingDistance and fn: null means no value was stored, and GetColumnValue
        /// then adds no entry for the column.
        /// </summary>
        private double? na = null;
        public  double? NA { get { return na; } set { na = value; } }

        private double? workingDistance = null;
        public  double? WorkingDistance { get { return workingDistance; } set { workingDistance = value; } }

        private double? fn = null;
        public  double? FN { get { return fn; } set { fn = value; } }
        

        /// <summary>
        /// ハッシュ値を返します。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hash is ID alone, matching Equals; two unsaved lenses with ID 0 hash alike and
            // compare equal, whatever their other settings.
            return ID.GetHashCode();
        }

        /// <summary>
        /// 比較します。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null or any other type gives false; otherwise the typed overload decides.
            return (obj is ObjectiveLens) ? Equals((ObjectiveLens)obj) : false;
        }

        /// <summary>
        /// 比較します。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ObjectiveLens other)
        {
            // Only ID is compared; two lenses with the same ID but different optical settings
            // count as equal.
            return this.ID == other.ID;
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
            // omits it while ID is 0 or less.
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
            structure.ColumnDic.Add(CID.Name, columnID);
            // ColumnStructure is built with a second argument of true for exactly the five columns
            // the loaders read with DBNull checks: Name, Manufacturer, NA, WorkingDistance and FN.
            structure.ColumnDic.Add(CName.Name, new ColumnStructure(CName, true));
            structure.ColumnDic.Add(CManufacturer.Name, new ColumnStructure(CManufacturer, true));
            // The four columns built without that argument are unboxed unconditionally by the
            // loaders, so a NULL in any of them throws.
            structure.ColumnDic.Add(CMagnification.Name,new ColumnStructure(CMagnification));
            structure.ColumnDic.Add(CMagnificationRatio.Name,new ColumnStructure(CMagnificationRatio));
            structure.ColumnDic.Add(CImmersion.Name,new ColumnStructure(CImmersion));
            structure.ColumnDic.Add(CImmersionRefractiveIndex.Name,new ColumnStructure(CImmersionRefractiveIndex));
            structure.ColumnDic.Add(CNA.Name,new ColumnStructure(CNA,true));
            structure.ColumnDic.Add(CWorkingDistance.Name,new ColumnStructure(CWorkingDistance,true));
            structure.ColumnDic.Add(CFN.Name,new ColumnStructure(CFN,true));
    
            tableStructure = structure;
            return structure;
        }

        /// <summary>
        /// DataTable から new されたリストを返します。
        /// </summary>
        /// <param name="table"></param>
        /// <returns>new されたリスト</returns>
        internal static List<ObjectiveLens> GetInstance(DataTable table)
        {
            List<ObjectiveLens> list = new List<ObjectiveLens>();

            // A null table gives an empty list rather than null.
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                ObjectiveLens data = ObjectiveLens.GetInstance(row);
                if (data != null)
                {
                    list.Add(data);
                }
            }

            return list;
        }

        /// <summary>
        /// DataTable から new された Dictionaryを返します。
        /// </summary>
        /// <param name="table"></param>
        /// <returns>new された dictionary</returns>
        internal static Dictionary<int, ObjectiveLens> GetInstanceDic(DataTable table)
        {
            // Same rows as the list overload, but keyed by lens ID for direct lookup.
            Dictionary<int, ObjectiveLens> dic = new Dictionary<int, ObjectiveLens>();

            if (table == null)
            {
                return dic;
            }

            foreach (DataRow row in table.Rows)
            {
                ObjectiveLens data = GetInstance(row);
                if (data != null)
                {
                    // Dictionary.Add throws ArgumentException if two rows in the table carry the
                    // same ID.
                    dic.Add(data.id, data);
                }
            }

            return dic;
        }

        /// <summary>
        /// DataRow から new されたインスタンスを返します。
        /// </summary>
        /// <param name="row"></param>
        /// <returns>new されたインスタンス</returns>
        internal static ObjectiveLens GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            ObjectiveLens data = new ObjectiveLens();
            // ID must arrive boxed as long and is narrowed to int without an overflow check.
            data.ID                       =                               (int)((long)row[CID.Name]);
            // The (double) cast is an unbox, not a conversion: a real column must arrive boxed as
            // double, and a value boxed as long throws InvalidCastException.
            data.Magnification            =                            (double)row[CMagnification.Name];
            data.MagnificationRatio       =                            (double)row[CMagnificationRatio.Name];
            // Enum.Parse matches the stored text case-sensitively against ImmersionType member
            // names and throws ArgumentException for text that names none; a NULL column fails
            // earlier, because casting DBNull to string throws InvalidCastException.
            data.Immersion                =  (ImmersionType)Enum.Parse(typeof(ImmersionType), (string)row[CImmersion.Name]);
            data.ImmersionRefractiveIndex =                            (double)row[CImmersionRefractiveIndex.Name];

            // For each nullable column, NULL leaves the field at its initial value of null.
            if (!(row[CName.Name] is DBNull))
            {
                data.Name                 =                            (string)row[CName.Name];
            }

            if (!(row[CManufacturer.Name] is DBNull))
            {
                data.Manufacturer         =                            (string)row[CManufacturer.Name];
            }

            if (!(row[CNA.Name] is DBNull))
            {
                data.NA                   =                            (double)row[CNA.Name];
            }

            if (!(row[CWorkingDistance.Name] is DBNull))
            {
                data.WorkingDistance      =                            (double)row[CWorkingDistance.Name];
            }

            if (!(row[CFN.Name] is DBNull))
            {
                data.FN                   =                            (double)row[CFN.Name];
            }

            return data;
        }

        /// <summary>
        /// DbDataReader から new されたリストを返します。
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>new されたリスト</returns>
        internal static List<ObjectiveLens> GetInstance(DbDataReader reader)
        {
            List<ObjectiveLens> list = new List<ObjectiveLens>();

            // A null reader gives an empty list.
            if (reader == null)
            {
                return list;
            }

            // Uses the cached table description, which only GetTableStructure assigns; as used
            // below, the dictionary gives each column name its position in the value array.
            var dic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
            while (reader.Read())
            {
                // The array is sized to the number of mapped columns; GetValues fills only that
                // many leading columns, so every mapped position must be below dic.Count.
                object[] values = new object[dic.Count];
                reader.GetValues(values);

                var data = ObjectiveLens.GetInstance(values, dic);
                if (data != null)
                {
                    list.Add(data);
                }
            }

            return list;
        }

        /// <summary>
        /// 配列から new された ObjectiveLens を返します。
        /// </summary>
        /// <param name="values"></param>
        /// <param name="columnToIndexDic"></param>
        /// <returns></returns>
        internal static ObjectiveLens GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            ObjectiveLens data = new ObjectiveLens();
            // Same unboxing rules as the DataRow overload, but each column is found through the
            // dictionary; a name missing from it throws KeyNotFoundException.
            data.ID                           =                                        (int)( (long)values[ columnToIndexDic[ CID.Name ] ] );
            data.Magnification                =                                     (double)      values[ columnToIndexDic[ CMagnification.Name ] ]   ;
            data.MagnificationRatio           =                                     (double)      values[ columnToIndexDic[ CMagnificationRatio.Name ] ];
            // The same Enum.Parse rules as the DataRow overload apply to the stored immersion
            // text.
            data.Immersion                    =           (ImmersionType)Enum.Parse(typeof(ImmersionType), (string)values[ columnToIndexDic[ CImmersion.Name ] ]  );
            data.ImmersionRefractiveIndex     =                                     (double)      values[ columnToIndexDic[ CImmersionRefractiveIndex.Name ] ];
            object value;
            // Assigns the entry and tests it in one expression; a null entry is treated like
            // DBNull and leaves the property null.
            if (!((value = values[ columnToIndexDic[ CName.Name ]        ] ) is DBNull) && value != null)
            {
                data.Name                     =                                     (string)      value;
            }
            if (!((value = values[ columnToIndexDic[ CManufacturer.Name ]] ) is DBNull) && value != null)
            {
                data.Manufacturer             =                                     (string)      value;
            }

            if (!((value = values[ columnToIndexDic[ CNA.Name ]          ] ) is DBNull) && value != null)
            {
                data.NA                       =                                     (double)      value;
            }
            if (!((value = values[ columnToIndexDic[ CWorkingDistance.Name ] ] ) is DBNull) && value != null)
            {
                data.WorkingDistance          =                                     (double)      value;
            }
            if (!((value = values[ columnToIndexDic[ CFN.Name ]          ] ) is DBNull) && value != null)
            {
                data.FN                       =                                     (double)      value;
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
            // An ID of 0 or less marks a lens not yet stored, so the key is omitted and the
            // auto-increment column supplies it.
            if (ID > 0)
            {
                clmValues.Add(CID.ToColumnValue(id));
            }

            clmValues.Add(CMagnification.       ToColumnValue(magnification));
            clmValues.Add(CMagnificationRatio.  ToColumnValue(magnificationRatio));
            // Writes the member name, so Dry is stored as the text "Dry", which is exactly what
            // Enum.Parse reads back.
            clmValues.Add(CImmersion.           ToColumnValue(Immersion.ToString()));
            clmValues.Add(CImmersionRefractiveIndex.ToColumnValue(immersionRefractiveIndex));

            // Each optional column is added only when set, so the list holds 4 to 10 values; a new
            // lens with only Name set yields 5.
            if (name != null)
            {
                clmValues.Add(CName.          ToColumnValue(name));
            }

            if (manufacturer != null)
            {
                clmValues.Add(CManufacturer.  ToColumnValue(manufacturer));
            }

            if (na != null)
            {
                clmValues.Add(CNA.            ToColumnValue(na.Value));
            }

            if (workingDistance != null)
            {
                clmValues.Add(CWorkingDistance.ToColumnValue(workingDistance.Value));
            }

            if (fn != null)
            {
                clmValues.Add(CFN.            ToColumnValue(fn.Value));
            }

            return clmValues;
        }

        /// <summary>
        /// String を返します。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Lists every public readable instance property as Name=value pairs; a null value
            // prints as empty text, and the type's full name ends the string.
            var type = this.GetType();
            var sb   = new StringBuilder();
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
