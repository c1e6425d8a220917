using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using System.Xml.XPath;
using System.IO;
using System.Text;

namespace Welbetor.LS.BTS.Portal
{
    /// <summary>
    /// Utility functions related to XML, XPath, XSD
    /// </summary>
    public static class XmlUtil
    {
        /// <summary>
        /// Abbreviation for BTS XML namespace
        /// </summary>
        public const string XMLNS_BTS = "bts";
        /// <summary>
        /// BTS XML namespace
        /// </summary>
        public const string XMLNS_URI = "http://www.welbetor.co.jp/BTS/BTSSchema/1.0";
        /// <summary>
        /// XML namespace for BTS related XML files.
        /// </summary>
        public static readonly XNamespace NS = XMLNS_URI;
        /// <summary>
        /// XML namespace manager
        /// </summary>
        private static XmlNamespaceManager _NS_MGR = new XmlNamespaceManager(new NameTable());
        /// <summary>
        /// Filename of XSD
        /// </summary>
        public static readonly string FILENAME_BTSSCHEMA = @"BTSSchema.xsd";
        /// <summary>
        /// XML Schema of BTS ('bts' namespace)
        /// </summary>
        private static XmlSchemaSet _BTSSchema;
        /// <summary>
        /// XML Attribute for BTS namespace
        /// </summary>
        public static readonly XAttribute XATTRIBUTE_XMLNS_BTS = new XAttribute(XNamespace.Xmlns + XMLNS_BTS, NS);

        static XmlUtil()
        {
            // Registers the "bts" prefix so XPath expressions passed to the helpers below can use
            // names like "bts:Timeline".
            _NS_MGR.AddNamespace(XMLNS_BTS, XMLNS_URI);
        }

        /// <summary>
        /// XML namespace manager
        /// </summary>
        public static XmlNamespaceManager NS_MGR
        {
            get { return _NS_MGR; }
        }

        /// <summary>
        /// XML Schema of BTS ("bts" namespace)
        /// </summary>
        public static XmlSchemaSet BTSSchema
        {
            get
            {
                if (_BTSSchema == null && System.Reflection.Assembly.GetEntryAssembly() != null)
                {

                    // The entry assembly's folder is tried first. GetEntryAssembly returns null
                    // when the code is hosted from unmanaged code; then only the fallback is tried.
                    LoadBTSSchema(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location));
                }
                // If the schema file was not beside the entry assembly, look beside the assembly
                // holding this class. If it is in neither folder, the property returns null.
                if (_BTSSchema == null)
                    LoadBTSSchema(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                return _BTSSchema;
            }
        }

