using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 다각형 영역 파라메타
    /// </summary>
    [Serializable]
    public class PolygonParameter : IGateParameter
	{
		#region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Element_Name = "PolygonParameter";
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Point_Element_Name = "Point";
		/// <summary>
		/// グラフパラメータ
		/// </summary>
		private GraphParameter graphParameter = new GraphParameter();
        /// <summary>
        /// 점 리스트
        /// </summary>
		private List<Coord> pointList = new List<Coord>();
		#endregion

		#region Preperty
		/// <summary>
		/// グラフパラメータ
        /// </summary>
		public GraphParameter GraphParameter
        {
            get
            {
                return graphParameter;
            }
            set
            {
                graphParameter = value;
            }
        }
        /// <summary>
        /// 점 리스트
        /// </summary>
		public List<Coord> PointList
        {
            get
            {
                return pointList;
            }
            set
            {
                pointList = value;
            }
        }
        #endregion

        #region Methods
		/// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static PolygonParameter GetInstance(XElement element, bool lightDataMode = false)
        {
			PolygonParameter parameter = new PolygonParameter();
            parameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return parameter;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public XElement GetElement(bool lightDataMode = false)
        {
			XElement element = new XElement(PFSchemaUtil.NS + Element_Name);
			element.Add(this.GraphParameter.GetElement());
			foreach(Coord coord in this.PointList)
			{
				element.Add(coord.GetElement(Point_Element_Name));
			}

            return element;
        }

        /// <summary>
        /// An object set method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
		public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
			this.GraphParameter = GraphParameter.GetInstance(element.Element(ns + "GraphParameter"));
			// Points are appended to the existing list in file order, which is the vertex order.
			// Calling this twice on one instance doubles the points.
			foreach(XElement pointElement in element.Elements(ns + Point_Element_Name))
			{
				this.PointList.Add(Coord.GetInstance(pointElement));
			}
        }
        
        public object Clone()
        {
			PolygonParameter cp = this.MemberwiseClone() as PolygonParameter;
			cp.GraphParameter = this.GraphParameter == null ? null : this.GraphParameter.Clone() as GraphParameter;
			// A fresh list holds cloned points so that moving a vertex on the copy leaves the
			// original untouched.
			cp.PointList = new List<Coord>();
			foreach (Coord coord in this.PointList)
			{
				cp.PointList.Add((Coord)coord.Clone());
			}
            return cp;
        }

		public override int GetHashCode()
		{
			// This hash comes from the point coordinates in vertex order, matching Equals.
			if (PointList == null)
			{
				return 0;
			}
			int hash = 17;
			unchecked
			{
				foreach (Coord coord in PointList)
				{
					hash = hash * 31 + coord.X.GetHashCode();
					hash = hash * 31 + coord.Y.GetHashCode();
				}
			}
			return hash;
		}

		public override bool Equals(object obj)
		{
			return obj != null
				&& obj is IGateParameter
				&& obj is PolygonParameter
				&& Equals(obj as IGateParameter);
		}

		public bool Equals(IGateParameter other)
		{
			if (!(other is PolygonParameter))
			{
				return false;
			}
			// A null list on either side is treated as not equal, even when both lists are null.
			if (PointList == null || (other as PolygonParameter).PointList == null || PointList.Count != (other as PolygonParameter).PointList.Count)
			{
				return false;
			}
			// Vertices are compared by position, so the same shape started at another vertex
			// counts as different.
			for (int i = 0; i < PointList.Count; i++)
			{
				if (PointList[i].X != (other as PolygonParameter).PointList[i].X
					|| PointList[i].Y != (other as PolygonParameter).PointList[i].Y)
				{
					return false;
				}
			}
			return true;
		}

        #endregion
	}
}
