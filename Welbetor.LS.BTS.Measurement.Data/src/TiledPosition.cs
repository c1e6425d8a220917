/*
 * Holds whole-well tiling settings, namely an overlap in pixels, a scan method string and a
 * whole-well flag, and maps them to and from attributes of a TiledPosition element.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System.Xml.Linq;
    using Welbetor.LS.BTS.Portal;

    /// <summary>
    /// Measurementクラスのタイリングする範囲定義
    /// </summary>
    public class TiledPosition : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "TiledPosition";

        public const string SCANMETHOD_RASTER = "Raster";

        int _OverlappingPixels;
        bool _WholeWell;
        /// <summary>
        /// Defaults to SCANMETHOD_RASTER, the only named method; the setter accepts any string.
        /// </summary>
        string _ScanMethod = SCANMETHOD_RASTER;

        public TiledPosition()
        { }

        /// <summary>
        /// 隣接するスポットと重なる撮影領域の大きさ
        /// (ピクセル数)
        /// </summary>
        public int OverlappingPixels
        {
            get { return _OverlappingPixels; }
            set { _OverlappingPixels = value; }
        }

        /// <summary>
        /// スポットの撮影方向を制御するウェルスキャン設定【Raster】
        /// </summary>
        public string ScanMethod
        {
            get { return _ScanMethod; }
            set { _ScanMethod = value; }
        }

        /// <summary>
        /// 範囲指定を行うかどうか
        /// </summary>
        public bool WholeWell
        {
            get { return _WholeWell; }
            set { _WholeWell = value; }
        }


        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // All three attributes are always written, and unlike PartialTiledPosition there are
            // no child elements.
            return new XElement(ELEMENT_NAME
                , new XAttribute(ns + "OverlappingPixels", _OverlappingPixels)
                , new XAttribute(ns + "ScanMethod", _ScanMethod)
                , new XAttribute(ns + "WholeWell", _WholeWell)
                );
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "OverlappingPixels", out _OverlappingPixels);
            XmlUtil.GetAttributeValue(element, ".", "ScanMethod", out _ScanMethod);

            bool attr;
            // Only WholeWell has a fallback: a missing attribute loads as false, the field's own
            // default, while OverlappingPixels and ScanMethod take whatever XmlUtil assigns.
            _WholeWell = (XmlUtil.GetAttributeValue(element, ".", "WholeWell", out attr)) ? attr : false;
        }
    }
}
