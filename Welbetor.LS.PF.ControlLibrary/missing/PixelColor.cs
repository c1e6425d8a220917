namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// 1画素の色(Bgra32 のメモリ順)
    /// Written for the build (no part holds it): what ColorCircleViewModel reads.
    /// </summary>
    public struct PixelColor
    {
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
}
