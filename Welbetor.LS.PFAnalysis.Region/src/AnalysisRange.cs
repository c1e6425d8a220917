/*
 * Holds optional Z and timepoint bounds and steps and stores them in a key/value table with ID,
 * Name, Type and Value columns, one row per set property. GetTableStructure describes that table
 * and caches it, GetDBInsertValue turns the set properties into parallel column arrays for
 * inserting, and GetInstance rebuilds an object from the rows. Reading goes through reflection:
 * each row's Name plus "DB" selects a private string setter that parses the text back, so a row
 * written as MinZ is read through MinZDB.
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
    public class AnalysisRange
    {
        #region Properties
        /// <summary>
        /// Null means the value was not set; such a property gets no row in GetDBInsertValue and
        /// stays null after GetInstance when its row is absent.
        /// </summary>
        public int? MinZ
        {
            get { return this.minZ; }
            set { this.minZ = value; }
        }
        /// <summary>
        /// Reached only by reflection from GetInstance, via the row name "MinZ" plus "DB";
        /// int.Parse throws on text that is not an integer. The same pattern repeats for each
        /// property below.
        /// </summary>
        private string MinZDB { set { this.MinZ = int.Parse(value); } }
        private int? minZ;

        public int? MaxZ
        {
            get { return this.maxZ; }
            set { this.maxZ = value; }
        }
        private string MaxZDB { set { this.MaxZ = int.Parse(value); } }
        private int? maxZ;

        public int? StepZ
        {
            get { return this.stepZ; }
            set { this.stepZ = value; }
        }
        private string StepZDB { set { this.StepZ = int.Parse(value); } }
        private int? stepZ;

        public int? MinTimepoint
        {
            get { return this.minTimepoint; }
            set { this.minTimepoint = value; }
        }
        private string MinTimepointDB { set { this.MinTimepoint = int.Parse(value); } }
        private int? minTimepoint;

        public int? MaxTimepoint
        {
            get { return this.maxTimepoint; }
            set { this.maxTimepoint = value; }
        }
        private string MaxTimepointDB { set { this.MaxTimepoint = int.Parse(value); } }
        private int? maxTimepoint;

        public int? StepTimepoint
        {
            get { return this.stepTimepoint; }
            set { this.stepTimepoint = value; }
        }
        private string StepTimepointDB { set { this.StepTimepoint = int.Parse(value); } }
        private int? stepTimepoint;
        #endregion

        #region TableStructureDefine

        public const string Table_Name = "AnalysisRange";

        internal static readonly ColumnDefine
            CID = new ColumnDefine("ID", typeof(int)),
            CName = new ColumnDefine("Name", typeof(string)),
            CType = new ColumnDefine("Type", typeof(Type), typeof(string)),
            CValue = new ColumnDefine("Value", typeof(string));

        /// <summary>
        /// Cached result of GetTableStructure; null until the first call.
        /// </summary>
        internal static TableStructure tableStructure = null;

        /// <summary>
        /// Builds the layout once: ID as an auto-increment identity primary key that may not be
        /// null, then Name, Type and Value with only a column type each. Later calls return the
        /// same instance, so a change made to it by one caller is seen by all later callers.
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
        /// Returns null for a null table and an object with all properties null for a table with no
        /// rows. Rows are applied in table order, so when two rows share a Name the later one wins;
        /// every Name must match one of the private ...DB setters, as there is no branch that skips
        /// unknown names.
        /// </summary>
        internal static AnalysisRange GetInstance(System.Data.DataTable table)
        {
            if (table == null)
                return null;

            object result = new AnalysisRange();

            Type instanceType = result.GetType();

            foreach (System.Data.DataRow row in table.Rows)
            {
                var name = (string)row[CName.Name];
                var valueType = Type.GetType((string)row[CType.Name]);
                var value = row[CValue.Name];

                // NonPublic is required because the ...DB setters are private; the raw cell is
                // passed through, so each Value cell must hold a string.
                instanceType.GetProperty(name + "DB", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(result, value);
            }

            return (AnalysisRange)result;
        }
        #endregion

        #region TableProcession

        /// <summary>
        /// Each branch appends to all four lists together, so the arrays always have equal length
        /// and index i across them forms one row. IDs are fixed per property rather than counted:
        /// with only MaxZ = 10 and StepTimepoint = 2 set, ID is [2, 6], Name is ["MaxZ",
        /// "StepTimepoint"] and Value is ["10", "2"]. With nothing set all four arrays are empty.
        /// </summary>
        internal Dictionary<string, Array> GetDBInsertValue()
        {
            List<int> valuesOfID = new List<int>();
            List<string> valuesOfName = new List<string>();
            List<string> valuesOfType = new List<string>();
            List<object> valuesOfValue = new List<object>();
            string stringType = typeof(string).FullName;
            string dateType = typeof(YDateTime).FullName;

            if (this.MinZ != null)
            {
                valuesOfID.Add(1);
                // nameof keeps the stored Name equal to the property name, which GetInstance
                // relies on when it appends "DB".
                valuesOfName.Add(nameof(MinZ));
                valuesOfType.Add(stringType);
                // Stored as text so it matches the string-typed Value column and the int.Parse in
                // MinZDB.
                valuesOfValue.Add(this.MinZ.Value.ToString());
            }

            if (this.MaxZ != null)
            {
                valuesOfID.Add(2);
                valuesOfName.Add(nameof(MaxZ));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.MaxZ.Value.ToString());
            }

            if (this.StepZ != null)
            {
                valuesOfID.Add(3);
                valuesOfName.Add(nameof(StepZ));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.StepZ.Value.ToString());
            }

            if (this.MinTimepoint != null)
            {
                valuesOfID.Add(4);
                valuesOfName.Add(nameof(MinTimepoint));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.MinTimepoint.Value.ToString());
            }

            if (this.MaxTimepoint != null)
            {
                valuesOfID.Add(5);
                valuesOfName.Add(nameof(MaxTimepoint));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.MaxTimepoint.Value.ToString());
            }

            if (this.StepTimepoint != null)
            {
                valuesOfID.Add(6);
                valuesOfName.Add(nameof(StepTimepoint));
                valuesOfType.Add(stringType);
                valuesOfValue.Add(this.StepTimepoint.Value.ToString());
            }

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
