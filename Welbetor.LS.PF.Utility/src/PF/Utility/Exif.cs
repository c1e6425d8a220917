/*
 * Packs and unpacks Exif unsigned rationals, formats Exif date strings, and holds a catalogue of
 * public static PMD descriptors, one per TIFF or Exif tag, each giving a description, field name,
 * tag number, IFD data type, count string and sometimes a query path. A rational is packed into
 * one ulong with the denominator in the high 32 bits and the numerator in the low 32 bits. The
 * Create helpers build that form from milliseconds or from micron pixel sizes, and
 * ParseUnsignedRational turns it back into a decimal. The helpers hold no state and read none of
 * the descriptors. The descriptors are created by static initializers when the class is first
 * used. They are plain public fields, not readonly, so one instance is shared by every caller and
 * any change to it is seen everywhere.
 */
using System;
using System.IO;
using System.Windows.Media;

namespace Welbetor.LS.PF.Utility
{
    ///====================================================================
    /// Exif
    ///--------------------------------------------------------------------
    public class Exif
    {
        /// <summary>
        /// 符号なし Long タイプからラショナルタイプへの変換（64bits 整数）
        /// </summary>
        /// <param name="numerator">分子の値</param>
        /// <param name="denominator">分母の値</param>
        /// <returns>符号なし Rational タイプの値</returns>
        public static ulong CreateUnsignedRational(uint numerator, uint denominator)
        {
            // The denominator goes in the high 32 bits and the numerator in the low 32 bits, and
            // ParseUnsignedRational reads them back in that order. For 1500/1000 the result is
            // 0x000003E8_000005DC.
            return ((ulong)denominator << 32) + (ulong)numerator;
        }

        /// <summary>
        /// ミリ秒から符号なし Long タイプの値に変換
        /// </summary>
        /// <param name="time_ms">ミリ秒</param>
        /// <returns>符号なし Long タイプの値</returns>
        public static ulong CreateUnsignedRationalFromMilliSeconds(uint time_ms)
        {
            // The value is kept as milliseconds over 1000, so 1500 ms becomes the rational
            // 1500/1000, which reads back as 1.5 seconds.
            uint numerator = time_ms;
            // A fixed denominator of 1000 limits the value to whole milliseconds. Because
            // numerator and denominator are packed into separate halves, any time_ms up to
            // uint.MaxValue fits without overflow.
            uint denominator = 1000;
            // The denominator here is never zero, so ParseUnsignedRational on this result cannot
            // throw. For example, 250 ms packs as 250/1000 and reads back as 0.25.
            return CreateUnsignedRational(numerator, denominator);
        }

        /// <summary>
        /// ラショナル数から小数への変換
        /// </summary>
        /// <param name="val">ラショナル数</param>
        /// <returns>小数</returns>
        public static decimal ParseUnsignedRational(ulong val)
        {
            // The low 32 bits are divided by the high 32 bits. A packed value with a zero high
            // half divides by zero and throws DivideByZeroException.
            return ((decimal)(val & (uint)0x00000000FFFFFFFF)) / (decimal)((val & (ulong)0xFFFFFFFF00000000) >> 32);
        }

        /// <summary>
        /// タイムスタンプを作成
        /// </summary>
        public static string CreateTimeStamp(DateTime dateTime)
        {
            // HH gives a 24-hour clock. The result is always 19 characters, so with the
            // terminating NUL it fits the Count of "20" declared for the DateTime tags.
            return (dateTime.ToString("yyyy:MM:dd HH:mm:ss"));
        }

        /// <summary>
        /// um 単位の画素サイズを符号なし Long タイプの 1 cm あたりの画素数に変換
        /// </summary>
        public static object CreateUnsignedRationalCentiFromMicron(decimal val_um)
        {
            // The focal plane resolution tags hold pixels per centimetre, so the value is
            // 10000000 over the size in nanometres, and any fraction of a nanometre is truncated.
            // For example, 12.34 um becomes 10000000/12340. A negative value, or one whose
            // nanometres exceed uint.MaxValue, makes the decimal-to-uint cast throw
            // OverflowException. The packed ulong is returned boxed as object.
            uint numerator = 10000000;
            // The decimal-to-uint cast truncates toward zero, so 5.4321 um gives 5432.1 and then
            // 5432. Any size below 0.001 um truncates to 0. That packs a zero denominator, which
            // ParseUnsignedRational then rejects with DivideByZeroException.
            uint denominator = (uint)(val_um * 1000);
            // Because the return type is object, a caller must unbox the result as ulong. Unboxing
            // it as uint or long throws InvalidCastException.
            return CreateUnsignedRational(numerator, denominator);
        }
        //----------------------------------------------------------

