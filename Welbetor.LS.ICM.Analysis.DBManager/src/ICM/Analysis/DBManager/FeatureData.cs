/*
 * Holds one measured object's record (pixel and micron position, area, intensity and a note),
 * linked to another row by WellDataID, and maps it to and from a database table. CreateStructure
 * describes the table, whose name is built per object by CreateObjectTableName. SetDataRow fills
 * the struct from a DataRow read from that table, and GetColumnValue turns it into column/value
 * pairs for insert or update. All three use the CN* names, so adding or renaming a column means
 * changing each of them. Optional measurements are nullable: DBNull on read and an omitted column
 * on write.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// PositionDataListのための構造体
    /// </summary>
    public struct FeatureData
    {
        /// <summary>
        /// Only the suffix of the real table name, which CreateObjectTableName builds by putting
        /// the object name in front.
        /// </summary>
        public static readonly string Table_Name = "FeatureDataTable";
        long id;
        /// <summary>
        /// ID (unique)自動付与
        /// </summary>
        public long ID { get { return id; } set { id = value; } }

        long wellDataID;
        /// <summary>
        /// Foreign  Keyのようなもの
        /// </summary>
        public long WellDataID { get { return wellDataID; } set { wellDataID = value; } }

        /// <summary>
        /// pixels
        /// </summary>
        double column_pix;
        /// <summary>
        /// pixels
        /// </summary>
        public double Column_pix { get { return column_pix; } set { column_pix = value; } }

        /// <summary>
        /// pixels
        /// </summary>
        double row_pix;
        /// <summary>
        /// pixels
        /// </summary>
        public double Row_pix { get { return row_pix; } set { row_pix = value; } }

        /// <summary>
        /// micron
        /// </summary>
        double? column_um;
        /// <summary>
        /// micron
        /// </summary>
        public double? Column_um { get { return column_um; } set { column_um = value; } }

        /// <summary>
        /// micron
        /// </summary>
        double? row_um;
        /// <summary>
        /// micron
        /// </summary>
        public double? Row_um { get { return row_um; } set { row_um = value; } }

        /// <summary>
        /// Object面積(pix)
        /// </summary>
        int? area_pix;
        /// <summary>
        /// Object面積(pix)
        /// </summary>
        public int? Area_pix { get { return area_pix; } set { area_pix = value; } }


        /// <summary>
        /// Object面積(μm*μm = um2)
        /// </summary>
        double? area_um;
        /// <summary>
        /// Object面積(μm*μm = um2)
        /// </summary>
        public double? Area_um { get { return area_um; } set { area_um = value; } }



        /// <summary>
        /// 蛍光強度
        /// </summary>
        int? intensity;
        /// <summary>
        /// 蛍光強度
        /// </summary>
        public int? Intensity { get { return intensity; } set { intensity = value; } }


        /// <summary>
        /// 蛍光強度(Superクラスの平均)
        /// </summary>
        double? meanIntensity;
        /// <summary>
        /// 蛍光強度(Superクラスの平均)
        /// </summary>
        public double? MeanIntensity { get { return meanIntensity; } set { meanIntensity = value; } }

        string note;
        /// <summary>
        /// 備考
        /// </summary>
        public string Note { get { return note; } set { note = value; } }

        /// <summary>
        /// There are no spaces after the WID value, so ID 3, WellDataID 7, column 1.5, row 2 and a
        /// null note print as "ID:3 WID:7C:1.5R:2Note:". A null note adds empty text.
        /// </summary>
        public override string ToString()
        {
            return "ID:" + ID.ToString() + " WID:" + WellDataID.ToString() + "C:" + column_pix.ToString() + "R:" + row_pix.ToString() + "Note:" + note;
        }


        /// <summary>
        /// These column names are shared by CreateStructure, SetDataRow and GetColumnValue, and
        /// each matches its property name.
        /// </summary>
        public static string CNID { get { return "ID"; } }
        public static string CNWellDataID { get { return "WellDataID"; } }
        public static string CNColumn_pix { get { return "Column_pix"; } }
        public static string CNRow_pix { get { return "Row_pix"; } }
        public static string CNColumn_um { get { return "Column_um"; } }
        public static string CNRow_um { get { return "Row_um"; } }
        public static string CNArea_pix { get { return "Area_pix"; } }
        public static string CNArea_um { get { return "Area_um"; } }
        public static string CNIntensity { get { return "Intensity"; } }
        public static string CNMeanIntensity { get { return "MeanIntensity"; } }
        public static string CNNote { get { return "Note"; } }



        /// <summary>
        /// For objectName "Cell" this returns "Cell_FeatureDataTable".
        /// </summary>
        static public string CreateObjectTableName(string objectName)
        {
            return objectName + "_" + Table_Name;
        }

        /// <summary>
        /// ID is the only primary key, marked auto-increment and not nullable, and the shared cs
        /// variable puts it in both PrimaryKeyList and ColumnDic. The other ten columns keep
        /// default ColumnStructure settings.
        /// </summary>
        static internal TableStructure CreateStructure(string objectName)
        {
            var ret = new TableStructure
            {
                TableName = CreateObjectTableName(objectName),
            };
            ColumnStructure cs;
            ret.PrimaryKeyList.Add(cs = new ColumnStructure { ColumnName = CNID, ColumnType = typeof(long), IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true });
            ret.ColumnDic.Add(CNID, cs);
            ret.ColumnDic.Add(CNWellDataID, new ColumnStructure { ColumnName = CNWellDataID, ColumnType = typeof(long) });
            ret.ColumnDic.Add(CNColumn_pix, new ColumnStructure { ColumnName = CNColumn_pix, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNRow_pix, new ColumnStructure { ColumnName = CNRow_pix, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNColumn_um, new ColumnStructure { ColumnName = CNColumn_um, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNRow_um, new ColumnStructure { ColumnName = CNRow_um, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNArea_pix, new ColumnStructure { ColumnName = CNArea_pix, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNArea_um, new ColumnStructure { ColumnName = CNArea_um, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNIntensity, new ColumnStructure { ColumnName = CNIntensity, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNMeanIntensity, new ColumnStructure { ColumnName = CNMeanIntensity, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNNote, new ColumnStructure { ColumnName = CNNote, ColumnType = typeof(string) });
            // WellDataID is the only indexed column.
            ret.IndexList.Add(new IndexStructure(CNWellDataID, Table_Name));
            return ret;
        }
        /// <summary>
        /// DataRowからプロパティに値を設定する
        /// </summary>
        /// <param name="row"></param>
        public void SetDataRow(DataRow row)
        {
            // The four required columns are cast with no DBNull check, so a null in any of them
            // throws InvalidCastException. Unboxing needs the exact stored type: long for the IDs
            // and double for the positions.
            ID = (long)row[CNID];
            WellDataID = (long)row[CNWellDataID];
            Column_pix = (double)row[CNColumn_pix];
            Row_pix = (double)row[CNRow_pix];
            // An optional column holding DBNull leaves the property's current value as it is, so a
            // reused instance keeps its earlier values for those columns. FeatureData is a struct,
            // so this call changes only the variable it is made on.
            if (row[CNColumn_um] != System.DBNull.Value)
                Column_um = (double)row[CNColumn_um];
            if (row[CNRow_um] != System.DBNull.Value)
                Row_um = (double)row[CNRow_um];
            // Integer columns come back boxed as long. They are unboxed to long and then narrowed
            // to int, because unboxing straight to int would throw InvalidCastException.
            if (row[CNArea_pix] != System.DBNull.Value)
                Area_pix = (int)(long)row[CNArea_pix];
            if (row[CNArea_um] != System.DBNull.Value)
                Area_um = (double)row[CNArea_um];
            if (row[CNIntensity] != System.DBNull.Value)
                Intensity = (int)(long)row[CNIntensity];
            if (row[CNMeanIntensity] != System.DBNull.Value)
                MeanIntensity = (double)row[CNMeanIntensity];
            if (row[CNNote] != System.DBNull.Value)
                Note = (string)row[CNNote];
        }

        /// <summary>
        /// 挿入、更新処理要の値を取得する
        /// </summary>
        /// <returns></returns>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();
            // An ID of zero or less, as in a default struct, is left out, so the auto-increment ID
            // column supplies one. A positive ID is sent as it is.
            if (ID > 0)
                ret.Add(new ColumnValue(CNID, ID, typeof(long)));
            ret.Add(new ColumnValue(CNWellDataID, WellDataID, typeof(long)));
            ret.Add(new ColumnValue(CNColumn_pix, Column_pix, typeof(double)));
            ret.Add(new ColumnValue(CNRow_pix, Row_pix, typeof(double)));
            // Null optional values are left out rather than sent as null. Example: ID 5,
            // WellDataID 2, Area_pix 12 and every other optional value null give five entries: ID,
            // WellDataID, Column_pix, Row_pix and Area_pix.
            if (Column_um != null)
                ret.Add(new ColumnValue(CNColumn_um, Column_um, typeof(double)));
            if (Row_um != null)
                ret.Add(new ColumnValue(CNRow_um, Row_um, typeof(double)));
            if (Area_pix != null)
                ret.Add(new ColumnValue(CNArea_pix, Area_pix, typeof(int)));
            if (Area_um != null)
                ret.Add(new ColumnValue(CNArea_um, Area_um, typeof(double)));
            if (Intensity != null)
                ret.Add(new ColumnValue(CNIntensity, Intensity, typeof(int)));
            if (MeanIntensity != null)
                ret.Add(new ColumnValue(CNMeanIntensity, MeanIntensity, typeof(double)));
            if (Note != null)
                ret.Add(new ColumnValue(CNNote, Note, typeof(string)));

            return ret;
        }
    }
}
