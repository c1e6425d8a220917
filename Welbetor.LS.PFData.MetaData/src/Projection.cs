/*
 * Maps projection records between the Projection table and Projection objects, and compares and
 * hashes them by ID alone. GetTableStructure builds the layout once and caches it in a static
 * field. The DbDataReader overload passes that field to DatabaseAccessor to learn column
 * positions, so the structure must be built first. ChannelID and ProjectionType are treated as
 * required: the readers take them without a DBNull check and GetColumnValue always writes them,
 * while Name and Parameter are optional. Both read paths end in the same field-by-field copy, from
 * a DataRow by column name or from an object array by mapped index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// 射影データ情報を表すクラス
    /// </summary>
    public class Projection : IEquatable<Projection>
    {
        private int id;
        /// <summary>
        /// 射影ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string name;
        /// <summary>
        /// 射影の名前
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Not nullable, so a new instance holds 0, and GetColumnValue still writes it.
        /// </summary>
        private int channelID;
        /// <summary>
        /// チャンネルID
        /// </summary>
        public int ChannelID
        {
            get { return channelID; }
            set { channelID = value; }
        }

        private string projectionType;
        /// <summary>
        /// 射影の種類
        /// </summary>
        public string ProjectionType
        {
            get { return projectionType; }
            set { projectionType = value; }
        }

        private string parameter;
        /// <summary>
        /// コンピュテーションデータの計算で使用した演算コマンド.
        /// </summary>
        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// Hashing and equality use only the ID, so two projections with the same ID but different
        /// parameters compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is Projection) && this.Equals((Projection)obj);
        }

        /// <summary>
        /// other is dereferenced without a null check, so it must not be null.
        /// </summary>
        public bool Equals(Projection other)
        {
            return this.ID == other.ID;
        }

        public const string Table_Name = "Projection";
        internal static TableStructure tableStructure;
        internal static readonly ColumnDefine CID
            = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CName
            = new ColumnDefine("Name", typeof(string));
        internal static readonly ColumnDefine CChannelID
            = new ColumnDefine("ChannelID", typeof(int));
        internal static readonly ColumnDefine CProjectionType
            = new ColumnDefine("ProjectionType", typeof(string));
        internal static readonly ColumnDefine CParameter
            = new ColumnDefine("Parameter", typeof(string));

        /// <summary> Projectionテーブルの構造を取得します. </summary>
        /// <returns> Projectionテーブルの構造. </returns>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            var ts = new TableStructure { TableName = Table_Name };

            var id = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            ts.PrimaryKeyList.Add(id);

            ts.ColumnDic.Add(CID.Name, id);
            ts.ColumnDic.Add(CName.Name, new ColumnStructure(CName, true));
            // ChannelID and ProjectionType get no true argument, unlike Name and Parameter. This
            // matches the code reading and writing them unconditionally.
            ts.ColumnDic.Add(CChannelID.Name, new ColumnStructure(CChannelID));
            ts.ColumnDic.Add(CProjectionType.Name, new ColumnStructure(CProjectionType));
            ts.ColumnDic.Add(CParameter.Name, new ColumnStructure(CParameter, true));

            tableStructure = ts;
            return ts;
        }

        /// <summary> 参照テーブル情報からProjectionインスタンスの一覧を取得します. </summary>
        /// <param name="table"> 参照テーブル. </param>
        /// <returns> Projectionインスタンスの一覧. </returns>
        internal static List<Projection> GetInstance(DataTable table)
        {
            var list = new List<Projection>();
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                var prj = Projection.GetInstance(row);
                if (prj != null)
                {
                    list.Add(prj);
                }
            }
            return list;
        }

        /// <summary> 参照テーブルのレコード情報からProjectionインスタンスを取得します. </summary>
        /// <param name="row"> 参照テーブルのレコード. </param>
        /// <returns> Projectionインスタンス. </returns>
        internal static Projection GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // ChannelID and ProjectionType are read without a guard. A DBNull in either throws
            // InvalidCastException, and ChannelID must be stored as a boxed long.
            var ret = new Projection
            {
                ID = (int)(long)row[CID.Name],
                ChannelID = (int)(long)row[CChannelID.Name],
                ProjectionType = (string)row[CProjectionType.Name]
            };
            if (!(row[CName.Name] is DBNull))
            {
                ret.Name = (string)row[CName.Name];
            }
            if (!(row[CParameter.Name] is DBNull))
            {
                ret.Parameter = (string)row[CParameter.Name];
            }
            return ret;
        }

        /// <summary> リーダからProjectionインスタンスの一覧を取得します. </summary>
        /// <param name="reader"> リーダ. </param>
        /// <returns> Projectionインスタンスの一覧. </returns>
        internal static List<Projection> GetInstance(DbDataReader reader)
        {
            var ret = new List<Projection>();
            if (reader == null)
            {
                return ret;
            }

            // Reads the cached structure field, which only GetTableStructure sets.
            var columnToIndexDic
                = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                // Sized to the map's entry count. GetValues fills at most that many slots and
                // leaves the rest null.
                var values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                var x = GetInstance(values, columnToIndexDic);
                if (x != null)
                {
                    ret.Add(x);
                }
            }

            return ret;
        }

        /// <summary> カラム配列からProjectionインスタンスを取得します. </summary>
        /// <param name="values"> カラム配列. </param>
        /// <param name="columnToIndexDic"></param>
        /// <returns> Projectionインスタンス. </returns>
        internal static Projection GetInstance(
            object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }

            // Here a null ProjectionType slot casts to a null string without error, while a DBNull
            // in that slot throws InvalidCastException.
            var ret = new Projection
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                ChannelID = (int)(long)values[columnToIndexDic[CChannelID.Name]],
                ProjectionType = (string)values[columnToIndexDic[CProjectionType.Name]]
            };

            var name = values[columnToIndexDic[CName.Name]];
            if (!(name is DBNull) && name != null)
            {
                ret.Name = (string)name;
            }
            var parameter = values[columnToIndexDic[CParameter.Name]];
            if (!(parameter is DBNull) && parameter != null)
            {
                ret.Parameter = (string)parameter;
            }

            return ret;
        }

        /// <summary> Projectionのカラム値の一覧を取得します。 </summary>
        /// <returns> カラム値の一覧 </returns>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();

            // IDs of 0 or less, as on a new instance, are left out.
            if (this.ID > 0)
            {
                ret.Add(CID.ToColumnValue(this.id));
            }

            // Always written, so a new instance writes ChannelID 0 and whatever ProjectionType
            // holds, even null.
            ret.Add(CChannelID.ToColumnValue(this.channelID));
            ret.Add(CProjectionType.ToColumnValue(this.projectionType));

            if (this.name != null)
            {
                ret.Add(CName.ToColumnValue(this.name));
            }
            if (this.parameter != null)
            {
                ret.Add(CParameter.ToColumnValue(this.parameter));
            }

            return ret;
        }

        /// <summary>
        /// Lists each readable public property, then the type name, for example "ID=3, Name=a, …,
        /// Welbetor.LS.PFData.MetaData.Projection". Property order follows reflection and is not
        /// guaranteed.
        /// </summary>
        public override string ToString()
        {
            var type = this.GetType();
            var sb = new StringBuilder();
            var pis = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var pi in pis)
            {
                if (pi.CanRead)
                {
                    // String concatenation turns a null property value into an empty string, so an
                    // unset Name prints as "Name=, ".
                    sb.Append(pi.Name + "=" + pi.GetValue(this) + ", ");
                }
            }
            // The type name closes the list, so the output does not end with a trailing separator.
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }
}
