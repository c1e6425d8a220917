/*
 * Packs numbers into the forms that metadata values take and keeps a PMD entry for each tag it
 * lists. Each entry gives a name, a numeric tag, a value type, a count and, for some, a query
 * path. The rational helpers all work on one UInt64 holding two UInt32 halves.
 * CreateUnsignedRational does the packing, the millisecond and micrometre helpers call it with a
 * fixed denominator or numerator, and ParseUnsignedRational turns a packed value back into a
 * decimal. CreateTimeStamp formats a System.DateTime as text for the ASCII date tags. The PMD
 * fields are built in declaration order when the class is first used.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// Helpers that pack values into metadata forms, plus a shared catalogue of tag descriptions.
    /// The entries are public static and mutable, so changing one changes it for every caller.
    /// </summary>
    public class Exif
    {
        /// <summary>
        /// Packs an unsigned rational into 64 bits, with the denominator in the high half and the
        /// numerator in the low half. CreateUnsignedRational(1, 3) is 0x0000000300000001, i.e.
        /// 12884901889.
        /// </summary>
        public static UInt64 CreateUnsignedRational(UInt32 numerator, UInt32 denominator)
        {
            // The cast to UInt64 must come before the shift: in C# a uint shifted by 32 is shifted
            // by 0, which would add the denominator to the numerator instead of moving it up. The
            // numerator fits in the low 32 bits, so the addition never carries into the
            // denominator.
            return (((UInt64)denominator) << 32)
                + ((UInt64)numerator);
        }

        /// <summary>
        /// A duration in milliseconds as a fraction of seconds: 250 ms becomes 250/1000, which
        /// parses back to 0.25.
        /// </summary>
        public static UInt64 CreateUnsignedRationalFromMilliSeconds(UInt32 time_ms)
        {
            // The denominator is always 1000, so 0 ms packs as 0/1000 and reads back as 0. The
            // largest input, UInt32.MaxValue, stands for about 4294967 seconds.
            return CreateUnsignedRational(time_ms, 1000);
        }

        /// <summary>
        /// Decimal division rounds to 28 significant digits, so 1/3 reads back as
        /// 0.3333333333333333333333333333, not an exact third.
        /// </summary>
        public static Decimal ParseUnsignedRational(UInt64 val)
        {
            // Reverses CreateUnsignedRational. A zero high half throws DivideByZeroException
            // instead of yielding a value.
            return ((decimal)(val & 0xFFFFFFFF)) / ((val & 0xFFFFFFFF00000000) >> 32);
        }

        /// <summary>
        /// HH is a 24-hour clock, and the pattern carries no time zone, so local and UTC values are
        /// written exactly as they stand.
        /// </summary>
        public static string CreateTimeStamp(DateTime dateTime)
        {
            // The pattern yields 19 characters; the date tags below declare Count "20".
            return dateTime.ToString("yyyy:MM:dd HH:mm:ss");
        }

        /// <summary>
        /// Returns the packed UInt64 boxed as an object.
        /// </summary>
        public static Object CreateUnsignedRationalCentiFromMicron(decimal val_um)
        {
            // Gives the pixels per centimetre of a pixel size in micrometres: 10,000,000 over the
            // size in nanometres, so 12.5 gives 10000000/12500, or 800. Any fraction of a
            // nanometre is truncated, and a size outside the UInt32 range throws OverflowException.
            UInt32 num = 10000000;
            UInt32 denom = (UInt32)((val_um) * 1000);
            // A size below 0.001 µm, including 0, truncates to a zero denominator; the value still
            // packs, but ParseUnsignedRational then throws DivideByZeroException. A 6.45 µm pixel
            // gives 10000000/6450, about 1550.39.
            return CreateUnsignedRational(num, denom);
        }


        /// <summary>
        /// Count is free text and is not parsed here; besides digits it holds "Any", "*S",
        /// "2or3or4" and an empty string. Entries without a QueryPath resolve under "/ifd/exif", or
        /// "/app1/ifd/exif" for JPEG, and that includes basic image tags such as this one.
        /// </summary>
        public static PMD ImageWidth = new PMD() { Description = "Image width", FieldName = "ImageWidth", TagID = 256, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// TagID 257 follows ImageWidth at 256; as its Description says, this entry holds the
        /// height despite the field name.
        /// </summary>
        public static PMD ImageLength = new PMD() { Description = "Image height", FieldName = "ImageLength", TagID = 257, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// Count 3 asks for three values, one per component; SamplesPerPixel below holds how many
        /// components there are.
        /// </summary>
        public static PMD BitsPerSample = new PMD() { Description = "Number of bits per component", FieldName = "BitsPerSample", TagID = 258, Type = EIFDType.SHORT, Count = "3" };
        public static PMD Compression = new PMD() { Description = "Compression scheme", FieldName = "Compression", TagID = 259, Type = EIFDType.SHORT, Count = "1" };
        public static PMD PhotometricInterpretation = new PMD() { Description = "Pixel composition", FieldName = "PhotometricInterpretation", TagID = 262, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Orientation = new PMD() { Description = "Orientation of image", FieldName = "Orientation", TagID = 274, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SamplesPerPixel = new PMD() { Description = "Number of components", FieldName = "SamplesPerPixel", TagID = 277, Type = EIFDType.SHORT, Count = "1" };
        public static PMD PlanarConfiguration = new PMD() { Description = "Image data arrangement", FieldName = "PlanarConfiguration", TagID = 284, Type = EIFDType.SHORT, Count = "1" };
        public static PMD YCbCrSubSampling = new PMD() { Description = "Subsampling ratio of Y to C", FieldName = "YCbCrSubSampling", TagID = 530, Type = EIFDType.SHORT, Count = "2" };
        public static PMD YCbCrPositioning = new PMD() { Description = "Y and C positioning", FieldName = "YCbCrPositioning", TagID = 531, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// Declaration order is not TagID order: the YCbCr entries at 530 and 531 come before
        /// XResolution at 282, so nothing may assume the list is sorted by ID.
        /// </summary>
        public static PMD XResolution = new PMD() { Description = "Image resolution in width direction", FieldName = "XResolution", TagID = 282, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// A packed RATIONAL value can come from the helpers above, e.g.
        /// CreateUnsignedRationalCentiFromMicron for pixels per centimetre; the unit itself is a
        /// separate value in ResolutionUnit.
        /// </summary>
        public static PMD YResolution = new PMD() { Description = "Image resolution in height direction", FieldName = "YResolution", TagID = 283, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD ResolutionUnit = new PMD() { Description = "Unit of X and Y resolution", FieldName = "ResolutionUnit", TagID = 296, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// StripOffsets and StripByteCounts share the '*S' count, and they are the only entries
        /// that use it.
        /// </summary>
        public static PMD StripOffsets = new PMD() { Description = "Image data location", FieldName = "StripOffsets", TagID = 273, Type = EIFDType.SHORT, Count = "*S" };
        /// <summary>
        /// RowsPerStrip is a single SHORT, while the two strip lists on either side of it use the
        /// '*S' count.
        /// </summary>
        public static PMD RowsPerStrip = new PMD() { Description = "Number of rows per strip", FieldName = "RowsPerStrip", TagID = 278, Type = EIFDType.SHORT, Count = "1" };
        public static PMD StripByteCounts = new PMD() { Description = "Bytes per compressed strip", FieldName = "StripByteCounts", TagID = 279, Type = EIFDType.SHORT, Count = "*S" };
        /// <summary>
        /// JPEGInterchangeFormat and its length below are the only LONG entries in this class.
        /// </summary>
        public static PMD JPEGInterchangeFormat = new PMD() { Description = "Offset to JPEG SOI", FieldName = "JPEGInterchangeFormat", TagID = 513, Type = EIFDType.LONG, Count = "1" };
        public static PMD JPEGInterchangeFormatLength = new PMD() { Description = "Bytes of JPEG data", FieldName = "JPEGInterchangeFormatLength", TagID = 514, Type = EIFDType.LONG, Count = "1" };
        public static PMD TransferFunction = new PMD() { Description = "Transfer function", FieldName = "TransferFunction", TagID = 301, Type = EIFDType.SHORT, Count = "" };
        /// <summary>
        /// Count 2 here means two RATIONAL values, each its own numerator and denominator pair of
        /// the kind CreateUnsignedRational packs.
        /// </summary>
        public static PMD WhitePoint = new PMD() { Description = "White point chromaticity", FieldName = "WhitePoint", TagID = 318, Type = EIFDType.RATIONAL, Count = "2" };
        public static PMD PrimaryChromaticities = new PMD() { Description = "Chromaticities of primaries", FieldName = "PrimaryChromaticities", TagID = 319, Type = EIFDType.RATIONAL, Count = "6" };
        public static PMD YCbCrCoefficients = new PMD() { Description = "Color space transformation matrix coefficients", FieldName = "YCbCrCoefficients", TagID = 529, Type = EIFDType.RATIONAL, Count = "3" };
        public static PMD ReferenceBlackWhite = new PMD() { Description = "Pair of black and white reference values", FieldName = "ReferenceBlackWhite", TagID = 532, Type = EIFDType.RATIONAL, Count = "6" };
        /// <summary>
        /// This field names a PMD. Where a type is expected inside Exif, as in CreateTimeStamp,
        /// DateTime still resolves to System.DateTime.
        /// </summary>
        public static PMD DateTime = new PMD() { Description = "File change date and time", FieldName = "DateTime", TagID = 306, Type = EIFDType.ASCII, Count = "20" };
        /// <summary>
        /// As with DateTime, an expression inside Exif that names ImageDescription reaches this PMD
        /// field.
        /// </summary>
        public static PMD ImageDescription = new PMD() { Description = "Image Title", FieldName = "ImageDescription", TagID = 270, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// QueryPath "/ifd" places this tag directly in the main directory instead of the exif
        /// block, for TIFF and JPEG alike.
        /// </summary>
        public static PMD ImageSubject = new PMD() { Description = "Subject", FieldName = "ImageSubject", TagID = 40095, Type = EIFDType.BYTE, Count = "Any", QueryPath = "/ifd" };
        public static PMD Make = new PMD() { Description = "Image input equipment manufacturer", FieldName = "Make", TagID = 271, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD Model = new PMD() { Description = "Image input equipment model", FieldName = "Model", TagID = 272, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD Software = new PMD() { Description = "Software used", FieldName = "Software", TagID = 305, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// Artist is the only ASCII entry with its own QueryPath. It goes into the main directory
        /// like ImageSubject, while Make, Model and Software above use the default exif path.
        /// </summary>
        public static PMD Artist = new PMD() { Description = "Person who created the image", FieldName = "Artist", TagID = 315, Type = EIFDType.ASCII, Count = "Any", QueryPath = "/ifd" };
        public static PMD Copyright = new PMD() { Description = "Copyright holder", FieldName = "Copyright", TagID = 33432, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// Both version entries are UNDEFINED with Count 4, the same shape as
        /// ComponentsConfiguration below.
        /// </summary>
        public static PMD ExifVersion = new PMD() { Description = "Exif version", FieldName = "ExifVersion", TagID = 36864, Type = EIFDType.UNDEFINED, Count = "4" };
        public static PMD FlashpixVersion = new PMD() { Description = "Supported Flashpix version", FieldName = "FlashpixVersion", TagID = 40960, Type = EIFDType.UNDEFINED, Count = "4" };
        /// <summary>
        /// ColorSpace alone points into "/ifd/exif/subifd".
        /// </summary>
        public static PMD ColorSpace = new PMD() { Description = "Color space information", FieldName = "ColorSpace", TagID = 40961, Type = EIFDType.SHORT, Count = "1", QueryPath = "/ifd/exif/subifd" };
        public static PMD ComponentsConfiguration = new PMD() { Description = "Meaning of each component", FieldName = "ComponentsConfiguration", TagID = 37121, Type = EIFDType.UNDEFINED, Count = "4" };
        /// <summary>
        /// Typed RATIONAL, so a value packed by CreateUnsignedRational fits it despite the 'mode'
        /// wording of its Description.
        /// </summary>
        public static PMD CompressedBitsPerPixel = new PMD() { Description = "Image compression mode", FieldName = "CompressedBitsPerPixel", TagID = 37122, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// PixelXDimension and PixelYDimension repeat the SHORT, count 1 shape of ImageWidth and
        /// ImageLength.
        /// </summary>
        public static PMD PixelXDimension = new PMD() { Description = "Valid image width", FieldName = "PixelXDimension", TagID = 40962, Type = EIFDType.SHORT, Count = "1" };
        public static PMD PixelYDimension = new PMD() { Description = "Valid image height", FieldName = "PixelYDimension", TagID = 40963, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// MakerNote and UserComment fix the TIFF-style path, so JPEG queries for them carry no
        /// "/app1" prefix.
        /// </summary>
        public static PMD MakerNote = new PMD() { Description = "Manufacturer notes", FieldName = "MakerNote", TagID = 37500, Type = EIFDType.UNDEFINED, Count = "Any", QueryPath = "/ifd/exif" };
        /// <summary>
        /// Shares MakerNote's fixed '/ifd/exif' path, so both resolve to the same place for TIFF
        /// and JPEG.
        /// </summary>
        public static PMD UserComment = new PMD() { Description = "User comments", FieldName = "UserComment", TagID = 37510, Type = EIFDType.UNDEFINED, Count = "Any", QueryPath = "/ifd/exif" };
        /// <summary>
        /// Count 13 is a fixed length, unlike the 'Any' count that most ASCII entries carry.
        /// </summary>
        public static PMD RelatedSoundFile = new PMD() { Description = "Related audio file", FieldName = "RelatedSoundFile", TagID = 40964, Type = EIFDType.ASCII, Count = "13" };
        /// <summary>
        /// Count 20 matches DateTime, so CreateTimeStamp's output serves all three date entries
        /// alike.
        /// </summary>
        public static PMD DateTimeOriginal = new PMD() { Description = "Date and time of original data generation", FieldName = "DateTimeOriginal", TagID = 36867, Type = EIFDType.ASCII, Count = "20" };
        public static PMD DateTimeDigitized = new PMD() { Description = "Date and time of digital data generation", FieldName = "DateTimeDigitized", TagID = 36868, Type = EIFDType.ASCII, Count = "20" };
        /// <summary>
        /// The three SubSec entries pair by name with DateTime, DateTimeOriginal and
        /// DateTimeDigitized. They carry the fraction of a second that CreateTimeStamp's text
        /// leaves out.
        /// </summary>
        public static PMD SubSecTime = new PMD() { Description = "DateTime subseconds", FieldName = "SubSecTime", TagID = 37520, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD SubSecTimeOriginal = new PMD() { Description = "DateTimeOriginal subseconds", FieldName = "SubSecTimeOriginal", TagID = 37521, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD SubSecTimeDigitized = new PMD() { Description = "DateTimeDigitized subseconds", FieldName = "SubSecTimeDigitized", TagID = 37522, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// Count 33 is fixed, like the date entries, rather than 'Any'.
        /// </summary>
        public static PMD ImageUniqueID = new PMD() { Description = "Unique image ID", FieldName = "ImageUniqueID", TagID = 42016, Type = EIFDType.ASCII, Count = "33" };
        /// <summary>
        /// PMDSystem adds no behaviour; these entries get their location only from QueryPath
        /// "/ifd".
        /// </summary>
        public static PMD Author = new PMDSystem() { Description = "Author", FieldName = "Author", TagID = 40093, Type = EIFDType.UNDEFINED, Count = "Any", QueryPath = "/ifd" };
        /// <summary>
        /// FieldName and Description here end in a space, so any lookup by name has to match it.
        /// </summary>
        public static PMD SimpleRating = new PMDSystem() { Description = "Simple Rating ", FieldName = "SimpleRating ", TagID = 18246, Type = EIFDType.SHORT, Count = "1", QueryPath = "/ifd" };
        /// <summary>
        /// Rating has the same trailing space as SimpleRating in both FieldName and Description, so
        /// a lookup by name must include it here too.
        /// </summary>
        public static PMD Rating = new PMDSystem() { Description = "Rating ", FieldName = "Rating ", TagID = 18249, Type = EIFDType.SHORT, Count = "1", QueryPath = "/ifd" };
        /// <summary>
        /// Keywords and ImageSubject are the only BYTE entries. Together with Author, their TagIDs
        /// 40093 to 40095 run consecutively, and all three go into the main directory through
        /// '/ifd'.
        /// </summary>
        public static PMD Keywords = new PMDSystem() { Description = "Keywords", FieldName = "Keywords", TagID = 40094, Type = EIFDType.BYTE, Count = "Any", QueryPath = "/ifd" };
        /// <summary>
        /// From here on, entries use the default exif path.
        /// </summary>
        public static PMD ExposureTime = new PMD() { Description = "Exposure time", FieldName = "ExposureTime", TagID = 33434, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// FNumber and ExposureTime above are both RATIONAL, so
        /// CreateUnsignedRationalFromMilliSeconds can supply the exposure time, e.g. 40 ms as
        /// 40/1000, which reads back as 0.04.
        /// </summary>
        public static PMD FNumber = new PMD() { Description = "F number", FieldName = "FNumber", TagID = 33437, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD ExposureProgram = new PMD() { Description = "Exposure program", FieldName = "ExposureProgram", TagID = 34850, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SpectralSensitivity = new PMD() { Description = "Spectral sensitivity", FieldName = "SpectralSensitivity", TagID = 34852, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// ISOSpeedRatings is a SHORT list of any length rather than a single value.
        /// </summary>
        public static PMD ISOSpeedRatings = new PMD() { Description = "ISO speed rating", FieldName = "ISOSpeedRatings", TagID = 34855, Type = EIFDType.SHORT, Count = "Any" };
        /// <summary>
        /// OECF, like the other UNDEFINED entries with Count 'Any', has no fixed size.
        /// </summary>
        public static PMD OECF = new PMD() { Description = "Optoelectric conversion factor", FieldName = "OECF", TagID = 34856, Type = EIFDType.UNDEFINED, Count = "Any" };
        /// <summary>
        /// SRATIONAL entries are signed, so the unsigned rational helpers above do not apply to
        /// them.
        /// </summary>
        public static PMD ShutterSpeedValue = new PMD() { Description = "Shutter speed", FieldName = "ShutterSpeedValue", TagID = 37377, Type = EIFDType.SRATIONAL, Count = "1" };
        /// <summary>
        /// ApertureValue and MaxApertureValue are unsigned RATIONAL, so the helpers above fit them,
        /// unlike the signed BrightnessValue and ExposureBiasValue between them.
        /// </summary>
        public static PMD ApertureValue = new PMD() { Description = "Aperture", FieldName = "ApertureValue", TagID = 37378, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD BrightnessValue = new PMD() { Description = "Brightness", FieldName = "BrightnessValue", TagID = 37379, Type = EIFDType.SRATIONAL, Count = "1" };
        public static PMD ExposureBiasValue = new PMD() { Description = "Exposure bias", FieldName = "ExposureBiasValue", TagID = 37380, Type = EIFDType.SRATIONAL, Count = "1" };
        public static PMD MaxApertureValue = new PMD() { Description = "Maximum lens aperture", FieldName = "MaxApertureValue", TagID = 37381, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD SubjectDistance = new PMD() { Description = "Subject distance", FieldName = "SubjectDistance", TagID = 37382, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// MeteringMode, LightSource and Flash are single SHORT codes; what each number means is
        /// not defined in this class.
        /// </summary>
        public static PMD MeteringMode = new PMD() { Description = "Metering mode", FieldName = "MeteringMode", TagID = 37383, Type = EIFDType.SHORT, Count = "1" };
        public static PMD LightSource = new PMD() { Description = "Light source", FieldName = "LightSource", TagID = 37384, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Flash = new PMD() { Description = "Flash", FieldName = "Flash", TagID = 37385, Type = EIFDType.SHORT, Count = "1" };
        public static PMD FocalLength = new PMD() { Description = "Lens focal length", FieldName = "FocalLength", TagID = 37386, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// '2or3or4' lets SubjectArea hold two, three or four SHORT values, and it is the only
        /// count here that spells out alternatives.
        /// </summary>
        public static PMD SubjectArea = new PMD() { Description = "Subject area", FieldName = "SubjectArea", TagID = 37396, Type = EIFDType.SHORT, Count = "2or3or4" };
        public static PMD FlashEnergy = new PMD() { Description = "Flash energy", FieldName = "FlashEnergy", TagID = 41483, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD SpatialFrequencyResponse = new PMD() { Description = "Spatial frequency response", FieldName = "SpatialFrequencyResponse", TagID = 41484, Type = EIFDType.UNDEFINED, Count = "Any" };
        /// <summary>
        /// The focal plane resolutions pair with FocalPlaneResolutionUnit below, the way
        /// XResolution and YResolution pair with ResolutionUnit.
        /// </summary>
        public static PMD FocalPlaneXResolution = new PMD() { Description = "Focal plane X resolution", FieldName = "FocalPlaneXResolution", TagID = 41486, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD FocalPlaneYResolution = new PMD() { Description = "Focal plane Y resolution", FieldName = "FocalPlaneYResolution", TagID = 41487, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD FocalPlaneResolutionUnit = new PMD() { Description = "Focal plane resolution unit", FieldName = "FocalPlaneResolutionUnit", TagID = 41488, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// SubjectLocation takes exactly two SHORT values, whereas SubjectArea above allows two to
        /// four.
        /// </summary>
        public static PMD SubjectLocation = new PMD() { Description = "Subject location", FieldName = "SubjectLocation", TagID = 41492, Type = EIFDType.SHORT, Count = "2" };
        public static PMD ExposureIndex = new PMD() { Description = "Exposure index", FieldName = "ExposureIndex", TagID = 41493, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD SensingMethod = new PMD() { Description = "Sensing method", FieldName = "SensingMethod", TagID = 41495, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// FileSource and SceneType are the only UNDEFINED entries with Count 1.
        /// </summary>
        public static PMD FileSource = new PMD() { Description = "File source", FieldName = "FileSource", TagID = 41728, Type = EIFDType.UNDEFINED, Count = "1" };
        public static PMD SceneType = new PMD() { Description = "Scene type", FieldName = "SceneType", TagID = 41729, Type = EIFDType.UNDEFINED, Count = "1" };
        public static PMD CFAPattern = new PMD() { Description = "CFA pattern", FieldName = "CFAPattern", TagID = 41730, Type = EIFDType.UNDEFINED, Count = "Any" };
        /// <summary>
        /// From CustomRendered to SubjectDistanceRange the TagIDs run from 41985 to 41996 without a
        /// gap, one entry per line.
        /// </summary>
        public static PMD CustomRendered = new PMD() { Description = "Custom image processing", FieldName = "CustomRendered", TagID = 41985, Type = EIFDType.SHORT, Count = "1" };
        public static PMD ExposureMode = new PMD() { Description = "Exposure mode", FieldName = "ExposureMode", TagID = 41986, Type = EIFDType.SHORT, Count = "1" };
        public static PMD WhiteBalance = new PMD() { Description = "White balance", FieldName = "WhiteBalance", TagID = 41987, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// DigitalZoomRatio is RATIONAL, so a fractional ratio fits through CreateUnsignedRational.
        /// </summary>
        public static PMD DigitalZoomRatio = new PMD() { Description = "Digital zoom ratio", FieldName = "DigitalZoomRatio", TagID = 41988, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// Unlike FocalLength, which is RATIONAL, the 35mm equivalent is a single SHORT and so
        /// holds whole numbers only.
        /// </summary>
        public static PMD FocalLengthIn35mmFilm = new PMD() { Description = "Focal length in 35mm film", FieldName = "FocalLengthIn35mmFilm", TagID = 41989, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SceneCaptureType = new PMD() { Description = "Scene capture type", FieldName = "SceneCaptureType", TagID = 41990, Type = EIFDType.SHORT, Count = "1" };
        public static PMD GainControl = new PMD() { Description = "Gain control", FieldName = "GainControl", TagID = 41991, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Contrast = new PMD() { Description = "Contrast", FieldName = "Contrast", TagID = 41992, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Saturation = new PMD() { Description = "Saturation", FieldName = "Saturation", TagID = 41993, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Sharpness = new PMD() { Description = "Sharpness", FieldName = "Sharpness", TagID = 41994, Type = EIFDType.SHORT, Count = "1" };
        public static PMD DeviceSettingDescription = new PMD() { Description = "Device settings description", FieldName = "DeviceSettingDescription", TagID = 41995, Type = EIFDType.UNDEFINED, Count = "Any" };
        /// <summary>
        /// This is the last entry; another tag would need its own public static PMD field, built
        /// with the others when the class is first used.
        /// </summary>
        public static PMD SubjectDistanceRange = new PMD() { Description = "Subject distance range", FieldName = "SubjectDistanceRange", TagID = 41996, Type = EIFDType.SHORT, Count = "1" };
    }









}
