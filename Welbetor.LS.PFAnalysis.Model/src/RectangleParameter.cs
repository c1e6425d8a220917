using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    ///방형 영역 파라메타
    /// </summary>
    [Serializable]
    public class RectangleParameter : IGateParameter
	{
		#region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Element_Name = "RectangleParameter";
		/// <summary>
        /// XML File Element Name
        /// </summary>
		public const string XRange_Element_Name = "XRange";
		/// <summary>
		/// XML File Element Name
		/// </summary>
		public const string YRange_Element_Name = "YRange";

		/// <summary>
		/// グラフパラメータ
		/// </summary>
		private GraphParameter graphParameter = new GraphParameter();
        /// <summary>
        /// X横軸最大・最小値
        /// </summary>
		private MinMax<decimal> xRange = new MinMax<decimal>();
        /// <summary>
        /// Y横軸最大・最小値
        /// </summary>
		private MinMax<decimal> yRange = new MinMax<decimal>();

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
        /// X横軸最大・最小値
        /// </summary>
		public MinMax<decimal> XRange
        {
            get
            {
                return xRange;
            }
            set
            {
                xRange = value;
            }
        }
        /// <summary>
        /// Y横軸最大・最小値
        /// </summary>
		public MinMax<decimal> YRange
        {
            get
            {
                return yRange;
            }
            set
            {
                yRange = value;
            }
        }
        #endregion

        #region Methods
		/// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static RectangleParameter GetInstance(XElement element, bool lightDataMode = false)
        {
			RectangleParameter parameter = new RectangleParameter();
            parameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return parameter;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public XElement GetElement(bool lightDataMode = false)
        {
			// lightDataMode is accepted here but changes nothing in the output.
			XElement element = new XElement(PFSchemaUtil.NS + Element_Name);
			element.Add(this.GraphParameter.GetElement());
			element.Add(this.XRange.GetElement(XRange_Element_Name));
            element.Add(this.YRange.GetElement(YRange_Element_Name));
            return element;
        }

        /// <summary>
        /// An object set method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
		public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
			// The child elements are looked up by name, so their order in the file does not
			// matter.
			this.GraphParameter = GraphParameter.GetInstance(element.Element(ns + "GraphParameter"));
			this.XRange = MinMax<decimal>.GetInstance(element.Element(ns + XRange_Element_Name));
            this.YRange = MinMax<decimal>.GetInstance(element.Element(ns + YRange_Element_Name));
        }
        
        public object Clone()
        {
			RectangleParameter cp = this.MemberwiseClone() as RectangleParameter;
			// Each nested object is cloned so the copy can be edited without moving the original's
			// gate.
			cp.GraphParameter = this.GraphParameter == null ? null : this.GraphParameter.Clone() as GraphParameter;
			cp.XRange = this.XRange == null ? null : this.XRange.Clone() as MinMax<decimal>;
			cp.YRange = this.YRange == null ? null : this.YRange.Clone() as MinMax<decimal>;
            return cp;
        }

		public override int GetHashCode()
		{
			// The hash uses only the four range bounds, the same fields Equals compares;
			// GraphParameter is left out of both, so gates on different axes with the same bounds
			// count as equal.
			return XRange.Min.GetHashCode() ^ XRange.Max.GetHashCode() ^ YRange.Min.GetHashCode() ^ YRange.Max.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// The inner Equals call goes to the IGateParameter overload, which repeats the type
			// test and compares the bounds.
			return obj != null
				&& obj is IGateParameter
				&& obj is RectangleParameter
				&& Equals(obj as IGateParameter);
		}

		public bool Equals(IGateParameter other)
		{
			// XRange and YRange must be non-null on both sides, or this throws instead of
			// returning false.
			return other is RectangleParameter
				&& this.XRange.Min == (other as RectangleParameter).XRange.Min
				&& this.XRange.Max == (other as RectangleParameter).XRange.Max
				&& this.YRange.Min == (other as RectangleParameter).YRange.Min
				&& this.YRange.Max == (other as RectangleParameter).YRange.Max;
		}

        #endregion
	}
}
