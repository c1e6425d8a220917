/*
 * Keeps a list of measurement records as one XML document and offers two ways to write it.
 * SaveFile and LoadFile build or parse the whole tree, optionally checking it against the shared
 * schema and throwing InvalidMeasurementDataException with every error. LoadMetadataFromFile
 * parses the same file into a dictionary keyed by each record's text. FastWriter appends raw lines
 * instead, so records can be added without loading the file. It leaves the file ending in the root
 * close tag after each batch, so a caller seeks back over that tag, writes record lines, and then
 * writes the tag again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using System.IO;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class MeasurementData : IXmlDataSerializable
    {
        public const string FILE_NAME = "MeasurementData.mlf";
        private const string PATH_KEY = "MeasurementData";

        private static readonly decimal CURRENT_VERSION = 1.0m;
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "MeasurementData";

        private decimal _Version = CURRENT_VERSION;
        private List<MeasurementRecord> _MeasurementRecord = new List<MeasurementRecord>();

        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// The setter replaces the list as a whole, so earlier references to the old list no longer
        /// affect what is saved.
        /// </summary>
        public List<MeasurementRecord> MeasurementRecord
        {
            get { return _MeasurementRecord; }
            set { _MeasurementRecord = value; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement elm = new XElement(ELEMENT_NAME, new XAttribute(ns + "Version", _Version));

            foreach (MeasurementRecord rec in _MeasurementRecord)
                elm.Add(rec.SerializeToXml());

            return elm;
        }

        public void DeserializeFromXml(XElement element)
        {
            // The list is not cleared here, so loading into an instance that already has records
            // appends to them.
            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);
            foreach (var e in element.Elements(Welbetor.LS.BTS.Measurement.Data.MeasurementRecord.ELEMENT_NAME))
            {
                var rec = new MeasurementRecord();
                rec.DeserializeFromXml(e);
                _MeasurementRecord.Add(rec);
            }
        }

        public void SaveFile(string filePath, bool validation)
        {
            XElement elm = SerializeToXml();
            XDocument doc = new XDocument(elm);
            // Validation runs before SaveDocument, so a document that throws is never written.
            if (validation)
                Validate(doc);
            XmlUtil.SaveDocument(doc, filePath);
        }

        public static MeasurementData LoadFile(string filePath, bool validation)
        {
            XDocument doc = XmlUtil.LoadDocument(filePath);
            if (validation)
                Validate(doc);

            MeasurementData data = new MeasurementData();
            data.DeserializeFromXml(doc.Element(ELEMENT_NAME));
            return data;
        }

        /// <summary>
        /// Only Error severity is collected; each message is kept and the first becomes the
        /// exception message.
        /// </summary>
        private static void Validate(XDocument doc)
        {
            List<string> messages = new List<string>();

            doc.Validate(XmlUtil.BTSSchema, (sender, e) =>
            {
                if (e.Severity == XmlSeverityType.Error)
                    messages.Add(e.Message);
            });

            if (messages.Count > 0)
                throw new InvalidMeasurementDataException(messages[0]) { Messages = messages };
        }

        /// <summary>
        /// Each record is keyed by its element text. Two records with the same text make
        /// Dictionary.Add throw ArgumentException. The root must be the MeasurementData element, or
        /// doc.Element returns null and the loop fails.
        /// </summary>
        public static Dictionary<string, MeasurementRecord> LoadMetadataFromFile(string filePath, bool validation)
        {
            XDocument doc = XmlUtil.LoadDocument(filePath);
            if (validation)
                Validate(doc);

            Dictionary<string, MeasurementRecord> records = new Dictionary<string, MeasurementRecord>();
            foreach (var e in doc.Element(ELEMENT_NAME).Elements(Welbetor.LS.BTS.Measurement.Data.MeasurementRecord.ELEMENT_NAME))
            {
                var rec = new MeasurementRecord();
                rec.DeserializeFromXml(e);
                records.Add(e.Value, rec);
            }
            return records;
        }

        /// <summary>
        /// Expected order for an existing file is SeekToTail, then WriteLine for each record, then
        /// WriteCloseRoot. Close or Dispose releases the file.
        /// </summary>
        public class FastWriter : IDisposable
        {
            private const string TAG_PROCESSING_INSTRUCTION = @"<?xml version=""1.0"" encoding=""utf-8""?>";
            /// <summary>
            /// The Version here is fixed text and does not follow CURRENT_VERSION.
            /// </summary>
            private const string TAG_ROOT_OPEN = @"<bts:MeasurementData bts:Version=""1.0"" xmlns:bts=""http://www.welbetor.co.jp/BTS/BTSSchema/1.0"">";
            private const string TAG_ROOT_CLOSE = @"</bts:MeasurementData>";

            private FileStream stream;
            /// <summary>
            /// The UTF-8 bytes of the platform newline are built once in the static constructor and
            /// shared by all writers.
            /// </summary>
            private static byte[] eol;

            public FastWriter(string filePath)
            {
                // An existing file opens with its position at the start, so writing before
                // SeekToTail would overwrite the header. FileShare.Read lets other readers open
                // the file while it is being written.
                if (File.Exists(filePath))
                    stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                else
                {
                    // A new file gets a complete empty document straight away, so it is
                    // well-formed and SeekToTail finds the close tag.
                    stream = new FileStream(filePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
                    WriteLine(TAG_PROCESSING_INSTRUCTION);
                    WriteLine(TAG_ROOT_OPEN);
                    WriteCloseRoot();
                }
            }

            static FastWriter()
            {
                eol = Encoding.UTF8.GetBytes(Environment.NewLine);
            }

            ~FastWriter()
            {
                Close();
            }

            public void Close()
            {
                try
                {
                    // The null check lets Close run more than once, from Dispose and the
                    // finalizer; errors while closing are swallowed.
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Text is written as raw UTF-8 with no escaping, so the caller must pass well-formed
            /// XML.
            /// </summary>
            public void WriteLine(string text)
            {
                if (stream == null)
                    throw new InvalidOperationException("File is already closed.");

                var buffer = Encoding.UTF8.GetBytes(text);
                stream.Write(buffer, 0, buffer.Length);
                stream.Write(eol, 0, eol.Length);
            }

            public void WriteCloseRoot()
            {
                WriteLine(TAG_ROOT_CLOSE);
                // Flushing after the close tag leaves the file on disk ending as a complete
                // document after every batch.
                stream.Flush();
            }

            public void SeekToTail()
            {
                var closeRoot = Encoding.UTF8.GetBytes(TAG_ROOT_CLOSE + Environment.NewLine);
                // With CR LF line endings, the 22-byte tag plus 2 bytes gives 24. The file must be
                // at least that long, or seeking before its start throws IOException.
                stream.Seek(-closeRoot.Length, SeekOrigin.End);
                var readBuffer = new byte[closeRoot.Length];
                stream.Read(readBuffer, 0, closeRoot.Length);
                for (int i = 0; i < closeRoot.Length; i++)
                {
                    if (closeRoot[i] != readBuffer[i])
                        return; // Let current position be current tail
                }
                // After the Read the position sits at the end of the file. Stepping back the same
                // length lands on the start of the tag, so the next WriteLine overwrites it.
                stream.Seek(-closeRoot.Length, SeekOrigin.Current);
            }

            public void Dispose()
            {
                Close();
                GC.SuppressFinalize(this);
            }
        }
    }
}
