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
            // Positions are compared as decimals, so positions less than 1 apart stay ordered,
            // such as 1.2 and 1.9.
            return this.Position.CompareTo(other.Position);
        }
        public override string ToString()
        {
            return string.Format("Number:{0},Cursor:{1},SubCursor:{2},Position:{3}", this.ChannelNumber, Cursor, SubCursor, this.Position);
        }
    }
}
