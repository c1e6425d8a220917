/*
 * Dispense records are stored as an XML document whose root holds one DispenseRecord element per
 * entry. DispenseData turns its record list into that element tree, can check it against
 * XmlUtil.BTSSchema, and saves or loads it through XmlUtil. FastWriter writes raw UTF-8 lines into
 * the same file layout, so records can be appended without rebuilding the document. It keeps the
 * closing root tag at the end of the file: SeekToTail moves to the start of that tag, the lines
 * written next replace it, and WriteCloseRoot puts it back. DispenseRecord maps a timestamp, a
 * text value and optional well and volume fields to attributes, and writes only the fields that
 * have values.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Text;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class DispenseData : IXmlDataSerializable
    {
        #region Constants

        private const decimal CURRENT_VERSION = 1.0m;
        public const string FILE_NAME = "DispenseData.dlf";
        private const string PATH_KEY = "MeasurementData";

        #endregion

        #region Constructors
        public DispenseData()
        {
        }
        #endregion

        #region Public Properties

        private decimal _Version = 1.0m;
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private List<DispenseRecord> _DispenseRecord = new List<DispenseRecord>();
        public List<DispenseRecord> DispenseRecord
        {
            get { return _DispenseRecord; }
            set { _DispenseRecord = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The order of records in the list becomes the order of the child elements.
        /// </summary>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            var element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Version", _Version));

            foreach (var item in _DispenseRecord)
            {
                element.Add(item.SerializeToXml());
            }
            return element;
        }

        /// <summary>
        /// Version is read first. Each direct DispenseRecord child is then deserialized into a new
        /// record and added to the list in document order.
        /// </summary>
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);

            // The type name is spelled out because inside this class DispenseRecord means the list
            // property.
            foreach (XElement xml in element.Elements(Welbetor.LS.BTS.Measurement.Data.DispenseRecord.ELEMENT_NAME))
            {
                DispenseRecord data = new DispenseRecord();
                data.DeserializeFromXml(xml);
                _DispenseRecord.Add(data);
            }
        }

        /// <summary>
        /// Builds a fresh XDocument from the current list. With validation on, a schema error
        /// throws before XmlUtil.SaveDocument runs, so the file is not written.
        /// </summary>
        public void SaveFile(string filePath, bool validation)
        {
            var rootElement = SerializeToXml();
            var doc = new XDocument(rootElement);
            if (validation)
            {
                Validate(doc);
            }
            XmlUtil.SaveDocument(doc, filePath);
        }

        /// <summary>
        /// Loads through XmlUtil and, when asked, validates the whole document before any record is
        /// read. The root element must be named ELEMENT_NAME for the lookup to find it.
        /// </summary>
        public static DispenseData LoadFile(string filePath, bool validation)
        {
            var doc = XmlUtil.LoadDocument(filePath);
            if (validation)
            {
                Validate(doc);
            }
            DispenseData obj = new DispenseData();
            obj.DeserializeFromXml(doc.Element(ELEMENT_NAME));
            return obj;
        }

        /// <summary>
        /// Collects only error-severity schema messages and ignores warnings. If there is at least
        /// one error, the exception message is the first one and Messages holds the full list; for
        /// example, three errors give the first text plus all three.
        /// </summary>
        private static void Validate(XDocument doc)
        {
            var messages = new List<string>();
            doc.Validate(XmlUtil.BTSSchema, (_, e) =>
            {
                if (e.Severity == XmlSeverityType.Error)
                    messages.Add(e.Message);
            });
            if (messages.Count > 0)
            {
                throw new InvalidDispenseDataException(messages[0])
                {
                    Messages = messages
                };
            }
        }
        #endregion

        #region Static Members

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DispenseData";
        #endregion
        /// <summary>
        /// Appends to a dispense file with raw byte writes. The expected order is: construct,
        /// SeekToTail, WriteLine for each new line, WriteCloseRoot, then Dispose or Close. An
        /// existing file opens at position 0, so writing before SeekToTail would overwrite the
        /// start of the file.
        /// </summary>
        public class FastWriter : IDisposable
        {
            #region Constructors
            public FastWriter(string filePath)
            {
                // An existing file is opened as it is. A new file is created with the declaration,
                // the opening root tag and the closing tag, so it is a complete document from the
                // start.
                if (File.Exists(filePath))
                {
                    // FileShare.Read lets other readers open the file while this writer holds it.
                    stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                }
                else
                {
                    stream = new FileStream(filePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);

                    WriteLine(TAG_PROCESSING_INSTRUCTION);
                    WriteLine(TAG_ROOT_OPEN);
                    WriteCloseRoot();
                }
            }
            /// <summary>
            /// Runs only if Dispose was not called, because Dispose suppresses finalization.
            /// </summary>
            ~FastWriter()
            {
                Close();
            }
            #endregion

            #region Private Fields

            private const string TAG_PROCESSING_INSTRUCTION = @"<?xml version=""1.0"" encoding=""utf-8""?>";
            private const string TAG_ROOT_OPEN = @"<bts:DispenseData bts:Version=""1.0"" xmlns:bts=""http://www.welbetor.co.jp/BTS/BTSSchema/1.0"">";

            private const string TAG_ROOT_CLOSE = @"</bts:DispenseData>";
            #endregion

            FileStream stream;

            #region Static Members
            /// <summary>
            /// UTF-8 bytes of the platform line ending, computed once for all writers and appended
            /// after every line.
            /// </summary>
            static byte[] eol;
            static FastWriter()
            {
                eol = Encoding.UTF8.GetBytes(Environment.NewLine);
            }
            #endregion

            #region Public Methods

            /// <summary>
            /// A second call does nothing because the stream is set to null after the first close.
            /// Any exception raised while closing is caught and dropped.
            /// </summary>
            public void Close()
            {
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                    }
                }
                catch (Exception)
                {
                }
            }
            /// <summary>
            /// Writes the text as UTF-8 followed by the line ending. Throws
            /// InvalidOperationException once Close has run.
            /// </summary>
            public void WriteLine(string text)
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("File is already closed.");
                }
                var bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
                stream.Write(eol, 0, eol.Length);
            }

            /// <summary>
            /// Flushing pushes the closing tag to the file, so the file is a complete document even
            /// before the writer is closed.
            /// </summary>
            public void WriteCloseRoot()
            {
                WriteLine(TAG_ROOT_CLOSE);
                stream.Flush();
            }

            /// <summary>
            /// Checks whether the file ends with the closing root tag plus a line ending. If it
            /// does, the position is left at the start of that tag so the next write replaces it.
            /// With the 19-character tag and a two-byte Windows line ending, it reads the last 21
            /// bytes and then seeks back 21. On any mismatch it returns with the position at the
            /// end of the file, so later lines go after the existing content.
            /// </summary>
            public void SeekToTail()
            {
                var bytesCloseRoot = Encoding.UTF8.GetBytes(TAG_ROOT_CLOSE + Environment.NewLine);
                
                stream.Seek(-bytesCloseRoot.Length, SeekOrigin.End);

                byte[] bytesTail = new byte[bytesCloseRoot.Length];

                stream.Read(bytesTail, 0, bytesCloseRoot.Length);

                for (int i = 0; i < bytesCloseRoot.Length; i++)
                {
                    if (bytesCloseRoot[i] != bytesTail[i])
                    {
                        return;
                    }
                }
                // After the Read the position is at the end of the file again, so a second
                // relative seek back by the same length is needed.
                stream.Seek(-bytesCloseRoot.Length, SeekOrigin.Current);
            }
            #endregion

            /// <summary>
            /// Closes the stream and suppresses the finalizer, which would otherwise call Close
            /// again.
            /// </summary>
            public void Dispose()
            {
                this.Close();
                GC.SuppressFinalize(this);
            }
        }
    }

    /// <summary>
    /// One dispense entry. Time and Value always appear in the XML; each nullable field becomes an
    /// attribute only when it is set.
    /// </summary>
    public class DispenseRecord : IXmlDataSerializable, ILog
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DispenseRecord";

        #region Public Properties
        private DateTime _Time;
        private int? _Column;
        private int? _Row;
        private int? _TimePoint;
        private int? _SourcePlateIndex;
        private int? _SourceWellColumn;
        private int? _SourceWellRow;
        private double? _SourceVolume;
        private double? _LiquidSurfaceDetection;
        private double? _AspirateVolume;
        private double? _DestinationVolume;
        private double? _DispenseVolume;
        private String _Value;

        public DateTime Time { get { return _Time; } set { _Time = value; } }

        public int? Column { get { return _Column; } set { _Column = value; } }
        public int? Row { get { return _Row; } set { _Row = value; } }
        public int? TimePoint { get { return _TimePoint; } set { _TimePoint = value; } }
        public int? SourcePlateIndex { get { return _SourcePlateIndex; } set { _SourcePlateIndex = value; } }
        public int? SourceWellColumn { get { return _SourceWellColumn; } set { _SourceWellColumn = value; } }
        public int? SourceWellRow { get { return _SourceWellRow; } set { _SourceWellRow = value; } }
        public double? SourceVolume { get { return _SourceVolume; } set { _SourceVolume = value; } }
        public double? LiquidSurfaceDetection { get { return _LiquidSurfaceDetection; } set { _LiquidSurfaceDetection = value; } }
        public double? AspirateVolume { get { return _AspirateVolume; } set { _AspirateVolume = value; } }
        public double? DestinationVolume { get { return _DestinationVolume; } set { _DestinationVolume = value; } }
        public double? DispenseVolume { get { return _DispenseVolume; } set { _DispenseVolume = value; } }
        
        public string Value { get { return _Value; } set { _Value = value; } }



        #endregion

        #region Public Methods

        /// <summary>
        /// Value becomes the element's text content. A null Value adds no text, and loading that
        /// element later yields an empty string.
        /// </summary>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            var element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Time", _Time),
                _Value);

            if (_Column.HasValue) element.Add(new XAttribute(ns + "Column", _Column.Value));
            if (_Row.HasValue) element.Add(new XAttribute(ns + "Row", _Row.Value));
            if (_TimePoint.HasValue) element.Add(new XAttribute(ns + "TimePoint", _TimePoint.Value));
            if (_SourcePlateIndex.HasValue) element.Add(new XAttribute(ns + "SourcePlateIndex", _SourcePlateIndex.Value));
            if (_SourceWellColumn.HasValue) element.Add(new XAttribute(ns + "SourceWellColumn", _SourceWellColumn.Value));
            if (_SourceWellRow.HasValue) element.Add(new XAttribute(ns + "SourceWellRow", _SourceWellRow.Value));
            if (_SourceVolume.HasValue) element.Add(new XAttribute(ns + "SourceVolume", (double)_SourceVolume.Value));
            if (_LiquidSurfaceDetection.HasValue) element.Add(new XAttribute(ns + "LiquidSurfaceDetection", (double)_LiquidSurfaceDetection.Value));
            if (_AspirateVolume.HasValue) element.Add(new XAttribute(ns + "AspirateVolume", (double)_AspirateVolume.Value));
            if (_DestinationVolume.HasValue) element.Add(new XAttribute(ns + "DestinationVolume", (double)_DestinationVolume.Value));
            if (_DispenseVolume.HasValue) element.Add(new XAttribute(ns + "DispenseVolume", (double)_DispenseVolume.Value));
        

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Time", out _Time);
            // element.Value joins all text within the element and gives an empty string when there
            // is none.
            _Value = (String)element.Value;

            // Each optional attribute follows the same pattern: the temporary stays null unless
            // XmlUtil reports the attribute was read, so a missing attribute resets the field to
            // null. For example, loading an element without Row into a record whose Row was 4
            // leaves Row null.
            int? _ColumnTemp = null;
            {
                int tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "Column", out tempVal)) _ColumnTemp = tempVal;
                _Column = _ColumnTemp;
            }

            int? _RowTemp = null;
            {
                int tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "Row", out tempVal)) _RowTemp = tempVal;
                _Row = _RowTemp;
            }

            int? _TimePointTemp = null;
            {
                int tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "TimePoint", out tempVal)) _TimePointTemp = tempVal;
                _TimePoint = _TimePointTemp;
            }

            int? _SourcePlateIndexTemp = null;
            {
                int tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "SourcePlateIndex", out tempVal)) _SourcePlateIndexTemp = tempVal;
                _SourcePlateIndex = _SourcePlateIndexTemp;
            }

            int? _SourceWellColumnTemp = null;
            {
                int tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "SourceWellColumn", out tempVal)) _SourceWellColumnTemp = tempVal;
                _SourceWellColumn = _SourceWellColumnTemp;
            }

            int? _SourceWellRowTemp = null;
            {
                int tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "SourceWellRow", out tempVal)) _SourceWellRowTemp = tempVal;
                _SourceWellRow = _SourceWellRowTemp;
            }

            double? _SourceVolumeTemp = null;
            {
                double tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "SourceVolume", out tempVal)) _SourceVolumeTemp = tempVal;
                _SourceVolume = _SourceVolumeTemp;
            }

            double? _LiquidSurfaceDetectionTemp = null;
            {
                double tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "LiquidSurfaceDetection", out tempVal)) _LiquidSurfaceDetectionTemp = tempVal;
                _LiquidSurfaceDetection = _LiquidSurfaceDetectionTemp;
            }

            double? _AspirateVolumeTemp = null;
            {
                double tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "AspirateVolume", out tempVal)) _AspirateVolumeTemp = tempVal;
                _AspirateVolume = _AspirateVolumeTemp;
            }

            double? _DestinationVolumeTemp = null;
            {
                double tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "DestinationVolume", out tempVal)) _DestinationVolumeTemp = tempVal;
                _DestinationVolume = _DestinationVolumeTemp;
            }

            double? _DispenseVolumeTemp = null;
            {
                double tempVal;
                if (XmlUtil.GetAttributeValue(element, ".", "DispenseVolume", out tempVal)) _DispenseVolumeTemp = tempVal;
                _DispenseVolume = _DispenseVolumeTemp;
            }
        }
        #endregion
    }
}
