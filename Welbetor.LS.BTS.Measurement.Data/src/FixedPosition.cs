/*
 * Stores a list of user-specified two-dimensional points together with an IsProportional flag, and
 * round-trips both to XML. FixedPosition writes the flag as an attribute and each Point as a child
 * element in list order. Point writes its X and Y doubles as attributes.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// ユーザー2次元直交座標情報
    /// </summary>
    public class FixedPosition : IXmlDataSerializable
    {
        /// <summary>
        /// 比率指定かどうか
        /// </summary>
        private bool _IsProportional;

        /// <summary>
        /// 二次元直交座標リスト
        /// </summary>
        private List<Point> _Point = new List<Point>();

        public FixedPosition()
        {
        }

        public bool IsProportional
        {
            get { return _IsProportional; }
            set { _IsProportional = value; }
        }

        /// <summary>
        /// There is no setter; callers add and remove points on this same list, which is the one
        /// serialized.
        /// </summary>
        public List<Point> Point { get { return _Point; } }

        #region シリアライズ
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "FixedPosition";

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "IsProportional", _IsProportional)
            );

            foreach (var point in _Point)
            {
                element.Add(point.SerializeToXml());
            }

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Clearing first means repeated deserialization replaces the points instead of
            // accumulating them.
            _Point.Clear();
            XmlUtil.GetAttributeValue(element, ".", "IsProportional", out _IsProportional);

            // Only direct children with the namespaced Point name are read; any other child
            // elements are ignored.
            foreach (XElement pointElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.Point.ELEMENT_NAME))
            {
                var point = new Point();
                point.DeserializeFromXml(pointElement);
                _Point.Add(point);
            }
        }
        #endregion
    }

    /// <summary>
    /// 二次元ポイント情報
    /// </summary>
    public class Point : IXmlDataSerializable
    {
        private double _X;
        private double _Y;

        public Point() { }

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

        #region シリアライズ
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "Point";

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "X", _X),
                new XAttribute(ns + "Y", _Y)
            );
            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Both coordinates are read in place into the backing fields, with no conversion or
            // range check applied here.
            XmlUtil.GetAttributeValue(element, ".", "X", out _X);
            XmlUtil.GetAttributeValue(element, ".", "Y", out _Y);
        }
        #endregion
    }
}
