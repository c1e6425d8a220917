/*
 * Holds one detected region: the detection method, label, time index, column, row and field
 * numbers, and the polygons that outline it, with conversion to and from an XML element holding
 * one PolygonInfo child per polygon. GetInstance fills a new object through SetValuesFromXElement,
 * which reads back exactly the attributes GetElement writes, and Clone copies the polygon list so
 * the clone's polygons can change independently.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 領域情報。ポリゴンはリストになっている
    /// </summary>
    [System.Serializable]
    public class RegionClass:System.ICloneable
    {
        public const string Element_Name = "RegionClass";

        /// <summary>
        /// 領域検出方法
        /// </summary>
        private RegionAnalysisType regionAnalysis;

        /// <summary>
        /// 領域検出方法
        /// </summary>
        public RegionAnalysisType RegionAnalysis { get => regionAnalysis; set => regionAnalysis = value; }

        /// <summary>
        /// ラベル
        /// </summary>
        private int label;

        /// <summary>
        /// ラベル
        /// </summary>
        public int Label { get => label; set => label = value; }

        /// <summary>
        /// T座標
        /// </summary>
        private int t;

        /// <summary>
        /// T座標
        /// </summary>
        public int T { get => t; set => t = value; }

        /// <summary>
        /// 列番号
        /// </summary>
        private int column;

        /// <summary>
        /// 列番号
        /// </summary>
        public int Column { get => column; set => column = value; }

        /// <summary>
        /// 行番号
        /// </summary>
        private int row;

        /// <summary>
        /// 行番号
        /// </summary>
        public int Row { get => row; set => row = value; }

        /// <summary>
        /// フィールド番号
        /// </summary>
        private int f;

        /// <summary>
        /// フィールド番号
        /// </summary>
        public int F { get => f; set => f = value; }

        /// <summary>
        /// ポリゴンリスト
        /// </summary>
        private List<PolygonInfo> polygonInfoList;

        /// <summary>
        /// ポリゴンリスト
        /// </summary>
        public List<PolygonInfo> PolygonInfoList { get => polygonInfoList; set => polygonInfoList = value; }

        public RegionClass()
        {
            // Starts with an empty polygon list so SetValuesFromXElement can add to it and
            // GetElement can iterate without a null check.
            polygonInfoList = new List<PolygonInfo>();
        }


        public static RegionClass GetInstance(XElement element)
        {
            var res = new RegionClass();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + Element_Name);
            // The detection method is written by its enum name, the form Enum.Parse expects when
            // it is read back.
            res.SetAttributeValue(ns + "RegionAnalysis", this.RegionAnalysis);
            res.SetAttributeValue(ns + "Label", this.Label);
            res.SetAttributeValue(ns + "T", this.T);
            res.SetAttributeValue(ns + "Column", this.Column);
            res.SetAttributeValue(ns + "Row", this.Row);
            res.SetAttributeValue(ns + "F", this.F);
            foreach (var p in this.PolygonInfoList)
            {
                res.Add(p.GetElement());
            }
            return res;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All six attributes are required: a missing RegionAnalysis fails on .Value and a
            // missing integer attribute throws on the int cast.
            this.RegionAnalysis = (RegionAnalysisType)System.Enum.Parse(typeof(RegionAnalysisType), element.Attribute(ns + "RegionAnalysis").Value);
            this.Label = (int)element.Attribute(ns + "Label");
            this.T = (int)element.Attribute(ns + "T");
            this.Column = (int)element.Attribute(ns + "Column");
            this.Row = (int)element.Attribute(ns + "Row");
            this.F = (int)element.Attribute(ns + "F");
            // Only PolygonInfo children are read; other child elements are ignored.
            foreach (var e in element.Elements(ns + PolygonInfo.Element_Name))
            {
                this.PolygonInfoList.Add(PolygonInfo.GetInstance(e));
            }
        }
        public object Clone()
        {
            // MemberwiseClone copies the integer and enum fields; the list is replaced so the
            // clone does not share polygons with the original.
            var res = this.MemberwiseClone() as RegionClass;
            res.PolygonInfoList = new List<PolygonInfo>();
            foreach (var p in this.PolygonInfoList) { res.PolygonInfoList.Add(p.Clone() as PolygonInfo); }
            return res;
        }
    }
}
