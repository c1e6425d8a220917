namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// ステージ位置情報クラス
    /// </summary>
    public class MovementPosition : System.IComparable<MovementPosition>
    {
        public int ChannelNumber;
        public int Cursor;
        public int SubCursor;
        public decimal Position;

        public int CompareTo(MovementPosition other)
        {
            // The difference is truncated to an int, so positions less than 1 apart compare equal,
            // such as 1.2 and 1.9; a very large difference overflows the cast.
            return (int)(this.Position - other.Position);
        }
        public override string ToString()
        {
            return string.Format("Number:{0},Cursor:{1},SubCursor:{2},Position:{3}", this.ChannelNumber, Cursor, SubCursor, this.Position);
        }
    }
}
