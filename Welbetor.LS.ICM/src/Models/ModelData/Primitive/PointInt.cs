using System;
using System.IO;
using System.Text;
using System.Windows;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 座標（整数型）
    /// </summary>
    public struct PointInt : IEquatable<PointInt>
    {
        /// <summary>
        /// X座標
        /// </summary>
        public int X;

        /// <summary>
        /// Y座標
        /// </summary>
        public int Y;

        /// <summary>
        /// バイナリファイルに記録された情報からインスタンスを取得する
        /// </summary>
        /// <param name="stream">バイナリファイルのストリーム</param>
        public static Point GetInstanceFromBinary(Stream stream)
        {
            // Returns a WPF Point, not a PointInt, with the read ints widened to double.
            Point point = default(Point);
            Encoding encode = Encoding.UTF8;

            // leaveOpen is true, so the caller's stream stays open and keeps its position after
            // these 8 bytes. The encoding does not affect reading ints.
            using (BinaryReader brw = new BinaryReader(stream, encode, true))
            {
                point.X = brw.ReadInt32();
                point.Y = brw.ReadInt32();
            }

            return point;
        }

        /// <summary>
        /// バイナリファイルに、この座標を記録する
        /// </summary>
        /// <param name="stream">バイナリフォーマットファイルのストリーム</param>
        public void SetStream(Stream stream)
        {
            Encoding encode = Encoding.UTF8;
            using (BinaryWriter bw = new BinaryWriter(stream, encode, true))
            {
                // Writes 4 bytes of X, then 4 bytes of Y, 8 bytes in all, in the order
                // GetInstanceFromBinary reads them.
                bw.Write(BitConverter.GetBytes(this.X));
                bw.Write(BitConverter.GetBytes(this.Y));
                bw.Flush();
            }
        }

        /// <summary>
        /// この型が配列で使用る際に消費されるバイト数を求める
        /// </summary>
        /// <returns></returns>
        public static unsafe Int32 Sizeof()
        {
            // Two ints give 8. This needs unsafe code to be enabled for the project.
            return sizeof(PointInt);
        }

        /// <summary>
        /// 文字列で出力
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "X:" + this.X + ", Y:" + this.Y;
        }

        /// <summary>
        /// ハッシュの取得
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            // XOR of the two values. (1,2) and (2,1) share a hash, and any point with X equal to Y
            // hashes to 0.
            return this.X.GetHashCode() ^ this.Y.GetHashCode();
        }

        /// <summary>
        /// 同値比較
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>同値である場合 true</returns>
        public override bool Equals(object obj)
        {
            return (obj is PointInt) && (this.Equals((PointInt)obj));
        }

        /// <summary>
        /// Whether this object instance is equal to the specified object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(PointInt other)
        {
            return (this.X == other.X) && (this.Y == other.Y);
        }
    }



}