        //----------------------------------------------------------
        // field of exif metadata:Image Data Structure
        //----------------------------------------------------------
        public static PMD ImageWidth = new PMD
        {
            Description = "Image width",
            FieldName = "ImageWidth",
            TagID = 0x0100,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// Field names follow the TIFF tag names, so ImageLength is the image height and pairs with
        /// ImageWidth above.
        /// </summary>
        public static PMD ImageLength = new PMD
        {
            Description = "Image height",
            FieldName = "ImageLength",
            TagID = 0x0101,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// A count of 3 gives one bits value per component, so this entry assumes a three-component
        /// image, the number SamplesPerPixel would then carry.
        /// </summary>
        public static PMD BitsPerSample = new PMD
        {
            Description = "Number of bits per component",
            FieldName = "BitsPerSample",
            TagID = 0x0102,
            Type = EIFDType.SHORT,
            Count = "3",
        };

        public static PMD Compression = new PMD()
        {
            Description = "Compression scheme",
            FieldName = "Compression",
            TagID = 0x0103,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        public static PMD PhotometricInterpretation = new PMD()
        {
            Description = "Pixel composition",
            FieldName = "PhotometricInterpretation",
            TagID = 0x0106,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        public static PMD Orientation = new PMD()
        {
            Description = "Orientation of image",
            FieldName = "Orientation",
            TagID = 0x0112,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        public static PMD SamplesPerPixel = new PMD()
        {
            Description = "Number of components",
            FieldName = "SamplesPerPixel",
            TagID = 0x0115,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// This is a single SHORT that tells whether components are stored interleaved or in
        /// separate planes.
        /// </summary>
        public static PMD PlanarConfiguration = new PMD()
        {
            Description = "Image data arrangement",
            FieldName = "PlanarConfiguration",
            TagID = 0x011C,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// Count 2 holds the horizontal and vertical subsampling factors as two SHORTs.
        /// </summary>
        public static PMD YCbCrSubSampling = new PMD()
        {
            Description = "Subsampling ratio of Y to C",
            FieldName = "YCbCrSubSampling",
            TagID = 0x0212,
            Type = EIFDType.SHORT,
            Count = "2",
        };

        public static PMD YCbCrPositioning = new PMD()
        {
            Description = "Y and C positioning",
            FieldName = "YCbCrPositioning",
            TagID = 0x0213,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// RATIONAL is a pair of unsigned 32-bit values, the same pair that CreateUnsignedRational
        /// packs into one ulong. For example, 72 per unit would be 72/1.
        /// </summary>
        public static PMD XResolution = new PMD()
        {
            Description = "Image resolution in width direction",
            FieldName = "XResolution",
            TagID = 0x011A,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };

        public static PMD YResolution = new PMD()
        {
            Description = "Image resolution in height direction",
            FieldName = "YResolution",
            TagID = 0x011B,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };

        /// <summary>
        /// XResolution and YResolution are read in the unit this entry gives, so neither has a
        /// meaning without it.
        /// </summary>
        public static PMD ResolutionUnit = new PMD()
        {
            Description = "Unit of X and Y resolution",
            FieldName = "ResolutionUnit",
            TagID = 0x0128,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// Count is a string rather than a number, which lets entries such as this one carry
        /// non-numeric counts like "*S", "Any" or "2or3or4".
        /// </summary>
        public static PMD StripOffsets = new PMD()
        {
            Description = "Image data location",
            FieldName = "StripOffsets",
            TagID = 0x0111,
            Type = EIFDType.SHORT,
            Count = "*S",
        };

        public static PMD RowsPerStrip = new PMD()
        {
            Description = "Number of rows per strip",
            FieldName = "RowsPerStrip",
            TagID = 0x0116,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        /// <summary>
        /// This pairs with StripOffsets above, giving one byte count for each strip offset.
        /// </summary>
        public static PMD StripByteCounts = new PMD()
        {
            Description = "Bytes per compressed strip",
            FieldName = "StripByteCounts",
            TagID = 0x0117,
            Type = EIFDType.SHORT,
            Count = "*S",
        };

        /// <summary>
        /// LONG is a 32-bit unsigned value, unlike the 16-bit SHORT entries above. The offset given
        /// here pairs with the length in JPEGInterchangeFormatLength below.
        /// </summary>
        public static PMD JPEGInterchangeFormat = new PMD()
        {
            Description = "Offset to JPEG SOI",
            FieldName = "JPEGInterchangeFormat",
            TagID = 0x0201,
            Type = EIFDType.LONG,
            Count = "1",
        };

        public static PMD JPEGInterchangeFormatLength = new PMD()
        {
            Description = "Bytes of JPEG data",
            FieldName = "JPEGInterchangeFormatLength",
            TagID = 0x0202,
            Type = EIFDType.LONG,
            Count = "1",
        };

        public static PMD TransferFunction = new PMD()
        {
            Description = "Transfer function",
            FieldName = "TransferFunction",
            TagID = 0x012D,
            Type = EIFDType.SHORT,
            Count = "",
        };

        /// <summary>
        /// Count 2 is the x and y chromaticity of the white point. PrimaryChromaticities below uses
        /// 6, an x and y pair for each of three primaries.
        /// </summary>
        public static PMD WhitePoint = new PMD()
        {
            Description = "White point chromaticity",
            FieldName = "WhitePoint",
            TagID = 0x013E,
            Type = EIFDType.RATIONAL,
            Count = "2",
        };

        public static PMD PrimaryChromaticities = new PMD()
        {
            Description = "Chromaticities of primaries",
            FieldName = "PrimaryChromaticities",
            TagID = 0x013F,
            Type = EIFDType.RATIONAL,
            Count = "6",
        };

        /// <summary>
        /// Count 3 holds three rational coefficients, one per row of the conversion from the
        /// primary colours to luma and chroma.
        /// </summary>
        public static PMD YCbCrCoefficients = new PMD()
        {
            Description = "Color space transformation matrix coefficients",
            FieldName = "YCbCrCoefficients",
            TagID = 0x0211,
            Type = EIFDType.RATIONAL,
            Count = "3",
        };

        /// <summary>
        /// Count 6 holds a black and a white reference value for each of three components.
        /// </summary>
        public static PMD ReferenceBlackWhite = new PMD()
        {
            Description = "Pair of black and white reference values",
            FieldName = "ReferenceBlackWhite",
            TagID = 0x0214,
            Type = EIFDType.RATIONAL,
            Count = "6",
        };

        /// <summary>
        /// Inside Exif, the name DateTime in an expression binds to this PMD field. So members of
        /// the system type must be written as System.DateTime, for example System.DateTime.Now. In
        /// a type position, such as the parameter of CreateTimeStamp, the name still resolves to
        /// System.DateTime.
        /// </summary>
        public static PMD DateTime = new PMD()
        {
            Description = "File change date and time",
            FieldName = "DateTime",
            TagID = 0x0132,
            Type = EIFDType.ASCII,
            Count = "20",
        };

        /// <summary>
        /// The ASCII type with a count of "Any" means the title has no fixed length.
        /// </summary>
        public static PMD ImageDescription = new PMD()
        {
            Description = "Image Title",
            FieldName = "ImageDescription",
            TagID = 0x010E,
            Type = EIFDType.ASCII,
            Count = "Any",
        };

        /// <summary>
        /// Only some entries set QueryPath. The rest keep whatever default PMD gives.
        /// </summary>
        public static PMD ImageSubject = new PMD()
        {
            Description = "Subject",
            FieldName = "ImageSubject",
            TagID = 0x9C9F,
            Type = EIFDType.BYTE,
            Count = "Any",
            QueryPath = "/ifd"
        };

        ///====================================================================
        /// 以下 PF で使用しない exif プロパティ
        ///--------------------------------------------------------------------

        public static PMD SampleFormat = new PMD()
        {
            Description = "Image format",
            FieldName = "SAMPLEFORMAT",
            TagID = 0x0153,
            Type = EIFDType.SHORT,
            Count = "1",
        };

        public static PMD Make = new PMD()
        {
            Description = "Image input equipment manufacturer",
            FieldName = "Make",
            TagID = 0x010F,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        public static PMD Model = new PMD()
        {
            Description = "Image input equipment model",
            FieldName = "Model",
            TagID = 0x0110,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        public static PMD Software = new PMD()
        {
            Description = "Software used",
            FieldName = "Software",
            TagID = 0x0131,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        public static PMD Artist = new PMD()
        {
            Description = "Person who created the image",
            FieldName = "Artist",
            TagID = 0x013B,
            Type = EIFDType.ASCII,
            Count = "Any",
            QueryPath = "/ifd"
        };
        public static PMD Copyright = new PMD()
        {
            Description = "Copyright holder",
            FieldName = "Copyright",
            TagID = 0x8298,
            Type = EIFDType.ASCII,
            Count = "Any",
        };

        ///====================================================================
        /// 
        /// field of exif metadata:Other Tag
        /// 
        ///--------------------------------------------------------------------
        public static PMD ExifVersion = new PMD()
        {
            Description = "Exif version",
            FieldName = "ExifVersion",
            TagID = 0x9000,
            Type = EIFDType.UNDEFINED,
            Count = "4",
        };
        /// <summary>
        /// Like ExifVersion, this is four UNDEFINED bytes holding a version written as four ASCII
        /// digits.
        /// </summary>
        public static PMD FlashpixVersion = new PMD()
        {
            Description = "Supported Flashpix version",
            FieldName = "FlashpixVersion",
            TagID = 0xA000,
            Type = EIFDType.UNDEFINED,
            Count = "4",
        };
        /// <summary>
        /// ColorSpace is the only entry with the deeper path "/ifd/exif/subifd". MakerNote and
        /// UserComment use "/ifd/exif", and most other Exif-IFD entries, such as PixelXDimension,
        /// set no path.
        /// </summary>
        public static PMD ColorSpace = new PMD()
        {
            Description = "Color space information",
            FieldName = "ColorSpace",
            TagID = 0xA001,
            Type = EIFDType.SHORT,
            Count = "1",
            QueryPath = "/ifd/exif/subifd"
        };
        /// <summary>
        /// Count 4 gives one byte for each component slot, read in the order the components are
        /// stored.
        /// </summary>
        public static PMD ComponentsConfiguration = new PMD()
        {
            Description = "Meaning of each component",
            FieldName = "ComponentsConfiguration",
            TagID = 0x9101,
            Type = EIFDType.UNDEFINED,
            Count = "4",
        };
        /// <summary>
        /// Being RATIONAL, this value can be packed with CreateUnsignedRational, for example 4/1.
        /// </summary>
        public static PMD CompressedBitsPerPixel = new PMD()
        {
            Description = "Image compression mode",
            FieldName = "CompressedBitsPerPixel",
            TagID = 0x9102,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD PixelXDimension = new PMD()
        {
            Description = "Valid image width",
            FieldName = "PixelXDimension",
            TagID = 0xA002,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD PixelYDimension = new PMD()
        {
            Description = "Valid image height",
            FieldName = "PixelYDimension",
            TagID = 0xA003,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        /// <summary>
        /// UNDEFINED with a count of "Any" is raw bytes of no fixed length, laid out as the camera
        /// maker chooses.
        /// </summary>
        public static PMD MakerNote = new PMD()
        {
            Description = "Manufacturer notes",
            FieldName = "MakerNote",
            TagID = 0x927C,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
            QueryPath = "/ifd/exif"
        };
        /// <summary>
        /// In the Exif standard, a UserComment begins with an 8-byte character-code header before
        /// the text. That is why it is UNDEFINED rather than ASCII.
        /// </summary>
        public static PMD UserComment = new PMD()
        {
            Description = "User comments",
            FieldName = "UserComment",
            TagID = 0x9286,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
            QueryPath = "/ifd/exif"
        };
        /// <summary>
        /// Count 13 fits a 12-character file name plus the terminating NUL.
        /// </summary>
        public static PMD RelatedSoundFile = new PMD()
        {
            Description = "Related audio file",
            FieldName = "RelatedSoundFile",
            TagID = 0xA004,
            Type = EIFDType.ASCII,
            Count = "13",
        };
        /// <summary>
        /// This has the same 20-byte count as DateTime, so the 19-character string from
        /// CreateTimeStamp plus its NUL fits here too.
        /// </summary>
        public static PMD DateTimeOriginal = new PMD()
        {
            Description = "Date and time of original data generation",
            FieldName = "DateTimeOriginal",
            TagID = 0x9003,
            Type = EIFDType.ASCII,
            Count = "20",
        };
        /// <summary>
        /// This shares the CreateTimeStamp format and the 20-byte count with DateTimeOriginal.
        /// </summary>
        public static PMD DateTimeDigitized = new PMD()
        {
            Description = "Date and time of digital data generation",
            FieldName = "DateTimeDigitized",
            TagID = 0x9004,
            Type = EIFDType.ASCII,
            Count = "20",
        };
        /// <summary>
        /// CreateTimeStamp writes whole seconds only. Any fractional second has to go into this
        /// entry or its two siblings below, as ASCII digits.
        /// </summary>
        public static PMD SubSecTime = new PMD()
        {
            Description = "DateTime subseconds",
            FieldName = "SubSecTime",
            TagID = 0x9290,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        public static PMD SubSecTimeOriginal = new PMD()
        {
            Description = "DateTimeOriginal subseconds",
            FieldName = "SubSecTimeOriginal",
            TagID = 0x9291,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        public static PMD SubSecTimeDigitized = new PMD()
        {
            Description = "DateTimeDigitized subseconds",
            FieldName = "SubSecTimeDigitized",
            TagID = 0x9292,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        /// <summary>
        /// Count 33 holds a 128-bit ID written as 32 hexadecimal characters plus the terminating
        /// NUL.
        /// </summary>
        public static PMD ImageUniqueID = new PMD()
        {
            Description = "Unique image ID",
            FieldName = "ImageUniqueID",
            TagID = 0xA420,
            Type = EIFDType.ASCII,
            Count = "33",
        };

        //----------------------------------------------------------
        // 分類丌明  
        //----------------------------------------------------------
        public static PMD Author = new PMDSystem()
        {
            Description = "Author",                 // 著者
            FieldName = "Author",
            TagID = 0x9C9D,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
            QueryPath = "/ifd"
        };
        /// <summary>
        /// These entries are created as PMDSystem but are exposed through fields of type PMD.
        /// </summary>
        public static PMD SimpleRating = new PMDSystem()
        {
            Description = "Simple Rating ",          // 簡易評価
            FieldName = "SimpleRating ",
            TagID = 0x4746,
            Type = EIFDType.SHORT,
            Count = "1",
            QueryPath = "/ifd"
        };
        /// <summary>
        /// Rating matches SimpleRating: a PMDSystem instance holding one SHORT under "/ifd".
        /// </summary>
        public static PMD Rating = new PMDSystem()
        {
            Description = "Rating ",                // 評価
            FieldName = "Rating ",
            TagID = 0x4749,
            Type = EIFDType.SHORT,
            Count = "1",
            QueryPath = "/ifd"
        };
        /// <summary>
        /// Author, Keywords and ImageSubject use tag numbers 0x9C9D to 0x9C9F. These lie outside
        /// the Exif standard's own list, and all three sit under "/ifd". Keywords and ImageSubject
        /// are BYTE, while Author is UNDEFINED.
        /// </summary>
        public static PMD Keywords = new PMDSystem()
        {
            Description = "Keywords",               // キーワード
            FieldName = "Keywords",
            TagID = 0x9C9E,
            Type = EIFDType.BYTE,
            Count = "Any",
            QueryPath = "/ifd"
        };
        /// <summary>
        /// ExposureTime is in seconds. The milliseconds-over-1000 rational from
        /// CreateUnsignedRationalFromMilliSeconds has exactly this form, so 1500 ms becomes
        /// 1500/1000, which is 1.5 s.
        /// </summary>
        public static PMD ExposureTime = new PMD()
        {
            Description = "Exposure time",
            FieldName = "ExposureTime",
            TagID = 0x829A,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        /// <summary>
        /// An aperture of f/2.8 can be packed as 28/10, which ParseUnsignedRational reads back as
        /// 2.8.
        /// </summary>
        public static PMD FNumber = new PMD()
        {
            Description = "F number",
            FieldName = "FNumber",
            TagID = 0x829D,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD ExposureProgram = new PMD()
        {
            Description = "Exposure program",
            FieldName = "ExposureProgram",
            TagID = 0x8822,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD SpectralSensitivity = new PMD()
        {
            Description = "Spectral sensitivity",
            FieldName = "SpectralSensitivity",
            TagID = 0x8824,
            Type = EIFDType.ASCII,
            Count = "Any",
        };
        /// <summary>
        /// Count "Any" allows one or more SHORT speed values.
        /// </summary>
        public static PMD ISOSpeedRatings = new PMD()
        {
            Description = "ISO speed rating",
            FieldName = "ISOSpeedRatings",
            TagID = 0x8827,
            Type = EIFDType.SHORT,
            Count = "Any",
        };
        public static PMD OECF = new PMD()
        {
            Description = "Optoelectric conversion factor",
            FieldName = "OECF",
            TagID = 0x8828,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
        };
        /// <summary>
        /// SRATIONAL is signed. CreateUnsignedRational takes uint parts, so the helpers here cannot
        /// build the negative values this entry, BrightnessValue and ExposureBiasValue can hold.
        /// </summary>
        public static PMD ShutterSpeedValue = new PMD()
        {
            Description = "Shutter speed",
            FieldName = "ShutterSpeedValue",
            TagID = 0x9201,
            Type = EIFDType.SRATIONAL,
            Count = "1",
        };
        public static PMD ApertureValue = new PMD()
        {
            Description = "Aperture",
            FieldName = "ApertureValue",
            TagID = 0x9202,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD BrightnessValue = new PMD()
        {
            Description = "Brightness",
            FieldName = "BrightnessValue",
            TagID = 0x9203,
            Type = EIFDType.SRATIONAL,
            Count = "1",
        };
        public static PMD ExposureBiasValue = new PMD()
        {
            Description = "Exposure bias",
            FieldName = "ExposureBiasValue",
            TagID = 0x9204,
            Type = EIFDType.SRATIONAL,
            Count = "1",
        };
        public static PMD MaxApertureValue = new PMD()
        {
            Description = "Maximum lens aperture",
            FieldName = "MaxApertureValue",
            TagID = 0x9205,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        /// <summary>
        /// This is an unsigned rational distance, so it can be packed with CreateUnsignedRational
        /// like the other RATIONAL entries.
        /// </summary>
        public static PMD SubjectDistance = new PMD()
        {
            Description = "Subject distance",
            FieldName = "SubjectDistance",
            TagID = 0x9206,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD MeteringMode = new PMD()
        {
            Description = "Metering mode",
            FieldName = "MeteringMode",
            TagID = 0x9207,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD LightSource = new PMD()
        {
            Description = "Light source",
            FieldName = "LightSource",
            TagID = 0x9208,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD Flash = new PMD()
        {
            Description = "Flash",
            FieldName = "Flash",
            TagID = 0x9209,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD FocalLength = new PMD()
        {
            Description = "Lens focal length",
            FieldName = "FocalLength",
            TagID = 0x920A,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        /// <summary>
        /// In the Exif standard, 2 values give a point, 3 give a circle (centre and diameter) and 4
        /// give a rectangle (centre, width and height). That is why this count is a string.
        /// </summary>
        public static PMD SubjectArea = new PMD()
        {
            Description = "Subject area",
            FieldName = "SubjectArea",
            TagID = 0x9214,
            Type = EIFDType.SHORT,
            Count = "2or3or4",
        };
        public static PMD FlashEnergy = new PMD()
        {
            Description = "Flash energy",
            FieldName = "FlashEnergy",
            TagID = 0xA20B,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD SpatialFrequencyResponse = new PMD()
        {
            Description = "Spatial frequency response",
            FieldName = "SpatialFrequencyResponse",
            TagID = 0xA20C,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
        };
        /// <summary>
        /// CreateUnsignedRationalCentiFromMicron produces pixels per centimetre, the form this
        /// entry and FocalPlaneYResolution take. For example, a 12.34 um pixel gives
        /// 10000000/12340.
        /// </summary>
        public static PMD FocalPlaneXResolution = new PMD()
        {
            Description = "Focal plane X resolution",
            FieldName = "FocalPlaneXResolution",
            TagID = 0xA20E,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD FocalPlaneYResolution = new PMD()
        {
            Description = "Focal plane Y resolution",
            FieldName = "FocalPlaneYResolution",
            TagID = 0xA20F,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        /// <summary>
        /// A value built by CreateUnsignedRationalCentiFromMicron is only read correctly when this
        /// unit says centimetres.
        /// </summary>
        public static PMD FocalPlaneResolutionUnit = new PMD()
        {
            Description = "Focal plane resolution unit",
            FieldName = "FocalPlaneResolutionUnit",
            TagID = 0xA210,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        /// <summary>
        /// Count 2 is the x and y pixel position of the subject's centre.
        /// </summary>
        public static PMD SubjectLocation = new PMD()
        {
            Description = "Subject location",
            FieldName = "SubjectLocation",
            TagID = 0xA214,
            Type = EIFDType.SHORT,
            Count = "2",
        };
        public static PMD ExposureIndex = new PMD()
        {
            Description = "Exposure index",
            FieldName = "ExposureIndex",
            TagID = 0xA215,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD SensingMethod = new PMD()
        {
            Description = "Sensing method",
            FieldName = "SensingMethod",
            TagID = 0xA217,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        /// <summary>
        /// Count 1 with UNDEFINED is a single raw byte. SceneType below has the same layout.
        /// </summary>
        public static PMD FileSource = new PMD()
        {
            Description = "File source",
            FieldName = "FileSource",
            TagID = 0xA300,
            Type = EIFDType.UNDEFINED,
            Count = "1",
        };
        public static PMD SceneType = new PMD()
        {
            Description = "Scene type",
            FieldName = "SceneType",
            TagID = 0xA301,
            Type = EIFDType.UNDEFINED,
            Count = "1",
        };
        /// <summary>
        /// The CFA pattern's length depends on the size of the sensor's colour filter repeat, so
        /// its count is "Any".
        /// </summary>
        public static PMD CFAPattern = new PMD()
        {
            Description = "CFA pattern",
            FieldName = "CFAPattern",
            TagID = 0xA302,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
        };
        public static PMD CustomRendered = new PMD()
        {
            Description = "Custom image processing",
            FieldName = "CustomRendered",
            TagID = 0xA401,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD ExposureMode = new PMD()
        {
            Description = "Exposure mode",
            FieldName = "ExposureMode",
            TagID = 0xA402,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD WhiteBalance = new PMD()
        {
            Description = "White balance",
            FieldName = "WhiteBalance",
            TagID = 0xA403,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        /// <summary>
        /// In the Exif standard, a zero numerator here means digital zoom was not used.
        /// </summary>
        public static PMD DigitalZoomRatio = new PMD()
        {
            Description = "Digital zoom ratio",
            FieldName = "DigitalZoomRatio",
            TagID = 0xA404,
            Type = EIFDType.RATIONAL,
            Count = "1",
        };
        public static PMD FocalLengthIn35mmFilm = new PMD()
        {
            Description = "Focal length in 35mm film",
            FieldName = "FocalLengthIn35mmFilm",
            TagID = 0xA405,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD SceneCaptureType = new PMD()
        {
            Description = "Scene capture type",
            FieldName = "SceneCaptureType",
            TagID = 0xA406,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD GainControl = new PMD()
        {
            Description = "Gain control",
            FieldName = "GainControl",
            TagID = 0xA407,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        /// <summary>
        /// Contrast, Saturation and Sharpness are each a single SHORT holding a setting code.
        /// </summary>
        public static PMD Contrast = new PMD()
        {
            Description = "Contrast",
            FieldName = "Contrast",
            TagID = 0xA408,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD Saturation = new PMD()
        {
            Description = "Saturation",
            FieldName = "Saturation",
            TagID = 0xA409,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD Sharpness = new PMD()
        {
            Description = "Sharpness",
            FieldName = "Sharpness",
            TagID = 0xA40A,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        public static PMD DeviceSettingDescription = new PMD()
        {
            Description = "Device settings description",
            FieldName = "DeviceSettingDescription",
            TagID = 0xA40B,
            Type = EIFDType.UNDEFINED,
            Count = "Any",
        };
        /// <summary>
        /// Static initializers run top to bottom the first time Exif is used. No entry refers to
        /// another, so their order has no effect on the values.
        /// </summary>
        public static PMD SubjectDistanceRange = new PMD()
        {
            Description = "Subject distance range",
            FieldName = "SubjectDistanceRange",
            TagID = 0xA40C,
            Type = EIFDType.SHORT,
            Count = "1",
        };
        //---------------------------------------------------------- 
    }
}
