using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Welbetor.LS.CVPP.CVPPUtil
{
    /// <summary>
    /// The XML helpers the CVPP schema classes call.
    /// </summary>
    public class XMLUtil
    {
        /// <summary>
        /// A missing schema file gives null.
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
                xmlSchemaSet.Add(ns_uri, new XmlTextReader(fileStream));
                return xmlSchemaSet;
            }
        }

        /// <summary>
        /// XML serialize: UTF-8 with declaration, indented.
        /// </summary>
        public static void SerializeXML(string path, XElement target)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;

            using (var fs = new FileStream(path, FileMode.Create))
            using (var writer = XmlWriter.Create(fs, settings))
            {
                target.Save(writer);
            }
        }
    }
}
