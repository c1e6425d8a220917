/*
 * Models a nested set of dispense settings and converts it to and from XML elements in the
 * XmlUtil.NS namespace. The root object holds source-well mappings, destination-well mappings and
 * operation parameters; operation parameters hold target wells, which hold named dispense
 * processes made of name/decimal detail pairs. Each SerializeToXml builds its element and appends
 * its children's elements, and each DeserializeFromXml reads its attributes through
 * XmlUtil.GetAttributeValue and rebuilds its children from matching child elements. SaveFile and
 * LoadFile wrap the root element in an XDocument and can check it against XmlUtil.BTSSchema first.
 * A single static history object keeps a list of file-name entries and a Changed event.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.BTS.Portal;
using System.Xml.Linq;
using System.Xml.Schema;


namespace Welbetor.LS.BTS.Measurement.Data.Dispense
{
    /// <summary>
    /// Thrown by DispenseSetting.Validate, which puts the first schema error in Message and every
    /// error in Messages; built through either constructor alone, Messages stays null.
    /// </summary>
    public class InvalidDispenseSettingException : Exception
    {
        public InvalidDispenseSettingException() { }
        public InvalidDispenseSettingException(string message) : base(message) { }
        public List<string> Messages { get; set; }
    }
    /// <summary>
    /// XML data model of dispense settings.
    /// </summary>
    public class DispenseSetting : IXmlDataSerializable
    {
        /// <summary>
        /// Defaults to 1.0 for a new setting; on load it is replaced by whatever the Version
        /// attribute holds.
        /// </summary>
        private decimal _Version = 1.0m;
        private List<SourceWellMapping> _SourceWellMapping = new List<SourceWellMapping>();
        private List<DestinationWellMapping> _DestinationWellMapping = new List<DestinationWellMapping>();
        private List<OperationParameter> _OperationParameter = new List<OperationParameter>();

        public decimal Version { get { return _Version; } set { _Version = value; } }
        /// <summary>
        /// No setter: callers edit the returned list in place, and DeserializeFromXml clears and
        /// refills this same list instance rather than swapping in a new one.
        /// </summary>
        public List<SourceWellMapping> SourceWellMapping { get { return _SourceWellMapping; } }
        public List<DestinationWellMapping> DestinationWellMapping { get { return _DestinationWellMapping; } }
        public List<OperationParameter> OperationParameter { get { return _OperationParameter; } }

        /// <summary>
        /// Builds the root element with a namespaced Version attribute, then appends every source
        /// mapping, then every destination mapping, then every operation parameter, each list in
        /// its current order.
        /// </summary>
        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            // LINQ to XML writes the decimal with invariant XML formatting, so 1.0m becomes "1.0"
            // regardless of the machine's culture.
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Version", _Version));

            foreach (var item in _SourceWellMapping)
            {
                result.Add(item.SerializeToXml());
            }
            foreach (var item in _DestinationWellMapping)
            {
                result.Add(item.SerializeToXml());
            }
            foreach (var item in _OperationParameter)
            {
                result.Add(item.SerializeToXml());
            }

            return result;
        }
        /// <summary>
        /// Reads the version and then rebuilds each child list from the direct child elements with
        /// that list's element name, so other child elements are ignored and the three kinds may
        /// appear in any order.
        /// </summary>
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);

            // Clearing first makes a reused instance hold only what this element contains instead
            // of adding to earlier content.
            _SourceWellMapping.Clear();
            // The type name is fully qualified so it resolves to the SourceWellMapping class and
            // not to the list property of the same name.
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.SourceWellMapping.ELEMENT_NAME))
            {
                var sourceWellMapping = new SourceWellMapping();
                sourceWellMapping.DeserializeFromXml(item);
                _SourceWellMapping.Add(sourceWellMapping);
            }
            _DestinationWellMapping.Clear();
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.DestinationWellMapping.ELEMENT_NAME))
            {
                var destinationWellMapping = new DestinationWellMapping();
                destinationWellMapping.DeserializeFromXml(item);
                _DestinationWellMapping.Add(destinationWellMapping);
            }
            _OperationParameter.Clear();
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.OperationParameter.ELEMENT_NAME))
            {
                var operationParameter = new OperationParameter();
                operationParameter.DeserializeFromXml(item);
                _OperationParameter.Add(operationParameter);
            }
        }

        /// <summary>
        /// Serializes the whole tree first, so a schema failure throws before XmlUtil.SaveDocument
        /// is reached and no file is written.
        /// </summary>
        public void SaveFile(string filePath, bool validation)
        {
            var element = SerializeToXml();

            var document = new XDocument(element);
            if (validation)
            {
                Validate(document);
            }

            XmlUtil.SaveDocument(document, filePath);
        }
        /// <summary>
        /// Loads the document, optionally validates it, and only then creates and fills a new
        /// DispenseSetting, so an invalid file throws before any object is returned.
        /// </summary>
        public static DispenseSetting LoadFile(string filePath, bool validation)
        {
            var document = XmlUtil.LoadDocument(filePath);
            if (validation)
            {
                Validate(document);
            }

            var result = new DispenseSetting();
            // Element looks only at the document root and matches it only if its name, namespace
            // included, equals ELEMENT_NAME.
            result.DeserializeFromXml(document.Element(ELEMENT_NAME));
            return result;
        }

        /// <summary>
        /// Runs schema validation with a handler that collects messages rather than throwing on the
        /// first problem, so one exception reports every error found.
        /// </summary>
        private static void Validate(XDocument doc)
        {
            var messages = new List<string>();
            doc.Validate(XmlUtil.BTSSchema, (sender, e) =>
            {
                // Only errors are collected; warnings pass silently and cannot stop a save or
                // load.
                if (e.Severity == XmlSeverityType.Error)
                {
                    messages.Add(e.Message);
                }
            });
            if (messages.Count > 0)
            {
                // The first message becomes the exception text, and the full list is attached for
                // callers that need all of them.
                throw new InvalidDispenseSettingException(messages[0]) { Messages = messages };
            }

        }

        private static readonly decimal CURRENT_VERSION = 1.0m;

        private const string PATH_KEY = "DispenseSetting";
        /// <summary>
        /// Every element and attribute name in these classes uses the XmlUtil.NS namespace, so
        /// files that use another namespace do not match.
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + PATH_KEY;
        public const string FILE_EXTENSION = ".dsi";

        /// <summary>
        /// One shared history instance for the whole process, reachable through the History
        /// property rather than through any DispenseSetting instance.
        /// </summary>
        private static DispenseSettingHistory history = new DispenseSettingHistory();
        public static DispenseSettingHistory History { get { return history; } }
    }

    /// <summary>
    /// Setting of the dispense device Source.
    /// </summary>
    public class SourceWellMapping : IXmlDataSerializable
    {
        public SourceWellMapping() { }
        private const int DEFAULT_COLUMNS = 12;
        private const int DEFAULT_ROWS = 8;
        /// <summary>
        /// Columns and Rows default to 12 and 8 and are stored beside the well list; nothing here
        /// checks wells against these bounds.
        /// </summary>
        private int _Columns = DEFAULT_COLUMNS;
        private int _Rows = DEFAULT_ROWS;
        private List<SourceWell> _SourceWell = new List<SourceWell>();

        public int Columns { get { return _Columns; } set { _Columns = value; } }
        public int Rows { get { return _Rows; } set { _Rows = value; } }
        public List<SourceWell> SourceWell { get { return _SourceWell; } }

        /// <summary>
        /// Writes the grid size as namespaced attributes and then one child element for each well,
        /// in list order.
        /// </summary>
        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Columns", _Columns),
                new XAttribute(ns + "Rows", _Rows));

            foreach (var item in _SourceWell)
            {
                result.Add(item.SerializeToXml());
            }

            return result;
        }
        public void DeserializeFromXml(XElement element)
        {
            // Grid size is read before the wells are rebuilt; the well list is cleared so repeated
            // calls replace rather than accumulate.
            XmlUtil.GetAttributeValue(element, ".", "Columns", out _Columns);
            XmlUtil.GetAttributeValue(element, ".", "Rows", out _Rows);

            _SourceWell.Clear();
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.SourceWell.ELEMENT_NAME))
            {
                var sourceWell = new SourceWell();
                sourceWell.DeserializeFromXml(item);
                _SourceWell.Add(sourceWell);
            }
        }

        /// <summary>
        /// List.Find scans linearly and returns the first well with matching Row and Column, or
        /// null when none matches; if two wells share coordinates, the later one is never returned.
        /// </summary>
        public SourceWell GetWell(int row, int col)
        {
            return SourceWell.Find((well) => (well.Row == row && well.Column == col));
        }

        /// <summary>
        /// Looks a well up by its Index value, not by list position; for example, with wells whose
        /// Index values are 3 and 7, FindWell(7) returns the second one, and FindWell(1) returns
        /// null.
        /// </summary>
        public SourceWell FindWell(int index)
        {
            return SourceWell.Find((well) => (well.Index == index));
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "SourceWellMapping";
    }
    /// <summary>
    /// Setting of the dispense device Destination.
    /// </summary>
    public class DestinationWellMapping : IXmlDataSerializable
    {
        public DestinationWellMapping() { }
        private const int DEFAULT_COLUMNS = 12;
        private const int DEFAULT_ROWS = 8;
        /// <summary>
        /// Same defaults and behaviour as the source mapping; coordinates of the wells are not
        /// checked against Columns and Rows.
        /// </summary>
        private int _Columns = DEFAULT_COLUMNS;
        private int _Rows = DEFAULT_ROWS;
        private List<DestinationWell> _DestinationWell = new List<DestinationWell>();

        public int Columns { get { return _Columns; } set { _Columns = value; } }
        public int Rows { get { return _Rows; } set { _Rows = value; } }
        public List<DestinationWell> DestinationWell { get { return _DestinationWell; } }

        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Columns", _Columns),
                new XAttribute(ns + "Rows", _Rows));

            // Child wells are appended in list order after the Columns and Rows attributes.
            foreach (var item in _DestinationWell)
            {
                result.Add(item.SerializeToXml());
            }

            return result;
        }
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Columns", out _Columns);
            XmlUtil.GetAttributeValue(element, ".", "Rows", out _Rows);

            // Cleared first so that deserializing twice leaves only the wells from the latest
            // element.
            _DestinationWell.Clear();
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.DestinationWell.ELEMENT_NAME))
            {
                var destinationWell = new DestinationWell();
                destinationWell.DeserializeFromXml(item);
                _DestinationWell.Add(destinationWell);
            }
        }

        /// <summary>
        /// Returns the first destination well matching both coordinates, or null when none matches.
        /// </summary>
        public DestinationWell GetWell(int row, int col)
        {
            return DestinationWell.Find((well) => (well.Row == row && well.Column == col));
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DestinationWellMapping";
    }
    /// <summary>
    /// Well of the dispense device Source.
    /// </summary>
    public class SourceWell : IXmlDataSerializable
    {
        public SourceWell() { }
        /// <summary>
        /// Column, Row and Index start at 1 so a new well has valid-looking coordinates before it
        /// is set.
        /// </summary>
        private int _Column = 1;
        private int _Row = 1;
        private int _Index = 1;

        public int Column { get { return _Column; } set { _Column = value; } }
        public int Row { get { return _Row; } set { _Row = value; } }
        public int Index { get { return _Index; } set { _Index = value; } }

        /// <summary>
        /// All three values are written as namespaced attributes; a source well has no child
        /// elements.
        /// </summary>
        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Column", _Column),
                new XAttribute(ns + "Row", _Row),
                new XAttribute(ns + "Index", _Index)
                );
            return result;
        }
        /// <summary>
        /// Reads the three attributes through XmlUtil.GetAttributeValue into the backing fields.
        /// </summary>
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Column", out _Column);
            XmlUtil.GetAttributeValue(element, ".", "Row", out _Row);
            XmlUtil.GetAttributeValue(element, ".", "Index", out _Index);
        }
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "SourceWell";
    }
    /// <summary>
    /// Well of the dispense device Destination.
    /// </summary>
    public class DestinationWell : IXmlDataSerializable
    {
        public DestinationWell() { }
        private int _Column = 1;
        private int _Row = 1;
        /// <summary>
        /// As with source wells, Index is a separate stored number and is not derived from Row and
        /// Column.
        /// </summary>
        private int _Index = 1;

        public int Column { get { return _Column; } set { _Column = value; } }
        public int Row { get { return _Row; } set { _Row = value; } }
        public int Index { get { return _Index; } set { _Index = value; } }

        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Column", _Column),
                new XAttribute(ns + "Row", _Row),
                new XAttribute(ns + "Index", _Index));
            return result;
        }
        /// <summary>
        /// Reads Column, Row and Index; the element's children are not looked at.
        /// </summary>
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Column", out _Column);
            XmlUtil.GetAttributeValue(element, ".", "Row", out _Row);
            XmlUtil.GetAttributeValue(element, ".", "Index", out _Index);
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DestinationWell";
    }
    /// <summary>
    /// Operation parameters of dispense device.
    /// </summary>
    public class OperationParameter : IXmlDataSerializable
    {
        public OperationParameter() { }

        private const int DEFAULT_COLUMNS = 12;
        private const int DEFAULT_ROWS = 8;
        /// <summary>
        /// Grid size for the target wells, with the same 12-by-8 defaults as the well mappings.
        /// </summary>
        private int _Columns = DEFAULT_COLUMNS;
        private int _Rows = DEFAULT_ROWS;
        private List<TargetWell> _TargetWell = new List<TargetWell>();

        public int Columns { get { return _Columns; } set { _Columns = value; } }
        public int Rows { get { return _Rows; } set { _Rows = value; } }
        public List<TargetWell> TargetWell { get { return _TargetWell; } }

        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Columns", _Columns),
                new XAttribute(ns + "Rows", _Rows));

            // Each target well brings its own nested dispense processes along when serialized.
            foreach (var item in _TargetWell)
            {
                result.Add(item.SerializeToXml());
            }

            return result;
        }
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Columns", out _Columns);
            XmlUtil.GetAttributeValue(element, ".", "Rows", out _Rows);

            // The target list is cleared before being rebuilt from the direct TargetWell children.
            _TargetWell.Clear();
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.TargetWell.ELEMENT_NAME))
            {
                var targetWell = new TargetWell();
                targetWell.DeserializeFromXml(item);
                _TargetWell.Add(targetWell);
            }
        }

        /// <summary>
        /// First target well at the given row and column, or null if there is none.
        /// </summary>
        public TargetWell GetWell(int row, int col)
        {
            return TargetWell.Find((well) => (well.Row == row && well.Column == col));
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "OperationParameter";
    }
    /// <summary>
    /// Operation parameter of the dispense device Target.
    /// </summary>
    public class TargetWell : IXmlDataSerializable
    {
        public TargetWell() { }
        private int _Column = 1;
        private int _Row = 1;
        private int _Index = 1;
        /// <summary>
        /// Holds the dispense processes for this one target well, serialized as child elements.
        /// </summary>
        private List<DispenseProcess> _DispenseProcess = new List<DispenseProcess>();

        public int Column { get { return _Column; } set { _Column = value; } }
        public int Row { get { return _Row; } set { _Row = value; } }
        public int Index { get { return _Index; } set { _Index = value; } }
        public List<DispenseProcess> DispenseProcess { get { return _DispenseProcess; } }

        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            var result = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Column", _Column),
                new XAttribute(ns + "Row", _Row),
                new XAttribute(ns + "Index", _Index)
                );

            // Processes are written after the coordinate attributes and in list order, which is
            // the order they are read back in.
            foreach (var item in _DispenseProcess)
            {
                result.Add(item.SerializeToXml());
            }
            
            return result;
        }
        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Column", out _Column);
            XmlUtil.GetAttributeValue(element, ".", "Row", out _Row);
            XmlUtil.GetAttributeValue(element, ".", "Index", out _Index);

            // Each DispenseProcess child is read in document order and added to the list this
            // object already holds.
            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.DispenseProcess.ELEMENT_NAME))
            {
                var dispenseProcess = new DispenseProcess();
                dispenseProcess.DeserializeFromXml(item);
                _DispenseProcess.Add(dispenseProcess);
            }
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "TargetWell";
    }
    /// <summary>
    /// DispenseProcess settings of the dispense device.
    /// </summary>
    public class DispenseProcess : IXmlDataSerializable
    {
        public DispenseProcess() { }
        /// <summary>
        /// Name has no default, so it is null until set or read from XML.
        /// </summary>
        private string _Name;
        private List<DetailSetting> _DetailSetting = new List<DetailSetting>();

        public string Name { get { return _Name; } set { _Name = value; } }
        public List<DetailSetting> DetailSetting { get { return _DetailSetting; } }

        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            // XAttribute rejects a null value, so serializing a process whose Name was never set
            // throws ArgumentNullException.
            var result = new XElement(ELEMENT_NAME,
            new XAttribute(ns + "Name", _Name));

            foreach (var item in _DetailSetting)
            {
                result.Add(item.SerializeToXml());
            }
            
            return result;
        }
        public void DeserializeFromXml(XElement element)
        {
            // The name is read first, then each DetailSetting child is turned into an object and
            // added to the list.
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);

            foreach (var item in element.Elements(Welbetor.LS.BTS.Measurement.Data.Dispense.DetailSetting.ELEMENT_NAME))
            {
                var detailSetting = new DetailSetting();
                detailSetting.DeserializeFromXml(item);
                _DetailSetting.Add(detailSetting);
            }
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive; it returns the first detail with
        /// that exact name, or null when none matches.
        /// </summary>
        public DetailSetting Find(string name)
        {
            return DetailSetting.Find((setting) => (setting.Name == name));
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DispenseProcess";
    }
    /// <summary>
    /// DispenseSetting detail settings of the dispense device.
    /// </summary>
    public class DetailSetting : IXmlDataSerializable
    {
        public DetailSetting() { }
        private string _Name;
        /// <summary>
        /// Value is a decimal, so settings written as decimals round-trip without binary
        /// floating-point rounding.
        /// </summary>
        private decimal _Value;
        public string Name { get { return _Name; } set { _Name = value; } }
        public decimal Value { get { return _Value; } set { _Value = value; } }

        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            // As with DispenseProcess, a null Name makes this XAttribute constructor throw, while
            // Value always has a number to write.
            var result = new XElement(ELEMENT_NAME,
            new XAttribute(ns + "Name", _Name),
            new XAttribute(ns + "Value", _Value)
            );

            return result;
        }
        public void DeserializeFromXml(XElement element)
        {
            // Both the name and the decimal value come from attributes; a detail setting has no
            // children.
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
            XmlUtil.GetAttributeValue(element, ".", "Value", out _Value);
        }

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DetailSetting";
    }
    /// <summary>
    /// DispenseSetting history.
    /// </summary>
    public class DispenseSettingHistory
    {
        private const string PATH_KEY = "Persistence";
        private const string FILENAME = "DispenseSettingHistory.xml";
        private const string ELEMENT_ROOT = "DispenseSettingHistory";
        private const string ELEMENT_ENTRY = "Entry";
        private const string ATTR_FILENAME = "FileName";

        /// <summary>
        /// Entries are kept in list order and changed directly through Items.
        /// </summary>
        private List<HistoryItem> items = new List<HistoryItem>();
        public List<HistoryItem> Items { get { return items; } }

        /// <summary>
        /// Subscribers receive this history object as sender and an empty EventArgs.
        /// </summary>
        public EventHandler Changed;
        private void NotifyChanged()
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            var handler = Changed;
            if (handler != null)
                handler(this, new EventArgs());
        }

        /// <summary>
        /// One history entry, holding only a file name.
        /// </summary>
        public class HistoryItem
        {
            public string FileName { get; set; }
        }
    }

    /// <summary>
    /// Carries only a message; unlike InvalidDispenseSettingException it has no list of details.
    /// </summary>
    public class MultipleDispenseUtilException : Exception
    {
        public MultipleDispenseUtilException() { }
        public MultipleDispenseUtilException(string message) : base(message) { }
    }

}