        /// <summary>
        /// Load XSD from specified folder
        /// </summary>
        /// <param name="folder">Folder path</param>
        private static void LoadBTSSchema(string folder)
        {
            // If the file does not exist, _BTSSchema is left unchanged. The BTSSchema getter then
            // tries the next folder or returns null.
            string filePath = Path.Combine(folder, FILENAME_BTSSCHEMA);
            if (File.Exists(filePath))
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var schemaSet = new System.Xml.Schema.XmlSchemaSet();
                    // The schema is compiled against the BTS namespace. Documents whose elements
                    // are in another namespace do not match any of its declarations.
                    schemaSet.Add(XMLNS_URI, new XmlTextReader(stream));
                    // The set is stored only after Add succeeds, so a schema that fails to parse
                    // leaves the cache null.
                    _BTSSchema = schemaSet;
                }
            }
        }

        /// <summary>
        /// Save the document with BTS namespace
        /// </summary>
        /// <param name="doc">XDocument</param>
        /// <param name="filePath">Absolute or relative path</param>
		public static void SaveDocument(XDocument doc, string filePath)
		{
			// Declares the "bts" prefix on the root, so the output uses it instead of repeating
			// the namespace URI on each element and attribute. The check stops a second
			// declaration being added when a document is saved twice.
			if( doc.Root.Attribute(XATTRIBUTE_XMLNS_BTS.Name) == null )
				doc.Root.Add( XATTRIBUTE_XMLNS_BTS );
			var settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			// CloseOutput makes closing the XmlWriter also close the StreamWriter. The later
			// sw.Close() is then a harmless repeat.
			settings.CloseOutput = true;
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.Indent = true;
			settings.IndentChars = "  ";	// by default is "  " (2 spaces)
			settings.NewLineOnAttributes = false;
			// With append set to false, any existing file at filePath is overwritten.
			StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8);
			XmlWriter xw = XmlWriter.Create(sw, settings);
			try
			{
				doc.Save(xw);
			}
			finally
			{
				// The writer is closed before the stream so its buffered output is flushed into
				// the file.
				xw.Close();
				sw.Close();
			}
		}

		/// <summary>
		/// Same as the overload above, except the caller chooses whether each attribute goes on its
		/// own line.
		/// </summary>
		public static void SaveDocument(XDocument doc, bool newLineOnAttribute, string filePath)
		{
			if (doc.Root.Attribute(XATTRIBUTE_XMLNS_BTS.Name) == null)
				doc.Root.Add(XATTRIBUTE_XMLNS_BTS);
			var settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.CloseOutput = true;
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.Indent = true;
			settings.IndentChars = "  ";	// by default is "  " (2 spaces)
			settings.NewLineOnAttributes = newLineOnAttribute;
			StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8);
			XmlWriter xw = XmlWriter.Create(sw, settings);
			try
			{
				doc.Save(xw);
			}
			finally
			{
				xw.Close();
				sw.Close();
			}
		}

		/// <summary>
		/// Load the XML document
		/// </summary>
		/// <param name="filePath">Absolute or relative path</param>
		/// <returns>Loaded document</returns>
		public static XDocument LoadDocument(string filePath)
        {
            FileStream stream = null;
            StreamReader reader = null;
            XDocument doc = null;
            try
            {
                // FileShare.ReadWrite lets the file be read while another process still holds it
                // open for writing.
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // A byte order mark in the file overrides the UTF-8 default.
                reader = new StreamReader(stream, System.Text.Encoding.UTF8, true);
                doc = XDocument.Load(reader);
            }
            finally
            {
                if (stream != null)
                {
                    // The stream is closed first, so when the reader is closed afterwards it only
                    // releases an already-closed stream.
                    stream.Close();
                    stream.Dispose();
                }
                if (reader != null)
                {

                    reader.Close();
                    reader.Dispose();
                }
            }
            return doc;

        }

        /// <summary>
        /// Retrieve the element using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <returns>XML Element</returns>
        public static XElement GetElement(this XElement element, string xpath)
        {
            // Returns the first match, or null when nothing matches. The XPath may use the "bts"
            // prefix through NS_MGR.
            return element.XPathSelectElement(xpath, NS_MGR);
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out int value)
        {
            // On every false return, value keeps this default. Callers that pass a field as the
            // out argument, like DeserializeFromXml, have it reset to 0 when the element is
            // missing.
            value = 0;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                // The explicit XElement conversion parses the text as XML Schema lexical form. A
                // value too large for int throws OverflowException, which is not caught here and
                // reaches the caller.
                value = (int)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out double value)
        {
            value = 0;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                // Uses XML Schema forms such as "INF", not the current culture, so "1,5" fails and
                // returns false.
                value = (double)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out decimal value)
        {
            value = 0;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                value = (decimal)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out string value)
        {
            // The false return covers only a missing element. An empty element yields "" and
            // returns true.
            value = null;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                value = (string)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out bool value)
        {
            value = false;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                // Accepts "true", "false", "1" and "0", ignoring case. Anything else returns
                // false.
                value = (bool)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out DateTime value)
        {
            value = DateTime.MinValue;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                // The text must be an ISO 8601 date-time, as XmlConvert reads it.
                value = (DateTime)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement using XPath.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns>Return false if the specified subelement not found</returns>
        public static bool GetElementValue(this XElement element, string xpath, out TimeSpan value)
        {
            value = TimeSpan.Zero;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            try
            {
                // The text must be an XML Schema duration, such as "PT1H30M", not "01:30:00".
                value = (TimeSpan)subelement;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the attribute of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <returns></returns>
        public static XAttribute GetAttribute(this XElement element, string xpath, string attrName)
        {
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return null;
            }
            // The attribute name is qualified with the BTS namespace. An unprefixed attribute of
            // the same local name is not found.
            return subelement.Attribute(NS + attrName);
        }

        /// <summary>
        /// Retrieve the attribute of the element.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="attrName">Attribute name</param>
        /// <returns></returns>
        public static XAttribute GetAttribute(this XElement element, string attrName)
        {
            return element.Attribute(NS + attrName);
        }

        /// <summary>
        /// Retrieve the value of the element/attribute.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out int value)
        {
            // Returns false and resets value to 0 when the element or the namespaced attribute is
            // missing.
            value = 0;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            // Only attributes in the BTS namespace match, the form SerializeToXml writes.
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (int)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out double value)
        {
            value = 0;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (double)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out decimal value)
        {
            value = 0;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (decimal)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out string value)
        {
            // An empty attribute yields "" and returns true. Only a missing element or attribute
            // gives false with value set to null.
            value = null;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (string)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out bool value)
        {
            value = false;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (bool)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out DateTime value)
        {
            value = DateTime.MinValue;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (DateTime)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve the value of the subelement.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="xpath">Specify an XPath expression.</param>
        /// <param name="attrName">Attribute name</param>
        /// <param name="value">Value of the subelement</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XElement element, string xpath, string attrName, out TimeSpan value)
        {
            value = TimeSpan.Zero;
            var subelement = element.XPathSelectElement(xpath, NS_MGR);
            if (subelement == null)
            {
                return false;
            }
            var attr = subelement.Attribute(NS + attrName);
            if (attr == null)
            {
                return false;
            }
            try
            {
                value = (TimeSpan)attr;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
