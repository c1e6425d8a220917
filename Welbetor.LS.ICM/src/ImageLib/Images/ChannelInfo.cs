/*
 * Plain value type bundling a Z maximum, a set of Z position numbers and a flag named IsAll.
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
