/*
 * Maps light source records between the LightSource table and LightSource objects, and compares
 * and hashes them by ID alone. GetTableStructure builds the table layout once and caches it in a
 * static field. The DbDataReader overload passes that field to DatabaseAccessor, so
 * GetTableStructure must be called before reading from a reader. Records arrive as DataTable rows
 * or reader rows; the reader path copies each row into an object array and hands it, with the
 * column-to-index map, to the array overload. The light source type is stored as a string made by
 * the enum's ToString and read back with Enum.Parse, and GetColumnValue lists only the fields that
 * are set.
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
    /// 光源データ情報を表すクラス
    /// </summary>
    public class LightSource : IEquatable<LightSource>
    {
        private int id;
        /// <summary>
        /// 光源ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string name;
        /// <summary>
        /// 光源の名前
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string manufacturer;
        /// <summary>
        /// 光源の製造元
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        /// <summary>
        /// Nullable, so that a NULL Type column stays distinct from every enum member.
        /// </summary>
        private LightSourceType? type;
        /// <summary>
        /// 光源の方式
        /// </summary>
        public LightSourceType? Type
        {
            get { return type; }
            set { type = value; }
        }

        private int? waveLength;
        /// <summary>
        /// 撮影波長
        /// </summary>
        public int? WaveLength
        {
            get { return waveLength; }
            set { waveLength = value; }
        }

        /// <summary>
        /// Hash and equality both use only the ID, so ID must not change while an instance sits in
        /// a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is LightSource) && this.Equals((LightSource)obj);
        }

        /// <summary>
        /// other is dereferenced without a null check, so it must not be null. Two light sources
        /// with the same ID are equal even if their names differ.
        /// </summary>
        public bool Equals(LightSource other)
        {
            return this.ID == other.ID;
        }

        public const string Table_Name = "LightSource";
        internal static TableStructure tableStructure;
        internal static readonly ColumnDefine CID
            = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CName
            = new ColumnDefine("Name", typeof(string));
        internal static readonly ColumnDefine CManufacturer
            = new ColumnDefine("Manufacturer", typeof(string));
        /// <summary>
        /// Declared as a string column although the property is an enum. The value is written as
        /// the enum's string form and read back through Enum.Parse.
        /// </summary>
        internal static readonly ColumnDefine CType
            = new ColumnDefine("Type", typeof(string));
        internal static readonly ColumnDefine CWaveLength
            = new ColumnDefine("WaveLength", typeof(int));

        /// <summary> LightSourceテーブルの構造を取得します. </summary>
        /// <returns> LightSourceテーブルの構造. </returns>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            var ts = new TableStructure { TableName = Table_Name };

            // The ID column is built by hand and marked primary key, identity and auto-increment.
            // The same object is shared between PrimaryKeyList and ColumnDic.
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
            // All four non-ID columns are passed true, and each is optional when read and written.
            ts.ColumnDic.Add(CName.Name, new ColumnStructure(CName, true));
            ts.ColumnDic.Add(CManufacturer.Name, new ColumnStructure(CManufacturer, true));
            ts.ColumnDic.Add(CType.Name, new ColumnStructure(CType, true));
            ts.ColumnDic.Add(CWaveLength.Name, new ColumnStructure(CWaveLength,true));

            tableStructure = ts;
            return ts;
        }

        /// <summary> 参照テーブル情報からLightSourceインスタンスの一覧を取得します. </summary>
        /// <param name="table"> 参照テーブル. </param>
        /// <returns> LightSourceインスタンスの一覧. </returns>
        internal static List<LightSource> GetInstance(DataTable table)
        {
            var list = new List<LightSource>();
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                var ls = GetInstance(row);
                if (ls != null)
                {
                    list.Add(ls);
                }
            }
            return list;
        }

        internal static Dictionary<int, LightSource> GetInstanceDic(DataTable table)
        {
            var dic = new Dictionary<int, LightSource>();
            if (table == null)
            {
                return dic;
            }

            foreach (DataRow row in table.Rows)
            {
                var ls = GetInstance(row);
                if (ls != null)
                {
                    // Add throws ArgumentException on a repeated ID, so the source table must hold
                    // unique IDs.
                    dic.Add(ls.id, ls);
                }
            }
            return dic;
        }

        /// <summary> 参照テーブルのレコード情報からLightSourceインスタンスを取得します. </summary>
        /// <param name="row"> 参照テーブルのレコード. </param>
        /// <returns> LightSourceインスタンス. </returns>
        internal static LightSource GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Only the ID is required. It must be a non-null boxed long, which is then narrowed to
            // int.
            var ret = new LightSource
            {
                ID = (int)(long)row[CID.Name]
            };

            if (!(row[CName.Name] is DBNull))
            {
                ret.Name = (string)row[CName.Name];
            }
            if (!(row[CManufacturer.Name] is DBNull))
            {
                ret.Manufacturer = (string)row[CManufacturer.Name];
            }
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a LightSourceType member. It also accepts a numeric string.
            if (!(row[CType.Name] is DBNull))
            {
                ret.Type = (LightSourceType)
                    Enum.Parse(typeof(LightSourceType), (string)row[CType.Name]);
            }
            if (!(row[CWaveLength.Name] is DBNull))
            {
                ret.WaveLength = (int)(long)row[CWaveLength.Name];
            }

            return ret;
        }

        /// <summary> リーダからLightSourceインスタンスの一覧を取得します. </summary>
        /// <param name="reader"> リーダ. </param>
        /// <returns> LightSourceインスタンスの一覧. </returns>
        internal static List<LightSource> GetInstance(
            DbDataReader reader)
        {
            var ret = new List<LightSource>();
            if (reader == null)
            {
                return ret;
            }

            // Uses the cached structure field directly, which stays null until GetTableStructure
            // has run.
            var columnToIndexDic
                = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                // A new array is made per row, sized to the map's entry count, so every index the
                // map yields must be below that count.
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

        /// <summary> カラム配列からLightSourceインスタンスを取得します. </summary>
        /// <param name="values"> カラム配列. </param>
        /// <param name="columnToIndexDic"></param>
        /// <returns> LightSourceインスタンス. </returns>
        internal static LightSource GetInstance(
            object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }

            var ret = new LightSource
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]]
            };

            // DBNull marks SQL NULL from the reader, and null marks a slot that GetValues did not
            // fill. Either one leaves the property unset.
            var name = values[columnToIndexDic[CName.Name]];
            if (!(name is DBNull) && name != null)
            {
                ret.Name = (string)name;
            }
            var man = values[columnToIndexDic[CManufacturer.Name]];
            if (!(man is DBNull) && man != null)
            {
                ret.Manufacturer = (string)man;
            }
            var type = values[columnToIndexDic[CType.Name]];
            if (!(type is DBNull) && type != null)
            {
                ret.Type = (LightSourceType)
                    Enum.Parse(typeof(LightSourceType), (string)type);
            }
            var wlen = values[columnToIndexDic[CWaveLength.Name]];
            if (!(wlen is DBNull) && wlen != null)
            {
                ret.WaveLength = (int)(long)wlen;
            }

            return ret;
        }

        /// <summary> LightSourceのカラム値の一覧を取得します。 </summary>
        /// <returns> カラム値の一覧 </returns>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();

            // An ID of 0 or less, as on a new instance, is omitted.
            if (this.id > 0)
            {
                ret.Add(CID.ToColumnValue(this.id));
            }
            if (this.name != null)
            {
                ret.Add(CName.ToColumnValue(this.name));
            }
            if (this.manufacturer != null)
            {
                ret.Add(CManufacturer.ToColumnValue(this.manufacturer));
            }
            if (this.type != null)
            {
                // ToString on the enum yields the member name, or the number for an undefined
                // value. Enum.Parse in the readers accepts either form, so the value round-trips.
                ret.Add(CType.ToColumnValue(this.type.ToString()));
            }
            if (this.waveLength != null)
            {
                ret.Add(CWaveLength.ToColumnValue(this.waveLength.Value));
            }

            return ret;
        }

        /// <summary>
        /// Builds a name=value pair for each readable public property by reflection, then appends
        /// the full type name. Null values print as empty.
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
                    sb.Append(pi.Name + "=" + pi.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }
}
