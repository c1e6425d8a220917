/*
 * Holds cell search results as a tree of wells, each holding a list of points, and moves that tree
 * to and from XML files. SaveFile has each class write its own attributes and then ask its
 * children for their elements, optionally validates the document, and only then hands it to
 * XmlUtil to write. LoadFile reads the document, optionally validates it, and rebuilds the tree
 * top-down, with each DeserializeFromXml clearing its child list first. Schema errors surface as
 * InvalidCellSearchDataException carrying every error message.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Schema;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Message holds the first schema error; Messages is null from both constructors and is filled
	/// in only by Validate.
	/// </summary>
	public class InvalidCellSearchDataException : Exception
	{
		public InvalidCellSearchDataException() { }
		public InvalidCellSearchDataException(string message) : base(message) { }
		public List<string> Messages { get; set; }
	}
	
    public class CellSearchData : IXmlDataSerializable
    {
        public const string FILE_EXTENSION = ".csd";

        /// <summary>
        /// New instances start at this version; DeserializeFromXml overwrites it with the file's
        /// value.
        /// </summary>
        private static readonly decimal CURRENT_VERSION = 1.0m;
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "CellSearchData";

        private decimal _Version = CURRENT_VERSION;
        private List<CellSearchWell> _CellSearchWell = new List<CellSearchWell>();

        public CellSearchData()
        {
        }
        
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// There is no setter, so callers edit this list in place; wells are written in list order.
        /// </summary>
        public List<CellSearchWell> CellSearchWell
        {
            get { return _CellSearchWell; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement elm = new XElement(ELEMENT_NAME, new XAttribute(ns + "Version", _Version));

            foreach (CellSearchWell cellSearchWell in _CellSearchWell)
                elm.Add(cellSearchWell.SerializeToXml());

            return elm;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Clearing first means reloading an existing instance replaces its wells instead of
            // adding to them.
            _CellSearchWell.Clear();

            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);
            // Only direct children with the well element name are read, and other children are
            // ignored.
            foreach (var e in element.Elements(Welbetor.LS.BTS.Measurement.Data.CellSearchWell.ELEMENT_NAME))
            {
                var cellSearchWell = new CellSearchWell();
                cellSearchWell.DeserializeFromXml(e);
                _CellSearchWell.Add(cellSearchWell);
            }
        }

        public void SaveFile(string filePath, bool validation)
        {
            XElement elm = SerializeToXml();
            XDocument doc = new XDocument(elm);
            // Validate throws before SaveDocument runs, so an invalid tree never reaches the file.
            if (validation)
                Validate(doc);
            XmlUtil.SaveDocument(doc, filePath);
        }

        public static CellSearchData LoadFile(string filePath, bool validation)
        {
            XDocument doc = XmlUtil.LoadDocument(filePath);
            if (validation)
                Validate(doc);

            CellSearchData cellSearch = new CellSearchData();
            cellSearch.DeserializeFromXml(doc.Element(ELEMENT_NAME));
            return cellSearch;
        }

        /// <summary>
        /// Errors are gathered while the whole document is checked and warnings are dropped, so the
        /// exception reports all errors at once rather than stopping at the first.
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
                throw new InvalidCellSearchDataException(messages[0]) { Messages = messages };
        }

        /// <summary>
        /// A linear search that returns the first well matching both row and column, or null when
        /// none does. If wells are duplicated, the earlier one wins. For example, GetWell(2, 3)
        /// passes over a well at row 2, column 1.
        /// </summary>
        public CellSearchWell GetWell(int row, int col)
        {
            return this.CellSearchWell.Find(new Predicate<CellSearchWell>((well) => { return (well.Row == row) && (well.Column == col); }));
        }
    }

    public class CellSearchWell : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "CellSearchWell";

        /// <summary>
        /// A well built in code starts at row 1, column 1 until it is set or loaded.
        /// </summary>
        private int _Column = 1;
        private int _Row = 1;
        private List<CellSearchPoint> _CellSearchPoint = new List<CellSearchPoint>();

        public int Column
        {
            get { return _Column; }
            set { _Column = value; }
        }

        public int Row
        {
            get { return _Row; }
            set { _Row = value; }
        }

        public List<CellSearchPoint> CellSearchPoint
        {
            get { return _CellSearchPoint; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement elm = new XElement(ELEMENT_NAME, new XAttribute(ns + "Column", _Column), new XAttribute(ns + "Row", _Row));
            foreach (CellSearchPoint point in _CellSearchPoint)
                elm.Add(point.SerializeToXml());
            return elm;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Clearing lets a reused well drop its old points before the file's points are added.
            _CellSearchPoint.Clear();

            XmlUtil.GetAttributeValue(element, ".", "Column", out _Column);
            XmlUtil.GetAttributeValue(element, ".", "Row", out _Row);
            foreach (var e in element.Elements(Welbetor.LS.BTS.Measurement.Data.CellSearchPoint.ELEMENT_NAME))
            {
                var point = new CellSearchPoint();
                point.DeserializeFromXml(e);
                _CellSearchPoint.Add(point);
            }
        }
    }

    public class CellSearchPoint : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "CellSearchPoint";
        
        private double _X;
        private double _Y;
        private int _Count;

        public double X
        {
            get { return _X; }
            set { _X = value; }
        }

        public double Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            return new XElement(ELEMENT_NAME, new XAttribute(ns + "X", _X), new XAttribute(ns + "Y", _Y), new XAttribute(ns + "Count", _Count));
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "X", out _X);
            XmlUtil.GetAttributeValue(element, ".", "Y", out _Y);
            // Count falls back to 0 when the attribute call returns false. X and Y have no such
            // fallback and keep whatever the out parameter yields.
            _Count = XmlUtil.GetAttributeValue(element, ".", "Count", out _Count) ? _Count : 0;
        }
    }

    /// <summary>
    /// Has the same shape as InvalidCellSearchDataException: a first message plus an optional list
    /// of all messages.
    /// </summary>
    public class InvalidDispenseDataException : Exception
    {
        public InvalidDispenseDataException() { }
        public InvalidDispenseDataException(string message) : base(message) { }
        public List<string> Messages { get; set; }
    }
}
