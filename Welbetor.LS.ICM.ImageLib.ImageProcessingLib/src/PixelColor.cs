namespace Welbetor.LS.ICM.ImageLib.ImageProcessingLib
{
    /// <summary>
    /// 1画素の色(Bgra32 のメモリ順)
    /// </summary>
    public struct PixelColor
    {
        /// <summary>
        /// The fields follow the Bgra32 byte order that GetPixels reads.
        /// </summary>
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
}
