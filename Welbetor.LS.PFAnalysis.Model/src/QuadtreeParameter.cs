using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 사분할 영역 파라메타
    /// </summary>
    [Serializable]
    public class QuadtreeParameter : IGateParameter
	{
		#region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Element_Name = "QuadtreeParameter";
		/// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Center_Element_Name = "Center";
		/// <summary>
		/// 노출 부분
		/// </summary>
		private SectionType section;
		/// <summary>
		/// グラフパラメータ
		/// </summary>
		private GraphParameter graphParameter = new GraphParameter();
		/// <summary>
		/// 중심점 좌표
		/// </summary>
		private Coord center = new Coord();
        #endregion

        #region Preperty
		/// <summary>
		/// 노출 부분
        /// </summary>
		public SectionType Section
        {
            get
            {
                return section;
            }
            set
            {
                section = value;
            }
        }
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
        /// 중심점 좌표
        /// </summary>
		public Coord Center
        {
            get
            {
                return center;
            }
            set
            {
                center = value;
            }
        }
        #endregion

        #region Methods
		/// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static QuadtreeParameter GetInstance(XElement element, bool lightDataMode = false)
        {
			QuadtreeParameter parameter = new QuadtreeParameter();
            parameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return parameter;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);
            // The Quadtree and QuadtreeWithHinge elements both use "Center" as the child name;
            // only the root element name tells them apart.
            element.SetAttributeValue(ns + "Section", this.Section);
			element.Add(this.GraphParameter.GetElement());
			element.Add(this.Center.GetElement(Center_Element_Name));
            return element;
        }

        /// <summary>
        /// An object set method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
		public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
            // Section is required and must match a SectionType name exactly.
            this.Section = (SectionType)Enum.Parse(typeof(SectionType), element.Attribute(ns + "Section").Value);
			this.GraphParameter = GraphParameter.GetInstance(element.Element(ns + "GraphParameter"));
			this.Center = Coord.GetInstance(element.Element(ns + Center_Element_Name));
        }
        
        public object Clone()
        {
			QuadtreeParameter cp = this.MemberwiseClone() as QuadtreeParameter;
			cp.GraphParameter = this.GraphParameter == null ? null : this.GraphParameter.Clone() as GraphParameter;
			cp.Center = this.Center == null ? null : this.Center.Clone() as Coord;
            return cp;
        }

		public override int GetHashCode()
		{
			// The centre coordinates and Section make up both the hash and the equality;
			// GraphParameter takes no part, which keeps the two consistent.
			return Center.X.GetHashCode() ^ Center.Y.GetHashCode() ^ Section.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj != null
				&& obj is IGateParameter
				&& obj is QuadtreeParameter
				&& Equals(obj as IGateParameter);
		}

		public bool Equals(IGateParameter other)
		{
			// Center must be non-null on both sides, or this throws.
			return other is QuadtreeParameter
				&& this.Center.X == (other as QuadtreeParameter).Center.X
				&& this.Center.Y == (other as QuadtreeParameter).Center.Y
				&& this.Section == (other as QuadtreeParameter).Section;
		}

        #endregion
	}
}
