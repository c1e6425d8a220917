/*
 * Duration strings go through XmlConvert both ways, and the Try form wraps the parsing call so a
 * malformed string gives false and TimeSpan.Zero instead of an exception. Message objects are
 * written and read with a new XmlSerializer for the given type on each call, over in-memory string
 * writers and readers.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.IRobotService
{
    /// <summary>
    /// Conversions for the SiLA messages: xs:duration strings and XML documents of the message
    /// types. Written from its callers in 020 and 044.
    /// </summary>
    public static class Util
    {
        public static string ConvertToDuraionString(TimeSpan duration)
        {
            // For example, 90 seconds gives "PT1M30S".
            return XmlConvert.ToString(duration);
        }

        public static TimeSpan ConvertFromDurationString(string duration)
        {
            return XmlConvert.ToTimeSpan(duration);
        }

        public static bool TryConvertFromDurationString(string duration, out TimeSpan result)
        {
            try
            {
                result = ConvertFromDurationString(duration);
                return true;
            }
            catch (Exception)
            {
                // Every exception type is caught, so result is always assigned.
                result = TimeSpan.Zero;
                return false;
            }
        }

        public static object DeserializeXML(string xml, Type type)
        {
            using (var reader = new StringReader(xml))
            {
                // The result is typed object, so callers cast it to the type they passed.
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        public static string GetXMLSelializedString(Type type, object obj)
        {
            using (var writer = new StringWriter())
            {
                // A StringWriter reports UTF-16, so the XML declaration names that encoding.
                new XmlSerializer(type).Serialize(writer, obj);
                return writer.ToString();
            }
        }
    }
}
