/*
 * Reads and writes XML documents in the PFAnalysis schema namespace, and turns strings and
 * elements into typed values by reflection. The schema set is loaded lazily from a file next to
 * the entry assembly and cached in a static field. Load and Save handle whole files.
 * ReadAndCreateDefaultFile needs T to expose a static Load, a static GenDefault and an instance
 * Save, so it can fall back to default values.
 */
using System;
using System.Xml.Linq;
using System.IO;
using Welbetor.LS.PF.Utility;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Schema;

namespace Welbetor.LS.PF.ModelCommon
{
    public class PFSchemaUtil
    {
        public const string File_Name = "PFAnalysisSchema.xsd";
        /// <summary>
        /// Holds the same URI as Default_Namespace; Save and GetString bind it to the pfa prefix.
        /// </summary>
        public static readonly XNamespace NS = "http://schemas.example/PFAnalysisSchema/1.0";
        public const string Default_Namespace = "http://schemas.example/PFAnalysisSchema/1.0";
        public const string Default_Namespace_Prefix = "pfa";

        /// <summary>
        /// A layout with milliseconds and a time-zone offset.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
        public const string TimeSpanFormat = "PnYnMnDTnHnMnS";

        private static XmlSchemaSet xmlSchemaSet = null;
        public static XmlSchemaSet XmlSchemaSet
        {
            get
            {
                // Built on the first read and reused after that. The setter replaces the cached
                // set, and setting it to null makes the next read load it again.
                if (PFSchemaUtil.xmlSchemaSet == null)
                {
                    FileInfo f = new FileInfo(Assembly.GetEntryAssembly().Location);
                    PFSchemaUtil.xmlSchemaSet = XMLUtil.GetXmlSchemaSet(Path.Combine(f.DirectoryName, PFSchemaUtil.File_Name), NS.NamespaceName);
                }
                return PFSchemaUtil.xmlSchemaSet;
            }
            set { PFSchemaUtil.xmlSchemaSet = value; }
        }

        /// <summary>
        /// A missing file raises FileNotFoundException before any reading. Any later failure,
        /// malformed XML included, is rethrown as FileLoadException, which names the path and
        /// carries the original exception as its inner exception.
        /// </summary>
        public static XElement Load(string path, bool isFullset = true)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }
            XElement node = null;
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        node = XDocument.Load(reader).Root;
                        reader.Close();
                    }
                    fileStream.Close();
                }
            }
            catch (Exception e)
            {
                throw new FileLoadException(@"Load Error [" + path + @"]", e);
            }
            return node;
        }

        public static void Save(string fileName, XElement element, string xsltName = null)
        {
            // Adds an xmlns:pfa declaration to the caller's own element, so the change remains
            // after the call returns.
            element.SetAttributeValue(XNamespace.Xmlns + Default_Namespace_Prefix, NS.NamespaceName);
            // With xsltName "report", the document gets an xml-stylesheet instruction pointing at
            // report.xslt; a null or empty xsltName leaves it out.
            XDocument xDoc = string.IsNullOrEmpty(xsltName) ? 
                new XDocument(new XDeclaration("1.0", "utf-8", null), element) :
                new XDocument(new XDeclaration("1.0", "utf-8", null), new XProcessingInstruction("xml-stylesheet", @"type=""text/xsl"" href=""" + xsltName + @".xslt"""), element);
            var folder = Path.GetDirectoryName(fileName);
            // A bare file name has no directory part, so no folder is created for it.
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            XMLUtil.SerializeXML(fileName, xDoc);
        }

        public static string GetString(XElement element, string xsltName = null)
        {
            element.SetAttributeValue(XNamespace.Xmlns + Default_Namespace_Prefix, NS.NamespaceName);
            XDocument xDoc = string.IsNullOrEmpty(xsltName) ?
                new XDocument(new XDeclaration("1.0", "utf-8", null), element) :
                new XDocument(new XDeclaration("1.0", "utf-8", null), new XProcessingInstruction("xml-stylesheet", @"type=""text/xsl"" href=""" + xsltName + @".xslt"""), element);
            // Returns the serialized element, including the namespace declaration added above.
            return XMLUtil.SerializeXML(element);
        }

        /// <summary>
        /// For T = int, "42" goes to int.Parse and yields 42; for T = string the input comes back
        /// unchanged. T needs a public static Parse(string), and errors thrown by it arrive wrapped
        /// in TargetInvocationException.
        /// </summary>
        public static T FromStringUseParseMethod<T>(string str)
        {
            if (typeof(string) == typeof(T))
            {
                return (T)(object)str;
            }
            return (T)typeof(T).InvokeMember("Parse", BindingFlags.InvokeMethod, null, null, new object[] { str });
        }

        public static T FromXElementUseGetInstanceMethod<T>(XElement obj)
        {
            // T must declare a static GetInstance method that takes the element.
            return (T)typeof(T).InvokeMember("GetInstance", BindingFlags.InvokeMethod, null, null, new object[] { obj });
        }

        /// <summary>
        /// Returns Load(path) when the file exists; otherwise returns GenDefault(), and saves it to
        /// path when createFile is true. Any failure, a failed Save included, is written to Trace
        /// and replaced by a new GenDefault() result; a failure in that call propagates.
        /// </summary>
        public static T ReadAndCreateDefaultFile<T>(string path, bool createFile) where T : class
        {
            T info = null;
            Type t = typeof(T);
            try
            {
                if (File.Exists(path))
                {
                    info = (T)t.InvokeMember("Load", BindingFlags.InvokeMethod, null, null, new object[] { path });
                }
                else
                {
                    info = (T)t.InvokeMember("GenDefault", BindingFlags.InvokeMethod, null, null, new object[] { });

                    if (createFile)
                    {
                        t.InvokeMember("Save", BindingFlags.InvokeMethod, null, info, new object[] { path });
                    }
                }
            }
            catch (Exception exp)
            {
                Trace.WriteLine("ReadAndCreateDefaultFile error:" + exp.Message);
                info = (T)t.InvokeMember("GenDefault", BindingFlags.InvokeMethod, null, null, new object[] { });
            }
            return info;
        }
    }
}
