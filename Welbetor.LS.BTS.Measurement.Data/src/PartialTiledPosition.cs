/*
 * Describes tiling over one or more rectangular areas: an overlap in pixels, scan method and fill
 * strings, and a list of TiledArea rectangles, each written as its own child element. TiledArea
 * keeps two corner points. It computes how many tile columns and rows fit in its width and height
 * for a given magnification, field of view and overlap.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Welbetor.LS.BTS.Portal;

    /// <summary>
    /// Measurementクラスのタイリングする範囲定義
    /// </summary>
    public class PartialTiledPosition : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "PartialTiledPosition";

        /// <summary>
        /// Only one scan method and one fill value are named here; the setters accept any string,
        /// and the XML round trip keeps it.
        /// </summary>
        public const string SCANMETHOD_RASTER = "Raster";

        public const string FILL_SMALL = "Small";

        int _OverlappingPixels;
        string _ScanMethod = SCANMETHOD_RASTER;
        string _Fill = FILL_SMALL;
        List<TiledArea> _TiledArea = new List<TiledArea>();

        public PartialTiledPosition()
        { }

        /// <summary>
        /// Filterで使用している
        /// LiveOption.RectWidth,RectHeightを参照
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

        public string Fill
        {
            get { return _Fill; }
            set { _Fill = value; }
        }

        /// <summary>
        /// 領域の配列
        /// サンプルエディターから設定可能
        /// 注意: 0個はダメ
        /// </summary>
        public List<TiledArea> TiledArea
        {
            get { return _TiledArea; }
            // Unlike CellCount's nested object, this list can be replaced through the setter;
            // SerializeToXml and DeserializeFromXml use whichever list is current.
            set { _TiledArea = value; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement _element = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "OverlappingPixels", _OverlappingPixels)
                , new XAttribute(ns + "ScanMethod", _ScanMethod)
                , new XAttribute(ns + "Fill", _Fill)
                );

            foreach (var item in _TiledArea)
            {
                _element.Add(item.SerializeToXml());
            }

            return _element;
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "OverlappingPixels", out _OverlappingPixels);
            XmlUtil.GetAttributeValue(element, ".", "ScanMethod", out _ScanMethod);
            XmlUtil.GetAttributeValue(element, ".", "Fill", out _Fill);

            // Parsed areas are appended without clearing the list first, so loading into an object
            // that already holds areas keeps the old ones ahead of the new ones.
            foreach (var item in element.Elements(Data.TiledArea.ELEMENT_NAME))
            {
                var area = new TiledArea();
                area.DeserializeFromXml(item);
                _TiledArea.Add(area);
            }
        }

    }

    /// <summary>
    /// Measurementクラス.PartialTiledPositionのタイリングする範囲定義
    /// PartialTiliedPositionのリストの要素
    /// </summary>
    public class TiledArea : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "TiledArea";

        double _StartPointX;
        double _StartPointY;
        double _EndPointX;
        double _EndPointY;

        public TiledArea()
        { }

        public double StartPointX
        {
            get { return _StartPointX; }
            set { _StartPointX = value; }
        }
        public double StartPointY
        {
            get { return _StartPointY; }
            set { _StartPointY = value; }
        }
        public double EndPointX
        {
            get { return _EndPointX; }
            set { _EndPointX = value; }
        }
        public double EndPointY
        {
            get { return _EndPointY; }
            set { _EndPointY = value; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            return new XElement(ELEMENT_NAME
                , new XAttribute(ns + "StartPointX", _StartPointX)
                , new XAttribute(ns + "StartPointY", _StartPointY)
                , new XAttribute(ns + "EndPointX", _EndPointX)
                , new XAttribute(ns + "EndPointY", _EndPointY)
                );
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "StartPointX", out _StartPointX);
            XmlUtil.GetAttributeValue(element, ".", "StartPointY", out _StartPointY);
            XmlUtil.GetAttributeValue(element, ".", "EndPointX", out _EndPointX);
            XmlUtil.GetAttributeValue(element, ".", "EndPointY", out _EndPointY);
        }

        /// <summary>
        /// Width is the absolute X difference, so the corners may be given in either order. Below
        /// one field of view divided by magnification it returns 0, and below two overlap-reduced
        /// fields it returns 1. Otherwise it truncates width times magnification divided by the
        /// overlap-reduced field. Example: magnification 10, fov_um 500 and overlap_um 50 give a
        /// step of 450 and thresholds of 50 and 90, so width 40 gives 0, 70 gives 1 and 200 gives
        /// (int)(2000 / 450) = 4.
        /// </summary>
        public int GetColumns(double magnification, double fov_um, double overlap_um)
        {
            int colmuns = 0;
            double width = Math.Abs(this.EndPointX - this.StartPointX);
            double fovWidth = fov_um - overlap_um; // スポットごとに減る視野の幅
            if (width < (fov_um / magnification))
            {
                colmuns = 0;
            }
            else if (width < (2.0 * fovWidth / magnification))
            {
                colmuns = 1;
            }
            else
            {
                // The cast truncates toward zero, so a partial last column is dropped.
                colmuns = (int)((width * magnification) / fovWidth);
            }
            return colmuns;
        }

        /// <summary>
        /// Same three cases as GetColumns, applied to the absolute Y difference; with the numbers
        /// from that example, height 90 gives (int)(900 / 450) = 2.
        /// </summary>
        public int GetRows(double magnification, double fov_um, double overlap_um)
        {
            int rows = 0;
            double height = Math.Abs(this.EndPointY - this.StartPointY);
            double fovHeight = fov_um - overlap_um; // スポットごとに減る視野の高さ
            if (height < (fov_um / magnification))
            {
                rows = 0;
            }
            else if (height < (2.0 * fovHeight / magnification))
            {
                rows = 1;
            }
            else
            {
                rows = (int)((height * magnification) / fovHeight);
            }
            return rows;
        }
    }
}
