/*
 * Shared date and time format patterns. Separators are quoted so they stay literal under any
 * culture, and FileNameFormat has no separators so it can be used in file names.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class CV1000DateFormat
    {
        public CV1000DateFormat()
        {
        }

        public static readonly string DateFormat = @"yyyy'-'MM'-'dd";
        public static readonly string TimeFormat = @"HH':'mm':'ss'.'fffzzz";
        public static readonly string TimeFormatShort = @"HH':'mm':'ss";
        public static readonly string DateTimeFormat = DateFormat + @"'T'" + TimeFormat;
        public static readonly string DateTimeFormatShort = DateFormat + @"'T'" + TimeFormatShort;
        public static readonly string FileNameFormat = @"yyyyMMdd'T'HHmmss";
    }
}
