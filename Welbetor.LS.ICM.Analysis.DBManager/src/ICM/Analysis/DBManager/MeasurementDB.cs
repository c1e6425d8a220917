/*
 * Stores and queries measurement results in an SQLite database through the BasicSQLite helpers.
 * The database has one imaging-point table plus one feature table per analysed object, and each
 * feature row refers to an imaging point by that point's ID. Initialize creates those tables and
 * must run before anything else. InsertFeatureData then writes a point row and its feature row
 * together, using the new point's generated ID as the feature row's well-data ID. The select and
 * count methods all filter the same way: optional well column, well row, area, field, Z and time
 * values form a subquery on the imaging-point table, and feature rows are kept when their
 * well-data ID is among the point IDs it returns. The two NFKB selects read the fixed
 * FeatureData_NFKB table instead of a per-object one.
 */
namespace Welbetor.LS.ICM.Analysis.DBManager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Text;
    using Welbetor.LS.ICM.Analysis.DBManager.Basic;

    /// <summary>
    /// Holds no fields of its own; table creation, inserts, selects, SQL text building and
    /// transactions all go through the BasicSQLite base class.
    /// </summary>
    internal class MeasurementDB : BasicSQLite
    {
        #region 公開メソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="objectNames">本測定で実行した解析のオブジェクト名一覧</param>
        public void Initialize(List<string> objectNames)
        {
            // The imaging-point table is created before the per-object tables, whose well-data ID
            // values refer to its IDs.
            this.CreateTable(ImagingPointData.GetDefaultStructure());
            // objectNames must not be null (foreach would throw). An empty list creates only the
            // imaging-point table; otherwise each name adds one feature table built by
            // FeatureData.CreateStructure.
            foreach (var item in objectNames)
            {
                this.CreateTable(FeatureData.CreateStructure(item));
            }
        }

        /// <summary>
        /// フィーチャーデータの挿入
        /// </summary>
        /// <param name="point">測定点情報</param>
        /// <param name="objectName">オブジェクト名</param>
        /// <param name="featureValueDic">フィーチャーDIC</param>
        public void InsertFeatureData(ImagingPointData point, string objectName, Dictionary<string, Array> featureValueDic)
        {                     
            // Both inserts run inside the transaction begun here and committed at the end, so the
            // point row and its feature row are committed together.
            this.BeginTransaction();

            // Insert fills lastInsertid through ref with the generated ID of the point row; the
            // initial 0 only gives the ref argument a value.
            long lastInsertid = 0;
            this.Insert(ImagingPointData.Table_Name, point.GetColumnValue(), ref lastInsertid);

            // The per-object table name comes from FeatureData.CreateObjectTableName, the same
            // helper the select and count methods use to find it again.
            var tableName = FeatureData.CreateObjectTableName(objectName);
            var itemVauleDic = new Dictionary<string, object>();
            // The well-data ID is the only fixed column value; all other values come from
            // featureValueDic, which maps feature names to arrays.
            itemVauleDic.Add(FeatureData.CNWellDataID, lastInsertid);
            this.Insert(tableName, itemVauleDic, featureValueDic);

            this.Commit();
        }

        /// <summary>
        /// 指定した測定点情報の座標情報を取得します
        /// </summary>
        /// <param name="point">ImagingPoint</param>
        /// <returns>測定点情報</returns>
        public long? GetImagingPointKey(ImagingPointData point)
        {
            DataTable table;
            // The WHERE clause is built from every column value point.GetColumnValue() returns, so
            // a stored point matches only if it agrees on all of them.
            var where = this.CreateSelectWhere(point.GetColumnValue());

            // Only the imaging-point ID column is selected.
            this.Select(ImagingPointData.Table_Name, out table, new List<string> { ImagingPointData.CNID }, where);

            long? result = null;
            if (table != null)
            {
                // Only the first row is read, so if several stored points match, the first
                // returned ID wins. No rows or a DBNull cell leave the result null.
                if (table.Rows.Count > 0 && table.Rows[0][0] != DBNull.Value)
                {
                    result = (long)table.Rows[0][0];
                }
                // The table is disposed once the ID has been read.
                table.Dispose();
            }

            return result;
        }

        /// <summary>
        /// フィーチャーデータを取得します。
        /// </summary>
        /// <param name="col">Well Column（指定しない場合はnull値を指定）</param>
        /// <param name="row">Well Row（指定しない場合はnull値を指定）</param>
        /// <param name="area">Area index（指定しない場合はnull値を指定）</param>
        /// <param name="field">Field index（指定しない場合はnull値を指定）</param>
        /// <param name="z">Z index（指定しない場合はnull値を指定）</param>
        /// <param name="time">Time index（指定しない場合はnull値を指定）</param>
        /// <param name="objectName">オブジェクト名</param>
        /// <returns>取得したフィーチャーデータ</returns>
        public List<FeatureData> SelectFeatureData(
            int? col, int? row, int? area, int? field, int? z, int? time, string objectName)
        {
            // Starts the filter "<well-data ID column> IN (" and closes it below with the point
            // subquery. For example, col 2 and time 5 give a subquery that selects point IDs whose
            // well column is 2 and whose time point is 5.
            StringBuilder whereWellID = new StringBuilder();
            whereWellID.Append(FeatureData.CNWellDataID);
            whereWellID.Append(" " + SelectColumnValue.ConditionEnum.IN.ToString() + " (");
            var dataList = new List<IColumnValue>();
            // Each non-null argument adds one equality condition on an imaging-point column; a
            // null argument adds no condition for that coordinate.
            if (col.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellColumn, col.Value));
            }
            if (row.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellRow, row.Value));
            }
            if (area.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNArea, area.Value));
            }
            if (field.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNFieldIndex, field.Value));
            }
            if (z.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNZIndex, z.Value));
            }
            if (time.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNTimePoint, time.Value));
            }
            var whereStr = this.CreateSelectWhere(dataList);
            // The subquery reads only the ID column of the default imaging-point structure's
            // table.
            var structure = ImagingPointData.GetDefaultStructure();
            var selectPointQuery = this.CreateSelectStr(structure.TableName, new List<string> { ImagingPointData.CNID }, whereStr);
            whereWellID.Append(selectPointQuery + ")");
            
            DataTable table;
            // The null column list selects every column of the object's feature table, restricted
            // by the well-data ID filter.
            this.Select(FeatureData.CreateObjectTableName(objectName), out table, null, whereWellID.ToString(), new List<string> { FeatureData.CNID });

            List<FeatureData> result = new List<FeatureData>();
            if (table != null)
            {
                // One FeatureData is created per returned row, filled by SetDataRow, and kept in
                // the order the rows arrive.
                foreach (DataRow row1 in table.Rows)
                {
                    FeatureData fData = new FeatureData();
                    fData.SetDataRow(row1);
                    result.Add(fData);
                }
            }
            // The table is disposed after its rows are copied; a null table gives an empty list.
            table?.Dispose();
            return result;
        }

        /// <summary>
        /// 座標指定でフィーチャーデータ数を取得します
        /// </summary>
        /// <param name="col">Well Column（指定しない場合はnull値を指定）</param>
        /// <param name="row">Well Row（指定しない場合はnull値を指定）</param>
        /// <param name="area">Area index（指定しない場合はnull値を指定）</param>
        /// <param name="field">Field index（指定しない場合はnull値を指定）</param>
        /// <param name="z">Z index（指定しない場合はnull値を指定）</param>
        /// <param name="time">Time index（指定しない場合はnull値を指定）</param>
        /// <param name="objectName">オブジェクト名</param>
        /// <returns>取得したフィーチャーデータ</returns>
        public int CountObjectData(int? col, int? row, int? area, int? field, int? z, int? time, string objectName)
        {

            // The filter is built as in SelectFeatureData, but is used only when at least one
            // coordinate is given.
            StringBuilder whereWellID = new StringBuilder();
            whereWellID.Append(FeatureData.CNWellDataID);
            whereWellID.Append(" " + SelectColumnValue.ConditionEnum.IN.ToString() + " (");
            var dataList = new List<IColumnValue>();
            if (col.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellColumn, col.Value));
            }
            if (row.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellRow, row.Value));
            }
            if (area.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNArea, area.Value));
            }
            if (field.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNFieldIndex, field.Value));
            }
            if (z.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNZIndex, z.Value));
            }
            if (time.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNTimePoint, time.Value));
            }

            // With no coordinate given, the WHERE text is cleared, so Select receives an empty
            // condition string and no well-data filter is applied.
            if (dataList.Count > 0)
            {
                var whereStr = this.CreateSelectWhere(dataList);
                var structure = ImagingPointData.GetDefaultStructure();
                var selectPointQuery = this.CreateSelectStr(structure.TableName, new List<string> { ImagingPointData.CNID }, whereStr);
                whereWellID.Append(selectPointQuery + ")");
            }
            else
            {
                whereWellID.Clear();
            }

            DataTable table;
            // The count query runs between BeginTransaction and Commit.
            this.BeginTransaction();
            // The single selected column is the SQL expression Count(<ID column>), which counts
            // the non-null IDs of the matching rows.
            this.Select(
                FeatureData.CreateObjectTableName(objectName),
                out table,
                new List<string> { "Count(" + FeatureData.CNID + ")" },
                whereWellID.ToString());
            this.Commit();

            var result = 0;
            if (table != null)
            {
                // The count cell is unboxed as long before being narrowed to int, and a DBNull
                // cell gives 0. For example, 12 matching feature rows return 12.
                result = ((table.Rows.Count > 0) && (table.Rows[0][0] == DBNull.Value)) ? 0 : (int)(long)table.Rows[0][0];
                table.Dispose();
            }

            return result;
        }

        /// <summary>
        /// FeatureData_NFKBのSELECT
        /// </summary>
        /// <param name="col">Well Column（指定しない場合はnull値を指定）</param>
        /// <param name="row">Well Row（指定しない場合はnull値を指定）</param>
        /// <param name="area">Area index（指定しない場合はnull値を指定）</param>
        /// <param name="field">Field index（指定しない場合はnull値を指定）</param>
        /// <param name="z">Z index（指定しない場合はnull値を指定）</param>
        /// <param name="time">Time index（指定しない場合はnull値を指定）</param>
        /// <returns>SELECT結果</returns>
        public List<FeatureData_NFKB> SelectFeatureDataNFKB(int? col, int? row, int? area, int? field, int? z, int? time)
        {
            // Uses the same well-data ID filter as SelectFeatureData and names the
            // FeatureData.CNWellDataID column, so the FeatureData_NFKB table must have a column of
            // that same name.
            StringBuilder whereWellID = new StringBuilder();
            whereWellID.Append(FeatureData.CNWellDataID);
            whereWellID.Append(" " + SelectColumnValue.ConditionEnum.IN.ToString() + " (");
            var dataList = new List<IColumnValue>();
            if (col.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellColumn, col.Value));
            }
            if (row.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellRow, row.Value));
            }
            if (area.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNArea, area.Value));
            }
            if (field.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNFieldIndex, field.Value));
            }
            if (z.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNZIndex, z.Value));
            }
            if (time.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNTimePoint, time.Value));
            }
            var whereStr = this.CreateSelectWhere(dataList);
            var structure = ImagingPointData.GetDefaultStructure();
            var selectPointQuery = this.CreateSelectStr(structure.TableName, new List<string> { ImagingPointData.CNID }, whereStr);
            whereWellID.Append(selectPointQuery + ")");

            DataTable table;
            // The table name is fixed by FeatureData_NFKB.Table_Name, so no object name is needed,
            // and every column is selected.
            this.Select(FeatureData_NFKB.Table_Name, out table, null, whereWellID.ToString(), new List<string> { FeatureData_NFKB.CNID });

            List<FeatureData_NFKB> result = new List<FeatureData_NFKB>();
            if (table != null)
            {
                foreach (DataRow row1 in table.Rows)
                {
                    // Each row becomes a FeatureData_NFKB filled by its own SetDataRow.
                    FeatureData_NFKB fData = new FeatureData_NFKB();
                    fData.SetDataRow(row1);
                    result.Add(fData);
                }
            }
            table?.Dispose();
            return result;
        }

        /// <summary>
        /// FeatureData_NFKBのSELECT
        /// </summary>
        /// <param name="col">Well Column（指定しない場合はnull値を指定）</param>
        /// <param name="row">Well Row（指定しない場合はnull値を指定）</param>
        /// <param name="area">Area index（指定しない場合はnull値を指定）</param>
        /// <param name="field">Field index（指定しない場合はnull値を指定）</param>
        /// <param name="z">Z index（指定しない場合はnull値を指定）</param>
        /// <param name="time">Time index（指定しない場合はnull値を指定）</param>
        /// <returns>SELECT結果</returns>
        public List<object> SelectFeatureDataNFKBObject(int? col, int? row, int? area, int? field, int? z, int? time)
        {
            // Runs the same query as SelectFeatureDataNFKB; only the returned list is typed as
            // object, and each element is still a FeatureData_NFKB.
            StringBuilder whereWellID = new StringBuilder();
            whereWellID.Append(FeatureData.CNWellDataID);
            whereWellID.Append(" " + SelectColumnValue.ConditionEnum.IN.ToString() + " (");
            var dataList = new List<IColumnValue>();
            if (col.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellColumn, col.Value));
            }
            if (row.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNWellRow, row.Value));
            }
            if (area.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNArea, area.Value));
            }
            if (field.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNFieldIndex, field.Value));
            }
            if (z.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNZIndex, z.Value));
            }
            if (time.HasValue)
            {
                dataList.Add(new ColumnValue(ImagingPointData.CNTimePoint, time.Value));
            }
            var whereStr = this.CreateSelectWhere(dataList);
            var structure = ImagingPointData.GetDefaultStructure();
            var selectPointQuery = this.CreateSelectStr(structure.TableName, new List<string> { ImagingPointData.CNID }, whereStr);
            whereWellID.Append(selectPointQuery + ")");

            DataTable table;
            this.Select(FeatureData_NFKB.Table_Name, out table, null, whereWellID.ToString(), new List<string> { FeatureData_NFKB.CNID });

            List<object> result = new List<object>();
            if (table != null)
            {
                foreach (DataRow row1 in table.Rows)
                {
                    FeatureData_NFKB fData = new FeatureData_NFKB();
                    fData.SetDataRow(row1);
                    result.Add(fData);
                }
            }
            // The table is disposed after its rows are copied; a null table gives an empty list.
            table?.Dispose();
            return result;
        }
        #endregion
    }
}
