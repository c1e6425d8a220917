/*
 * Collects the EXIF and TIFF tags the library knows as shared static PMD descriptors. Each one
 * gives a description, a field name, the numeric tag, the value type, a count kept as text and,
 * for some, a query path. Helpers build values in the forms those tags need. Unsigned rationals
 * are packed into a ulong with the denominator in the upper 32 bits and the numerator in the lower
 * 32: CreateUnsignedRational builds them, the millisecond and micron helpers call it, and
 * ParseUnsignedRational turns one back into a decimal. CreateTimeStamp produces text for the date
 * tags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class Exif
    {
        /// <summary>
        /// Each descriptor is a public static field that is not readonly, so one PMD object is
        /// shared by all users, and replacing a field or changing a property on it affects every
        /// later reader in the process. Count is a string so it can hold forms such as "Any", "*S"
        /// and "2or3or4", and code reading it cannot assume it parses as an integer.
        /// </summary>
        public static PMD ImageWidth = new PMD() { Description = "Image width", FieldName = "ImageWidth", TagID = 0x100, Type = EIFDType.SHORT, Count = "1" };
        public static PMD ImageLength = new PMD() { Description = "Image height", FieldName = "ImageLength", TagID = 0x101, Type = EIFDType.SHORT, Count = "1" };
        public static PMD BitsPerSample = new PMD() { Description = "Number of bits per component", FieldName = "BitsPerSample", TagID = 0x102, Type = EIFDType.SHORT, Count = "3" };
        public static PMD Compression = new PMD() { Description = "Compression scheme", FieldName = "Compression", TagID = 0x103, Type = EIFDType.SHORT, Count = "1" };
        public static PMD PhotometricInterpretation = new PMD() { Description = "Pixel composition", FieldName = "PhotometricInterpretation", TagID = 0x106, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Orientation = new PMD() { Description = "Orientation of image", FieldName = "Orientation", TagID = 0x112, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SamplesPerPixel = new PMD() { Description = "Number of components", FieldName = "SamplesPerPixel", TagID = 0x115, Type = EIFDType.SHORT, Count = "1" };
        public static PMD PlanarConfiguration = new PMD() { Description = "Image data arrangement", FieldName = "PlanarConfiguration", TagID = 0x11C, Type = EIFDType.SHORT, Count = "1" };
        public static PMD YCbCrSubSampling = new PMD() { Description = "Subsampling ratio of Y to C", FieldName = "YCbCrSubSampling", TagID = 0x212, Type = EIFDType.SHORT, Count = "2" };
        public static PMD YCbCrPositioning = new PMD() { Description = "Y and C positioning", FieldName = "YCbCrPositioning", TagID = 0x213, Type = EIFDType.SHORT, Count = "1" };

        /// <summary>
        /// X and Y resolution are RATIONAL, so a value for them can be packed with
        /// CreateUnsignedRational. ResolutionUnit is the SHORT that names their unit.
        /// </summary>
        public static PMD XResolution = new PMD() { Description = "Image resolution in width direction", FieldName = "XResolution", TagID = 0x11A, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD YResolution = new PMD() { Description = "Image resolution in height direction", FieldName = "YResolution", TagID = 0x11B, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD ResolutionUnit = new PMD() { Description = "Unit of X and Y resolution", FieldName = "ResolutionUnit", TagID = 0x128, Type = EIFDType.SHORT, Count = "1" };

        /// <summary>
        /// The strip tags take their count as "*S" rather than a fixed number. The two JPEG
        /// interchange entries below are the only LONG entries in the table.
        /// </summary>
        public static PMD StripOffsets = new PMD() { Description = "Image data location", FieldName = "StripOffsets", TagID = 0x111, Type = EIFDType.SHORT, Count = "*S" };
        public static PMD RowsPerStrip = new PMD() { Description = "Number of rows per strip", FieldName = "RowsPerStrip", TagID = 0x116, Type = EIFDType.SHORT, Count = "1" };
        public static PMD StripByteCounts = new PMD() { Description = "Bytes per compressed strip", FieldName = "StripByteCounts", TagID = 0x117, Type = EIFDType.SHORT, Count = "*S" };
        public static PMD JPEGInterchangeFormat = new PMD() { Description = "Offset to JPEG SOI", FieldName = "JPEGInterchangeFormat", TagID = 0x201, Type = EIFDType.LONG, Count = "1" };
        public static PMD JPEGInterchangeFormatLength = new PMD() { Description = "Bytes of JPEG data", FieldName = "JPEGInterchangeFormatLength", TagID = 0x202, Type = EIFDType.LONG, Count = "1" };

        /// <summary>
        /// All entries in this group except TransferFunction are RATIONAL. TransferFunction is
        /// SHORT with its count left empty.
        /// </summary>
        public static PMD TransferFunction = new PMD() { Description = "Transfer function", FieldName = "TransferFunction", TagID = 0x12D, Type = EIFDType.SHORT, Count = "" };
        public static PMD WhitePoint = new PMD() { Description = "White point chromaticity", FieldName = "WhitePoint", TagID = 0x13E, Type = EIFDType.RATIONAL, Count = "2" };
        public static PMD PrimaryChromaticities = new PMD() { Description = "Chromaticities of primaries", FieldName = "PrimaryChromaticities", TagID = 0x13F, Type = EIFDType.RATIONAL, Count = "6" };
        public static PMD YCbCrCoefficients = new PMD() { Description = "Color space transformation matrix coefficients", FieldName = "YCbCrCoefficients", TagID = 0x211, Type = EIFDType.RATIONAL, Count = "3" };
        public static PMD ReferenceBlackWhite = new PMD() { Description = "Pair of black and white reference values", FieldName = "ReferenceBlackWhite", TagID = 0x214, Type = EIFDType.RATIONAL, Count = "6" };

        /// <summary>
        /// A count of 20 fits the 19 characters CreateTimeStamp produces plus the NUL that ends an
        /// ASCII tag value. DateTimeOriginal and DateTimeDigitized use the same count.
        /// </summary>
        public static PMD DateTime = new PMD() { Description = "File change date and time", FieldName = "DateTime", TagID = 0x132, Type = EIFDType.ASCII, Count = "20" };
        public static PMD ImageDescription = new PMD() { Description = "Image Title", FieldName = "ImageDescription", TagID = 0x10E, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// ImageSubject is BYTE rather than ASCII like ImageDescription, and carries a QueryPath of
        /// "/ifd". Entries without a QueryPath keep whatever PMD gives by default.
        /// </summary>
        public static PMD ImageSubject = new PMD() { Description = "Subject", FieldName = "ImageSubject", TagID = 0x9C9F, Type = EIFDType.BYTE, Count = "Any", QueryPath = "/ifd" };
        /// <summary>
        /// This field name is upper case, unlike the others, so a match on FieldName must use that
        /// exact spelling.
        /// </summary>
        public static PMD SampleFormat = new PMD() { Description = "Image format", FieldName = "SAMPLEFORMAT", TagID = 0x153, Type = EIFDType.SHORT, Count = "1" };

        public static PMD Make = new PMD() { Description = "Image input equipment manufacturer", FieldName = "Make", TagID = 0x10F, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD Model = new PMD() { Description = "Image input equipment model", FieldName = "Model", TagID = 0x110, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD Software = new PMD() { Description = "Software used", FieldName = "Software", TagID = 0x131, Type = EIFDType.ASCII, Count = "Any" };
        /// <summary>
        /// Artist is the only entry in this group that is given a QueryPath.
        /// </summary>
        public static PMD Artist = new PMD() { Description = "Person who created the image", FieldName = "Artist", TagID = 0x13B, Type = EIFDType.ASCII, Count = "Any", QueryPath = "/ifd" };
        public static PMD Copyright = new PMD() { Description = "Copyright holder", FieldName = "Copyright", TagID = 0x8298, Type = EIFDType.ASCII, Count = "Any" };

        /// <summary>
        /// ExifVersion and FlashpixVersion are UNDEFINED with a count of 4, so their values are
        /// four raw bytes rather than terminated text.
        /// </summary>
        public static PMD ExifVersion = new PMD() { Description = "Exif version", FieldName = "ExifVersion", TagID = 0x9000, Type = EIFDType.UNDEFINED, Count = "4" };
        public static PMD FlashpixVersion = new PMD() { Description = "Supported Flashpix version", FieldName = "FlashpixVersion", TagID = 0xA000, Type = EIFDType.UNDEFINED, Count = "4" };
        /// <summary>
        /// ColorSpace is the only entry whose QueryPath reaches "/ifd/exif/subifd".
        /// </summary>
        public static PMD ColorSpace = new PMD() { Description = "Color space information", FieldName = "ColorSpace", TagID = 0xA001, Type = EIFDType.SHORT, Count = "1", QueryPath = "/ifd/exif/subifd" };
        public static PMD ComponentsConfiguration = new PMD() { Description = "Meaning of each component", FieldName = "ComponentsConfiguration", TagID = 0x9101, Type = EIFDType.UNDEFINED, Count = "4" };
        public static PMD CompressedBitsPerPixel = new PMD() { Description = "Image compression mode", FieldName = "CompressedBitsPerPixel", TagID = 0x9102, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD PixelXDimension = new PMD() { Description = "Valid image width", FieldName = "PixelXDimension", TagID = 0xA002, Type = EIFDType.SHORT, Count = "1" };
        public static PMD PixelYDimension = new PMD() { Description = "Valid image height", FieldName = "PixelYDimension", TagID = 0xA003, Type = EIFDType.SHORT, Count = "1" };

        /// <summary>
        /// MakerNote and UserComment are the only entries placed under "/ifd/exif", and both are
        /// UNDEFINED with any count.
        /// </summary>
        public static PMD MakerNote = new PMD() { Description = "Manufacturer notes", FieldName = "MakerNote", TagID = 0x927C, Type = EIFDType.UNDEFINED, Count = "Any", QueryPath = "/ifd/exif" };
        public static PMD UserComment = new PMD() { Description = "User comments", FieldName = "UserComment", TagID = 0x9286, Type = EIFDType.UNDEFINED, Count = "Any", QueryPath = "/ifd/exif" };
        /// <summary>
        /// Fixed ASCII counts such as this 13, and the 33 for ImageUniqueID, include the
        /// terminating NUL.
        /// </summary>
        public static PMD RelatedSoundFile = new PMD() { Description = "Related audio file", FieldName = "RelatedSoundFile", TagID = 0xA004, Type = EIFDType.ASCII, Count = "13" };
        public static PMD DateTimeOriginal = new PMD() { Description = "Date and time of original data generation", FieldName = "DateTimeOriginal", TagID = 0x9003, Type = EIFDType.ASCII, Count = "20" };
        public static PMD DateTimeDigitized = new PMD() { Description = "Date and time of digital data generation", FieldName = "DateTimeDigitized", TagID = 0x9004, Type = EIFDType.ASCII, Count = "20" };
        public static PMD SubSecTime = new PMD() { Description = "DateTime subseconds", FieldName = "SubSecTime", TagID = 0x9290, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD SubSecTimeOriginal = new PMD() { Description = "DateTimeOriginal subseconds", FieldName = "SubSecTimeOriginal", TagID = 0x9291, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD SubSecTimeDigitized = new PMD() { Description = "DateTimeDigitized subseconds", FieldName = "SubSecTimeDigitized", TagID = 0x9292, Type = EIFDType.ASCII, Count = "Any" };

        public static PMD ImageUniqueID = new PMD() { Description = "Unique image ID", FieldName = "ImageUniqueID", TagID = 0xA420, Type = EIFDType.ASCII, Count = "33" };

        /// <summary>
        /// These four are created as PMDSystem but stored in PMD-typed fields, so code sees the PMD
        /// type unless it checks the runtime type. All four use QueryPath "/ifd".
        /// </summary>
        public static PMD Author = new PMDSystem() { Description = "Author", FieldName = "Author", TagID = 0x9C9D, Type = EIFDType.UNDEFINED, Count = "Any", QueryPath = "/ifd" };
        /// <summary>
        /// The field name and description here end with a space, as do Rating's below, so a lookup
        /// by FieldName must include that space.
        /// </summary>
        public static PMD SimpleRating = new PMDSystem() { Description = "Simple Rating ", FieldName = "SimpleRating ", TagID = 0x4746, Type = EIFDType.SHORT, Count = "1", QueryPath = "/ifd" };
        public static PMD Rating = new PMDSystem() { Description = "Rating ", FieldName = "Rating ", TagID = 0x4749, Type = EIFDType.SHORT, Count = "1", QueryPath = "/ifd" };
        public static PMD Keywords = new PMDSystem() { Description = "Keywords", FieldName = "Keywords", TagID = 0x9C9E, Type = EIFDType.BYTE, Count = "Any", QueryPath = "/ifd" };

        /// <summary>
        /// ShutterSpeedValue, BrightnessValue and ExposureBiasValue below are the SRATIONAL
        /// entries. They are signed, so the unsigned packing of CreateUnsignedRational does not fit
        /// them.
        /// </summary>
        public static PMD ExposureTime = new PMD() { Description = "Exposure time", FieldName = "ExposureTime", TagID = 0x829A, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD FNumber = new PMD() { Description = "F number", FieldName = "FNumber", TagID = 0x829D, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD ExposureProgram = new PMD() { Description = "Exposure program", FieldName = "ExposureProgram", TagID = 0x8822, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SpectralSensitivity = new PMD() { Description = "Spectral sensitivity", FieldName = "SpectralSensitivity", TagID = 0x8824, Type = EIFDType.ASCII, Count = "Any" };
        public static PMD ISOSpeedRatings = new PMD() { Description = "ISO speed rating", FieldName = "ISOSpeedRatings", TagID = 0x8827, Type = EIFDType.SHORT, Count = "Any" };
        public static PMD OECF = new PMD() { Description = "Optoelectric conversion factor", FieldName = "OECF", TagID = 0x8828, Type = EIFDType.UNDEFINED, Count = "Any" };
        public static PMD ShutterSpeedValue = new PMD() { Description = "Shutter speed", FieldName = "ShutterSpeedValue", TagID = 0x9201, Type = EIFDType.SRATIONAL, Count = "1" };
        public static PMD ApertureValue = new PMD() { Description = "Aperture", FieldName = "ApertureValue", TagID = 0x9202, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD BrightnessValue = new PMD() { Description = "Brightness", FieldName = "BrightnessValue", TagID = 0x9203, Type = EIFDType.SRATIONAL, Count = "1" };
        public static PMD ExposureBiasValue = new PMD() { Description = "Exposure bias", FieldName = "ExposureBiasValue", TagID = 0x9204, Type = EIFDType.SRATIONAL, Count = "1" };
        public static PMD MaxApertureValue = new PMD() { Description = "Maximum lens aperture", FieldName = "MaxApertureValue", TagID = 0x9205, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD SubjectDistance = new PMD() { Description = "Subject distance", FieldName = "SubjectDistance", TagID = 0x9206, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD MeteringMode = new PMD() { Description = "Metering mode", FieldName = "MeteringMode", TagID = 0x9207, Type = EIFDType.SHORT, Count = "1" };
        public static PMD LightSource = new PMD() { Description = "Light source", FieldName = "LightSource", TagID = 0x9208, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Flash = new PMD() { Description = "Flash", FieldName = "Flash", TagID = 0x9209, Type = EIFDType.SHORT, Count = "1" };
        public static PMD FocalLength = new PMD() { Description = "Lens focal length", FieldName = "FocalLength", TagID = 0x920A, Type = EIFDType.RATIONAL, Count = "1" };
        /// <summary>
        /// The count "2or3or4" reads as two, three or four SHORT values, unlike SubjectLocation
        /// below with exactly 2.
        /// </summary>
        public static PMD SubjectArea = new PMD() { Description = "Subject area", FieldName = "SubjectArea", TagID = 0x9214, Type = EIFDType.SHORT, Count = "2or3or4" };
        public static PMD FlashEnergy = new PMD() { Description = "Flash energy", FieldName = "FlashEnergy", TagID = 0xA20B, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD SpatialFrequencyResponse = new PMD() { Description = "Spatial frequency response", FieldName = "SpatialFrequencyResponse", TagID = 0xA20C, Type = EIFDType.UNDEFINED, Count = "Any" };
        /// <summary>
        /// This pair holds the pixels-per-centimetre values CreateUnsignedRationalCentiFromMicron
        /// builds, matching the CM member of FocalPlaneResolutionUnitEnum.
        /// </summary>
        public static PMD FocalPlaneXResolution = new PMD() { Description = "Focal plane X resolution", FieldName = "FocalPlaneXResolution", TagID = 0xA20E, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD FocalPlaneYResolution = new PMD() { Description = "Focal plane Y resolution", FieldName = "FocalPlaneYResolution", TagID = 0xA20F, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD FocalPlaneResolutionUnit = new PMD() { Description = "Focal plane resolution unit", FieldName = "FocalPlaneResolutionUnit", TagID = 0xA210, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SubjectLocation = new PMD() { Description = "Subject location", FieldName = "SubjectLocation", TagID = 0xA214, Type = EIFDType.SHORT, Count = "2" };
        public static PMD ExposureIndex = new PMD() { Description = "Exposure index", FieldName = "ExposureIndex", TagID = 0xA215, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD SensingMethod = new PMD() { Description = "Sensing method", FieldName = "SensingMethod", TagID = 0xA217, Type = EIFDType.SHORT, Count = "1" };
        /// <summary>
        /// FileSource and SceneType are UNDEFINED with a count of 1, a single raw byte each.
        /// </summary>
        public static PMD FileSource = new PMD() { Description = "File source", FieldName = "FileSource", TagID = 0xA300, Type = EIFDType.UNDEFINED, Count = "1" };
        public static PMD SceneType = new PMD() { Description = "Scene type", FieldName = "SceneType", TagID = 0xA301, Type = EIFDType.UNDEFINED, Count = "1" };
        public static PMD CFAPattern = new PMD() { Description = "CFA pattern", FieldName = "CFAPattern", TagID = 0xA302, Type = EIFDType.UNDEFINED, Count = "Any" };
        public static PMD CustomRendered = new PMD() { Description = "Custom image processing", FieldName = "CustomRendered", TagID = 0xA401, Type = EIFDType.SHORT, Count = "1" };
        public static PMD ExposureMode = new PMD() { Description = "Exposure mode", FieldName = "ExposureMode", TagID = 0xA402, Type = EIFDType.SHORT, Count = "1" };
        public static PMD WhiteBalance = new PMD() { Description = "White balance", FieldName = "WhiteBalance", TagID = 0xA403, Type = EIFDType.SHORT, Count = "1" };
        public static PMD DigitalZoomRatio = new PMD() { Description = "Digital zoom ratio", FieldName = "DigitalZoomRatio", TagID = 0xA404, Type = EIFDType.RATIONAL, Count = "1" };
        public static PMD FocalLengthIn35mmFilm = new PMD() { Description = "Focal length in 35mm film", FieldName = "FocalLengthIn35mmFilm", TagID = 0xA405, Type = EIFDType.SHORT, Count = "1" };
        public static PMD SceneCaptureType = new PMD() { Description = "Scene capture type", FieldName = "SceneCaptureType", TagID = 0xA406, Type = EIFDType.SHORT, Count = "1" };
        public static PMD GainControl = new PMD() { Description = "Gain control", FieldName = "GainControl", TagID = 0xA407, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Contrast = new PMD() { Description = "Contrast", FieldName = "Contrast", TagID = 0xA408, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Saturation = new PMD() { Description = "Saturation", FieldName = "Saturation", TagID = 0xA409, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Sharpness = new PMD() { Description = "Sharpness", FieldName = "Sharpness", TagID = 0xA40A, Type = EIFDType.SHORT, Count = "1" };
        public static PMD DeviceSettingDescription = new PMD() { Description = "Device settings description", FieldName = "DeviceSettingDescription", TagID = 0xA40B, Type = EIFDType.UNDEFINED, Count = "Any" };
        public static PMD SubjectDistanceRange = new PMD() { Description = "Subject distance range", FieldName = "SubjectDistanceRange", TagID = 0xA40C, Type = EIFDType.SHORT, Count = "1" };
        public static PMD Predictor = new PMD() { Description = "Predictor", FieldName = "Predictor", TagID = 0x13D, Type = EIFDType.SHORT, Count = "1" };

        /// <summary>
        /// Packs a rational as (denominator &lt;&lt; 32) + numerator. The numerator fits in 32
        /// bits, so nothing carries into the denominator. For 150/1000 the result is 1000 ×
        /// 4294967296 + 150 = 4294967296150. A zero denominator is packed as given.
        /// </summary>
        [SuppressMessage("Design", "CA1021:引数をジェネリック型にする", Justification = "<保留中>")]
        public static ulong CreateUnsignedRational(uint numerator, uint denominator)
        {
            return (((ulong)denominator) << 32) + numerator;
        }

        /// <summary>
        /// Expresses a millisecond count as seconds over 1000, so 150 ms packs as 150/1000 and
        /// ParseUnsignedRational returns 0.15. The fraction is not reduced, so 1000 ms stays
        /// 1000/1000.
        /// </summary>
        public static ulong CreateUnsignedRationalFromMilliSeconds(UInt32 time_ms)
        {
            uint numerator = time_ms;
            uint denominator = 1000;
            return Exif.CreateUnsignedRational(numerator, denominator);
        }

        /// <summary>
        /// Reverses CreateUnsignedRational: the low 32 bits are the numerator and the high 32 the
        /// denominator, divided in decimal, so 4294967296150 gives 150 / 1000 = 0.15. A packed
        /// denominator of 0 makes the decimal division throw DivideByZeroException.
        /// </summary>
        public static decimal ParseUnsignedRational(ulong val)
        {
            ulong numerator = val & 0xffffffff;
            ulong denominator = (val & 0xffffffff00000000) >> 32;
            return (decimal)numerator / (decimal)denominator;
        }

        /// <summary>
        /// Builds the 19-character date text for the EXIF date tags, with no terminator and 24-hour
        /// hours. In a .NET custom format each ':' is the current culture's time separator, and the
        /// year and month come from that culture's calendar, so the output depends on the current
        /// culture.
        /// </summary>
        [SuppressMessage("Globalization", "CA1304:System.Object.ToString() の呼び出しを解除します。", Justification = "<保留中>")]
        [SuppressMessage("Globalization", "CA1307:文字列比較で 'StringComparison' を指定します。", Justification = "<保留中>")]
        public static string CreateTimeStamp(DateTime dateTime)
        {
            return dateTime.ToString("yyyy:MM:dd HH:mm:ss");
        }

        /// <summary>
        /// A pixel size in micrometres becomes the pixels per centimetre that the focal plane
        /// resolution tags hold: 10000000 over the size in nanometres, so 6.5 µm becomes
        /// 10000000/6500 = 1538.46. The cast drops any fraction of a nanometre, and a size below
        /// 0.001 µm gives a zero denominator. The decimal-to-uint conversion throws
        /// OverflowException for inputs of -0.001 or less and above about 4,294,967 µm. The
        /// packed ulong is returned boxed as object.
        /// </summary>
        public static object CreateUnsignedRationalCentiFromMicron(decimal val_um)
        {
            uint numerator = 10000000;
            uint denominator = (uint)(val_um * 1000);
            return Exif.CreateUnsignedRational(numerator, denominator);
        }

        /// <summary>
        /// Values of the FocalPlaneResolutionUnit tag; 3 is centimetres.
        /// </summary>
        public enum FocalPlaneResolutionUnitEnum { CM = 3 }
    }
}
