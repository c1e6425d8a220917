/*
 * Value type holding a Z maximum, an array of Z position numbers and an all flag.
 */
namespace Welbetor.LS.ICM.ImageLib.Images
{
    public struct ChannelInfo
    {
        public int ZMax { get; set; }
        public int[] ZPosNoCollection { get; set; }
        public bool IsAll { get; set; }
    }
}
