/*
 * Describes one imaged field of view by container name, well column and row, area, field index, z
 * index and time point, and maps it to and from the single table named by Table_Name.
 * GetDefaultStructure builds that table's schema, SetDataRow fills the struct from a DataRow, and
 * GetColumnValue produces column/value pairs for insert or update, all through the CN* names.
 * Every column is required, so no member is nullable and there is no DBNull handling.
 */
using System.Collections.Generic;
using System.Data;

using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    public struct ImagingPointData
    {
        /// <summary>
        /// This field is not readonly, so it can be reassigned at run time. GetDefaultStructure
        /// reads it on each call.
        /// </summary>
        public static string Table_Name = "ImagingPointDataTable";
        long id;
        /// <summary>
        /// ID (unique)自動付与
        /// </summary>
        public long ID { get { return id; } set { id = value; } }

        string containerName;

        public string ContainerName { get { return containerName; } set { containerName = value; } }

        int wellColumn;
        public int WellColumn { get { return wellColumn; } set { wellColumn = value; } }

        int wellRow;
        public int WellRow { get { return wellRow; } set { wellRow = value; } }

        int area;

        public int Area { get { return area; } set { area = value; } }
        /// <summary>
        /// FOVのindex毎に順番に付与された番号
        /// </summary>
        int fieldIndex;
        public int FieldIndex { get { return fieldIndex; } set { fieldIndex = value; } }
        /// <summary>
        /// FOVのz方向の位置を示すインデックス。無しの場合は-1
        /// </summary>
        int zIndex;
        /// <summary>
        /// A default struct has ZIndex 0, not -1, so a record with no z position must be given -1
        /// explicitly. The same holds for TimePoint.
        /// </summary>
        public int ZIndex { get { return zIndex; } set { zIndex = value; } }
        /// <summary>
        /// timelapseのインデックスを示すインデックス。無しの場合は-1
        /// </summary>
        int timePoint;
        public int TimePoint { get { return timePoint; } set { timePoint = value; } }

        public static string CNID { get { return "ID"; } }
        public static string CNContainerName { get { return "ContainerName"; } }
        public static string CNWellColumn { get { return "WellColumn"; } }
        public static string CNWellRow { get { return "WellRow"; } }
        public static string CNArea { get { return "Area"; } }
        public static string CNFieldIndex { get { return "FieldIndex"; } }
        public static string CNZIndex { get { return "ZIndex"; } }
        public static string CNTimePoint { get { return "TimePoint"; } }


        /// <summary>
        /// ID is the auto-increment primary key, the seven other columns keep default settings, and
        /// each of the six integer columns gets its own index.
        /// </summary>
        static internal TableStructure GetDefaultStructure()
        {
            var ret = new TableStructure
            {
                TableName = Table_Name
            };
            ColumnStructure cs;
            ret.PrimaryKeyList.Add(cs = new ColumnStructure { ColumnName = CNID, ColumnType = typeof(long), IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true });
            ret.ColumnDic.Add(CNID, cs);
            ret.ColumnDic.Add(CNContainerName, new ColumnStructure { ColumnName = CNContainerName, ColumnType = typeof(string) });
            ret.ColumnDic.Add(CNWellColumn, new ColumnStructure { ColumnName = CNWellColumn, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNWellRow, new ColumnStructure { ColumnName = CNWellRow, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNArea, new ColumnStructure { ColumnName = CNArea, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNFieldIndex, new ColumnStructure { ColumnName = CNFieldIndex, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNZIndex, new ColumnStructure { ColumnName = CNZIndex, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNTimePoint, new ColumnStructure { ColumnName = CNTimePoint, ColumnType = typeof(int) });
            ret.IndexList.Add(new IndexStructure(CNWellColumn, Table_Name));
            ret.IndexList.Add(new IndexStructure(CNWellRow, Table_Name));
            ret.IndexList.Add(new IndexStructure(CNArea, Table_Name));
            ret.IndexList.Add(new IndexStructure(CNFieldIndex, Table_Name));
            ret.IndexList.Add(new IndexStructure(CNZIndex, Table_Name));
            ret.IndexList.Add(new IndexStructure(CNTimePoint, Table_Name));
            return ret;
        }

        /// <summary>
        /// DataRowからプロパティに値を設定する
        /// </summary>
        /// <param name="row"></param>
        public void SetDataRow(DataRow row)
        {
            // No column is checked for DBNull, so a null in any of them throws
            // InvalidCastException on the cast. Integer columns are unboxed as long and then
            // narrowed to int. Because this is a struct, only the variable the call is made on
            // changes.
            ID = (long)row[CNID];
            ContainerName = (string)row[CNContainerName];
            WellColumn = (int)(long)row[CNWellColumn];
            WellRow = (int)(long)row[CNWellRow];
            Area = (int)(long)row[CNArea];
            FieldIndex = (int)(long)row[CNFieldIndex];
            ZIndex = (int)(long)row[CNZIndex];
            TimePoint = (int)(long)row[CNTimePoint];

        }

        /// <summary>
        /// 挿入、更新処理要の値を取得する
        /// </summary>
        /// <returns></returns>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();
            // ID is sent only when positive, leaving a new record's ID to the auto-increment
            // column. Every other column is always sent, including a null ContainerName.
            if (ID > 0)
                ret.Add(new ColumnValue(CNID, ID, typeof(long)));
            ret.Add(new ColumnValue(CNContainerName, ContainerName, typeof(string)));
            ret.Add(new ColumnValue(CNWellColumn, WellColumn, typeof(int)));
            ret.Add(new ColumnValue(CNWellRow, WellRow, typeof(int)));
            ret.Add(new ColumnValue(CNArea, Area, typeof(int)));
            ret.Add(new ColumnValue(CNFieldIndex, FieldIndex, typeof(int)));
            ret.Add(new ColumnValue(CNZIndex, ZIndex, typeof(int)));
            ret.Add(new ColumnValue(CNTimePoint, TimePoint, typeof(int)));


            // Example: ID 0 with all other fields set gives seven entries, ContainerName through
            // TimePoint, in schema order.
            return ret;
        }
    }
}
