using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 선형 영역 파라메타
    /// </summary>
    [Serializable]
    public class LinearParameter : IGateParameter
	{
		#region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Element_Name = "LinearParameter";
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string XRange_Element_Name = "XRange";
		/// <summary>
		/// グラフパラメータ
		/// </summary>
		private GraphParameter graphParameter = new GraphParameter();
        /// <summary>
        /// X横軸最大・最小値
        /// </summary>
		private MinMax<decimal> xRange = new MinMax<decimal>();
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
        #endregion

        #region Methods
		/// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static LinearParameter GetInstance(XElement element, bool lightDataMode = false)
        {
			LinearParameter parameter = new LinearParameter();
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
			// Only the X range is stored; any Y axis in the graph parameter takes no part in this
			// gate.
			element.Add(this.GraphParameter.GetElement());
			element.Add(this.XRange.GetElement(XRange_Element_Name));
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
			this.XRange = MinMax<decimal>.GetInstance(element.Element(ns + XRange_Element_Name));
        }
        
        public object Clone()
        {
			LinearParameter cp = this.MemberwiseClone() as LinearParameter;
			cp.GraphParameter = this.GraphParameter == null ? null : this.GraphParameter.Clone() as GraphParameter;
			cp.XRange = this.XRange == null ? null : this.XRange.Clone() as MinMax<decimal>;
            return cp;
        }

		public override int GetHashCode()
		{
			// The hash and Equals both use only the X range bounds, so linear gates on different
			// features with the same range are treated as equal.
			return XRange.Min.GetHashCode() ^ XRange.Max.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj != null
				&& obj is IGateParameter
				&& obj is LinearParameter
				&& Equals(obj as IGateParameter);
		}

		public bool Equals(IGateParameter other)
		{
			// XRange must be non-null on both sides, or this throws.
			return other is LinearParameter
				&& this.XRange.Min == (other as LinearParameter).XRange.Min
				&& this.XRange.Max == (other as LinearParameter).XRange.Max;
		}

        #endregion
	}
}
