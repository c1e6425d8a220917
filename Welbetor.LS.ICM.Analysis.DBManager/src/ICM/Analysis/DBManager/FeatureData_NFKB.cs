/*
 * Holds one cell's NF-κB feature record and maps it to and from a database table. The static CN*
 * names are the single source of column names for CreateStructure (the table layout), SetDataRow
 * (reading a DataRow) and GetColumnValue (building the column/value list for writing). Nullable
 * fields stand for optional columns: a DBNull cell leaves them unset on read, and a null field is
 * left out on write. The type is a mutable struct, so SetDataRow must be called on a variable.
 * Calling it on a value taken from a list indexer would only change a temporary copy.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    public struct FeatureData_NFKB
    {
        /// <summary>
        /// Row key; zero by default, and GetColumnValue writes the ID column only when this is
        /// positive.
        /// </summary>
        private long id;
        private long wellDataID;
        /// <summary>
        /// Pixel coordinates are non-nullable, so they are always written and must be present when
        /// read.
        /// </summary>
        private double column_pix;
        private double row_pix;
        /// <summary>
        /// Every nullable field from here on is null when its column held DBNull on read, and is
        /// left out of GetColumnValue while null.
        /// </summary>
        private double? column_um;
        private double? row_um;
        private int? area_pix;
        private double? area_um;
        private int? nucCh2_Intensity;
        private double? nucCh2_MeanIntensity;
        private int? cytoCh2_Intensity;
        private double? cytoCh2_MeanIntensity;
        private int? nucCh1_Intensity;
        private double? nucCh1_MeanIntensity;
        private double? meanIntensityRatio;
        /// <summary>
        /// Optional free text; a null note is left out on write and appears as empty text in
        /// ToString.
        /// </summary>
        private string note;

        /// <summary>
        /// ID
        /// </summary>
        public long ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// WellDataID
        /// </summary>
        public long WellDataID
        {
            get { return wellDataID; }
            set { wellDataID = value; }
        }
        /// <summary>
        /// 細胞のX座標（pixel）
        /// </summary>
        public double Column_pix
        {
            get { return column_pix; }
            set { column_pix = value; }
        }

        /// <summary>
        /// 細胞のY座標（pixel）
        /// </summary>
        public double Row_pix
        {
            get { return row_pix; }
            set { row_pix = value; }
        }
        /// <summary>
        /// 細胞のX座標（um）
        /// </summary>
        public double? Column_um
        {
            get { return column_um; }
            set { column_um = value; }
        }

        /// <summary>
        /// 細胞のY座標（um）
        /// </summary>
        public double? Row_um
        {
            get { return row_um; }
            set { row_um = value; }
        }

        /// <summary>
        /// 領域の面積（pixel）
        /// </summary>
        public int? Area_pix
        {
            get { return area_pix; }
            set { area_pix = value; }
        }

        /// <summary>
        /// 領域の面積（um）
        /// </summary>
        public double? Area_um
        {
            get { return area_um; }
            set { area_um = value; }
        }

        /// <summary>
        /// 核領域のチャネル2（NF-KB）の輝度値
        /// </summary>
        public int? NucCh2_Intensity
        {
            get { return nucCh2_Intensity; }
            set { nucCh2_Intensity = value; }
        }

        /// <summary>
        /// 核領域のチャネル2（NF-KB）の平均輝度値
        /// </summary>
        public double? NucCh2_MeanIntensity
        {
            get { return nucCh2_MeanIntensity; }
            set { nucCh2_MeanIntensity = value; }
        }

        /// <summary>
        /// 細胞質領域のチャネル2（NF-KB）の輝度値
        /// </summary>
        public int? CytoCh2_Intensity
        {
            get { return cytoCh2_Intensity; }
            set { cytoCh2_Intensity = value; }
        }

        /// <summary>
        /// 細胞質領域のチャネル2（NF-KB）の平均輝度値
        /// </summary>
        public double? CytoCh2_MeanIntensity
        {
            get { return cytoCh2_MeanIntensity; }
            set { cytoCh2_MeanIntensity = value; }
        }

        /// <summary>
        /// 核領域のChannel1（Hoechst）の輝度値
        /// </summary>
        public int? NucCh1_Intensity
        {
            get { return nucCh1_Intensity; }
            set { nucCh1_Intensity = value; }
        }

        /// <summary>
        /// 核領域のChannel1（Hoechst）の平均輝度値
        /// </summary>
        public double? NucCh1_MeanIntensity
        {
            get { return nucCh1_MeanIntensity; }
            set { nucCh1_MeanIntensity = value; }
        }

        /// <summary>
        /// 平均輝度値の比
        /// </summary>
        public double? MeanIntensityRatio
        {
            get { return meanIntensityRatio; }
            set { meanIntensityRatio = value; }
        }

        /// <summary>
        /// 備考
        /// </summary>
        public string Note
        {
            get => note;
            set => note = value;
        }
        /// <summary>
        /// Joins ID, WellDataID, the pixel coordinates and Note into one line. Numbers use the
        /// current culture's format, and a null note concatenates as empty. For example, ID 5,
        /// WellDataID 2, column 10.5, row 3 and no note give "ID:5 WID:2C:10.5R:3Note:".
        /// </summary>
        public override string ToString()
        {
            return "ID:" + ID.ToString()
                + " WID:" + WellDataID.ToString()
                + "C:" + column_pix.ToString()
                + "R:" + row_pix.ToString()
                + "Note:" + note;
        }

        /// <summary>
        /// 列名：ID
        /// </summary>
        public static string CNID => "ID";

        /// <summary>
        /// 列名：WellDataID
        /// </summary>
        public static string CNWellDataID => "WellDataID";

        /// <summary>
        /// 列名：Column_pix
        /// </summary>
        public static string CNColumn_pix => "Column_pix";

        /// <summary>
        /// 列名：Row_pix
        /// </summary>
        public static string CNRow_pix => "Row_pix";

        /// <summary>
        /// 列名：Column_um
        /// </summary>
        public static string CNColumn_um => "Column_um";

        /// <summary>
        /// 列名：Row_um
        /// </summary>
        public static string CNRow_um => "Row_um";

        /// <summary>
        /// 列名：Area_pix
        /// </summary>
        public static string CNArea_pix => "Area_pix";

        /// <summary>
        /// 列名：Area_um
        /// </summary>
        public static string CNArea_um => "Area_um";

        /// <summary>
        /// 列名：NucCh2_Intensity
        /// </summary>
        public static string CNNucCh2_Intensity => "NucCh2_Intensity";

        /// <summary>
        /// 列名：NucCh2_MeanIntensity
        /// </summary>
        public static string CNNucCh2_MeanIntensity => "NucCh2_MeanIntensity";

        /// <summary>
        /// 列名：CytoCh2_Intensity
        /// </summary>
        public static string CNCytoCh2_Intensity => "CytoCh2_Intensity";

        /// <summary>
        /// 列名：CytoCh2_MeanIntensity
        /// </summary>
        public static string CNCytoCh2_MeanIntensity => "CytoCh2_MeanIntensity";

        /// <summary>
        /// 列名：NucCh1_Intensity
        /// </summary>
        public static string CNNucCh1_Intensity => "NucCh1_Inten";

        /// <summary>
        /// 列名：NucCh1_MeanIntensity
        /// </summary>
        public static string CNNucCh1_MeanIntensity => "NucCh1_MeanIntensity";

        /// <summary>
        /// 列名：MeanIntensityRatio
        /// </summary>
        public static string CNMeanIntensityRatio => "MeanIntensityRatio";

        /// <summary>
        /// テーブル名
        /// </summary>
        public readonly static string Table_Name = "NFkBFeatureDataTable";

        /// <summary>
        /// 列名：Note
        /// </summary>
        public static string CNNote => "Note";

        /// <summary>
        /// Returns the same fixed table name that CreateStructure, TestFeatureDB.GetNFkBData and
        /// the other readers use.
        /// </summary>
        public static string CreateObjectTableName() => Table_Name;
        /// <summary>
        /// Builds the table description: ID as an auto-increment primary key, one entry per stored
        /// field, and an index on WellDataID.
        /// </summary>
        private static Basic.TableStructure CreateStructure()
        {
            // The structure is tied to Table_Name here, and the index below names that table
            // again.
            Basic.TableStructure ret = new Basic.TableStructure() { TableName = Table_Name };
            // The ID column is marked identity, auto-increment, non-null and primary key. This is
            // why GetColumnValue can omit ID for new rows.
            Basic.ColumnStructure cs = new Basic.ColumnStructure() { ColumnName = CNID, ColumnType = typeof(long), IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            // The same ColumnStructure object goes into both the primary-key list and the column
            // dictionary, so both describe one column.
            ret.PrimaryKeyList.Add(cs);
            ret.ColumnDic.Add(CNID, cs);
            // Every other column sets only a name and a CLR type; the remaining flags stay at
            // their defaults.
            ret.ColumnDic.Add(CNWellDataID, new Basic.ColumnStructure() { ColumnName = CNWellDataID, ColumnType = typeof(long) });
            ret.ColumnDic.Add(CNColumn_pix, new Basic.ColumnStructure() { ColumnName = CNColumn_pix, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNRow_pix, new Basic.ColumnStructure() { ColumnName = CNRow_pix, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNColumn_um, new Basic.ColumnStructure() { ColumnName = CNColumn_um, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNRow_um, new Basic.ColumnStructure() { ColumnName = CNRow_um, ColumnType = typeof(double) });
            // Integer-valued columns are declared with typeof(int), while SetDataRow unboxes them
            // as long before narrowing.
            ret.ColumnDic.Add(CNArea_pix, new Basic.ColumnStructure() { ColumnName = CNArea_pix, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNArea_um, new Basic.ColumnStructure() { ColumnName = CNArea_um, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNNucCh2_Intensity, new Basic.ColumnStructure() { ColumnName = CNNucCh2_Intensity, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNNucCh2_MeanIntensity, new Basic.ColumnStructure() { ColumnName = CNNucCh2_MeanIntensity, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNCytoCh2_Intensity, new Basic.ColumnStructure() { ColumnName = CNCytoCh2_Intensity, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNCytoCh2_MeanIntensity, new Basic.ColumnStructure() { ColumnName = CNCytoCh2_MeanIntensity, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNNucCh1_Intensity, new Basic.ColumnStructure() { ColumnName = CNNucCh1_Intensity, ColumnType = typeof(int) });
            ret.ColumnDic.Add(CNNucCh1_MeanIntensity, new Basic.ColumnStructure() { ColumnName = CNNucCh1_MeanIntensity, ColumnType = typeof(double) });
            ret.ColumnDic.Add(CNMeanIntensityRatio, new Basic.ColumnStructure() { ColumnName = CNMeanIntensityRatio, ColumnType = typeof(double) });
            // Note is the only text column.
            ret.ColumnDic.Add(CNNote, new Basic.ColumnStructure() { ColumnName = CNNote, ColumnType = typeof(string) });
            // Adds an index on WellDataID, the column that links each feature row to its well
            // data.
            ret.IndexList.Add(new Basic.IndexStructure(CNWellDataID, Table_Name));
            return ret;
        }
        /// <summary>
        /// Fills this struct from a DataRow whose columns carry the CN* names. A missing column
        /// name makes the DataRow indexer throw.
        /// </summary>
        public void SetDataRow(DataRow row)
        {
            // The four required columns are cast directly. A DBNull in any of them throws
            // InvalidCastException, because DBNull cannot be unboxed to long or double.
            ID = (long)row[CNID];
            WellDataID = (long)row[CNWellDataID];
            Column_pix = (double)row[CNColumn_pix];
            Row_pix = (double)row[CNRow_pix];
            // Optional columns are assigned only when the cell is not DBNull; otherwise the field
            // keeps its current value. A fresh default instance, as GetNFkBData uses, therefore
            // ends with null for those columns.
            if (row[CNColumn_um] != DBNull.Value) { Column_um = (double)row[CNColumn_um]; }
            if (row[CNRow_um] != DBNull.Value) { Row_um = (double)row[CNRow_um]; }
            // The cell is unboxed as long and then narrowed, so the row must hold a boxed long; a
            // boxed int would throw. In the default unchecked context a long above int.MaxValue
            // wraps, e.g. 2147483648 becomes -2147483648.
            if (row[CNArea_pix] != DBNull.Value) { Area_pix = (int)(long)row[CNArea_pix]; }
            if (row[CNArea_um] != DBNull.Value) { Area_um = (double)row[CNArea_um]; }
            // The same long-then-int narrowing applies to all three intensity counts.
            if (row[CNNucCh2_Intensity] != DBNull.Value) { NucCh2_Intensity = (int?)(long)row[CNNucCh2_Intensity]; }
            if (row[CNNucCh2_MeanIntensity] != DBNull.Value) { NucCh2_MeanIntensity = (double?)row[CNNucCh2_MeanIntensity]; }
            if (row[CNCytoCh2_Intensity] != DBNull.Value) { CytoCh2_Intensity = (int?)(long)row[CNCytoCh2_Intensity]; }
            if (row[CNCytoCh2_MeanIntensity] != DBNull.Value) { CytoCh2_MeanIntensity = (double?)row[CNCytoCh2_MeanIntensity]; }
            if (row[CNNucCh1_Intensity] != DBNull.Value) { NucCh1_Intensity = (int?)(long)row[CNNucCh1_Intensity]; }
            if (row[CNNucCh1_MeanIntensity] != DBNull.Value) { NucCh1_MeanIntensity = (double?)row[CNNucCh1_MeanIntensity]; }
            if (row[CNMeanIntensityRatio] != DBNull.Value) { MeanIntensityRatio = (double?)row[CNMeanIntensityRatio]; }
            // Note is read only when present, so a DBNull note leaves Note as it was.
            if (row[CNNote] != DBNull.Value) { Note = (string)row[CNNote]; }
        }
        /// <summary>
        /// Builds the column/value list for writing this record. Required columns are always
        /// included; optional ones appear only when set.
        /// </summary>
        internal List<Basic.IColumnValue> GetColumnValue()
        {
            // The list order follows the field order, with ID first when it is present.
            List<Basic.IColumnValue> ret = new List<Basic.IColumnValue>();
            // A zero or negative ID is left out, so the auto-increment ID column can supply it.
            // With ID 0 the list starts at WellDataID.
            if (ID > 0) ret.Add(new Basic.ColumnValue(CNID, ID, typeof(long)));
            // WellDataID and the pixel coordinates are added unconditionally, even when they still
            // hold their default 0.
            ret.Add(new Basic.ColumnValue(CNWellDataID, WellDataID, typeof(long)));
            ret.Add(new Basic.ColumnValue(CNColumn_pix, Column_pix, typeof(double)));
            ret.Add(new Basic.ColumnValue(CNRow_pix, Row_pix, typeof(double)));
            // Each nullable is passed boxed. A set double? boxes as a plain double, matching the
            // declared typeof(double).
            if (Column_um != null) ret.Add(new Basic.ColumnValue(CNColumn_um, Column_um, typeof(double)));
            if (Row_um != null) ret.Add(new Basic.ColumnValue(CNRow_um, Row_um, typeof(double)));
            if (Area_pix != null) ret.Add(new Basic.ColumnValue(CNArea_pix, Area_pix, typeof(int)));
            if (Area_um != null) ret.Add(new Basic.ColumnValue(CNArea_um, Area_um, typeof(double)));
            if (NucCh2_Intensity != null) ret.Add(new Basic.ColumnValue(CNNucCh2_Intensity, NucCh2_Intensity, typeof(int)));
            if (NucCh2_MeanIntensity != null) ret.Add(new Basic.ColumnValue(CNNucCh2_MeanIntensity, NucCh2_MeanIntensity, typeof(double)));
            if (CytoCh2_Intensity != null) ret.Add(new Basic.ColumnValue(CNCytoCh2_Intensity, CytoCh2_Intensity, typeof(int)));
            if (CytoCh2_MeanIntensity != null) ret.Add(new Basic.ColumnValue(CNCytoCh2_MeanIntensity, CytoCh2_MeanIntensity, typeof(double)));
            if (NucCh1_Intensity != null) ret.Add(new Basic.ColumnValue(CNNucCh1_Intensity, NucCh1_Intensity, typeof(int)));
            if (NucCh1_MeanIntensity != null) ret.Add(new Basic.ColumnValue(CNNucCh1_MeanIntensity, NucCh1_MeanIntensity, typeof(double)));
            if (MeanIntensityRatio != null) ret.Add(new Basic.ColumnValue(CNMeanIntensityRatio, MeanIntensityRatio, typeof(double)));
            // A null Note is dropped; an empty string is still written.
            if (Note != null) ret.Add(new Basic.ColumnValue(CNNote, Note, typeof(string)));
            return ret;
        }

    }

}
