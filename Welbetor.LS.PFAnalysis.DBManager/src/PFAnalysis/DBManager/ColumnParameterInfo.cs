/*
 * Maps rows of the ColumnParameterInfo table to objects and back. The static definitions describe
 * the table three ways: its database structure, its table metadata and its per-column metadata.
 * The GetInstance overloads build objects from a DataTable, a DataRow, a DbDataReader or a raw
 * value array. GetColumnValue turns an object back into column values for writing. Type is kept as
 * its type-name string and Value as text; readers rebuild Value from that stored type, with bool
 * stored as "1".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
	/// <summary>
	/// テーブルのキー固有値管理（カラム管理テーブルのキー）
	/// </summary>
	public class ColumnParameterInfo : IEquatable<ColumnParameterInfo>, ICloneable
	{
		/// <summary>
		/// Used as the table name in GetTableStructure and as name, caption and source name in
		/// GetTableInfo.
		/// </summary>
		public const string Table_Name = "ColumnParameterInfo";
		internal const string Table_Version = "1.0";
		/// <summary>
		/// Stamped into TableInfo.ID and into the TableID of every ColumnInfo from GetColumnsInfo.
		/// </summary>
		internal const int Table_ID = 10;

		/// <summary>ID</summary>
		public int ID { get { return this.id; } set { this.id = value; } }
		/// <summary>カラムID</summary>
		public int ColumnID { get { return this.columnID; } set { this.columnID = value; } }
		/// <summary>名称</summary>
		public string Name { get { return this.name; } set { this.name = value; } }
		/// <summary>表示名</summary>
		public string Caption { get { return this.caption; } set { this.caption = value; } }
		/// <summary>データ型名</summary>
		public Type Type { get { return this.type; } set { this.type = value; } }
		/// <summary>値</summary>
		public Object Value { get { return this.value; } set { this.value = value; } }
		/// <summary>単位</summary>
		public string Unit { get { return this.unit; } set { this.unit = value; } }

		#region TableСDefine
		internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
		internal static readonly ColumnDefine CColumnID = new ColumnDefine("ColumnID", typeof(int));
		internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
		internal static readonly ColumnDefine CCaption = new ColumnDefine("Caption", typeof(string));
		/// <summary>
		/// The Type column holds a Type in memory but travels as a string: readers cast the cell to
		/// string and call Type.GetType, and GetColumnValue writes type.FullName.
		/// </summary>
		internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(Type), typeof(string));
		/// <summary>
		/// Value is persisted as text and converted back with the row's stored Type when read.
		/// </summary>
		internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(string));
		internal static readonly ColumnDefine CUnit = new ColumnDefine("Unit", typeof(string));
		#endregion

		#region 内部メンバー変数
		int id;
		int columnID;
		string name;
		string caption;
		Type type;
		Object value;
        string unit;
        #endregion

        /// <summary>
		/// ハッシュコードを取得する
		/// </summary>
		/// <returns>コード値</returns>
		public override int GetHashCode()
		{
			// Only id, columnID and name feed the hash, all of which Equals also compares, so
			// equal objects hash alike; a null name hashes like "" although Equals treats null and
			// "" as different.
			int iID = this.ID.GetHashCode();
			int iID_Column = this.columnID.GetHashCode();
			int iName = (this.name != null) ? this.name.GetHashCode() : "".GetHashCode();

			return iID ^ iID_Column ^ iName;
		}

		/// <summary>
		/// 同値比較を行う
		/// </summary>
		/// <param name="obj">比較対象オブジェクト</param>
		/// <returns>同値比較結果</returns>
		public override bool Equals(object obj)
		{
			// A null or foreign-typed obj fails the is test and yields false.
			return (obj is ColumnParameterInfo) && this.Equals((ColumnParameterInfo)obj);
		}

		/// <summary>
		/// 同値比較を行う
		/// </summary>
		/// <param name="other">比較対象オブジェクト</param>
		/// <returns>同値比較結果</returns>
		public bool Equals(ColumnParameterInfo other)
		{
			// Caption, type and unit are ignored. Value uses Object.Equals, so boxed values
			// compare by value, but a boxed int 1 and a boxed long 1 are not equal.
			return (this.id == other.id) && (this.columnID == other.columnID) && (this.name == other.name) && Object.Equals(this.value, other.value);
		}

        /// <summary>
		/// オブジェクトのクローンを返却する
		/// </summary>
		/// <returns></returns>
		public Object Clone()
        {
            // The copy is shallow: Value and Type refer to the same objects as the original.
            return this.MemberwiseClone();
        }


        /// <summary>
		/// テーブル構造情報取得
		/// </summary>
		/// <returns>テーブル構造情報</returns>
		internal static TableStructure GetTableStructure()
		{
			TableStructure structure = new TableStructure() { TableName = Table_Name, };

			// ID is the auto-incremented, non-null primary key; GetColumnValue leaves ID out when
			// it is not positive so the database can assign one.
			ColumnStructure c_ID = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true, };
			structure.PrimaryKeyList.Add(c_ID);
			structure.ColumnDic.Add(CID.Name, c_ID);
			// ColumnID, Name and Type are declared without IsNullValue, while Caption, Value and
			// Unit are nullable, matching the readers, which check DBNull only for those three.
			structure.ColumnDic.Add(CColumnID.Name, new ColumnStructure() { ColumnName = CColumnID.Name, ColumnType = CColumnID.DBStructureType, });
			structure.ColumnDic.Add(CName.Name, new ColumnStructure() { ColumnName = CName.Name, ColumnType = CName.DBStructureType, });
			structure.ColumnDic.Add(CCaption.Name, new ColumnStructure() { ColumnName = CCaption.Name, ColumnType = CCaption.DBStructureType, IsNullValue = true, });
			structure.ColumnDic.Add(CType.Name, new ColumnStructure() { ColumnName = CType.Name, ColumnType = CType.DBStructureType, });
			structure.ColumnDic.Add(CValue.Name, new ColumnStructure() { ColumnName = CValue.Name, ColumnType = CValue.DBStructureType, IsNullValue = true, });
			structure.ColumnDic.Add(CUnit.Name, new ColumnStructure() { ColumnName = CUnit.Name, ColumnType = CUnit.DBStructureType, IsNullValue = true, });

			return structure;
		}

		/// <summary>
		/// テーブル情報を取得する
		/// </summary>
		/// <returns></returns>
		internal static TableInfo GetTableInfo()
		{
			TableInfo tableInfo = new TableInfo()
			{
				ID = Table_ID,
				Name = Table_Name,
				Caption = Table_Name,
				SourceName = Table_Name,
				Version = Table_Version,
				OriginalType = EOriginalTableType.ColumnParameterInfo,
				Type = ETableType.InfoTable,
			};
			return tableInfo;
		}

		/// <summary>
		/// カラム情報を取得する
		/// </summary>
		/// <returns></returns>
		internal static List<ColumnInfo> GetColumnsInfo()
		{
			List<ColumnInfo> columns = new List<ColumnInfo>
			{
				new ColumnInfo()
				{
					// Every column is Fixed and not a feature, and only ID is primary; the reader
					// overload also uses this list to map column names to reader ordinals.
					TableID = Table_ID,
					Name = CID.Name,
					Caption = CID.Caption,
					Type = CID.DataType,
					IsPrimary = true,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
				new ColumnInfo()
				{
					TableID = Table_ID,
					Name = CColumnID.Name,
					Caption = CColumnID.Caption,
					Type = CColumnID.DataType,
					IsPrimary = false,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
				new ColumnInfo()
				{
					TableID = Table_ID,
					Name = CName.Name,
					Caption = CName.Caption,
					Type = CName.DataType,
					IsPrimary = false,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
				new ColumnInfo()
				{
					TableID = Table_ID,
					Name = CCaption.Name,
					Caption = CCaption.Caption,
					Type = CCaption.DataType,
					IsPrimary = false,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
				new ColumnInfo()
				{
					TableID = Table_ID,
					Name = CType.Name,
					Caption = CType.Caption,
					Type = CType.DataType,
					IsPrimary = false,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
				new ColumnInfo()
				{
					TableID = Table_ID,
					Name = CValue.Name,
					Caption = CValue.Caption,
					Type = CValue.DataType,
					IsPrimary = false,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
				new ColumnInfo()
				{
					TableID = Table_ID,
					Name = CUnit.Name,
					Caption = CUnit.Caption,
					Type = CUnit.DataType,
					IsPrimary = false,
					IsFeature = false,
					DataFlags = EDataFlags.Fixed,
				},
			};
			return columns;
		}

		/// <summary>
		/// インスタンス取得
		/// </summary>
		/// <param name="table">テーブルデータ</param>
		/// <returns>インスタンス</returns>
		internal static List<ColumnParameterInfo> GetInstance(DataTable table)
		{
			List<ColumnParameterInfo> items = new List<ColumnParameterInfo>();
			// A null table yields an empty list rather than null.
			if (table == null)
			{
				return items;
			}

			foreach (DataRow row in table.Rows)
			{
				ColumnParameterInfo item = GetInstance(row);
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="row">DR</param>
        /// <returns>インスタンス</returns>
        internal static ColumnParameterInfo GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // The integer cells are unboxed as long, which matches how SQLite returns integers; a
            // cell boxed as int would throw InvalidCastException. Type.GetType returns null when
            // the stored name cannot be resolved.
            ColumnParameterInfo item = new ColumnParameterInfo()
            {
                ID = (int)(long)row[CID.Name],
                ColumnID = (int)(long)row[CColumnID.Name],
                Name = (string)row[CName.Name],
                Type = Type.GetType((string)row[CType.Name]),
            };

            if (!(row[CCaption.Name] is DBNull))
            {
                item.caption = (string)row[CCaption.Name];
            }

            if (!(row[CUnit.Name] is DBNull))
            {
                item.unit = (string)row[CUnit.Name];
            }

            if (!(row[CValue.Name] is DBNull))
            {
                // For bool, only the exact text "1" becomes true; "0", "true" or any other text
                // becomes false.
                if (item.type == typeof(bool))
                {
                    item.value = (((string)row[CValue.Name]) == "1");
                }
                else
                {
                    // For other types, the stored cell is converted with Convert.ChangeType, e.g.
                    // the text "42" with type Int32 becomes a boxed int 42.
                    item.value = Convert.ChangeType(row[CValue.Name], item.type);
                }
            }

            return item;
        }


        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns>インスタンス</returns>
        internal static List<ColumnParameterInfo> GetInstance(DbDataReader reader)
		{
			List<ColumnParameterInfo> items = new List<ColumnParameterInfo>();
			if (reader == null)
			{
				return items;
			}

			// Maps each column name in GetColumnsInfo to its ordinal in this reader, so the
			// query's column order does not matter.
			Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, ColumnParameterInfo.GetColumnsInfo());

			while (reader.Read())
			{
				// GetValues copies only as many columns as the array holds, so the array is sized
				// to the mapped column count.
				object[] values = new object[columnToIndexDic.Count];
				reader.GetValues(values);
				ColumnParameterInfo item = ColumnParameterInfo.GetInstance(values, columnToIndexDic);
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// インスタンス取得
		/// </summary>
		/// <param name="values">カラムデータ</param>
		/// <param name="columnToIndexDic">カラムインデックス</param>
		/// <returns>インスタンス</returns>
		internal static ColumnParameterInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
		{
			// A null array yields null, which the reader overload skips.
			if (values == null) { return null; }

			ColumnParameterInfo item = new ColumnParameterInfo()
			{
				ID = (int)(long)values[columnToIndexDic[CID.Name]],
				ColumnID = (int)(long)values[columnToIndexDic[CColumnID.Name]],
				Name = (string)values[columnToIndexDic[CName.Name]],
				Type = Type.GetType((string)values[columnToIndexDic[CType.Name]]),
			};

			Object caption = values[columnToIndexDic[CCaption.Name]];
			// Unlike the DataRow path, this path also treats a plain null as missing, since raw
			// arrays may hold null.
			if (!(caption is DBNull) && (caption != null))
			{
				item.caption = (string)caption;
			}

			Object unit = values[columnToIndexDic[CUnit.Name]];
			if (!(unit is DBNull) && (unit != null))
			{
				item.unit = (string)unit;
			}

			Object value = values[columnToIndexDic[CValue.Name]];
			if (!(value is DBNull) && (value != null))
			{
				if (item.type == typeof(bool))
				{
					// The same "1"-means-true rule as the DataRow path, so both readers agree on
					// stored bools.
					item.value = (((string)value) == "1");
				}
				else
				{
					item.value = Convert.ChangeType(value, item.type);
				}
			}

			return item;
		}

		/// <summary>
		/// カラム値取得
		/// </summary>
		/// <returns>カラム値リスト</returns>
		internal List<IColumnValue> GetColumnValue()
		{
			List<IColumnValue> list = new List<IColumnValue>();

			// A new object with ID 0 omits the ID so the auto-increment key assigns one; a
			// positive ID is written as is.
			if (this.ID > 0) { list.Add(CID.ToColumnValue(this.id)); }
			list.Add(CColumnID.ToColumnValue(this.columnID));
			list.Add(CName.ToColumnValue(this.name));
			// FullName is what the readers pass to Type.GetType, which without an
			// assembly-qualified name resolves only types in the calling assembly or mscorlib.
			list.Add(CType.ToColumnValue(this.type.FullName));
			if (this.value != null)
			{
				// The value is passed with its own runtime type, not CValue's string type, so
				// turning it into text is left to ColumnValue.
				ColumnValue value = new ColumnValue(CValue.Name, this.value, this.value.GetType());
				list.Add(value);
			}
			// A null caption or unit is omitted rather than written, leaving the nullable column
			// empty.
			if (caption != null) { list.Add(CCaption.ToColumnValue(this.caption)); }
			if (unit != null) { list.Add(CUnit.ToColumnValue(this.unit)); }

			return list;
		}

		#region Object Override
		/// <summary>
		/// 文字列表示
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToString()
		{
			Type oType = this.GetType();
			System.Text.StringBuilder sb = new StringBuilder();

			// Lists every public readable instance property, e.g. "ID=3, ColumnID=7, Name=..., "
			// and so on, then appends the class's full name; the property order follows
			// GetProperties, which does not guarantee an order.
			foreach (System.Reflection.PropertyInfo item in oType.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				if (item.CanRead)
				{
					sb.Append(item.Name + "=" + item.GetValue(this) + ", ");
				}
			}
			sb.Append(oType.FullName);

			return sb.ToString();
		}
		#endregion
	}
}
