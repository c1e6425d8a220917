/*
 * Maps one database table per object name that holds gate score values: fixed ID, TimePoint and
 * WellID columns, plus one double column for each gate score column definition. Static helpers
 * build the table's schema (GetTableStructure), its registration record (GetTableInfo) and its
 * column metadata (GetColumnsInfo/GetColumnInfo), and all of them name the table through
 * Table_Name so they agree. Rows are read either from a DataTable or from a DbDataReader. In both
 * cases the first row is inspected once by MakeConvertDic to pick a converter per column, and
 * those converters are reused for every row. Each row either becomes an ObjectGateScoreData whose
 * properties read a name-keyed dictionary, or is merged by ID into an existing per-object
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// 物件に紐づくゲートの変数のデータ
    /// </summary>
    public struct ObjectGateScoreData : IEquatable<ObjectGateScoreData>
    {
        /// <summary> テーブル名前接尾辞 </summary>
        public const string PreSuffix_Table_Name = "ObjectGateScoreData";
        /// <summary> テーブルバージョン </summary>
        internal const string Table_Version = "1.0";


        #region 列定義
        /// <summary> 列定義 ID </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(long));
        /// <summary> 列定義 タイムポイント </summary>
        internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(int));//TFA"Timepoint"PFAはTiming"point"だが、変換レイヤー用にPFAにあわせたデータを作成するため
        /// <summary> 列定義 ウェルID  </summary>
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        #endregion 列定義


        /// <summary> データディクショナリ </summary>
        private Dictionary<string, object> dataDic;

        /// <summary>データディクショナリ</summary>
        public Dictionary<string, object> DataDic
        {
            // The property hands out the dictionary itself, so callers and the typed properties
            // below read and write the same entries; a copy of the struct still refers to that
            // same dictionary.
            get { return this.dataDic; }
            set { this.dataDic = value; }
        }

        /// <summary>ID</summary>
        public long ID
        {
            get
            {
                // Precondition: dataDic must be set, because on a default instance it is null and
                // any property access throws. A missing key yields 0. A key that is present with a
                // null value, as the per-value GetInstance overload stores for DBNull, makes the
                // unbox below throw instead.
                if (!dataDic.ContainsKey(CID.Name))
                {
                    return 0;
                }
                // The unbox needs the stored object to be exactly a long, so an int stored under
                // ID throws InvalidCastException; the readers in this file convert values to
                // ColumnInfo.Type before storing them.
                return (long)dataDic[CID.Name];
            }
            set { dataDic[CID.Name] = value; }
        }

        /// <summary>タイムポイント</summary>
        public int TimePoint
        {
            get
            {
                // Same missing-key and exact-type rules as ID, here for an int.
                if (!dataDic.ContainsKey(CTimePoint.Name))
                {
                    return 0;
                }
                return (int)dataDic[CTimePoint.Name];
            }
            set { dataDic[CTimePoint.Name] = value; }
        }

        /// <summary>ウェルID</summary>
        public int WellID
        {
            get
            {
                // Same missing-key and exact-type rules as ID, here for an int.
                if (!dataDic.ContainsKey(CWellID.Name))
                {
                    return 0;
                }
                return (int)dataDic[CWellID.Name];
            }
            set { dataDic[CWellID.Name] = value; }
        }

        /// <summary>
        /// ハッシュ値取得
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // Hashing and both Equals overloads look only at ID. Instances that share one ID but
            // differ in TimePoint, WellID or scores are equal, and instances with no ID entry all
            // compare as ID 0.
            return ID.GetHashCode();
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object obj)
        {
            // The type test comes first, so a null or differently typed argument returns false
            // before the unboxing cast runs.
            return (obj is ObjectGateScoreData) && (this.Equals((ObjectGateScoreData)obj));
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="other">比較対象</param>
        /// <returns>比較結果</returns>
        public bool Equals(ObjectGateScoreData other)
        {
            return this.ID == other.ID;
        }

        /// <summary>
        /// テーブル名取得
        /// </summary>
        /// <param name="objectName">物件名</param>
        /// <returns>テーブル名</returns>
        internal static string Table_Name(string objectName)
        {
            // Example: objectName "Cell" gives "CellObjectGateScoreData". GetTableInfo also passes
            // the caption through here, so captions get the same suffix.
            return objectName + PreSuffix_Table_Name;
        }

        /// <summary>
        /// テーブル定義取得
        /// </summary>
        /// <param name="objectName">物件名</param>
        /// <param name="gateScoreColumns">ゲートスコアカラム定義</param>
        /// <returns>テーブル定義</returns>
        internal static TableStructure GetTableStructure(string objectName, List<VariableTableStructManager.GateScoreColumn> gateScoreColumns)
        {
            // The table name comes from Table_Name, the same helper GetTableInfo uses, so the
            // schema and its registration record refer to one table.
            var tableStructure = new TableStructure()
            {
                TableName = Table_Name(objectName),
            };

            // ID is the only primary key and auto-increments, so inserts can leave it out. It is
            // added both to PrimaryKeyList and to ColumnDic.
            var idColumn = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            tableStructure.PrimaryKeyList.Add(idColumn);
            tableStructure.ColumnDic.Add(CID.Name, idColumn);

            tableStructure.ColumnDic.Add(CTimePoint.Name, new ColumnStructure()
            {
                ColumnName = CTimePoint.Name,
                ColumnType = CTimePoint.DBStructureType,
            });

            tableStructure.ColumnDic.Add(CWellID.Name, new ColumnStructure()
            {
                ColumnName = CWellID.Name,
                ColumnType = CWellID.DBStructureType,
            });


            //可変テーブル
            foreach (var gateScoreColumn in gateScoreColumns)
            {
                // Each gate score column becomes a double column named by ToName. GetColumnInfo
                // uses the same ToName and ToCaption, which keeps metadata names equal to the
                // physical column names.
                var columnName = gateScoreColumn.ToName();
                var columnStructure = new ColumnStructure()
                {
                    ColumnName = columnName,
                    ColumnType = typeof(double),
                    CaptionName = gateScoreColumn.ToCaption(),
                };

                tableStructure.ColumnDic.Add(columnName, columnStructure);
            }

            // One index covers WellID then TimePoint and is named after the table, e.g.
            // Index_CellObjectGateScoreData_Time_Well for object "Cell".
            tableStructure.IndexList.Add(
                new IndexStructure("Index_" + tableStructure.TableName + "_Time_Well", new[] { CWellID.Name, CTimePoint.Name }, false));

            return tableStructure;
        }

        /// <summary>
        /// テーブル情報取得
        /// </summary>
        /// <param name="objectName">物件名</param>
        /// <param name="caption">キャプション</param>
        /// <returns>テーブル情報</returns>
        internal static TableInfo GetTableInfo(string objectName, string caption)
        {
            // Name uses the object name, while Caption passes the caption through Table_Name so
            // both carry the same suffix. SourceName keeps the bare object name.
            return new TableInfo()
            {
                Name = Table_Name(objectName),
                SourceName = objectName,
                Caption = Table_Name(caption),
                Version = Table_Version,
                OriginalType = EOriginalTableType.ObjectGateScoreData,
                Type = ETableType.DataTable,
            };
        }

        /// <summary>
        /// カラム情報リスト取得
        /// </summary>
        /// <param name="tableID">テーブルID</param>
        /// <param name="gateScoreColumns">ゲートスコアカラム定義</param>
        /// <returns>カラム情報リスト</returns>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<VariableTableStructManager.GateScoreColumn> gateScoreColumns)
        {
            var columnsInfo = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    // The three fixed columns come first and are marked as non-features, with only
                    // ID flagged primary. The gate score columns built by GetColumnInfo follow in
                    // list order.
                    TableID = tableID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CTimePoint.Name,
                    Caption = CTimePoint.Caption,
                    Type = CTimePoint.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CWellID.Name,
                    Caption = CWellID.Caption,
                    Type = CWellID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };

            //可変テーブル
            foreach (var gateScoreColumn in gateScoreColumns)
            {
                var columnInfo = GetColumnInfo(tableID, gateScoreColumn);
                columnsInfo.Add(columnInfo);
            }

            return columnsInfo;
        }

        /// <summary>
        /// カラム情報取得
        /// </summary>
        /// <param name="tableID">テーブルID</param>
        /// <param name="gateScoreColumn">ゲートスコアカラム定義</param>
        /// <returns>カラム情報</returns>
        internal static ColumnInfo GetColumnInfo(int tableID, VariableTableStructManager.GateScoreColumn gateScoreColumn)
        {
            // Gate score columns are the only features here: double, four decimal places, tagged
            // GateScore, with the gate and linked object names taken from the definition.
            // GetAndMergeInstance filters on IsFeature to choose which columns to merge.
            return new ColumnInfo()
            {
                TableID = tableID,
                Name = gateScoreColumn.ToName(),
                Caption = gateScoreColumn.ToCaption(),
                SourceObject = gateScoreColumn.LinkName,
                Type = typeof(double),
                IsPrimary = false,
                IsFeature = true,
                DataFlags = EDataFlags.Fixed,
                FeatureType = AnalysisFeatureType.GateScore,
                GateName = gateScoreColumn.GateName,
                DecimalPlaces = 4,
            };
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータリスト取得
        /// </summary>
        /// <param name="table">データテーブル</param>
        /// <param name="columnInfoList">カラム情報リスト</param>
        /// <returns>物件に紐づくゲートの変数のデータリスト</returns>
        internal static List<ObjectGateScoreData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList)
        {
            var retList = new List<ObjectGateScoreData>();

            // A null or empty table yields an empty list, which also stops Rows[0] below from
            // being read when there is no row.
            if ((table == null) || (table.Rows.Count == 0))
            {
                return retList;
            }

            var row = table.Rows[0];

            // Converters are chosen once from the first row and applied unchanged to all rows,
            // including the first one, which the loop converts like every other row.
            var convertDic = MakeConvertDic(columnInfoList, row);

            foreach (DataRow row2 in table.Rows)
            {
                // Null comes back only for a null row, so each table row adds one item.
                var convertData = GetInstance(row2, columnInfoList, convertDic);
                if (convertData != null)
                {
                    retList.Add(convertData.Value);
                }
            }

            return retList;
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータリスト取得＆物件データとのマージ
        /// </summary>
        /// <param name="table">データテーブル</param>
        /// <param name="columnInfoList">カラム情報リスト</param>
        /// <param name="objectDataDic">物件データdictionary</param>
        internal static void GetAndMergeInstance(DataTable table, List<ColumnInfo> columnInfoList, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            if ((table == null) || (table.Rows.Count == 0))
            {
                return;
            }

            var row = table.Rows[0];

            var convertDic = MakeConvertDic(columnInfoList, row);

            // Only feature columns (the gate scores) are merged; ID is needed just to find the
            // target object. Single throws InvalidOperationException when columnInfoList has zero
            // or several entries named ID.
            var gateColumnInfoList = columnInfoList.Where(col => col.IsFeature).ToList();
            var idColumnInfo = columnInfoList.Single(col => col.Name == CID.Name);

            // Each row is written into the dictionary of the object with the same ID; nothing is
            // returned.
            foreach (DataRow row2 in table.Rows)
            {
                MergeObjectGateScoreDataWithObjectData(row2, idColumnInfo, gateColumnInfoList, convertDic, objectDataDic);
            }
        }

        /// <summary>
        /// コンバートディクショナリ作成
        /// </summary>
        /// <param name="columnInfoList">カラム情報リスト</param>
        /// <param name="rowFirst">最初の行</param>
        /// <returns>コンバートディクショナリ</returns>
        private static Dictionary<ColumnInfo, Func<object, object>> MakeConvertDic(List<ColumnInfo> columnInfoList, DataRow rowFirst)
        {
            var convertDic = new Dictionary<ColumnInfo, Func<object, object>>();

            foreach (var column in columnInfoList)
            {
                // Columns absent from the table get no converter. The DataRow readers in this file
                // check Columns.Contains on the same table before looking one up, so the lookup
                // never misses.
                if (rowFirst.Table.Columns.Contains(column.Name))
                {
                    var data = rowFirst[column.Name];
                    // The converter is picked from the first row's value alone. Example with Type
                    // double: a first value of 0.25 picks the identity converter, so later values
                    // pass through as read; a first value of 3L picks Convert.ChangeType, which
                    // turns a later 5L into 5.0; a first DBNull hands every row to
                    // ObjectGateData.ConvertValue.
                    if (data is DBNull || data == null)
                    {
                        // Each lambda captures the loop's column. C# foreach gives every iteration
                        // its own variable, so each converter keeps its own target type.
                        convertDic.Add(column, value => ObjectGateData.ConvertValue(value, column.Type));
                    }
                    else if (data.GetType() == column.Type)
                    {
                        convertDic.Add(column, value => value);
                    }
                    else if (column.Type == typeof(DateTimeOffset))
                    {
                        // The DateTimeOffset and enum converters cast the value to string, so they
                        // expect text; any other runtime type makes the cast throw
                        // InvalidCastException.
                        convertDic.Add(column, value => DateTimeOffset.Parse((string)value));
                    }
                    else if (column.Type.IsEnum)
                    {
                        convertDic.Add(column, value => Enum.Parse(column.Type, (string)value));
                    }
                    else
                    {
                        convertDic.Add(column, value => Convert.ChangeType(value, column.Type));
                    }
                }
            }

            return convertDic;
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータ取得
        /// </summary>
        /// <param name="row">データ行</param>
        /// <param name="columnInfoList">カラム情報</param>
        /// <param name="convertDic">コンバートディクショナリ</param>
        /// <returns>物件に紐づくゲートの変数のデータ</returns>
        internal static ObjectGateScoreData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, Dictionary<ColumnInfo, Func<object, object>> convertDic)
        {
            if (row == null)
            {
                return null;
            }

            // Each result gets a fresh dictionary, so the returned values do not share storage.
            var retData = new ObjectGateScoreData()
            {
                dataDic = new Dictionary<string, object>(),
            };

            foreach (var columnInfo in columnInfoList)
            {
                if (row.Table.Columns.Contains(columnInfo.Name))
                {
                    var rowData = row[columnInfo.Name];
                    // Dictionary.Add throws ArgumentException if columnInfoList names the same
                    // column twice.
                    retData.dataDic.Add(columnInfo.Name, convertDic[columnInfo](rowData));
                }
            }

            return retData;
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータ取得＆物件データとのマージ
        /// </summary>
        /// <param name="row">データ行</param>
        /// <param name="idColumnInfo">IDカラム情報</param>
        /// <param name="gateColumnInfoList">ゲートカラム情報リスト</param>
        /// <param name="convertDic">コンバートディクショナリ</param>
        /// <param name="objectDataDic">物件データdictionary</param>
        private static void MergeObjectGateScoreDataWithObjectData(DataRow row, ColumnInfo idColumnInfo, List<ColumnInfo> gateColumnInfoList, Dictionary<ColumnInfo, Func<object, object>> convertDic, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            if (row == null)
            {
                return;
            }

            if (row.Table.Columns.Contains(idColumnInfo.Name))
            {
                var rowData = row[idColumnInfo.Name];
                // The converted ID must be a long for this unbox. objectDataDic must already hold
                // an entry for every ID in the table, or the indexer throws KeyNotFoundException.
                var id = (long)convertDic[idColumnInfo](rowData);

                var objectDataRow = objectDataDic[id];

                foreach (var gateColumnInfo in gateColumnInfoList)
                {
                    if (row.Table.Columns.Contains(gateColumnInfo.Name))
                    {
                        var gateValue = row[gateColumnInfo.Name];
                        // Add throws ArgumentException when the object's dictionary already has
                        // this column name, so merging the same data into the same dictionary
                        // twice fails on the second pass.
                        objectDataRow.Add(gateColumnInfo.Name, convertDic[gateColumnInfo](gateValue));
                    }
                }
            }
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータリスト取得
        /// </summary>
        /// <param name="reader">データリーダー</param>
        /// <param name="columnInfoList">カラム情報リスト</param>
        /// <returns>物件に紐づくゲートの変数のデータリスト</returns>
        internal static List<ObjectGateScoreData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            var retList = new List<ObjectGateScoreData>();

            if (reader == null)
            {
                return retList;
            }

            // The map's keys are used as positions in arrays sized to the map's count, and
            // GetValues fills such an array from ordinal 0. The mapped positions therefore have to
            // lie in 0 to Count-1, or indexing throws IndexOutOfRangeException.
            var indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            if (!reader.Read())
            {
                return retList;
            }

            //ループ外で変換関数を取得し、取得した変換関数でループするようにする
            var firstValues = new object[indexToColumnDic.Count];
            // The first row is read here so MakeConvertDic can inspect it. It is then converted
            // with those same converters and added, and the loop continues from the second row.
            reader.GetValues(firstValues);
            var convertDic = MakeConvertDic(indexToColumnDic, firstValues);
            var firstData = GetInstance(firstValues, indexToColumnDic, convertDic);
            if (firstData != null)
            {
                retList.Add(firstData.Value);
            }

            // Every later row reuses the converters picked from the first row, with the same
            // first-value rules as the DataRow version.
            while (reader.Read())
            {
                var values = new object[indexToColumnDic.Count];
                reader.GetValues(values);
                var convertData = GetInstance(values, indexToColumnDic, convertDic);
                if (convertData != null)
                {
                    retList.Add(convertData.Value);
                }
            }

            return retList;
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータリスト取得＆物件データとのマージ
        /// </summary>
        /// <param name="reader">データリーダー</param>
        /// <param name="columnInfoList">カラム情報リスト</param>
        /// <param name="objectDataDic">物件データdictionary</param>
        internal static void GetAndMergeInstance(DbDataReader reader, List<ColumnInfo> columnInfoList, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            if (reader == null)
            {
                return;
            }

            var gateScoreindexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);
            // Single throws InvalidOperationException unless exactly one mapped column is named
            // ID. The gate map is built separately from the feature columns only, while the value
            // arrays keep the full map's size so both maps' positions index into them.
            var idIndexToColumn = gateScoreindexToColumnDic.Single(item => item.Value.Name == CID.Name);
            var gateCoulmnInfoList = columnInfoList.Where(col => col.IsFeature).ToList();
            var gateIndexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, gateCoulmnInfoList);

            if (!reader.Read())
            {
                return;
            }

            //ループ外で変換関数を取得し、取得した変換関数でループするようにする
            var firstValues = new object[gateScoreindexToColumnDic.Count];
            reader.GetValues(firstValues);
            var convertDic = MakeConvertDic(gateScoreindexToColumnDic, firstValues);
            // The first row both decides the converters and is merged; later rows only reuse those
            // converters.
            MergeObjectGateScoreDataWithObjectData(firstValues, idIndexToColumn, gateIndexToColumnDic, convertDic, objectDataDic);

            while (reader.Read())
            {
                var values = new object[gateScoreindexToColumnDic.Count];
                reader.GetValues(values);
                MergeObjectGateScoreDataWithObjectData(values, idIndexToColumn, gateIndexToColumnDic, convertDic, objectDataDic);
            }
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータ取得＆物件データとのマージ
        /// </summary>
        /// <param name="values">値配列</param>
        /// <param name="idIndexToColumn">IDカラムKVP</param>
        /// <param name="gateScoreindexToColumnDic">ゲートスコアのカラムKVP</param>
        /// <param name="convertDic">コンバートディクショナリ</param>
        /// <param name="objectDataDic">物件データdictionary</param>
        private static void MergeObjectGateScoreDataWithObjectData(object[] values, KeyValuePair<int, ColumnInfo> idIndexToColumn, Dictionary<int, ColumnInfo> gateScoreindexToColumnDic, Dictionary<ColumnInfo, Func<object, object>> convertDic, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            if (values == null)
            {
                return;
            }

            var idColumn = idIndexToColumn.Value;
            var idValue = values[idIndexToColumn.Key];
            // Same rules as the DataRow merge: the ID must convert to a long that is present in
            // objectDataDic, and each gate column name must be new to that object's dictionary.
            var id = (long)convertDic[idColumn](idValue);
            var objectDataRow = objectDataDic[id];

            foreach (var indexKvp in gateScoreindexToColumnDic)
            {
                var columnInfo = indexKvp.Value;
                var gateValue = values[indexKvp.Key];
                objectDataRow.Add(columnInfo.Name, convertDic[columnInfo](gateValue));
            }
        }

        /// <summary>
        /// コンバートディクショナリ作成
        /// </summary>
        /// <param name="indexToColumnDic">カラムインデックス変換dictioanry</param>
        /// <param name="valuesFirst">最初の値配列</param>
        /// <returns>コンバートディクショナリ</returns>
        private static Dictionary<ColumnInfo, Func<object, object>> MakeConvertDic(Dictionary<int, ColumnInfo> indexToColumnDic, object[] valuesFirst)
        {
            var convertDic = new Dictionary<ColumnInfo, Func<object, object>>();

            foreach (var indexKvp in indexToColumnDic)
            {
                var column = indexKvp.Value;
                var data = valuesFirst[indexKvp.Key];
                // Same first-value rule as the DataRow version, but every mapped column gets a
                // converter, because positions come from the map rather than being checked against
                // a table.
                if (data is DBNull || data == null)
                {
                    convertDic.Add(column, value => ObjectGateData.ConvertValue(value, column.Type));
                }
                else if (data.GetType() == column.Type)
                {
                    convertDic.Add(column, value => value);
                }
                else if (column.Type == typeof(DateTimeOffset))
                {
                    convertDic.Add(column, value => DateTimeOffset.Parse((string)value));
                }
                else if (column.Type.IsEnum)
                {
                    convertDic.Add(column, value => Enum.Parse(column.Type, (string)value));
                }
                else
                {
                    convertDic.Add(column, value => Convert.ChangeType(value, column.Type));
                }
            }

            return convertDic;
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータ取得
        /// </summary>
        /// <param name="values">値配列</param>
        /// <param name="indexToColumnDic">カラムインデックス変換dictioanry</param>
        /// <param name="convertDic">コンバートディクショナリ</param>
        /// <returns>物件に紐づくゲートの変数のデータ</returns>
        internal static ObjectGateScoreData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, Dictionary<ColumnInfo, Func<object, object>> convertDic)
        {
            if (values == null)
            {
                return null;
            }

            var retData = new ObjectGateScoreData()
            {
                dataDic = new Dictionary<string, object>(),
            };

            foreach (var indexKvp in indexToColumnDic)
            {
                var columnInfo = indexKvp.Value;
                var rowData = values[indexKvp.Key];
                // Every mapped position is read without a bounds check, so values must be longer
                // than the largest key.
                retData.dataDic.Add(columnInfo.Name, convertDic[columnInfo](rowData));
            }

            return retData;
        }

        /// <summary>
        /// 物件に紐づくゲートの変数のデータ取得
        /// </summary>
        /// <param name="values">値配列</param>
        /// <param name="indexToColumnDic">カラムインデックス変換dictioanry</param>
        /// <returns>物件に紐づくゲートの変数のデータ</returns>
        internal static ObjectGateScoreData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic)
        {
            if (values == null)
            {
                return null;
            }

            var retData = new ObjectGateScoreData()
            {
                dataDic = new Dictionary<string, object>(),
            };

            // Unlike the converter-based overload, the type check runs per value. DBNull becomes
            // null, a value already of the column type is kept, and other values are parsed or
            // converted on the spot. Stored nulls make the typed getters throw when they are read.
            foreach (var indexKvp in indexToColumnDic)
            {
                var columnInfo = indexKvp.Value;
                var rowData = values[indexKvp.Key];

                if (rowData is DBNull || rowData == null)
                {
                    retData.dataDic.Add(columnInfo.Name, null);
                }
                else if (rowData.GetType() == columnInfo.Type)
                {
                    retData.dataDic.Add(columnInfo.Name, rowData);
                }
                else if (columnInfo.Type == typeof(DateTimeOffset))
                {
                    retData.dataDic.Add(columnInfo.Name, DateTimeOffset.Parse((string)rowData));
                }
                else if (columnInfo.Type.IsEnum)
                {
                    retData.dataDic.Add(columnInfo.Name, Enum.Parse(columnInfo.Type, (string)rowData));
                }
                else
                {
                    retData.dataDic.Add(columnInfo.Name, Convert.ChangeType(rowData, columnInfo.Type));
                }
            }

            return retData;
        }

        /// <summary>文字列化</summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Every readable public instance property is listed by reflection, so the typed
            // getters run and throw on a default instance. Example: ID 5, TimePoint 2 and WellID 3
            // give entries such as ID=5, TimePoint=2, WellID=3 plus the DataDic type name, in the
            // order GetProperties returns, followed by the struct's full type name.
            var type = this.GetType();
            var sb = new StringBuilder();
            var propertyInfos = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (var propertyInfo in propertyInfos)
            {
                if (propertyInfo.CanRead)
                {
                    sb.Append($"{ propertyInfo.Name }={ propertyInfo.GetValue(this) }, ");
                }
            }
            sb.Append($"{ type.FullName }");

            return sb.ToString();
        }
    }
}
