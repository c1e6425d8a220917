/*
 * Holds the cell recognition parameters used by CellCount and CellSearch: an algorithm name, a
 * threshold, a diameter, an outside-removal flag, and minimum and maximum diameter ratios.
 * SerializeToXml writes all six as attributes of one element, and DeserializeFromXml reads the
 * same attributes straight into the fields. Each owning CellCount or CellSearch creates one
 * instance and reloads it in place.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System.Xml.Linq;
    using Welbetor.LS.BTS.Portal;

    /// <summary>
    /// 細胞認識
    /// </summary>
    public class CellRecognition : IXmlDataSerializable
    {
        static public readonly XName ELEMENT_NAME = XmlUtil.NS + "CellRecognition";

        /// <summary>
        /// Null by default. SerializeToXml writes an empty string when this is null.
        /// </summary>
        string _Algorithm;
        /// <summary>
        /// The remaining fields start at the language defaults of 0, 0.0 and false until they are
        /// set or loaded.
        /// </summary>
        int _Threshold;
        double _Diameter;
        bool _RemoveOutside;
        double _MinDiameterRatio;
        double _MaxDiameterRatio;

        public CellRecognition()
        {
        }

        /// <summary>
        /// 細胞認識アルゴリズム(サポート対象外)
        /// </summary>
        public string Algorithm
        {
            get { return _Algorithm; }
            set { _Algorithm = value; }
        }

        /// <summary>
        /// 細胞認識Threshold
        /// </summary>
        public int Threshold
        {
            get { return _Threshold; }
            set { _Threshold = value; }
        }

        /// <summary>
        /// 細胞認識の径
        /// </summary>
        public double Diameter
        {
            get { return _Diameter; }
            set { _Diameter = value; }
        }

        /// <summary>
        /// 視野の外の細胞を除外するかどうかを定義
        /// 1の場合視野の外の細胞は認識対象から除外する
        /// </summary>
        public bool RemoveOutside
        {
            get { return _RemoveOutside; }
            set { _RemoveOutside = value; }
        }

        /// <summary>
        /// 最小の細胞径の比
        /// </summary>
        public double MinDiameterRatio
        {
            get { return _MinDiameterRatio; }
            set { _MinDiameterRatio = value; }
        }

        /// <summary>
        /// 最大の細胞径の比
        /// </summary>
        public double MaxDiameterRatio
        {
            get { return _MaxDiameterRatio; }
            set { _MaxDiameterRatio = value; }
        }


        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // Every attribute is always written, so a serialized element carries all six even when
            // the algorithm is not used; RemoveOutside is written by XAttribute as true or false.
            return new XElement(ELEMENT_NAME
                , new XAttribute(ns + "Algorithm", _Algorithm ?? string.Empty)
                , new XAttribute(ns + "Threshold", _Threshold)
                , new XAttribute(ns + "Diameter", _Diameter)
                , new XAttribute(ns + "RemoveOutside", _RemoveOutside)
                , new XAttribute(ns + "MinDiameterRatio", _MinDiameterRatio)
                , new XAttribute(ns + "MaxDiameterRatio", _MaxDiameterRatio)
                );
        }

        public void DeserializeFromXml(XElement element)
        {
            // Each value comes straight from XmlUtil with no fallback; the returned success flag
            // is not checked, so a missing attribute leaves whatever XmlUtil assigns to the out
            // field.
            XmlUtil.GetAttributeValue(element, ".", "Algorithm", out _Algorithm);
            XmlUtil.GetAttributeValue(element, ".", "Threshold", out _Threshold);
            XmlUtil.GetAttributeValue(element, ".", "Diameter", out _Diameter);
            XmlUtil.GetAttributeValue(element, ".", "RemoveOutside", out _RemoveOutside);
            XmlUtil.GetAttributeValue(element, ".", "MinDiameterRatio", out _MinDiameterRatio);
            XmlUtil.GetAttributeValue(element, ".", "MaxDiameterRatio", out _MaxDiameterRatio);
        }

    }
}
