using System;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Column Structure
    /// </summary>
    internal class ColumnStructure
    {

        #region
        /// <summary>
        /// Index
        /// </summary>
        private int id;
        /// <summary>
        /// Column Name
        /// </summary>
        private string columnName;
        /// <summary>
        /// DataBase Column Type
        /// </summary>
        private Type columnType;

        /// <summary>
        /// Primary Key
        /// </summary>
        private bool isPrimaryKey;
        /// <summary>
        /// CaptionName
        /// </summary>
        private string captionName;
        /// <summary>
        /// Null or Not Null
        /// </summary>
        private bool isNullValue;



        /// <summary>
        /// Identity
        /// </summary>
        private bool isIdentity;
        /// <summary>
        /// AutoIncrement
        /// </summary>
        private bool isAutoIncrement;
        /// <summary>
        /// DefaultValue使用
        /// </summary>
        private bool isDefaultValue;
        /// <summary>
        /// Default Value
        /// </summary>
        private string defaultValue;


        #endregion
        #region Property
        /// <summary>
        /// Index
        /// </summary>
        public int ID
        {
            // ID is a plain settable value; nothing here keeps it unique.
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }



        /// <summary>
        /// Column Name
        /// </summary>
        public string ColumnName
        {
            get
            {
                return columnName;
            }

            set
            {
                columnName = value;
            }
        }

        /// <summary>
        /// DataBase Column Type
        /// </summary>
        public Type ColumnType
        {
            get
            {
                return columnType;
            }

            set
            {
                columnType = value;
            }
        }

        /// <summary>
        /// Primary Key
        /// </summary>
        public bool IsPrimaryKey
        {
            get
            {
                return isPrimaryKey;
            }

            set
            {
                isPrimaryKey = value;
            }
        }


        /// <summary>
        /// CaptionName
        /// </summary>
        public string CaptionName
        {
            get
            {
                return captionName;
            }

            set
            {
                captionName = value;
            }
        }

        /// <summary>
        /// Null or Not Null
        /// </summary>
        public bool IsNullValue
        {
            // IsNullValue and IsPrimaryKey are independent flags; nothing in this class relates
            // them.
            get
            {
                return isNullValue;
            }

            set
            {
                isNullValue = value;
            }
        }




        /// <summary>
        /// Identity
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                return isIdentity;
            }

            set
            {
                isIdentity = value;
            }
        }

        /// <summary>
        /// AutoIncrement
        /// </summary>
        public bool IsAutoIncrement
        {
            get
            {
                return isAutoIncrement;
            }

            set
            {
                isAutoIncrement = value;
            }
        }

        /// <summary>
        /// DefaultValue使用
        /// </summary>
        public bool IsDefaultValue
        {
            // Read-only: it changes only through the DefaultValue setter, so the flag and the
            // value cannot disagree.
            get
            {
                return isDefaultValue;
            }
        }

        /// <summary>
        /// Default Value
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return defaultValue;
            }

            set
            {
                // Assigning null clears the default flag, and any non-null string sets it.
                isDefaultValue = value != null;
                // The default is held as text, not as a value of ColumnType.
                defaultValue = value;
            }
        }

        #endregion







    }
}
