/*
 * Defines the per-object link table, named from the object name plus "LinkData". The table holds
 * an auto-increment ID and one column per linked feature table, each typed like the long
 * LinkIDTemplate definition. GetTableStructure and GetColumnsInfo take the same list of (column
 * name, caption) pairs, so the schema columns and the ColumnInfo entries line up one for one after
 * the ID. AppendLinkData copies the link columns of a selected result into existing ObjectData
 * records, matching each result row to a record by its ID. Equality and hashing use only the ID.
 */
namespace Welbetor.LS.ICM.Analysis.DBManager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Welbetor.LS.ICM.Analysis.DBManager.Basic;
    /// <summary>
    /// 画像取得情報テーブルクラス
    /// </summary>
#pragma warning disable CS0618
    internal class ObjectLinkData : IEquatable<ObjectLinkData>
#pragma warning restore
    {
        #region 公開メンバー変数

        /// <summary>
        /// オブジェクトテーブル名のサフィックス
        /// </summary>
        public const string Suffix_Table_Name = "LinkData";
        #endregion

        #region 内部メンバー変数

        /// <summary>
        /// オブジェクト情報に使うテーブルのバージョン
        /// </summary>
        internal const string Table_Version = "1.0";

        /// <summary>
        /// ID カラム定義
        /// </summary>
        internal static readonly ColumnDefine CID =
            new ColumnDefine(CN_ID, typeof(long));

        /// <summary>
        /// LinkID（テンプレート） カラム定義
        /// </summary>
        internal static readonly ColumnDefine CLinkIDTemplate = new ColumnDefine(CN_LinkIDTemplate, typeof(long));
        #endregion

        #region 定数・メンバー変数・イベント定義・コンストラクタなど

        #region 定数

        #region テーブル構造（TableStructure)用名称

        /// <summary>
        /// ID カラム名称
        /// </summary>
        private const string CN_ID = "ID";

        /// <summary>
        /// LinkIDテンプレート カラム名称
        /// </summary>
        private const string CN_LinkIDTemplate = "LinkIDTemplate";
        #endregion

        #endregion

        #region メンバー変数

        /// <summary>
        /// ID カラム値
        /// </summary>
        private long id;
        #endregion

        #endregion

        #region プロパティ

        /// <summary>
        /// ID プロパティ
        /// </summary>
        public long ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        #endregion

        #region 公開メソッド

        /// <summary>
        /// ハッシュ取得
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // Hashes the ID alone, matching Equals, which compares nothing else.
            return this.ID.GetHashCode();
        }

        /// <summary>
        /// 比較処理（object）
        /// </summary>
        /// <param name="obj">object型対象値</param>
        /// <returns>比較結果（true：一致）</returns>
        public override bool Equals(object obj)
        {
            // The is test is false for null and for other types, so the cast cannot fail and those
            // cases return false.
            return obj is ObjectLinkData && this.Equals((ObjectLinkData)obj);
        }

        /// <summary>
        /// 比較処理（本クラス型）
        /// </summary>
        /// <param name="other">本クラス型対象値</param>
        /// <returns>比較結果（true：一致）</returns>
        public bool Equals(ObjectLinkData other)
        {
            return this.id == other.id;
        }
        #endregion

        #region 内部メソッド

        /// <summary>
        /// オブジェクト情報テーブル構造取得
        /// </summary>
        /// <param name="objectName">オブジェクト名</param>
        /// <param name="linkList">Linkするフィーチャーテーブルのリスト</param>
        /// <returns>ObjectInfoテーブル構造</returns>
        internal static TableStructure GetTableStructure(string objectName, List<Tuple<string, string>> linkList)
        {
            // The suffix follows the object name; for example, object "Cell" gives the table
            // "CellLinkData".
            var tableStr = new TableStructure { TableName = objectName + Suffix_Table_Name };
            // ID is the only primary key: an auto-increment identity column that may not be null,
            // added as one instance to both PrimaryKeyList and ColumnDic.
            var id = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };

            tableStr.PrimaryKeyList.Add(id);
            tableStr.ColumnDic.Add(CID.Name, id);
            // Item1 is the column name and Item2 its caption, and every link column takes the
            // LinkIDTemplate type. For object "Cell" and column "Nucleus", the index is named
            // Index_ObjectLinkData_Cell_Nucleus.
            foreach (var item in linkList)
            {
                var col = new ColumnStructure
                {
                    ColumnName = item.Item1,
                    ColumnType = CLinkIDTemplate.DBStructureType,
                    CaptionName = item.Item2
                };
                tableStr.ColumnDic.Add(item.Item1, col);
                // Each link column gets its own index named from the object and the column, for
                // lookups by linked ID.
                tableStr.IndexList.Add(new IndexStructure("Index_ObjectLinkData_" + objectName + "_" + item.Item1, item.Item1));
            }
            return tableStr;
        }

        /// <summary>
        /// オブジェクト情報のTableInfo取得
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="tableCaption">テーブルCaption</param>
        /// <param name="sourceName">テーブルソース名</param>
        /// <returns>TableInfoクラス</returns>
        internal static TableInfo GetTableInfo(string tableName, string tableCaption, string sourceName)
        {
            // Unlike LinkInfo.GetTableInfo, no table ID is assigned here; the table ID is instead
            // passed to GetColumnsInfo. Name, caption and source name come from the caller, and
            // the table is typed as a data table with both statistics flags off.
            return new TableInfo
            {
                Name = tableName,
                SourceName = sourceName,
                Caption = tableCaption,
                Version = Table_Version,
                OriginalType = EOriginalTableType.ObectLinkData,
                Type = ETableType.DataTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false
            };
        }

        /// <summary>
        /// ColumnInfoリスト取得
        /// </summary>
        /// <param name="tableID">テーブルID</param>
        /// <param name="linkList">Linkするフィーチャーテーブルのリスト</param>
        /// <returns>ColumnInfoリスト</returns>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<Tuple<string, string>> linkList)
        {
            // The ID entry comes first, marked primary and not a feature.
            var result = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                }
            };
            // Adds one entry per link pair, in list order, each marked as a feature column of the
            // LinkIDTemplate type. These match the columns GetTableStructure creates from the same
            // list.
            foreach (var item in linkList)
            {
                var col = new ColumnInfo
                {
                    TableID = tableID,
                    Name = item.Item1,
                    Caption = item.Item2,
                    Type = CLinkIDTemplate.DataType,
                    IsPrimary = false,
                    IsFeature = true,
                    DataFlags = EDataFlags.Fixed
                };
                result.Add(col);
            }
            return result;
        }

        /// <summary>
        /// LinkDataのコピーデータを使用して追加処理を行います。
        /// </summary>
        /// <param name="table">取得したSelectの結果</param>
        /// <param name="columnInfoList">本テーブルのColumnInfo</param>
        /// <param name="dataList">コピー先のデータリスト</param>
        internal static void AppendLinkData(
            DataTable table
            , List<ColumnInfo> columnInfoList
            , ref List<ObjectData> dataList)
        {
            // A null table or a null or empty column list returns at once, leaving dataList
            // unchanged.
            if(table == null || columnInfoList == null || columnInfoList.Count == 0)
            {
                return;
            }

            ColumnInfo idInfo = null;
            var otherList = new List<ColumnInfo>();
            // Splits the column infos into the column named like CID (the ID) and the link
            // columns; if more than one is named that way, the last one wins.
            foreach(var item in columnInfoList)
            {
                if(item.Name == CID.Name)
                {
                    idInfo = item;
                }
                else
                {
                    otherList.Add(item);
                }
            }

            // Without an ID column there is nothing to match rows by, and without link columns
            // there is nothing to copy.
            if(idInfo == null || otherList.Count == 0)
            {
                return;
            }

            var idDic = new Dictionary<long, int>();
            // Maps each record's ID to its index in dataList; Dictionary.Add throws
            // ArgumentException if two records share an ID.
            for(int i = 0; i < dataList.Count; ++i)
            {
                // 必要な情報はIDのみ（キーが存在しないIDでも重複は不可）
                idDic.Add(dataList[i].ID, i);
            }

            foreach (DataRow row in table.Rows)
            {
                // The ID cell is unboxed as long, and it must be one of the dataList IDs, or the
                // indexer throws KeyNotFoundException.
                var linkId = (long)row[idInfo.Name];
                var targetDic = dataList[idDic[linkId]].DataDic;
                foreach(var item in otherList)
                {
                    // Link values are added to the matching record's DataDic under the column
                    // name, as read (DBNull included). For example, a row with ID 5 and Nucleus =
                    // 12 adds Nucleus → 12 to the record whose ID is 5; the list itself is not
                    // replaced, only its records change.
                    targetDic.Add(item.Name, row[item.Name]);
                }
            }
        }
        #endregion
    }
}
