/*
 * Represents one cell object as a dictionary keyed by column name, with typed properties that read
 * the fixed columns and fall back to 0 (or null for Description) when a key is absent. Static
 * helpers describe the per-object table: GetTableStructure builds the schema from nine fixed
 * columns plus one column per feature, and GetTableInfo and GetColumnsInfo produce the matching
 * metadata in the same column order. The GetInstance overloads turn DataTable rows or DbDataReader
 * records into ObjectData, converting each value to the ColumnInfo's declared Type so the getters'
 * unboxing casts succeed. The GetArrays overloads instead transpose every non-ID column into a
 * double array, with a parallel array of row IDs.
 */
using System;
using Welbetor.LS.Utility.SQLite;
using System.Reflection;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using System.Data;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// 個々の細胞オブジェクトの情報を示すデータクラス
    /// </summary>
    public struct ObjectData : IEquatable<ObjectData>, IFeatureData
    {
        #region Public Static Field

        /// <summary>
        /// Shared instance with an empty dictionary, so every getter returns its absent-key default
        /// instead of throwing. A default(ObjectData) instead has a null dictionary, and its
        /// getters throw NullReferenceException. Copies of this value share the one dictionary, so
        /// anything written through its setters or DataDic is seen by every user of NullObjectData.
        /// </summary>
        public static readonly ObjectData NullObjectData = new ObjectData() { DataDic = new Dictionary<string, object>() };

        #endregion

        #region Public Const

        /// <summary>
        /// Appended to the object name to form the table name; for example, "Cell" gives
        /// "CellObjectData".
        /// </summary>
        public const string Suffix_Table_Name = "ObjectData";

        #endregion

        #region Internal Const

        /// <summary>
        /// Written into the TableInfo built by GetTableInfo.
        /// </summary>
        internal const string Table_Version = "1.0";

        #endregion

        #region Internal Static Field

        /// <summary>
        /// [定数]ID
        /// </summary>
        internal readonly static ColumnDefine CID = new ColumnDefine("ID", typeof(long));
        /// <summary>
        /// [定数]OriginalWell情報テーブルIDのカラム名
        /// </summary>
        internal readonly static ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        /// <summary>
        /// [定数]Track情報テーブルIDのカラム名
        /// </summary>
        internal readonly static ColumnDefine CTrackID = new ColumnDefine("TrackID", typeof(long));
        /// <summary>
        /// [定数]ObjectNumber
        /// </summary>
        internal readonly static ColumnDefine CObjectNumber = new ColumnDefine("ObjectNumber", typeof(long));
        /// <summary>
        /// [定数]AreaIndex
        /// </summary>
        internal readonly static ColumnDefine CAreaIndex = new ColumnDefine("AreaIndex", typeof(int));
        /// <summary>
        /// [定数]FieldIndex
        /// </summary>
        internal readonly static ColumnDefine CFieldIndex = new ColumnDefine("FieldIndex", typeof(int));
        /// <summary>
        /// [定数]ZIndex
        /// </summary>
        internal readonly static ColumnDefine CZIndex = new ColumnDefine("ZIndex", typeof(int));
        /// <summary>
        /// [定数]TimePoint
        /// </summary>
        internal readonly static ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(int));
        /// <summary>
        /// [定数]Description
        /// </summary>
        internal readonly static ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        #endregion

        #region Public Field

        /// <summary>
        /// Backing store for every column, fixed and feature alike, keyed by column name. Struct
        /// copies share this same dictionary reference, so a setter call on a copy changes the
        /// original's data too.
        /// </summary>
        private Dictionary<string, object> dataDic;

        #endregion

        #region Public Property

        /// <summary>
        /// Exposes the whole column map, including feature and link columns that have no typed
        /// property; ObjectLinkData.AppendLinkData adds its link columns through it.
        /// </summary>
        public Dictionary<string, object> DataDic
        {
            get { return dataDic; }
            set { dataDic = value; }
        }


        /// <summary>
        /// ID
        /// </summary>
        public long ID
        {
            get 
            { 
                // An absent key yields 0. A present key must hold a boxed long, because unboxing
                // with (long) fails on an int or on null; this is why GetInstance converts each
                // value to the column's declared Type.
                if (!dataDic.ContainsKey(CID.Name))
                    return 0; 
                return (long)dataDic[CID.Name]; 
            }
            set { dataDic[CID.Name] = value; }
        }


        /// <summary>
        /// OriginalWell情報テーブルID
        /// </summary>
        public int WellID
        {
            get 
            {
                // The stored value must be a boxed int, not the long that SQLite returns for an
                // INTEGER column; the conversion step in GetInstance makes it one.
                if (!dataDic.ContainsKey(CWellID.Name))
                    return 0; 
                return (int)dataDic[CWellID.Name]; 
            }
            set { dataDic[CWellID.Name] = value; }
        }


        /// <summary>
        /// Track情報テーブルID
        /// </summary>
        public long TrackID
        {
            get 
            {
                // Here 0 comes only from a missing key. A row inserted without a TrackID reads
                // back as -1, the column default set in GetTableStructure.
                if (!dataDic.ContainsKey(CTrackID.Name))
                    return 0; 
                return (long)dataDic[CTrackID.Name];
            }
            set { dataDic[CTrackID.Name] = value; }
        }


        /// <summary>
        /// ObjectNumber
        /// </summary>
        public long ObjectNumber
        {
            get 
            {
                if (!dataDic.ContainsKey(CObjectNumber.Name))
                    return 0; 
                return (long)dataDic[CObjectNumber.Name]; 
            }
            set { dataDic[CObjectNumber.Name] = value; }
        }


        /// <summary>
        /// AreaIndex
        /// </summary>
        public int AreaIndex
        {
            get 
            {
                if (!dataDic.ContainsKey(CAreaIndex.Name))
                    return 0; 
                return (int)dataDic[CAreaIndex.Name]; 
            }
            set { dataDic[CAreaIndex.Name] = value; }
        }


        /// <summary>
        /// FieldIndex
        /// </summary>
        public int FieldIndex
        {
            get 
            {
                if (!dataDic.ContainsKey(CFieldIndex.Name))
                    return 0; 
                // FieldIndex is created as a nullable column, so a DBNull cell arrives here as
                // null; it is mapped to 0 rather than failing the (int) unboxing.
                if (dataDic[CFieldIndex.Name] == null)
                    return 0;
                return (int)dataDic[CFieldIndex.Name]; 
            }
            set { dataDic[CFieldIndex.Name] = value; }
        }


        /// <summary>
        /// ZIndex
        /// </summary>
        public int ZIndex
        {
            get 
            {
                if (!dataDic.ContainsKey(CZIndex.Name))
                    return 0;
                // Same null guard as FieldIndex, because ZIndex is also created nullable.
                if (dataDic[CZIndex.Name] == null)
                    return 0;
                return (int)dataDic[CZIndex.Name]; 
            }
            set { dataDic[CZIndex.Name] = value; }
        }


        /// <summary>
        /// TimePoint
        /// </summary>
        public int TimePoint
        {
            get 
            {
                if (!dataDic.ContainsKey(CTimePoint.Name))
                    return 0; 
                // Unlike FieldIndex and ZIndex, this has no null guard; the TimePoint column is
                // not declared nullable in GetTableStructure.
                return (int)dataDic[CTimePoint.Name]; 
            }
            set { dataDic[CTimePoint.Name] = value; }
        }


        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get 
            {
                // Returns null both when the key is absent and when a null was stored, although
                // the table default for this column is the empty string.
                if (!dataDic.ContainsKey(CDescription.Name))
                    return null;
                return (string)dataDic[CDescription.Name]; 
            }
            set { dataDic[CDescription.Name] = value; }
        }

        #endregion


        #region Operator

        /// <summary>
        /// ハッシュコードを取得します。
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes only the four identity columns and leaves out TimePoint. Equal values still
            // hash alike, since Equals also requires these four to match. Example: ID 5, WellID 1,
            // ObjectNumber 0 and TrackID 0 give 5 ^ 1 ^ 0 ^ 0 = 4.
            return ID.GetHashCode()
                ^ WellID.GetHashCode()
                ^ ObjectNumber.GetHashCode()
                ^ TrackID.GetHashCode();
        }

        /// <summary>
        /// このインスタンスが指定されたオブジェクトと等しいかどうかを判定します。
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only a boxed ObjectData can be equal; any other type, or null, gives false.
            return obj is ObjectData && this.Equals(((ObjectData)obj));
        }

        /// <summary>
        /// このインスタンスが指定された<see cref="ObjectData"/>と等しいかどうかを判定します。
        /// </summary>
        public bool Equals(ObjectData other)
        {
            // Two instances with null dictionaries, such as two default values, are equal. If only
            // one dictionary is null they are unequal, so default(ObjectData) differs from
            // NullObjectData.
            if (this.dataDic == null && other.dataDic == null)
                return true;
            // Otherwise, ID, WellID, ObjectNumber and TrackID must match, and then TimePoint as
            // well. Feature columns, AreaIndex, FieldIndex, ZIndex and Description are ignored.
            // Absent keys read as 0, so an absent key and a stored 0 compare equal.
            if (this.dataDic != null && other.dataDic != null
                && ID == other.ID && WellID == other.WellID && ObjectNumber == other.ObjectNumber && TrackID == other.TrackID)
            {
                if (this.TimePoint == other.TimePoint)
                    return true;
            }
            return false;
        }

        #endregion


        #region Static Method

        /// <summary>
        /// [静的メソッド]カラム名一覧を取得
        /// </summary>
        public static List<string> GetColumnNames()
        {
            // Lists the nine fixed columns in the same order GetColumnsInfo uses; feature columns
            // are not included.
            return new List<string>()
            {
                CID.Name, CWellID.Name, CTrackID.Name, CObjectNumber.Name, CAreaIndex.Name, CFieldIndex.Name, CZIndex.Name, CTimePoint.Name, CDescription.Name
            };
        }


        /// <summary>
        /// [静的メソッド]カラム名一覧を取得
        /// </summary>
        public static List<string> GetColumnNamesZero()
        {
            // The same fixed columns without TimePoint, giving eight names.
            return new List<string>()
            {
                CID.Name, CWellID.Name, CTrackID.Name, CObjectNumber.Name, CAreaIndex.Name, CFieldIndex.Name, CZIndex.Name, CDescription.Name
            };
        }


        /// <summary>
        /// [静的メソッド]カラム名一覧を取得
        /// </summary>
        public static List<string> GetColumnNamesAverage()
        {
            // Holds TimePoint alone, the one fixed column left out of GetColumnNamesZero.
            return new List<string>()
            {
                CTimePoint.Name
            };
        }


        /// <summary>
        /// These accessors return single fixed column names as public strings, while the
        /// ColumnDefine fields themselves stay internal.
        /// </summary>
        public static string GetIDColumnName()
        {
            return CID.Name;
        }


        public static string GetWellIDColumnName()
        {
            return CWellID.Name;
        }


        public static string GetTimePointColumnName()
        {
            return CTimePoint.Name;
        }


        public static string GetTrackIDColumnName()
        {
            return CTrackID.Name;
        }


        public static string GetFieldIndexColumnName()
        {
            return CFieldIndex.Name;
        }


        public static string GetZIndexColumnName()
        {
            return CZIndex.Name;
        }


        /// <summary>
        /// [内部メソッド]テーブル構造を取得
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="featureList"></param>
        /// <returns>TableStructure</returns>
        internal static TableStructure GetTableStructure(string objectName, List<VariableTableStructManager.FeatureColumn> featureList)
        {
            // The table name is objectName followed by Suffix_Table_Name, so each object kind gets
            // its own table and its own set of index names.
            var tableStructure = new TableStructure()
            {
                TableName = objectName + Suffix_Table_Name,
            };

            // カラム情報（PK）
            var cID = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            // ID is registered both as the primary key and as an ordinary column. It is
            // auto-incremented, so inserts can omit it.
            tableStructure.PrimaryKeyList.Add(cID);
            tableStructure.ColumnDic.Add(CID.Name, cID);

            // 固定カラム情報
            tableStructure.ColumnDic.Add(CWellID.Name, new ColumnStructure()
            {
                ColumnName = CWellID.Name,
                ColumnType = CWellID.DBStructureType,
            });
            // TrackID defaults to -1 for rows inserted without a track.
            tableStructure.ColumnDic.Add(CTrackID.Name, new ColumnStructure()
            {
                ColumnName = CTrackID.Name,
                ColumnType = CTrackID.DBStructureType,
                DefaultValue = (-1).ToString(),
            });
            tableStructure.ColumnDic.Add(CObjectNumber.Name, new ColumnStructure()
            {
                ColumnName = CObjectNumber.Name,
                ColumnType = CObjectNumber.DBStructureType,
            });
            tableStructure.ColumnDic.Add(CAreaIndex.Name, new ColumnStructure()
            {
                ColumnName = CAreaIndex.Name,
                ColumnType = CAreaIndex.DBStructureType,
            });
            // FieldIndex and ZIndex are the two fixed columns created with IsNullValue true, which
            // matches the null guards in their getters.
            tableStructure.ColumnDic.Add(CFieldIndex.Name, new ColumnStructure()
            {
                ColumnName = CFieldIndex.Name,
                ColumnType = CFieldIndex.DBStructureType,
                IsNullValue = true,
            });
            tableStructure.ColumnDic.Add(CZIndex.Name, new ColumnStructure()
            {
                ColumnName = CZIndex.Name,
                ColumnType = CZIndex.DBStructureType,
                IsNullValue = true,
            });
            tableStructure.ColumnDic.Add(CTimePoint.Name, new ColumnStructure()
            {
                ColumnName = CTimePoint.Name,
                ColumnType = CTimePoint.DBStructureType,
            });
            // Description defaults to the empty string rather than NULL.
            tableStructure.ColumnDic.Add(CDescription.Name, new ColumnStructure()
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = "",
            });

            // 可変カラム取得
            foreach (var feature in featureList)
            {
                // Feature columns follow the fixed ones in featureList order. The name is built by
                // feature.Info.ToName from LinkName, the same way GetColumnInfo builds it, so the
                // schema and the column metadata use identical names.
                var columnName = feature.Info.ToName(feature.LinkName);

                // The column type is resolved from the type-name string in DataType with
                // Type.GetType, which returns null for a name it cannot resolve. The schema
                // caption joins LinkName and Caption directly, unlike the ToCaption form used in
                // GetColumnInfo.
                var cs = new ColumnStructure()
                {
                    ColumnName = columnName,
                    ColumnType = System.Type.GetType(feature.Info.DataType),
                    CaptionName = feature.LinkName + feature.Info.Caption,
                };
                tableStructure.ColumnDic.Add(columnName, cs);
            }

            // インデックス情報（Unique[Att]なし）
            tableStructure.IndexList.Add(new IndexStructure("Index_" + objectName + "_Well_Time", new string[] { CWellID.Name, CTimePoint.Name, CZIndex.Name }, false));
            // This index and the three around it are non-unique, all lead with WellID and all
            // include ZIndex. Their names embed objectName, so they stay distinct across object
            // tables in one database.
            tableStructure.IndexList.Add(new IndexStructure("Index_" + objectName + "_Area_Time", new string[] { CWellID.Name, CAreaIndex.Name, CTimePoint.Name, CZIndex.Name }, false));
            tableStructure.IndexList.Add(new IndexStructure("Index_" + objectName + "_Field_Time", new string[] { CWellID.Name, CFieldIndex.Name, CTimePoint.Name, CZIndex.Name }, false));
            tableStructure.IndexList.Add(new IndexStructure("Index_" + objectName + "_Field_Object", new string[] { CWellID.Name, CAreaIndex.Name, CZIndex.Name, CObjectNumber.Name }, false));

            return tableStructure;
        }


        /// <summary>
        /// [内部メソッド]テーブル情報を取得
        /// </summary>
        internal static TableInfo GetTableInfo(string tableName, string tableCaption, string sourceName)
        {
            // Builds the metadata row for an object table, stamped with Table_Version and marked
            // as an ObjectData origin of type DataTable.
            return new TableInfo()
            {
                Name = tableName,
                SourceName = sourceName,
                Caption = tableCaption,
                Version = Table_Version,
                OriginalType = EOriginalTableType.ObjectData,
                Type = ETableType.DataTable,
            };
        }


        /// <summary>
        /// [内部メソッド]カラム情報を取得
        /// </summary>
        /// <param name="tableID"></param>
        /// <param name="featureList"></param>
        /// <returns></returns>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<VariableTableStructManager.FeatureColumn> featureList)
        {
            #region デフォルトカラム情報
            // The fixed columns come first, all non-feature and flagged Fixed, with only ID marked
            // primary; their order matches GetColumnNames and GetTableStructure.
            var columnsInfo = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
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
                    Name = CWellID.Name,
                    Caption = CWellID.Caption,
                    Type = CWellID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CTrackID.Name,
                    Caption = CTrackID.Caption,
                    Type = CTrackID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CObjectNumber.Name,
                    Caption = CObjectNumber.Caption,
                    Type = CObjectNumber.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CAreaIndex.Name,
                    Caption = CAreaIndex.Caption,
                    Type = CAreaIndex.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CFieldIndex.Name,
                    Caption = CFieldIndex.Caption,
                    Type = CFieldIndex.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CZIndex.Name,
                    Caption = CZIndex.Caption,
                    Type = CZIndex.DataType,
                    IsPrimary = false,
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
                    Name = CDescription.Name,
                    Caption = CDescription.Caption,
                    Type = CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };
            #endregion

            #region ユーザー特徴量情報
            // One ColumnInfo is added per feature, after the fixed columns and in featureList
            // order, the same order GetTableStructure uses for the schema.
            foreach (var feature in featureList)
            {
                var columnInfo = GetColumnInfo(tableID, feature);
                columnsInfo.Add(columnInfo);
            }
            #endregion

            return columnsInfo;
        }


        internal static ColumnInfo GetColumnInfo(int tableID, VariableTableStructManager.FeatureColumn feature)
        {
            // The name uses ToName with LinkName, exactly as the schema does, while the caption
            // uses ToCaption with LinkCaption. IsStatistics is true exactly when the feature has a
            // GroupFunction, and DataFlags is Fixed even for feature columns.
            var columnInfo = new ColumnInfo()
            {
                TableID = tableID,
                Name = feature.Info.ToName(feature.LinkName),
                Caption = feature.Info.ToCaption(feature.LinkCaption),
                Type = System.Type.GetType(feature.Info.DataType),
                IsPrimary = false,
                IsFeature = true,
                IsExpression = feature.IsExpression,
                SourceObject = feature.SourceObject,
                SourceImageChannel = feature.SourceImageChannel,
                IsStatistics = feature.Info.GroupFunction != null,
                GroupFunction = feature.Info.GroupFunction,
                DataFlags = EDataFlags.Fixed,
            };

            // A non-expression feature must carry a Model.FeatureInfo, because the result of the
            // as-cast is dereferenced directly. That info supplies the feature type, target
            // channel and unit.
            if (!feature.IsExpression)
            {
                var info = feature.Info as Model.FeatureInfo;
                columnInfo.FeatureType = info.FeatureType;
                columnInfo.TargetChannel = info.TargetChannel;
                columnInfo.Unit = info.Unit;
            }
            else
            {
                // An expression feature must carry an ExpressionFeatureInfo. It contributes a name
                // and caption but no channel or unit, so both are set to null.
                var exInfo = feature.Info as Model.ExpressionFeatureInfo;
                columnInfo.ExpressionName = exInfo.Name;
                columnInfo.ExpressionCaption = exInfo.ExpressionCaption;
                columnInfo.TargetChannel = null;
                columnInfo.Unit = null;
            }

            // When the feature specifies no decimal places, DecimalPlaces keeps its default.
            if (feature.Info.DecimalPlace != null)
            {
                columnInfo.DecimalPlaces = feature.Info.DecimalPlace.Value;
            }

            // パラメータ化
            foreach (var param in feature.GetColumnParameterInfo(-1))
            {
                // Each parameter from GetColumnParameterInfo(-1) is stored under its Name.
                columnInfo.ParameterDic.Add(param.Name, param);
            }

            return columnInfo;
        }


        /// <summary>
        /// [内部メソッド]DataTableからオブジェクトデータのリストを作成
        /// </summary>
        internal static List<ObjectData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList)
        {
            // A null table gives an empty list, never null. Each row goes through the DataRow
            // overload, and rows for which that overload returns null are skipped.
            var list = new List<ObjectData>();
            if (table == null)
                return list;

            foreach (DataRow row in table.Rows)
            {
                var data = ObjectData.GetInstance(row, columnInfoList);
                if(data.HasValue)
                    list.Add(data.Value);
            }

            return list;
        }


        /// <summary>
        /// [内部メソッド]DataRowから構造情報構造体を作成
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnInfoList"></param>
        /// <returns></returns>
        internal static ObjectData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList)
        {
            // A null row yields null, which the DataTable overload filters out.
            if (row == null) return null;

            var data = new ObjectData()
            {
                dataDic = new Dictionary<string, object>(),
            };

            // Loops over the column metadata, not over the row. Listed columns missing from the
            // row's table are left out of the dictionary, so their getters fall back to 0. Table
            // columns that are not in columnInfoList are never read.
            foreach (var c in columnInfoList)
            {
                if (row.Table.Columns.Contains(c.Name))
                {
                    var value = row[c.Name];
                    // DBNull is stored as a plain null, so callers test for null rather than
                    // DBNull.
                    if (value is DBNull)
                    {
                        data.dataDic.Add(c.Name, null);
                    }
                    else if (value.GetType() == c.Type)
                    {
                        // A value whose runtime type already equals the declared type is stored
                        // unchanged.
                        data.dataDic.Add(c.Name, value);
                    }
                    else if (c.Type == typeof(DateTimeOffset))
                    {
                        // 文字列構成がオフセットなしのDateTimeと同じため分岐が必要となる
                        data.dataDic.Add(c.Name, DateTimeOffset.Parse((string)value));
                    }
                    else if (c.Type.IsEnum) 
                    { 
                        // SQLite型変換ではIntegerで返された値がEnumに変換されないので分岐を追加する
                        data.dataDic.Add(c.Name, Enum.Parse(c.Type, (string)value)); 
                    }
                    else
                    {
                        // Other mismatches are converted. For example, SQLite returns an INTEGER
                        // as long, so a stored 3L for an int column becomes int 3, and the (int)
                        // unboxing in WellID or AreaIndex then succeeds. A value that cannot be
                        // converted throws from Convert.ChangeType.
                        data.dataDic.Add(c.Name, Convert.ChangeType(value, c.Type));
                    }
                }
            }
            return data;
        }


        /// <summary>
        /// [内部メソッド]DataTableから計算用配列を取得（ID以外のdouble型データ）
        /// </summary>
        internal static List<double[]> GetArrays(DataTable table, List<ColumnInfo> columnInfoList, out int[] indexArray)
        {
            // Transposes the table into one double array per non-ID column, each holding one entry
            // per row in row order, and fills indexArray with the row IDs in the same order.
            // Example: rows with IDs 7 and 9 and columns ID, Area and Perimeter give indexArray
            // {7, 9}, plus {Area7, Area9} and {Perimeter7, Perimeter9}. A null table returns null
            // with a null indexArray, unlike GetInstance, which returns an empty list.
            List<double[]> featureArrays = null;
            indexArray = null;
            if (table == null)
            {
                return null;
            }
            int rowCount = table.Rows.Count;

            // 配列用計算
            List<int> indexList = new List<int>();
            var featureArrayList = new List<List<double>>();
            // Creating Count - 1 slots assumes columnInfoList holds the ID column exactly once.
            // Every other listed column must exist in the table; otherwise values has fewer
            // entries than there are slots, and values[i] goes out of range.
            for(int i = 0; i < columnInfoList.Count - 1; i++) // IDは除く
            {
                featureArrayList.Add(new List<double>());
            }
            foreach (DataRow row in table.Rows)
            {
                int id;
                // The values follow columnInfoList order with ID removed, so slot i is the i-th
                // non-ID column in the list.
                var values = ObjectData.GetDataValues(row, columnInfoList, out id);
                if (values == null)
                    continue;

                indexList.Add(id);

                for (int i = 0; i < featureArrayList.Count; i++)
                {
                    featureArrayList[i].Add(values[i]);
                }
            }

            indexArray = indexList.ToArray();
            featureArrays = new List<double[]>();
            foreach (var arrayList in featureArrayList)
            {
                featureArrays.Add(arrayList.ToArray());
            }
            return featureArrays;
        }


        /// <summary>
        /// [内部メソッド]DataTableから計算用配列を取得（ID以外のdouble型データ）
        /// </summary>
        internal static List<double[]> GetArrays(DataTable table, List<ColumnInfo> columnInfoList, out long[] indexArray)
        {
            // Same as the int[] overload, except that IDs are widened to long. They still pass
            // through the int in GetDataValues, so IDs are limited to the int range.
            List<double[]> featureArrays = null;
            indexArray = null;
            if (table == null)
            {
                return null;
            }
            int rowCount = table.Rows.Count;

            // 配列用計算
            List<long> indexList = new List<long>();
            var featureArrayList = new List<List<double>>();
            for (int i = 0; i < columnInfoList.Count - 1; i++) // IDは除く
            {
                featureArrayList.Add(new List<double>());
            }
            foreach (DataRow row in table.Rows)
            {
                int objID;
                var values = ObjectData.GetDataValues(row, columnInfoList, out objID);
                if (values == null)
                    continue;

                indexList.Add((long)objID);

                for (int i = 0; i < featureArrayList.Count; i++)
                {
                    featureArrayList[i].Add(values[i]);
                }
            }

            indexArray = indexList.ToArray();
            featureArrays = new List<double[]>();
            foreach (var arrayList in featureArrayList)
            {
                featureArrays.Add(arrayList.ToArray());
            }
            return featureArrays;
        }


        /// <summary>
        /// [内部メソッド]DataRowから計算用値（ID以外のdouble型データ）を取得
        /// </summary>
        internal static List<double> GetDataValues(DataRow row, List<ColumnInfo> columnInfoList, out int index)
        {
            // index stays 0 when the table has no ID column.
            index = 0;
            List<double> values = new List<double>();
            foreach (var c in columnInfoList)
            {
                if (row.Table.Columns.Contains(c.Name))
                {
                    var value = row[c.Name];
                    if (c.Name == CID.Name)
                    {
                        // The boxed long must be unboxed as long before it is narrowed to int; a
                        // direct (int) cast on the boxed object would throw.
                        index = (int)(long)value;
                    }
                    else
                    {
                        // Every non-ID value becomes a double. A DBNull cell cannot be converted
                        // and throws InvalidCastException, so these columns must hold no nulls.
                        values.Add((double)Convert.ChangeType(value, typeof(double)));
                    }
                }
            }
            return values;
        }


        /// <summary>
        /// [内部メソッド]DataReaderから計算用値（ID以外のdouble型データ）を取得
        /// </summary>
        internal static List<double> GetDataValues(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, out int index)
        {
            // Works like the DataRow overload but reads by reader ordinal. The output order
            // follows the enumeration of indexToColumnDic, which the caller's slots, built from
            // columnInfoList, must match.
            index = 0;
            List<double> datas = new List<double>();
            foreach (var pair in indexToColumnDic)
            {
                var c = pair.Value;
                var value = values[pair.Key];

                if (c.Name == CID.Name)
                {
                    index = (int)(long)value;
                }
                else
                {
                    datas.Add((double)Convert.ChangeType(value, typeof(double)));
                }
            }
            return datas;
        }


        /// <summary>
        /// [内部メソッド]データリーダーからオブジェクトデータのリストを作成
        /// </summary>
        internal static List<ObjectData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            // A null reader gives an empty list.
            var list = new List<ObjectData>();
            if (reader == null)
                return list;

            // The ordinal-to-column map is built once and reused for every record the reader
            // returns.
            var indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);
            while (reader.Read())
            {
                // The buffer has one slot per mapped column, and GetValues copies only as many
                // leading fields as fit. Mapped ordinals are therefore expected to lie below the
                // map's count.
                var values = new object[indexToColumnDic.Count];
                reader.GetValues(values);

                var data = ObjectData.GetInstance(values, indexToColumnDic);
                if (data.HasValue)
                    list.Add(data.Value);
            }

            return list;
        }


        /// <summary>
        /// [内部メソッド]DataReaderから構造情報構造体を作成
        /// </summary>
        /// <param name="values"></param>
        /// <param name="indexToColumnDic"></param>
        /// <returns></returns>
        internal static ObjectData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic)
        {
            // A null record yields null, which the reader overload skips.
            if (values == null) return null;

            var data = new ObjectData()
            {
                dataDic = new Dictionary<string, object>(),
            };

            foreach (var pair in indexToColumnDic)
            {
                var c = pair.Value;

                var value = values[pair.Key];
                // Unlike the DataRow overload, a plain null is accepted here as well as DBNull.
                if (value is DBNull || value == null)
                {
                    data.dataDic.Add(c.Name, null);
                }
                else if (value.GetType() == c.Type)
                {
                    data.dataDic.Add(c.Name, value);
                }
                else if (c.Type == typeof(DateTimeOffset))
                {
                    // 文字列構成がオフセットなしのDateTimeと同じため分岐が必要となる
                    data.dataDic.Add(c.Name, DateTimeOffset.Parse((string)value));
                }
                else if (c.Type.IsEnum)
                {
                    // SQLite型変換ではIntegerで返された値がEnumに変換されないので分岐を追加する
                    data.dataDic.Add(c.Name, Enum.Parse(c.Type, (string)value));
                }
                else
                {
                    // The conversion rules match the DataRow overload; for example, a long
                    // returned for an int column becomes an int.
                    data.dataDic.Add(c.Name, Convert.ChangeType(value, c.Type));
                }
            }
            return data;
        }


        /// <summary>
        /// [内部メソッド]データリーダーから計算用配列を取得（ID以外のdouble型データ）
        /// </summary>
        internal static List<double[]> GetArrays(DbDataReader reader, List<ColumnInfo> columnInfoList, out int[] indexArray)
        {
            // Reader counterpart of the DataTable GetArrays; it reads the reader to its end. Every
            // record contributes one ID and one value per slot, and a null reader returns null.
            List<double[]> featureArrays = null;
            indexArray = null;
            if (reader == null)
            {
                return featureArrays;
            }
            Dictionary<int, ColumnInfo> indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            // 配列用計算
            List<int> indexList = new List<int>();
            var featureListList = new List<List<double>>();
            // The same Count - 1 rule as the DataTable overload: columnInfoList must contain ID
            // exactly once.
            for (int i = 0; i < columnInfoList.Count - 1; i++) // IDは除く
            {
                featureListList.Add(new List<double>());
            }
            while (reader.Read())
            {
                var values = new object[indexToColumnDic.Count];
                reader.GetValues(values);

                int id;
                var datas = ObjectData.GetDataValues(values, indexToColumnDic, out id);

                indexList.Add(id);
                for (int i = 0; i < featureListList.Count; i++)
                {
                    featureListList[i].Add(datas[i]);
                }
            }

            indexArray = indexList.ToArray();
            featureArrays = new List<double[]>();
            foreach (var arrayList in featureListList)
            {
                featureArrays.Add(arrayList.ToArray());
            }
            return featureArrays;
        }


        /// <summary>
        /// [内部メソッド]データリーダーから計算用配列を取得（ID以外のdouble型データ）
        /// </summary>
        internal static List<double[]> GetArrays(DbDataReader reader, List<ColumnInfo> columnInfoList, out long[] indexArray)
        {
            // Same as the int[] reader overload, with each ID widened to long after passing
            // through int.
            List<double[]> featureArrays = null;
            indexArray = null;
            if (reader == null)
            {
                return featureArrays;
            }
            Dictionary<int, ColumnInfo> indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            // 配列用計算
            List<long> indexList = new List<long>();
            var featureListList = new List<List<double>>();
            for (int i = 0; i < columnInfoList.Count - 1; i++) // IDは除く
            {
                featureListList.Add(new List<double>());
            }
            while (reader.Read())
            {
                var values = new object[indexToColumnDic.Count];
                reader.GetValues(values);

                // ID
                int id;
                var datas = ObjectData.GetDataValues(values, indexToColumnDic, out id);

                indexList.Add((long)id);
                for (int i = 0; i < featureListList.Count; i++)
                {
                    featureListList[i].Add(datas[i]);
                }
            }

            indexArray = indexList.ToArray();
            featureArrays = new List<double[]>();
            foreach (var arrayList in featureListList)
            {
                featureArrays.Add(arrayList.ToArray());
            }
            return featureArrays;
        }

        #endregion


        #region Override Method

        /// <summary>
        /// 構成文字列を取得します。
        /// </summary>
        public override string ToString()
        {
            // Lists every readable public instance property as Name=value, each followed by a
            // comma, then ends with the full type name; DataDic prints as the dictionary's type
            // name. The dictionary must be non-null, because the property getters read it.
            var type = this.GetType();
            var sb = new StringBuilder();
            foreach (var pInfo in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pInfo.CanRead)
                {
                    sb.Append(pInfo.Name + "=" + pInfo.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }

        #endregion
    }
}
