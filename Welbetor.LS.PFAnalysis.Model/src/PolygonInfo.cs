/*
 * Holds one polygon as an ordered list of Coord vertices plus a region ID and Z value, and
 * converts it to and from an XML element with one Point child per vertex. Equals and GetHashCode
 * both look only at the vertex coordinates in order, so polygons compare and hash the same
 * regardless of RegionID and Z.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;



namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ポリゴン情報
    /// </summary>
    [System.Serializable]
    public class PolygonInfo : IRegionInfo, System.ICloneable, System.IEquatable<IRegionInfo>
    {
        public const string Element_Name = "PolygonInfo";

        /// <summary>
        /// ポリゴンを構成する座標の要素名
        /// </summary>
        public const string Point_Element_Name = "Point";

        /// <summary>
        /// 領域ID
        /// </summary>
        private int regionID;

        /// <summary>
        /// 領域ID
        /// </summary>
        public int RegionID { get => regionID; set => regionID = value; }

        /// <summary>
        /// Z座標
        /// </summary>
        private int z;

        /// <summary>
        /// Z座標
        /// </summary>
        public int Z { get => z; set => z = value; }

        /// <summary>
        /// ポリゴンを構成する座標リスト
        /// </summary>
        private List<Coord> pointList;

        /// <summary>
        /// ポリゴンを構成する座標リスト
        /// </summary>
        public List<Coord> PointList { get => pointList; set => pointList = value; }

        public PolygonInfo()
        {
            // Starting with an empty list lets SetValuesFromXElement append vertices without a
            // null check.
            pointList = new List<Coord>();
        }

        public static PolygonInfo GetInstance(XElement element)
        {
            var res = new PolygonInfo();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + Element_Name);
            res.SetAttributeValue(ns + "RegionID", this.RegionID);
            res.SetAttributeValue(ns + "Z", this.Z);
            foreach (var p in this.PointList)
            {
                res.Add(p.GetElement(Point_Element_Name));
            }
            return res;
        }
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // RegionID and Z are required; casting a missing attribute to int throws.
            this.RegionID = (int)element.Attribute(ns + "RegionID");
            this.Z = (int)element.Attribute(ns + "Z");
            // Vertices are appended to the current list, so calling this public method on an
            // already filled polygon keeps its earlier points.
            foreach (var e in element.Elements(ns + Point_Element_Name))
            {
                this.PointList.Add(Coord.GetInstance(e));
            }
        }
        public object Clone()
        {
            var res = this.MemberwiseClone() as PolygonInfo;
            res.PointList = new List<Coord>();
            foreach (var p in this.PointList) { res.PointList.Add((Coord)p.Clone()); }
            return res;
        }
        public override int GetHashCode()
        {
            // The hash is built from the vertex coordinates in order, matching Equals.
            int hash = 17;
            foreach (var p in PointList)
            {
                // unchecked lets the multiply-add wrap on overflow instead of throwing; an empty
                // polygon hashes to 17.
                hash = unchecked(hash * 31 + p.X.GetHashCode());
                hash = unchecked(hash * 31 + p.Y.GetHashCode());
            }
            return hash;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Only PolygonInfo instances can be equal; the comparison then goes through the
            // IRegionInfo overload.
            if (!(obj is IRegionInfo && obj is PolygonInfo)) return false;
            return Equals(obj as IRegionInfo);
        }



        public bool Equals(IRegionInfo other)
        {
            if (!(other is PolygonInfo))
            {
                return false;
            }
            if (PointList == null || PointList.Count != (other as PolygonInfo).PointList.Count)
            {
                return false;
            }
            for (int i = 0; i < PointList.Count; i++)
            {
                // Vertices must match pairwise in the same order: (0,0),(1,0),(1,1) does not equal
                // (1,0),(1,1),(0,0), though both trace the same triangle.
                if (PointList[i].X != (other as PolygonInfo).PointList[i].X || PointList[i].Y != (other as PolygonInfo).PointList[i].Y)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
