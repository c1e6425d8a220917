using System;
using System.Data;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Column Structure
    /// </summary>
    public struct ColumnDefine
    {
        #region 変数

        /// <summary>
        /// Column Name
        /// </summary>
        private string name;
        /// <summary>
        /// Column Caption
        /// </summary>
        private string caption;
        /// <summary>
        /// DataBase Column Type
        /// </summary>
        private Type dbStructureType;
        /// <summary>
        /// Data Type
        /// </summary>
        private Type dataType;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column Name</param>
        /// <param name="type">Column Type = DB Structure</param>
        public ColumnDefine(string name, Type type)
        {
            // ColumnDefine is a struct, so changing a property on a copy, such as one read from a
            // list, leaves the original unchanged.
            this.name = name;
            // The caption defaults to the column name when none is given.
            this.caption = name;
            this.dataType = type;
            // Both types are the same here; use the overloads with two types when the data type
            // and the stored type differ.
            this.dbStructureType = type;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column Name</param>
        /// <param name="caption">Column Caption</param>
        /// <param name="type">Column Type = DB Structure</param>
        public ColumnDefine(string name, string caption, Type type)
        {
            this.name = name;
            this.caption = caption;
            this.dataType = type;
            this.dbStructureType = type;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column Name</param>
        /// <param name="dataType">DataType</param>
        /// <param name="dbStructureType">DBStructure</param>
        public ColumnDefine(string name, Type dataType, Type dbStructureType )
        {
            this.name = name;
            this.caption = name;
            this.dataType = dataType;
            this.dbStructureType = dbStructureType;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column Name</param>
        /// <param name="caption">Column Caption</param>
        /// <param name="dataType">DataType</param>
        /// <param name="dbStructureType">DBStructure</param>
        public ColumnDefine(string name, string caption, Type dataType, Type dbStructureType)
        {
            this.name = name;
            this.caption = caption;
            this.dataType = dataType;
            this.dbStructureType = dbStructureType;
        }
        #endregion

        #region Property

        /// <summary>
        /// Column Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Column Caption
        /// </summary>
        public string Caption
        {
            get
            {
                return caption;
            }

            set
            {
                caption = value;
            }
        }

        /// <summary>
        /// DataBase Column Type
        /// </summary>
        public Type DBStructureType
        {
            get
            {
                return dbStructureType;
            }

            set
            {
                dbStructureType = value;
            }
        }

        /// <summary>
        /// Data Type
        /// </summary>
        public Type DataType
        {
            get
            {
                return dataType;
            }

            set
            {
                dataType = value;
            }
        }
        #endregion

        /// <summary>
        /// Column Define -> Column Value
        /// </summary>
        /// <param name="value">value</param>
        /// <returns></returns>
        internal ColumnValue ToColumnValue(object value)
        {
            // The ColumnValue is typed with the database structure type, not DataType. The value
            // itself is not converted, so when the two types differ, the value and its declared
            // type can disagree.
            return new ColumnValue(this.name, value, this.dbStructureType);
        }


        public override string ToString()
        {
            Type type = this.GetType();
            // Same format as ColumnValue: Name, Caption, DBStructureType and DataType, then the
            // full type name. Reflection does not guarantee the property order.
            System.Reflection.PropertyInfo[] info = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            StringBuilder builder = new StringBuilder();
            foreach (var i in info)
            {
                if (i.CanRead)
                {
                    builder.Append(i.Name + "=" + i.GetValue(this)?.ToString() + ", ");

                }
            }
            builder.Append(type.FullName);
            return builder.ToString();
        }
    }
}
