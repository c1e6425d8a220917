/*
 * Holds the values SoftName, SoftVersion, CreateDate, CreateUser, MeasurementBlock and
 * EnabledZIndex in a key/value table with ID, Name, Type and Value columns. GetTableStructure
 * caches the column layout, GetDBInsertValue emits one row per value as parallel column arrays,
 * and GetInstance sets the properties back by reflection through private setters named after each
 * row's Name plus "DB", which parse the stored text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Reflection;
using Welbetor.LS.Utility.SQLite;
using YDateTime = System.DateTimeOffset;

namespace Welbetor.LS.PFAnalysis.Region
{
    public class DBInfo
    {
        #region Properties
        public string SoftName
        {
            get { return this.softName; }
            set { this.softName = value; }
        }
        /// <summary>
        /// Reached only by reflection from GetInstance; string values are taken as stored, while
        /// the setters for the other types parse their text.
        /// </summary>
        private string SoftNameDB { set { this.SoftName = value; } }
        private string softName;

        public string SoftVersion
        {
            get { return this.softVersion; }
            set { this.softVersion = value; }
        }
        private string SoftVersionDB { set { this.softVersion = value; } }
        private string softVersion;
        
        public YDateTime CreateDate
        {
            get { return this.createDate; }
            set { this.createDate = value; }
        }
        /// <summary>
        /// YDateTime is an alias of DateTimeOffset; Parse throws on text it cannot read as a date
        /// and time.
        /// </summary>
        private string CreateDateDB { set { this.CreateDate = YDateTime.Parse(value); } }
        private YDateTime createDate;

        public string CreateUser
        {
            get { return this.createUser; }
            set { this.createUser = value; }
        }
        private string CreateUserDB { set { this.CreateUser = value; } }
        private string createUser;

        public int MeasurementBlock
        {
            get { return this.measurementBlock; }
            set { this.measurementBlock = value; }
        }
        private string MeasurementBlockDB { set { this.MeasurementBlock = int.Parse(value); } }
        private int measurementBlock ;

        public bool EnabledZIndex
        {
            get { return this.enabledZIndex; }
            set { this.enabledZIndex = value; }
        }
        /// <summary>
        /// bool.Parse accepts, ignoring case, the "True" or "False" text that GetDBInsertValue
        /// writes for this value.
        /// </summary>
        private string EnabledZIndexDB { set { this.EnabledZIndex = bool.Parse(value); } }
        private bool enabledZIndex = false;
        #endregion

        #region TableStructureDefine

        public const string Table_Name = "DBInfo";

        internal static readonly ColumnDefine
            CID = new ColumnDefine("ID", typeof(int)),
            CName = new ColumnDefine("Name", typeof(string)),
            CType = new ColumnDefine("Type", typeof(Type), typeof(string)),
            CValue = new ColumnDefine("Value", typeof(string));

        internal static TableStructure tableStructure = null;

        /// <summary>
        /// Built once and cached; ID is the auto-increment identity primary key that may not be
        /// null, and Name, Type and Value carry only a column type. Callers share the cached
        /// instance.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
                return tableStructure;

            TableStructure table = new TableStructure() { TableName = Table_Name };

            ColumnStructure columnId = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(columnId);
            table.ColumnDic.Add(CID.Name, columnId);

            table.ColumnDic.Add(CName.Name, new ColumnStructure() { ColumnName = CName.Name, ColumnType = CName.DBStructureType });
            table.ColumnDic.Add(CType.Name, new ColumnStructure() { ColumnName = CType.Name, ColumnType = CType.DBStructureType });
            table.ColumnDic.Add(CValue.Name, new ColumnStructure() { ColumnName = CValue.Name, ColumnType = CValue.DBStructureType });

            tableStructure = table;
            return table;
        }

        /// <summary>
        /// Returns null for a null table; otherwise starts from defaults (strings null,
        /// EnabledZIndex false, MeasurementBlock 0) and applies rows in order, so a repeated Name
        /// overwrites the earlier one. Every Name must have a matching private ...DB setter, and
        /// every Value cell must be a string because those setters take strings.
        /// </summary>
        internal static DBInfo GetInstance(System.Data.DataTable table)
        {
            if (table == null)
                return null;

            object result = new DBInfo();

            Type instanceType = result.GetType();

            foreach (System.Data.DataRow row in table.Rows)
            {
                var name = (string)row[CName.Name];
                var valueType = Type.GetType((string)row[CType.Name]);
                var value = row[CValue.Name];

                instanceType.GetProperty(name + "DB", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(result, value);
            }

            return (DBInfo)result;
        }
        #endregion

        #region TableProcession

        /// <summary>
        /// The three string values are left out when null, while CreateDate, MeasurementBlock and
        /// EnabledZIndex are value types and always get a row, so the shortest result has IDs [3,
        /// 5, 6]. Values are collected as object because CreateDate and MeasurementBlock are added
        /// as boxed values, not text.
        /// </summary>
        internal Dictionary<string, Array> GetDBInsertValue()
        {
            List<int> valuesOfID = new List<int>();
            List<string> valuesOfName = new List<string>();
            List<string> valuesOfType = new List<string>();
            List<object> valuesOfValue = new List<object>();
            string stringType = typeof(string).FullName;
            string dateType = typeof(System.DateTimeOffset).FullName;

            if (this.SoftName != null)
            {
                valuesOfID.Add(1);
                valuesOfName.Add(nameof(SoftName));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.SoftName);
            }

            if (this.SoftVersion != null)
            {
                valuesOfID.Add(2);
                valuesOfName.Add(nameof(SoftVersion));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.SoftVersion);
            }

            // Written even when never assigned, in which case the value is
            // default(DateTimeOffset).
            valuesOfID.Add(3);
            valuesOfName.Add(nameof(CreateDate));
            valuesOfType.Add(dateType);
            valuesOfValue.Add(this.CreateDate);

            if (this.CreateUser != null)
            {
                valuesOfID.Add(4);
                valuesOfName.Add(nameof(CreateUser));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.CreateUser);
            }

            valuesOfID.Add(5);
            valuesOfName.Add(nameof(MeasurementBlock));
            valuesOfType.Add(stringType);
            valuesOfValue.Add(this.MeasurementBlock);
            
            valuesOfID.Add(6);
            valuesOfName.Add(nameof(EnabledZIndex));
            valuesOfType.Add(stringType);
            // bool.ToString gives "True" or "False", the text that EnabledZIndexDB parses back.
            valuesOfValue.Add(this.EnabledZIndex.ToString());
            
            return new Dictionary<string, Array>()
            {
                { CID.Name, valuesOfID.ToArray() },
                { CName.Name, valuesOfName.ToArray() },
                { CType.Name, valuesOfType.ToArray() },
                { CValue.Name, valuesOfValue.ToArray() }
            };
        }
        #endregion
    }
}
