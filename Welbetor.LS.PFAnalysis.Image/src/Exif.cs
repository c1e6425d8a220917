namespace Welbetor.LS.PFAnalysis.Image
{
    /// <summary>
    /// One TIFF tag: its ID and declared type. ToString gives the WPF metadata query of the tag in
    /// the first IFD of a TIFF, e.g. "/ifd/{ushort=339}".
    /// </summary>
    public class PMD
    {
        public int TagID { get; internal set; }
        public EIFDType Type { get; internal set; }

        public override string ToString()
        {
            return "/ifd/{ushort=" + TagID + "}";
        }
    }

    /// <summary>
    /// The TIFF tags that ImageWriter and ImageReader name.
    /// </summary>
    public class Exif
    {
        public static PMD ImageWidth = new PMD { TagID = 0x0100, Type = EIFDType.SHORT };
        public static PMD ImageLength = new PMD { TagID = 0x0101, Type = EIFDType.SHORT };
        public static PMD BitsPerSample = new PMD { TagID = 0x0102, Type = EIFDType.SHORT };
        public static PMD PhotometricInterpretation = new PMD { TagID = 0x0106, Type = EIFDType.SHORT };
        public static PMD ImageDescription = new PMD { TagID = 0x010E, Type = EIFDType.ASCII };
        public static PMD StripOffsets = new PMD { TagID = 0x0111, Type = EIFDType.SHORT };
        public static PMD Orientation = new PMD { TagID = 0x0112, Type = EIFDType.SHORT };
        public static PMD RowsPerStrip = new PMD { TagID = 0x0116, Type = EIFDType.SHORT };
        public static PMD StripByteCounts = new PMD { TagID = 0x0117, Type = EIFDType.SHORT };
        public static PMD XResolution = new PMD { TagID = 0x011A, Type = EIFDType.RATIONAL };
        public static PMD YResolution = new PMD { TagID = 0x011B, Type = EIFDType.RATIONAL };
        public static PMD ResolutionUnit = new PMD { TagID = 0x0128, Type = EIFDType.SHORT };
        public static PMD SampleFormat = new PMD { TagID = 0x0153, Type = EIFDType.SHORT };
    }
}

// ImageReader names this namespace; none of its members is used by this assembly.
namespace Welbetor.LS.PFAnalysis.Util
{
}
