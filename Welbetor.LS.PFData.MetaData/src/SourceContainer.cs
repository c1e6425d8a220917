/*
 * Maps source container records between the SourceContainer table and objects. Column definitions
 * feed a schema that GetTableStructure builds once and caches, the GetInstance overloads build
 * objects from DataTable rows or DbDataReader records, and GetColumnValue produces the values to
 * write. Only ID and Name are read without a null check; each other column is optional and stays
 * null on the object when the database holds DBNull. The reader overload uses the cached schema
 * field, so GetTableStructure must run before it. Equals is not overridden, so instances compare
 * by reference.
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
    public class SourceContainer
    {
        /// <summary>
        /// Column definitions shared by the schema, both readers and GetColumnValue.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        internal static readonly ColumnDefine CProductName = new ColumnDefine("ProductName", typeof(string));
        internal static readonly ColumnDefine CWell = new ColumnDefine("Well", typeof(int));
        internal static readonly ColumnDefine CColumn = new ColumnDefine("Column", typeof(int));
        internal static readonly ColumnDefine CRow = new ColumnDefine("Row", typeof(int));
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(string));
        internal static readonly ColumnDefine CManufacturer = new ColumnDefine("Manufacturer", typeof(string));


        int id;
        string name;
        string productName;
        /// <summary>
        /// Nullable fields stand for optional columns; null means DBNull on read and no entry on
        /// write.
        /// </summary>
        int? well;
        int? column;
        int? row;
        string type;
        string manufacturer;

        public int ID 
        {
            get { return id; }
            set { id = value; }
        }
        public string Name 
        {
            get { return name; }
            set { name = value; }
        }
        public string ProductName 
        {
            get { return productName; }
            set { productName = value; }
        }

        public int? Well 
        {
            get { return well; }
            set { well = value; }
        }
        public int? Column 
        {
            get { return column; }
            set { column = value; }
        }
        public int? Row 
        {
            get { return row; }
            set { row = value; }
        }

        public string Type 
        {
            get { return type; }
            set { type = value; }
        }

        public string  Manufacturer 
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        /// <summary>
        /// Schema cache set by the first GetTableStructure call; GetInstance(DbDataReader) reads
        /// this field directly.
        /// </summary>
        internal static TableStructure tableStructure;
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            // Table_Name is declared at the end of the class; column keys are the ColumnDefine
            // names that the readers look up.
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
            // One ColumnStructure instance serves as both primary key and ID column.
            t.PrimaryKeyList.Add (primary);
            t.ColumnDic.Add (CID.Name, primary);

            t.ColumnDic.Add (CName.Name, new ColumnStructure (CName));
            // The columns built with a second argument of true are the ones both readers test for
            // DBNull; Name is built without it and read by a direct cast.
            t.ColumnDic.Add (CProductName.Name, new ColumnStructure (CProductName, true));
            t.ColumnDic.Add (CWell.Name, new ColumnStructure (CWell, true));
            t.ColumnDic.Add (CColumn.Name, new ColumnStructure (CColumn, true));
            t.ColumnDic.Add (CRow.Name, new ColumnStructure (CRow, true));
            t.ColumnDic.Add (CType.Name, new ColumnStructure (CType, true));
            t.ColumnDic.Add (CManufacturer.Name, new ColumnStructure (CManufacturer, true));

            tableStructure = t;
            return t;
        }

        /// <summary>
        /// Converts every row in order; a null table gives an empty list.
        /// </summary>
        internal static List<SourceContainer> GetInstance(DataTable table)
        {
            List<SourceContainer> list = new List<SourceContainer>();

            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                SourceContainer app = GetInstance(row);
                if (app != null)
                {
                    list.Add(app);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds one container from a row; a null row gives null, which the list overload skips.
        /// </summary>
        internal static SourceContainer GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            SourceContainer multipoint = new SourceContainer()
            {
                ID = (int)(long)row[CID.Name],
                Name = (string)row[CName.Name],           
            };

            // Each optional column is assigned only when it is not DBNull, so the property
            // otherwise stays null.
            if (!(row[CProductName.Name] is DBNull))
            {
                multipoint.ProductName = (string)row[CProductName.Name];
            }

            if (!(row[CWell.Name] is DBNull))
            {
                multipoint.Well = (int)(long)row[CWell.Name];
            }

            if (!(row[CColumn.Name] is DBNull))
            {
                multipoint.Column = (int)(long)row[CColumn.Name];
            }

            if (!(row[CRow.Name] is DBNull))
            {
                multipoint.Row = (int)(long)row[CRow.Name];
            }

            if (!(row[CType.Name] is DBNull))
            {
                multipoint.Type = (string)row[CType.Name];
            }

            if (!(row[CManufacturer.Name] is DBNull))
            {
                multipoint.Manufacturer = (string)row[CManufacturer.Name];
            }

            return multipoint;
        }

        /// <summary>
        /// Reads all records to the end, one container per record; a null reader gives an empty
        /// list.
        /// </summary>
        internal static List<SourceContainer> GetInstance(DbDataReader reader)
        {
            List<SourceContainer> list = new List<SourceContainer>();

            if (reader == null) 
            {
                return list;
            }

            // Relies on the cached tableStructure field being filled by GetTableStructure before
            // this call.
            Dictionary<string, int> columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read()) 
            {
                // A new array per record, sized to the map's entry count, receives that record's
                // values.
                Object[] values = new Object[columnToIndexDic.Count];
                reader.GetValues(values);
                SourceContainer app = GetInstance(values, columnToIndexDic);
                if (app != null)
                {
                    list.Add(app);
                }
            }

            return list;
        }

        /// <summary>
        /// Same mapping as the DataRow overload, locating each value through the
        /// column-name-to-position map.
        /// </summary>
        internal static SourceContainer GetInstance(Object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null) {
                return null;
            }
            
            SourceContainer multipoint = new SourceContainer()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                Name = (string)values[columnToIndexDic[CName.Name]],
            };
            
            // Null is tested as well as DBNull, so an array slot left empty counts as a database
            // null.
            Object v;
            v = values[columnToIndexDic[CProductName.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.ProductName = (string)v;
            }
            v = values[columnToIndexDic[CWell.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Well = (int)(long)v;
            }
            v = values[columnToIndexDic[CColumn.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Column = (int)(long)v;
            }
            v = values[columnToIndexDic[CRow.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Row = (int)(long)v;
            }
            v = values[columnToIndexDic[CType.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Type = (string)v;
            }
            v = values[columnToIndexDic[CManufacturer.Name]];
            if (!(v is DBNull) && (v != null))
            {
                multipoint.Manufacturer = (string)v;
            }
            
            return multipoint;
        }

        /// <summary>
        /// Builds the values to write; Name is always included, and each optional field only when
        /// it is not null, so for example a container with only Well set to 3 yields Name and Well
        /// entries plus ID if positive.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> columnValues = new List<IColumnValue>();
            // An ID of 0 or less adds no ID entry, leaving the value to the auto-increment key.
            if (this.ID > 0) 
            {
                columnValues.Add(CID.ToColumnValue(id));
            }
            columnValues.Add(CName.ToColumnValue(name));
            if (this.productName != null)
            {
                columnValues.Add(CProductName.ToColumnValue(productName));
            }
            if (this.well != null)
            {
                columnValues.Add(CWell.ToColumnValue(well.Value));
            }
            if (this.column != null)
            {
                columnValues.Add(CColumn.ToColumnValue(column.Value));
            }
            if (this.row != null)
            {
                columnValues.Add(CRow.ToColumnValue(row.Value));
            }
            if (this.type != null)
            {
                columnValues.Add(CType.ToColumnValue(type));
            }
            if (this.manufacturer != null)
            {
                columnValues.Add(CManufacturer.ToColumnValue(manufacturer));
            }
            return columnValues;
        }

        /// <summary>
        /// Lists each readable public instance property as Name=value by reflection, then the full
        /// type name; null values print as empty text.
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

        /// <summary>
        /// Referenced by GetTableStructure as the table's name.
        /// </summary>
        public const string Table_Name = "SourceContainer";
    }
}
