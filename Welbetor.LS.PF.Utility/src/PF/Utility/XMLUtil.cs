/*
 * Loads an XML schema file into a schema set, and writes LINQ to XML trees as UTF-8, indented text
 * with an XML declaration, either to a file or to a string. The three static methods share no
 * state. Each serializer builds its own writer settings and disposes its writer before the output
 * is used.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Welbetor.LS.PF.Utility
{
    public class XMLUtil
    {
        /// <summary>
        /// A missing schema file gives null, not an exception.
        /// </summary>
        public static XmlSchemaSet GetXmlSchemaSet(string path, string ns_uri)
        {
            if (File.Exists(path) == false)
            {
                return null;
            }
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
                // Add reads and compiles the schema while the file is still open, so the set stays
                // usable after the using closes the stream; a malformed schema throws here instead
                // of giving null.
                xmlSchemaSet.Add(ns_uri, new XmlTextReader(fileStream));

                return xmlSchemaSet;
            }
        }

        /// <summary>
        /// XML serialize (UTF-8, indented, with declaration)
        /// </summary>
        public static void SerializeXML(string path, XDocument target)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;

            // FileMode.Create replaces an existing file, truncating it first.
            using (var fs = new FileStream(path, FileMode.Create))
            using (var writer = XmlWriter.Create(fs, settings))
            {
                // Leaving the inner using disposes the writer, which flushes it before the file
                // stream closes.
                target.Save(writer);
            }
        }

        /// <summary>
        /// XMLでシリアライズする
        /// </summary>
        /// <param name="target">保存したいXElement</param>
        /// <returns>文字列化されたXML</returns>
        public static string SerializeXML(XElement target)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;
            string ret = null;

            using (var sw = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(sw, settings))
                {
                    target.Save(writer);
                }
                // The writer is disposed first so its buffer is flushed before the stream is read.
                sw.Seek(0, SeekOrigin.Begin);
                using (var sr = new StreamReader(sw))
                {
                    // StreamReader detects the byte order mark that the UTF-8 writer put first and
                    // drops it, so the string starts at the declaration.
                    ret = sr.ReadToEnd();
                }
            }
            return ret;
        }
    }
}
