/*
 * A value key for a well position made of a column index and a row index, usable as a dictionary
 * key and sortable. Equality and hashing use both fields, and ordering compares the row first,
 * then the column.
 */
using System;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// ウェルキー
    /// </summary>
    struct WellKey : IComparable<WellKey>, IEquatable<WellKey>
    {
        //--------------------------------------------------
        /// <summary>
        /// カラム
        /// </summary>
        int column ;
        public int Column
        {
            get
            {
                return this.column;
            }
            set
            {
                this.column = value;
            }
        }

        //--------------------------------------------------
        /// <summary>
        /// 行
        /// </summary>
        int row ;
        public int Row
        {
            get
            {
                return this.row;
            }
            set
            {
                this.row = value;
            }
        }

        //--------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="col">カラムindex</param>
        /// <param name="row">行index</param>
        public WellKey(int col, int row)
        {
            this.column = col;
            this.row = row;
        }


        //--------------------------------------------------
        /// <summary>
        /// 文字出力
        /// </summary>
        public override string ToString()
        {
            // Example: column 3, row 2 prints as C3 R2.
            return "C" + column + " R" + row;
        }

        //--------------------------------------------------
        /// <summary>
        /// ハッシュ出力
        /// </summary>
        public override int GetHashCode()
        {
            // The column is shifted 16 bits and XORed with the row, and an int hashes to its own
            // value. So column 2, row 3 gives 0x20000 ^ 3 = 131075, and equal keys always give
            // equal hashes.
            return (column << 16).GetHashCode() ^ row.GetHashCode();
        }

        //--------------------------------------------------
        /// <summary>
        /// 同一候補
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only a boxed WellKey can be equal; null or any other type gives false.
            return obj is WellKey && Equals((WellKey)obj);
        }

        //--------------------------------------------------
        /// <summary>
        /// 同一性
        /// </summary>
        public bool Equals(WellKey other)
        {
            return this.column == other.column && this.row == other.row;
        }

        //--------------------------------------------------
        public int CompareTo(WellKey other)
        {
            // Row-major order: rows are compared first and columns only break ties, so C5 R1 sorts
            // before C1 R2.
            if (this.row == other.row)
            {
                return this.column.CompareTo(other.column);
            }
            else
            {
                return this.row.CompareTo(other.row);
            }
        }
    }
}
