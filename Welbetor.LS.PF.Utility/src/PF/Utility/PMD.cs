namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// One Exif/TIFF tag: its numeric ID, declared type and count, as listed by Exif.
    /// </summary>
    public class PMD
    {
        public string FieldName { get; internal set; }
        public int TagID { get; internal set; }
        public EIFDType Type { get; internal set; }
        public string Count { get; internal set; }
        public string Description { get; internal set; }
        public string QueryPath { get; internal set; }
    }

    public class PMDSystem : PMD { }

    /// <summary>
    /// TIFF field types; the value is the type code written in an IFD entry.
    /// </summary>
    public enum EIFDType
    {
        BYTE = 1,
        ASCII = 2,
        SHORT = 3,
        LONG = 4,
        RATIONAL = 5,
        UNDEFINED = 7,
        SLONG = 9,
        SRATIONAL = 10
    }
}
