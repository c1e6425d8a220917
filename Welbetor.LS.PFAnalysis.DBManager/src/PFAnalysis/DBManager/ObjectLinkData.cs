/*
 * Describes the link table that accompanies an object table: an auto-increment primary-key ID plus
 * one long column, with its own index, per named link. GetTableStructure and GetColumnsInfo build
 * the schema and the column metadata from the same list of (name, caption) tuples. AppendLinkData
 * reads link rows and copies their link values into the DataDic of each ObjectData whose ID
 * matches the row's ID. An instance itself carries only an ID and compares and hashes by it.
 */
using System;
using Welbetor.LS.Utility.SQLite;
using System.Data;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// リンク情報を示すクラス
    /// </summary>
    internal class ObjectLinkData : IEquatable<ObjectLinkData>
    {
        #region Internal Const

        /// <summary>
        /// Written into the TableInfo built by GetTableInfo.
        /// </summary>
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Appended to the object name; for example, "Cell" gives the table "CellLinkData".
        /// </summary>
        public const string Suffix_Table_Name = "LinkData";

        #endregion


        #region Private定数

        /// <summary>
        /// [定数]ID
        /// </summary>
        internal readonly static ColumnDefine CID = new ColumnDefine("ID", typeof(long));

        /// <summary>
        /// [定数]LinkID
        /// </summary>
        internal readonly static ColumnDefine CLinkIDTemplate = new ColumnDefine("LinkIDTemplate", typeof(long));

        #endregion

        #region Public

        /// <summary>
        /// The only state of an instance; equality and hashing use it alone.
        /// </summary>
        private long id;

        public long ID
        {
            get { return id; }
            set { id = value; }
        }

        #endregion


        #region Operator

        /// <summary>
        /// ハッシュコードを取得します。
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// このインスタンスが指定されたオブジェクトと等しいかどうかを判定します。
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ObjectLinkData && this.Equals(((ObjectLinkData)obj));
        }

        /// <summary>
        /// このインスタンスが指定された<see cref="ObjectLinkData"/>と等しいかどうかを判定します。
        /// </summary>
        public bool Equals(ObjectLinkData other)
        {
            return id == other.id;
        }

        #endregion


        #region Static Method

        /// <summary>
        /// [内部メソッド]テーブル構造を取得
        /// </summary>
        /// <returns></returns>
        internal static TableStructure GetTableStructure(string objectName, List<Tuple<string, string>> linkList)
        {
            // The table holds an auto-increment primary-key ID plus one column per link tuple,
            // with Item1 as the column name and Item2 as the caption, typed from CLinkIDTemplate.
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
            tableStructure.PrimaryKeyList.Add(cID);
            tableStructure.ColumnDic.Add(CID.Name, cID);

            // 可変カラム取得
            foreach (var link in linkList)
            {
                var columnName = link.Item1;
                var columnCaption = link.Item2;

                var cs = new ColumnStructure()
                {
                    ColumnName = columnName,
                    ColumnType = CLinkIDTemplate.DBStructureType,
                    CaptionName = columnCaption,
                };
                // Each link column also gets its own non-unique index, named from objectName and
                // the column name.
                tableStructure.ColumnDic.Add(columnName, cs);

                // インデックス情報（Unique[Att]なし）
                tableStructure.IndexList.Add(new IndexStructure("Index_ObjectLinkData_" + objectName + "_" + columnName, columnName, false));
            }

            return tableStructure;
        }


        /// <summary>
        /// [内部メソッド]テーブル情報を取得
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="tableCaption"></param>
        /// <param name="sourceName"></param>
        /// <returns></returns>
        internal static TableInfo GetTableInfo(string tableName, string tableCaption, string sourceName)
        {
            // Builds the metadata row for a link table, stamped with Table_Version and marked with
            // the ObectLinkData origin.
            return new TableInfo()
            {
                Name = tableName,
                SourceName = sourceName,
                Caption = tableCaption,
                Version = Table_Version,
                OriginalType = EOriginalTableType.ObectLinkData,
                Type = ETableType.DataTable,
            };
        }


        /// <summary>
        /// [内部メソッド]カラム情報を取得
        /// </summary>
        /// <param name="tableID"></param>
        /// <param name="linkList"></param>
        /// <returns></returns>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<Tuple<string, string>> linkList)
        {
            #region デフォルトカラム情報
            // ID comes first as the sole primary column, followed by one feature ColumnInfo per
            // link in linkList order, typed like the schema's link columns.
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
            };
            #endregion

            #region ユーザー特徴量情報
            foreach (var link in linkList)
            {
                var columnInfo = new ColumnInfo()
                {
                    TableID = tableID,
                    Name = link.Item1,
                    Caption = link.Item2,
                    Type = CLinkIDTemplate.DataType,
                    IsPrimary = false,
                    IsFeature = true,
                    DataFlags = EDataFlags.Fixed,
                };

                columnsInfo.Add(columnInfo);
            }
            #endregion

            return columnsInfo;
        }


        /// <summary>
        /// [内部メソッド]リンク情報を追加
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnInfoList"></param>
        /// <param name="dataList"></param>
        internal static void AppendLinkData(DataTable table, List<ColumnInfo> columnInfoList, ref List<ObjectData> dataList)
        {
            // Returns without changes for a null table or empty column metadata, and likewise
            // below when there is no ID column or no link column.
            if (table == null || columnInfoList == null || columnInfoList.Count == 0)
                return;

            ColumnInfo idColumn = null;
            List<ColumnInfo> linkColumns = new List<ColumnInfo>();
            foreach (var column in columnInfoList)
            {
                // The ID column is found by name; every other column is treated as a link column
                // whose values are copied.
                if (column.Name == CID.Name)
                    idColumn = column;
                else
                    linkColumns.Add(column);
            }

            if (idColumn == null || linkColumns.Count == 0)
                return;

            // Maps each ObjectData ID to its list position. Duplicate IDs in dataList make Add
            // throw ArgumentException.
            var dataIndexDic = new Dictionary<long, int>();
            for (int i = 0; i < dataList.Count; i++)
            {
                dataIndexDic.Add(dataList[i].ID, i);
            }

            // リンク情報テーブルの数だけループ
            foreach (DataRow linkRow in table.Rows)
            {
                // 共通IDを取得
                var id = (long)linkRow[idColumn.Name];

                // 共通ID を Keyとし、ObjectDataのインデックスを取得
                var linkedData = dataList[dataIndexDic[id]];
                // Every link row's ID must be present in dataList, or the lookup throws
                // KeyNotFoundException. linkedData is a struct copy, but it shares the dictionary
                // reference, so writing to dic updates the element stored in dataList.
                var dic = linkedData.DataDic;

                // これからLinkDataの列データを追加する
                foreach (var link in linkColumns)
                {
                    // Values are copied raw, DBNull included, without the type conversion
                    // GetInstance applies. A link name already in the dictionary, or a second link
                    // row with the same ID, makes Add throw.
                    dic.Add(link.Name, linkRow[link.Name]);
                }
            }
        }

        #endregion
    }
}
