using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 사분할 경첩 영역 파라메타
    /// </summary>
    [Serializable]
    public class QuadtreeWithHingeParameter : IGateParameter
	{
		#region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Element_Name = "QuadtreeWithHingeParameter";
		/// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Center_Element_Name = "Center";
		/// <summary>
		/// 경첩 가른 Y 축 왼쪽측 경계
		/// </summary>
		private decimal crossYAxisLeft;
		/// <summary>
		/// 경첩 가른 Y 축 오른쪽측 경계
		/// </summary>
		private decimal crossYAxisRight;
		/// <summary>
		/// 경첩 가른 X 축 상단측 경계
		/// </summary>
		private decimal crossXAxisTop;
		/// <summary>
		/// 경첩 가른 X 축 하단측 경계
		/// </summary>
		private decimal crossXAxisBottom;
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
		/// 경첩 가른 Y 축 왼쪽측 경계
        /// </summary>
		public decimal CrossYAxisLeft
        {
            get
            {
                return crossYAxisLeft;
            }
            set
            {
                crossYAxisLeft = value;
            }
        }
		/// <summary>
		/// 경첩 가른 Y 축 오른쪽측 경계
		/// </summary>
		public decimal CrossYAxisRight
		{
			get
			{
				return crossYAxisRight;
			}
			set
			{
				crossYAxisRight = value;
			}
		}
		/// <summary>
		/// 경첩 가른 X 축 상단측 경계
		/// </summary>
		public decimal CrossXAxisTop
		{
			get
			{
				return crossXAxisTop;
			}
			set
			{
				crossXAxisTop = value;
			}
		}
		/// <summary>
		/// 경첩 가른 X 축 하단측 경계
		/// </summary>
		public decimal CrossXAxisBottom
		{
			get
			{
				return crossXAxisBottom;
			}
			set
			{
				crossXAxisBottom = value;
			}
		}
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
        public static QuadtreeWithHingeParameter GetInstance(XElement element, bool lightDataMode = false)
        {
			QuadtreeWithHingeParameter parameter = new QuadtreeWithHingeParameter();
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
			element.SetAttributeValue(ns + "CrossYAxisLeft", this.CrossYAxisLeft);
			element.SetAttributeValue(ns + "CrossYAxisRight", this.CrossYAxisRight);
            element.SetAttributeValue(ns + "CrossXAxisTop", this.CrossXAxisTop);
			element.SetAttributeValue(ns + "CrossXAxisBottom", this.CrossXAxisBottom);
			// Section is saved by enum name; the four crossing bounds are saved as decimal
			// attributes.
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
			// A missing bound attribute makes the decimal conversion throw ArgumentNullException,
			// so every bound is required.
			this.CrossYAxisLeft = (decimal)element.Attribute(ns + "CrossYAxisLeft");
			this.CrossYAxisRight = (decimal)element.Attribute(ns + "CrossYAxisRight");
            this.CrossXAxisTop = (decimal)element.Attribute(ns + "CrossXAxisTop");
            this.CrossXAxisBottom = (decimal)element.Attribute(ns + "CrossXAxisBottom");
            // The enum name is parsed case-sensitively; an unknown name throws.
            this.Section = (SectionType)Enum.Parse(typeof(SectionType), element.Attribute(ns + "Section").Value);
			this.GraphParameter = GraphParameter.GetInstance(element.Element(ns + "GraphParameter"));
			// Center is read from its named child element; if it is absent, the result depends on
			// Coord.GetInstance.
			this.Center = Coord.GetInstance(element.Element(ns + Center_Element_Name));
        }
        
        public object Clone()
        {
			QuadtreeWithHingeParameter cp = this.MemberwiseClone() as QuadtreeWithHingeParameter;
			cp.GraphParameter = this.GraphParameter == null ? null : this.GraphParameter.Clone() as GraphParameter;
			// Center is cloned so the copy's hinge centre can move on its own.
			cp.Center = this.Center == null ? null : this.Center.Clone() as Coord;
            return cp;
        }

		public override int GetHashCode()
		{
			// Center and GraphParameter are left out of both the hash and Equals, so hinge gates
			// that differ only in centre compare equal.
			return CrossYAxisLeft.GetHashCode() ^ CrossYAxisRight.GetHashCode() ^ CrossXAxisTop.GetHashCode() ^ CrossXAxisBottom.GetHashCode() ^ Section.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj != null
				&& obj is IGateParameter
				&& obj is QuadtreeWithHingeParameter
				&& Equals(obj as IGateParameter);
		}

		public bool Equals(IGateParameter other)
		{
			// Only the four bounds and Section count toward equality; the centre point does not.
			return other is QuadtreeWithHingeParameter
				&& this.CrossYAxisLeft == (other as QuadtreeWithHingeParameter).CrossYAxisLeft
				&& this.CrossYAxisRight == (other as QuadtreeWithHingeParameter).CrossYAxisRight
				&& this.CrossXAxisTop == (other as QuadtreeWithHingeParameter).CrossXAxisTop
				&& this.CrossXAxisBottom == (other as QuadtreeWithHingeParameter).CrossXAxisBottom
				&& this.Section == (other as QuadtreeWithHingeParameter).Section;
		}

        #endregion
	}
}
