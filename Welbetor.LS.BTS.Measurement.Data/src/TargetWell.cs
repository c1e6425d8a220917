/*
 * Represents one well by 1-based Row and Column plus a boolean Value, and round-trips it to XML
 * with Row and Column as attributes and Value as element text. Equality and hashing cover all
 * three fields.
 */
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// ターゲットWell
    /// </summary>
    public class TargetWell : IXmlDataSerializable
    {
        /// <summary>
        /// A new well defaults to row 1, column 1, with Value true.
        /// </summary>
        private bool _Value = true;
        private int _Column = 1;
        private int _Row = 1;

        public TargetWell() { }

        public bool Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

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

        #region シリアライズ
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "TargetWell";

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // The boolean goes in as element text, which LINQ to XML writes as "true" or "false".
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Column", _Column),
                new XAttribute(ns + "Row", _Row),
                _Value
            );
            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Column", out _Column);
            XmlUtil.GetAttributeValue(element, ".", "Row", out _Row);
            _Value = false;
            // Text that is missing or not a boolean leaves Value false, not the constructor
            // default of true.
            bool.TryParse(element.Value, out _Value);
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0},{1}: {2}", _Row, _Column, _Value);
        }

        public override int GetHashCode()
        {
            // Example: Row 2, Column 3, Value true gives 20031. Equal wells always hash alike;
            // distinct wells can collide, which only affects lookup speed.
            return _Row * 10000 + _Column * 10 + (_Value ? 1 : 0);
        }

        public override bool Equals(object obj)
        {
            // The is check also accepts derived types.
            if (obj is TargetWell)
            {
                TargetWell that = (TargetWell)obj;
                return _Row == that._Row && _Column == that._Column && _Value == that._Value;
            }
            return false;
        }
    }
}
