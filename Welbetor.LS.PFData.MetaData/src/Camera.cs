/*
 * Maps camera records between the Camera table and Camera objects, and compares and hashes cameras
 * by ID alone. GetTableStructure builds the table layout from the ColumnDefine fields on first use
 * and caches it in a static field, with ID as the auto-increment primary key. Records come in
 * either as DataTable rows or through a DbDataReader. The reader overload copies each record into
 * an object array and passes it, with the column-to-index map from DatabaseAccessor, to the array
 * overload. That map is built from the cached structure field, which only GetTableStructure sets,
 * so GetTableStructure must run first. GetColumnValue goes the other way: it lists the values to
 * write and leaves out every unset nullable field and any non-positive ID.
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
    /// カメラのデータ情報を表すクラス
    /// </summary>
    public class Camera : IEquatable<Camera>
    {
        /// <summary>
        /// Backing field for ID. It is zero until set, and GetColumnValue skips any value of zero
        /// or less.
        /// </summary>
        private int id;
        /// <summary>
        /// カメラID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string name;
        /// <summary>
        /// カメラの名前
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string type;
        /// <summary>
        /// カメラの型式
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        private string manufacturer;
        /// <summary>
        /// カメラの製造元
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        private int? pixelWidth;
        /// <summary>
        /// 画像の横の画素数
        /// </summary>
        public int? PixelWidth
        {
            get { return pixelWidth; }
            set { pixelWidth = value; }
        }

        private int? pixelHeight;
        /// <summary>
        /// 画像の縦の画素数
        /// </summary>
        public int? PixelHeight
        {
            get { return pixelHeight; }
            set { pixelHeight = value; }
        }

        /// <summary>
        /// Both pixel sizes default to 1.0 and are not nullable, so every read and write path
        /// treats them as always present.
        /// </summary>
        private double cameraPixelSizeX = 1.0;
        /// <summary>
        /// カメラの撮像素子の横のサイズ
        /// </summary>
        public double CameraPixelSizeX
        {
            get { return cameraPixelSizeX; }
            set { cameraPixelSizeX = value; }
        }

        private double cameraPixelSizeY = 1.0;
        /// <summary>
        /// カメラの撮像素子の縦のサイズ
        /// </summary>
        public double CameraPixelSizeY
        {
            get { return cameraPixelSizeY; }
            set { cameraPixelSizeY = value; }
        }

        private int? bitDepth;
        /// <summary>
        /// 1pixeあたりのビット深度
        /// </summary>
        public int? BitDepth
        {
            get { return bitDepth; }
            set { bitDepth = value; }
        }

        /// <summary>
        /// Hashes only the ID, which matches Equals. Changing ID on an instance held in a HashSet
        /// or used as a dictionary key leaves it in the wrong bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        /// <summary>
        /// The is test rejects null and other types before the typed overload runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is Camera) && this.Equals((Camera)obj);
        }

        /// <summary>
        /// Two cameras are equal when their IDs match, whatever their other fields hold. other is
        /// dereferenced directly, so it must not be null.
        /// </summary>
        public bool Equals(Camera other)
        {
            return this.ID == other.ID;
        }

        public const string Table_Name = "Camera";
        /// <summary>
        /// Filled by GetTableStructure and then reused. The DbDataReader overload reads this field
        /// directly instead of calling GetTableStructure.
        /// </summary>
        internal static TableStructure tableStructure;
        /// <summary>
        /// These column definitions are shared by the structure, both readers and GetColumnValue,
        /// so a name set here applies to all of them.
        /// </summary>
        internal static readonly ColumnDefine CID
            = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CName
            = new ColumnDefine("Name", typeof(string));
        internal static readonly ColumnDefine CType
            = new ColumnDefine("Type", typeof(string));
        internal static readonly ColumnDefine CManufacturer
            = new ColumnDefine("Manufacturer", typeof(string));
        internal static readonly ColumnDefine CPixelWidth
            = new ColumnDefine("PixelWidth", typeof(int));
        internal static readonly ColumnDefine CPixelHeight
            = new ColumnDefine("PixelHeight", typeof(int));
        internal static readonly ColumnDefine CCameraPixelSizeX
            = new ColumnDefine("CameraPixelSizeX", typeof(double));
        internal static readonly ColumnDefine CCameraPixelSizeY
            = new ColumnDefine("CameraPixelSizeY", typeof(double));
        internal static readonly ColumnDefine CBitDepth
            = new ColumnDefine("BitDepth", typeof(int));

        /// <summary> Cameraテーブルの構造を取得します. </summary>
        /// <returns> Cameraテーブルの構造. </returns>
        internal static TableStructure GetTableStructure()
        {
            // After the first build, every caller gets the same cached instance.
            if (tableStructure != null)
            {
                return tableStructure;
            }

            var ts = new TableStructure { TableName = Table_Name };

            // ID is built by hand, not from CID, so that it can carry the primary-key, identity
            // and auto-increment flags. The same object goes into both PrimaryKeyList and
            // ColumnDic.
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
            // Every column passed true here backs a property that can stay unset and is read
            // through a DBNull check. The two pixel size columns, which are always read and
            // written, are built without it.
            ts.ColumnDic.Add(CName.Name, new ColumnStructure(CName, true));
            ts.ColumnDic.Add(CType.Name, new ColumnStructure(CType, true));
            ts.ColumnDic.Add(CManufacturer.Name, new ColumnStructure(CManufacturer, true));
            ts.ColumnDic.Add(CPixelWidth.Name, new ColumnStructure(CPixelWidth,true));
            ts.ColumnDic.Add(CPixelHeight.Name, new ColumnStructure(CPixelHeight, true));
            ts.ColumnDic.Add(CCameraPixelSizeX.Name, new ColumnStructure(CCameraPixelSizeX));
            ts.ColumnDic.Add(CCameraPixelSizeY.Name, new ColumnStructure(CCameraPixelSizeY));
            ts.ColumnDic.Add(CBitDepth.Name, new ColumnStructure(CBitDepth, true));

            tableStructure = ts;
            return ts;
        }

        /// <summary> 参照テーブル情報からCameraインスタンスの一覧を取得します. </summary>
        /// <param name="table"> 参照テーブル. </param>
        /// <returns> Cameraインスタンスの一覧. </returns>
        internal static List<Camera> GetInstance(DataTable table)
        {
            // A null table yields an empty list, not null, so callers can iterate the result
            // directly.
            var list = new List<Camera>();
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                var cam = GetInstance(row);
                if (cam != null)
                {
                    list.Add(cam);
                }
            }
            return list;
        }

        internal static Dictionary<int, Camera> GetInstanceDic(DataTable table)
        {
            var dic = new Dictionary<int, Camera>();
            if (table == null)
            {
                return dic;
            }

            foreach (DataRow row in table.Rows)
            {
                var cam = GetInstance(row);
                if (cam != null)
                {
                    // Add throws ArgumentException if two rows share an ID; for example, rows with
                    // IDs 1, 2, 2 fail on the third.
                    dic.Add(cam.id, cam);
                }
            }
            return dic;
        }

        /// <summary> 参照テーブルのレコード情報からCameraインスタンスを取得します. </summary>
        /// <param name="row"> 参照テーブルのレコード. </param>
        /// <returns> Cameraインスタンス. </returns>
        internal static Camera GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // ID and both pixel sizes are read without a DBNull check. They must be present, with
            // the ID stored as a boxed long and the sizes as boxed doubles, or the unboxing casts
            // throw InvalidCastException. The long-to-int step keeps in-range values as they are,
            // so 7L becomes 7.
            var ret = new Camera
            {
                ID = (int)(long)row[CID.Name],
                CameraPixelSizeX = (double)row[CCameraPixelSizeX.Name],
                CameraPixelSizeY = (double)row[CCameraPixelSizeY.Name]
            };

            // Each optional column is copied only when it is not DBNull, so a database NULL leaves
            // the property null.
            if (!(row[CName.Name] is DBNull))
            {
                ret.Name = (string)row[CName.Name];
            }
            if (!(row[CType.Name] is DBNull))
            {
                ret.Type = (string)row[CType.Name];
            }
            if (!(row[CManufacturer.Name] is DBNull))
            {
                ret.Manufacturer = (string)row[CManufacturer.Name];
            }
            // Integer columns arrive as boxed long, so they are unboxed to long before being
            // narrowed to int.
            if (!(row[CPixelWidth.Name] is DBNull))
            {
                ret.PixelWidth = (int)(long)row[CPixelWidth.Name];
            }
            if (!(row[CPixelHeight.Name] is DBNull))
            {
                ret.PixelHeight = (int)(long)row[CPixelHeight.Name];
            }          
            if (!(row[CBitDepth.Name] is DBNull))
            {
                ret.BitDepth = (int)(long)row[CBitDepth.Name];
            }

            return ret;
        }

        /// <summary> リーダからCameraインスタンスの一覧を取得します. </summary>
        /// <param name="reader"> リーダ. </param>
        /// <returns> Cameraインスタンスの一覧. </returns>
        internal static List<Camera> GetInstance(
            DbDataReader reader)
        {
            // A null reader yields an empty list.
            var ret = new List<Camera>();
            if (reader == null)
            {
                return ret;
            }

            // The map is built once for the whole result set, so every row is read using the same
            // column positions.
            var columnToIndexDic
                = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                // A fresh array is made for each row because the array overload reads from it.
                // GetValues copies at most as many fields as the array holds, and any slot past
                // the reader's field count stays null.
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

        /// <summary> カラム配列からCameraインスタンスを取得します. </summary>
        /// <param name="values"> カラム配列. </param>
        /// <param name="columnToIndexDic"></param>
        /// <returns> Cameraインスタンス. </returns>
        internal static Camera GetInstance(
            object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // Each column is looked up by name in columnToIndexDic, and a name missing from the
            // map throws KeyNotFoundException.
            if (values == null)
            {
                return null;
            }

            var ret = new Camera
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                CameraPixelSizeX = (double)values[columnToIndexDic[CCameraPixelSizeX.Name]],
                CameraPixelSizeY = (double)values[columnToIndexDic[CCameraPixelSizeY.Name]]
            };

            // Both DBNull and null are checked. DBNull is what a reader returns for SQL NULL,
            // while null is a slot that GetValues did not fill.
            var name = values[columnToIndexDic[CName.Name]];
            if (!(name is DBNull) && name != null)
            {
                ret.Name = (string)name;
            }
            var type = values[columnToIndexDic[CType.Name]];
            if (!(type is DBNull) && type != null)
            {
                ret.Type = (string)type;
            }
            var man = values[columnToIndexDic[CManufacturer.Name]];
            if (!(man is DBNull) && man != null)
            {
                ret.Manufacturer = (string)man;
            }
            var wid = values[columnToIndexDic[CPixelWidth.Name]];
            if (!(wid is DBNull) && wid != null)
            {
                ret.PixelWidth = (int)(long)wid;
            }
            var hei = values[columnToIndexDic[CPixelHeight.Name]];
            if (!(hei is DBNull) && hei != null)
            {
                ret.PixelHeight = (int)(long)hei;
            }
            var bdp = values[columnToIndexDic[CBitDepth.Name]];
            if (!(bdp is DBNull) && bdp != null)
            {
                ret.BitDepth = (int)(long)bdp;
            }
            return ret;
        }

        /// <summary> Cameraのカラム値の一覧を取得します。 </summary>
        /// <returns> カラム値の一覧 </returns>
        internal List<IColumnValue> GetColumnValue()
        {
            // Only values that are set are listed, so the columns vary by instance. For example, a
            // camera with ID 0, a Name and nothing else yields the two pixel sizes plus Name.
            var ret = new List<IColumnValue>();

            // A non-positive ID, such as the default 0 of a new instance, is left out, in line
            // with the ID column being auto-increment.
            if (this.id > 0)
            {
                ret.Add(CID.ToColumnValue(this.id));
            }
            // The pixel sizes are not nullable, so they are always written, with 1.0 when never
            // set.
            ret.Add(CCameraPixelSizeX.ToColumnValue(this.cameraPixelSizeX));
            ret.Add(CCameraPixelSizeY.ToColumnValue(this.cameraPixelSizeY));

            if (this.name != null)
            {
                ret.Add(CName.ToColumnValue(this.name));
            }
            if (this.type != null)
            {
                ret.Add(CType.ToColumnValue(this.type));
            }
            if (this.manufacturer != null)
            {
                ret.Add(CManufacturer.ToColumnValue(this.manufacturer));
            }
            if (this.pixelWidth != null)
            {
                ret.Add(CPixelWidth.ToColumnValue(this.pixelWidth.Value));
            }
            if (this.pixelHeight != null)
            {
                ret.Add(CPixelHeight.ToColumnValue(this.pixelHeight.Value));
            }
            if (this.bitDepth != null)
            {
                ret.Add(CBitDepth.ToColumnValue(this.bitDepth.Value));
            }

            return ret;
        }

        /// <summary>
        /// Builds a name=value pair for each readable public instance property by reflection, then
        /// appends the full type name. Null values print as empty, and the property order is
        /// whatever GetProperties returns.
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
