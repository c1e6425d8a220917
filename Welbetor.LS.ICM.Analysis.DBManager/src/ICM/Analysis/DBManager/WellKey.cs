using System.Text;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// 測定時のウェルを判別するキーとなる列
    /// </summary>
    public class WellKey : System.IEquatable<WellKey>
    {
        /// <summary>
        /// Y軸方向のウェル数
        /// </summary>
        private int row; //horizonal
        /// <summary>
        /// Y軸方向のウェル数
        /// </summary>
        public int Row { get => row; set => row = value; }
        /// <summary>
        /// X軸方向のウェル数
        /// </summary>
        private int column; //vertical
        /// <summary>
        /// X軸方向のウェル数
        /// </summary>
        public int Column { get => column; set => column = value; }
        /// <summary>
        /// フィールド番号
        /// </summary>
        private int field;
        /// <summary>
        /// フィールド番号
        /// </summary>
        public int Field { get => field; set => field = value; }
        /// <summary>
        /// 撮影時間
        /// </summary>
        private int timePoint;
        /// <summary>
        /// 撮影時間
        /// </summary>
        public int TimePoint { get => timePoint; set => timePoint = value; }
        /// <summary>
        /// スタック番号
        /// </summary>
        private int z;
        /// <summary>
        /// スタック番号
        /// </summary>
        public int Z { get => z; set => z = value; }

        /// <summary>
        /// ハッシュコードを取得します。
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Hashes the ToString text, which contains every field that Equals compares, so equal
            // keys always hash alike. The properties are settable, so changing a key while it sits
            // in a dictionary or hash set makes it unfindable there.
            return ToString().GetHashCode();
        }
        /// <summary>
        /// WellKeyの内容が一致するかを判別します。
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Returns false for null and for objects of any other type.
            return (obj is WellKey) && Equals(obj as WellKey);
        }
        /// <summary>
        /// WellKeyの内容が一致するかを判別します。
        /// </summary>
        /// <param name="other">比較対象</param>
        /// <returns></returns>
        public bool Equals(WellKey other)
        {
            // Two keys are equal only when all five numbers match.
            return !(other is null)
                && this.row == other.row
                && this.column == other.column
                && this.field == other.field
                && this.timePoint == other.timePoint
                && this.z == other.z;
        }

        /// <summary>
        /// 文字列に変換します。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Example: row 2, column 3, field 1, time point 0 and Z 4 give "R2C3F1T0Z4". The
            // letter before each number keeps different keys from producing the same text.
            var stb = new StringBuilder();
            stb.Append("R" + row.ToString());
            stb.Append("C" + column.ToString());
            stb.Append("F" + field.ToString());
            stb.Append("T" + timePoint.ToString());
            stb.Append("Z" + z.ToString());
            return stb.ToString();
        }
    }
}
